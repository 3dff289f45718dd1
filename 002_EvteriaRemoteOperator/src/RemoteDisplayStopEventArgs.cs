/*
 * Reason for an OnStop event; Exception is null on a user stop.
 */
using System;
using Evteria.ComDriver;

namespace Evteria.RemoteOperator
{
    public class RemoteDisplayStopEventArgs : EventArgs
    {
       
        public Exception Exception;
        public StopReason StopReason;
    }
}
