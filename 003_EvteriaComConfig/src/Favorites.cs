/*
 * Keeps saved PLC connection configurations and picks out the ones whose channel kind is
 * supported. The list starts empty and can be replaced as a whole through the property. Filtering
 * reads the list and returns a new one, so the stored list is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Evteria.ComDriver;

namespace Evteria.ComConfig
{
    public class Favorites
    {
        public Favorites()
        {
            m_ConnectionsList = new List<PlcComConfig>();
        }

        List<PlcComConfig> m_ConnectionsList;

        public List<PlcComConfig> ConnectionsList
        {
            get
            {
                return this.m_ConnectionsList;
            }
            set
            {
                this.m_ConnectionsList = value;
            }
        }
        /// <summary>
        /// Keeps stored order. It drops any entry whose Channel is null, whose kind is not in
        /// supportedChannels, or whose kind is none of the three tested. For example, if only
        /// Channels.Serial is supported, the list [Serial, Ethernet] gives [Serial].
        /// </summary>
        internal List<PlcComConfig> FilteredConnections(List<Channels> supportedChannels)
        {
            List<PlcComConfig> tmpList = new List<PlcComConfig>();

            for (int i = 0; i < this.m_ConnectionsList.Count(); i++)
            {
                if (m_ConnectionsList[i].Channel is Serial)
                {
                    if (supportedChannels.Contains(Channels.Serial))
                    {
                        tmpList.Add(m_ConnectionsList[i]);
                    }
                }
                else if (m_ConnectionsList[i].Channel is Ethernet)
                {
                    if (supportedChannels.Contains(Channels.Ethernet))
                    {
                        tmpList.Add(m_ConnectionsList[i]);
                    }
                }

                else if (m_ConnectionsList[i].Channel is EthernetListener)
                {
                    if (supportedChannels.Contains(Channels.EthernetListener))
                    {
                        tmpList.Add(m_ConnectionsList[i]);
                    }
                }
            }

            return tmpList;
        }
    }
}
