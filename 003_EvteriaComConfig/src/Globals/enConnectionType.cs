/*
 * Kinds of channel connection: serial, Ethernet call, or Ethernet listen.
 */
namespace Evteria.ComConfig.Globals
{
   public enum enConnectionType
   {
      eCT_Serial          = 0,
      eCT_EthCall         = 1,
      eCT_EthListen       = 2,
   };

  
}
