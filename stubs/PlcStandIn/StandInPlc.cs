// Device stand-in: the PLC's memory and the answers it gives. The screen of each kind of model is put
// into memory by the partial files beside this one (RegisterMonoScreens, RegisterColourPage), from the
// files named on the command line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Evteria.ComDriver.Enums;
using Evteria.ComDriver.Messages.DataResponse;

namespace PlcStandIn
{
    /// <summary>A binary command as the driver sends it.</summary>
    public class BinaryCommand
    {
        public int CommandCode, SubCommand, Address, ElementsCount, ChunkSizeAlignment, FlashBankSize;
        public byte[] Outgoing;
    }

    public partial class StandInPlc
    {
        private readonly object m_Sync = new object();
        private readonly TextWriter m_Log;

        /// <summary>Binary command handlers by command code; the screen files add theirs.</summary>
        public readonly Dictionary<int, Func<BinaryCommand, byte[]>> BinaryCommands = new Dictionary<int, Func<BinaryCommand, byte[]>>();

        /// <summary>ASCII command handlers by their two-letter (or longer) prefix; the screen files add theirs.</summary>
        public readonly Dictionary<string, Func<string, string>> AsciiCommands = new Dictionary<string, Func<string, string>>();

        /// <summary>Operand values by operand type byte and address.</summary>
        public readonly Dictionary<byte, Dictionary<int, int>> Operands = new Dictionary<byte, Dictionary<int, int>>();

        public StandInPlc(Dictionary<string, string> options, TextWriter log)
        {
            Options = options;
            m_Log = log;
            Model = options["model"];
            AsciiCommands["ID"] = c => "ID" + Model;
            AsciiCommands["KB"] = c => Logged("key " + c.Substring(2), c);
            AsciiCommands["TP"] = c => Logged("touch " + c.Substring(2), c);
            RegisterMonoScreens();
            RegisterColourPage();
        }

        public Dictionary<string, string> Options { get; }
        public string Model { get; }

        public string Option(string name, string fallback) => Options.TryGetValue(name, out var value) ? value : fallback;

        /// <summary>V130, monochrome graphic and text models: the screen from --screen (MonoScreens.cs).</summary>
        partial void RegisterMonoScreens();

        /// <summary>Colour models: the HMI page from --page (ColourPage.cs).</summary>
        partial void RegisterColourPage();

        public string Logged(string what, string reply)
        {
            lock (m_Log) m_Log.WriteLine(what);
            return reply;
        }

        public int GetOperand(byte type, int address)
        {
            lock (m_Sync) return Operands.TryGetValue(type, out var values) && values.TryGetValue(address, out var value) ? value : 0;
        }

        public void SetOperand(byte type, int address, int value)
        {
            lock (m_Sync)
            {
                if (!Operands.ContainsKey(type)) Operands[type] = new Dictionary<int, int>();
                Operands[type][address] = value;
            }
        }

        /// <summary>Answers one request frame of the driver: [kind][unit ID][body] → [status][data].</summary>
        public byte[] Handle(byte[] request)
        {
            try
            {
                byte[] data;
                lock (m_Sync) data = Answer(request);
                return new[] { (byte)ResponseStatus.Ok }.Concat(data).ToArray();
            }
            catch (Exception ex)
            {
                Logged("error: " + ex.Message, null);
                return new[] { (byte)ResponseStatus.Error }.Concat(Encoding.ASCII.GetBytes(ex.Message)).ToArray();
            }
        }

        private byte[] Answer(byte[] request)
        {
            var reader = new BinaryReader(new MemoryStream(request, 2, request.Length - 2));
            switch ((MessageKind)request[0])
            {
                case MessageKind.Version:
                    return Ascii(Model + "\n" + Option("os", "3.12") + "\n" + Option("build", "05") + "\n" + Option("buffer", "512"));
                case MessageKind.PlcName:
                    return Ascii(Option("name", ""));
                case MessageKind.Ascii:
                    var text = Encoding.ASCII.GetString(request, 2, request.Length - 2);
                    var handler = AsciiCommands.Where(h => text.StartsWith(h.Key)).OrderByDescending(h => h.Key.Length).FirstOrDefault();
                    if (handler.Value == null) throw new InvalidOperationException("unknown command " + text);
                    return Ascii(handler.Value(text));
                case MessageKind.Binary:
                    var command = new BinaryCommand
                    {
                        CommandCode = reader.ReadInt32(), SubCommand = reader.ReadInt32(), Address = reader.ReadInt32(),
                        ElementsCount = reader.ReadInt32(), ChunkSizeAlignment = reader.ReadInt32(), FlashBankSize = reader.ReadInt32(),
                    };
                    command.Outgoing = reader.ReadBytes(reader.ReadInt32());
                    if (!BinaryCommands.TryGetValue(command.CommandCode, out var binary))
                        throw new InvalidOperationException("unknown binary command 0x" + command.CommandCode.ToString("X2"));
                    return binary(command);
                case MessageKind.Operands:
                    byte type = reader.ReadByte();
                    int start = reader.ReadInt32();
                    int count = reader.ReadUInt16();
                    return Enumerable.Range(start, count).SelectMany(a => BitConverter.GetBytes(GetOperand(type, a))).ToArray();
                default:
                    throw new InvalidOperationException("unknown request kind " + request[0]);
            }
        }

        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);
    }
}
