/*
 * Applies edits from a serial settings view to a Serial channel held in a PlcComConfig and reports
 * real changes through OnSetAsDirty. The view constructor subscribes one handler per setting. Each
 * handler passes the current value, the new value and a setter to onValueChanged, which compares
 * them, raises the event, assigns the value in place and asks the view to redraw. Serial settings
 * go to m_Serial, while the unit ID goes to the config itself.
 */
namespace Evteria.ComConfig.Lite.Presenters
{
    using System;
    using System.IO.Ports;

    using Evteria.ComConfig.Lite.Globals;
    using Evteria.ComDriver;

    /// <summary>
    /// Writes view edits into the Serial channel of PlcComConfig, in place. It raises OnSetAsDirty
    /// only on a real change.
    /// </summary>
    internal class SerialPresenter
    {
        private Serial m_Serial;
        private PlcComConfig m_PlcComConfig;
        private readonly ISerialView m_View;

        public event EventHandler OnSetAsDirty;

        /// <summary>
        /// Builds a config around the default Serial channel but attaches no view, so no change
        /// handlers are wired and this instance never raises OnSetAsDirty.
        /// </summary>
        public SerialPresenter()
        {
            m_PlcComConfig = new PlcComConfig();
            m_Serial = (Serial)GetDefaultChannel();
            m_PlcComConfig.Channel = m_Serial;
        }

        public SerialPresenter(ISerialView pView, PlcComConfig plcComConfig)
        {
            m_View = pView;
            prvInitView();
            m_PlcComConfig = plcComConfig;
            // plcComConfig.Channel must be a Serial, or the cast throws InvalidCastException.
            m_Serial = (Serial)plcComConfig.Channel;
        }

        /// <summary>
        /// Replacing the config here does not refresh m_Serial, so serial edits keep going to the
        /// channel taken at construction while unit ID edits go to the new config.
        /// </summary>
        public PlcComConfig PlcComConfig
        {
            get { return m_PlcComConfig; }
            set { m_PlcComConfig = value; }
        }

        public static Channel GetDefaultChannel()
        {
            // Defaults are COM1, 57600 baud, 3 retries, a 1000 timeout and 8-N-1 framing.
            return new Serial(SerialPortNames.COM1,
                              BaudRate.Baud57600,
                              3,
                              1000,
                              DataBits.Eight,
                              Parity.None,
                              StopBits.One);
        }

        private void prvInitView()
        {
            // Each lambda reads the field when the event fires, so the old value is captured
            // before the setter runs.
            m_View.PortNameChanged += (sender, e) => onValueChanged(m_Serial.PortName, e.Value, value => m_Serial.PortName = value);
            m_View.BaudRateChanged += (sender, e) => onValueChanged(m_Serial.BaudRate, e.Value, value => m_Serial.BaudRate = value);
            m_View.DataBitsChanged += (sender, e) => onValueChanged(m_Serial.DataBits, e.Value, value => m_Serial.DataBits = value);
            m_View.ParityChanged += (sender, e) => onValueChanged(m_Serial.Parity, e.Value, value => m_Serial.Parity = value);
            m_View.StopBitsChanged += (sender, e) => onValueChanged(m_Serial.StopBits, e.Value, value => m_Serial.StopBits = value);
            m_View.RetriesChanged += (sender, e) => onValueChanged(m_Serial.Retry, e.Value, value => m_Serial.Retry = value);
            m_View.TimeoutChanged += (sender, e) => onValueChanged(m_Serial.TimeOut, e.Value, value => m_Serial.TimeOut = value);
            m_View.UnitIdChanged += (sender, e) => onValueChanged(m_PlcComConfig.UnitID, e.Value, value => m_PlcComConfig.UnitID = value);
        }

        /// <summary>
        /// The comparison comes before the assignment, or a change would never be detected.
        /// </summary>
        private void onValueChanged<T>(T oldValue, T newValue, Action<T> setValue)
        {
            // For example, if Retry is 3 and the view sends 3, nothing is raised but the value is
            // still assigned and the view redrawn; sending 5 raises the event once.
            if (!oldValue.Equals(newValue) && OnSetAsDirty != null)
            {
                OnSetAsDirty(null, null);
            }

            setValue(newValue);
            m_View.SetSettingsToGUI();
        }
    }
}
