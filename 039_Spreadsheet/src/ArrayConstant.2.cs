/*
 * Parses an array constant from a formula token's byte buffer into a two-dimensional grid of
 * values and a display text. ParseData reads the column and row counts, then walks each element by
 * its type byte, filling ytt and appending text joined by the separators from GetListSeparators.
 * It leaves the text in yts and the number of bytes it consumed in ytr, which ToString and
 * ByteLength report, so those give parsed results only after ParseData has run. EnsureAvailable
 * guards the reads and throws IndexOutOfRangeException on a short buffer.
 */
using System;
using System.Text;
using System.Globalization;
using Bytescout.Spreadsheet;

internal partial class ArrayConstant : ConstantToken
{
	internal ArrayConstant(byte[] bytes, ushort size) : base(bytes, size)
	{
		wfx = 8;
	}

	/// <summary>
	/// Builds a new token from the type byte 64 followed by seven zero bytes, kept in wfu, with wfx
	/// taken from the stream after writing.
	/// </summary>
	internal ArrayConstant() : base((byte)64)
	{
		RecordStream ms = new RecordStream();
		ms.xfw((byte)64);
		ms.xfw(new byte[7]);
		wfx = (ushort)ms.afsp;
		wfu = ms.ahhf();
	}

	internal ArrayConstant(object[,] data) : this()
	{
		ytt = data;
	}

	/// <summary>
	/// Returns the column and row separators used to display array constants in the culture.
	/// </summary>
	public static ListSeparators GetListSeparators(CultureInfo culture)
	{
		// ParseData puts ytp between columns and yto between rows. The column separator is chosen
		// to differ from the culture's decimal separator, and one language overrides both. The
		// last check replaces the row separator if it equals the column separator or the decimal
		// separator.
		ListSeparators offsetInfo = new ListSeparators();
		offsetInfo.yto = ResourceLookup.GetString(3622);
		if (culture.NumberFormat.NumberDecimalSeparator == ResourceLookup.GetString(2925))
		{
			offsetInfo.ytp = ResourceLookup.GetString(4435);
		}
		else
		{
			offsetInfo.ytp = ResourceLookup.GetString(2925);
		}

		if (culture.TwoLetterISOLanguageName == ResourceLookup.GetString(170353))
		{
			offsetInfo.ytp = ResourceLookup.GetString(3622);
			offsetInfo.yto = ResourceLookup.GetString(5518);
		}

		if (offsetInfo.ytp == offsetInfo.yto || culture.NumberFormat.NumberDecimalSeparator == offsetInfo.yto)
		{
			offsetInfo.yto = ResourceLookup.GetString(39393);
		}

		return offsetInfo;
	}

	public void ParseData(ushort index, CultureInfo culture)
	{
		ListSeparators offsetInfo = GetListSeparators(culture);

		ytq = index;

		// to create 2D array
		ushort i;
		byte type;
		ushort rowCount, colCount;
		EnsureAvailable(ytq, 3);
		// Both counts are stored minus one: a column byte of 2 and a row word of 1 give a grid of
		// 3 columns and 2 rows.
		colCount = (ushort)(wfu[ytq] + 1);
		rowCount = (ushort)(BitConverter.ToUInt16(wfu, ytq + 1) + 1);
		// every element starts with at least its type byte
		EnsureAvailable(ytq + 3, rowCount * colCount);
		ytt = new object[rowCount, colCount];
		uint j = 0;
		int referenceValue;
		StringBuilder sb = new StringBuilder();
		referenceValue = ytq + 3;

		while (j < rowCount)
		{
			for (i = 0; i < colCount; i++)
			{
				EnsureAvailable(referenceValue, 1);
				type = wfu[referenceValue];
				switch (type)
				{
					// Fixed-size elements take 9 bytes, the type byte plus 8 data bytes. Type 0
					// stores nothing, so its slot stays null.
					case 0:
						referenceValue += 9;
						break;
					case 1:
						EnsureAvailable(referenceValue + 1, 8);
						double D = BitConverter.ToDouble(wfu, (int)referenceValue + 1);
						sb.Append(Convert.ToString(D, culture));
						ytt[j, i] = BitConverter.ToDouble(wfu, (int)referenceValue + 1);
						referenceValue += 9;
						break;
					case 2:
						EnsureAvailable(referenceValue + 1, 1);
						// A string element has variable length: the cursor moves past the type
						// byte and agiq further bytes.
						ConstantValue form = new ConstantValue(wfu, (uint)(referenceValue + 1));
						sb.Append(ResourceLookup.GetString(5381) + form.agir + ResourceLookup.GetString(5381));
						referenceValue += (ushort)(form.agiq + 1);
						ytt[j, i] = form.agir;
						break;
					case 4:
						EnsureAvailable(referenceValue + 1, 1);
						if (wfu[referenceValue + 1] != 0)
						{
							sb.Append(ResourceLookup.GetString(74103));
							ytt[j, i] = true;
						}
						else
						{
							sb.Append(ResourceLookup.GetString(74097));
							ytt[j, i] = false;
						}

						referenceValue += 9;
						break;
					case 0x10:
						EnsureAvailable(referenceValue + 1, 1);
						sb.Append(ErrorText.xem(wfu[referenceValue + 1]));
						ytt[j, i] = (Constants.FORMULAERROR)wfu[referenceValue + 1];
						referenceValue += 9;
						break;
					// Unknown types still advance 9 bytes and store the same resource text as both
					// value and display text.
					default:
						sb.Append(ResourceLookup.GetString(170356));
						ytt[j, i] = ResourceLookup.GetString(170356);
						referenceValue += 9;
						break;
				}

				if (i < colCount - 1)
				{
					sb.Append(offsetInfo.ytp);
				}
			}

			if (j < rowCount - 1)
			{
				sb.Append(offsetInfo.yto);
			}

			j++;
		}

		yts = sb.ToString();
		// The count includes the 3 header bytes: a 1 by 2 grid of numbers gives 3 + 9 + 9 = 21.
		ytr = (ushort)(referenceValue - ytq);
	}

	private void EnsureAvailable(int offset, int count)
	{
		// Comparing against Length - count instead of adding offset + count keeps a large count
		// from overflowing the sum.
		if (wfu == null || offset < 0 || count < 0 || offset > wfu.Length - count)
		{
			throw new IndexOutOfRangeException();
		}
	}

	public ushort ByteLength { get { return this.ytr; } }

	internal override object GetValues() { return ytt; }

	public override string ToString()
	{
		// yts is null until ParseData runs, so before then only the two surrounding resource
		// strings are returned.
		return ResourceLookup.GetString(22477) + this.yts + ResourceLookup.GetString(57158);
	}
}
