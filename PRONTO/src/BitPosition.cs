using System;

namespace PRONTO
{
    // Save the position of a bit string in the PROM
    internal class BitPosition
    {
        /// <summary>
        /// Index of the byte in memory holding this slice of the field.
        /// </summary>
        public Byte Address { get; private set; }
        public Byte BitAndMask { get; private set; }
        public UInt32 BitRightShift { get; private set; }
        /// <summary>
        /// Together the mask and shifts give value bits = (byte &amp; mask) &gt;&gt; right &lt;&lt;
        /// left. For example, mask 0xF0, right 4, left 0 takes the high nibble as bits 0 to 3.
        /// </summary>
        public UInt32 BitLeftShift { get; private set; }

        /// <summary>
        /// This is the constructor of the class BitPosition.
        /// </summary>
        public BitPosition(Byte Address, Byte BitAndMask, UInt32 BitRightShift, UInt32 BitLeftShift)
        {
            this.Address = Address;
            this.BitAndMask = BitAndMask;
            this.BitRightShift = BitRightShift;
            this.BitLeftShift = BitLeftShift;

            return;
        }
    }
}
