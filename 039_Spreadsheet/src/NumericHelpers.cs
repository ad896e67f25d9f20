/*
 * Stateless arithmetic helpers covering rounding, an integer test, a greatest common divisor, and
 * rebuilding a double from its 64-bit IEEE 754 pattern.
 */
using System;

internal class NumericHelpers
{
    public static int DivideRoundUp(int a, int b)
    {
        // Dividing as doubles keeps the fraction: 7 and 2 give 3.5, which rounds up to 4.
        return (int)Math.Ceiling((double)a / (double)b);
    }
   
    public static double Truncate(double a)
    {
        if (a >= 0)
        {
            return Math.Floor(a);
        }

        // Negatives are mirrored so rounding goes toward zero: -2.7 gives -2.
        return -Math.Floor(-a);
    }

    public static bool IsInteger(double a)
    {
        if (Math.Abs(a - (int)a) <= double.Epsilon)
        {
            return true;
        }

        return false;
    }

    public static int Gcd(int a, int b)
    {
        while (b != 0)
        {
            // The remainder uses a's old value before a becomes b, so 12 and 8 step to (8, 4),
            // then (4, 0), giving 4.
            int temp = a % (a = b);
            b = temp;
        }

        return a;
    }

    public static double BitsToDouble(long a)
    {
        if (a == 1)
        {
            return double.Epsilon;
        }
        if (a == -0x8000000000000)
        {
            return double.NaN;
        }

        int sign = a < 0 ? -1 : 1;
        long mantissa = Math.Abs(a & 0xfffffffffffffL);
        ushort exponent = (ushort)((a >> 52) & 0x7ff);
        // Adds the implicit leading 1 (absent for zero and denormals) to the 52-bit mantissa, which
        // is divided by 2^52.
        double result = (exponent == 0 ? 0.0 : 1.0) + ((double)mantissa / 4503599627370496.0);
        // Denormals use exponent 1 instead of 0 before the 1023 bias is removed.
        return sign * result * Math.Pow(2, (exponent == 0 ? 1 : exponent) - 1023);
    }
}
