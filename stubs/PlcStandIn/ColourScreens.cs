// Device stand-in: the screens of a colour model other than its HMI page (ColourPage.cs), for the Remote
// Operator's colour presenter. A statement in the page file puts the stand-in into one of them; what that
// screen's code reads is answered from the stand-in's memory. Going back to the page: "screen hmi", or
// remove the statement.
//
// Page file statements (with those of ColourPage.cs):
//   screen NAME                       the screen the PLC reports (0x15): hmi (default), info, dos, keypad,
//                                     flash, calibration, weekday, monthday, month, textkeypad, sdbrowser
//   dos TEXT                          the next line of the DOS screen (40 characters a line, 24 lines), kept
//                                     at 256, the address the V350 and V1040 model files give
//   keypad TYPE ADDR NAME             the variable the keypads edit: its name and operand, whose value they show
//
// What the screens read: 0x17 the numeric keypad ([0] 100, format, title font, title length and title,
// a spare byte, cursor, value length and value) and MI 49 (0: no limit screen); 0x1F the alphanumeric
// keypad (100, 0 keyboard lines, key map 0, value length and value, cursor, 255 = no key pressed, name
// font, name length and name), with the keyboards table (main table's GUID 14): the key map's offset at
// 4, font at 8, no display lines, picture -1 (none). The info, flash, calibration, date and SD browser
// screens read nothing: the program draws its own pictures for them.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PlcStandIn
{
    public partial class StandInPlc
    {
        private const int DosLineSize = 40, DosLines = 24;

        private static readonly string[] s_Screens =
        {
            "", "info", "dos", "keypad", "flash", "calibration", "hmi", "weekday", "monthday", "month", "textkeypad", "", "", "", "", "sdbrowser",
        };

        private int m_Screen = 6, m_DosScreen, m_DosLine;
        private string[] m_Keypad;

        private void RegisterColourScreens()
        {
            BinaryCommands[0x17] = c => m_Keypad == null ? new byte[1]
                : new byte[] { 100, 0, 0 }.Concat(Counted(m_Keypad[2])).Concat(new byte[] { 0, (byte)KeypadValue().Length }).Concat(Counted(KeypadValue())).ToArray();
            BinaryCommands[0x1F] = c => m_Keypad == null ? new byte[1]
                : new byte[] { 100, 0, 0 }.Concat(Counted(KeypadValue())).Concat(new byte[] { (byte)KeypadValue().Length, 255, 0 }).Concat(Counted(m_Keypad[2])).ToArray();
        }

        /// <summary>A new page file: back to the HMI page, and an empty DOS screen right after the reserved bytes.</summary>
        private void ClearScreens()
        {
            m_Screen = 6;
            m_Keypad = null;
            m_DosLine = 0;
            m_DosScreen = Put(Enumerable.Repeat((byte)' ', DosLineSize * DosLines).ToArray());
        }

        /// <summary>Takes in a statement of this file; false if it is none of them.</summary>
        private bool ScreenStatement(string[] words)
        {
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "screen":
                    m_Screen = Array.IndexOf(s_Screens, words[1]);
                    if (m_Screen <= 0) throw new InvalidDataException("page file: unknown screen " + words[1]);
                    return true;
                case "dos":
                    if (m_DosLine == DosLines) throw new InvalidDataException("page file: more than " + DosLines + " dos lines");
                    Poke(m_DosScreen + DosLineSize * m_DosLine++, Encoding.ASCII.GetBytes(rest.PadRight(DosLineSize).Substring(0, DosLineSize)));
                    return true;
                case "keypad":
                    m_Keypad = new[] { words[1], words[2], string.Join(" ", words.Skip(3)) };
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The keyboards table: the key map at 12, font 0 at 8; the map has no display lines and no picture.</summary>
        private byte[] KeyboardsTable()
        {
            var table = new byte[24];
            BitConverter.GetBytes(12).CopyTo(table, 4);
            BitConverter.GetBytes(-1).CopyTo(table, 18);
            return table;
        }

        private string KeypadValue() => GetOperand(OperandType(m_Keypad[0]), int.Parse(m_Keypad[1])).ToString();

        private static byte[] Counted(string text) => new[] { (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();
    }
}
