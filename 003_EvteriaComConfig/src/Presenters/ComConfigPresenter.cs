/*
 * Loads and saves a PlcComConfig as XML and keeps a bit mask of the channel kinds the UI may
 * offer, which SupportedChannelsList expands into a list.
 */
namespace Evteria.ComConfig.Presenters
{
    using System.Collections.Generic;
    using System.IO;

    using Evteria.ComDriver;

    // ReSharper disable once InconsistentNaming
    internal class ComConfigPresenter
    {
        private int m_SupportedChannels;

        public ComConfigPresenter()
        {
            // All three channel kinds are allowed until a caller assigns another mask.
            SupportedChannels = (int)(Channels.Serial |
                                      Channels.Ethernet |
                                      Channels.EthernetListener);
        }

        public PlcComConfig Load(string xmlFilePath)
        {
            PlcComConfig result;
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing; a missing file or bad XML throws to the caller.
            using (var fs = new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(PlcComConfig));
                result = (PlcComConfig)serializer.Deserialize(fs);
            }

            return result;
        }

        public void Save(string xmlFilePath, PlcComConfig plcComConfig)
        {
            // FileMode.Create replaces an existing file's contents completely.
            using (var fs = new FileStream(xmlFilePath, FileMode.Create))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(PlcComConfig));
                serializer.Serialize(fs, plcComConfig);
            }
        }

        public int SupportedChannels
        {
            get { return m_SupportedChannels; }
            set { m_SupportedChannels = value; }
        }

        /// <summary>
        /// Builds a new list on each read, in the fixed order Serial, Ethernet, EthernetListener,
        /// ignoring any other bits; a mask of Serial | EthernetListener yields those two in that
        /// order.
        /// </summary>
        public List<Channels> SupportedChannelsList
        {
            get
            {
                var result = new List<Channels>();
                if ((m_SupportedChannels & (int)Channels.Serial) != 0)
                {
                    result.Add(Channels.Serial);
                }

                if ((m_SupportedChannels & (int)Channels.Ethernet) != 0)
                {
                    result.Add(Channels.Ethernet);
                }

                if ((m_SupportedChannels & (int)Channels.EthernetListener) != 0)
                {
                    result.Add(Channels.EthernetListener);
                }

                return result;
            }
        }
    }
}
