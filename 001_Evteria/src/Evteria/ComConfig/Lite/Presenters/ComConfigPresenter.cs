/*
 * Reads and writes a single PlcComConfig as an XML file and keeps a bitmask of the allowed channel
 * kinds. Load and Save each make their own serializer and stream, so they share no state and need
 * no call order. SupportedChannelsList turns the mask into the channel list that
 * Favorites.FilteredConnections expects.
 */
namespace Evteria.ComConfig.Lite.Presenters
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Evteria.ComDriver;

    internal class ComConfigPresenter
    {
        #region Fields

        private int m_SupportedChannels;

        #endregion Fields

        #region Constructors

        public ComConfigPresenter()
        {
            // The value 7 sets bits 1, 2 and 4, so all three channel kinds are supported until a
            // caller narrows the mask.
            SupportedChannels = 7;
        }

        #endregion Constructors

        #region Methods

        public PlcComConfig Load(string xmlFilePath)
        {
            PlcComConfig lastPlcComConfig;

            // FileMode.Open throws if the file is missing; FileShare.ReadWrite lets the read
            // succeed while another handle has the file open for writing.
            using (var reader = new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                var xml = new XmlSerializer(typeof(PlcComConfig));
                lastPlcComConfig = (PlcComConfig)xml.Deserialize(xmlReader);
            }

            return lastPlcComConfig;
        }

        public void Save(string xmlFilePath, PlcComConfig plcComConfig)
        {
            // FileMode.Create truncates an existing file, so the previous configuration is
            // replaced rather than appended to.
            using (var memory = new FileStream(xmlFilePath, FileMode.Create))
            {
                var xml = new XmlSerializer(typeof(PlcComConfig));
                xml.Serialize(memory, plcComConfig);
            }
        }

        /// <summary>
        /// Set and Read Supported Channels bits as following (1st bit is LSB, i.e Serial = 1 Ethernet = 2 EthernetListener = 4.
        /// for insrance: if Serial and EthernetListener are chosen, i.e. m_SupportedChannels = 5
        /// </summary>
        public int SupportedChannels
        {
            set { m_SupportedChannels = value; }
            get { return m_SupportedChannels; }
        }

        /// <summary>
        /// Builds a new list from the low three bits in the order Serial, Ethernet,
        /// EthernetListener; e.g. 5 gives Serial and EthernetListener, 0 gives an empty list, and
        /// higher bits are ignored.
        /// </summary>
        public List<ComConfig.Channels> SupportedChannelsList
        {
            get
            {
                var tempSupportedChannelsList = new List<ComConfig.Channels>();

                if ((m_SupportedChannels & 1) != 0)
                    tempSupportedChannelsList.Add(ComConfig.Channels.Serial);

                if ((m_SupportedChannels & 2) != 0)
                    tempSupportedChannelsList.Add(ComConfig.Channels.Ethernet);

                if ((m_SupportedChannels & 4) != 0)
                    tempSupportedChannelsList.Add(ComConfig.Channels.EthernetListener);

                return tempSupportedChannelsList;
            }
        }

        #endregion Methods
    }
}
