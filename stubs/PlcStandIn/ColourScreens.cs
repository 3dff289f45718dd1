// Device stand-in: the screens of a colour model other than its HMI page (ColourPage.cs), for the Remote
// Operator's colour presenter. A statement in the page file puts the stand-in into one of them; what that
// screen's code reads is answered from the stand-in's memory. Going back to the page: "screen hmi", or
// remove the statement.
//
// Page file statements (with those of ColourPage.cs):
//   screen NAME [N]                   the screen the PLC reports (0x15): hmi (default), info, dos, keypad,
//                                     flash, calibration, weekday, monthday, month, textkeypad, groups,
//                                     alarms [of group N], details or history [of alarm N], sdbrowser
//   dos TEXT                          the next line of the DOS screen (40 characters a line, 24 lines), kept
//                                     at 256, the address the V350 and V1040 model files give
//   keypad TYPE ADDR NAME             the variable the keypads edit: its name and operand, whose value they show
//   group ID NAME                     an alarm group
//   alarm GROUP ID PRIORITY NAME      an alarm of that group, active since the file was read; PRIORITY is low,
//                                     medium, high or emergency
//   cleared SECONDS                   the alarms fell, were acknowledged and reset SECONDS after they rose
//
// What the screens read: 0x17 the numeric keypad ([0] 100, format, title font, title length and title,
// a spare byte, cursor, value length and value) and MI 49 (0: no limit screen); 0x1F the alphanumeric
// keypad (100, 0 keyboard lines, key map 0, value length and value, cursor, 255 = no key pressed, name
// font, name length and name), with the keyboards table (main table's GUID 14): the key map's offset at
// 4, font at 8, no display lines, picture -1 (none). The alarm screens: the alarms table (the main
// table's GUID 16: counts at 4 and 6, the 38 label string IDs from 10, date format at 134); 0x1B a
// storage string by ID ([1] 1, font at 2, zero-ended text from 4; labels are 1-38, names follow); 0x21
// to 0x24 a 4-byte header (screen 11-14, item count, flags) and the groups (8 bytes each), the group's
// alarms highest priority first (18 bytes, the priority 0-3, colours by it), or one alarm's details (22)
// or history (40), times as BCD bytes (seconds, minutes, hours, weekday, day, month, year). The info,
// flash, calibration, date and SD browser screens read nothing: the program draws its own pictures for them.
using System;
using System.Collections.Generic;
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
            "", "info", "dos", "keypad", "flash", "calibration", "hmi", "weekday", "monthday", "month", "textkeypad",
            "groups", "alarms", "details", "history", "sdbrowser",
        };

        private static readonly string[] s_Labels =
        {
            "Alarm groups", "Esc", "ID", "Rst", "Count", "Group name", "Info", "Rst", "Refresh", "<", ">", "Group", "Active alarms", "ID",
            "Time On", "Ack", "Alarm", "Info", "Priority", "Alarm", "Group", "ID", "Date", "Count", "Ack", "Active", "Y", "N",
            "Emergency", "High", "Medium", "Low", "History", "Rise Time", "Fall Time", "Ack Time", "Reset Time", "Duration",
        };

        private static readonly string[] s_Priorities = { "low", "medium", "high", "emergency" };

        private int m_Screen = 6, m_ScreenItem, m_DosScreen, m_DosLine;
        private string[] m_Keypad;
        private readonly List<string> m_Strings = new List<string>();
        private readonly List<(int Id, int Name)> m_Groups = new List<(int, int)>();
        private readonly List<(int Group, int Id, int Priority, int Name)> m_Alarms = new List<(int, int, int, int)>();
        private DateTime m_AlarmsOn;
        private DateTime? m_AlarmsCleared;

        private void RegisterColourScreens()
        {
            BinaryCommands[0x17] = c => m_Keypad == null ? new byte[1]
                : new byte[] { 100, 0, 0 }.Concat(Counted(m_Keypad[2])).Concat(new byte[] { 0, (byte)KeypadValue().Length }).Concat(Counted(KeypadValue())).ToArray();
            BinaryCommands[0x1F] = c => m_Keypad == null ? new byte[1]
                : new byte[] { 100, 0, 0 }.Concat(Counted(KeypadValue())).Concat(new byte[] { (byte)KeypadValue().Length, 255, 0 }).Concat(Counted(m_Keypad[2])).ToArray();
            BinaryCommands[0x1B] = c =>
            {
                int id = BitConverter.ToInt16(c.Outgoing, 2);
                return id > 0 && id < m_Strings.Count ? new byte[] { 0, 1, 0, 0 }.Concat(Encoding.ASCII.GetBytes(m_Strings[id] + "\0")).ToArray() : new byte[4];
            };
            BinaryCommands[0x21] = c => new byte[] { 11, (byte)m_Groups.Count, 0, 0 }.Concat(m_Groups.SelectMany(g => new byte[]
                { (byte)g.Id, 0, (byte)(m_Alarms.Any(a => a.Group == g.Id && a.Priority == 3) ? 1 : 0), 0 }
                .Concat(Word(m_Alarms.Count(a => a.Group == g.Id))).Concat(Word(g.Name)))).ToArray();
            BinaryCommands[0x22] = c =>
            {
                int group = m_ScreenItem > 0 ? m_ScreenItem : m_Groups.Select(g => g.Id).FirstOrDefault();
                var alarms = m_Alarms.Where(a => a.Group == group).OrderByDescending(a => a.Priority).ThenBy(a => a.Id).ToList();
                return new byte[] { 12, (byte)alarms.Count, (byte)(alarms.Count > 0 ? 1 : 0), 0 }.Concat(alarms.SelectMany(a => new byte[]
                    { (byte)a.Group, 2, (byte)a.Priority, 7, new byte[] { 97, 98, 99, 96 }[a.Priority], 0 }
                    .Concat(Word(a.Id)).Concat(Word(a.Name)).Concat(Bcd(m_AlarmsOn)))).ToArray();
            };
            BinaryCommands[0x23] = c => Alarm(13, Word(1).Concat(new byte[] { 1, 0 }).Concat(Word(0)).Concat(Bcd(m_AlarmsOn)));
            BinaryCommands[0x24] = c => Alarm(14, Bcd(m_AlarmsOn).Concat(m_AlarmsCleared == null ? new byte[24]
                : Enumerable.Repeat(Bcd(m_AlarmsCleared.Value), 3).SelectMany(b => b)));
        }

        /// <summary>A page file read anew: the HMI page, no keypad, alarms or DOS text; the DOS screen (spaces) right after the reserved bytes, at 256.</summary>
        private void ClearScreens()
        {
            m_Screen = 6;
            m_Keypad = null;
            m_DosLine = 0;
            m_Strings.Clear();
            m_Strings.Add("");
            m_Strings.AddRange(s_Labels);
            m_Groups.Clear();
            m_Alarms.Clear();
            m_AlarmsOn = DateTime.Now;
            m_AlarmsCleared = null;
            m_DosScreen = Put(Enumerable.Repeat((byte)' ', DosLineSize * DosLines).ToArray());
        }

        /// <summary>Takes in a statement of this file; false if it is none of them.</summary>
        private bool ScreenStatement(string[] words)
        {
            switch (words[0])
            {
                case "screen":
                    m_Screen = Array.IndexOf(s_Screens, words[1]);
                    m_ScreenItem = words.Length > 2 ? int.Parse(words[2]) : 0;
                    if (m_Screen <= 0) throw new InvalidDataException("page file: unknown screen " + words[1]);
                    return true;
                case "dos":
                    if (m_DosLine == DosLines) throw new InvalidDataException("page file: more than " + DosLines + " dos lines");
                    Poke(m_DosScreen + DosLineSize * m_DosLine++, Encoding.ASCII.GetBytes(WordsFrom(words, 1).PadRight(DosLineSize).Substring(0, DosLineSize)));
                    return true;
                case "keypad":
                    m_Keypad = new[] { words[1], words[2], WordsFrom(words, 3) };
                    return true;
                case "group":
                    m_Groups.Add((int.Parse(words[1]), m_Strings.Count));
                    m_Strings.Add(WordsFrom(words, 2));
                    return true;
                case "alarm":
                    int priority = Array.IndexOf(s_Priorities, words[3]);
                    if (priority < 0) throw new InvalidDataException("page file: unknown priority " + words[3]);
                    m_Alarms.Add((int.Parse(words[1]), int.Parse(words[2]), priority, m_Strings.Count));
                    m_Strings.Add(WordsFrom(words, 4));
                    return true;
                case "cleared":
                    m_AlarmsCleared = m_AlarmsOn.AddSeconds(int.Parse(words[1]));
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

        /// <summary>The alarms table: the alarm and group counts, the labels' string IDs and the date format (6, DD/MM/YY).</summary>
        private byte[] AlarmsTable()
        {
            var table = new byte[136];
            BitConverter.GetBytes((short)m_Alarms.Count).CopyTo(table, 4);
            BitConverter.GetBytes((short)m_Groups.Count).CopyTo(table, 6);
            for (int i = 1; i <= s_Labels.Length; i++) BitConverter.GetBytes((short)i).CopyTo(table, 8 + 2 * i);
            table[134] = 6;
            return table;
        }

        /// <summary>The details (13) or history (14) of the alarm the screen names, or of the first alarm the alarms screen would list.</summary>
        private byte[] Alarm(byte screen, IEnumerable<byte> rest)
        {
            var alarm = m_Alarms.OrderBy(a => m_Groups.FindIndex(g => g.Id == a.Group)).ThenByDescending(a => a.Priority).ThenBy(a => a.Id)
                .FirstOrDefault(a => m_ScreenItem == 0 || a.Id == m_ScreenItem);
            if (alarm.Name == 0) return new byte[4];
            return new byte[] { screen, 1, 0, 0, (byte)alarm.Priority, (byte)alarm.Group }.Concat(Word(m_Groups.FirstOrDefault(g => g.Id == alarm.Group).Name))
                .Concat(Word(alarm.Id)).Concat(Word(alarm.Name)).Concat(rest).ToArray();
        }

        /// <summary>Seconds, minutes, hours, weekday (1 Sunday), day, month, year, each as two decimal digits in a byte.</summary>
        private static byte[] Bcd(DateTime t) =>
            new[] { t.Second, t.Minute, t.Hour, (int)t.DayOfWeek + 1, t.Day, t.Month, t.Year % 100, 0 }.Select(n => (byte)(n / 10 * 16 + n % 10)).ToArray();

        private static byte[] Word(int n) => BitConverter.GetBytes((short)n);

        private string KeypadValue() => GetOperand(OperandType(m_Keypad[0]), int.Parse(m_Keypad[1])).ToString();

        private static byte[] Counted(string text) => new[] { (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();
    }
}
