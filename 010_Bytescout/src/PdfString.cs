/*
 * Holds a PDF string as raw bytes and writes it either as a parenthesized literal or as an
 * angle-bracketed hex string. Text input is stored as UTF-16 big-endian after a 254,255 byte-order
 * mark, which DecodeText checks to choose its decoder. When the context's amvl is set, Write first
 * passes the bytes through it into the shared amvj buffer, then emits them to amvk.
 */
using System.IO;
using System.Text;

internal class PdfString : PdfObject
{
    private readonly byte[] _bytes;
    private readonly bool _forceBinary;

    public int ObjectNumber
    {
        // Always reports -1, and any assigned value is discarded.
        get => -1;
        set
        {
        }
    }


    /// <summary>初始化一個<see cref="PdfString"/>實例，根據給定的位元組值。 </summary>
    /// <param name="bytes">The raw bytes.</param>
    /// <param name="forceBinary">若為<c>true</c>則會強制轉換不能使用文字型式</param>
    public PdfString(byte[] bytes, bool forceBinary)
    {
        _bytes = bytes;
        _forceBinary = forceBinary;
    }


    /// <summary>初始化一個<see cref="PdfString"/>實例，根據給定的文字值。 </summary>
    /// <param name="text">The text.</param>
    /// <param name="forceBinary">若為<c>true</c>則會強制轉換不能使用文字型式</param>
    public PdfString(string text, bool forceBinary = false)
    {
        // Uses two bytes per UTF-16 code unit plus two for the mark, so "AB" gives 6 bytes: 254
        // 255 0 65 0 66.
        _bytes = new byte[text.Length * 2 + 2];
        _bytes[0] = 254;
        _bytes[1] = 255;
        Encoding.BigEndianUnicode.GetBytes(text, 0, text.Length, _bytes, 2);
        _forceBinary = forceBinary;
    }


    public void Write(crz context)
    {
        byte[] data = _bytes;
        int length = _bytes.Length;
        if (context.amvl != null)
        {
            context.amvl.ajgl(context.amvm, context.amvn, default(cjl));
            MemoryStream memoryStream = context.amvj;
            // The buffer is shared through the context, so it is emptied before each use.
            memoryStream.SetLength(0L);
            context.amvl.ajgi(_bytes, 0, _bytes.Length, memoryStream, default(cjl));
            // GetBuffer can return an array longer than the written data, so the length is taken
            // from the stream instead.
            length = (int)memoryStream.Length;
            data = memoryStream.GetBuffer();
        }
        if (_forceBinary)
        {
            WriteHex(context.amvk, data, 0, length);
            return;
        }
        WriteLiteral(context.amvk, data, 0, length);
    }


    public PdfObject Clone()
    {
        // The new instance shares this byte array rather than copying it.
        return new PdfString(_bytes, _forceBinary);
    }


    public byte[] GetBytes()
    {
        return _bytes;
    }


    public string DecodeText()
    {
        if (_bytes.Length >= 2 && _bytes[0] == 254 && _bytes[1] == 255)
        {
            return Encoding.BigEndianUnicode.GetString(_bytes, 2, _bytes.Length - 2);
        }
        return ByteDecoder.ajjz(_bytes);
    }


    public override string ToString()
    {
        return DecodeText();
    }


    public void Accept(SaveState state)
    {
    }


    private void WriteLiteral(Stream stream, byte[] data, int start, int end)
    {
        stream.WriteByte((byte)'(');
        for (int i = start; i < end; i++)
        {
            byte value = data[i];
            // Parentheses and backslash are escaped as they are, while CR and LF become the
            // two-character sequences \r and \n, so byte 10 writes a backslash and then 'n'.
            if (value == '(' || value == ')' || value == '\\' || value == 13 || value == 10)
            {
                stream.WriteByte((byte)'\\');
            }
            if (value == 13)
            {
                stream.WriteByte((byte)'r');
            }
            else if (value == 10)
            {
                stream.WriteByte((byte)'n');
            }
            else
            {
                stream.WriteByte(value);
            }
        }
        stream.WriteByte((byte)')');
    }


    private void WriteHex(Stream stream, byte[] data, int start, int end)
    {
        stream.WriteByte((byte)'<');
        for (int i = start; i < end; i++)
        {
            // Splits each byte into uppercase hex digits: 175 gives high 10 and low 15, which are
            // written as 'A' (55+10) and 'F' (55+15).
            byte high = (byte)(data[i] / 16);
            byte low = (byte)(data[i] - high * 16);
            high = high < 10 ? (byte)(high + 48) : (byte)(55 + high);
            low = low < 10 ? (byte)(low + 48) : (byte)(55 + low);
            stream.WriteByte(high);
            stream.WriteByte(low);
        }
        stream.WriteByte((byte)'>');
    }
}
