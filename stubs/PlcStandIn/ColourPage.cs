// Device stand-in: the HMI page of a colour model, for the Remote Operator's colour presenter. Given
// --page FILE, the stand-in keeps one page in its memory, with the tables the presenter reads around
// it, and the fonts and pictures that a cache file is made from. The file is read again whenever it
// changes on disk, so a page or an operand value can be changed while the program watches.
//
// Use a model that the program shows in colour, with the width its model file gives, e.g.
//   PlcStandIn.exe --model V350 --port 20256 --page page.txt       (page.txt: "width 320", ...)
// Page file: one statement a line; '#' starts a comment; coordinates are pixels from the top left;
// colours are palette indexes (0 red, 1 green, 2 blue, 3 yellow, 4 magenta, 5 cyan, 6 white, 7 black).
//   width W                           display width of the model (required; positions are kept as y*W+x)
//   background C                      page background colour
//   rectangle X Y W H C [T]           outline, T pixels thick (default 1)
//   line X1 Y1 X2 Y2 C [T]            line, T pixels thick (default 1)
//   ellipse X Y W H C                 ellipse outline in the box
//   numeric X Y DIGITS TYPE ADDR C B  the value of operand TYPE ADDR (TYPE as the driver names it: MI,
//                                     ML, DW, ...) in DIGITS places, text colour C on a box of colour B,
//                                     drawn with font 0
//   image X Y W H C                   a W×H picture filled with C and framed in black, kept with the
//                                     pictures a cache file is made from
//   The kinds of ColourElements.cs (TEXT one word, '_' shown as a space; B a box colour, C a text colour;
//   TYPE ADDR an operand as for numeric; texts are drawn at X+2, Y+2):
//   roundrectangle X Y W H C          rounded outline
//   text X Y W H B C TEXT             static text on a box
//   button X Y W H G C TEXT           raised button of gradient G (0 red, 1 green, 2 blue, 3 yellow)
//   binarytext X Y W H TYPE ADDR B0 C0 TEXT0 B1 C1 TEXT1   TEXT0 while the operand is 0, else TEXT1
//   textlist X Y W H TYPE ADDR B C TEXT...                 the operand's value picks the text (from 0)
//   textrange X Y W H TYPE ADDR B C FROM TO TEXT [FROM TO TEXT...]   the text whose range holds the value
//   ascii X Y W H TYPE ADDR CHARS B C the characters kept in operands from TYPE ADDR, low byte first
//   bargraph X Y W H TYPE ADDR MIN MAX B C [DIR]   bar of colour C in a box of B (DIR 0 up, 1 down, 2 right, 3 left)
//   sdbrowser X Y W H B C TEXT        SD browser's label      password X Y W H B C TEXT   password field's text
//   leds X Y W H TYPE ADDR B OFF ON T...   a LED a threshold T, colour ON once the value reaches it
//   meter X Y W H TYPE ADDR MIN MAX B C    needle of colour C over a dial picture of B (left at MIN, right at MAX)
//   meterlist X Y W H TYPE ADDR MIN MAX B C TYPE1 ADDR1 [TYPE2 ADDR2...]   the value picks the meter (from 0)
//   tank X Y W H TYPE ADDR MIN MAX B C     level of colour C in a tank picture of B
//   thermometer X Y W H TYPE ADDR MIN MAX C TC   column of C, 2 labels in TC, on a grey frame
//   binaryimage X Y W H TYPE ADDR C0 C1    picture (as image) filled with C0 while the value is 0, C1 while 1
//   imagelist X Y W H TYPE ADDR C...       the value picks the picture (from 0)
//   imagerange X Y W H TYPE ADDR FROM TO C [FROM TO C...]   the picture whose range holds the value
//   counter X Y W H TYPE ADDR DIGITS B C   numericrange X Y W H TYPE ADDR DIGITS B C [FROM TO B C...] (colours by range)
//   timer X Y W H TYPE ADDR MODE B C       hundredths in MODE 0-8 (7 hh.mm.ss.hh)
//   rtc X Y W H FORMAT B C                 the clock in SystemInt 30-34 (s, h·100+min, month·100+yy, year, weekday)
//   utc X Y W H TYPE ADDR DATE TIME B C    seconds since 1900 (DATE 4-7, TIME 0 hh:mm, 1 hh:mm:ss)
//   timefunction X Y W H TYPE ADDR F B C   F 0 the value's hex digits as hh:mm; 1 weekdays, 2 days, 3 months lit by its bits
//   trend X Y W H TYPE ADDR MIN MAX B C [V...]   a curve of C from MIN to MAX on a box of B (W ≥ 210, H ≥ 90), its ring
//                                     buffer holding the samples V..., then one sample of the operand a second
//   operand TYPE ADDR VALUE           sets an operand (at start and at each re-read)
//   version N                         pointer-table version (default 4; below 4 the program refuses the PLC)
//   screen, dos, keypad, group, alarm the other screens and what they show: see ColourScreens.cs
//
// What the presenter reads, and where it is here:
//   0x10/0x0C pointer table, 0x01/0x00 its version byte [2]; 0x15 screen status (6 = HMI page, GUID; others: ColourScreens.cs);
//   0x16 address and length of a table by GUID, 0x01/0x04 its bytes: 11 fonts info ("FI", LOGFONTs),
//   13 main table (GUIDs of alarms and keyboards: ColourScreens.cs; of the page's trends: ColourElements.cs), the page (20 on: a changed
//   file is a new page) and its elements (1000 on), laid out as the entity classes read them; 0x19
//   "MRd", several reads at once; 0x1E trend buffer pointers and 0x1D a trend's state (ColourElements.cs);
//   0x18/0x00 and 0x18/0x01 the CRC-32 of the fonts and of the pictures;
//   0x10/0x04 and 0x10/0x07 the addresses of the fonts and of the picture library, read with 0x01/0x01;
//   0x0B/0x02 and 0x13/0x00 blind mode on and off (logged). A numeric's value is kept at byte 58 of its
//   element, refreshed from the operand at each read, as the PLC does.
// Fonts: two bitmap fonts (digits, '-', '.', '*', space and char 1) drawn from one 3×5 pattern at two
// scales. Each has a 2048-byte header (height at 2; char c from 1 at 8c-4: glyph address, word count,
// width) after a 2048-byte main header (count at 24, font CRCs at 256). Pictures: a 36-byte library
// header ("IT", CRC, word-sum checksum, count), 24-byte picture headers, 8-bit pixels run-length coded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PlcStandIn
{
    public partial class StandInPlc
    {
        private static readonly Dictionary<char, string> s_Glyphs = new Dictionary<char, string>
        {
            { '0', "####.##.##.####" }, { '1', ".#.##..#..#.###" }, { '2', "###..#####..###" }, { '3', "###..####..####" },
            { '4', "#.##.####..#..#" }, { '5', "####..###..####" }, { '6', "####..####.####" }, { '7', "###..#..#..#..#" },
            { '8', "####.#####.####" }, { '9', "####.####..####" }, { '-', "......###......" }, { '.', ".............#." },
            { '*', "...#.#.#.#.#..." }, { ' ', "..............." }, { '\u0001', "..............." },
        };

        private static uint[] s_CrcTable;

        private readonly List<byte> m_Memory = new List<byte>();
        private readonly Dictionary<int, int[]> m_Tables = new Dictionary<int, int[]>();
        private readonly List<int[]> m_Numerics = new List<int[]>();
        private DateTime m_PageWritten;
        private int m_PageGuid = 19, m_PointerTable, m_Fonts, m_FontsCrc, m_Images, m_ImagesCrc;

        partial void RegisterColourPage()
        {
            if (!Options.ContainsKey("page")) return;
            LoadPage();
            BinaryCommands[0x01] = c => Read(c.Address, c.ElementsCount);
            // the first request of a screen, of the pointer reads and of the CRC reads takes in a changed page file
            Func<Func<BinaryCommand, byte[]>, Func<BinaryCommand, byte[]>> fresh = answer => c => { ReloadIfChanged(); return answer(c); };
            BinaryCommands[0x10] = fresh(c => BitConverter.GetBytes(c.SubCommand == 0x0C ? m_PointerTable : c.SubCommand == 0x04 ? m_Fonts
                : c.SubCommand == 0x07 ? m_Images : throw new InvalidOperationException("unknown pointer 0x" + c.SubCommand.ToString("X2"))));
            BinaryCommands[0x15] = fresh(c => new byte[] { 0, (byte)m_Screen }.Concat(BitConverter.GetBytes((ushort)m_PageGuid)).ToArray());
            BinaryCommands[0x16] = c => Table(BitConverter.ToUInt16(c.Outgoing, 2));
            BinaryCommands[0x18] = fresh(c => new byte[6].Concat(BitConverter.GetBytes(c.SubCommand == 0 ? m_FontsCrc : m_ImagesCrc)).ToArray());
            BinaryCommands[0x19] = c => Enumerable.Range(0, c.Outgoing[3])
                .SelectMany(i => Read(BitConverter.ToInt32(c.Outgoing, 4 + i * 6), BitConverter.ToUInt16(c.Outgoing, 8 + i * 6))).ToArray();
            BinaryCommands[0x1E] = c => TrendPointers();
            BinaryCommands[0x1D] = TrendState;
            BinaryCommands[0x0B] = c => Encoding.ASCII.GetBytes(Logged("blind mode on", ""));
            BinaryCommands[0x13] = c => Encoding.ASCII.GetBytes(Logged("blind mode off", ""));
            RegisterColourScreens();
        }

        private byte[] Table(int guid)
        {
            if (!m_Tables.TryGetValue(guid, out var table)) throw new InvalidOperationException("no table " + guid);
            return new byte[2].Concat(BitConverter.GetBytes(table[0])).Concat(BitConverter.GetBytes(table[1])).ToArray();
        }

        private byte[] Read(int address, int count)
        {
            if (address < 0 || count < 0 || address + count > m_Memory.Count) throw new InvalidOperationException("read outside memory at " + address);
            foreach (var numeric in m_Numerics)
            {
                Poke(numeric[0], BitConverter.GetBytes(GetOperand((byte)numeric[1], numeric[2])));
            }
            return m_Memory.GetRange(address, count).ToArray();
        }

        /// <summary>A changed file is a new page (the next GUID), so that the program reads it all again.</summary>
        private void ReloadIfChanged()
        {
            if (File.GetLastWriteTimeUtc(Options["page"]) != m_PageWritten) LoadPage();
        }

        private void LoadPage()
        {
            m_PageWritten = File.GetLastWriteTimeUtc(Options["page"]);
            m_PageGuid = m_PageGuid == 99 ? 20 : m_PageGuid + 1;
            m_Memory.Clear();
            m_Tables.Clear();
            m_Numerics.Clear();
            Put(new byte[0x100]);
            ClearScreens();
            var elements = new List<int>();
            var images = new List<byte[]>();
            int width = 0, background = 0, version = 4;
            foreach (var line in File.ReadAllLines(Options["page"]))
            {
                var words = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                Func<int, int> n = i => i < words.Length ? int.Parse(words[i]) : 1;
                Func<int, int, int> at = (x, y) => width > 0 ? y * width + x : throw new InvalidDataException("page file: 'width' must come first");
                int guid = 1000 + elements.Count;
                switch (words[0])
                {
                    case "width": width = n(1); continue;
                    case "background": background = n(1); continue;
                    case "version": version = n(1); continue;
                    case "operand": SetOperand(OperandType(words[1]), n(2), n(3)); continue;
                    case "rectangle":
                        int t = n(6);
                        AddElement(guid, 33, n(3), n(4), at(n(1), n(2)), 0, new byte[] { 0, 0, (byte)n(5), (byte)t }
                            .Concat(Segment(n(3), 0, at(n(1), n(2)))).Concat(Segment(n(3), 0, at(n(1), n(2) + n(4) - t)))
                            .Concat(Segment(0, n(4), at(n(1), n(2)))).Concat(Segment(0, n(4), at(n(1) + n(3) - t, n(2)))));
                        break;
                    case "line":
                        AddElement(guid, 32, 0, 0, at(n(1), n(2)), 0, new byte[] { 0, 0, (byte)n(5), (byte)n(6) }
                            .Concat(Segment(0xFFFF, 0xFFFF, at(n(1), n(2)))).Concat(BitConverter.GetBytes(at(n(3), n(4)))));
                        break;
                    case "ellipse":
                        AddElement(guid, 38, n(3), n(4), at(n(1), n(2)), 0, new byte[] { 0, 0, (byte)n(5), 0 }.Concat(Segment(n(3), n(4), at(n(1), n(2)))));
                        break;
                    case "numeric":
                        // font 0 at 2, text colour at 4, text position at 6, digits at 12; no unit (66)
                        var numeric = new byte[68];
                        numeric[4] = (byte)n(6);
                        BitConverter.GetBytes(at(n(1), n(2))).CopyTo(numeric, 6);
                        numeric[12] = (byte)n(3);
                        int address = AddElement(guid, 8, n(3) * 10 + 10, 16, at(n(1), n(2)), n(7), numeric, OperandType(words[4]));
                        m_Numerics.Add(new[] { address + 58, OperandType(words[4]), n(5) });
                        break;
                    case "image":
                        AddElement(guid, 23, n(3), n(4), at(n(1), n(2)), 0xFF, new byte[2].Concat(Picture(at(n(1), n(2)), n(3), n(4), n(5), images)));
                        break;
                    default:
                        if (ScreenStatement(words)) continue;
                        if (!AddColourElement(words, guid, n, at, images)) throw new InvalidDataException("page file: unknown statement " + words[0]);
                        break;
                }
                elements.Add(guid);
            }

            m_PointerTable = Put(new byte[] { 0, 0, (byte)version, 0 });
            AddTable(11, Encoding.ASCII.GetBytes("FI\0\u0001").Concat(LogFont(-16, "DejaVu Sans Mono")).ToArray());
            AddTable(13, new byte[8].Concat(BitConverter.GetBytes(16)).Concat(BitConverter.GetBytes(15)).Concat(BitConverter.GetBytes(14)).ToArray());
            AddTable(14, KeyboardsTable());
            AddTable(15, TrendsTable());
            AddTable(16, AlarmsTable());
            var page = new byte[34 + 2 * elements.Count];
            page[4] = (byte)background;
            page[5] = 6; page[6] = 2; page[8] = 7; page[9] = 3; page[11] = 6; page[12] = 4;
            BitConverter.GetBytes((ushort)elements.Count).CopyTo(page, 32);
            for (int i = 0; i < elements.Count; i++) BitConverter.GetBytes((ushort)elements[i]).CopyTo(page, 34 + 2 * i);
            AddTable(m_PageGuid, page);
            PutFonts();
            PutImages(images);
        }

        /// <summary>An element: the 90-byte table (type at 2; box at 40, 42, 44; colour at 48; operand type at 54) and its object data.</summary>
        private int AddElement(int guid, int type, int width, int height, int address, int colour, IEnumerable<byte> data, byte operandType = 0)
        {
            var table = new byte[90];
            table[2] = (byte)type;
            BitConverter.GetBytes((ushort)width).CopyTo(table, 40);
            BitConverter.GetBytes((ushort)height).CopyTo(table, 42);
            BitConverter.GetBytes(address).CopyTo(table, 44);
            table[48] = (byte)colour;
            table[54] = operandType;
            return AddTable(guid, table.Concat(data).ToArray());
        }

        private static IEnumerable<byte> Segment(int width, int height, int address) =>
            BitConverter.GetBytes((ushort)width).Concat(BitConverter.GetBytes((ushort)height)).Concat(BitConverter.GetBytes(address));

        private static byte OperandType(string name) => Evteria.ComDriver.Utils.FullBinaryOperandTypes[name].ByteValue;

        private static byte[] LogFont(int height, string face)
        {
            var logFont = new byte[60];
            BitConverter.GetBytes(height).CopyTo(logFont, 0);
            BitConverter.GetBytes(400).CopyTo(logFont, 16);
            Encoding.ASCII.GetBytes(face).CopyTo(logFont, 28);
            return logFont;
        }

        private void PutFonts()
        {
            var scales = new[] { 2, 3 };
            m_Fonts = Put(new byte[2048]);
            var headers = scales.Select(s => Put(new byte[2048])).ToArray();
            var starts = new List<int>();
            for (int f = 0; f < scales.Length; f++)
            {
                int s = scales[f], width = 4 * s, height = 6 * s, words = (width + 15) / 16;
                Poke(headers[f] + 2, BitConverter.GetBytes((ushort)height));
                foreach (var glyph in s_Glyphs.OrderBy(g => g.Key))
                {
                    var bits = new byte[words * 2 * height];
                    for (int y = 0; y < 5 * s; y++)
                        for (int x = 0; x < 3 * s; x++)
                            if (glyph.Value[y / s * 3 + x / s] == '#') bits[y * words * 2 + x / 8] |= (byte)(0x80 >> x % 8);
                    int address = Put(bits);
                    if (glyph.Key == '\u0001') starts.Add(address);
                    Poke(headers[f] + 8 * glyph.Key - 4, BitConverter.GetBytes(address).Concat(BitConverter.GetBytes((ushort)(words * height)))
                        .Concat(BitConverter.GetBytes((ushort)width)).ToArray());
                }
            }
            starts.Add(m_Memory.Count);
            m_Memory[m_Fonts + 24] = (byte)scales.Length;
            for (int f = 0; f < scales.Length; f++)
            {
                Poke(m_Fonts + 256 + 4 * f, BitConverter.GetBytes(Crc32(m_Memory.GetRange(starts[f], starts[f + 1] - starts[f]).ToArray())));
            }
            m_FontsCrc = Crc32(m_Memory.GetRange(m_Fonts, m_Memory.Count - m_Fonts).ToArray());
        }

        /// <summary>Each picture comes as its width and height (Int16 each) and its 8-bit pixels, rows padded to even.</summary>
        private void PutImages(List<byte[]> images)
        {
            m_Images = Put(new byte[36 + 24 * images.Count]);
            var library = new List<byte>(new byte[36]);
            foreach (var image in images)
            {
                var pixels = image.Skip(4).ToArray();
                var coded = RunLength(pixels);
                int address = Put(coded);
                library.AddRange(BitConverter.GetBytes(Crc32(pixels)).Concat(BitConverter.GetBytes(pixels.Length / 2)).Concat(image.Take(4))
                    .Concat(BitConverter.GetBytes(address)).Concat(new byte[] { 8, 1, 0, 0 }).Concat(BitConverter.GetBytes(coded.Length)));
            }
            var all = library.ToArray();
            all[0] = (byte)'I';
            all[1] = (byte)'T';
            Encoding.ASCII.GetBytes("Pictures").CopyTo(all, 12);
            BitConverter.GetBytes((short)images.Count).CopyTo(all, 28);
            BitConverter.GetBytes(m_Memory.Count - m_Images).CopyTo(all, 32);
            Poke(m_Images, all);
            m_ImagesCrc = Crc32(m_Memory.GetRange(m_Images + 36, m_Memory.Count - m_Images - 36).ToArray());
            BitConverter.GetBytes(m_ImagesCrc).CopyTo(all, 4);
            int sum = 0;
            for (int i = 0; i < all.Length; i += 2) sum += BitConverter.ToInt16(all, i);
            BitConverter.GetBytes(sum & 0xFFFFFF).CopyTo(all, 8);
            Poke(m_Images, all);
        }

        /// <summary>Runs of 3 or more as [count ≤ 128][byte]; the rest as [128 + count][bytes].</summary>
        private static byte[] RunLength(byte[] pixels)
        {
            var coded = new List<byte>();
            for (int i = 0; i < pixels.Length;)
            {
                int run = 1;
                while (i + run < pixels.Length && run < 128 && pixels[i + run] == pixels[i]) run++;
                if (run >= 3)
                {
                    coded.Add((byte)run);
                    coded.Add(pixels[i]);
                    i += run;
                    continue;
                }
                int start = i;
                while (i < pixels.Length && i - start < 127 && !(i + 2 < pixels.Length && pixels[i] == pixels[i + 1] && pixels[i] == pixels[i + 2])) i++;
                coded.Add((byte)(128 + i - start));
                coded.AddRange(pixels.Skip(start).Take(i - start));
            }
            return coded.ToArray();
        }

        private int AddTable(int guid, byte[] data)
        {
            int address = Put(data);
            m_Tables[guid] = new[] { address, data.Length };
            return address;
        }

        private int Put(byte[] data)
        {
            while (m_Memory.Count % 4 != 0) m_Memory.Add(0);
            int address = m_Memory.Count;
            m_Memory.AddRange(data);
            return address;
        }

        private void Poke(int address, byte[] data)
        {
            for (int i = 0; i < data.Length; i++) m_Memory[address + i] = data[i];
        }

        /// <summary>Standard CRC-32 (reflected, polynomial 0xEDB88320), as the program checks fonts and pictures.</summary>
        private static int Crc32(byte[] data)
        {
            if (s_CrcTable == null)
                s_CrcTable = Enumerable.Range(0, 256).Select(n => Enumerable.Range(0, 8).Aggregate((uint)n, (c, _) => (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1)).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in data) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return unchecked((int)~crc);
        }
    }
}
