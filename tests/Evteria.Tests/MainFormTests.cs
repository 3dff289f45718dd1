using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Evteria.ComDriver;
using Evteria.RemoteOperator;
using PlcStandIn;
using Xunit;
using static Evteria.Tests.TestSupport;

namespace Evteria.Tests
{
    /// <summary>Each command of the main window, clicked as a user clicks it, against the stand-in PLC on 127.0.0.1.</summary>
    public class MainFormTests : IDisposable
    {
        private const string Page = "width 320\nbackground 5\nrectangle 10 10 100 60 2 3\nimage 200 150 40 30 1\n";
        private readonly StringWriter m_Log = new StringWriter();
        private readonly TempFiles m_Files = new TempFiles();

        public void Dispose() => m_Files.Dispose();

        [Fact]
        public void ConnectAndRun_TakesThePortBeingTyped_ShowsTheScreen_AndTheDisplayTakesTheKeyboard() => OnForm(async form =>
        {
            var standIn = StartStandIn("V130", "--screen", Picture());
            form.ComConfig.Load(Settings(FreePort()));
            // Reads the private panel1 of the configuration control by reflection; its first child
            // is the view that holds the txtTargetPort box.
            var view = Field<Panel>(form.ComConfig, "panel1").Controls[0];
            var port = Field<Control>(view, "txtTargetPort");
            port.Focus();
            // The text is set while the box keeps focus, so the port is still being typed and has
            // not been committed by leaving the box.
            port.Text = Port(standIn).ToString();
            Assert.True(port.Focused);
            Click(form, "Connect and run");
            await Until(() => form.Status.Text == "Running: V130" && form.Display.Focused);
            // Picture's black block covers (4,4) to (44,24), so pixel (10,10) turns black once the
            // PLC's screen is drawn.
            await Until(() => form.Display.GetImage()?.GetPixel(10, 10).ToArgb() == Color.Black.ToArgb());
            // While the display runs, the CRC command is disabled; Stop_ShowsTheReason checks that
            // it comes back after Stop.
            Assert.False(form.Commands["Get CRC from PLC"].Enabled);

            // Moves focus away, so the mouse press below has to take it back.
            form.ComConfig.Focus();
            // OnMouseDown is protected, so it is called by reflection with a left press at (5,5)
            // on the display.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Display, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            Assert.True(form.Display.Focused);
        });

        [Fact]
        public void ConnectAndRun_WithNoPlcThere_ShowsTheFailure() => OnForm(async form =>
        {
            form.ComConfig.Load(Settings(FreePort()));
            Click(form, "Connect and run");
            await Until(() => form.Status.Text.StartsWith("Connect and run failed: "));
            Assert.Null(form.Display.GetImage());
        });

        [Fact]
        public void Stop_ShowsTheReason_ByTheUserOrByAFailure() => OnForm(async form =>
        {
            var standIn = StartStandIn("V130", "--screen", Picture());
            Connect(form, standIn);
            await Until(() => form.Status.Text == "Running: V130");
            Click(form, "Stop");
            await Until(() => form.Status.Text == "Stopped: UserStop");
            Assert.Null(form.Display.GetImage());
            Assert.True(form.Commands["Get CRC from PLC"].Enabled);

            Click(form, "Connect and run");
            await Until(() => form.Status.Text == "Running: V130");
            standIn.BinaryCommands[0x1C] = c => throw new InvalidOperationException("screen lost");
            await Until(() => form.Status.Text.StartsWith("Stopped: Exception - ") && form.Status.Text.Contains("screen lost"));
        });

        [Fact]
        public void ViewMode_ShowsTheDisplayWithOrWithoutItsCase() => OnForm(async form =>
        {
            Connect(form, StartStandIn("V130", "--screen", Picture()));
            // 128 is Picture's width: in display-only mode the PLC screen is shown at its own
            // size.
            await Until(() => form.Display.GetImage()?.Width == 128);
            Click(form, "Display with case");
            Assert.True(form.Commands["Display with case"].Checked && !form.Commands["Display only"].Checked);
            Assert.True(form.Display.GetImage().Width > 128);
            Click(form, "Display only");
            Assert.Equal(new Size(128, 64), form.Display.GetImage().Size);
        });

        [Fact]
        public void SaveImage_WritesThePlcScreen_OnlyWhileRunning() => OnForm(async form =>
        {
            var path = m_Files.New(".png");
            // Replaces the file dialog: the callback ignores the dialog factory and returns the
            // temporary path.
            form.AskPath = makeDialog => path;
            Click(form, "Save image...");
            // Nothing is running before Connect and run, so the command only sets the status and
            // writes no file.
            Assert.Equal("No screen to save: the display is not running.", form.Status.Text);

            Connect(form, StartStandIn("V130", "--screen", Picture()));
            await Until(() => form.Display.GetImage()?.GetPixel(10, 10).ToArgb() == Color.Black.ToArgb());
            Click(form, "Save image...");
            using (var saved = new Bitmap(path))
            {
                Assert.Equal(new Size(128, 64), saved.Size);
                Assert.Equal(Color.Black.ToArgb(), saved.GetPixel(10, 10).ToArgb());
                // (100,10) lies right of Picture's black block, so it must come out light and
                // fully opaque.
                Assert.True(saved.GetPixel(100, 10).GetBrightness() > 0.5 && saved.GetPixel(100, 10).A == 255);
            }
        });

        [Fact]
        public void Refresh_AsksThePlcForTheWholeScreenAgain() => OnForm(async form =>
        {
            var standIn = StartStandIn("V230", "--screen", Picture());
            int reads = 0;
            var read = standIn.BinaryCommands[0x08];
            standIn.BinaryCommands[0x08] = c => { Interlocked.Increment(ref reads); return read(c); };
            Connect(form, standIn);
            await Until(() => reads > 0);
            await Task.Delay(1000);
            // The count after a second of running is the baseline; the test passes once Refresh
            // brings at least one more call.
            int before = reads;
            Click(form, "Refresh");
            await Until(() => reads > before);
        });

        [Fact]
        public void CreateCacheFile_WritesTheFileWithItsProgress_OrTellsWhyNot() => OnForm(async form =>
        {
            var path = m_Files.New(".urc");
            form.AskPath = makeDialog => path;
            var texts = "";
            // Collects every status text in turn, because the preparing message is replaced before
            // the final status is read.
            form.Status.TextChanged += (sender, e) => texts += form.Status.Text + "\n";
            form.ComConfig.Load(Settings(Port(StartStandIn("V350", "--page", PageFile()))));
            Click(form, "Create cache file from PLC...");
            await Until(() => form.Status.Text == "Cache file created: " + path);
            Assert.Contains("Preparing template...", texts);
            Assert.True(new FileInfo(path).Length > 0);
            // The progress bar is hidden again once the file is written.
            Assert.False(form.Progress.Visible);

            form.ComConfig.Load(Settings(Port(StartStandIn("V130", "--screen", Picture()))));
            Click(form, "Create cache file from PLC...");
            await Until(() => form.Status.Text == "Create cache file from PLC failed: Cache file creation from PLC is not valid for this type of PLC Model.");
        });

        [Fact]
        public void ImportCacheFile_PutsTheFileIntoTheCacheFolder() => OnForm(async form =>
        {
            var path = m_Files.New(".urc");
            form.AskPath = makeDialog => path;
            Click(form, "Import cache file...");
            // No file has been written at the path yet, so the import fails and says so.
            Assert.Equal("Import cache file failed: File " + path + " doesn't exist", form.Status.Text);

            form.ComConfig.Load(Settings(Port(StartStandIn("V350", "--page", PageFile()))));
            Click(form, "Create cache file from PLC...");
            await Until(() => form.Status.Text.StartsWith("Cache file created"));
            // The path now holds the cache file just created, and importing it copies the file
            // into the cache folder under the same name.
            Click(form, "Import cache file...");
            Assert.Equal("Cache file imported: " + path, form.Status.Text);
            Assert.True(File.Exists(Path.Combine(Evteria.RemoteOperator.Utils.GetCacheFilesFolder(), Path.GetFileName(path))));
        });

        [Fact]
        public void GetCrc_ShowsTheCrcsOfThePlc() => OnForm(async form =>
        {
            form.ComConfig.Load(Settings(Port(StartStandIn("V350", "--page", PageFile()))));
            Click(form, "Get CRC from PLC");
            await Until(() => form.Status.Text.StartsWith("CRC from PLC: "));
            // Both CRCs print as eight upper-case hexadecimal digits after 0x.
            Assert.Matches("^CRC from PLC: FontsCRC = 0x[0-9A-F]{8}, ImagesCRC = 0x[0-9A-F]{8}$", form.Status.Text);
        });

        [Fact]
        public void UseCacheFile_SwitchesTheDisplaysCacheFileUse() => OnForm(form =>
        {
            Click(form, "Use cache file");
            Assert.True(form.Display.UseCacheFile && form.Commands["Use cache file"].Checked);
            Click(form, "Use cache file");
            Assert.False(form.Display.UseCacheFile);
            // The body is synchronous, so it hands back an already completed task.
            return Task.CompletedTask;
        });

        [Fact]
        public void SaveAndOpenSettings_TheOpenedSettingsConnect() => OnForm(async form =>
        {
            var path = m_Files.New(".xml");
            form.AskPath = makeDialog => path;
            int port = Port(StartStandIn("V130", "--screen", Picture()));
            form.ComConfig.Load(Settings(port));
            Click(form, "Save settings...");
            form.ComConfig.Load(Settings(FreePort()));

            Click(form, "Open settings...");
            // The channel is read back as the Ethernet channel that Settings built, to compare its
            // port.
            Assert.Equal(port, ((Ethernet)form.ComConfig.GetPlcComConfig().Channel).RemotePort);
            Click(form, "Connect and run");
            await Until(() => form.Status.Text == "Running: V130");
        });

        /// <summary>
        /// Runs the body with the form shown, on an STA thread whose messages and awaits are pumped until the body ends,
        /// so that the form's awaits resume on its thread as in the program (no control installs WinForms' context here).
        /// </summary>
        private static void OnForm(Func<MainForm, Task> body)
        {
            // Written on the form thread and read only after Join, which orders the write before
            // the read.
            ExceptionDispatchInfo failure = null;
            var thread = new Thread(() =>
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    // Installed as this thread's context, so awaits in the body and in the form
                    // post their continuations to the queue that the loop below runs.
                    var awaits = new Awaits();
                    SynchronizationContext.SetSynchronizationContext(awaits);
                    var task = body(form);
                    var watch = Stopwatch.StartNew();
                    // Pumps for up to 40 seconds, longer than Until's 20, so a condition that
                    // never holds faults the body with Until's TimeoutException first.
                    while (!task.IsCompleted && watch.Elapsed < TimeSpan.FromSeconds(40))
                    {
                        // DoEvents handles window messages, Run then executes the queued
                        // continuations, and the 10 ms sleep keeps the loop from spinning.
                        Application.DoEvents();
                        awaits.Run();
                        Thread.Sleep(10);
                    }
                    if (!task.IsCompleted || task.IsFaulted)
                    {
                        // Keeps the body's own exception with its stack trace; if the time ran out
                        // instead, a TimeoutException carries the last status text.
                        failure = ExceptionDispatchInfo.Capture(task.Exception?.InnerException ?? new TimeoutException("status: " + form.Status.Text));
                    }
                    // Stops the display before the form is disposed at the end of the using block.
                    form.Display.Stop();
                }
            });
            // Windows Forms controls need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // Rethrows on the test's thread, so xUnit reports a failure that happened on the form
            // thread.
            failure?.Throw();
        }

        private sealed class Awaits : SynchronizationContext
        {
            /// <summary>
            /// Continuations posted from any thread wait here until the form thread calls Run.
            /// </summary>
            private readonly ConcurrentQueue<Action> m_Queue = new ConcurrentQueue<Action>();

            /// <summary>
            /// Post only queues the callback; nothing runs until Run.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue(() => d(state));

            /// <summary>
            /// Drains the queue, including actions enqueued by the actions it runs, and returns
            /// once the queue is empty.
            /// </summary>
            public void Run()
            {
                while (m_Queue.TryDequeue(out var action)) action();
            }
        }

        /// <summary>
        /// Polls every 20 ms and throws TimeoutException after 20 seconds; the delay's continuation
        /// comes back through the thread's context, so the condition is read on the form thread.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20)) throw new TimeoutException();
                await Task.Delay(20);
            }
        }

        private static void Click(MainForm form, string command)
        {
            form.Commands[command].PerformClick();
        }

        private static void Connect(MainForm form, StandInPlc standIn)
        {
            form.ComConfig.Load(Settings(Port(standIn)));
            Click(form, "Connect and run");
        }

        /// <summary>
        /// Reads a private instance field by reflection and casts it to T.
        /// </summary>
        private static T Field<T>(object owner, string field) =>
            (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// Settings for a TCP Ethernet channel to the given port on the local machine.
        /// </summary>
        private static PlcComConfig Settings(int port) => new PlcComConfig(new Ethernet("127.0.0.1", port, EthProtocol.TCP, 3, 5000));

        private StandInPlc StartStandIn(string model, string screenOption, string file) =>
            TestSupport.StartStandIn(m_Log, "--model", model, "--port", FreePort().ToString(), screenOption, file);

        /// <summary>A 128×64 screen, white with a black block at the top left.</summary>
        private string Picture()
        {
            var file = m_Files.New(".png");
            using (var bitmap = new Bitmap(128, 64))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                // Black from (4,4) to (44,24) on white: pixel (10,10) is black and (100,10) is
                // white, the points the tests check.
                graphics.FillRectangle(Brushes.Black, 4, 4, 40, 20);
                bitmap.Save(file, ImageFormat.Png);
            }
            return file;
        }

        private string PageFile()
        {
            var file = m_Files.New(".txt");
            File.WriteAllText(file, Page);
            return file;
        }
    }
}
