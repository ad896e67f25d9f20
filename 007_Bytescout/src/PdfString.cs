/*
 * Stores a PDF string as raw bytes and writes it as a hex string or as a parenthesized literal
 * with escapes, encrypting first when the context has an encryptor. Text is stored as UTF-16
 * big-endian behind a 254, 255 byte order mark, and GetText reverses this when the mark is
 * present, using ByteStringConverter otherwise.
 */
using System;
using System.IO;
using System.Text;

internal class PdfString : IChainNode {
    private readonly byte[] data;

    private readonly bool hexForm;

    public int Index {
        get { return -1; }
        set { }
    }

    public PdfString(byte[] data, bool forced) {
        this.data = data;
        hexForm = forced;
    }

    public PdfString(string str, bool forced = false) {
        // Two bytes per char plus two for the mark: "A" becomes 254, 255, 0, 65.
        data = new byte[str.Length * 2 + 2];
        data[0] = 254;
        data[1] = byte.MaxValue;
        Encoding.BigEndianUnicode.GetBytes(str, 0, str.Length, data, 2);
        hexForm = forced;
    }

    public void Subscribe(WriteContext common) {
        System.IO.Stream output = common.output;
        byte[] array = data;
        int length = data.Length;
        if (common.encryptor != null) {
            // The shared stringBuffer is cleared and reused; the WriteContext constructor leaves
            // it null, so it must be set whenever an encryptor is.
            MemoryStream memoryStream = common.stringBuffer;
            memoryStream.SetLength(0L);
            common.encryptor.ComputeObjectKey(common.objectNumber, common.generation, ToggleState.String);
            common.encryptor.EncryptStreamForObject(data, 0, data.Length, memoryStream, ToggleState.String);
            // The backing array can be longer than its content, so the length comes from the
            // stream.
            length = (int) memoryStream.Length;
            array = memoryStream.GetBuffer();
        }

        if (hexForm) WriteHex(output, array, 0, length);
        else WriteLiteral(output, array, 0, length);
    }

    public IChainNode Clone() { return new PdfString(data, hexForm); }

    public byte[] GetBytes() { return data; }

    public string GetText() {
        int length = data.Length;
        bool hasByteOrderMark = length >= 2 && data[0] == 254 && data[1] == byte.MaxValue;
        if (hasByteOrderMark) return Encoding.BigEndianUnicode.GetString(data, 2, data.Length - 2);
        return ByteStringConverter.ToText(data);
    }

    public override string ToString() {
        return GetText();
    }

    public void Bind(CrossRefBuilder common) {
    }

    private void WriteLiteral(Stream outStream, byte[] enc, int start, int length) {
        outStream.WriteByte((byte) '(');
        for (int i = start; i < length; i++) {
            // Parentheses and backslash get a backslash prefix, and CR and LF become \r and \n, so
            // a(b is written as (a\(b).
            if (enc[i] == '(' ||
                enc[i] == ')' ||
                enc[i] == '\\' ||
                enc[i] == '\r' ||
                enc[i] == '\n') {
                outStream.WriteByte((byte) '\\');
            }

            if (enc[i] == '\r')
                outStream.WriteByte((byte) 'r');
            else if (enc[i] == '\n')
                outStream.WriteByte((byte) 'n');
            else outStream.WriteByte(enc[i]);
        }

        outStream.WriteByte((byte) ')');
    }

    private void WriteHex(Stream outStream, byte[] enc, int start, int length) {
        outStream.WriteByte((byte) '<');
        for (int i = start; i < length; i++) {
            // Each byte becomes two uppercase hex digits, so 254 is written as FE.
            byte high = (byte) (enc[i] / 16);
            byte low = (byte) (enc[i] - high * 16);
            high += high < 10
                ? (byte) 48
                : (byte) 55;
            low += low < 10
                ? (byte) 48
                : (byte) 55;
            outStream.WriteByte(high);
            outStream.WriteByte(low);
        }

        outStream.WriteByte((byte) '>');
    }
}
