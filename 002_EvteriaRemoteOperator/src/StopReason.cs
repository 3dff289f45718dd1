
/*
 * Lists stop reasons: none, a user stop, or an exception.
 */
namespace Evteria.RemoteOperator
{
    public enum StopReason
    {
        None,
        UserStop,
        Exception
    }
}
