/*
 * Plain data carriers: a key press with a send flag, a mouse position with button status, and an
 * operand request.
 */
using System;
using Evteria.ComDriver;

namespace Evteria.RemoteOperator
{
    struct KeyEvent
    {
        public bool NeedToBeSent;
        public int KeyID;
    }

    struct MouseEvent
    {
        public int X;
        public int Y;

        public Utils.en_MouseEvent ButtonStatus;
    }

    struct OperandRequest
    {
        public Utils.en_OperandTypes OperandType;
        public int OperandAddress;
        public Object[] Values;
    }
}
