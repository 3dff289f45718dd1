namespace Evteria.ComConfig.Lite.Presenters
{
    using System.IO.Ports;

    using Evteria.ComConfig.Lite.Globals;
    using Evteria.ComDriver;

    /// <summary>
    /// Interface for serial views
    /// </summary>
    internal interface ISerialView
    {
        /// <summary>
        /// Value has changed events, one for each serial setting
        /// </summary>
        event ValueChangedEventHandler<SerialPortNames> PortNameChanged;

        event ValueChangedEventHandler<BaudRate> BaudRateChanged;

        event ValueChangedEventHandler<DataBits> DataBitsChanged;

        event ValueChangedEventHandler<Parity> ParityChanged;

        event ValueChangedEventHandler<StopBits> StopBitsChanged;

        event ValueChangedEventHandler<int> RetriesChanged;

        event ValueChangedEventHandler<int> TimeoutChanged;

        event ValueChangedEventHandler<int> UnitIdChanged;

        /// <summary>
        /// Sets the values from the model object to the GUI objects
        /// </summary>
        void SetSettingsToGUI();
    }
}
