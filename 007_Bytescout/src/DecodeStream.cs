/*
 * Chains decoding filters over a source stream. LZW codes are always expanded first, and a PNG
 * predictor stage is stacked on top unless Predictor is 1. Read and ReadByte just forward to
 * whichever stage is outermost.
 */
using System.IO;









internal class DecodeStream : BaseStreamFilter {
    private readonly System.IO.Stream source;

    //*******************************************************************
    // Constructors
    //*******************************************************************

    internal DecodeStream(
            System.IO.Stream stream,
            PredictorParameters predictorParameters,
            LzwParameters lzwParameters) {
        source = new LzwDecodeStream(stream, lzwParameters.EarlyChange);

        // Predictor 1 means no prediction, so the plain LZW output is what callers read.
        if (predictorParameters.Predictor == 1) return;

        source = new PngPredictorStream(
                source,
                predictorParameters);
    }

    //*******************************************************************
    // Stream Methods
    //*******************************************************************

    public override int Read(byte[] buffer, int offset, int count) {
        return source.Read(buffer, offset, count);
    }

    public override int ReadByte() {
        return source.ReadByte();
    }
}
