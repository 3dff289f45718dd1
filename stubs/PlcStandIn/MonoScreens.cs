// Device stand-in: the screens of the V130, the monochrome graphic and the text models, each put into
// the memory layout that the Remote Operator's presenter for that model reads. The screen comes from
// the picture (png, bmp) or, for text models, the text file given with --screen; a change of that
// file shows at the next read. For the monochrome graphic models the text file given with --state
// (re-read the same way) holds the PLC's mode and page variables, a line each:
//   numeric NAME VALUE       the numeric keypad (status bit 28), NAME and VALUE in its name and value strips
//   alnum KEY NAME VALUE     the alphanumeric keypad (bit 26) with key byte KEY (0, 1, 2: its pictures)
//   info, infokeyboard, touch, symbols    info mode (bit 31; it reads variable 0), the info keyboard (27),
//                            touch settings (29), the symbols screen (25)
//   var LEFT TOP WIDTH HEIGHT VALUE       a page variable, in table order, VALUE written in its rectangle;
//                            a new VALUE sets its status bit, a new count of variables reports a changed screen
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

        /// <summary>The status bit of each mode of the --state file.</summary>
        private static readonly Dictionary<string, int> ModeBits = new Dictionary<string, int>
        {
            { "symbols", 25 }, { "alnum", 26 }, { "infokeyboard", 27 }, { "numeric", 28 }, { "touch", 29 }, { "info", 31 },
        };

        private string m_Layout;
        private int m_Width, m_Height;
        private DateTime m_ScreenStamp;
        /// <summary>Dark pixels of the screen picture, and of the screen with the --state file's values on it, [x, y].</summary>
        private bool[,] m_Picture, m_Pixels;
        private string m_Text;
        /// <summary>Set when the screen file was read anew; the next status read reports a changed screen.</summary>
        private bool m_ScreenChanged;
        private DateTime m_StateStamp;
        /// <summary>The words of the mode line (none: the page) and of each variable line of the --state file.</summary>
        private string[] m_Mode = new string[0];
        private string[][] m_Vars = new string[0][];
        /// <summary>Status bits of the variables whose value changed since the last status read.</summary>
        private uint m_VarsChanged;

        partial void RegisterMonoScreens()
        {
            if (!MonoModels.TryGetValue(Model, out var entry)) return;
            var parts = entry.Split(' ');
            var size = parts[1].Split('x');
            m_Layout = Option("layout", parts[0]);
            m_Width = int.Parse(size[0]);
            m_Height = int.Parse(size[1]);
            m_Picture = new bool[m_Width, m_Height];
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
                    BinaryCommands[0x09] = c => { ReadScreen(); return m_Vars.SelectMany(VariableRecord).ToArray(); };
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

        /// <summary>Reads the --screen and --state files again if their time stamps changed.</summary>
        private void ReadScreen()
        {
            var path = Option("screen", null);
            var newScreen = path != null && File.Exists(path) && File.GetLastWriteTimeUtc(path) != m_ScreenStamp;
            var newState = m_Layout != "Text" && ReadState();
            if (!newScreen && !newState) return;
            var stamp = newScreen ? File.GetLastWriteTimeUtc(path) : m_ScreenStamp;
            try
            {
                if (m_Layout == "Text")
                {
                    var lines = File.ReadAllLines(path);
                    m_Text = string.Concat(Enumerable.Range(0, m_Height).Select(i => (i < lines.Length ? lines[i] : "").PadRight(m_Width).Substring(0, m_Width)));
                }
                else
                {
                    if (newScreen)
                        using (var picture = new Bitmap(path))
                        {
                            for (int x = 0; x < m_Width; x++)
                                for (int y = 0; y < m_Height; y++)
                                {
                                    var pixel = x < picture.Width && y < picture.Height ? picture.GetPixel(x, y) : Color.White;
                                    m_Picture[x, y] = pixel.A >= 128 && pixel.GetBrightness() < 0.5f;
                                }
                        }
                    DrawState();
                }
            }
            catch (Exception)
            {
                return; // a file still being written: the next read tries again
            }
            if (!newScreen) return;
            m_ScreenStamp = stamp;
            m_ScreenChanged = true;
        }

        /// <summary>Reads the --state file again if its time stamp changed; true if it was read.</summary>
        private bool ReadState()
        {
            var path = Option("state", null);
            if (path == null || !File.Exists(path) || File.GetLastWriteTimeUtc(path) == m_StateStamp) return false;
            var stamp = File.GetLastWriteTimeUtc(path);
            var lines = File.ReadAllLines(path).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 0).ToArray();
            m_StateStamp = stamp;
            var vars = lines.Where(w => w[0] == "var").ToArray();
            if (vars.Length != m_Vars.Length) m_ScreenChanged = true;
            else
                for (int i = 0; i < Math.Min(vars.Length, 24); i++)
                    if (WordsFrom(vars[i], 5) != WordsFrom(m_Vars[i], 5)) m_VarsChanged |= 1u << i;
            m_Vars = vars;
            m_Mode = lines.FirstOrDefault(w => ModeBits.ContainsKey(w[0])) ?? new string[0];
            return true;
        }

        /// <summary>The words from <paramref name="from"/> on, joined by spaces.</summary>
        private static string WordsFrom(string[] words, int from) => string.Join(" ", words.Skip(from));

        /// <summary>
        /// The picture with each variable's value in its rectangle and, in a keypad mode, the variable's name
        /// and value in the strips that the presenter reads over its keypad picture.
        /// </summary>
        private void DrawState()
        {
            using (var state = new Bitmap(m_Width, m_Height))
            {
                using (var g = Graphics.FromImage(state))
                {
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                    foreach (var v in m_Vars)
                        Strip(g, WordsFrom(v, 5), int.Parse(v[1]), int.Parse(v[2]), int.Parse(v[3]), int.Parse(v[4]));
                    if (m_Mode.FirstOrDefault() == "numeric")
                    {
                        Strip(g, m_Mode[1], 7, 8, 305, 34);
                        Strip(g, WordsFrom(m_Mode, 2), 6, 80, 139, 30);
                    }
                    if (m_Mode.FirstOrDefault() == "alnum")
                    {
                        Strip(g, m_Mode[2], 7, 8, 305, 34);
                        Strip(g, WordsFrom(m_Mode, 3), 6, 46, 308, 54);
                    }
                }
                for (int x = 0; x < m_Width; x++)
                    for (int y = 0; y < m_Height; y++)
                    {
                        var pixel = state.GetPixel(x, y);
                        m_Pixels[x, y] = pixel.A < 128 ? m_Picture[x, y] : pixel.GetBrightness() < 0.5f;
                    }
            }
        }

        /// <summary>A white rectangle with the text in it, black.</summary>
        private static void Strip(Graphics g, string text, int left, int top, int width, int height)
        {
            g.FillRectangle(Brushes.White, left, top, width, height);
            using (var font = new Font(FontFamily.GenericSansSerif, height * 0.6f, GraphicsUnit.Pixel))
                g.DrawString(text, font, Brushes.Black, new RectangleF(left, top, width, height));
        }

        /// <summary>A variable's 10-byte record in the table: Int16 left at 2, Int16 width at 4, byte top at 6, byte height at 7.</summary>
        private static byte[] VariableRecord(string[] v)
        {
            var record = new byte[10];
            BitConverter.GetBytes(short.Parse(v[1])).CopyTo(record, 2);
            BitConverter.GetBytes(short.Parse(v[3])).CopyTo(record, 4);
            record[6] = byte.Parse(v[2]);
            record[7] = byte.Parse(v[4]);
            return record;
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

        /// <summary>
        /// Page 0; status bit 30 (screen changed) once after the screen file changed, the bits of the variables
        /// changed since the last read, the mode's bit, and at byte 9 the alphanumeric keypad's key byte.
        /// </summary>
        private byte[] ScreenStatus()
        {
            ReadScreen();
            var reply = new byte[12];
            var status = m_VarsChanged | (m_ScreenChanged ? 1u << 30 : 0);
            if (m_Mode.Length > 0) status |= 1u << ModeBits[m_Mode[0]];
            BitConverter.GetBytes(status).CopyTo(reply, 2);
            if (m_Mode.FirstOrDefault() == "alnum") reply[9] = byte.Parse(m_Mode[1]);
            m_ScreenChanged = false;
            m_VarsChanged = 0;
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
