using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Evteria.ComDriver;
using Evteria.RemoteOperator;
using PlcStandIn;
using Xunit;
using static Evteria.Tests.TestSupport;

namespace Evteria.Tests
{
    /// <summary>
    /// The V130, monochrome graphic and text screens through RemoteDisplay against the stand-in PLC. The model
    /// XML puts V230 in StandingBytes and V290 (touchable) in LayingBytes; M91 is a two-line text model.
    /// </summary>
    public class RemoteDisplayMonoTests : IDisposable
    {
        private readonly StringWriter m_Log = new StringWriter();
        private readonly TempFiles m_Files = new TempFiles();

        public void Dispose() => m_Files.Dispose();

        [Fact]
        public void V130_ShowsTheScreenAtTheDisplaysOwnSize_AndFollowsAChange()
        {
            var file = Save(Picture(128, 64, 0), null);
            // The form is larger than 128x64, yet the frame must keep the display's own size.
            using (var screen = new Screen(Connect(StartStandIn("V130", file)), 640, 400))
            {
                screen.Do(d => d.Run());
                Assert.Equal(new Size(128, 64), screen.WaitForFrame(f => Same(f, Picture(128, 64, 0))).Size);
                Save(Picture(128, 64, 1), file);
                screen.WaitForFrame(f => Same(f, Picture(128, 64, 1)));
            }
        }

        [Theory]
        [InlineData("V230", 240, 64)]
        [InlineData("V290", 320, 240)]
        public void MonochromeModel_ShowsTheScreenFromItsMemoryLayout_AndFollowsAChange(string model, int width, int height)
        {
            var file = Save(Picture(width, height, 0), null);
            // The form is exactly the model's size, so frames compare pixel for pixel with no
            // scaling.
            using (var screen = new Screen(Connect(StartStandIn(model, file)), width, height))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(f => Same(f, Picture(width, height, 0)));
                Save(Picture(width, height, 2), file);
                screen.WaitForFrame(f => Same(f, Picture(width, height, 2)));
            }
        }

        [Fact]
        public void TextModel_ShowsBothLines_AndFollowsAChange()
        {
            var file = m_Files.New(".txt");
            File.WriteAllText(file, "Tank 1  LEVEL\n  42.5 %\n");
            using (var screen = new Screen(Connect(StartStandIn("M91", file)), 208, 56))
            {
                screen.Do(d => d.Run());
                // The 56-pixel height splits at row 28 into the two text lines, and each half
                // needs more than 50 dark pixels.
                var first = screen.WaitForFrame(f => Drawn(f) && Dark(f, 0, 28) > 50 && Dark(f, 28, 56) > 50);
                File.WriteAllText(file, "Pump 2 stopped\n");
                // A single line must leave the lower half without any dark pixel.
                Assert.Equal(0, Dark(screen.WaitForFrame(f => !Same(f, first)), 28, 56));
                File.WriteAllText(file, "Tank 1  LEVEL\n  42.5 %\n");
                // Going back to the first text must give the first frame exactly.
                screen.WaitForFrame(f => Same(f, first));
                File.WriteAllText(file, "&ABCDEFGHIJKLMNO\n"); // an ampersand takes one of the row's 16 places
                // The 16 places fill the first row, so nothing spills into the second.
                Assert.Equal(0, Dark(screen.WaitForFrame(f => !Same(f, first)), 28, 56));
            }
        }

        [Fact]
        public void KeysOverTheDisplay_AndAPressOnATouchableDisplay_ReachTheStandIn()
        {
            using (var screen = new Screen(Connect(StartStandIn("V290", null)), 640, 480))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(Drawn);
                // The 640x480 form is twice the 320x240 display, so 100,60 becomes 50,30, which is
                // 0032001E.
                screen.Do(d => { d.Key(Keys.Enter); d.Key(Keys.F1); d.Key(Keys.Up); d.Touch(100, 60, true); });
                WaitFor(() => Logged(m_Log).Contains("touch 0032001E"));
                screen.Do(d => d.Touch(100, 60, false));
                // The release is logged as FFFFFFFF and not as a position.
                WaitFor(() => Logged(m_Log).Contains("touch FFFFFFFF"));
                // The log must start with the three keys and the press, in the order they were
                // raised.
                Assert.StartsWith("key 35\nkey 3A\nkey 37\ntouch 0032001E\n", Logged(m_Log).Replace("\r", ""));
            }
        }

        [Fact]
        public void KeyMapping_AddsFortyAndDropsKeysAboveMaxKeyIdOrUnmapped_AndANonTouchDisplayIgnoresPresses()
        {
            using (var screen = new Screen(Connect(StartStandIn("M91", null)), 208, 56))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(Drawn);
                // M91 takes no touch, so the press here and the release below must leave nothing
                // in the log.
                screen.Do(d => { d.Key(Keys.D7); d.Key(Keys.E); d.Key(Keys.F1); d.Key(Keys.Delete); d.Touch(10, 10, true); });
                // The test sleeps instead of waiting, because it checks that entries do not
                // appear.
                Thread.Sleep(300);
                screen.Do(d => { d.Touch(10, 10, false); d.Key(Keys.Down); });
                Thread.Sleep(300);
                // Only three of the five keys reach the log; the release and Down add nothing
                // after it.
                Assert.Equal("key 2F\nkey 39\nkey 38\n", Logged(m_Log).Replace("\r", "")); // M91: MaxKeyID 57, KeyDownValue 16
            }
        }

        [Fact]
        public void Stop_GivesOnStopWithUserStop()
        {
            using (var screen = new Screen(Connect(StartStandIn("V130", null)), 128, 64))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(Drawn);
                screen.Do(d => d.Stop());
                WaitFor(() => screen.Stops.Count > 0);
                Assert.Equal(StopReason.UserStop, screen.Stops[0].StopReason);
                Assert.Null(screen.Stops[0].Exception);
                // After a stop the display has no image.
                Assert.Null(screen.Do(d => d.GetImage()));
            }
        }

        [Fact]
        public void AStandInThatGoesAwayMidRun_GivesOnStopWithTheException()
        {
            var port = FreePort();
            var process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlcStandIn.exe") + "\" --model V230 --port " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                PLC plc = null;
                // The process needs time to start listening, so connection errors are retried
                // until the connect succeeds.
                WaitFor(() => { try { plc = Connect(port); return true; } catch (ComDriveExceptions) { return false; } });
                using (var screen = new Screen(plc, 240, 64))
                {
                    screen.Do(d => d.Run());
                    screen.WaitForFrame(Drawn);
                    // The connection drop must raise a stop whose reason is Exception and which
                    // carries the communication exception.
                    process.Kill();
                    WaitFor(() => screen.Stops.Count > 0);
                    Assert.Equal(StopReason.Exception, screen.Stops[0].StopReason);
                    Assert.IsType<ComDriveExceptions>(screen.Stops[0].Exception);
                }
            }
            finally
            {
                // Keeps a failed assertion from leaving the process running.
                if (!process.HasExited) process.Kill();
            }
        }

        [Fact]
        public void ViewWithCase_ShowsTheCaseWithTheScreenInIt_AndAClickOnACaseKeySendsThatKey()
        {
            var file = Save(Picture(128, 64, 0), null);
            using (var screen = new Screen(Connect(StartStandIn("V130", file)), 512, 320))
            {
                screen.Do(d => { d.ViewMode = en_ViewMode.DisplayWithCase; d.Run(); });
                // The display is looked for at 64,20 inside the case and not at the origin.
                var frame = screen.WaitForFrame(f => Same(f, Picture(128, 64, 0), 64, 20));
                Assert.Equal(new Size(256, 160), frame.Size); // the case at its own size, the display at 64,20 in it
                // The 512x320 form is twice the case's 256x160, so 144,232 becomes 72,116, which
                // falls in the Up key's 56..88 by 104..128.
                screen.Do(d => { d.Touch(144, 232, true); d.Touch(144, 232, false); }); // the Up key, 56,104 32x24 in the case
                WaitFor(() => Logged(m_Log).Contains("key 37"));
            }
        }

        [Fact]
        public void ViewWithCaseChosenWhileRunning_OnAV290_ShowsItsScreenInItsOwnCase_ThatFollowsTheScreenAndTakesPresses()
        {
            var file = Save(Picture(320, 240, 0), null);
            using (var screen = new Screen(Connect(StartStandIn("V290", file)), 448, 336))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(f => Same(f, Picture(320, 240, 0)));
                screen.Do(d => d.ViewMode = en_ViewMode.DisplayWithCase);
                // Switching while running must redraw the same screen inside the case.
                var frame = screen.WaitForFrame(f => Same(f, Picture(320, 240, 0), 64, 20));
                Assert.Equal(new Size(448, 336), frame.Size); // a case big enough for the 320x240 display at 64,20
                Save(Picture(320, 240, 2), file);
                screen.WaitForFrame(f => Same(f, Picture(320, 240, 2), 64, 20));
                // 114,50 minus the display's offset of 64,20 gives 50,30, logged as 0032001E.
                screen.Do(d => d.Touch(114, 50, true));
                WaitFor(() => Logged(m_Log).Contains("touch 0032001E"));
                screen.Do(d => d.Touch(114, 50, false));
            }
        }

        [Fact]
        public void RefreshScreen_ReadsTheWholeScreenAgain_AndTheRefreshIntervalSetsHowOftenTheScreenIsAsked()
        {
            var standIn = StartStandIn("V230", Save(Picture(240, 64, 0), null));
            int memoryReads = 0, statusReads = 0;
            // Command 0x08 is counted as a screen memory read and 0x4D as a status read.
            Count(standIn, 0x08, () => memoryReads++);
            Count(standIn, 0x4D, () => statusReads++);
            using (var screen = new Screen(Connect(standIn), 240, 64))
            {
                screen.Do(d => d.Run());
                screen.WaitForFrame(f => Same(f, Picture(240, 64, 0)));
                // Lets the first full read finish before the baseline is taken.
                Thread.Sleep(500);
                int reads = memoryReads;
                Thread.Sleep(500);
                Assert.Equal(reads, memoryReads); // an unchanged screen is not read again
                // Forces a full read even though the screen has not changed.
                screen.Do(d => d.RefreshScreen());
                WaitFor(() => memoryReads >= reads + 4); // 240x64 in chunks of 2 bands

                screen.Do(d => d.SetAutoRefreshInterval(1000));
                Thread.Sleep(200);
                reads = statusReads;
                Thread.Sleep(3000);
                // At 1000 ms, 3000 ms should give about three status reads; the range allows for
                // timing.
                Assert.InRange(statusReads - reads, 1, 4);
                screen.Do(d => d.SetAutoRefreshInterval(100));
                reads = statusReads;
                Thread.Sleep(2000);
                // At 100 ms, 2000 ms gives far more reads; six is a loose lower bound.
                Assert.True(statusReads - reads >= 6, "reads at 100 ms: " + (statusReads - reads));
            }
        }

        [Fact]
        public void ImportCacheFile_ThenRunWithUseCacheFile_DrawsTheScreenFromTheCacheFile()
        {
            // A random CRC keeps a cache file left by another run from matching this one.
            var crc = new Random().Next(1, int.MaxValue);
            var standIn = StartStandIn("V230", Save(Picture(240, 64, 0), null), "--crc", crc.ToString());
            int memoryReads = 0;
            Count(standIn, 0x08, () => memoryReads++);
            var ura = WriteUra(Picture(240, 64, 3), crc);
            using (var screen = new Screen(Connect(standIn), 240, 64))
            {
                screen.Do(d => { d.ImportCacheFile(ura, true); d.UseCacheFile = true; d.Run(); });
                screen.WaitForFrame(f => Same(f, Picture(240, 64, 3)));
                Thread.Sleep(500);
                // Drawing from the cache file must not read any screen memory.
                Assert.Equal(0, memoryReads);
            }
        }

        [Fact]
        public void RunWithUseCacheFile_ReadsThePlcWhenNoCacheFileHasItsCrc()
        {
            // The upper bound keeps crc + 1 from overflowing.
            var crc = new Random().Next(1, int.MaxValue - 1);
            // A cache file with a different CRC must not be used.
            var ura = WriteUra(Picture(240, 64, 3), crc + 1);
            using (var screen = new Screen(Connect(StartStandIn("V230", Save(Picture(240, 64, 0), null), "--crc", crc.ToString())), 240, 64))
            {
                screen.Do(d => { d.ImportCacheFile(ura, true); d.UseCacheFile = true; d.Run(); });
                // The PLC's own screen (shift 0) must be drawn, not the cached one (shift 3).
                screen.WaitForFrame(f => Same(f, Picture(240, 64, 0)));
            }
        }

        [Fact]
        public void ImportCacheFile_RefusesAMissingFile_AnExistingOneWithoutOverwrite_AndAnUnknownExtension()
        {
            var display = new RemoteDisplay();
            Assert.Equal(eRemotePlcException.MissingFile, Assert.Throws<RemoteDisplayException>(() => display.ImportCacheFile("/nonexistent/x.ura", true)).ErrorCode);
            var ura = WriteUra(Picture(240, 64, 0), 5);
            // The first import succeeds; importing the same file again without overwrite fails
            // with CannotCreateFile.
            display.ImportCacheFile(ura, false);
            Assert.Equal(eRemotePlcException.CannotCreateFile, Assert.Throws<RemoteDisplayException>(() => display.ImportCacheFile(ura, false)).ErrorCode);
            // The same import passes when given a third argument of false.
            display.ImportCacheFile(ura, false, false);
            var text = m_Files.New(".txt");
            File.WriteAllText(text, "not a cache file");
            // A .txt file gives UnexpectedError.
            Assert.Equal(eRemotePlcException.UnexpectedError, Assert.Throws<RemoteDisplayException>(() => display.ImportCacheFile(text, true)).ErrorCode);
        }

        [Fact]
        public void Run_WithoutAPlc_OrOnAModelMissingFromTheModelList_Throws()
        {
            var display = new RemoteDisplay();
            // Run with no Plc set throws GeneralException.
            Assert.Equal(eRemotePlcException.GeneralException, Assert.Throws<RemoteDisplayException>(() => display.Run()).ErrorCode);
            display.Plc = Connect(StartStandIn("V999", null));
            Assert.Equal(eRemotePlcException.UnsupportedPlcModel, Assert.Throws<RemoteDisplayException>(() => display.Run()).ErrorCode);
        }

        /// <summary>Black shapes on white, moved by shift.</summary>
        private static Bitmap Picture(int width, int height, int shift)
        {
            var picture = new Bitmap(width, height);
            using (var g = Graphics.FromImage(picture))
            {
                g.Clear(Color.White);
                // Each step of shift moves the rectangle 10 pixels right and the ellipse 1 pixel
                // down, so pictures with different shifts differ.
                g.FillRectangle(Brushes.Black, 3 + shift * 10, 2, width / 3, height / 2);
                g.FillEllipse(Brushes.Black, width / 2, height / 3 + shift, width / 4, height / 2);
            }
            return picture;
        }

        private string Save(Bitmap picture, string file)
        {
            file = file ?? m_Files.New(".png");
            picture.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            return file;
        }

        /// <summary>A one-page .ura cache file: page count at 0, page size at 6, displays CRC at 8, the page at 0x14 with light pixels as set bits.</summary>
        private string WriteUra(Bitmap picture, int crc)
        {
            // Rows are padded to 32-bit words: for 240 pixels, (240 + 31) / 32 * 4 = 32 bytes, and
            // 64 rows give 2048 bytes.
            int stride = (picture.Width + 31) / 32 * 4, size = stride * picture.Height;
            var bytes = new byte[0x14 + size];
            bytes[0] = 1;
            // The page size is written as a 16-bit value.
            BitConverter.GetBytes((short)size).CopyTo(bytes, 6);
            BitConverter.GetBytes(crc).CopyTo(bytes, 8);
            for (int y = 0; y < picture.Height; y++)
                for (int x = 0; x < picture.Width; x++)
                    if (picture.GetPixel(x, y).GetBrightness() > 0.5f) bytes[0x14 + y * stride + x / 8] |= (byte)(0x80 >> (x % 8));
            var file = m_Files.New(".ura");
            File.WriteAllBytes(file, bytes);
            return file;
        }

        /// <summary>
        /// The frame must contain the picture at left,top, and each pixel there must match in full
        /// ARGB.
        /// </summary>
        private static bool Same(Bitmap frame, Bitmap picture, int left = 0, int top = 0) =>
            frame.Width >= left + picture.Width && frame.Height >= top + picture.Height &&
            Enumerable.Range(0, picture.Height).All(y => Enumerable.Range(0, picture.Width).All(x => frame.GetPixel(left + x, top + y).ToArgb() == picture.GetPixel(x, y).ToArgb()));

        /// <summary>
        /// A frame not drawn yet is transparent, so an opaque corner means something was drawn.
        /// </summary>
        private static bool Drawn(Bitmap frame) => frame.GetPixel(0, 0).A == 255;

        /// <summary>
        /// Counts dark pixels over full rows top to bottom - 1; unlike the mode tests, alpha is not
        /// checked.
        /// </summary>
        private static int Dark(Bitmap frame, int top, int bottom) =>
            Enumerable.Range(top, bottom - top).Sum(y => Enumerable.Range(0, frame.Width).Count(x => frame.GetPixel(x, y).GetBrightness() < 0.5f));

        private static void Count(StandInPlc standIn, int command, Action count)
        {
            var answer = standIn.BinaryCommands[command];
            standIn.BinaryCommands[command] = c => { count(); return answer(c); };
        }

        private StandInPlc StartStandIn(string model, string screen, params string[] more)
        {
            var args = new List<string> { "--model", model, "--port", FreePort().ToString() };
            if (screen != null) args.AddRange(new[] { "--screen", screen });
            return TestSupport.StartStandIn(m_Log, args.Concat(more).ToArray());
        }

        private static PLC Connect(StandInPlc standIn) => Connect(Port(standIn));

        /// <summary>
        /// Internal so the mode tests can connect to a port they picked themselves.
        /// </summary>
        internal static PLC Connect(int port) => PLCFactory.GetPLC(new Ethernet("127.0.0.1", port, EthProtocol.TCP, 1, 3000), 0, false);
    }
}
