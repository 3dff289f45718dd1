/*
 * Keeps a PlcComConfig whose channel is an Ethernet client in step with an Ethernet settings view.
 * The constructor subscribes a handler to each view event, and every value handler compares before
 * writing so OnSetAsDirty fires only on a real change, then calls SetSettingsToGUI so the view
 * redraws from the config. IP, host name and remote port changes swap in a new Ethernet built from
 * the current settings. Retries, timeout and protocol are written into the existing channel, and
 * the unit ID into the config itself. Address text is checked while the view validates it.
 */
namespace Evteria.ComConfig.Presenters
{
    using System;
    using System.ComponentModel;
    using System.Net;

    using Evteria.ComConfig.Globals;
    using Evteria.ComDriver;

    using ValueChangedEventHandler = Evteria.ComConfig.Globals.ValueChangedEventHandler<int>;

    internal class EthernetPresenter
    {
        private Ethernet m_Ethernet;
        private PlcComConfig m_PlcComConfig;
        private readonly IEthernetView m_View;

        public event EventHandler OnSetAsDirty;

        /// <summary>
        /// Starts from a fresh config holding the default Ethernet channel; the cast holds because
        /// GetDefaultChannel builds an Ethernet.
        /// </summary>
        public EthernetPresenter(IEthernetView pView)
        {
            m_View = pView;
            prvInitView();
            m_PlcComConfig = new PlcComConfig();
            m_Ethernet = (Ethernet)GetDefaultChannel();
            m_PlcComConfig.Channel = m_Ethernet;
        }

        /// <summary>
        /// Adopts the caller's config; the cast throws InvalidCastException if its channel is not
        /// an Ethernet.
        /// </summary>
        public EthernetPresenter(IEthernetView pView, PlcComConfig plcComConfig)
        {
            m_View = pView;
            prvInitView();
            m_PlcComConfig = plcComConfig;
            m_Ethernet = (Ethernet)plcComConfig.Channel;
        }

        private void prvInitView()
        {
            m_View.RetriesChanged += OnRetriesChanged;
            m_View.TimeoutChanged += OnTimeoutChanged;
            m_View.IpAddressChanged += OnIpChangedEvent;
            m_View.EthRemotePortChanged += OnEthRemotePortChangedEvent;
            m_View.EthernetProtocolChanged += OnEthProtocolChangedEvent;
            m_View.IpAddressValidating += OnIpAddressValidating;
            m_View.HostNameChanged += OnHostNameChangedEvent;
            m_View.Loading += Loading;
            m_View.UnitIdChanged += OnUnitIdChanged;
        }

        public PlcComConfig PlcComConfig
        {
            get { return m_PlcComConfig; }
            set { m_PlcComConfig = value; }
        }

        /// <summary>
        /// Arguments follow the order used by the handlers below: remote IP, remote port, protocol,
        /// retries, timeout.
        /// </summary>
        public static Channel GetDefaultChannel()
        {
            return new Ethernet("192.168.0.1", 20256, EthProtocol.TCP, 3, 1000);
        }

        private void OnRetriesChanged(object sender, ValueChangedEventArgs<int> e)
        {
            if (m_PlcComConfig.Channel.Retry != e.Value)
            {
                SetAsDirty();
            }

            m_PlcComConfig.Channel.Retry = e.Value;
            m_View.SetSettingsToGUI();
        }

        private void OnTimeoutChanged(object sender, ValueChangedEventArgs<int> e)
        {
            if (((Ethernet)m_PlcComConfig.Channel).TimeOut != e.Value)
            {
                SetAsDirty();
            }

            ((Ethernet)m_PlcComConfig.Channel).TimeOut = e.Value;
            m_View.SetSettingsToGUI();
        }

        /// <summary>
        /// The unit ID lives on the PlcComConfig, not on the channel, so it survives the channel
        /// replacements done by the address and port handlers.
        /// </summary>
        private void OnUnitIdChanged(object sender, ValueChangedEventArgs<int> e)
        {
            if (m_PlcComConfig.UnitID != e.Value)
            {
                SetAsDirty();
            }

            m_PlcComConfig.UnitID = e.Value;
            m_View.SetSettingsToGUI();
        }

        private void Loading(object sender, EventArgs e)
        {
            m_View.SetSettingsToGUI();
        }

        private void OnIpChangedEvent(object sender, ValueChangedEventArgs<string> e)
        {
            if (((Ethernet)m_PlcComConfig.Channel).RemoteIP != e.Value)
            {
                SetAsDirty();
            }

            var ethernetConfig = (Ethernet)m_PlcComConfig.Channel;
            m_PlcComConfig.Channel = new Ethernet(e.Value,
                                                  ethernetConfig.RemotePort,
                                                  ethernetConfig.Protocol,
                                                  ethernetConfig.Retry,
                                                  ethernetConfig.TimeOut);
            m_View.SetSettingsToGUI();
        }

        /// <summary>
        /// A host name is stored in RemoteIP exactly like an address, so both inputs share one
        /// field and whichever arrives later wins.
        /// </summary>
        private void OnHostNameChangedEvent(object sender, ValueChangedEventArgs<string> e)
        {
            if (((Ethernet)m_PlcComConfig.Channel).RemoteIP != e.Value)
            {
                SetAsDirty();
            }

            var ethernetConfig = (Ethernet)m_PlcComConfig.Channel;
            m_PlcComConfig.Channel = new Ethernet(e.Value,
                                                  ethernetConfig.RemotePort,
                                                  ethernetConfig.Protocol,
                                                  ethernetConfig.Retry,
                                                  ethernetConfig.TimeOut);
            m_View.SetSettingsToGUI();
        }

        private void OnEthRemotePortChangedEvent(object sender, ValueChangedEventArgs<int> e)
        {
            if (((Ethernet)m_PlcComConfig.Channel).RemotePort != e.Value)
            {
                SetAsDirty();
            }

            var ethernetConfig = (Ethernet)m_PlcComConfig.Channel;
            m_PlcComConfig.Channel = new Ethernet(ethernetConfig.RemoteIP,
                                                  e.Value,
                                                  ethernetConfig.Protocol,
                                                  ethernetConfig.Retry,
                                                  ethernetConfig.TimeOut);
            m_View.SetSettingsToGUI();
        }

        /// <summary>
        /// The protocol is changed on the existing channel object rather than by building a new
        /// Ethernet.
        /// </summary>
        private void OnEthProtocolChangedEvent(object sender, ValueChangedEventArgs<EthProtocol> e)
        {
            if (((Ethernet)m_PlcComConfig.Channel).Protocol != e.Value)
            {
                SetAsDirty();
            }

            ((Ethernet)m_PlcComConfig.Channel).Protocol = e.Value;
            m_View.SetSettingsToGUI();
        }

        // ReSharper disable once InconsistentNaming
        private void OnIpAddressValidating(object sender, CancelEventArgs e)
        {
            try
            {
                prvGetIpAddressFromText((sender as IPAddressControl).Text);
            }
            catch
            {
                e.Cancel = true;
                m_View.SetSettingsToGUI();
            }
        }
        // ReSharper disable once InconsistentNaming
        private IPAddress prvGetIpAddressFromText(string pIpString)
        {
            // StringSplitOptions.None keeps empty parts, so "1..2.3" or an empty string produces
            // an empty part that byte.Parse rejects.
            var ips = pIpString.Split(new[] { "." }, StringSplitOptions.None);
            var ipBytes = new byte[ips.Length];
            var i = 0;
            foreach (var ip in ips)
            {
                ipBytes[i++] = byte.Parse(ip);
            }
            return new IPAddress(ipBytes);
        }

        private void SetAsDirty()
        {
            if (OnSetAsDirty != null)
            {
                OnSetAsDirty(null, null);
            }
        }
    }
}
