using System.Runtime.InteropServices;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Holds only bits 2 to 5 of the stored number; other bits are dropped on read, so PackedValue
    /// does not round-trip the full input.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PackedFlags
    {

        public bool BitFourSet;

        public bool BitEightSet;

        public bool BitSixteenSet;

        public bool BitThirtyTwoSet;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackedFlags"/> struct
        /// </summary>
        /// <param name="flags"></param>
        public PackedFlags(uint flags)
            : this()
        {

            // A bit counts as set only when that exact mask bit is present; 0x04 is bit 2.
            BitFourSet = (flags & 0x04) == 0x04;
            BitEightSet = (flags & 0x08) == 0x08;
            BitSixteenSet = (flags & 0x10) == 0x10;
            BitThirtyTwoSet = (flags & 0x20) == 0x20;
        }

        /// <summary>
        /// Numeric value of the packed flags (native internal format)
        /// </summary>
        public uint PackedValue
        {
            get
            {
                // Starts from zero, so bits outside 0x3C are always clear. Example: all four flags
                // set gives 0x3C (60).
                uint result = 0;

                if (BitFourSet) result |= 0x04;
                if (BitEightSet) result |= 0x08;
                if (BitSixteenSet) result |= 0x10;
                if (BitThirtyTwoSet) result |= 0x20;

                return result;
            }
        }
    }
}
