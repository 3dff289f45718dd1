using Evteria.ComDriver;

namespace Evteria.RemoteOperator
{
    /// <summary>
    /// Address of DOS screen on the PLC
    /// </summary>
    public struct DosScreen
    {
        /// <summary>
        /// Address of the DOS screen on the PLC. If undefined, -1
        /// </summary>
        public int Address;

        /// <summary>
        /// Number of lines in the DOS screen on the PLC
        /// </summary>
        public int Length;

        /// <summary>
        /// Length of one line of the DOS screen on the PLC
        /// </summary>
        public int LineSize;
    }
}
