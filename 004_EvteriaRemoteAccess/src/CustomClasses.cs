namespace Evteria.RemoteAccess
{
    /// <summary>
    /// Reasons a remote panel session can fail.
    /// </summary>
    public enum eRemotePlcException
    {
        GeneralException,
        MissingFile,
        CannotCreateFile,
        UnsupportedPlcModel,
        PlcOsIsTooOld,
        UnexpectedError,
        BadPlcXmlConfiguration
    }
    /// <summary>
    /// A key press queued for the controller; NeedToBeSent marks it still pending.
    /// </summary>
    internal struct KeyEvent
    {
        public bool NeedToBeSent;
        public int KeyID;
    }

    internal struct MouseEvent
    {
        public int X;
        public int Y;
        public Utils.en_MouseEvent ButtonStatus;
    }

    /// <summary>
    /// A rectangle in screen pixel coordinates.
    /// </summary>
    public struct SymbolsScreenRect
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;
    }

    /// <summary>
    /// Location and layout of a text-mode screen region in controller memory.
    /// </summary>
    public struct DosScreen
    {
        public int Address;
        public int Length;
        public int LineSize;
    }

    /// <summary>
    /// Determines the HMI view mode.
    /// </summary>
    public enum en_ViewMode
    {
        /// <summary>
        /// The HMI will be displayed without any visible casing.
        /// </summary>
        DisplayOnly,
        /// <summary>
        /// The HMI will be displayed with visible HMI casing. 
        /// </summary>
        DisplayWithCase
    }
}
