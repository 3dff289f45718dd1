// Device stand-in: a console program that acts as a PLC on this machine, for the Remote Operator and
// ComConfig to talk to through the PLC driver replacement (stubs/Evteria.ComDriver). It listens on a
// loopback port (TCP and UDP), or on a serial device path, or calls a listening PC, and answers from
// its own memory. It is not the PLC: only what the program asks of one is here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Evteria.ComDriver.Protocols;

namespace PlcStandIn
{
    public static class Program
    {
        public const string Usage =
            "PlcStandIn --model NAME [--port N] [--serial DEVICE] [--call HOST:PORT] [--screen FILE] [--state FILE] [--page FILE]\n" +
            "           [--name PLCNAME] [--os MAJOR.MINOR] [--build N] [--buffer BYTES] [--layout StandingBytes|LayingBytes] [--crc N]";

        public static int Main(string[] args)
        {
            Dictionary<string, string> options;
            try
            {
                options = ParseOptions(args);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message + "\n" + Usage);
                return 2;
            }
            var plc = new StandInPlc(options, Console.Out);
            Serve(plc, options);
            Console.WriteLine("Stand-in PLC " + plc.Model + " ready; Ctrl+C ends it.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public static Dictionary<string, string> ParseOptions(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i += 2)
            {
                if (!args[i].StartsWith("--") || i + 1 >= args.Length) throw new ArgumentException("Bad argument: " + args[i]);
                options[args[i].Substring(2)] = args[i + 1];
            }
            if (!options.ContainsKey("model")) throw new ArgumentException("--model is required.");
            if (!options.ContainsKey("port") && !options.ContainsKey("serial") && !options.ContainsKey("call")) options["port"] = "20256";
            return options;
        }

        /// <summary>Starts, on background threads, each way of reaching the stand-in that the options name.</summary>
        public static void Serve(StandInPlc plc, Dictionary<string, string> options)
        {
            if (options.TryGetValue("port", out var port))
            {
                var listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
                listener.Start();
                Background(() => { while (true) { var client = listener.AcceptTcpClient(); Background(() => ServeStream(plc, client.GetStream(), client.GetStream(), client)); } });
                var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(port)));
                Background(() =>
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        var request = udp.Receive(ref from);
                        var reply = plc.Handle(request);
                        udp.Send(reply, reply.Length, from);
                    }
                });
            }
            if (options.TryGetValue("serial", out var device))
            {
                var serial = new SerialPort(device, 57600);
                try
                {
                    serial.Open();
                    Background(() => ServeStream(plc, serial.BaseStream, serial.BaseStream, serial));
                }
                catch (IOException)
                {
                    // A pseudo-terminal (one end of a socat pair) has no modem lines for Mono's SerialPort.
                    // Two streams: Mono's FileStream would write back what it had read ahead on a device.
                    // What was sent before the stand-in came is dropped, as a device that was off never got it.
                    var input = new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                    discard_buffer((int)input.SafeFileHandle.DangerousGetHandle(), true);
                    var output = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
                    Background(() => ServeStream(plc, input, output, output));
                }
            }
            if (options.TryGetValue("call", out var target))
            {
                var hostPort = target.Split(':');
                Background(() =>
                {
                    while (true)
                    {
                        try
                        {
                            var client = new TcpClient(hostPort[0], int.Parse(hostPort[1]));
                            Console.WriteLine("Called " + target);
                            ServeStream(plc, client.GetStream(), client.GetStream(), client);
                        }
                        catch (SocketException)
                        {
                        }
                        Thread.Sleep(500);
                    }
                });
            }
        }

        private static void ServeStream(StandInPlc plc, Stream input, Stream output, IDisposable owner)
        {
            try
            {
                for (var request = Framing.Read(input); request != null; request = Framing.Read(input))
                {
                    Framing.Write(output, plc.Handle(request));
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                owner.Dispose();
            }
        }

        [DllImport("MonoPosixHelper")]
        private static extern int discard_buffer(int fd, bool input);

        private static void Background(ThreadStart work) => new Thread(work) { IsBackground = true }.Start();
    }
}
