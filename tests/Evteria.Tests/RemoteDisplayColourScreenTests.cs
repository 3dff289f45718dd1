using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PlcStandIn;
using Xunit;
using static Evteria.Tests.RemoteDisplayColourTests;
using static Evteria.Tests.TestSupport;

namespace Evteria.Tests
{
    /// <summary>The colour screens other than the HMI page, through RemoteDisplay against the stand-in PLC put into each by its page file.</summary>
    public class RemoteDisplayColourScreenTests : IDisposable
    {
        private static readonly Color Cyan = Color.FromArgb(0, 255, 255), White = Color.FromArgb(255, 255, 255);

        private readonly StringWriter m_Log = new StringWriter();
        private readonly TempFiles m_Files = new TempFiles();
        private string m_Page;

        public void Dispose() => m_Files.Dispose();

        [Fact]
        public void DosAndInfoScreens_OnAV1040_ShowTheStandInsText_TakeKeys_AndGoBackToThePage()
        {
            const string page = "width 800\nbackground 5\n";
            using (var screen = new Screen(Connect(StartStandIn("V1040", page + "screen dos\ndos HELLO DOS\n")), 800, 600))
            {
                screen.Do(d => d.Run());
                // the DOS screen's 320×240 area is centred: its first line at (240, 180), 10 pixels high
                var dos = screen.WaitForFrame(f => Any(f, new Rectangle(240, 180, 60, 10), White));
                Assert.False(Any(dos, new Rectangle(240, 190, 240, 60), White));
                screen.Do(d => d.Key(Keys.D5));
                WaitFor(() => Logged().Contains("key 2D"));

                Rewrite(page + "screen info\n");
                // the info screen's picture is a blank placeholder: the screen is cleared
                screen.WaitForFrame(f => !Any(f, new Rectangle(240, 180, 60, 10), White) && Is(f, 400, 200, Color.Black));
                Rewrite(page);
                screen.WaitForFrame(f => Is(f, 100, 100, Cyan) && Is(f, 400, 200, Cyan));
            }
        }

        [Fact]
        public void Keypads_ShowTheVariablesNameAndValue_WhichFollowsItsOperand()
        {
            const string page = "width 320\nbackground 5\noperand MI 7 4321\nkeypad MI 7 Speed\n";
            var standIn = StartStandIn("V350", page + "screen keypad\n");
            using (var screen = new Screen(Connect(standIn), 320, 240))
            {
                screen.Do(d => d.Run());
                // the value on a white box at (15, 50): four digits reach past x 35, two do not; the name above it
                screen.WaitForFrame(f => Any(f, new Rectangle(35, 50, 8, 13), White) && !Is(f, 145, 12, Color.Black));
                standIn.SetOperand(3, 7, 99);
                screen.WaitForFrame(f => !Any(f, new Rectangle(35, 50, 8, 13), White) && Any(f, new Rectangle(15, 50, 10, 13), White));
                screen.Do(d => d.Touch(30, 40, true));
                WaitFor(() => Logged().Contains("touch 001E0028"));

                // the alphanumeric keypad: the value at (10, 40), over the presenter's own keyboard picture
                Rewrite(page + "screen textkeypad\n");
                screen.WaitForFrame(f => Any(f, new Rectangle(10, 40, 5, 8), White));
                Rewrite(page);
                screen.WaitForFrame(f => Is(f, 100, 100, Cyan) && Is(f, 12, 42, Cyan));
            }
        }

        private StandInPlc StartStandIn(string model, string page)
        {
            m_Page = m_Files.Add(Path.GetTempFileName());
            File.WriteAllText(m_Page, page);
            return TestSupport.StartStandIn(m_Log, "--model", model, "--port", FreePort().ToString(), "--page", m_Page);
        }

        /// <summary>A new page file, written a second later so that the stand-in sees it changed.</summary>
        private void Rewrite(string page)
        {
            var written = File.GetLastWriteTimeUtc(m_Page);
            File.WriteAllText(m_Page, page);
            File.SetLastWriteTimeUtc(m_Page, written.AddSeconds(1));
        }

        private string Logged()
        {
            lock (m_Log) return m_Log.ToString();
        }

        private static bool Any(Bitmap frame, Rectangle area, Color color) =>
            Enumerable.Range(area.Top, area.Height).Any(y => Enumerable.Range(area.Left, area.Width).Any(x => Is(frame, x, y, color)));
    }
}
