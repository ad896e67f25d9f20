/*
 * Encodes a limit as a uint in bytes 2–5 using two formulas that split at 0.5.
 */
using System;
using System.Collections.Generic;
using System.Text;

class ScaleLimitProperty : DrawingRecord
{
    public ScaleLimitProperty(double limit)
    {
        this.data = new byte[] { 8, 1, 0, 0, 0, 0 };

        uint value;
        // Exactly 1 maps to the largest positive int instead of dividing by zero. A limit of 0.75
        // gives 32768/0.25 = 131072, and 0.5 gives 131072*0.5 = 65536.
        if (limit == 1)
            value = 0x7FFFFFFF;
        else if (limit > 0.5)
            value = (uint)Math.Round(32768.0 / (1.0 - limit));
        else
        {
            value = (uint)Math.Round(131072 * limit);
        }
        BitConverter.GetBytes((uint)value)
            .CopyTo(this.data, 2);
    }
}
