/*
 * Holds a list of saved PLC connection configurations and returns the ones whose channel kind is
 * among a given set of supported channels. The constructor creates the list empty and a settable
 * property exposes it. FilteredConnections scans it in order and builds a new list, leaving the
 * stored one unchanged.
 */
namespace Evteria.ComConfig.Lite
{
    using System.Collections.Generic;
    using System.Linq;
    using Evteria.ComDriver;

    public class Favorites
    {
        #region Fields

        private List<PlcComConfig> m_ConnectionsList;

        #endregion Fields

        #region Constructors

        public Favorites()
        {
            m_ConnectionsList = new List<PlcComConfig>();
       }
        #endregion Constructors

        #region Properties

        public List<PlcComConfig> ConnectionsList
        {
            get { return m_ConnectionsList; }
            set { m_ConnectionsList = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Keeps each connection whose Channel is a Serial, Ethernet or EthernetListener and whose
        /// matching value appears in supportedChannels, in the original order; e.g. with only
        /// Ethernet supported, a Serial entry is skipped and an Ethernet entry is kept.
        /// </summary>
        internal List<PlcComConfig> FilteredConnections(List<ComConfig.Channels> supportedChannels)
        {
            var filteredConnections = new List<PlcComConfig>();

            for (int i = 0; i < m_ConnectionsList.Count(); i++)
            {
                // A null Channel, or any other channel type, matches none of the branches, so that
                // connection is left out.
                if (m_ConnectionsList[i].Channel is Serial)
                {
                    if (supportedChannels.Contains(ComConfig.Channels.Serial))
                    {
                        filteredConnections.Add(m_ConnectionsList[i]);
                    }
                }
                else if (m_ConnectionsList[i].Channel is Ethernet)
                {
                    if (supportedChannels.Contains(ComConfig.Channels.Ethernet))
                    {
                        filteredConnections.Add(m_ConnectionsList[i]);
                    }
                }
                else if (m_ConnectionsList[i].Channel is EthernetListener)
                {
                    if (supportedChannels.Contains(ComConfig.Channels.EthernetListener))
                    {
                        filteredConnections.Add(m_ConnectionsList[i]);
                    }
                }
            }

            return filteredConnections;
        }

        #endregion Methods
    }
}
