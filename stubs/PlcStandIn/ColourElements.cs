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
                    // entry count at 4, then each entry's offset from its own slot at 6 + 2i
                    var entries = words.Skip(9).Select(t => Entry(n(7), n(8), text, t)).ToList();
                    Element(guid, 3, words, at, 0, new byte[] { 0, 0, 1, 0 }.Concat(BitConverter.GetBytes((ushort)entries.Count))
                        .Concat(Offsets(entries, 2, i => 2 * entries.Count - 2 * i)).Concat(entries.SelectMany(e => e)), 5);
                    return true;
                case "textrange":
                    // range count at 4, then 18 bytes a range from 6: from and to operands, the entry's offset from there
                    var ranges = Enumerable.Range(0, (words.Length - 9) / 3).Select(i => Entry(n(7), n(8), text, words[11 + 3 * i])).ToList();
                    var bounds = Enumerable.Range(0, ranges.Count).Select(i => Constant(n(9 + 3 * i)).Concat(Constant(n(10 + 3 * i)))).ToList();
                    Element(guid, 11, words, at, 0, new byte[] { 0, 0, 1, 0 }.Concat(BitConverter.GetBytes((ushort)ranges.Count))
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
            }
            return false;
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
