/*
 * Wraps a byte (ByteBits) and a uint (UIntBits) so single bits can be read or set by position;
 * each indexer reads 0 or 1, and Value reads or replaces the whole word.
 */
using System.Drawing.Imaging;

namespace Evteria.RemoteOperator
{
    #region Support classes and structures

    internal struct ByteBits
    {
        private byte bits;

        public int this[int index]
        {
            // Masks the bit at index and shifts it down to position 0, so index 3 on 0b00001000
            // gives 1.
            get { return (byte)((bits & (1 << index)) >> index); }
            // Any nonzero value sets the bit and zero clears it; the other bits keep their values.
            set { if (value != 0) bits |= (byte)(1 << index); else bits &= (byte)~(1 << index); }
        }

        public byte Value
        {
            get { return bits; }
            set { bits = value; }
        }

        public ByteBits(byte initialBitValue)
        {
            bits = initialBitValue;
        }
    }

    internal struct UIntBits
    {
        private uint bits;

        public long this[int index]
        {
            get { return (long)((bits & (1 << index)) >> index); }
            // 1 << index is an int shift, so C# takes index modulo 32.
            set { if (value != 0) bits |= (uint)(1 << index); else bits &= (uint)~(1 << index); }
        }

        public uint Value
        {
            get { return bits; }
            set { bits = value; }
        }

        public UIntBits(uint initialBitValue)
        {
            bits = initialBitValue;
        }
    }

    #endregion
}
