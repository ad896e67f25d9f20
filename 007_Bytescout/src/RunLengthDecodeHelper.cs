/*
 * Decodes a run-length encoded stream wholly into memory by pulling 4096-byte chunks from a
 * RunLengthDecodeStream until a Read returns zero.
 */
using System.IO;








internal class RunLengthDecodeHelper {
    //*******************************************************************
    // Entry Point Methods
    //******************************************************************* 

    //*******************************************************************
    // Decode
    //*******************************************************************

    public static System.IO.MemoryStream DecodeRunLengthToMemory(
            System.IO.Stream stream) {
        System.IO.MemoryStream output = new System.IO.MemoryStream();

        RunLengthDecodeStream decoder = new RunLengthDecodeStream(stream);

        byte[] buffer = new byte[4096];

        int read;

        while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0) {
            output.Write(buffer, 0, read);
        }

        // The stream's position is left at the end of the written data; rewind it before reading.
        return output;
    }
}
