/*
 * Event data carrying one value of type T, set once by the internal constructor and readable only
 * within this assembly.
 */
using System;
using Evteria.ComDriver;

namespace Evteria.ComConfig.Lite.Globals
{
    #region Event Args

    public class ValueChangedEventArgs<T> : EventArgs
    {
        internal T Value
        {
            get;
            private set;
        }

        internal ValueChangedEventArgs(T pValue)
        {
            Value = pValue;
        }
    }

    #endregion //Event Args
}
