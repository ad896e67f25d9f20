using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// 
/// This class contains methods and properties for the zoom record. 
/// 
/// Physical representation (in xls document):
/// 
/// Offset	Size	Contents
/// 0		2		Record identifier = 0x00A0
/// 2 		2		Remaining record size  = 4
/// 4 		2		Numerator of the zoom
/// 6		2		Denominator of the zoom
/// </summary>
internal class ProgressRecord : RecordBase
{				
	internal ProgressRecord(byte[] data) : this(data, 0)
	{			
	}

	internal ProgressRecord(byte[] data, uint offset) : base(data, offset)
	{						
	}

	/// <summary>
	/// Numerator of the zoom
	/// </summary>
	public short Value
	{
		get { return ReadInt16(0); }			
	}

	/// <summary>
	/// Denominator of the zoom
	/// </summary>
	public short Total
	{
		get { return ReadInt16(2); }
	}

	/// <summary>
	/// Zoom as percentage
	/// </summary>
	public uint Percent
	{
		get { return (uint)Math.Round((double)Value / (double)Total * 100); }
	}
					
	/// <summary>
	/// Factory method to create a record from the given initial data
	/// </summary>
	/// <param name="zoomPercent">uint - specifies the zoom as percentage</param>
	/// <returns></returns>
	public static byte[] BuildProgress(uint zoomPercent)
	{			
		int size = 4;
		byte[] record = new byte[size + 4];
		byte[] type = BitConverter.GetBytes((ushort)0x00A0);
		byte[] length = BitConverter.GetBytes((ushort)size);

		type.CopyTo(record, 0);
		length.CopyTo(record, 2);

		int gcd = NumericHelpers.Gcd((int)zoomPercent, 100);
		BitConverter.GetBytes((short)(zoomPercent / gcd)).CopyTo(record, 4);
		BitConverter.GetBytes((short)(100 / gcd)).CopyTo(record, 6);

		return record;
	}
}
