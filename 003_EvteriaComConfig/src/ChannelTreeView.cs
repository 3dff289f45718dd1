using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Evteria.ComConfig.Globals;

using Infragistics.Win;
using ComDriver = Evteria.ComDriver;


namespace Evteria.ComConfig
{
   #region *** Global forms enums ***

   /// <summary>
   /// Bytes translation direction enum.
   /// </summary>
   enum Direction
   {
      /// <summary>Forward.</summary>
      Forward     = 0,
      /// <summary>Reverse.</summary>
      Reverse     = 1
   };

   /// <summary>
   /// Selection state enum. 
   /// </summary>
   enum Selection
   {
      /// <summary>None.</summary>
      None        = 0,
      /// <summary>All.</summary>
      All         = 1
   };

   /// <summary>
   /// Action requested enum.
   /// </summary>
   enum Action
   {
      /// <summary>None.</summary>
      None        = 0,
      /// <summary>Trim.</summary>
      Trim        = 1,
      /// <summary>Home.</summary>
      Home        = 2,
      /// <summary>End.</summary>
      End         = 3
   };
   #endregion 
}
