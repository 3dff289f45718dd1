using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Evteria.ComDriver;
using Evteria.RemoteOperator;
using PlcStandIn;
using Xunit;
using static Evteria.Tests.TestSupport;

namespace Evteria.Tests
{
    /// <summary>The colour screens and their cache file, through RemoteDisplay against the stand-in PLC (a V350, 320×240).</summary>
    public class RemoteDisplayColourTests : IDisposable
    {
        /// <summary>
        /// The page each test draws unless it alters it: a cyan background, a rectangle, a line, an
        /// ellipse, a numeric at (20,180) that follows operand MI 5, an image, and MI 5's starting
        /// value 1234.
        /// </summary>
        private const string Page = "width 320\nbackground 5\nrectangle 10 10 100 60 2 3\nline 10 100 150 140 0 2\nellipse 170 10 120 80 4\n" +
                                    "numeric 20 180 5 MI 5 7 6\nimage 200 150 40 30 1\noperand MI 5 1234\n";
        private static readonly Color Cyan = Color.FromArgb(0, 255, 255), Blue = Color.FromArgb(0, 0, 255), Green = Color.FromArgb(0, 255, 0);

        private readonly StringWriter m_Log = new StringWriter();
        private readonly TempFiles m_Files = new TempFiles();

        /// <summary>Removes the page files and cache files a test made, and their copies in the cache folder.</summary>
        public void Dispose() => m_Files.Dispose();

        [Fact]
        public void Run_ShowsThePage_AndTheNumericFollowsItsOperand()
        {
            var standIn = StartStandIn(Page);
            using (var screen = new Screen(Connect(standIn), 320, 240))
            {
                screen.Do(d => d.Run());
                var frame = screen.WaitForFrame(f => Is(f, 5, 5, Cyan));
                // Just inside the rectangle's top-left corner and just above its bottom edge (it
                // spans y 10 to 70) the pixels are blue, while its middle shows the cyan
                // background.
                Assert.True(Is(frame, 11, 11, Blue) && Is(frame, 60, 68, Blue));
                Assert.True(Is(frame, 60, 40, Cyan));
                // The numeric's area as text, used to tell when the drawn value changes.
                var before = Crop(frame, new Rectangle(20, 180, 60, 16));

                // Changes MI 5 to -77, so the numeric's area has to be redrawn.
                standIn.SetOperand(3, 5, -77);
                screen.WaitForFrame(f => Crop(f, new Rectangle(20, 180, 60, 16)) != before);
            }
        }

        [Fact]
        public void KeysAndTouches_ReachTheStandIn()
        {
            using (var screen = new Screen(Connect(StartStandIn(Page)), 320, 240))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(f => Is(f, 5, 5, Cyan));
                screen.Do(d => d.Key(Keys.D5));
                screen.Do(d => d.Key(Keys.F1));
                screen.Do(d => d.Touch(30, 40, true));
                // A press at (30,40) is logged as its coordinates in hexadecimal: 30 is 0x1E and
                // 40 is 0x28.
                WaitFor(() => Logged(m_Log).Contains("touch 001E0028"));
                screen.Do(d => d.Touch(30, 40, false));
                // A release is logged as FFFFFFFF.
                WaitFor(() => Logged(m_Log).Contains("touch FFFFFFFF"));
                Assert.Contains("key 2D\nkey 3A\n", Logged(m_Log).Replace("\r", ""));

                // a press dragged off the display before the release is released too
                screen.Do(d => { d.Touch(30, 40, true); d.Touch(330, 40, false); });
                // Splitting on the release text gives three parts once two releases are logged:
                // the earlier one and the one for the press released at x 330, beyond the
                // 320-pixel width.
                WaitFor(() => Logged(m_Log).Split(new[] { "touch FFFFFFFF" }, StringSplitOptions.None).Length == 3);
            }
        }

        [Fact]
        public void Stop_RaisesOnStopWithUserStop()
        {
            using (var screen = new Screen(Connect(StartStandIn(Page)), 320, 240))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(f => Is(f, 5, 5, Cyan));
                screen.Do(d => d.Stop());
                WaitFor(() => screen.Stops.Count > 0);
                Assert.Equal(StopReason.UserStop, screen.Stops[0].StopReason);
                // After stopping, the display has no image.
                Assert.Null(screen.Do(d => d.GetImage()));
            }
        }

        [Fact]
        public void CreateCacheFileFromPLC_WritesAUrcWithProgress()
        {
            var progress = new List<RequestProgress.en_NotificationType>();
            var standIn = StartStandIn(Page);
            string path;
            // The display gets no PLC here; CreateCacheFile passes its own connection to
            // CreateCacheFileFromPLC.
            using (var screen = new Screen(null, 320, 240))
                path = CreateCacheFile(screen, standIn, p => progress.Add(p.NotificationType));
            Assert.True(new FileInfo(path).Length > 0);
            // Progress starts with SetMinMax and ends with End, with Working notifications in
            // between.
            Assert.Equal(RequestProgress.en_NotificationType.SetMinMax, progress.First());
            Assert.Equal(RequestProgress.en_NotificationType.End, progress.Last());
            Assert.Contains(RequestProgress.en_NotificationType.Working, progress);
            Assert.Contains("blind mode on\nblind mode off\n", Logged(m_Log).Replace("\r", ""));
        }

        [Fact]
        public async Task ImportCacheFile_RecordsTheCrcsOfThePlcItCameFrom()
        {
            var standIn = StartStandIn(Page);
            using (var screen = new Screen(Connect(standIn), 320, 240))
            {
                var path = CreateCacheFile(screen, standIn, null);
                screen.Do(d => d.ImportCacheFile(path, true));
                // Do(d => d) hands out the display itself so its async CRC call can be awaited.
                var crcs = await screen.Do(d => d).GetCRCFromPLCAsync();
                // Cache.xml in the cache folder holds one element per imported file, found here by
                // its Path attribute, which is the file name.
                var entry = XDocument.Load(Path.Combine(Evteria.RemoteOperator.Utils.GetCacheFilesFolder(), "Cache.xml")).Root.Elements()
                    .Single(e => (string)e.Attribute("Path") == Path.GetFileName(path));
                Assert.Equal(crcs["FontsCRC"], (int)entry.Attribute("FontsCRC"));
                Assert.Equal(crcs["ImagesCRC"], (int)entry.Attribute("ImagesCRC"));
                Assert.True(File.Exists(Path.Combine(Evteria.RemoteOperator.Utils.GetCacheFilesFolder(), Path.GetFileName(path))));
            }
        }

        [Fact]
        public void RunWithUseCacheFile_DrawsThePictureAndFontFromTheCacheFile()
        {
            // The page shows image 3 in place of image 1.
            var standIn = StartStandIn(Page.Replace("image 200 150 40 30 1", "image 200 150 40 30 3"));
            using (var screen = new Screen(Connect(standIn), 320, 240))
            {
                var path = CreateCacheFile(screen, standIn, null);
                screen.Do(d => d.Run());
                var template = screen.WaitForFrame(f => Is(f, 5, 5, Cyan));
                // Before the cache file is used, (220,165), inside the image's area from 200 to
                // 240 by 150 to 180, is not yellow.
                Assert.False(Is(template, 220, 165, Color.FromArgb(255, 255, 0)));
                screen.Do(d => d.Stop());
                WaitFor(() => screen.Stops.Count > 0);

                screen.Do(d => { d.ImportCacheFile(path, true); d.UseCacheFile = true; d.Run(); });
                // With the cache file, the image shows yellow at (220,165) and black at its corner
                // (200,150), and the numeric is drawn with the cache file's font, so its area
                // differs from the template frame.
                var cached = screen.WaitForFrame(f => Is(f, 220, 165, Color.FromArgb(255, 255, 0)));
                Assert.True(Is(cached, 200, 150, Color.Black));
                Assert.NotEqual(Crop(template, new Rectangle(20, 180, 60, 16)), Crop(cached, new Rectangle(20, 180, 60, 16)));
            }
        }

        [Fact]
        public async Task GetCRCFromPLCAsync_ReturnsTheStandInsCrcs_WhichFollowItsPictures()
        {
            async Task<Dictionary<string, int>> Crcs(string page)
            {
                using (var screen = new Screen(Connect(StartStandIn(page)), 320, 240))
                    return await screen.Do(d => d).GetCRCFromPLCAsync();
            }
            var first = await Crcs(Page);
            // Only the image number changes, so the fonts CRC must stay the same and the images
            // CRC must change.
            var second = await Crcs(Page.Replace("image 200 150 40 30 1", "image 200 150 40 30 4"));
            Assert.Equal(new[] { "FontsCRC", "ImagesCRC" }, first.Keys.OrderBy(k => k));
            Assert.True(first["FontsCRC"] != 0 && first["ImagesCRC"] != 0);
            Assert.Equal(first["FontsCRC"], second["FontsCRC"]);
            Assert.NotEqual(first["ImagesCRC"], second["ImagesCRC"]);
        }

        [Fact]
        public async Task AfterGetCRCFromPLCAsync_APressAndReleaseOnTheDisplay_LeaveItReadyToRun_AndWhileRunningItKeepsRunning()
        {
            var standIn = StartStandIn(Page);
            using (var screen = new Screen(Connect(standIn), 320, 240))
            {
                // A CRC read before Run, then a press and release, must not keep Run from drawing
                // the page.
                await screen.Do(d => d).GetCRCFromPLCAsync();
                screen.Do(d => d.Touch(30, 40, true));
                screen.Do(d => d.Touch(30, 40, false));
                screen.Do(d => d.Run());
                var before = Crop(screen.WaitForFrame(f => Is(f, 5, 5, Cyan)), new Rectangle(20, 180, 60, 16));

                // A CRC read while running must leave the display updating: the numeric still
                // follows MI 5.
                await screen.Do(d => d).GetCRCFromPLCAsync();
                standIn.SetOperand(3, 5, -77);
                screen.WaitForFrame(f => Crop(f, new Rectangle(20, 180, 60, 16)) != before);
            }
        }

        [Fact]
        public void Run_OnAPlcWhosePointerTableIsOlderThan4_StopsWithPlcOsIsTooOld()
        {
            using (var screen = new Screen(Connect(StartStandIn(Page + "version 3\n")), 320, 240))
            {
                screen.Do(d => d.Run());
                WaitFor(() => screen.Stops.Count > 0);
                Assert.Equal(StopReason.Exception, screen.Stops[0].StopReason);
                // The stop carries a RemoteDisplayException whose code says the PLC OS is too old.
                Assert.Equal(eRemotePlcException.PlcOsIsTooOld, ((RemoteDisplayException)screen.Stops[0].Exception).ErrorCode);
            }
        }

        [Fact]
        public void CreateCacheFileFromPLC_RefusesAFontWhoseCrcDiffers_AndStillLeavesBlindMode()
        {
            var standIn = StartStandIn(Page);
            // Wraps the handler for binary command 0x01: replies to sub-command 0x01 with fewer
            // than 2048 elements get their last byte inverted by XOR with 0xFF, which the fonts
            // checksum check rejects.
            var read = standIn.BinaryCommands[0x01];
            standIn.BinaryCommands[0x01] = c =>
            {
                var data = read(c);
                if (c.SubCommand == 0x01 && c.ElementsCount < 2048) data[data.Length - 1] ^= 0xFF;
                return data;
            };
            using (var screen = new Screen(null, 320, 240))
            {
                var ex = Assert.Throws<RemoteDisplayException>(() => CreateCacheFile(screen, standIn, null));
                Assert.Equal(eRemotePlcException.UnexpectedError, ex.ErrorCode);
                Assert.Contains("checksum for the fonts", ex.Message);
                // Blind mode is still left after the failure: the log ends with blind mode off.
                Assert.EndsWith("blind mode off\n", Logged(m_Log).Replace("\r", ""));

                // A path ending in .ura instead of .urc is refused with GeneralException.
                var wrongExtension = Assert.Throws<RemoteDisplayException>(() =>
                    screen.Do(d => d.CreateCacheFileFromPLC(Connect(standIn), Path.Combine(Path.GetTempPath(), "colour.ura"), null)));
                Assert.Equal(eRemotePlcException.GeneralException, wrongExtension.ErrorCode);
            }
        }

        private string CreateCacheFile(Screen screen, StandInPlc standIn, ProgressStatusChangedDelegate progress)
        {
            // A unique .urc name in the temp folder, registered with m_Files so Dispose removes
            // it.
            var path = m_Files.Add(Path.Combine(Path.GetTempPath(), "colour-" + Guid.NewGuid().ToString("N") + ".urc"));
            screen.Do(d => d.CreateCacheFileFromPLC(Connect(standIn), path, progress));
            return path;
        }

        private StandInPlc StartStandIn(string page)
        {
            // GetTempFileName creates the file and m_Files removes it later; the page text is
            // written into it for --page.
            var file = m_Files.Add(Path.GetTempFileName());
            File.WriteAllText(file, page);
            return TestSupport.StartStandIn(m_Log, "--model", "V350", "--port", FreePort().ToString(), "--page", file);
        }

        internal static PLC Connect(StandInPlc standIn) =>
            PLCFactory.GetPLC(new Ethernet("127.0.0.1", Port(standIn), EthProtocol.TCP, 3, 5000), 0, false);

        /// <summary>
        /// Compares ARGB values, because Color equality also compares names and would treat
        /// Color.Black as different from an equal unnamed colour.
        /// </summary>
        internal static bool Is(Bitmap frame, int x, int y, Color color) => frame.GetPixel(x, y).ToArgb() == color.ToArgb();

        /// <summary>
        /// Joins an area's ARGB values into one string, so areas from two frames compare with
        /// string equality.
        /// </summary>
        internal static string Crop(Bitmap frame, Rectangle area) =>
            string.Join(",", Enumerable.Range(area.Top, area.Height).SelectMany(y => Enumerable.Range(area.Left, area.Width).Select(x => frame.GetPixel(x, y).ToArgb())));
    }
}
