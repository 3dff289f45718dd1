namespace Evteria.RemoteOperator
{
    /// <summary>
    /// Coordinates of individual rectangle if there are multiple screens on the HMI
    /// </summary>
    public struct SymbolsScreenRect
    {
        #region Variables
        /// <summary>
        /// Pixel position and size of this screen within the whole HMI display.
        /// </summary>
        public int Left;
        public int Top;
        public int Width;
        public int Height;
        #endregion
    }
}
