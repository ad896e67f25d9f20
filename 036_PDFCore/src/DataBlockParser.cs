/*
 * Turns a codeword stream into a list of Annotation2 segments, and checks bit-packed data blocks
 * against a CRC. ParseSegments walks the codewords with one shared position index and dispatches
 * on the codeword at that index. Each SegmentReaders call gets the index by reference and advances
 * it itself. BuildDataSegments unpacks a bit run into bytes for its mode and recomputes the CRC
 * with the nested helper, which folds a per-mode prefix into the checked bytes. It returns null on
 * any failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

internal class DataBlockParser {
    private class Crc16Helper {
        /// <summary>
        /// Maps each of the six listed EncodingMode values to a prefix whose high byte is 1 to 6
        /// and whose low byte is 0, so the mode takes part in the checksum; for example, Mixed
        /// gives 1024, which becomes bytes 4 and 0.
        /// </summary>
        private static readonly Hashtable modePrefixes;

        static Crc16Helper() {
            modePrefixes = new Hashtable();
            modePrefixes.Add(EncodingMode.Numeric, 256);
            modePrefixes.Add(EncodingMode.Alphanumeric, 512);
            modePrefixes.Add(EncodingMode.Punctuation, 768);
            modePrefixes.Add(EncodingMode.Mixed, 1024);
            modePrefixes.Add(EncodingMode.Ascii, 1280);
            modePrefixes.Add(EncodingMode.Byte, 1536);
        }

        public static ushort ComputeCrc16(EncodingMode mode, byte[] data) {
            byte[] buffer = new byte[data.Length + 2];
            int prefix = (int)modePrefixes[mode];
            buffer[0] = (byte)(prefix / 256);
            buffer[1] = (byte)(prefix % 256);
            Array.Copy(data, 0, buffer, 2, data.Length);
            buffer = ArrayUtil.Reverse(buffer);
            // Shifts each byte in most significant bit first and applies the feedback constant
            // 4129 whenever bit 15 of crc XOR the incoming bit is set. crc is a uint, so bits
            // above 15 pile up, but only bit 15 is tested and only the low 16 bits are read
            // afterwards.
            uint crc = 0u;
            for (int index = 0; index < buffer.Length; index++) {
                uint value = (uint)buffer[index] << 8;
                for (int bit = 0; bit < 8; bit++) {
                    if (((crc ^ value) & 32768u) != 0u) {
                        crc = crc << 1 ^ 4129u;
                    } else {
                        crc <<= 1;
                    }
                    value <<= 1;
                }
            }
            // Mirrors the low 16 bits: bit 0 of crc becomes bit 15 of the result, so a crc of
            // 0x0001 returns 0x8000.
            ushort result = 0;
            for (int bit = 0; bit < 16; bit++) {
                if ((crc & (1u << bit)) != 0u) {
                    result = (ushort)(result | 1 << 15 - bit);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Returns the segments found before codeword 129 or the end of the array, in order; an empty
    /// array yields an empty result. Because every reader leaves position just past what it
    /// consumed, this loop steps over only the single mode codeword itself.
    /// </summary>
    public static Annotation2[] ParseSegments(int[] codewords, Encoding encoding) {
        int position = 0;
        ArrayList segments = new ArrayList();
        bool finished = false;
        while (position < codewords.Length && !finished) {
            int codeword = codewords[position];
            // Values below 230 other than 129, plus 235, go to ReadAscii without being stepped
            // over here, because that reader consumes them itself.
            if (codeword < 230 && codeword != 129 || codeword == 235) {
                Annotation2[] ascii = SegmentReaders.ReadAscii(codewords, ref position);
                if (ascii.Length != 0) {
                    segments.AddRange(ascii);
                }
                continue;
            }
            switch (codeword) {
            case 129:
                // 129 ends the loop without advancing, so any codewords after it are ignored.
                finished = true;
                break;
            case 230:
                position++;
                Annotation2[] c40 = SegmentReaders.ReadTriplets(codewords, ref position, SegmentReaders.C40Set);
                if (c40.Length != 0) {
                    segments.AddRange(c40);
                }
                break;
            case 231:
                position++;
                Annotation2[] base256 = SegmentReaders.ReadBase256(codewords, ref position, encoding);
                if (base256.Length != 0) {
                    segments.AddRange(base256);
                }
                break;
            case 238:
                position++;
                Annotation2[] x12 = SegmentReaders.ReadX12(codewords, ref position);
                if (x12.Length != 0) {
                    segments.AddRange(x12);
                }
                break;
            case 239:
                position++;
                Annotation2[] text = SegmentReaders.ReadTriplets(codewords, ref position, SegmentReaders.TextSet);
                if (text.Length != 0) {
                    segments.AddRange(text);
                }
                break;
            case 240:
                position++;
                Annotation2[] edifact = SegmentReaders.ReadEdifact(codewords, ref position);
                if (edifact.Length != 0) {
                    segments.AddRange(edifact);
                }
                break;
            case 242:
                position++;
                segments.Add(SegmentReaders.ReadSpecial(codewords, ref position));
                break;
            case 232:
                position++;
                segments.Add(new ExtendedChannelSegment());
                break;
            case 233:
                position++;
                segments.Add(SegmentReaders.ReadAppend(codewords, ref position));
                break;
            case 234:
                position++;
                segments.Add(new TerminatorSegment());
                break;
            case 236:
                position++;
                segments.Add(new Fnc1FirstSegment());
                break;
            case 237:
                position++;
                segments.Add(new Fnc1SecondSegment());
                break;
            default:
                // Codewords with no case, which are 241 and anything above 242, are skipped one at
                // a time.
                position++;
                break;
            }
        }
        Annotation2[] result = new Annotation2[segments.Count];
        segments.CopyTo(result);
        return result;
    }

    /// <summary>
    /// Returns a one-element array, or null when unpacking fails or the recomputed CRC differs from
    /// checksum. Byte-mode data becomes a TextChunk decoded with encoding; every other accepted
    /// mode is wrapped unchanged in a ByteSegment.
    /// </summary>
    public static Annotation2[] BuildDataSegments(BitArray bits, int count, EncodingMode mode, ushort checksum, Encoding encoding) {
        byte[] data;
        switch (mode) {
        case EncodingMode.Byte:
            data = Unpack(bits, count, 8);
            break;
        case EncodingMode.Ascii:
            data = Unpack(bits, count, 7);
            break;
        case EncodingMode.Numeric:
        case EncodingMode.Alphanumeric:
        case EncodingMode.Punctuation:
        case EncodingMode.Mixed:
            data = SegmentReaders.ReadBits(bits, count, mode);
            break;
        default:
            data = new byte[0];
            break;
        }
        if (data == null) {
            return null;
        }
        ushort computed = Crc16Helper.ComputeCrc16(mode, data);
        if (computed != checksum) {
            return null;
        }
        if (mode != EncodingMode.Byte) {
            return new Annotation2[] { new ByteSegment(data) };
        }
        return new Annotation2[] { new TextChunk(data, encoding) };
    }

    /// <summary>
    /// Reads count values of bitsPerValue bits each, in order from index 0, and sets bit n of a
    /// value from the nth bit read. With 7 bits, true, then five false, then true yields 1 + 64 =
    /// 65. Returns null if bits is shorter than count times bitsPerValue; a count of 0 yields an
    /// empty array.
    /// </summary>
    private static byte[] Unpack(BitArray bits, int count, int bitsPerValue) {
        if (bits.Length < count * bitsPerValue) {
            return null;
        }
        byte[] result = new byte[count];
        int index = 0;
        for (int value = 0; value < count; value++) {
            for (int bit = 0; bit < bitsPerValue; bit++) {
                if (bits[index++]) {
                    result[value] = (byte)(result[value] | 1 << bit);
                }
            }
        }
        return result;
    }
}
