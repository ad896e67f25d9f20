/*
 * Undoes predictor encoding one scan line at a time on top of another stream. The row length is
 * columns × colors × bits per component rounded up to whole bytes, and the filters step back by
 * one pixel's worth of bytes. Each DecodeNextBlock swaps the two row buffers so the row decoded
 * last becomes the reference row, then reads the next row and reverses either TIFF horizontal
 * differencing or the PNG filter named by the row's leading type byte. Unsupported predictor,
 * bit-depth or color settings fall back to 1, 8 and 1.
 */
using System;
using System.IO;










internal class PngPredictorStream : BufferedDecodeStream {
    //*******************************************************************
    // Constants
    //*******************************************************************

    private const byte PredictorNone = 1;
    private const byte PredictorTiff = 2;
    /// <summary>
    /// Values 10 to 15 all select PNG filtering; the filter used for a row comes from that row's
    /// own type byte.
    /// </summary>
    private const byte PngNone = 10;
    private const byte PngSub = 11;
    private const byte PngUp = 12;
    private const byte PngAverage = 13;
    private const byte PngPaeth = 14;
    private const byte PngOptimum = 15;

    //*******************************************************************
    // Fields
    //*******************************************************************

    private readonly System.IO.Stream source;

    /// <summary>
    /// Starts all zero, so the first row's Up, Average and Paeth filters see zero bytes above.
    /// </summary>
    private byte[] previousRow;

    private int columns;
    private int colors;
    private int bitsPerComponent;

    private int bytesPerPixel;
    private int predictor;

    //*******************************************************************
    // Constructors
    //*******************************************************************
        
    internal PngPredictorStream(
            System.IO.Stream stream,
            PredictorParameters parameters) {
        source = stream;

        SetPredictor(parameters.Predictor);
        SetBitsPerComponent(parameters.BitsPerComponent);
        SetColors(parameters.Colors);

        columns = parameters.Columns;

        // E.g. 3 colors at 8 bits give 3 bytes per pixel and 1 color at 16 bits gives 2; pixels
        // smaller than a byte round up to 1.
        bytesPerPixel = Math.Max(
                1,
                BitsToBytes(
                        colors * bitsPerComponent));

        // E.g. 10 columns of 1 color at 1 bit are 10 bits, rounded up to a 2-byte row.
        int rowLength = BitsToBytes(
                columns * colors * bitsPerComponent);

        previousRow = new byte[rowLength];

        DecodeBuffer = new byte[rowLength];
    }

    //*************************************************************************
    // Stream Methods
    //*************************************************************************

    protected override int DecodeNextBlock() {
        //***
        // the row decoded last becomes the reference row
        //***
        byte[] row = previousRow;

        // Swapping rather than copying keeps the row decoded last intact as the reference while
        // the other buffer is refilled.
        previousRow = DecodeBuffer;

        DecodeBuffer = row;

        if (predictor == PredictorNone) {
            int read = ReadRow();

            // Nothing read means end of data, which this stage reports as -1.
            if (read <= 0) return -1;

            return read;
        }

        if (predictor == PredictorTiff) {
            int read = ReadRow();

            if (read <= 0) return -1;

            //***
            // horizontal differencing
            // only applies to 8bits per sample
            //***
            if (bitsPerComponent == 8) {
                // Each byte adds the already restored byte one pixel (colors bytes) to its left;
                // byte addition wraps modulo 256, e.g. 250 + 10 gives 4.
                for (int i = 0 ; i < read ; i++) {
                    int left = i - colors;
                    if (left >= 0) {
                        DecodeBuffer[i] += DecodeBuffer[left];
                    }
                }
            }

            return read;
        } else if (predictor >= PngNone && predictor <= PngOptimum) {
            int filterType = predictor;

            //***
            // get the type byte
            //***
            int typeByte = source.ReadByte();

            if (typeByte < 0) return -1;

            // The type byte 0–4 maps onto 10–14 and overrides the predictor value, e.g. type 2
            // becomes PngUp; a type of 5 or more matches no branch and the row is left as read.
            filterType = typeByte + 10;

            //***
            // read in all of the bytes
            //***
            int length = ReadRow();

            if (length <= 0) return -1;

            //***
            // make sure the decode buffer is the same length
            //***
            if (length < DecodeBuffer.Length) {
                // A short row is topped up with one more read, and any bytes that read cannot
                // supply are set to zero so the row keeps its full length.
                byte[] padding = new byte[DecodeBuffer.Length - length];

                int paddingRead = source.Read(
                                padding,
                                0,
                                padding.Length);

                for (int position = length ; position < DecodeBuffer.Length ; position++) {
                    if (paddingRead > (position - length)) {
                        DecodeBuffer[position] = padding[position - length];
                    } else {
                        DecodeBuffer[position] = 0;
                    }
                }

                length = DecodeBuffer.Length;
            }

            //***
            // undo the PNG filter for each byte of the scan line
            //***
            for (int i = 0 ; i < length ; i++) {
                if (filterType == PngNone) {
                    //***
                    // none
                    // data stays the same as read
                    //***
                } else if (filterType == PngSub) {
                    //***
                    // sub  
                    //***
                    if ((i - bytesPerPixel) >= 0) {
                        // Sub adds the restored byte one pixel to the left; the first pixel's
                        // bytes stay as read.
                        DecodeBuffer[i] += DecodeBuffer[i - bytesPerPixel];
                    }
                } else if (filterType == PngUp) {
                    //***
                    // up
                    //***
                    DecodeBuffer[i] += previousRow[i];
                } else if (filterType == PngAverage) {
                    //***
                    // average
                    //***       
                    int left = 0; //X

                    if ((i - bytesPerPixel) >= 0) {
                        left = DecodeBuffer[i - bytesPerPixel] & 0xff;
                    }

                    int above = 0; //B

                    if (previousRow != null) {
                        above = previousRow[i] & 0xff;
                    }

                    int sum = left + above;

                    // Average uses the floor of the mean of left and above, e.g. left 200 and
                    // above 101 give 150.
                    byte average = (byte)((sum >> 1) & 0xff);

                    DecodeBuffer[i] += average;
                } else if (filterType == PngPaeth) {
                    //***
                    // Paeth
                    //***
                    int left = 0; //X

                    if ((i - bytesPerPixel) >= 0) {
                        left = DecodeBuffer[i - bytesPerPixel] & 0xff;
                    }

                    int above = 0; //B

                    if (previousRow != null) above = previousRow[i] & 0xff;

                    int upperLeft = 0; //C

                    if (((i - bytesPerPixel) >= 0) && (previousRow != null)) {
                        upperLeft = previousRow[i - bytesPerPixel] & 0xff;
                    }

                    int estimate = (left + above) - upperLeft;
                    int pa = Math.Abs(estimate - left); //localA
                    int pb = Math.Abs(estimate - above); //localB
                    int pc = Math.Abs(estimate - upperLeft); //localC

                    // Paeth picks whichever of left, above and upper-left is closest to left +
                    // above − upper-left, ties going to left, then above; e.g. left 10, above 20,
                    // upper-left 15 give estimate 15 and distances 5, 5, 0, so upper-left wins.
                    int nearest = ((pa <= pb) && (pa <= pc)) ? left : (pb <= pc) ? above : upperLeft;

                    DecodeBuffer[i] += (byte)(nearest & 0xff);
                }
            }

            return length;
        }

        // Any predictor outside the handled ranges is reported as end of data.
        return -1;
    }

    //*************************************************************************
    // Read Methods
    //*************************************************************************

    private int ReadRow() {
        // One Read may fill only part of the row; only the PNG path tops up a short row, while the
        // other paths return the short count.
        return source.Read(
                        DecodeBuffer,
                        0,
                        DecodeBuffer.Length);
    }

    //*******************************************************************
    // Validation Methods
    //*******************************************************************

    private void SetPredictor(int value) {
        // Anything outside the eight known values falls back to 1, no prediction.
        if (value == PredictorNone ||
            value == PredictorTiff ||
            value == PngNone ||
            value == PngSub ||
            value == PngUp ||
            value == PngAverage ||
            value == PngPaeth ||
            value == PngOptimum
        ) {
            predictor = value;

            return;
        }

        predictor = PredictorNone;
    }

    private void SetBitsPerComponent(int value) {
        if (value == 1 ||
            value == 2 ||
            value == 4 ||
            value == 8 ||
            value == 16
        ) {
            bitsPerComponent = value;

            return;
        }

        // Unsupported depths such as 3 or 12 fall back to 8.
        bitsPerComponent = 8;
    }

    private void SetColors(int value) {
        if (value >= 1 && value <= 4) {
            colors = value;

            return;
        }

        // Color counts outside 1–4 fall back to 1.
        colors = 1;
    }

    //*******************************************************************
    // Helper Methods
    //*******************************************************************

    private static int BitsToBytes(int bits) {
        int bytes = bits / 8;

        // Partial bytes count as a whole byte, so 12 bits give 2 bytes.
        if (bits % 8 > 0) {
            bytes++;
        }

        return bytes;
    }
}
