/*
 * Expands run-length encoded bytes on demand. A header byte below 128 announces header + 1 literal
 * bytes copied from the source, a header above 128 announces 257 − header copies of the single
 * byte that follows, and 128 or the end of input ends the data. runLength and isRepeat carry a run
 * across calls, so Read and ReadByte can be mixed and a run may be split over several reads. Once
 * finished is set, every later call reports end.
 */
using System.IO;







internal class RunLengthDecodeStream : BaseStreamFilter {
    private readonly System.IO.Stream source;

    private bool finished;

    private int runLength;

    private byte repeatValue;
    private bool isRepeat;

    //*******************************************************************
    // Constructors
    //*******************************************************************

    internal RunLengthDecodeStream(
            System.IO.Stream stream) {
        source = stream;

        finished = false;
        runLength = 0;

        repeatValue = 0;
        isRepeat = false;
    }

    //*******************************************************************
    // Stream Methods
    //*******************************************************************

    public override int Read(
            byte[] buffer,
            int offset,
            int count) {
        if (finished) return 0;

        int total = 0;

        while (total < count) {
            if (IsRunExhausted()) {
                if (!ReadRunHeader()) {
                    return total;
                }
            }

            // total takes the whole run first; if that overshoots count, the run only partly fits
            // and the else branch copies just what is left.
            total += runLength;

            if (total <= count) {
                if (isRepeat) {
                    for (int i = 0 ; i < runLength ; i++) {
                        buffer[offset + i] = repeatValue;
                    }
                } else {
                    int read = source.Read(buffer, offset, runLength);

                    if (read != runLength) {
                        // A short literal read ends decoding, and the count is corrected to the
                        // bytes really copied.
                        total = total - runLength + read;
                        finished = true;

                        return total;
                    }
                }

                offset += runLength;
                runLength = 0;
            } else {
                // Because total already includes runLength, this equals count minus the bytes
                // already written: count 10 with 6 written and a 7-byte run gives total 13 and
                // part 4.
                int part = (runLength - total + count);

                if (isRepeat) {
                    for (int i = 0 ; i < part ; i++) {
                        buffer[offset + i] = repeatValue;
                    }
                } else {
                    int read = source.Read(buffer, offset, part);

                    if (read != part) {
                        finished = true;

                        return count - (part - read);
                    }
                }

                total = count;
                // The unused rest of the run stays in runLength for the next call.
                runLength -= part;
            }
        }

        return total;
    }

    public override int ReadByte() {
        if (finished) return -1;

        if (IsRunExhausted()) {
            if (!ReadRunHeader()) {
                return -1;
            }
        }

        runLength -= 1;

        if (isRepeat) {
            return repeatValue;
        }

        return source.ReadByte();
    }

    //*******************************************************************
    // Helper Methods
    //*******************************************************************

    private bool IsRunExhausted() {
        return (runLength == 0);
    }

    private bool ReadRunHeader() {
        int header = source.ReadByte();

        if (header == -1 || header == 128) {
            finished = true;

            return false;
        }

        if (header < 128) {
            runLength = header + 1;
            isRepeat = false;

            return true;
        }

        // E.g. header 255 gives a run of 2 and header 129 a run of 128.
        runLength = 257 - header;

        int value = source.ReadByte();

        if (value == -1) {
            runLength = 0;

            return false;
        }

        isRepeat = true;
        repeatValue = (byte)value;

        return true;
    }
}
