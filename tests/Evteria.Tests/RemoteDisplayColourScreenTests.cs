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

        /// <summary>Two alarm groups; group 1 has an alarm of each priority but high, group 2 a high one.</summary>
        private const string Alarms = "group 1 Pumps\ngroup 2 Tanks\n" +
                                      "alarm 1 4 low Pump dry\nalarm 1 5 emergency Pump fire\nalarm 1 6 medium Pump slow\nalarm 2 7 high Tank full\n";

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
                WaitFor(() => Logged(m_Log).Contains("key 2D"));

                Rewrite(page + "screen info\n");
                // the info screen's picture is a blank placeholder: the screen is cleared
                screen.WaitForFrame(f => !Any(f, new Rectangle(240, 180, 60, 10), White) && Is(f, 400, 200, Color.Black));
                Rewrite(page);
                screen.WaitForFrame(f => Is(f, 100, 100, Cyan) && Is(f, 400, 200, Cyan));
                ShowsItsOwnPicture(screen, page, "flash", null);
                ShowsItsOwnPicture(screen, page, "calibration", null);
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
                WaitFor(() => Logged(m_Log).Contains("touch 001E0028"));

                // the alphanumeric keypad: the value at (10, 40), over the presenter's own keyboard picture
                Rewrite(page + "screen textkeypad\n");
                screen.WaitForFrame(f => Any(f, new Rectangle(10, 40, 5, 8), White));
                Rewrite(page);
                screen.WaitForFrame(f => Is(f, 100, 100, Cyan) && Is(f, 12, 42, Cyan));
            }
        }

        [Fact]
        public void AlarmScreens_ShowTheStandInsGroupsAndAlarms_ByPriority()
        {
            const string page = "width 320\nbackground 5\n" + Alarms;
            Rectangle detailsName = new Rectangle(105, 75, 200, 16), historyName = new Rectangle(95, 82, 200, 16);
            using (var screen = new Screen(Connect(StartStandIn("V350", page + "screen details 5\n")), 320, 240))
            {
                screen.Do(d => d.Run());
                var details5 = Crop(screen.WaitForFrame(f => true), detailsName);
                Rewrite(page + "screen details 7\n");
                var details7 = screen.WaitForFrame(f => Crop(f, detailsName) != details5);
                Rewrite(page + "screen history 7\n");
                var history7 = Crop(screen.WaitForFrame(f => Crop(f, historyName) != Crop(details7, historyName)), historyName);
                Rewrite(page + "screen history 5\n");
                var uncleared = screen.WaitForFrame(f => Crop(f, historyName) != history7);
                // cleared a day and an hour after it rose: the duration of each of the fall, acknowledge and reset rows is drawn
                var durations = new[] { 143, 165, 187 }.Select(y => new Rectangle(210, y, 100, 11)).ToArray();
                Rewrite(page + "cleared 90061\nscreen history 5\n");
                screen.WaitForFrame(f => durations.All(d => Crop(f, d) != Crop(uncleared, d)));

                // two group rows, 35 pixels apart from y 68, and none below them
                Rewrite(page + "screen groups\n");
                screen.WaitForFrame(f => f.GetPixel(200, 90) == f.GetPixel(200, 125) && f.GetPixel(200, 125) != f.GetPixel(200, 160));
                // group 1's alarms, emergency (red) first, then medium (blue), then low (green)
                Rewrite(page + "screen alarms 1\n");
                screen.WaitForFrame(f => Hue(f.GetPixel(8, 85)) == 'R' && Hue(f.GetPixel(8, 120)) == 'B' && Hue(f.GetPixel(8, 155)) == 'G');
                screen.Do(d => d.Touch(30, 40, true));
                WaitFor(() => Logged(m_Log).Contains("touch 001E0028"));
                Rewrite(page);
                screen.WaitForFrame(f => Is(f, 100, 100, Cyan) && Is(f, 8, 85, Cyan));
            }
        }

        [Fact]
        public void AlarmScreens_OnAV700_TakeTheNewerLayout_WithTheStandInsGroupsAndAlarms()
        {
            const string page = "width 800\nbackground 5\n" + Alarms;
            // the newer layout's Esc caption at (720, 15), right of the older layout's centred 320×240 panel: light, as its
            // other texts, on the red that stands in for the missing background picture
            Func<Bitmap, bool> newer = f => Lit(f, new Rectangle(720, 15, 25, 14)) && !Lit(f, new Rectangle(700, 15, 15, 14));
            // the ID, priority and group lines of the details and history screens
            var alarm = new Rectangle(320, 95, 300, 55);
            using (var screen = new Screen(Connect(StartStandIn("V700", page + "screen details 5\n")), 800, 480))
            {
                screen.Do(d => d.Run());
                var details5 = Crop(screen.WaitForFrame(newer), alarm);
                Rewrite(page + "screen details 7\n");
                var details7 = Crop(screen.WaitForFrame(f => newer(f) && Crop(f, alarm) != details5), alarm);
                Rewrite(page + "screen history 7\n");
                var history7 = Crop(screen.WaitForFrame(f => newer(f) && Crop(f, alarm) != details7), alarm);
                Rewrite(page + "screen history 5\n");
                screen.WaitForFrame(f => newer(f) && Crop(f, alarm) != history7);

                // two group rows, 32 pixels apart from y 88, and none below them
                Rewrite(page + "screen groups\n");
                screen.WaitForFrame(f => newer(f) && Lit(f, new Rectangle(150, 88, 40, 14)) && Lit(f, new Rectangle(150, 120, 40, 14))
                                         && !Lit(f, new Rectangle(150, 152, 40, 14)));
                // group 1's alarms, highest priority first: the captions Emergency, Medium and Low, each shorter than the one above
                Rewrite(page + "screen alarms 1\n");
                screen.WaitForFrame(f => newer(f) && PriorityEnd(f, 88) > PriorityEnd(f, 120) && PriorityEnd(f, 120) > PriorityEnd(f, 152)
                                         && PriorityEnd(f, 152) > 0 && PriorityEnd(f, 184) == 0);
                screen.Do(d => d.Touch(30, 40, true));
                WaitFor(() => Logged(m_Log).Contains("touch 001E0028"));
            }
        }

        [Fact]
        public void DateScreens_ShowTheirOwnPictures_TakeKeys_AndGoBackToThePage()
        {
            const string page = "width 320\nbackground 5\n";
            using (var screen = new Screen(Connect(StartStandIn("V350", page)), 320, 240))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(f => Is(f, 100, 100, Cyan));
                ShowsItsOwnPicture(screen, page, "weekday", () => screen.Do(d => d.Key(Keys.D5)));
                ShowsItsOwnPicture(screen, page, "monthday", () => screen.Do(d => d.Key(Keys.F1)));
                ShowsItsOwnPicture(screen, page, "month", () => screen.Do(d => d.Key(Keys.D5)));
                Assert.Contains("key 2D\nkey 3A\nkey 2D\n", Logged(m_Log).Replace("\r", ""));
            }
        }

        [Fact]
        public void SdBrowserScreen_ShowsItsOwnPicture_TakesTouches_AndGoesBackToThePage()
        {
            const string page = "width 320\nbackground 5\n";
            using (var screen = new Screen(Connect(StartStandIn("V350", page)), 320, 240))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(f => Is(f, 100, 100, Cyan));
                ShowsItsOwnPicture(screen, page, "sdbrowser", () =>
                {
                    screen.Do(d => d.Touch(30, 40, true));
                    WaitFor(() => Logged(m_Log).Contains("touch 001E0028"));
                });
            }
        }

        /// <summary>
        /// Puts the stand-in into a screen that reads nothing from it: the program clears the screen for its own
        /// (here blank) picture; then back to the page.
        /// </summary>
        private void ShowsItsOwnPicture(Screen screen, string page, string name, Action onIt)
        {
            Rewrite(page + "screen " + name + "\n");
            screen.WaitForFrame(f => Is(f, 100, 100, Color.Black));
            onIt?.Invoke();
            Rewrite(page);
            screen.WaitForFrame(f => Is(f, 100, 100, Cyan));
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

        /// <summary>How far right the priority caption of the alarms list row at top reaches from x 550 (0: no caption).</summary>
        private static int PriorityEnd(Bitmap frame, int top) =>
            Enumerable.Range(0, 120).LastOrDefault(x => Lit(frame, new Rectangle(550 + x, top, 1, 14)));

        private static bool Lit(Bitmap frame, Rectangle area) =>
            Enumerable.Range(area.Top, area.Height).Any(y => Enumerable.Range(area.Left, area.Width).Any(x => frame.GetPixel(x, y).G > 160));

        private static char Hue(Color c) => c.R > c.G + 60 && c.R > c.B + 60 ? 'R' : c.G > c.R + 60 && c.G > c.B + 60 ? 'G' : c.B > c.R + 60 && c.B > c.G + 60 ? 'B' : '?';

        private static bool Any(Bitmap frame, Rectangle area, Color color) =>
            Enumerable.Range(area.Top, area.Height).Any(y => Enumerable.Range(area.Left, area.Width).Any(x => Is(frame, x, y, color)));
    }
}
