/*
 * Reads a hyperlink record's four range words and a UTF-16 text; one constructor serializes a
 * HyperLink into a new array whose body starts at offset 4.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

internal class HyperlinkRecord : BiffRecord2
{
	internal HyperlinkRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal HyperlinkRecord(byte[] data) : this(data, 0u)
	{
	}

	internal HyperlinkRecord(Bytescout.Spreadsheet.HyperLink link)
	{
		ByteWriter writer = new ByteWriter();
		writer.AddRange(BitConverter.GetBytes((ushort)2048));
		writer.AddRange(link.Range.ToBinaryWide());
		writer.AddRange(Encoding.Unicode.GetBytes(link.ScreenTip));
		writer.AddRange(BitConverter.GetBytes((ushort)0));
		// The length goes in before the type code so it counts only the body: word 2048, range
		// bytes, UTF-16 tip and 2-byte terminator.
		writer.InsertRange(0, BitConverter.GetBytes((ushort)writer.Length));
		writer.InsertRange(0, BitConverter.GetBytes((ushort)2048));
		this.Data = writer.ToArray();
		this.Offset = 4;
	}

	public uint FirstRowIndex
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public uint LastRowIndex
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public uint FirstColumnIndex
	{
		get
		{
			return this.ReadUInt16(6);
		}
	}

	public uint LastColumnIndex
	{
		get
		{
			return this.ReadUInt16(8);
		}
	}

	public string Address
	{
		get
		{
			ByteWriter writer = new ByteWriter();
			for (int i = 10; ; i++)
			{
				// Stops at the first zero byte pair starting on an even count, so a zero high byte
				// never ends the text; bytes 41 00 00 00 give "A".
				if (writer.Length % 2 == 0 && this.ReadByte(i) == 0 && this.ReadByte(i + 1) == 0)
				{
					break;
				}
				writer.Add(this.ReadByte(i));
			}
			return Encoding.Unicode.GetString(writer.ToArray(), 0, writer.Length);
		}
	}
}
