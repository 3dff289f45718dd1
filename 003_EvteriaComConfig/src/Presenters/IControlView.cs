/*
 * Contracts for two Ethernet settings views. A subscriber receives each edited setting through
 * typed value-changed events and calls SetSettingsToGUI to push its settings into the controls.
 * The calling view covers IP address, host name, remote port, protocol and unit ID, while the
 * listening view carries only a local port besides timeout and retries.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;


using Evteria.ComDriver;
using Evteria.ComConfig.Globals;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ComDriver = Evteria.ComDriver;



namespace Evteria.ComConfig.Presenters
{
    interface IEthernetView 
    {
        event ValueChangedEventHandler<string>          IpAddressChanged;
        event ValueChangedEventHandler<int>             EthRemotePortChanged;
        event ValueChangedEventHandler<ComDriver.EthProtocol> EthernetProtocolChanged;
        /// <summary>
        /// A CancelEventHandler lets a handler set Cancel to reject the typed IP address and keep
        /// focus in the field.
        /// </summary>
        event CancelEventHandler                        IpAddressValidating;

        event ValueChangedEventHandler<int>             TimeoutChanged;
        event ValueChangedEventHandler<int>             RetriesChanged;
        event ValueChangedEventHandler<int>             UnitIdChanged;
        event ValueChangedEventHandler<String>          HostNameChanged;
        /// <summary>
        /// Raised when the view loads, giving the subscriber a point to fill it before the user
        /// edits anything.
        /// </summary>
        event EventHandler                              Loading;

        void    SetSettingsToGUI            ();

      

    }

    interface IListenerView
    {
        event ValueChangedEventHandler<int>             TimeoutChanged;
        event ValueChangedEventHandler<int>             RetriesChanged;
        /// <summary>
        /// Unlike the calling view, the listener exposes a local port rather than a remote address
        /// and port.
        /// </summary>
        event ValueChangedEventHandler<int>             EthLocalPortChanged;
        event EventHandler                              Loading;

        void    SetSettingsToGUI            ();
    }

}
