using System;
using System.Drawing;
using System.IO;
using System.Linq;
using PlcStandIn;
using Xunit;
using static Evteria.Tests.TestSupport;

namespace Evteria.Tests
{
    /// <summary>A V350 page (320×240) holding one element of every kind and a trend, through RemoteDisplay against the stand-in PLC.</summary>
    public class RemoteDisplayColourElementTests : IDisposable
    {
        /// <summary>Each element, with the palette colours (0 red ... 7 black) its box shows; none: anything but the white page.</summary>
        private static readonly (string Statement, string Colours)[] Elements =
        {
            ("rectangle 2 4 36 22 0 2", "0"), ("roundrectangle 42 4 36 22 2", "2"), ("ellipse 82 4 36 22 4", "4"),
            ("text 122 4 50 22 3 7 Text", "37"), ("button 176 2 56 26 2 6 Push", "6"), ("binarytext 236 4 40 22 MB 1 1 7 Off 0 6 On", "17"),
            ("textlist 2 30 50 22 MI 2 5 7 Zero One Two", "57"), ("textrange 56 30 62 22 MI 2 4 6 0 0 Low 1 9 High", "46"),
            ("ascii 122 30 50 22 MI 20 4 3 7", "37"), ("sdbrowser 176 30 64 22 5 7 Files", "57"), ("password 244 30 72 22 0 7 ****", "07"),
            ("leds 2 56 70 22 MI 2 7 6 1 0 1 2 3", "167"), ("bargraph 76 56 46 22 MI 2 0 4 7 1 2", "17"),
            ("meter 126 56 60 48 MI 2 0 4 3 2", "2"), ("meterlist 190 56 60 48 MI 3 0 100 1 2 MI 4 MI 5", "2"),
            ("tank 254 56 24 48 MI 2 0 4 6 2", "2"), ("thermometer 2 80 70 46 MI 2 0 4 0 7", "07"),
            ("binaryimage 76 82 20 20 MB 1 3 4", ""), ("imagelist 100 82 20 20 MI 2 0 1 2", ""), ("imagerange 282 56 16 20 MI 2 0 0 3 1 9 5", ""),
            ("image 300 56 16 20 1", ""), ("line 282 80 316 100 0 2", "0"), ("numeric 76 106 5 MI 2 7 6", "7"),
            ("numericrange 136 106 60 20 MI 2 4 6 7 0 0 6 7 1 9 0 6", "06"), ("counter 200 106 50 18 ML 10 4 5 7", "57"),
            ("timer 2 128 116 18 ML 8 7 3 7", "37"), ("utc 122 128 112 18 ML 6 6 1 6 7", "7"), ("timefunction 254 106 62 20 MI 7 0 5 7", "57"),
            ("counter 240 128 50 18 ML 12 4 5 7", "57"), ("rtc 2 148 90 18 0 3 7", "37"), ("timefunction 2 168 90 70 MI 9 1 6 7", "267"),
            ("trend 96 148 222 90 MI 2 0 4 5 2 0 1 2 3 4 3 2 1 0 1 2 3 4 3 2 1 0 1 2", "257"),
        };

        private const string Operands = "operand MI 2 1\noperand MI 3 1\noperand MI 4 25\noperand MI 5 75\noperand MI 20 19279\noperand MI 21 33\n" +
            "operand SystemInt 30 45\noperand SystemInt 31 1405\noperand ML 6 -400000000\noperand ML 8 4512345\noperand MI 7 4660\noperand MI 9 42\n" +
            "operand ML 10 1000000\noperand ML 12 100000\n";

        /// <summary>
        /// The index in this array is the colour digit used in Elements, so index 6 is the white
        /// page background that Has compares against when given -1.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 255, 0),
            Color.FromArgb(255, 0, 255), Color.FromArgb(0, 255, 255), Color.FromArgb(255, 255, 255), Color.FromArgb(0, 0, 0),
        };

        private readonly StringWriter m_Log = new StringWriter();
        private readonly TempFiles m_Files = new TempFiles();

        /// <summary>Removes the page file.</summary>
        public void Dispose() => m_Files.Dispose();

        [Fact]
        public void Run_DrawsEveryKindOfElementAndATrend()
        {
            using (var screen = new Screen(RemoteDisplayColourTests.Connect(StartStandIn()), 320, 240))
            {
                screen.Do(d => d.Run());
                // the trend's curve (blue) is drawn from its buffer, in its chart
                var frame = screen.WaitForFrame(f => Has(f, new Rectangle(141, 170, 173, 31), 2));
                // An empty colour string, used by the image elements, only asks for some pixel
                // that is not white. Otherwise every listed digit must appear in the box. The
                // statement is the assertion message, so a failure names its element.
                foreach (var (statement, colours) in Elements)
                {
                    var box = Box(statement.Split(' '));
                    Assert.True(colours == "" ? Has(frame, box, -1) : colours.All(c => Has(frame, box, c - '0')), statement);
                }
                // counters of 1000000 and 100000, both too long for their 4 digits, show the same 4 stars
                var counters = Elements.Where(e => e.Statement.StartsWith("counter")).Select(e => RemoteDisplayColourTests.Crop(frame, Box(e.Statement.Split(' ')))).ToArray();
                Assert.Equal(counters[0], counters[1]);
            }
        }

        [Fact]
        public void Run_FollowsAChangedOperand()
        {
            var standIn = StartStandIn();
            using (var screen = new Screen(RemoteDisplayColourTests.Connect(standIn), 320, 240))
            {
                screen.Do(d => d.Run());
                // Elements[5] is the binarytext. Before the write it must show colour 1 and no
                // colour 0.
                var binaryText = Box(Elements[5].Statement.Split(' '));
                screen.WaitForFrame(f => Has(f, binaryText, 1) && !Has(f, binaryText, 0));
                standIn.SetOperand(1, 1, 1);
                screen.WaitForFrame(f => Has(f, binaryText, 0) && !Has(f, binaryText, 1));
            }
        }

        private StandInPlc StartStandIn()
        {
            // GetTempFileName creates the file, and registering it with m_Files lets Dispose
            // delete it.
            var file = m_Files.Add(Path.GetTempFileName());
            File.WriteAllText(file, "width 320\nbackground 6\n" + string.Join("\n", Elements.Select(e => e.Statement)) + "\n" + Operands);
            return TestSupport.StartStandIn(m_Log, "--model", "V350", "--port", FreePort().ToString(), "--page", file);
        }

        /// <summary>An element's box: a numeric's from its digits, a line's from its ends, the others' from words 1 to 4.</summary>
        private static Rectangle Box(string[] words)
        {
            var n = words.Skip(1).Take(4).Select(w => int.TryParse(w, out var v) ? v : 0).ToArray();
            return words[0] == "numeric" ? new Rectangle(n[0], n[1], 10 * n[2] + 10, 16)
                : words[0] == "line" ? Rectangle.FromLTRB(n[0], n[1], n[2], n[3] + 2) : new Rectangle(n[0], n[1], n[2], n[3]);
        }

        /// <summary>Whether the box shows the palette colour (within a little, for smoothed lines), or with -1 anything but white.</summary>
        private static bool Has(Bitmap frame, Rectangle box, int colour) =>
            Enumerable.Range(box.Top, box.Height).Any(y => Enumerable.Range(box.Left, box.Width).Any(x =>
            {
                var pixel = frame.GetPixel(x, y);
                var expected = colour < 0 ? Palette[6] : Palette[colour];
                // Each RGB channel may differ by up to 39, which lets smoothed edge pixels count
                // as the colour.
                bool near = Math.Abs(pixel.R - expected.R) < 40 && Math.Abs(pixel.G - expected.G) < 40 && Math.Abs(pixel.B - expected.B) < 40;
                // With -1 the test is inverted. Any pixel at least 40 away from white in some
                // channel makes Has true.
                return colour < 0 ? !near : near;
            }));
    }
}
