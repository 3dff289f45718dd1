namespace Evteria.ComConfig.Lite.Presenters
{
    using System;
    using System.Windows.Forms;

    using Evteria.ComConfig.Lite.Globals;
    
    /// <summary>
    /// Interface for listener views
    /// </summary>
    internal interface IListenerView
    {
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
        event ValueChangedEventHandler<int> EthLocalPortChanged;

        /// <summary>
        /// Form loading event
        /// </summary>
        event EventHandler Loading;

        /// <summary>
        /// Sets the values from the model object to the GUI objects
        /// </summary>
        void SetSettingsToGUI();
    }
}
