/*
 * Reads and writes packed values in byte buffers: three-byte RGB colors, a header-prefixed grid of
 * typed cells, and record headers with a two-byte flag word. CellBlock keeps only a buffer and an
 * offset and decodes the grid again on each Cells read. EncodeCells writes the same header shape
 * and type codes from a FormulaGroup. FormatDefaults holds three settable values.
 */
using System;
using System.Drawing;
using System.Globalization;

internal class PixelColorCodec
{
	public static Color ReadColor(byte[] bytes, int offset)
	{
		// The alpha is not stored, so the three-argument FromArgb returns an opaque color.
		int red = bytes[offset];
		int green = bytes[offset + 1];
		int blue = bytes[offset + 2];
		return Color.FromArgb(red, green, blue);
	}

	/// <summary>
	/// Writes four bytes, the fourth always zero, so offset + 3 must lie inside the array.
	/// </summary>
	public static void WriteColor(byte[] bytes, int offset, Color color)
	{
		bytes[offset] = color.R;
		bytes[offset + 1] = color.G;
		bytes[offset + 2] = color.B;
		bytes[offset + 3] = 0;
	}
}

internal class CellBlock
{
	protected byte[] data;

	protected int offset;

	internal byte MaxRow => data[offset];

	internal ushort MaxColumn => BitConverter.ToUInt16(data, offset + 1);

	internal object[] Cells
	{
		get
		{
			// For example, MaxRow 1 and MaxColumn 2 give (1+1)*(2+1) = 6 cells.
			object[] array = new object[(MaxRow + 1) * (MaxColumn + 1)];
			// Cells start after the one-byte row and two-byte column header.
			int position = offset + 3;
			for (int index = 0; index < array.Length; index++)
			{
				// Each cell starts with a type byte. Every type except strings takes 9 bytes in
				// all, and a string takes its record's TotalSize plus the type byte.
				switch (data[position])
				{
				case 1:
					array[index] = BitConverter.ToDouble(data, position + 1);
					position += 9;
					break;
				case 2:
				{
					ReferenceRecord2 record = new ReferenceRecord2(data, (uint)(position + 1));
					array[index] = record.Text;
					position += (int)record.TotalSize + 1;
					break;
				}
				case 4:
					// Any nonzero value byte decodes as true.
					if (data[position + 1] == 0)
					{
						array[index] = false;
					}
					else
					{
						array[index] = true;
					}
					position += 9;
					break;
				case 16:
					array[index] = (Bytescout.Spreadsheet.Constants.FORMULAERROR)data[position + 1];
					position += 9;
					break;
				// Unknown type codes still skip 9 bytes, so the cells after them stay aligned.
				default:
					array[index] = null;
					position += 9;
					break;
				}
			}
			return array;
		}
	}

	internal CellBlock(byte[] bytes, int offset)
	{
		data = bytes;
		this.offset = offset;
	}

	internal static byte[] EncodeCells(FormulaGroup arr)
	{
		if (arr == null || arr.FormulaCount <= 0)
		{
			return null;
		}
		ByteList list = new ByteList();
		list.Add((byte)(arr.FirstIndex - 1u));
		list.AddRange(BitConverter.GetBytes((ushort)(arr.LastIndex - 1u)));
		for (int index = 0; index < arr.FormulaCount; index++)
		{
			FormulaElement element = arr[index];
			switch (element.Kind)
			{
			case CellKind.Boolean:
				list.Add(4);
				if (StyleConverter.ParseFlag(element.Text))
				{
					list.Add(1);
				}
				else
				{
					list.Add(0);
				}
				list.AddRange(new byte[7]);
				break;
			case CellKind.Error:
				list.Add(16);
				list.Add(FormulaErrorConverter.TextToFormulaErrorCode(element.Text));
				list.AddRange(new byte[7]);
				break;
			case CellKind.Empty:
				// Nine zero bytes give type 0, which the Cells getter reads back as null.
				list.AddRange(new byte[9]);
				break;
			case CellKind.Number:
				list.Add(1);
				// Invariant culture makes "1.5" parse the same on every machine, and non-numeric
				// text throws.
				list.AddRange(BitConverter.GetBytes(double.Parse(element.Text, CultureInfo.InvariantCulture)));
				break;
			case CellKind.String:
				list.Add(2);
				list.AddRange(StringCodec.EncodeLengthPrefixed(element.Text));
				break;
			}
		}
		return list.ToArray();
	}
}

internal class RecordHeader
{
	protected byte[] data;

	protected int position;

	private ushort flags;

	internal ushort RecordType => BitConverter.ToUInt16(data, position);

	internal bool IsBit0Set => (flags & 1) == 1;

	internal bool IsBit1Set => (flags & 2) == 2;

	internal RecordHeader(byte[] bytes, int offset)
	{
		data = bytes;
		position = offset;
		// The flags are read once here, while RecordType is read from the buffer on each access.
		flags = BitConverter.ToUInt16(data, position + 2);
	}
}

internal class FormatDefaults
{
	private int valueIndex = -1;

	private short valueOffset = -3;

	private short valueLength = -3;

	public int ValueIndex
	{
		get
		{
			return valueIndex;
		}
		set
		{
			valueIndex = value;
		}
	}

	public short ValueOffset
	{
		get
		{
			return valueOffset;
		}
		set
		{
			valueOffset = value;
		}
	}

	public short ValueLength
	{
		get
		{
			return valueLength;
		}
		set
		{
			valueLength = value;
		}
	}

	public FormatDefaults()
	{
	}
}
