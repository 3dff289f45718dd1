// Device stand-in: the element kinds of a colour HMI page beyond the shapes, numeric and image of
// ColourPage.cs (texts, buttons, lists, graphs, meters, time and date, trends), each written into the
// page's memory as its entity class reads it. The page-file statements are listed at the top of
// ColourPage.cs. An element linked to an operand keeps the operand's value at byte 58 of its table,
// refreshed at each read, as a numeric does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PlcStandIn
{
    public partial class StandInPlc
    {
        /// <summary>The statement of one of the kinds here; false if the statement is none of them.</summary>
        private bool AddColourElement(string[] words, int guid, Func<int, int> n, Func<int, int, int> at, List<byte[]> images)
        {
            if (words.Length < 5 || !words.Skip(1).Take(4).All(word => int.TryParse(word, out _))) return false;
            int x = n(1), y = n(2), w = n(3), h = n(4), box = at(x, y), text = at(x + 2, y + 2);
            switch (words[0])
            {
                case "roundrectangle":
                    AddElement(guid, 39, w, h, box, 0, new byte[] { 0, 0, (byte)n(5), 0 }.Concat(Segment(w, h, box)));
                    return true;
                case "text":
                    // text type 1 (fixed) at 2, its text struct at 4
                    Element(guid, 22, words, at, n(5), new byte[] { 0, 0, 1, 0 }.Concat(TextStruct(n(6), text, words[7])));
                    return true;
                case "button":
                    // no picture (0 at 2), text type at 18, text struct at 20; drawn raised in the gradient of colour 96 + C
                    Element(guid, 21, words, at, 96 + n(5), new byte[18].Concat(new byte[] { 1, 0 }).Concat(TextStruct(n(6), text, words[7])), appearance: 2);
                    return true;
                case "binarytext":
                    // the entries for 0 (at 4 + the word at 4) and for any other value (at 6 + the word at 6)
                    var off = Entry(n(7), n(8), text, words[9]);
                    var on = Entry(n(10), n(11), text, words[12]);
                    Element(guid, 2, words, at, 0, new byte[] { 0, 0, 1, 0 }.Concat(BitConverter.GetBytes((ushort)4))
                        .Concat(BitConverter.GetBytes((ushort)(2 + off.Length))).Concat(off).Concat(on), 5);
                    return true;
                case "textlist":
                    // entry count at 4, then each entry's offset from its own slot at 6 + 2i; a value with no entry shows the box alone
                    var entries = words.Skip(9).Select(t => Entry(n(7), n(8), text, t)).ToList();
                    Element(guid, 3, words, at, n(7), new byte[] { 0, 0, 1, 0 }.Concat(BitConverter.GetBytes((ushort)entries.Count))
                        .Concat(Offsets(entries, 2, i => 2 * entries.Count - 2 * i)).Concat(entries.SelectMany(e => e)), 5);
                    return true;
                case "textrange":
                    // range count at 4, then 18 bytes a range from 6: from and to operands, the entry's offset from there
                    var ranges = Enumerable.Range(0, (words.Length - 9) / 3).Select(i => Entry(n(7), n(8), text, words[11 + 3 * i])).ToList();
                    var bounds = Enumerable.Range(0, ranges.Count).Select(i => Constant(n(9 + 3 * i)).Concat(Constant(n(10 + 3 * i)))).ToList();
                    Element(guid, 11, words, at, n(7), new byte[] { 0, 0, 1, 0 }.Concat(BitConverter.GetBytes((ushort)ranges.Count))
                        .Concat(Offsets(ranges, 18, i => 18 * (ranges.Count - i) - 16, bounds)).Concat(ranges.SelectMany(e => e)), 5);
                    return true;
                case "ascii":
                    // font 0 at 2, text colour at 4, text position at 6, characters at 10, their first operand at 12
                    var ascii = new byte[20];
                    ascii[4] = (byte)n(9);
                    BitConverter.GetBytes(text).CopyTo(ascii, 6);
                    ascii[10] = (byte)n(7);
                    ascii[12] = OperandType(words[5]);
                    BitConverter.GetBytes((ushort)n(6)).CopyTo(ascii, 14);
                    Element(guid, 15, words, at, n(8), ascii);
                    return true;
                case "bargraph":
                    // direction at 3, bar colour at 4, minimum and maximum operands at 6 and 14
                    Element(guid, 9, words, at, n(9), new byte[] { 0, 0, 0, (byte)(words.Length > 11 ? n(11) : 0), (byte)n(10), 0 }
                        .Concat(Constant(n(7))).Concat(Constant(n(8))), 5);
                    return true;
                case "sdbrowser":
                    // no picture (0 at 2), the data's length at 3, text type at 18, text struct at 20
                    var browser = new byte[18].Concat(new byte[] { 1, 0 }).Concat(TextStruct(n(6), text, words[7])).ToArray();
                    browser[3] = (byte)browser.Length;
                    Element(guid, 43, words, at, n(5), browser);
                    return true;
                case "password":
                    // no characters of its own (0 at 3); text field size 4 at 14, then font at 19, colour at 21,
                    // position at 23, the text's length at 29 and the text from 30
                    var password = new byte[34 + words[7].Length];
                    password[14] = 4;
                    password[21] = (byte)n(6);
                    BitConverter.GetBytes(text).CopyTo(password, 23);
                    password[29] = (byte)words[7].Length;
                    Encoding.ASCII.GetBytes(words[7]).CopyTo(password, 30);
                    Element(guid, 46, words, at, n(5), password);
                    return true;
                case "meter":
                    Element(guid, 35, words, at, 0xFF, new byte[2].Concat(Dial(x, y, w, h, n(9), n(10), n(7), n(8), at, images)), 5);
                    return true;
                case "meterlist":
                    // meter count at 2, record size at 4, from 6 a record a meter: its operand, then a meter's data from its byte 2
                    var meters = Enumerable.Range(0, (words.Length - 11) / 2).SelectMany(i => new byte[] { OperandType(words[11 + 2 * i]), 0 }
                        .Concat(BitConverter.GetBytes((ushort)n(12 + 2 * i))).Concat(new byte[4]).Concat(Dial(x, y, w, h, n(9), n(10), n(7), n(8), at, images))).ToArray();
                    Element(guid, 47, words, at, 0xFF, new byte[2].Concat(BitConverter.GetBytes((ushort)((words.Length - 11) / 2)))
                        .Concat(BitConverter.GetBytes((ushort)42)).Concat(meters), 5);
                    return true;
                case "tank":
                    // the tank's picture at 2, its level box at 16 (width, height, position), level colour at 30, limits at 32 and 40
                    var tank = new byte[48];
                    Picture(box, w, h, n(9), images).CopyTo(tank, 2);
                    Segment(w - 8, h - 8, at(x + 4, y + 4)).ToArray().CopyTo(tank, 16);
                    tank[30] = (byte)n(10);
                    Constant(n(7)).Concat(Constant(n(8))).ToArray().CopyTo(tank, 32);
                    Element(guid, 34, words, at, n(9), tank, 5);
                    return true;
                case "thermometer":
                    // the tube's picture at 2 and its box at 16, fill colour at 28, limits at 30 and 38, label font at 46,
                    // label colour at 47, 2 labels (48) placed from 50; a grey raised frame
                    var tube = new byte[58];
                    Picture(at(x + w - 16, y + 6), 8, h - 12, 6, images).CopyTo(tube, 2);
                    Segment(8, h - 12, at(x + w - 16, y + 6)).ToArray().CopyTo(tube, 16);
                    tube[28] = (byte)n(9);
                    Constant(n(7)).Concat(Constant(n(8))).ToArray().CopyTo(tube, 30);
                    tube[47] = (byte)n(10);
                    tube[48] = 2;
                    BitConverter.GetBytes(at(x + 6, y + 4)).Concat(BitConverter.GetBytes(at(x + 6, y + h - 20))).ToArray().CopyTo(tube, 50);
                    Element(guid, 40, words, at, 100, tube, 5, 2);
                    return true;
                case "leds":
                    // inner box at 12 (position, width, height, colour at 20), LED count at 22, from 24 14 bytes a LED:
                    // threshold, position, width, height, colour below and at or above the threshold
                    int count = words.Length - 10, slot = (w - 2) / Math.Max(count, 1);
                    var leds = BitConverter.GetBytes(at(x + 1, y + 1)).Concat(BitConverter.GetBytes((ushort)(w - 2))).Concat(BitConverter.GetBytes((ushort)(h - 2)))
                        .Concat(new byte[] { (byte)n(7), 0, (byte)count, 0 }).Concat(Enumerable.Range(0, count).SelectMany(i => BitConverter.GetBytes(n(10 + i))
                        .Concat(BitConverter.GetBytes(at(x + 2 + i * slot, y + 2))).Concat(Segment(slot - 2, h - 4, 0).Take(4)).Concat(new[] { (byte)n(8), (byte)n(9) })));
                    Element(guid, 37, words, at, n(7), new byte[12].Concat(leds), 5);
                    return true;
                case "binaryimage":
                    // the pictures for 0 and for 1 at 2 and 16 (other values show none)
                    Element(guid, 1, words, at, 0xFF, new byte[2].Concat(Picture(box, w, h, n(7), images)).Concat(Picture(box, w, h, n(8), images)), 5);
                    return true;
                case "imagelist":
                    // picture count at 2, pictures from 4
                    Element(guid, 4, words, at, 0xFF, new byte[2].Concat(BitConverter.GetBytes((short)(words.Length - 7)))
                        .Concat(words.Skip(7).SelectMany(c => Picture(box, w, h, int.Parse(c), images))), 5);
                    return true;
                case "imagerange":
                    // range count at 2, from 4 30 bytes a range: from and to operands, the picture
                    Element(guid, 12, words, at, 0xFF, new byte[2].Concat(BitConverter.GetBytes((short)((words.Length - 7) / 3))).Concat(Enumerable.Range(0, (words.Length - 7) / 3)
                        .SelectMany(i => Constant(n(7 + 3 * i)).Concat(Constant(n(8 + 3 * i))).Concat(Picture(box, w, h, n(9 + 3 * i), images)))), 5);
                    return true;
                case "rtc":
                    // the clock of SystemInt 30-34 (seconds, hour·100+minute, month·100+year, year, weekday 1 = Sunday) in FORMAT
                    // (0 hh:mm, 1 hh:mm:ss, 2-3 weekday, 4-7 dates, 8-9 with AM/PM)
                    Element(guid, 5, words, at, n(6), Value(text, n(7), n(5)));
                    return true;
                case "utc":
                    // seconds since 1900 in DATE (4 dd/mm, 5 mm/dd, 6 dd/mm/yy, 7 mm/dd/yy) at 10 and TIME (0, 1, 8, 9 as rtc) at 11
                    Element(guid, 19, words, at, n(9), Value(text, n(10), n(7), n(8)), 5);
                    return true;
                case "timer":
                    // hundredths of a second in MODE (0 ss, 1 mm, 2 ss.hh, 3 mm.ss, 4 hh.mm, 5 mm.ss.hh, 6 hh.mm.ss, 7 hh.mm.ss.hh, 8 s.hh)
                    Element(guid, 7, words, at, n(8), Value(text, n(9), n(7), 3), 5);
                    return true;
                case "counter":
                    Element(guid, 16, words, at, n(8), Value(text, n(9), n(7)), 5);
                    return true;
                case "numericrange":
                    // DIGITS at 12, no sign place (16 at 14), no text (0 at 66), range count at 67, from 89 20 bytes a range:
                    // from and to operands, text colour, box colour
                    var ranged = Value(text, n(9), 0).Concat(new byte[] { (byte)n(7), 0, 16 }).Concat(new byte[52])
                        .Concat(BitConverter.GetBytes((ushort)((words.Length - 10) / 4))).Concat(new byte[20]).Concat(Enumerable.Range(0, (words.Length - 10) / 4)
                        .SelectMany(i => Constant(n(10 + 4 * i)).Concat(Constant(n(11 + 4 * i))).Concat(new byte[] { (byte)n(13 + 4 * i), 0, (byte)n(12 + 4 * i), 0 })));
                    Element(guid, 44, words, at, n(8), ranged, 5);
                    return true;
                case "timefunction":
                    // FUNCTION at 10: 0 hh:mm and 4 hhmm from the value's hex digits; 1 weekdays, 2 days of the month, 3 months, a cell
                    // lit (in the page's focus colours) a bit of the value: cell size at 12, first cell at 16, unlit colour at 20,
                    // outline at 21, label length at 24, from 26 each label and its position
                    int function = n(7), cells = new[] { 0, 7, 31, 12, 0 }[function], columns = new[] { 1, 3, 7, 3, 1 }[function];
                    int cellWidth = w / columns, cellHeight = h / Math.Max(1, (cells + columns - 1) / columns);
                    var grid = Value(text, n(9), function).Concat(Segment(cellWidth, cellHeight, box)).Concat(new byte[] { (byte)n(8), 7, 0, 0, 3, 0 })
                        .Concat(Enumerable.Range(0, cells).SelectMany(i => Encoding.ASCII.GetBytes((function == 1 ? "SuMoTuWeThFrSa".Substring(2 * i, 2) : (i + 1).ToString()).PadRight(3, '\0'))
                        .Concat(BitConverter.GetBytes(at(x + i % columns * cellWidth + 2, y + i / columns * cellHeight + 1)))));
                    Element(guid, 6, words, at, n(8), grid, 5);
                    return true;
                case "trend":
                    AddTrend(words, guid, n, at);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A trend element: trend number at 22, lines between points (1 at 23), chart origin (bottom left) at 24 and size at 28, 4 and 2
        /// grid lines (34, 36), axis and grid colour at 38 and 48, curve name at 54, Run at 104/108, M and G buttons
        /// at 118 and 144 (size, position, gradient, text colour at +14, text position at +18), first and last
        /// sample's time at 174 and 186 (format 6 at 194), 4 pixels a sample (195), maximum and minimum at 200 and
        /// 212, one curve (220): its hide bit 1 (222), colour at 232, maximum and minimum at 234 and 244, name at 256
        /// </summary>
        private void AddTrend(string[] words, int guid, Func<int, int> n, Func<int, int, int> at)
        {
            int x = n(1), y = n(2), w = n(3), h = n(4);
            var trend = new byte[276];
            Action<int, IEnumerable<byte>> set = (i, b) => b.ToArray().CopyTo(trend, i);
            trend[22] = (byte)(m_NewTrends.Count + 1);
            trend[23] = trend[220] = trend[222] = 1;
            set(24, BitConverter.GetBytes(at(x + 44, y + h - 36)).Concat(Segment(w - 48, h - 58, 0).Take(4)));
            trend[34] = 4;
            trend[36] = 2;
            trend[38] = trend[48] = trend[104] = 7;
            set(54, BitConverter.GetBytes(at(x + 2, y + 2)));
            set(108, BitConverter.GetBytes(at(x + 2, y + h - 34)));
            foreach (var (offset, left) in new[] { (118, x + w - 44), (144, x + w - 22) })
            {
                set(offset, Segment(20, 18, at(left, y + 2)).Concat(new byte[] { 101, 0, 0, 0, 0, 0, 7, 0, 0, 0 }).Concat(BitConverter.GetBytes(at(left + 5, y + 3))));
            }
            set(174, BitConverter.GetBytes(at(x + 44, y + h - 34)));
            set(186, BitConverter.GetBytes(at(x + w - 82, y + h - 34)));
            trend[194] = 6;
            trend[195] = 4;
            set(200, BitConverter.GetBytes(at(x + 2, y + 22)));
            set(212, BitConverter.GetBytes(at(x + 2, y + h - 52)));
            trend[232] = (byte)n(10);
            set(234, Constant(n(8)));
            set(244, Constant(n(7)));
            set(256, Encoding.ASCII.GetBytes(words[5] + " " + words[6]));
            Element(guid, 36, words, at, n(9), trend);
            var curve = new TrendCurve { Guid = guid, Buffer = Put(new byte[2 * TrendSamples]), Type = OperandType(words[5]), Address = n(6),
                Min = n(7), Max = n(8), Initial = words.Length - 11, Start = DateTime.Now };
            foreach (var value in words.Skip(11)) Sample(curve, int.Parse(value));
            m_NewTrends.Add(curve);
        }

        /// <summary>A trend of the page: its element, its curve's ring buffer, the operand it samples, and the samples taken.</summary>
        private class TrendCurve
        {
            public int Guid, Buffer, Type, Address, Min, Max, Initial, Taken;
            public DateTime Start;
        }

        /// <summary>Samples a trend's ring buffer holds.</summary>
        private const int TrendSamples = 100;

        private List<TrendCurve> m_Trends = new List<TrendCurve>(), m_NewTrends = new List<TrendCurve>();

        private void Sample(TrendCurve curve, int value) => Poke(curve.Buffer + 2 * (curve.Taken++ % TrendSamples), BitConverter.GetBytes((short)value));

        /// <summary>
        /// The trends table (its GUID in the main table): the count at 3, from 4 each trend's offset, a trend: sampling interval
        /// (tenths of a second), samples in its buffer at 4, no stop/run operand (0 at 6), one curve (14), its buffer at 18. Takes
        /// in the trends of the page just read.
        /// </summary>
        private byte[] TrendsTable()
        {
            m_Trends = m_NewTrends;
            m_NewTrends = new List<TrendCurve>();
            var table = new byte[20 + 32 * m_Trends.Count];
            table[3] = (byte)m_Trends.Count;
            for (int i = 0; i < m_Trends.Count; i++)
            {
                BitConverter.GetBytes((ushort)(20 + 32 * i)).CopyTo(table, 4 + 2 * i);
                table[20 + 32 * i] = 10;
                BitConverter.GetBytes((ushort)TrendSamples).CopyTo(table, 24 + 32 * i);
                table[34 + 32 * i] = 1;
                BitConverter.GetBytes(m_Trends[i].Buffer).CopyTo(table, 38 + 32 * i);
            }
            return table;
        }

        /// <summary>0x1E: the trend buffers' address at 2 and the history's at 6 (the same buffers here).</summary>
        private byte[] TrendPointers()
        {
            var pointers = new byte[10];
            if (m_Trends.Count > 0) BitConverter.GetBytes(m_Trends[0].Buffer).Concat(BitConverter.GetBytes(m_Trends[0].Buffer)).ToArray().CopyTo(pointers, 2);
            return pointers;
        }

        /// <summary>
        /// 0x1D, a trend element's state by its GUID, after one sample of its operand a second since the page was read: grid on (2),
        /// live (0 at 3), running (1 at 4), no curve hidden (5), samples held at 6, next index at 8, the last sample's time
        /// (seconds since 1900) at 10, the curve's maximum and minimum at 14 and 16.
        /// </summary>
        private byte[] TrendState(BinaryCommand c)
        {
            var curve = m_Trends.Single(t => t.Guid == BitConverter.ToInt32(c.Outgoing, 0));
            int due = curve.Initial + (int)(DateTime.Now - curve.Start).TotalSeconds;
            curve.Taken = Math.Max(curve.Taken, due - TrendSamples);
            while (curve.Taken < due) Sample(curve, GetOperand((byte)curve.Type, curve.Address));
            var state = new byte[] { 0, 0, 1, 0, 1, 0 }.Concat(BitConverter.GetBytes((ushort)Math.Min(curve.Taken, TrendSamples)))
                .Concat(BitConverter.GetBytes((ushort)(curve.Taken % TrendSamples)))
                .Concat(BitConverter.GetBytes((uint)(curve.Start.AddSeconds(curve.Taken - curve.Initial) - new DateTime(1900, 1, 1)).TotalSeconds));
            return state.Concat(BitConverter.GetBytes((short)curve.Max)).Concat(BitConverter.GetBytes((short)curve.Min)).ToArray();
        }

        /// <summary>The head of a value's data: font 0 at 2, text colour at 4, text position at 6, format at 10 and its option at 11.</summary>
        private static byte[] Value(int address, int colour, int format, int option = 0)
        {
            var value = new byte[12];
            value[4] = (byte)colour;
            BitConverter.GetBytes(address).CopyTo(value, 6);
            value[10] = (byte)format;
            value[11] = (byte)option;
            return value;
        }

        /// <summary>
        /// A W×H picture filled with <paramref name="colour"/> and framed in black, kept with the pictures a cache file is made
        /// from (once); returns its 14-byte image struct: position, 0 = opaque at 4, no frame colour (255 at 7), CRC at 10.
        /// </summary>
        private byte[] Picture(int address, int width, int height, int colour, List<byte[]> images)
        {
            int stride = width + width % 2;
            var pixels = new byte[stride * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int x = i % stride, y = i / stride;
                pixels[i] = (byte)(x == 0 || y == 0 || x >= width - 1 || y == height - 1 ? 7 : colour);
            }
            var picture = BitConverter.GetBytes((short)width).Concat(BitConverter.GetBytes((short)height)).Concat(pixels).ToArray();
            if (!images.Any(p => p.SequenceEqual(picture))) images.Add(picture);
            var image = new byte[14];
            BitConverter.GetBytes(address).CopyTo(image, 0);
            image[7] = 0xFF;
            BitConverter.GetBytes(Crc32(pixels)).CopyTo(image, 10);
            return image;
        }

        /// <summary>
        /// A meter's data from its byte 2: its dial's picture (filled with <paramref name="back"/>), needle colour at 14, length,
        /// thickness 2, clockwise (0 at 17), centre at 18 and 20, from 180° (22) to 0° (24), minimum at 26 and maximum at 30.
        /// </summary>
        private byte[] Dial(int x, int y, int w, int h, int back, int colour, int min, int max, Func<int, int, int> at, List<byte[]> images)
        {
            var dial = new byte[34];
            Picture(at(x, y), w, h, back, images).CopyTo(dial, 0);
            dial[14] = (byte)colour;
            dial[15] = (byte)(Math.Min(w / 2, h) - 6);
            dial[16] = 2;
            Segment(x + w / 2, y + h - 4, 180).ToArray().CopyTo(dial, 18);
            BitConverter.GetBytes(min).Concat(BitConverter.GetBytes(max)).ToArray().CopyTo(dial, 26);
            return dial;
        }

        /// <summary>
        /// The one element-writing helper: the box from words 1 to 4, and, with <paramref name="link"/>, the operand whose
        /// type is that word and whose address the next (its value kept at byte 58, its type at 54).
        /// </summary>
        private void Element(int guid, int type, string[] words, Func<int, int, int> at, int colour, IEnumerable<byte> data, int link = 0, int appearance = 0)
        {
            Func<int, int> n = i => int.Parse(words[i]);
            byte operand = link > 0 ? OperandType(words[link]) : (byte)0;
            int address = AddElement(guid, type, n(3), n(4), at(n(1), n(2)), colour, data, operand);
            m_Memory[address + 50] = (byte)appearance;
            if (link > 0) m_Numerics.Add(new[] { address + 58, operand, n(link + 1) });
        }

        /// <summary>A text struct: font 0 (UInt16), colour at 2, one line (3); the line's display address at 6 and its characters' offset from there at 10. '_' stands for a space.</summary>
        private static byte[] TextStruct(int colour, int address, string text)
        {
            var data = new byte[13 + text.Length];
            data[2] = (byte)colour;
            data[3] = 1;
            BitConverter.GetBytes(address).CopyTo(data, 6);
            data[10] = 6;
            Encoding.ASCII.GetBytes(text.Replace('_', ' ')).CopyTo(data, 12);
            return data;
        }

        /// <summary>A text of a list, range or binary text: its box colour at 8 and its text struct at 12.</summary>
        private static byte[] Entry(int back, int colour, int address, string text) =>
            new byte[8].Concat(new byte[] { (byte)back, 0, 0, 0 }).Concat(TextStruct(colour, address, text)).ToArray();

        /// <summary>An operand struct of a constant (signed, 34) with its value at 2.</summary>
        private static IEnumerable<byte> Constant(int value) => new byte[] { 34, 0 }.Concat(BitConverter.GetBytes(value)).Concat(new byte[2]);

        /// <summary>Slots of <paramref name="size"/> bytes, each ending in the UInt16 offset from that offset's own place to its entry (entries following the slots).</summary>
        private static IEnumerable<byte> Offsets(List<byte[]> entries, int size, Func<int, int> toFirst, List<IEnumerable<byte>> prefixes = null) =>
            entries.SelectMany((e, i) => (prefixes?[i] ?? new byte[0]).Concat(BitConverter.GetBytes((ushort)(toFirst(i) + entries.Take(i).Sum(p => p.Length)))));
    }
}
