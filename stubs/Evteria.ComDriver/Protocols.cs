// Replacement for the PLC driver library (Evteria.ComDriver), which can't be had: this replacement's own
// framing between the driver and the PLC. A frame is a 4-byte little-endian length and the payload.
// A request payload is [MessageKind][unit ID][body]; a reply payload is [ResponseStatus][data].
using System;
using System.IO;
using System.Text;
using Evteria.ComDriver.Enums;
using Evteria.ComDriver.Messages.DataRequest;

namespace Evteria.ComDriver.Protocols
{
    public static class Framing
    {
        public static void Write(Stream stream, byte[] payload)
        {
            var frame = new byte[payload.Length + 4];
            BitConverter.GetBytes(payload.Length).CopyTo(frame, 0);
            payload.CopyTo(frame, 4);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>Reads one frame; null when the other side closed the stream.</summary>
        public static byte[] Read(Stream stream)
        {
            var header = ReadExactly(stream, 4);
            return header == null ? null : ReadExactly(stream, BitConverter.ToInt32(header, 0));
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int done = 0; done < count;)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0) return null;
                done += n;
            }
            return buffer;
        }
    }
}

namespace Evteria.ComDriver.Protocols.UAC
{
    /// <summary>Builds the request payloads the PLC reads.</summary>
    public static class RequestCodec
    {
        public static byte[] Encode(MessageKind kind, int unitId, Action<BinaryWriter> body = null)
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms, Encoding.UTF8))
            {
                w.Write((byte)kind);
                w.Write((byte)unitId);
                body?.Invoke(w);
                w.Flush();
                return ms.ToArray();
            }
        }

        public static byte[] Encode(int unitId, BinaryRequest r)
        {
            return Encode(MessageKind.Binary, unitId, w =>
            {
                w.Write(r.CommandCode);
                w.Write(r.SubCommand);
                w.Write(r.Address);
                w.Write(r.ElementsCount);
                w.Write(r.ChunkSizeAlignment);
                w.Write(r.FlashBankSize);
                var outgoing = r.OutgoingBuffer ?? new byte[0];
                w.Write(outgoing.Length);
                w.Write(outgoing);
            });
        }

        public static byte[] Encode(int unitId, ReadOperands r)
        {
            return Encode(MessageKind.Operands, unitId, w =>
            {
                w.Write(Utils.FullBinaryOperandTypes[r.OperandType.ToString()].ByteValue);
                w.Write(r.StartAddress);
                w.Write(r.NumberOfOperands);
            });
        }
    }
}
