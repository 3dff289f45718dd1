/*
 * Holds an operand's type, address and the values read for it.
 */
using Evteria.ComDriver;
using String = System.String;

namespace Evteria.RemoteAccess {
	internal struct OperandRequest {
		public Utils.en_OperandTypes OperandType;
		public int OperandAddress;
		public object[] Values;
	}
}
