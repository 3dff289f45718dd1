// Device stand-in: the screens of the V130, the monochrome graphic and the text models, each put into
// the memory layout that the Remote Operator's presenter for that model reads. The screen comes from
// the picture (png, bmp) or, for text models, the text file given with --screen; a change of that
// file shows at the next read.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace PlcStandIn
{
    public partial class StandInPlc
    {
        /// <summary>
        /// Layout and size of each monochrome model, as the Remote Operator's model XML gives them:
        /// V130, StandingBytes or LayingBytes with the display size in pixels, Text with characters x lines.
        /// </summary>
        private static readonly Dictionary<string, string> MonoModels = new Dictionary<string, string>
        {
            { "V130", "V130 128x64" },
            { "V120", "StandingBytes 128x64" }, { "V230", "StandingBytes 240x64" }, { "V260", "StandingBytes 240x64" },
            { "V280", "LayingBytes 320x240" }, { "V290", "LayingBytes 320x240" }, { "V530", "LayingBytes 320x240" },
            { "M90", "Text 16x1" }, { "M91", "Text 16x2" }, { "Jazz", "Text 16x2" },
        };

        private string m_Layout;
        private int m_Width, m_Height;
        private DateTime m_ScreenStamp;
        /// <summary>Dark pixels of the screen picture, [x, y].</summary>
        private bool[,] m_Pixels;
        private string m_Text;
        /// <summary>Set when the screen file was read anew; the next status read reports a changed screen.</summary>
        private bool m_ScreenChanged;

        partial void RegisterMonoScreens()
        {
            if (!MonoModels.TryGetValue(Model, out var entry)) return;
            var parts = entry.Split(' ');
            var size = parts[1].Split('x');
            m_Layout = Option("layout", parts[0]);
            m_Width = int.Parse(size[0]);
            m_Height = int.Parse(size[1]);
            m_Pixels = new bool[m_Width, m_Height];
            m_Text = new string(' ', m_Width * m_Height);
            switch (m_Layout)
            {
                case "V130":
                    // Sub-command 1 is the left half of the display, 0 the right half.
                    BinaryCommands[0x1C] = c => V130Half(c.SubCommand == 1 ? 0 : 64);
                    break;
                case "Text":
                    // Byte 26 of the terminal settings is the HMI language (0).
                    AsciiCommands["DRS"] = c => "DR" + new string('0', 64);
                    AsciiCommands["RS"] = c => { ReadScreen(); return "RS" + string.Concat(m_Text.Select(ch => ((byte)ch).ToString("X2"))); };
                    break;
                default:
                    BinaryCommands[0x4D] = c => ScreenStatus();
                    BinaryCommands[0x09] = c => new byte[0]; // no variables on the page
                    BinaryCommands[0x08] = c => ScreenMemory(c, m_Layout == "StandingBytes");
                    BinaryCommands[0x06] = c =>
                    {
                        var reply = new byte[Math.Max(c.ElementsCount, 188)];
                        BitConverter.GetBytes(int.Parse(Option("crc", "0"))).CopyTo(reply, 184); // the displays CRC
                        return reply;
                    };
                    break;
            }
        }

        /// <summary>Reads the --screen file again if its time stamp changed.</summary>
        private void ReadScreen()
        {
            var path = Option("screen", null);
            if (path == null || !File.Exists(path) || File.GetLastWriteTimeUtc(path) == m_ScreenStamp) return;
            var stamp = File.GetLastWriteTimeUtc(path);
            try
            {
                if (m_Layout == "Text")
                {
                    var lines = File.ReadAllLines(path);
                    m_Text = string.Concat(Enumerable.Range(0, m_Height).Select(i => (i < lines.Length ? lines[i] : "").PadRight(m_Width).Substring(0, m_Width)));
                }
                else
                {
                    using (var picture = new Bitmap(path))
                    {
                        for (int x = 0; x < m_Width; x++)
                            for (int y = 0; y < m_Height; y++)
                            {
                                var pixel = x < picture.Width && y < picture.Height ? picture.GetPixel(x, y) : Color.White;
                                m_Pixels[x, y] = pixel.A >= 128 && pixel.GetBrightness() < 0.5f;
                            }
                    }
                }
            }
            catch (Exception)
            {
                return; // a file still being written: the next read tries again
            }
            m_ScreenStamp = stamp;
            m_ScreenChanged = true;
        }

        /// <summary>
        /// One half of the V130 display: 8 bands of 64 bytes, byte band*64+c a column of 8 pixels (bit n
        /// the n-th row of the band), the half turned by 180°.
        /// </summary>
        private byte[] V130Half(int left)
        {
            ReadScreen();
            var half = new byte[512];
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 64; y++)
                    if (m_Pixels[left + x, y])
                        half[(63 - y) / 8 * 64 + 63 - x] |= (byte)(1 << ((63 - y) % 8));
            return half;
        }

        /// <summary>Page 0; status bit 30 (screen changed) once after the screen file changed.</summary>
        private byte[] ScreenStatus()
        {
            ReadScreen();
            var reply = new byte[12];
            if (m_ScreenChanged) reply[5] = 0x40;
            m_ScreenChanged = false;
            return reply;
        }

        /// <summary>
        /// A rectangle of screen memory in 2-byte units: NumOfRows rows of ElementSize units from Address,
        /// RowSize units apart. StandingBytes: a byte is a column of 8 pixels of one 8-line band, top pixel
        /// in the high bit, bands W bytes long. LayingBytes: a byte is 8 pixels of one line, left pixel in
        /// the high bit, lines W/8 bytes long.
        /// </summary>
        private byte[] ScreenMemory(BinaryCommand c, bool standing)
        {
            ReadScreen();
            int elementSize = BitConverter.ToInt16(c.Outgoing, 0), rows = BitConverter.ToInt16(c.Outgoing, 2), rowSize = BitConverter.ToInt32(c.Outgoing, 4);
            var memory = new byte[m_Width * m_Height / 8];
            for (int x = 0; x < m_Width; x++)
                for (int y = 0; y < m_Height; y++)
                    if (m_Pixels[x, y])
                    {
                        if (standing) memory[y / 8 * m_Width + x] |= (byte)(0x80 >> (y % 8));
                        else memory[y * (m_Width / 8) + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
            var reply = new byte[rows * elementSize * 2];
            for (int r = 0; r < rows; r++)
                for (int i = 0; i < elementSize * 2; i++)
                {
                    int address = 2 * (c.Address + r * rowSize) + i;
                    if (address < memory.Length) reply[r * elementSize * 2 + i] = memory[address];
                }
            return reply;
        }
    }
}
