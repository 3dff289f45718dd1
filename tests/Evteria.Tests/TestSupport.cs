using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PlcStandIn;
using Xunit;

// Mono's text rendering (Pango, libgdiplus) is not safe on two UI threads at once: the test classes,
// each with its own UI thread, run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evteria.Tests
{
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

        /// <summary>Serves a stand-in PLC with these command-line options; what it prints goes to log.</summary>
        public static StandInPlc StartStandIn(StringWriter log, params string[] args)
        {
            var options = PlcStandIn.Program.ParseOptions(args);
            var plc = new StandInPlc(options, TextWriter.Synchronized(log));
            PlcStandIn.Program.Serve(plc, options);
            return plc;
        }
    }
}
