
namespace Evteria.RemoteOperator
{
    /// <summary>
    /// All external client exceptions are this type (public type to catch)
    /// </summary>
    public enum eRemotePlcException
    {
        /// <summary>
        /// It's recommended user will always handle all the specific
        /// exceptions!
        /// </summary>
        GeneralException,

        /// <summary>
        /// PCD file is missing, and is mandatory
        /// </summary>
        MissingFile,

        /// <summary>
        /// When writing a PCD data structure file, it can't be created.
        /// Can be due to file being locked or access privileges.
        /// </summary>
        CannotCreateFile,

        /// <summary>
        /// PCD file indicates that it represents a PlcModel, which is not supported yet.
        /// </summary>
        UnsupportedPlcModel,

        /// <summary>
        /// Remote Operator installer includes support for a PLC with a particular OS version.
        /// PCD files will not be read for PLC with an older OS version.
        /// </summary>
        PlcOsIsTooOld,

        /// <summary>
        /// If anything that shouldn't happen has happened.
        /// </summary>
        UnexpectedError,

        /// <summary>
        /// Pcd was not correct. Not all elements exist in the xml
        /// </summary>
        BadPlcXmlConfiguration,

        /// <summary>
        /// The software cannot conduct the given action. One example may be that the Emulator can't write data
        /// to the PLC memory.
        /// </summary>
        InvalidAction
    }
}
