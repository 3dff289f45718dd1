/*
 * Contract for a channel settings view: it builds the PlcComConfig from its state, accepts a flag
 * forcing the PLC name, and lets the caller enable or disable the connection check. It raises
 * events when its settings become dirty and when a connection check is requested.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;


using Evteria.ComDriver;
using Evteria.ComConfig.Globals;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ComDriver = Evteria.ComDriver;



namespace Evteria.ComConfig
{
    interface IChannelView 
    {
        ComDriver.PlcComConfig  GetPlcComConfig     ();
      void                    ForcePlcName        (Boolean value);
        void    SetCheckConnectionEnableState   (Boolean enabled);
      event EventHandler              OnSetAsDirty;
      event EventHandler              OnCheckConnection;
      
   }
}
