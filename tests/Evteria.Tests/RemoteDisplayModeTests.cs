using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Evteria.ComDriver;
using PlcStandIn;
using Xunit;
using static Evteria.Tests.TestSupport;

namespace Evteria.Tests
{
    /// <summary>
    /// The monochrome presenter's modes and changed variables through RemoteDisplay on a V290 (320x240, touchable),
    /// against the stand-in PLC whose --state file gives its mode and page variables.
    /// </summary>
    public class RemoteDisplayModeTests : IDisposable
    {
        /// <summary>
        /// Start of a state-file line: the variable's box at 200,150, 100x30, then its value; it
        /// must match VariableRect for the dark-pixel counts to land on the drawn value.
        /// </summary>
        private const string Variable = "var 200 150 100 30 ";
        /// <summary>
        /// NameStrip and ValueStrip are where the numeric keypad page draws the variable's name and
        /// value; VariableRect is where the normal page draws the variable.
        /// </summary>
        private static readonly Rectangle VariableRect = new Rectangle(200, 150, 100, 30), NameStrip = new Rectangle(7, 8, 305, 34), ValueStrip = new Rectangle(6, 80, 139, 30);
        private readonly StringWriter m_Log = new StringWriter();
        private readonly TempFiles m_Files = new TempFiles();

        public void Dispose() => m_Files.Dispose();

        [Fact]
        public void NumericKeypad_ShowsTheVariablesNameAndValueOverTheKeypadPicture_TakesATouch_AndLeavingItRepaintsThePage()
        {
            var state = m_Files.New(".txt");
            File.WriteAllText(state, Variable + "42\n");
            using (var screen = new Screen(Connect(state, out _), 320, 240))
            {
                screen.Do(d => d.Run());
                // The dark-pixel count of "42" in the variable's box, kept so the test can later
                // recognise the repainted page.
                int value = Dark(screen.WaitForFrame(f => Dark(f, VariableRect) > 0), VariableRect);
                File.WriteAllText(state, "numeric Speed 1200\n" + Variable + "42\n");
                screen.WaitForFrame(f => Dark(f, NameStrip) > 0 && Dark(f, ValueStrip) > 0 && Dark(f, VariableRect) == 0);
                // With the form at the display's size, 100,60 is sent as 0064003C: 0x64 is 100 and
                // 0x3C is 60.
                screen.Do(d => d.Touch(100, 60, true));
                WaitFor(() => Logged(m_Log).Contains("touch 0064003C"));
                screen.Do(d => d.Touch(100, 60, false));
                File.WriteAllText(state, Variable + "42\n");
                // The same count as before, with both keypad strips empty, shows the page was
                // repainted in full after leaving the mode.
                screen.WaitForFrame(f => Dark(f, VariableRect) == value && Dark(f, NameStrip) == 0 && Dark(f, ValueStrip) == 0);
            }
        }

        [Fact]
        public void AChangedVariable_ShowsItsNewValue_WithoutAFullRepaint()
        {
            var state = m_Files.New(".txt");
            File.WriteAllText(state, Variable + "1\n");
            using (var screen = new Screen(Connect(state, out var standIn), 320, 240))
            {
                int tableReads = 0;
                var table = standIn.BinaryCommands[0x09];
                standIn.BinaryCommands[0x09] = c => { tableReads++; return table(c); }; // each full repaint reads the variable table
                screen.Do(d => d.Run());
                // Taken only once the first frame shows the value, so any table reads after this
                // point come from a later repaint.
                int value = Dark(screen.WaitForFrame(f => Dark(f, VariableRect) > 0), VariableRect), reads = tableReads;
                File.WriteAllText(state, Variable + "888888\n");
                // "888888" lights more pixels than "1", so a larger count means the new value has
                // been drawn.
                screen.WaitForFrame(f => Dark(f, VariableRect) > value);
                // No further table read means the value was updated on its own, without a full
                // repaint.
                Assert.Equal(reads, tableReads);
            }
        }

        [Fact]
        public void InfoMode_OnAPageWithoutVariables_KeepsRunning_AndLeavingItShowsTheVariable()
        {
            var state = m_Files.New(".txt");
            File.WriteAllText(state, "info\n");
            using (var screen = new Screen(Connect(state, out _), 320, 240))
            {
                screen.Do(d => d.Run());
                // An opaque corner shows that a frame was drawn; a frame not drawn yet is
                // transparent, so the info page kept the display running.
                screen.WaitForFrame(f => f.GetPixel(0, 0).A == 255);
                File.WriteAllText(state, Variable + "42\n");
                screen.WaitForFrame(f => Dark(f, VariableRect) > 0);
            }
        }

        /// <summary>Drawn dark pixels in the rectangle (a frame not drawn yet is transparent).</summary>
        private static int Dark(Bitmap frame, Rectangle rect) =>
            Enumerable.Range(rect.Top, rect.Height).Sum(y => Enumerable.Range(rect.Left, rect.Width).Count(x => frame.GetPixel(x, y).A == 255 && frame.GetPixel(x, y).GetBrightness() < 0.5f));

        /// <summary>
        /// Each call uses a new free port and the given state file, then connects the same way as
        /// the other display tests.
        /// </summary>
        private PLC Connect(string state, out StandInPlc standIn)
        {
            var port = FreePort();
            standIn = StartStandIn(m_Log, "--model", "V290", "--port", port.ToString(), "--state", state);
            return RemoteDisplayMonoTests.Connect(port);
        }
    }
}
