/*
 * Decodes an inline array constant into a two-dimensional object grid and its display text. The
 * parse constructor only reserves the eight-byte token. ReadArray must be called afterwards with
 * the start of the array's trailing data, and only then do GetValue, ToString and EncodedSize have
 * content. Each element is a type byte followed by its payload, usually eight bytes, and the
 * separators in the text depend on the culture passed in.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet.Constants;

class ArrayPtg : ValuePtgBase
{
    /// <summary>
    /// startOffset is where ReadArray began reading, and encodedSize is how many bytes it consumed.
    /// </summary>
    private ushort startOffset, encodedSize;
    private string text;
    private object[,] values;
    internal ArrayPtg(byte[] buffer, ushort position) : base(buffer, position) { size = 8; }
    /// <summary>
    /// Builds the code byte followed by seven zero bytes, eight bytes in all.
    /// </summary>
    internal ArrayPtg() : base(0x40)
    {
        ByteWriter d = new ByteWriter();
        d.Add(0x40);
        byte[] c = new byte[7];
        d.AddRange(c);
        size = (ushort)d.Length;
        data = d.ToArray();
    }
    internal ArrayPtg(object[,] values) : this()
    {
        this.values = values;
    }
    /// <summary>
    /// Starts with ';' for columns, and for rows uses ';' unless the decimal separator is ';', in
    /// which case it uses ','. English cultures then switch to ',' for columns and ';' for rows. A
    /// final check sets columns to ';' if they equal the rows or the decimal separator; en-US ends
    /// with columns ',' and rows ';'.
    /// </summary>
    public static ArraySeparators GetListSeparators(System.Globalization.CultureInfo culture)
    {
        ArraySeparators s = new ArraySeparators();
        s.ColumnSeparator = ";";
        if (culture.NumberFormat.NumberDecimalSeparator == ";")
            s.RowSeparator = ",";
        else
            s.RowSeparator = ";";
        if (culture.TwoLetterISOLanguageName == "en")
        {
            s.RowSeparator = ";";
            s.ColumnSeparator = ",";
        }
        if (s.RowSeparator == s.ColumnSeparator || culture.NumberFormat.NumberDecimalSeparator == s.ColumnSeparator)
            s.ColumnSeparator = ";";
        return s;
    }
    public void ReadArray(ushort start, System.Globalization.CultureInfo culture)
    {
        ArraySeparators s = GetListSeparators(culture);
        startOffset = start;
        int t = startOffset;
        // The header is one byte holding the inner count minus one, then two bytes holding the
        // outer count minus one; for example, bytes 2, 1, 0 give j = 3 and k = 2.
        EnsureAvailable(t, 3);
        ushort j = (ushort)(data[t] + 1);
        ushort k = (ushort)(System.BitConverter.ToUInt16(data, t + 1) + 1);
        t += 3;
        // Every element needs at least one byte, so a product above the remaining length is
        // rejected before the grid is allocated; the long cast keeps the product from overflowing.
        if ((long)j * k > data.Length - t) throw new IndexOutOfRangeException();
        values = new object[k, j];
        StringBuilder r = new StringBuilder();
        for (int i = 0; i < k; i++)
        {
            for (int g = 0; g < j; g++)
            {
                EnsureAvailable(t, 1);
                byte d = data[t];
                switch (d)
                {
                    // An empty element leaves its slot null and adds no text, but still skips nine
                    // bytes.
                    case 0x0:
                        t += 9;
                        break;
                    case 0x1:
                        EnsureAvailable(t, 9);
                        double h = System.BitConverter.ToDouble(data, t + 1);
                        r.Append(System.Convert.ToString(h, culture));
                        values[i, g] = System.BitConverter.ToDouble(data, t + 1);
                        t += 9;
                        break;
                    case 0x2:
                        // The string's own total size, plus its type byte, decides how far to
                        // advance.
                        EnsureAvailable(t, 2);
                        StringRecord m = new StringRecord(data, (uint)t + 1u);
                        ushort l = (ushort)m.TotalSize;
                        EnsureAvailable(t, l + 1);
                        r.Append("\"" + m.Text + "\"");
                        values[i, g] = m.Text;
                        t += (ushort)(l + 1);
                        break;
                    case 0x4:
                        EnsureAvailable(t, 9);
                        if (data[t + 1] == 0)
                        {
                            r.Append("FALSE");
                            values[i, g] = false;
                        }
                        else
                        {
                            r.Append("TRUE");
                            values[i, g] = true;
                        }
                        t += 9;
                        break;
                    case 0x10:
                        EnsureAvailable(t, 9);
                        r.Append(ErrorText.GetText(data[t + 1]));
                        values[i, g] = (FORMULAERROR)data[t + 1];
                        t += 9;
                        break;
                    // An unknown type byte is stored as the text [null] and taken to occupy nine
                    // bytes.
                    default:
                        r.Append("[null]");
                        values[i, g] = "[null]";
                        t += 9;
                        break;
                }
                // Inner-loop elements are joined with RowSeparator and outer groups with
                // ColumnSeparator, so with en-US separators a 2 by 3 grid prints as a;b;c,d;e;f.
                if (g < (j - 1)) r.Append(s.RowSeparator);
            }
            if (i < (k - 1)) r.Append(s.ColumnSeparator);
        }
        text = r.ToString();
        // Covers the three header bytes and every element read.
        encodedSize = (ushort)(t - startOffset);
    }
    /// <summary>
    /// Throws unless count bytes starting at position lie inside data; the subtraction form avoids
    /// overflowing position plus count.
    /// </summary>
    private void EnsureAvailable(int position, int count)
    {
        if (position < 0 || count < 0 || position > data.Length - count)
            throw new IndexOutOfRangeException();
    }
    public ushort EncodedSize { get { return encodedSize; } }
    #region Methods

    internal override object GetValue()
    {
        return values;
    }
    public override string ToString()
    {
        return "{" + text + "}";
    }
    #endregion
}
