/// <summary>
/// Static helpers that read big-endian integers one byte at a time through ReadByte, plus small
/// integer arithmetic. Each Try method sets value to 0 first and returns false if the stream ends
/// early, leaving value 0 while the bytes already read stay consumed. Four bytes are packed high
/// byte first into an int, so a first byte of 0x80 or more gives a negative value;
/// TryReadPackedPair reads two such values and joins them with bitwise OR. CeilDivide and
/// CeilingShiftDivide round up (7/2 gives 4; value 5 with shift 2 gives (4+4)&gt;&gt;2 = 2), while
/// DivideByPowerOfTwo truncates (7 with exponent 1 gives 3).
/// </summary>
internal class StreamHelpers {
    internal static bool TryReadByte(
        System.IO.Stream stream,
        ref int value) {

        value = 0;

        int first;

        if ((first = stream.ReadByte()) == -1) return false;

        value = first;

        return true;
    }

    internal static bool TryReadUInt16(
        System.IO.Stream stream,
        ref int value) {

        value = 0;

        int first = stream.ReadByte();

        int second;

        if (first == -1
         || (second = stream.ReadByte()) == -1) {
            return false;
        }

        value = ((byte)first << 8) | ((byte)second);

        return true;
    }

    internal static bool TryReadUInt32(
        System.IO.Stream stream,
        ref int value) {

        value = 0;

        int first = stream.ReadByte();

        int second;

        if (first == -1
         || (second = stream.ReadByte()) == -1) {
            return false;
        }

        int third;

        int fourth;

        if ((third = stream.ReadByte()) == -1
         || (fourth = stream.ReadByte()) == -1) {
            return false;
        }

        value = ((byte)first << 24) |
            ((byte)second << 16) |
            ((byte)third << 8) |
            ((byte)fourth);

        return true;
    }

    internal static bool TryReadPackedPair(
            System.IO.Stream stream,
            ref int value
     ) {
        value = 0;

        int high = 0;
        int low = 0;

        if (!TryReadUInt32(stream, ref high)
         || !TryReadUInt32(stream, ref low)) {
            return false;
        }

        value = high | low;

        return true;
    }

    //******************************************************************************
    // Utility
    //******************************************************************************

    internal static int CeilDivide(
            int dividend,
            int divisor) {
        return (int)System.Math.Ceiling((double)dividend / divisor);
    }

    internal static int CeilingShiftDivide(
            int value,
            int shift) {
        int result = 1;

        for (int i = 0 ; i < shift ; i++) {
            result = result << 1;
        }

        result += value - 1;

        int count = 0;

        while (count < shift) {
            result = (result >> 1);

            count++;
        }

        return result;
    }

    internal static int DivideByPowerOfTwo(
            int value,
            int exponent) {
        return (int)(value / System.Math.Pow(2d, exponent));
    }
}
