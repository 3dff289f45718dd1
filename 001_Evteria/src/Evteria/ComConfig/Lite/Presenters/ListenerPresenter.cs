/*
 * Keeps a PlcComConfig whose channel is an EthernetListener in step with a listener settings view.
 * The constructor wires the view's retries, timeout, local port and loading events to handlers.
 * Each handler compares the new value with the config, raises OnSetAsDirty only when it differs,
 * stores the value, and then calls SetSettingsToGUI so the view redraws from the config. Port
 * changes replace the channel with a new EthernetListener, while retries and timeout are written
 * into the existing one.
 */
namespace Evteria.ComConfig.Lite.Presenters
{
    using System;

    using Evteria.ComConfig.Lite.Globals;
    using Evteria.ComDriver;

    using ValueChangedEventHandler = Evteria.ComConfig.Lite.Globals.ValueChangedEventHandler<int>;

    internal class ListenerPresenter
    {
        private EthernetListener m_EthernetListener;
        private PlcComConfig m_PlcComConfig;
        private readonly IListenerView m_View;

        public event EventHandler OnSetAsDirty;

        /// <summary>
        /// Starts from a fresh config holding the default listener channel; the cast holds because
        /// GetDefaultChannel builds an EthernetListener.
        /// </summary>
        public ListenerPresenter(IListenerView pView)
        {
            m_View = pView;
            prvInitView();
            m_PlcComConfig = new PlcComConfig();
            m_EthernetListener = (EthernetListener)GetDefaultChannel();
            m_PlcComConfig.Channel = m_EthernetListener;
        }

        /// <summary>
        /// Adopts the caller's config as is; the cast throws InvalidCastException if its channel is
        /// not an EthernetListener.
        /// </summary>
        public ListenerPresenter(IListenerView pView, PlcComConfig plcComConfig)
        {
            m_View = pView;
            prvInitView();
            m_PlcComConfig = plcComConfig;
            m_EthernetListener = (EthernetListener)plcComConfig.Channel;
        }

        public PlcComConfig PlcComConfig
        {
            get { return m_PlcComConfig; }
            set { m_PlcComConfig = value; }
        }

        public static Channel GetDefaultChannel()
        {
            var ret = new EthernetListener
            {
                TimeOut = 1000,
                Retry = 3
            };
            return ret;
        }

        private void prvInitView()
        {
            m_View.RetriesChanged += OnRetriesChanged;
            m_View.TimeoutChanged += OnTimeoutChanged;
            m_View.EthLocalPortChanged += OnEthPortChangedEvent;
            m_View.Loading += Loading;
        }

        private void Loading(object sender, EventArgs e)
        {
            m_View.SetSettingsToGUI();
        }

        /// <summary>
        /// The channel is rebuilt from the new port plus the current retry and timeout even when
        /// the port is unchanged; only the dirty event depends on the comparison.
        /// </summary>
        private void OnEthPortChangedEvent(object sender, ValueChangedEventArgs<int> e)
        {
            if (((EthernetListener)m_PlcComConfig.Channel).LocalPort != e.Value)
            {
                SetAsDirty();
            }

            var ethernetConfig = (EthernetListener)m_PlcComConfig.Channel;
            m_PlcComConfig.Channel = new EthernetListener(e.Value,
                                                          ethernetConfig.Retry,
                                                          ethernetConfig.TimeOut);
            m_View.SetSettingsToGUI();
        }

        private void OnTimeoutChanged(object sender, ValueChangedEventArgs<int> e)
        {
            if (m_PlcComConfig.Channel.TimeOut != e.Value)
            {
                SetAsDirty();
            }

            ((EthernetListener)m_PlcComConfig.Channel).TimeOut = e.Value;
            m_View.SetSettingsToGUI();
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

        /// <summary>
        /// Listeners receive null for both the sender and the event arguments.
        /// </summary>
        private void SetAsDirty()
        {
            if (OnSetAsDirty != null)
            {
                OnSetAsDirty(null, null);
            }
        }
    }
}
