/*
 * Wraps two binary records: axis scale settings held as five doubles and a flag word, and a list
 * of page breaks stored as 6-byte entries. Each class decodes its payload through getters and has
 * a static builder that emits a full record, 4-byte header included.
 */
using System;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.Structures;

internal class AxisScaleRecord : BiffRecord2
{
	#region Constructor
	internal AxisScaleRecord(byte[] data) : this(data, 0)
	{}


	internal AxisScaleRecord(byte[] data, uint offset) : base(data, offset)
	{}
	#endregion


	public double MinValue
	{
		get
		{
			return	ReadDouble(0);
		}
	}

	public double MaxValue
	{
		get
		{
			return	ReadDouble(8);
		}
	}

	public double MajorUnit
	{
		get
		{
			return	ReadDouble(16);
		}
	}

	public double MinorUnit
	{
		get
		{
			return	ReadDouble(24);
		}
	}

	public double CrossValue
	{
		get
		{
			return	ReadDouble(32);
		}
	}

	public ushort AxisFlags
	{
		get
		{
			return	ReadUInt16(40);
		}
	}


	/// <summary>
	/// Payload length 0x2a (42) is five 8-byte doubles plus the 2-byte flag word. All doubles are
	/// written as zero and the flags as 0x011f.
	/// </summary>
	public static byte[] SerializeAxisScale()
	{
		byte[]	data = new byte[46];
		byte[]	id = BitConverter.GetBytes((ushort)0x101f);
		byte[]	size = BitConverter.GetBytes((ushort)0x002a);
		id.CopyTo(data, 0);
		size.CopyTo(data, 2);
		BitConverter.GetBytes((double)0.0).CopyTo(data, 4);
		BitConverter.GetBytes((double)0.0).CopyTo(data, 12);
		BitConverter.GetBytes((double)0.0).CopyTo(data, 20);
		BitConverter.GetBytes((double)0.0).CopyTo(data, 28);
		BitConverter.GetBytes((double)0.0).CopyTo(data, 36);
		BitConverter.GetBytes((ushort)0x011f).CopyTo(data, 44);
		return	data;
	}
}


internal class PageBreaksRecord2 : BiffRecord2
{
	#region Constructor
	internal PageBreaksRecord2(byte[] data, uint offset) : base(data, offset)
	{}


	internal PageBreaksRecord2(byte[] data) : this(data, 0)
	{}
	#endregion


	public ushort Count
	{
		get
		{
			return	ReadUInt16(0);
		}
	}

	/// <summary>
	/// Walks Count entries from payload offset 2, six bytes each, and reads three 16-bit values per
	/// entry into a VPageBreak. The getter builds a new collection on each call.
	/// </summary>
	public PageBreaks Breaks
	{
		get
		{
			ushort	position = 2;
			int	count = Count;

			PageBreaks	breaks = new PageBreaks(count);

			for(int i = 0; i < count; i++)
			{
				breaks.Append(new VPageBreak(ReadUInt16(position), ReadUInt16(position + 2), ReadUInt16(position + 4)));
				position += 6;
			}

			return	breaks;
		}
	}


	public static byte[] SerializePageBreaks(PageBreaks breaks)
	{
		ushort	count = (ushort)breaks.Count;

		// The payload is the 2-byte count plus six bytes per break, so 3 breaks give 20 bytes and
		// a 24-byte array.
		int	size = count * 6 + 2;

		byte[]	data = new byte[size + 4];
		byte[]	id = BitConverter.GetBytes((ushort)0x001a);
		byte[]	sizeBytes = BitConverter.GetBytes((ushort)size);
		byte[]	countBytes = BitConverter.GetBytes(count);

		id.CopyTo(data, 0);
		sizeBytes.CopyTo(data, 2);
		countBytes.CopyTo(data, 4);

		int	position = 6;

		for(int index = 0; index < count; index++)
		{
			BitConverter.GetBytes((ushort)breaks[index].Position).CopyTo(data, position);
			BitConverter.GetBytes((ushort)breaks[index].Start).CopyTo(data, position + 2);

			// End values above 0xffff are written as 0xffff so that they fit in 16 bits.
			if(breaks[index].End > 0xffff)
			{
				BitConverter.GetBytes((ushort)0xffff).CopyTo(data, position + 4);
			}
			else
			{
				BitConverter.GetBytes((ushort)breaks[index].End).CopyTo(data, position + 4);
			}

			position += 6;
		}

		return	data;
	}
}
