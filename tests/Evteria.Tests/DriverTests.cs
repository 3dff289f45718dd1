/*
 * Has PlcInformationPresenter read a PLC's version and name through StandInPlc over UDP, over a
 * listener that StandInPlc calls, and over a serial pseudo-terminal pair made by socat, whose COM7
 * end is named through EVTERIA_COM7. A serial test kills the StandInPlc process under a running
 * Screen and starts a new one on the same port. A last test aims at a UDP socket that never
 * replies, then checks the timing, the error box and the datagrams it got.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Evteria.ComConfig.Lite.Presenters;
using Evteria.ComDriver;
using PlcStandIn;
using Xunit;
using static Evteria.Tests.TestSupport;

namespace Evteria.Tests
{
    /// <summary>
    /// The driver replacement carries PlcInformationPresenter's requests over each kind of channel to
    /// the stand-in PLC and back; TCP is covered by ComConfig's check connection.
    /// </summary>
    public class DriverTests
    {
        [Theory]
        [InlineData("udp")]
        [InlineData("listener")]
        [InlineData("serial")]
        public void CheckConnection_ReadsThePlcsVersionAndName_OverEachChannel(string kind)
        {
            var port = FreePort();
            Channel channel;
            Process socat = null;
            if (kind == "udp")
            {
                StartStandIn(new StringWriter(), "--model", "V570", "--port", port.ToString(), "--name", "Press", "--os", "4.1");
                channel = new Ethernet("localhost", port, EthProtocol.UDP, 1, 1000);
            }
            else if (kind == "listener")
            {
                // The channel listens on the port, and StandInPlc is told to call it there.
                StartStandIn(new StringWriter(), "--model", "V570", "--call", "127.0.0.1:" + port, "--name", "Press", "--os", "4.1");
                channel = new EthernetListener(port, 1, 5000);
            }
            else
            {
                var pty = PtyPair(out socat);
                StartStandIn(new StringWriter(), "--model", "V570", "--serial", pty + "b", "--name", "Press", "--os", "4.1");
                channel = new Serial(SerialPortNames.COM7, BaudRate.Baud57600, 1, 1000, DataBits.Eight, Parity.None, StopBits.One);
            }
            try
            {
                var presenter = new PlcInformationPresenter { PlcComConfig = new PlcComConfig(channel) { RequirePlcName = true, PlcName = "Press" } };
                object[] information = null;
                bool? success = null;
                // The sender carries an object array of the PlcVersion and the name.
                presenter.OnGetPlcInformation += (sender, e) => information = (object[])sender;
                presenter.OnGetPlcInformationFinished += ok => success = ok;
                presenter.GetPlcInformation();
                WaitFor(() => success != null);
                Assert.True(success);
                var version = (PlcVersion)information[0];
                Assert.Equal(new[] { "V570", "4.1", "Press" }, new[] { version.OPLCModel, version.OSVersion, (string)information[1] });
                // The channel must be closed again once the check has finished.
                Assert.False(channel.Connected);
            }
            finally
            {
                // Only the serial case starts socat.
                socat?.Kill();
            }
        }

        [Fact]
        public void Serial_AfterThePlcWentAway_ConnectsAgainToTheNextOnTheSamePort()
        {
            var pty = PtyPair(out var socat);
            Process standIn = null;
            Func<string, PLC> connect = model =>
            {
                // Runs the StandInPlc assembly under mono on pty end b.
                standIn = Process.Start(new ProcessStartInfo("mono", "\"" + new Uri(typeof(StandInPlc).Assembly.CodeBase).LocalPath + "\" --model " + model + " --serial " + pty + "b")
                    { UseShellExecute = false, RedirectStandardOutput = true });
                // Blocks until the process writes its first line, so the PLC is created only after
                // that.
                standIn.StandardOutput.ReadLine();
                return PLCFactory.GetPLC(new Serial(SerialPortNames.COM7, BaudRate.Baud57600, 1, 1000, DataBits.Eight, Parity.None, StopBits.One), 0, false);
            };
            try
            {
                using (var screen = new Screen(connect("V130"), 320, 240))
                {
                    screen.Do(d => d.Run());
                    // A V130 frame is 128 wide and a V290 frame 320, so each frame's width shows
                    // which process answered.
                    screen.WaitForFrame(f => f.Width == 128);
                    standIn.Kill();
                    // Killing the process must stop the screen exactly once before the next PLC is
                    // handed to it.
                    WaitFor(() => screen.Stops.Count == 1);
                    var plc = connect("V290");
                    screen.Do(d => { d.Plc = plc; d.Run(); });
                    screen.WaitForFrame(f => f.Width == 320);
                }
            }
            finally
            {
                // The first process was already killed, so only a live one is killed here.
                if (!standIn.HasExited) standIn.Kill();
                socat.Kill();
            }
        }

        [Fact]
        public void CheckConnection_WithAPlcThatNeverAnswers_FailsAfterTheTimeOutOfEachTry()
        {
            using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var port = ((IPEndPoint)silent.Client.LocalEndPoint).Port;
                // Two retries of 300 ms each mean three tries: at least 3 × 300 = 900 ms pass
                // before the error box, and three datagrams reach the socket.
                var presenter = new PlcInformationPresenter { PlcComConfig = new PlcComConfig(new Ethernet("127.0.0.1", port, EthProtocol.UDP, 2, 300)) };
                bool? success = null;
                presenter.OnGetPlcInformationFinished += ok => success = ok;
                var watch = Stopwatch.StartNew();
                presenter.GetPlcInformation();
                Form box = null;
                WaitFor(() => (box = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null);
                Assert.InRange(watch.ElapsedMilliseconds, 900, 10000);
                Assert.StartsWith("No answer from the PLC on UDP:127.0.0.1:", (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                // Available is checked first because Receive would block on an empty socket.
                Assert.Equal(3, silent.Available > 0 ? CountDatagrams(silent) : 0);
                box.BeginInvoke(new Action(box.Close));
                WaitFor(() => success != null);
                Assert.False(success);
            }
        }

        /// <summary>A socat pty pair, PATHa and PATHb; COM7 stands for PATHa.</summary>
        private static string PtyPair(out Process socat)
        {
            // FreePort serves only to make the link name unique.
            var pty = Path.Combine(Path.GetTempPath(), "evteria-pty-" + FreePort());
            socat = Process.Start("socat", "pty,raw,echo=0,link=" + pty + "a pty,raw,echo=0,link=" + pty + "b");
            // socat creates both links asynchronously, so they are waited for before use.
            WaitFor(() => File.Exists(pty + "a") && File.Exists(pty + "b"));
            Environment.SetEnvironmentVariable("EVTERIA_COM7", pty + "a");
            return pty;
        }

        private static int CountDatagrams(UdpClient client)
        {
            int count = 0;
            IPEndPoint from = null;
            for (; client.Available > 0; count++) client.Receive(ref from);
            return count;
        }
    }
}
