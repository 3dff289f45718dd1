using System;

namespace Evteria.RemoteAccess
{
    /// <summary>
    /// An enum of different stop reasons.
    /// </summary>
    public enum StopReason
    {
        /// <summary>
        /// No information about the status of the connection is available.
        /// </summary>
        None,
        /// <summary>
        /// The connection stopped after calling the Stop function.
        /// </summary>
        UserStop,
        /// <summary>
        /// The connection stopped due to an exception.
        /// </summary>
        Exception
    }
}
