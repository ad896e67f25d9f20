/*
 * Turns a Color, or a gradient degree between 0 and 1, into the four-byte value that the fill
 * records copy into bytes 2–5 of their data.
 */
using System;
using System.Drawing;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

class ColorCodec
{
    public static byte[] ColorToBytes(Color color)
    {
        byte[] result = new byte[] { 0, 0, 0, 0 };
        int paletteIndex = Bytescout.Spreadsheet.Constants.XLSPallette
            .amyw(color);

        // A palette match puts the index in byte 0 and the 0x8 marker in byte 3. Any other colour
        // writes raw R, G and B into bytes 0–2 and leaves byte 3 zero.
        if (paletteIndex > -1)
        {
            result[0] = (byte)paletteIndex;
            result[3] = 0x8;
        }
        else
        {
            result[0] = color.R;
            result[1] = color.G;
            result[2] = color.B;
        }

        return result;
    }

    public static byte[] GradientDegreeToBytes(double degree)
    {
        double value = degree;

        // Degrees below 0 or above 1 throw, while 0 and 1 themselves are accepted.
        if (value < 0)
        {
            throw new ArgumentOutOfRangeException(StringTable3
                .GetString("", 61459));
        }
        else if (value > 1)
            throw new ArgumentOutOfRangeException(StringTable3
                .GetString("", 61459));

        byte[] result = new byte[] { 0, 0, 0, 0 };
        result[3] = 0x10;
        result[0] = 0xf0;

        // The byte peaks at 0.5 and falls toward both ends. 0.75 gives 255*0.25*2 = 127.5, which
        // truncates to 127. 0.5 takes the else branch and gives 255, and both 0 and 1 give 0.
        if (degree > 0.5)
        {
            result[1] = 0x2;
            result[2] = (byte)(255.0 * (1.0 - degree) * 2.0);
        }
        else
        {
            result[1] = 0x1;
            result[2] = (byte)(255.0 * degree * 2.0);
        }

        return result;
    }
}
