namespace Evteria.ComConfig.Lite.Presenters
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Evteria.ComConfig.Lite.Globals;
    using Evteria.ComDriver;

    /// <summary>
    /// Interface for ethernet views, i.e. ethernet call view and ethernet listener view
    /// </summary>
    internal interface IEthernetView
    {
        /// <summary>
        /// Value has changed event
        /// </summary>
        event ValueChangedEventHandler<string> IpAddressChanged;

        /// <summary>
        /// Value has changed event
        /// </summary>
        event ValueChangedEventHandler<int> EthRemotePortChanged;

        /// <summary>
        /// Value has changed event
        /// </summary>
        event ValueChangedEventHandler<EthProtocol> EthernetProtocolChanged;

        /// <summary>
        /// Ip address is validating
        /// </summary>
        event CancelEventHandler IpAddressValidating;

        /// <summary>
        /// Value has changed event
        /// </summary>
        event ValueChangedEventHandler<int> TimeoutChanged;

        /// <summary>
        /// Value has changed event
        /// </summary>
        event ValueChangedEventHandler<int> RetriesChanged;

        /// <summary>
        /// Value has changed event
        /// </summary>
        event ValueChangedEventHandler<int> UnitIdChanged;

        /// <summary>
        /// Value has changed event
        /// </summary>
        event ValueChangedEventHandler<string> HostNameChanged;

        /// <summary>
        /// Form loading event
        /// </summary>
        event EventHandler Loading;

        /// <summary>
        /// Sets the properties from the minSettings to the GUI control properties
        /// </summary>
        void SetSettingsToGUI();
    }
}
