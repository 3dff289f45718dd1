// Replacement for the PLC driver library (Evteria.ComDriver), which can't be had: the PLC a program
// talks to, and the factory that gives it. Every request goes over the channel to the PLC; nothing is
// answered here.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Evteria.ComDriver.Enums;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.ComDriver.Messages.DataResponse;
using Evteria.ComDriver.Protocols.UAC;

namespace Evteria.ComDriver
{
    public delegate void AbortCompletedDelegate();

    public class PLC
    {
        private readonly int m_UnitId;
        private PlcVersion m_Version;

        internal PLC(Channel channel, int unitId)
        {
            PLCChannel = channel;
            m_UnitId = unitId;
        }

        public Channel PLCChannel { get; }

        /// <summary>Raised, on a thread of its own, once Abort has ended what was pending.</summary>
        public event AbortCompletedDelegate EventAbortCompleted;

        public PlcVersion Version => m_Version ?? (m_Version = PlcVersion.Parse(Text(Request(RequestCodec.Encode(MessageKind.Version, m_UnitId)))));

        public string PlcName => Text(Request(RequestCodec.Encode(MessageKind.PlcName, m_UnitId)));

        public string SendString(string command) => Text(Request(RequestCodec.Encode(MessageKind.Ascii, m_UnitId, w => w.Write(Encoding.ASCII.GetBytes(command)))));

        /// <summary>Sends each request in turn and writes its reply into it.</summary>
        public void ReadWrite<T>(ref T[] requests) where T : ReadWriteRequest
        {
            foreach (var request in requests)
            {
                if (request is BinaryRequest binary)
                {
                    binary.IncomingBuffer = Request(RequestCodec.Encode(m_UnitId, binary));
                }
                else if (request is ReadOperands operands)
                {
                    var reply = Request(RequestCodec.Encode(m_UnitId, operands));
                    var values = new object[reply.Length / 4];
                    for (int i = 0; i < values.Length; i++) values[i] = BitConverter.ToInt32(reply, i * 4);
                    operands.ResponseValues = values;
                }
            }
        }

        public void Abort()
        {
            PLCChannel.AbortAll();
            new Thread(() =>
            {
                lock (PLCChannel.Sync) { }
                EventAbortCompleted?.Invoke();
            }) { IsBackground = true }.Start();
        }

        /// <summary>Closes the connection; the next request opens it again.</summary>
        public void Disconnect() => PLCChannel.Disconnect();

        private byte[] Request(byte[] payload)
        {
            var reply = PLCChannel.Exchange(payload);
            var data = new byte[reply.Length - 1];
            Array.Copy(reply, 1, data, 0, data.Length);
            if (reply[0] != (byte)ResponseStatus.Ok) throw new ComDriveExceptions("The PLC answered with an error: " + Text(data));
            return data;
        }

        private static string Text(byte[] data) => Encoding.ASCII.GetString(data);
    }

    public static class PLCFactory
    {
        private static readonly Dictionary<string, Channel> s_Channels = new Dictionary<string, Channel>();

        /// <summary>This replacement needs no activation: the call is taken and changes nothing.</summary>
        public static void ActivationService(string serviceName) { }

        /// <summary>The channel in use on that port, or null; opens nothing.</summary>
        public static Channel GetChannel(SerialPortNames portName) => Find(portName.ToString());

        public static Channel GetChannel(string remoteIP, int remotePort) =>
            Find(EthProtocol.TCP + ":" + remoteIP + ":" + remotePort) ?? Find(EthProtocol.UDP + ":" + remoteIP + ":" + remotePort);

        public static Channel GetChannel(int localPort) => Find("listen:" + localPort);

        public static PLC GetPLC(Channel channel, int unitId, bool forceJazz) => GetPLC(channel, unitId, null, forceJazz);

        /// <summary>
        /// Connects and reads the PLC's version. With a PLC name, the PLC must carry that name.
        /// A channel whose address is already connected shares that connection.
        /// </summary>
        public static PLC GetPLC(Channel channel, int unitId, string plcName, bool forceJazz)
        {
            lock (s_Channels)
            {
                if (s_Channels.TryGetValue(channel.Key, out var used) && used != channel && used.Connected)
                {
                    used.Retry = channel.Retry;
                    used.TimeOut = channel.TimeOut;
                    channel = used;
                }
                s_Channels[channel.Key] = channel;
            }
            var plc = new PLC(channel, unitId);
            _ = plc.Version;
            if (plcName != null && plc.PlcName != plcName)
            {
                throw new ComDriveExceptions("The PLC's name is not " + plcName + ".");
            }
            return plc;
        }

        private static Channel Find(string key)
        {
            lock (s_Channels)
            {
                return s_Channels.TryGetValue(key, out var channel) ? channel : null;
            }
        }
    }
}
