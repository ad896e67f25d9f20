/*
 * Turns bytes into hexadecimal text ending in '>' and parses such text back, working byte by byte
 * through MemoryStreams and handing each two-digit string to PdfValueParser.
 */
using System;
using System.IO;

internal class AsciiHexDecoder
{
    /// <summary>
    /// Each byte becomes two uppercase hex digits, and the first two bytes PdfValueParser.gpa
    /// returns for them are written; the outer loop body runs once and appends '&gt;'.
    /// </summary>
    public static byte[] EncodeHex(byte[] input)
    {
        MemoryStream inputStream = new MemoryStream(input);

        MemoryStream output = new MemoryStream();

        inputStream.Seek(0, SeekOrigin.Begin);

        while (true)
        {
            int current;
            string hex = "";
            byte[] hexBytes = null;

            while ((current = inputStream.ReadByte()) != -1)
            {
                hex = ((byte)current).ToString("X2");
                hexBytes = PdfValueParser.gpa(hex);
                output.Write(hexBytes, 0, 2);
            }

            inputStream.Close();

            output.WriteByte(Convert.ToByte('>'));

            break;
        }

        return output.ToArray();
    }

    /// <summary>
    /// Digits gather in hex and go to PdfValueParser.gon in pairs; spaces, CR and LF are skipped,
    /// but a tab or any other character counts as a digit.
    /// </summary>
    public static byte[] DecodeHex(byte[] input)
    {
        MemoryStream output = new MemoryStream();
        MemoryStream inputStream = new MemoryStream(input);

        inputStream.Seek(0, SeekOrigin.Begin);

        string hex = "";
        char current = ' ';
        bool isCompleted = false;

        while (inputStream.Position < inputStream.Length && !isCompleted)
        {
            current = Convert.ToChar(inputStream.ReadByte());

            switch (current)
            {
                case ' ':
                case '\r':
                case '\n':
                    break;
                default:
                    // A pending single digit is padded with '0', so "A>" reads as "A0"; without
                    // '>', an odd last digit is dropped.
                    if (current == '>')
                    {
                        if (hex.Length == 1)
                            hex += "0";

                        isCompleted = true;
                    }
                    else
                        hex += current.ToString();

                    break;
            }

            if (hex.Length == 2)
            {
                output.WriteByte((byte)PdfValueParser.gon(hex));

                hex = "";
            }
        }

        inputStream.Close();

        return output.ToArray();
    }
}
