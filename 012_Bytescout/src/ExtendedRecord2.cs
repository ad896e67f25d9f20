/*
 * Reads a flagged record's fields at fixed payload offsets. The inherited IsEnabled decides
 * whether some of these fields are read or replaced by defaults.
 */
using System;
using System.Drawing;

internal class ExtendedRecord2 : FlaggedRecord
{
	#region Constructor
	internal ExtendedRecord2(byte[] data, uint offset) : base(data, offset)
	{}


	internal ExtendedRecord2(byte[] data) : this(data, 0)
	{}
	#endregion


	#region Gettable
	public ushort Version
	{
		get
		{
			return	ReadUInt16(0);
		}
	}

	public ushort Flags
	{
		get
		{
			return	ReadUInt16(2);
		}
	}

	public ushort Index
	{
		get
		{
			return	ReadUInt16(4);
		}
	}

	public ushort Height
	{
		get
		{
			// When IsEnabled is false the height is 0x0040 (64), and both scales below are 0x0064
			// (100).
			if(IsEnabled)
				return	ReadUInt16(6);
			return	0x0040;
		}
	}

	public Color Foreground
	{
		get
		{
			// This test runs the other way: enabled yields WindowText, and disabled reads the
			// color at payload offset 6.
			if(IsEnabled)
				return	SystemColors.WindowText;
			return	ColorCodec.ReadColor(Data, DataOffset + 6);
		}
	}

	public ushort Style
	{
		get
		{
			return	ReadUInt16(8);
		}
	}

	public ushort ScaleX
	{
		get
		{
			if(IsEnabled)
				return	ReadUInt16(10);
			return	0x0064;
		}
	}

	public ushort ScaleY
	{
		get
		{
			if(IsEnabled)
				return	ReadUInt16(12);
			return	0x0064;
		}
	}
	#endregion
}
