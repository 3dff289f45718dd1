/*
 * Carries a view's new value to presenter handlers; only code in the same assembly can construct
 * one or read Value.
 */
namespace Evteria.ComConfig.Globals
{
    using System;

    // ReSharper disable once InconsistentNaming
    public class ValueChangedEventArgs<T> : EventArgs
    {
        internal T Value { get; private set; }

        internal ValueChangedEventArgs(T pValue) { Value = pValue; }
    }
}
