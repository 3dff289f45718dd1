/*
 * Declares the delegate type for a parameterless callback returning a PlcVersion.
 */
using Evteria.ComDriver;

namespace Evteria.ComConfig.Globals 
{
    #region *** Delegates ***

    public delegate PlcVersion GetPlcVersionHandler();

    #endregion

}
