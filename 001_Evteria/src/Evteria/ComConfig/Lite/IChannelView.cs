namespace Evteria.ComConfig.Lite
{
    using System;
    using System.Windows.Forms;
    using Evteria.ComDriver;

    /// <summary>
    /// Interface for IChannelView (e.g. Ethernet View, Serail View)
    /// </summary>
    internal interface IChannelView
    {
        /// <summary>
        /// Gets the user selection
        /// </summary>
        /// <returns>PlcComConfig</returns>
        PlcComConfig GetPlcComConfig();

        /// <summary>
        /// Force the plc name to given value
        /// </summary>
        /// <param name="value">forcePlcName Value</param>
        void ForcePlcName(bool value);

        /// <summary>
        /// Sets the Check Connection button enable property
        /// </summary>
        /// <param name="enabled">enabled</param>
        void SetCheckConnectionEnableState(bool enabled);

        /// <summary>
        /// Occurs when a setting is changed that should invalidate the connection state
        /// </summary>
        event EventHandler OnSetAsDirty;

        /// <summary>
        /// Occurs when the user requests to check the connection
        /// </summary>
        event EventHandler OnCheckConnection;
    }
}
