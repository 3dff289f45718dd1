/*
 * Declares the connection-type enum and two delegates used by the Lite views, plus three internal
 * enums for the Lite namespace.
 */
namespace Evteria.ComConfig.Lite.Globals
{
    using System;
    using Evteria.ComDriver;

    /// <summary>
    /// Types of channels, i.e. serial, ethernet, ethernet lister
    /// </summary>
    public enum enConnectionType
    {
        eCT_Serial,
        eCT_EthCall,
        eCT_EthListen
    }

    /// <summary>
    /// One generic handler serves the value-changed events of the view interfaces for string, int
    /// and protocol values.
    /// </summary>
    public delegate void ValueChangedEventHandler<T>(object sender, ValueChangedEventArgs<T> e);
    public delegate PlcVersion GetPlcVersionHandler();
}

namespace Evteria.ComConfig.Lite
{
    enum Action
    {
        None,
        Trim,
        Home,
        End
    }

    enum Selection
    {
        None,
        All
    }

    enum Direction
    {
        Forward,
        Reverse
    }
}
