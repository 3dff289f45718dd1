// Replacement for the PLC driver library (Evteria.ComDriver), which can't be had: the channels that
// carry each request to the PLC and back (TCP or UDP, a listening port the PLC calls, a serial port).
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;
using Evteria.ComDriver.Protocols;

namespace Evteria.ComDriver
{
    [XmlInclude(typeof(Serial)), XmlInclude(typeof(Ethernet)), XmlInclude(typeof(EthernetListener))]
    public abstract class Channel
    {
        internal readonly object Sync = new object();
        private int m_AbortGeneration;

        public int Retry { get; set; } = 3;
        public int TimeOut { get; set; } = 1000;

        [XmlIgnore]
        public abstract bool Connected { get; }

        /// <summary>The address a channel is known by; two channels with one key share the same connection.</summary>
        internal abstract string Key { get; }

        protected abstract void Open();
        protected abstract void Send(byte[] frame);
        /// <summary>Waits up to TimeOut for the reply; null or an exception when none comes.</summary>
        protected abstract byte[] Receive();
        internal abstract void Close();

        internal virtual void Disconnect() => Close();

        /// <summary>Ends every pending request: they fail with ComDriveExceptions instead of retrying.</summary>
        public void AbortAll()
        {
            Interlocked.Increment(ref m_AbortGeneration);
            Close();
        }

        /// <summary>Sends one request and returns the reply, one request at a time, retrying Retry times.</summary>
        internal byte[] Exchange(byte[] request)
        {
            int generation = m_AbortGeneration;
            lock (Sync)
            {
                Exception last = null;
                for (int attempt = 0; attempt <= Retry && generation == m_AbortGeneration; attempt++)
                {
                    try
                    {
                        if (!Connected) Open();
                        Send(request);
                        var reply = Receive();
                        if (reply != null) return reply;
                        last = new IOException("The connection was closed by the PLC.");
                    }
                    catch (AggregateException ex) when (ex.InnerException is IOException || ex.InnerException is ObjectDisposedException)
                    {
                        last = ex.InnerException;
                    }
                    catch (Exception ex) when (ex is IOException || ex is SocketException || ex is TimeoutException || ex is ObjectDisposedException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
                    {
                        last = ex;
                    }
                    Close();
                }
                if (generation != m_AbortGeneration) throw new ComDriveExceptions("The request was aborted.", last);
                throw new ComDriveExceptions("No answer from the PLC on " + Key + ": " + last?.Message, last);
            }
        }
    }

    /// <summary>A channel over one connected stream, framed; the base of the TCP, serial and listener channels.</summary>
    public abstract class StreamChannel : Channel
    {
        private Stream m_Input, m_Output;
        private IDisposable[] m_Owners;

        [XmlIgnore]
        public override bool Connected => m_Input != null;

        /// <summary>Reads come from input and writes go to output, which may be the same stream; owners close it.</summary>
        protected void Attach(Stream input, Stream output, params IDisposable[] owners)
        {
            m_Input = input;
            m_Output = output;
            m_Owners = owners;
        }

        protected override void Send(byte[] frame) => Framing.Write(m_Output, frame);

        /// <summary>
        /// Waits up to TimeOut: through the stream's own time-out where it has one, else (a device opened
        /// as a file) for the reply's first bytes as Mono's SerialPort waits, so that no read is left pending.
        /// </summary>
        protected override byte[] Receive()
        {
            var stream = m_Input;
            if (stream.CanTimeout) stream.ReadTimeout = TimeOut;
            else if (!poll_serial((int)((FileStream)stream).SafeFileHandle.DangerousGetHandle(), out _, TimeOut))
                throw new TimeoutException("No answer in " + TimeOut + " ms.");
            return Framing.Read(stream);
        }

        [DllImport("MonoPosixHelper")]
        private static extern bool poll_serial(int fd, out int error, int timeout);

        internal override void Close()
        {
            var owners = m_Owners ?? new IDisposable[0];
            m_Input = m_Output = null;
            m_Owners = null;
            foreach (var owner in owners) owner.Dispose();
        }
    }

    public class Ethernet : StreamChannel
    {
        private UdpClient m_Udp;

        public Ethernet() { }

        public Ethernet(string remoteIP, int remotePort, EthProtocol protocol, int retry, int timeOut)
        {
            RemoteIP = remoteIP;
            RemotePort = remotePort;
            Protocol = protocol;
            Retry = retry;
            TimeOut = timeOut;
        }

        /// <summary>An IP address or a host name.</summary>
        public string RemoteIP { get; set; } = "";
        public int RemotePort { get; set; }
        public EthProtocol Protocol { get; set; }

        internal override string Key => Protocol + ":" + RemoteIP + ":" + RemotePort;

        [XmlIgnore]
        public override bool Connected => Protocol == EthProtocol.UDP ? m_Udp != null : base.Connected;

        protected override void Open()
        {
            if (Protocol == EthProtocol.UDP)
            {
                m_Udp = new UdpClient(RemoteIP, RemotePort);
                m_Udp.Client.ReceiveTimeout = TimeOut;
                return;
            }
            var client = new TcpClient();
            try
            {
                var connecting = client.BeginConnect(RemoteIP, RemotePort, null, null);
                if (!connecting.AsyncWaitHandle.WaitOne(TimeOut))
                    throw new TimeoutException("Connecting to " + RemoteIP + ":" + RemotePort + " timed out.");
                client.EndConnect(connecting);
            }
            catch
            {
                client.Close();
                throw;
            }
            Attach(client.GetStream(), client.GetStream(), client);
        }

        protected override void Send(byte[] frame)
        {
            if (Protocol == EthProtocol.UDP) m_Udp.Send(frame, frame.Length);
            else base.Send(frame);
        }

        protected override byte[] Receive()
        {
            if (Protocol != EthProtocol.UDP) return base.Receive();
            System.Net.IPEndPoint from = null;
            return m_Udp.Receive(ref from);
        }

        internal override void Close()
        {
            var udp = m_Udp;
            m_Udp = null;
            udp?.Close();
            base.Close();
        }
    }

    /// <summary>A connection that a PLC opened to this PC.</summary>
    public class ListenerClient : StreamChannel
    {
        private readonly TcpClient m_Client;

        public ListenerClient(TcpClient client)
        {
            m_Client = client;
            Attach(client.GetStream(), client.GetStream(), client);
        }

        internal override string Key => "client:" + m_Client.Client.RemoteEndPoint;

        protected override void Open() => throw new IOException("The PLC closed its connection.");

        internal byte[] Transfer(byte[] frame, int timeOut)
        {
            TimeOut = timeOut;
            Send(frame);
            return Receive();
        }
    }

    /// <summary>Listens on LocalPort and talks to the PLC that calls in.</summary>
    public class EthernetListener : Channel
    {
        private TcpListener m_Listener;
        private ListenerClient m_Client;

        public EthernetListener() { }

        public EthernetListener(int localPort, int retry, int timeOut)
        {
            LocalPort = localPort;
            Retry = retry;
            TimeOut = timeOut;
        }

        public int LocalPort { get; set; } = 20256;

        internal override string Key => "listen:" + LocalPort;

        [XmlIgnore]
        public override bool Connected => m_Client != null && m_Client.Connected;

        protected override void Open()
        {
            if (m_Listener == null)
            {
                m_Listener = new TcpListener(System.Net.IPAddress.Any, LocalPort);
                m_Listener.Start();
            }
            var watch = Stopwatch.StartNew();
            while (!m_Listener.Pending())
            {
                if (watch.ElapsedMilliseconds > TimeOut) throw new TimeoutException("No PLC called port " + LocalPort + ".");
                Thread.Sleep(20);
            }
            m_Client = new ListenerClient(m_Listener.AcceptTcpClient());
        }

        private byte[] m_Reply;

        protected override void Send(byte[] frame) => m_Reply = m_Client.Transfer(frame, TimeOut);

        protected override byte[] Receive() => m_Reply;

        internal override void Close()
        {
            m_Client?.Close();
            m_Client = null;
        }

        /// <summary>Also gives the port up.</summary>
        internal override void Disconnect()
        {
            Close();
            m_Listener?.Stop();
            m_Listener = null;
        }
    }

    public class Serial : StreamChannel
    {
        public Serial() { }

        public Serial(SerialPortNames portName, BaudRate baudRate, int retry, int timeOut, DataBits dataBits, Parity parity, StopBits stopBits)
        {
            PortName = portName;
            BaudRate = baudRate;
            Retry = retry;
            TimeOut = timeOut;
            DataBits = dataBits;
            Parity = parity;
            StopBits = stopBits;
        }

        public SerialPortNames PortName { get; set; } = SerialPortNames.COM1;
        public BaudRate BaudRate { get; set; } = BaudRate.Baud57600;
        public DataBits DataBits { get; set; } = DataBits.Eight;
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; } = StopBits.One;

        internal override string Key => PortName.ToString();

        /// <summary>
        /// The device that a COM name stands for on this machine: the setting named after the port
        /// (environment variable EVTERIA_COM1, or appSettings key COM1), else the name itself.
        /// </summary>
        internal string DevicePath =>
            Environment.GetEnvironmentVariable("EVTERIA_" + PortName) ?? ConfigurationManager.AppSettings[PortName.ToString()] ?? PortName.ToString();

        /// <summary>A device with no modem lines (a pseudo-terminal, which Mono's SerialPort can't open) is opened as a plain stream.</summary>
        protected override void Open()
        {
            var port = new SerialPort(DevicePath, (int)BaudRate, Parity, (int)DataBits, StopBits);
            try
            {
                port.Open();
                Attach(port.BaseStream, port.BaseStream, port);
            }
            catch (IOException)
            {
                // Two streams: Mono's FileStream would write back what it had read ahead on a device.
                var input = new FileStream(DevicePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                var output = new FileStream(DevicePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
                Attach(input, output, input, output);
            }
        }
    }
}
