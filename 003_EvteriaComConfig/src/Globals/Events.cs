/*
 * Generic event handler signature taking a sender and ValueChangedEventArgs of T.
 */
namespace Evteria.ComConfig.Globals
{
    public delegate void ValueChangedEventHandler<T>(object sender, ValueChangedEventArgs<T> e);
}
