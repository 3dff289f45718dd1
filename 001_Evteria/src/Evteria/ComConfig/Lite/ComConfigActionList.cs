/*
 * Backs the ComConfig smart-tag panel. Three bool properties each map to one bit of the
 * component's SupportedChannels flags, and a fourth passes ForcePlcName through unchanged.
 * GetSortedActionItems groups these four properties under two headers. Every read and write looks
 * up a property descriptor by its string name, so "SupportedChannels" and "ForcePlcName" must keep
 * matching the component's real property names.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Evteria.ComConfig.Lite
{
    /// <summary>
    /// The smart tag of ComConfig in the designer: which channels it offers and whether a PLC name
    /// is forced. Values go through the property descriptors, so each change is serialised and can
    /// be undone.
    /// </summary>
    class ComConfigActionList : DesignerActionList
    {
        public ComConfigActionList(IComponent component)
            : base(component)
        {
        }

        public bool Serial
        {
            // Tests only the bit for this channel, so other channels being on or off does not
            // affect the result.
            get { return hasChannel(ComConfig.Channels.Serial); }
            set { setChannel(ComConfig.Channels.Serial, value); }
        }

        public bool Ethernet
        {
            get { return hasChannel(ComConfig.Channels.Ethernet); }
            set { setChannel(ComConfig.Channels.Ethernet, value); }
        }

        public bool EthernetListener
        {
            get { return hasChannel(ComConfig.Channels.EthernetListener); }
            set { setChannel(ComConfig.Channels.EthernetListener, value); }
        }

        public bool ForcePlcName
        {
            get { return (bool)getProperty("ForcePlcName").GetValue(Component); }
            set { getProperty("ForcePlcName").SetValue(Component, value); }
        }

        /// <summary>
        /// In each property item the first argument must equal a property name on this class, the
        /// third must equal a header's text, and the second is only the label shown.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            items.Add(new DesignerActionHeaderItem("Supported Channels"));
            items.Add(new DesignerActionPropertyItem("Serial", "Serial", "Supported Channels"));
            items.Add(new DesignerActionPropertyItem("Ethernet", "Ethernet", "Supported Channels"));
            items.Add(new DesignerActionPropertyItem("EthernetListener", "Ethernet (Listen)", "Supported Channels"));
            items.Add(new DesignerActionHeaderItem("PLC Name"));
            items.Add(new DesignerActionPropertyItem("ForcePlcName", "Force PLC Name", "PLC Name"));
            return items;
        }

        private PropertyDescriptor getProperty(string name)
        {
            // The indexer returns null when no property has this name, so a renamed property makes
            // every caller fail with a NullReferenceException.
            return TypeDescriptor.GetProperties(Component)[name];
        }

        private bool hasChannel(ComConfig.Channels channel)
        {
            return ((int)getProperty("SupportedChannels").GetValue(Component) & (int)channel) != 0;
        }

        // At least one channel stays on: ComConfig throws on an empty set.
        private void setChannel(ComConfig.Channels channel, bool on)
        {
            int channels = (int)getProperty("SupportedChannels").GetValue(Component);
            // Example with Serial and Ethernet on: clearing Ethernet leaves only Serial. Clearing
            // Serial after that gives 0, so the write is skipped and the Serial box shows checked
            // again on the next read.
            channels = on ? channels | (int)channel : channels & ~(int)channel;
            if (channels != 0)
            {
                getProperty("SupportedChannels").SetValue(Component, channels);
            }
        }
    }
}
