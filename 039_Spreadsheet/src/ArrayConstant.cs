/*
 * Holds an array constant from a formula. ParseCells reads a column count, a row count and then
 * one type-tagged cell after another, row by row, into a two-dimensional value array. At the same
 * pass it builds the same array as culture-aware text for ToString. CreateFormatInfo supplies the
 * column and row separators for that text, and ByteLength reports how many bytes the parse
 * consumed. The parameterless constructor writes a blank header instead of reading one.
 */
using System;
using System.Globalization;
using System.Text;
using Bytescout.Spreadsheet;


internal partial class ArrayConstant : ArrayBase
{
  internal ArrayConstant(byte[] data, ushort start)
    : base(data, start)
  {
    this.width = (ushort) 8;
  }

  internal ArrayConstant()
    : base((byte) 64)
  {
    ByteWriter writer = new ByteWriter();
    writer.xhy((byte) 64);
    byte[] buffer = new byte[7];
    writer.xhy(buffer);
    this.width = (ushort) writer.afug;
    this.bytes = writer.ahiw();
  }

  internal ArrayConstant(object[,] cells)
    : this()
  {
    this.values = cells;
  }

  /// <summary>
  /// The column separator is whichever of two strings differs from the culture's decimal separator,
  /// so numbers in the text stay unambiguous. One language swaps in its own pair, and any clash of
  /// the row separator with the column or decimal separator replaces it with a fallback.
  /// </summary>
  public static FormatInfo CreateFormatInfo(CultureInfo culture)
  {
    FormatInfo info = default(FormatInfo);
    info.yve = StringLookup.GetString(3622);
    if (culture.NumberFormat.NumberDecimalSeparator == StringLookup.GetString(2925))
      info.yvf = StringLookup.GetString(4435);
    else
      info.yvf = StringLookup.GetString(2925);
    if (culture.TwoLetterISOLanguageName == StringLookup.GetString(170453))
    {
      info.yvf = StringLookup.GetString(3622);
      info.yve = StringLookup.GetString(5518);
    }
    if (info.yvf == info.yve || culture.NumberFormat.NumberDecimalSeparator == info.yve)
      info.yve = StringLookup.GetString(39393);
    return info;
  }

  public void ParseCells(ushort start, CultureInfo culture)
  {
    FormatInfo format = ArrayConstant.CreateFormatInfo(culture);
    this.offset = start;
    this.EnsureAvailable((int) this.offset, 3);
    // Both counts are stored minus one: a first byte 1 and a ushort 1 mean 2 columns by 2 rows, so
    // an all-zero header still yields one cell.
    int columns = (int) this.bytes[(int) this.offset] + 1;
    int rows = (int) System.BitConverter.ToUInt16(this.bytes, (int) this.offset + 1) + 1;
    int position = (int) this.offset + 3;
    // Every cell needs at least its tag byte, so a header claiming more cells than the remaining
    // bytes is rejected before the array is allocated. The product is taken in long.
    if ((long) rows * (long) columns > (long) (this.bytes.Length - position))
      throw new IndexOutOfRangeException();
    this.values = new object[rows, columns];
    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
    for (int row = 0; row < (int) rows; ++row)
    {
      for (int column = 0; column < (int) columns; ++column)
      {
        this.EnsureAvailable(position, 1);
        switch (this.bytes[(int) position])
        {
          // An empty cell stays null in values and adds nothing to the text, but it still takes 9
          // bytes.
          case 0:
            position += 9;
            break;
          case 1:
            this.EnsureAvailable(position, 9);
            double number = System.BitConverter.ToDouble(this.bytes, (int) position + 1);
            // The text uses the culture's number format, while values keeps the raw double.
            stringBuilder.Append(System.Convert.ToString(number, (IFormatProvider) culture));
            this.values[row, column] = (object) System.BitConverter.ToDouble(this.bytes, (int) position + 1);
            position += 9;
            break;
          case 2:
            SharedString sharedString = new SharedString(this.bytes, (uint) position + 1U);
            ushort length = (ushort) sharedString.agkh;
            stringBuilder.Append(StringLookup.GetString(5381) + sharedString.agki + StringLookup.GetString(5381));
            this.values[row, column] = sharedString.agki;
            // Strings have a variable size: the step is agkh plus the tag byte, unlike the fixed 9
            // bytes of the other types.
            position += (int) length + 1;
            break;
          case 4:
            this.EnsureAvailable(position, 2);
            if (this.bytes[(int) position + 1] == (byte) 0)
            {
              stringBuilder.Append(StringLookup.GetString(74097));
              this.values[row, column] = (object) false;
            }
            else
            {
              stringBuilder.Append(StringLookup.GetString(74103));
              this.values[row, column] = (object) true;
            }
            position += 9;
            break;
          case 16:
            this.EnsureAvailable(position, 2);
            stringBuilder.Append(ErrorText.xgo(this.bytes[(int) position + 1]));
            this.values[row, column] = (object) (Constants.FORMULAERROR) this.bytes[(int) position + 1];
            position += 9;
            break;
          default:
            stringBuilder.Append(StringLookup.GetString(170456));
            this.values[row, column] = (object) StringLookup.GetString(170456);
            position += 9;
            break;
        }
        // Separators go only between cells, so a 2 by 2 array reads a, column separator, b, row
        // separator, c, column separator, d.
        if (column < (int) columns - 1)
          stringBuilder.Append(format.yvf);
      }
      if (row < (int) rows - 1)
        stringBuilder.Append(format.yve);
    }
    this.text = stringBuilder.ToString();
    // For four numeric cells byteLength is 3 + 4 × 9 = 39. A total beyond the ushort range throws
    // instead of wrapping.
    if (position - (int) this.offset > (int) ushort.MaxValue)
      throw new IndexOutOfRangeException();
    this.byteLength = (ushort) ((int) position - (int) this.offset);
  }

  private void EnsureAvailable(int position, int count)
  {
    // Comparing count with the remaining length avoids overflowing position + count.
    if (position < 0 || count > this.bytes.Length - position)
      throw new IndexOutOfRangeException();
  }

  public ushort ByteLength => this.byteLength;

  /// <summary>
  /// Cells tagged empty come back as null entries.
  /// </summary>
  internal override object GetValues()
  {
    return this.values;
  }

  public override string ToString()
  {
    return StringLookup.GetString(22477) + this.text + StringLookup.GetString(57158);
  }
}
