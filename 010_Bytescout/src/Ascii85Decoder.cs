/*
 * Converts byte arrays to and from ASCII base-85 text through two static entry points, each
 * building a single-use instance around the input array. Encoding packs every four input bytes
 * big-endian into frameValue and writes five characters from '!' upward, or 'z' for an all-zero
 * frame, with AddChar breaking lines. A short final frame is zero-padded and cut to one more
 * character than it has bytes. Decoding reads up to the first '~', turns each five digits back
 * into four bytes and rounds up a short final group.
 */
using System;
using System.IO;

namespace PDFCore.CompressionCodecs
{
internal class ASCII85Codec
{
    /// <summary>
    /// 85 ^ 4, 85 ^ 3, 85 ^ 2, 85 ^ 1, 85 ^ 0
    /// </summary>
    private uint[] maxFrameValues = { 52200625, 614125, 7225, 85, 1 };
    private const int asciiOffset = 33;
    /// <summary>
    /// AddChar writes '\n' once this many characters are on a line; zero or less turns wrapping
    /// off.
    /// </summary>
    private int countAsciiInLine = 65;

    private byte[] originalBuffer;
    /// <summary>
    /// buffer for store current set of 5 ASCII chars
    /// </summary>
    private byte[] frameBuffer = new byte[5];

    /// <summary>
    /// buffer for store one frame of original bytes
    /// </summary>
    private byte[] originalFrame = new byte[4];

    /// <summary>
    /// value of the current frame of original bytes
    /// </summary>
    private uint frameValue = 0;

    /// <summary>
    /// counter number of symbols in current line, neccessary for insert \n in ascii85encode
    /// </summary>
    private int lineCounter = 0;

    public static byte[] Encode(byte[] input)
    {
        ASCII85Codec asciiFilter = new ASCII85Codec(input);
        return asciiFilter.AsciiEncode();
    }
    private ASCII85Codec(byte[] input)
    {
        this.originalBuffer = input;
    }

    /// <summary>
    /// Up to three pending bytes sit in frameValue, shifted into bits 31..8 by position, and every
    /// fourth byte is OR-ed into bits 7..0 before the frame is written; input 01 02 03 04 gives
    /// 0x01020304 = 16909060, written as "!&lt;N?+".
    /// </summary>
    private byte[] AsciiEncode()
    {
        MemoryStream result = new MemoryStream();

        lineCounter = 0;
        int originalFramePosition = 0;
        frameValue = 0;

        for (int originalIndex = 0; originalIndex < originalBuffer.Length; originalIndex++)
        {
            // Position 3 is a frame's last byte, so the frame is now complete and the position
            // returns to 0.
            if (originalFramePosition >= originalFrame.Length - 1)
            {
                frameValue |= originalBuffer[originalIndex];

                // Only full zero frames become 'z'; a zero tail goes through FlushOriginalBuffer
                // as '!' characters.
                if (frameValue == 0)
                {
                    AddChar(result, 'z');
                }
                else
                {
                    FlushAsciiBuffer(result);
                }
                frameValue = 0;

                originalFramePosition = 0;
            }
            else
            {
                frameValue |= (uint)originalBuffer[originalIndex] << (24 - originalFramePosition * 8);
                originalFramePosition++;
            }
        }
        // One to three leftover bytes sit in the high bits with zeros below; writing position + 1
        // leading characters, two for one byte, keeps enough digits to restore them.
        if (originalFramePosition > 0)
        {
            FlushOriginalBuffer(originalFramePosition + 1, result);
        }
        return result.ToArray();
    }
    private void FlushAsciiBuffer(MemoryStream bufferResult)
    {
        FlushOriginalBuffer(frameBuffer.Length, bufferResult);
    }

    /// <summary>
    /// Digits come off the least significant end, each offset by 33 into '!'..'u'; since 85^5
    /// exceeds 2^32, five divisions leave frameValue at 0, and only the first bufferPosition
    /// characters are written.
    /// </summary>
    private void FlushOriginalBuffer(int bufferPosition, MemoryStream bufferResult)
    {
        for (int i = frameBuffer.Length - 1; i >= 0; --i)
        {
            frameBuffer[i] = (byte)(frameValue % 85 + asciiOffset);
            frameValue /= 85;
        }
        for (int i = 0; i < bufferPosition; i++)
        {
            char frameBufferChar = (char)frameBuffer[i];
            AddChar(bufferResult, frameBufferChar);
        }
    }
    private void AddChar(MemoryStream bufferResult, char frameBufferChar)
    {
        bufferResult.WriteByte(Convert.ToByte(frameBufferChar));
        lineCounter++;
        if (countAsciiInLine > 0 && lineCounter >= countAsciiInLine)
        {
            lineCounter = 0;
            bufferResult.WriteByte(Convert.ToByte('\n'));
        }
    }

    public static byte[] Decode(byte[] input)
    {
        ASCII85Codec asciiFilter = new ASCII85Codec(input);
        return asciiFilter.AsciiDecode();
    }
    /// <summary>
    /// Whitespace and NUL are skipped anywhere, even inside a group, and the first '~' ends the
    /// scan whatever follows it.
    /// </summary>
    private byte[] AsciiDecode()
    {
        MemoryStream dataBuffer = new MemoryStream();
        int tuplePosition = 0;
        int[] tuple = new int[5];
        int value;

        for (int index = 0; index < originalBuffer.Length; index++)
        {
            int currentCharacter = originalBuffer[index] & 255;

            if (currentCharacter == '~')
                break;

            switch ((char)currentCharacter)
            {
                case '\0':
                case ' ':
                case '\n':
                case '\r':
                case '\t':
                case '\f':
                    break;
                default:
                    // 'z' means four zero bytes only at a group boundary; inside a group it lies
                    // above 'u' and reaches the exception below.
                    if (currentCharacter == 'z' && tuplePosition == 0)
                    {
                        dataBuffer.WriteByte(0);
                        dataBuffer.WriteByte(0);
                        dataBuffer.WriteByte(0);
                        dataBuffer.WriteByte(0);
                    }
                    else
                    {
                        if (currentCharacter < 33 || currentCharacter > 117)
                            throw new Exception("Invalid character for ASCII85decode");

                        tuple[tuplePosition] = currentCharacter - asciiOffset;
                        tuplePosition++;

                        if (tuplePosition == 5)
                        {
                            tuplePosition = 0;
                            // Five digits can reach 85^5 - 1, beyond int range; in C#'s default
                            // unchecked arithmetic the sum wraps, but the byte casts keep the low
                            // 32 bits, so "s8W-!" still yields FF FF FF FF.
                            int frame = 0;
                            for (int i = 0; i < 5; i++)
                                frame = frame * 85 + tuple[i];

                            dataBuffer.WriteByte((byte)(frame >> 24));
                            dataBuffer.WriteByte((byte)(frame >> 16));
                            dataBuffer.WriteByte((byte)(frame >> 8));
                            dataBuffer.WriteByte((byte)frame);
                        }
                    }
                    break;
            }
        }

        value = 0;
        // A final group of n digits, 2 to 4, yields n - 1 bytes: the constant added for missing
        // digits rounds the truncated value back up within the original leading bytes, and a lone
        // leftover digit yields nothing.
        if (tuplePosition == 2)
        {
            value = tuple[0] * 85 * 85 * 85 * 85 + tuple[1] * 85 * 85 * 85 + 614125 + 7225 + 85;
            dataBuffer.WriteByte((byte)(value >> 24));
        }
        else if (tuplePosition == 3)
        {
            value = tuple[0] * 85 * 85 * 85 * 85 + tuple[1] * 85 * 85 * 85 + tuple[2] * 85 * 85 + 7225 + 85;
            dataBuffer.WriteByte((byte)(value >> 24));
            dataBuffer.WriteByte((byte)(value >> 16));
        }
        else if (tuplePosition == 4)
        {
            value = tuple[0] * 85 * 85 * 85 * 85 + tuple[1] * 85 * 85 * 85 + tuple[2] * 85 * 85 + tuple[3] * 85 + 85;
            dataBuffer.WriteByte((byte)(value >> 24));
            dataBuffer.WriteByte((byte)(value >> 16));
            dataBuffer.WriteByte((byte)(value >> 8));
        }
        return dataBuffer.ToArray();
    }
}
}
