/*
 * Copies a PLC communication configuration into a detached replica and writes a replica's settings
 * back into an original. GetPlcComConfigReplica builds a new Serial, Ethernet or EthernetListener
 * channel object with the same settings as the original's. Changes made to the replica's channel
 * therefore leave the original untouched until SetPlcComConfigFromReplica is called.
 */
using Evteria.ComDriver;

namespace Evteria.ComConfig.Lite.Globals
{
    internal static class Utils
    {
        internal static PlcComConfig GetPlcComConfigReplica(PlcComConfig plcConfig)
        {
            PlcComConfig config = new PlcComConfig();

            Channel channel = plcConfig.Channel;

            // Only these three channel types are copied; for any other channel the replica's
            // Channel stays as the new PlcComConfig sets it.
            if (channel is Serial)
            {
                Serial com = new Serial();
                Serial objCom = plcConfig.Channel as Serial;
                com.PortName = objCom.PortName;
                com.BaudRate = objCom.BaudRate;
                com.DataBits = objCom.DataBits;
                com.StopBits = objCom.StopBits;
                com.Parity = objCom.Parity;
                com.Retry = objCom.Retry;
                com.TimeOut = objCom.TimeOut;
                config.Channel = com;
                
            }
            else if (channel is Ethernet)
            {
                Ethernet objEthernet = plcConfig.Channel as Ethernet;
                Ethernet ethernet = new Ethernet();
                ethernet.Protocol = objEthernet.Protocol;
                ethernet.RemoteIP = objEthernet.RemoteIP;
                ethernet.RemotePort = objEthernet.RemotePort;
                ethernet.Retry = objEthernet.Retry;
                ethernet.TimeOut = objEthernet.TimeOut;
                config.Channel = ethernet;
            }
            else if (channel is EthernetListener)
            {
                EthernetListener objEthernet = plcConfig.Channel as EthernetListener;
                EthernetListener ethernet = new EthernetListener();
                ethernet.LocalPort = objEthernet.LocalPort;
                ethernet.Retry = objEthernet.Retry;
                ethernet.TimeOut = objEthernet.TimeOut;
                config.Channel = ethernet;
            }

            // These settings are copied whatever the channel type.
            config.PlcName = plcConfig.PlcName;
            config.RequirePlcName = plcConfig.RequirePlcName;
            config.UnitID = plcConfig.UnitID;
            config.ForceJazz = plcConfig.ForceJazz;

            return config;
        }

        /// <summary>
        /// Writes back the same five settings the replica was built from.
        /// </summary>
        internal static void SetPlcComConfigFromReplica(PlcComConfig original, PlcComConfig replica)
        {
            // Assigns the replica's channel object itself rather than a copy, so after this call
            // the original and the replica share one channel instance.
            original.Channel = replica.Channel;
            original.PlcName = replica.PlcName;
            original.RequirePlcName = replica.RequirePlcName;
            original.UnitID = replica.UnitID;
            original.ForceJazz = replica.ForceJazz;
        }
    }
}
