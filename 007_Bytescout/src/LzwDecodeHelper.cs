/*
 * Fully decodes an LZW-compressed stream into memory. Predictor and early-change settings are read
 * from the parameter dictionary and used to build a DecodeStream, whose output is copied in
 * 4096-byte chunks until a Read returns zero.
 */
using System.IO;







internal static class LzwDecodeHelper {
    //*******************************************************************
    // Entry Point Methods
    //******************************************************************* 

    //*******************************************************************
    // Decode
    //*******************************************************************

    public static System.IO.MemoryStream DecodeLzwToMemory(
            System.IO.Stream stream,
            PdfDictionary2 parameters
    ) {
        System.IO.MemoryStream output = new System.IO.MemoryStream();

        PredictorParameters predictorParameters = new PredictorParameters(parameters);
        LzwParameters lzwParameters = new LzwParameters(parameters);

        DecodeStream decoder = new DecodeStream(stream, predictorParameters, lzwParameters);

        byte[] buffer = new byte[4096];

        int read;

        while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0) {
            output.Write(buffer, 0, read);
        }

        // The stream's position is left at the end of the written data, so a caller must rewind it
        // before reading.
        return output;
    }
}
