/*
 * Makes working copies of a PlcComConfig and writes them back, so settings can be edited on a copy
 * and then either applied or dropped.
 */
namespace Evteria.ComConfig.Globals
{
    using Evteria.ComDriver;

    static internal class Utils
    {
        /// <summary>
        /// Builds a new channel of the same kind and copies its fields one by one, so edits to the
        /// replica's channel leave the original alone. A channel that is null or is none of Serial,
        /// Ethernet or EthernetListener is not copied, and the replica keeps whatever channel a new
        /// PlcComConfig has. Name, name requirement, unit ID and ForceJazz are copied in every
        /// case.
        /// </summary>
        internal static PlcComConfig GetPlcComConfigReplica(PlcComConfig plcConfig)
        {
            var ret = new PlcComConfig();
            var currentChannel = plcConfig.Channel;
            if (currentChannel is Serial)
            {
                var channelConfig = new Serial();
                // The is-check above guarantees this as-cast is not null.
                var currentConfig = plcConfig.Channel as Serial;
                channelConfig.PortName = currentConfig.PortName;
                channelConfig.BaudRate = currentConfig.BaudRate;
                channelConfig.DataBits = currentConfig.DataBits;
                channelConfig.StopBits = currentConfig.StopBits;
                channelConfig.Parity = currentConfig.Parity;
                channelConfig.Retry = currentConfig.Retry;
                channelConfig.TimeOut = currentConfig.TimeOut;
                ret.Channel = channelConfig;
            }
            else if (currentChannel is Ethernet)
            {
                var currentConfig = plcConfig.Channel as Ethernet;
                var channelConfig = new Ethernet();
                channelConfig.Protocol = currentConfig.Protocol;
                channelConfig.RemoteIP = currentConfig.RemoteIP;
                channelConfig.RemotePort = currentConfig.RemotePort;
                channelConfig.Retry = currentConfig.Retry;
                channelConfig.TimeOut = currentConfig.TimeOut;
                ret.Channel = channelConfig;
            }
            else if (currentChannel is EthernetListener)
            {
                var currentConfig = plcConfig.Channel as EthernetListener;
                var channelConfig = new EthernetListener();
                channelConfig.LocalPort = currentConfig.LocalPort;
                channelConfig.Retry = currentConfig.Retry;
                channelConfig.TimeOut = currentConfig.TimeOut;
                ret.Channel = channelConfig;
            }

            ret.PlcName = plcConfig.PlcName;
            ret.RequirePlcName = plcConfig.RequirePlcName;
            ret.UnitID = plcConfig.UnitID;
            ret.ForceJazz = plcConfig.ForceJazz;
            return ret;
        }

        /// <summary>
        /// Assigns the replica's channel object itself rather than a copy, so after this call
        /// original and replica share one channel and later edits through either show in both.
        /// </summary>
        internal static void SetPlcComConfigFromReplica(PlcComConfig original, PlcComConfig replica)
        {
            original.Channel = replica.Channel;
            original.PlcName = replica.PlcName;
            original.RequirePlcName = replica.RequirePlcName;
            original.UnitID = replica.UnitID;
            original.ForceJazz = replica.ForceJazz;
        }
    }
}
