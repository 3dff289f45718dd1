namespace Evteria.ComConfig.Lite.Presenters
{
    using System.IO.Ports;

    using Evteria.ComDriver;

    /// <summary>
    /// Holds serial settings only; it has no view and raises no dirty events.
    /// </summary>
    internal class SerialPresenter
    {
        private Serial m_Serial;
        private PlcComConfig m_PlcComConfig;

        public SerialPresenter()
        {
            m_PlcComConfig = new PlcComConfig();
            m_Serial = (Serial)GetDefaultChannel();
            m_PlcComConfig.Channel = m_Serial;
        }

        public SerialPresenter(PlcComConfig plcComConfig)
        {
            m_PlcComConfig = plcComConfig;
            // plcComConfig.Channel must be a Serial, or the cast throws InvalidCastException.
            m_Serial = (Serial)plcComConfig.Channel;
        }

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
    }
}
