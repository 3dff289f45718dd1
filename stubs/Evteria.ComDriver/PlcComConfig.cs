// Replacement for the PLC driver library (Evteria.ComDriver), which can't be had: the connection
// settings that ComConfig edits and serialises, and the PLC's identity.

namespace Evteria.ComDriver
{
    public class PlcComConfig
    {
        public PlcComConfig() { }

        public PlcComConfig(Channel channel) { Channel = channel; }

        public Channel Channel { get; set; }
        public int UnitID { get; set; }
        public string PlcName { get; set; } = "";
        public bool RequirePlcName { get; set; }
        public bool ForceJazz { get; set; }

        /// <summary>The connection type, as the connection-type list shows it.</summary>
        public override string ToString()
        {
            if (Channel is Serial) return "Serial";
            if (Channel is EthernetListener) return "Ethernet (Listen)";
            return Channel is Ethernet ? "Ethernet" : base.ToString();
        }
    }

    public class PlcVersion
    {
        public string OPLCModel { get; set; }
        public string OSVersion { get; set; }
        public string OSBuildNum { get; set; }
        public int PlcBuffer { get; set; }

        /// <summary>Reads the version reply: model, OS version, OS build and buffer size, one a line.</summary>
        internal static PlcVersion Parse(string reply)
        {
            var lines = reply.Split('\n');
            return new PlcVersion { OPLCModel = lines[0], OSVersion = lines[1], OSBuildNum = lines[2], PlcBuffer = int.Parse(lines[3]) };
        }
    }
}
