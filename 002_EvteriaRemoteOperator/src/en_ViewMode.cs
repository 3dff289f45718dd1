using System;
using static Evteria.RemoteOperator.Utils;

namespace Evteria.RemoteOperator
{
    /// <summary>
    /// This Enum corresponds to Display Publisher's View Mode sent via the port.
    /// </summary>
    public enum en_ViewMode
    {
        /// <summary>
        /// Shows only the display area.
        /// </summary>
        DisplayOnly,
        /// <summary>
        /// Shows the display inside the panel case.
        /// </summary>
        DisplayWithCase
    }
}
