using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Evteria.ComDriver;
using Evteria.RemoteOperator;
using PlcStandIn;
using Xunit;

// Mono's text rendering (Pango, libgdiplus) is not safe on two UI threads at once: the test classes,
// each with its own UI thread, run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    /// <summary>Marks a method the runtime calls when the assembly is loaded (C# 9; .NET Framework lacks the type).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Evteria.Tests
{
    /// <summary>
    /// Mono's WindowsFormsSynchronizationContext posts every continuation to one control, made on the thread that made
    /// the process's first control, and each new control installs that context on its own thread, where Mono's thread
    /// pool keeps it for later work items (a message box shown on a pool thread leaves it behind). The program makes its
    /// first control on its main thread, which pumps messages while the program runs; the test process has no such
    /// thread, so an await that captured the context could post to a thread that pumps no more. No control installs the
    /// context here: continuations run where xunit or the thread pool sends them.
    /// </summary>
    internal static class NoWindowsFormsContext
    {
        [ModuleInitializer]
        internal static void Set() => WindowsFormsSynchronizationContext.AutoInstall = false;
    }

    /// <summary>What the test classes share: a free loopback port, waiting, and the stand-in PLC served in this process.</summary>
    internal static class TestSupport
    {
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(50))
                Assert.True(DateTime.Now < until, "timed out");
        }

        /// <summary>
        /// Serves a stand-in PLC with these command-line options; what it prints goes to log, written under
        /// lock (log), so a reader locks it too.
        /// </summary>
        public static StandInPlc StartStandIn(StringWriter log, params string[] args)
        {
            var options = PlcStandIn.Program.ParseOptions(args);
            var plc = new StandInPlc(options, log);
            PlcStandIn.Program.Serve(plc, options);
            return plc;
        }

        public static int Port(StandInPlc standIn) => int.Parse(standIn.Options["port"]);

        /// <summary>What the stand-in printed so far, read under the lock it writes under.</summary>
        public static string Logged(StringWriter log)
        {
            lock (log) return log.ToString();
        }
    }

    /// <summary>The files a test makes; Dispose deletes them and their copies in the cache folder.</summary>
    internal sealed class TempFiles : IDisposable
    {
        private readonly List<string> m_Files = new List<string>();

        /// <summary>A new path in the temp folder with this extension.</summary>
        public string New(string extension) => Add(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension));

        public string Add(string file)
        {
            m_Files.Add(file);
            return file;
        }

        public void Dispose()
        {
            foreach (var file in m_Files)
            {
                File.Delete(file);
                File.Delete(Path.Combine(Evteria.RemoteOperator.Utils.GetCacheFilesFolder(), Path.GetFileName(file)));
            }
        }
    }

    /// <summary>A control on a form, on its own UI thread with a message loop.</summary>
    internal class FormHost<T> : IDisposable where T : Control
    {
        private readonly Thread m_Thread;
        private Form m_Form;

        /// <summary>make runs on the UI thread; clientSize gives the form's client size for what it made.</summary>
        public FormHost(Func<T> make, Func<T, Size> clientSize)
        {
            var shown = new ManualResetEventSlim();
            m_Thread = new Thread(() =>
            {
                Hosted = make();
                m_Form = new Form { ClientSize = clientSize(Hosted) };
                m_Form.Controls.Add(Hosted);
                m_Form.Shown += (s, e) => shown.Set();
                Application.Run(m_Form);
            });
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.IsBackground = true;
            m_Thread.Start();
            Assert.True(shown.Wait(30000));
        }

        protected T Hosted { get; private set; }

        /// <summary>Runs on the UI thread; what it throws is thrown here as it was (Mono's Invoke wraps it).</summary>
        public TResult Do<TResult>(Func<T, TResult> action)
        {
            try
            {
                return (TResult)m_Form.Invoke(action, Hosted);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public void Do(Action<T> action) => Do(c => { action(c); return 0; });

        public virtual void Dispose()
        {
            m_Form.Invoke(new Action(m_Form.Close));
            m_Thread.Join(10000);
        }
    }

    /// <summary>
    /// A RemoteDisplay filling a form of the given size. Controls are made only on its UI thread, and tasks are
    /// awaited on the test's thread.
    /// </summary>
    internal sealed class Screen : FormHost<Display>
    {
        public Screen(PLC plc, int width, int height) : base(() => new Display { Dock = DockStyle.Fill, Plc = plc }, d => new Size(width, height))
        {
            Do(d => d.OnStop += (s, e) => { lock (Stops) Stops.Add(e); });
        }

        public List<RemoteDisplayStopEventArgs> Stops { get; } = new List<RemoteDisplayStopEventArgs>();

        /// <summary>Waits for a frame that meets the condition; a stop while waiting throws its exception here.</summary>
        public Bitmap WaitForFrame(Func<Bitmap, bool> condition)
        {
            int stops = Stops.Count;
            Bitmap frame = null;
            TestSupport.WaitFor(() => Stops.Count == stops ? (frame = Do(d => d.GetImage())) != null && condition(frame) : throw Stops[stops].Exception);
            return frame;
        }

        /// <summary>A running display is stopped first: its PLC's abort comes back to the control.</summary>
        public override void Dispose()
        {
            int stops = Stops.Count;
            if (Do(d => d.GetImage()) != null)
            {
                Do(d => d.Stop());
                TestSupport.WaitFor(() => Stops.Count > stops);
            }
            base.Dispose();
        }
    }

    /// <summary>The control with its key and mouse events raised as a user's would be.</summary>
    internal sealed class Display : RemoteDisplay
    {
        public void Key(Keys key) => OnKeyUp(new KeyEventArgs(key));

        public void Touch(int x, int y, bool down)
        {
            var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            if (down) OnMouseDown(e);
            else OnMouseUp(e);
        }
    }
}
