/*
 * Holds a PDF name and writes it as a slash followed by its UTF-8 bytes, with some bytes escaped
 * as #XX hex pairs. It is always a direct object: Index stays -1 and Bind registers nothing.
 */
using System.IO;
using System.Text;

internal class PdfName2 : IChainNode {
    private readonly string value;

    public int Index {
        get { return -1; }
        set { }
    }

    public PdfName2(string name) => value = name;

    public string GetValue() { return value; }

    public void Subscribe(WriteContext common) { WriteName(common.output, value); }

    public IChainNode Clone() { return new PdfName2(value); }

    public override string ToString() {
        return value;
    }

    public void Bind(CrossRefBuilder common) {
    }

    public static void WriteName(Stream outStream, string name) {
        outStream.WriteByte((byte) '/');
        byte[] bytes = Encoding.UTF8.GetBytes(name);
        int length = bytes.Length;
        for (int i = 0; i < length; i++) {
            // Bytes below 33, the '#' byte (35) and delimiters are escaped, so a space (32) splits
            // into high 2 and low 0 and becomes #20.
            if (bytes[i] < 33 || bytes[i] == 35 || PdfParser.IsDelimiter(bytes[i])) {
                outStream.WriteByte((byte) '#');
                byte high = (byte) (bytes[i] / 16);
                byte low = (byte) (bytes[i] - high * 16);
                // Adding 48 turns 0-9 into digit characters and adding 55 turns 10-15 into A-F, so
                // 47 is written as 2F.
                high += high < 10
                    ? (byte) 48
                    : (byte) 55;
                low += low < 10
                    ? (byte) 48
                    : (byte) 55;
                outStream.WriteByte(high);
                outStream.WriteByte(low);
            } else {
                outStream.WriteByte(bytes[i]);
            }
        }
    }
}
