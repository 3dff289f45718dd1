/*
 * Keeps a PlcComConfig whose Channel is an Ethernet in step with an IEthernetView: it listens for
 * the view's change and validation events, writes each new value into the config and asks the view
 * to redraw from it. The constructors hook the view events and then either build a config around
 * GetDefaultChannel or adopt a given one, which must hold an Ethernet channel since the handlers
 * cast to it. Any change that differs from the stored value raises OnSetAsDirty.
 */
using System;
using Evteria.ComDriver;
using Evteria.ComConfig.Lite.Globals;
using System.Net;

namespace Evteria.ComConfig.Lite.Presenters
{
	class EthernetPresenter
	{
		#region Members

        /// <summary>
        /// Set only by the constructors; the handlers read and write through m_PlcComConfig.Channel
        /// instead.
        /// </summary>
        Ethernet m_Ethernet;
		PlcComConfig m_PlcComConfig;
        IEthernetView m_View;

		#endregion

		#region Events

		public event EventHandler OnSetAsDirty;

		#endregion

		#region Constructors

		public EthernetPresenter(IEthernetView pView)
		{
			m_View = pView;
			prvInitView();

			m_PlcComConfig = new PlcComConfig();
			m_Ethernet = GetDefaultChannel() as Ethernet;
			m_PlcComConfig.Channel = m_Ethernet;
		}

		public EthernetPresenter(IEthernetView pView, PlcComConfig plcComConfig)
		{
			m_View = pView;
			prvInitView();

			m_PlcComConfig = plcComConfig;
			m_Ethernet = plcComConfig.Channel as Ethernet;
		}

		private void prvInitView()
		{
			m_View.RetriesChanged += new ValueChangedEventHandler<int>(OnRetriesChanged);
            m_View.TimeoutChanged += new ValueChangedEventHandler<int>(OnTimeoutChanged);
			m_View.IpAddressChanged += new ValueChangedEventHandler<System.String>(OnIpChangedEvent);
			m_View.EthRemotePortChanged += new ValueChangedEventHandler<int>(OnEthRemotePortChangedEvent);
			m_View.EthernetProtocolChanged += new ValueChangedEventHandler<EthProtocol>(OnEthProtocolChangedEvent);
			m_View.IpAddressValidating += new System.ComponentModel.CancelEventHandler(OnIpAddressValidating);
			m_View.HostNameChanged += new ValueChangedEventHandler<string>(OnHostNameChangedEvent);
			m_View.Loading += new EventHandler(Loading);
            m_View.UnitIdChanged += new ValueChangedEventHandler<int>(OnUnitIdChanged);
		}

		#endregion

        #region Presenter methods

		public PlcComConfig PlcComConfig
		{
			get { return m_PlcComConfig; }
			set { m_PlcComConfig = value; }
		}

		#endregion

		/// <summary>
		/// Argument order matches the handlers' Ethernet constructor calls: remote IP, remote port,
		/// protocol, retries, timeout.
		/// </summary>
		public static Channel GetDefaultChannel()
		{
            Ethernet ethernet = new Ethernet("192.168.0.1", 20256, EthProtocol.TCP, 3, 1000);
			return ethernet;
		}

		/// <summary>
		/// Retry lives on the base Channel, so no cast is needed; the SetSettingsToGUI call after
		/// each store lets the view show the value the model now holds.
		/// </summary>
		private void OnRetriesChanged(object sender, ValueChangedEventArgs<int> e)
		{
			if (m_PlcComConfig.Channel.Retry != e.Value)
				SetAsDirty();

			m_PlcComConfig.Channel.Retry = e.Value;
			
			m_View.SetSettingsToGUI();
		}

		private void OnTimeoutChanged(object sender, ValueChangedEventArgs<int> e)
		{
			if ((m_PlcComConfig.Channel as Ethernet).TimeOut != e.Value)
				SetAsDirty();

			(m_PlcComConfig.Channel as Ethernet).TimeOut = e.Value;
			
			m_View.SetSettingsToGUI();
		}
		
		private void OnUnitIdChanged(object sender, ValueChangedEventArgs<int> e)
		{
			if (m_PlcComConfig.UnitID != e.Value)
				SetAsDirty();

			m_PlcComConfig.UnitID = e.Value;
			
			m_View.SetSettingsToGUI();
		}
		
		private void Loading(object sender, EventArgs e)
		{
			m_View.SetSettingsToGUI();
		}

		/// <summary>
		/// The channel is replaced by a new Ethernet copied from the old one's other settings
		/// rather than edited in place; the host-name and remote-port handlers do the same, and the
		/// host name goes into the RemoteIP slot.
		/// </summary>
		private void OnIpChangedEvent(object sender, ValueChangedEventArgs<string> e)
		{
			if ((m_PlcComConfig.Channel as Ethernet).RemoteIP != e.Value)
				SetAsDirty();

            Ethernet eth = m_PlcComConfig.Channel as Ethernet;
            m_PlcComConfig.Channel = new Ethernet(e.Value, eth.RemotePort, eth.Protocol, eth.Retry, eth.TimeOut);

			m_View.SetSettingsToGUI();
		}

		private void OnHostNameChangedEvent(object sender, ValueChangedEventArgs<string> e)
		{
			if ((m_PlcComConfig.Channel as Ethernet).RemoteIP != e.Value)
				SetAsDirty();

            Ethernet eth = m_PlcComConfig.Channel as Ethernet;
            m_PlcComConfig.Channel = new Ethernet(e.Value, eth.RemotePort, eth.Protocol, eth.Retry, eth.TimeOut);

			m_View.SetSettingsToGUI();
		}

		private void OnEthRemotePortChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if ((m_PlcComConfig.Channel as Ethernet).RemotePort != e.Value)
				SetAsDirty();

            Ethernet eth = m_PlcComConfig.Channel as Ethernet;
            m_PlcComConfig.Channel = new Ethernet(eth.RemoteIP, e.Value, eth.Protocol, eth.Retry, eth.TimeOut);

			m_View.SetSettingsToGUI();
		}

		private void OnEthProtocolChangedEvent(object sender, ValueChangedEventArgs<EthProtocol> e)
		{
			if ((m_PlcComConfig.Channel as Ethernet).Protocol!= e.Value)
				SetAsDirty();

            (m_PlcComConfig.Channel as Ethernet).Protocol = e.Value;

			m_View.SetSettingsToGUI();
		}

		/// <summary>
		/// Parsing serves only as a check: any exception, such as a part above 255 or a wrong part
		/// count, cancels validation and reloads the view from the model.
		/// </summary>
		private void OnIpAddressValidating(object sender, System.ComponentModel.CancelEventArgs e)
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

		private IPAddress prvGetIpAddressFromText(string pIpString)
		{
			string[] numbers = pIpString.Split(new string[] { "." }, StringSplitOptions.None);
			byte[] address = new byte[numbers.Length];

			int i = 0;
			foreach (string strIp in numbers)
			{
				address[i++] = Byte.Parse(strIp);
			}

			IPAddress ip = new IPAddress(address);
			return ip;
		}

		private void SetAsDirty()
		{
			if (OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}
	}
}
