// Replacement for the PLC driver library (Evteria.ComDriver), which can't be had: the request objects
// that PLC.ReadWrite fills in place.
using System.Collections.Generic;

namespace Evteria.ComDriver.Messages.DataRequest
{
    /// <summary>One request of a PLC.ReadWrite batch; the reply is written back into the same object.</summary>
    public abstract class ReadWriteRequest
    {
    }

    /// <summary>A binary command: code, sub-command, address and count, an optional outgoing buffer; the reply lands in IncomingBuffer.</summary>
    public class BinaryRequest : ReadWriteRequest
    {
        public int CommandCode { get; set; }
        public int SubCommand { get; set; }
        public int Address { get; set; }
        public int ElementsCount { get; set; }
        public int ChunkSizeAlignment { get; set; }
        public int FlashBankSize { get; set; }
        public byte[] OutgoingBuffer { get; set; }
        public byte[] IncomingBuffer { get; set; }
    }

    /// <summary>Reads NumberOfOperands operands of one type from StartAddress; ResponseValues becomes an object[] of them.</summary>
    public class ReadOperands : ReadWriteRequest
    {
        public ushort NumberOfOperands { get; set; }
        public OperandTypes OperandType { get; set; }
        public int StartAddress { get; set; }
        public object ResponseValues { get; set; }
    }
}

namespace Evteria.ComDriver.Messages
{
    /// <summary>An operand type with the byte value that names it in the PLC's binary data.</summary>
    public class OperandType
    {
        public byte ByteValue { get; set; }
    }
}

namespace Evteria.ComDriver
{
    public static class Utils
    {
        /// <summary>Every operand type by its OperandTypes name, with the byte that the HMI data uses for it.</summary>
        public static readonly Dictionary<string, Messages.OperandType> FullBinaryOperandTypes = new Dictionary<string, Messages.OperandType>
        {
            { "MB", new Messages.OperandType { ByteValue = 1 } },
            { "SB", new Messages.OperandType { ByteValue = 2 } },
            { "MI", new Messages.OperandType { ByteValue = 3 } },
            { "SystemInt", new Messages.OperandType { ByteValue = 4 } },
            { "ML", new Messages.OperandType { ByteValue = 5 } },
            { "SL", new Messages.OperandType { ByteValue = 6 } },
            { "MF", new Messages.OperandType { ByteValue = 7 } },
            { "SF", new Messages.OperandType { ByteValue = 8 } },
            { "Input", new Messages.OperandType { ByteValue = 9 } },
            { "Output", new Messages.OperandType { ByteValue = 10 } },
            { "DW", new Messages.OperandType { ByteValue = 16 } },
            { "SDW", new Messages.OperandType { ByteValue = 36 } },
        };
    }

    /// <summary>A communication fault: no answer in time, a refused or broken connection, or an error the PLC reported.</summary>
    public class ComDriveExceptions : System.Exception
    {
        public ComDriveExceptions(string message, System.Exception inner = null) : base(message, inner) { }
    }

    public delegate void ProgressStatusChangedDelegate(RequestProgress progress);

    public class RequestProgress
    {
        public enum en_NotificationType { SetMinMax, Start, Working, End }

        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Value { get; set; }
        public string Text { get; set; }
        public en_NotificationType NotificationType { get; set; }
    }
}
