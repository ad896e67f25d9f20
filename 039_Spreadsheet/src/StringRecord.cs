using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart string record 0x100D.
/// </summary>
class StringRecord : RecordBase
{
	internal StringRecord(byte[] data) : this(data, 0)
	{			
	}

	internal StringRecord(byte[] data, uint offset) : base(data, offset)
	{			
	}

	/// <summary>
	/// Returns the stored string.
	/// </summary>
	public string Text
	{
		get {return StringCodec.ReadByteLengthString(this.recordData, this.bodyOffset + 2);}
	}

	/// <summary>
	/// Factory method to create the string record
	/// </summary>
	/// <param name="text">string - the text to store</param>
	/// <returns></returns>
	public static byte[] BuildString(string text)
	{
		byte[] groupedText = StringCodec.EncodeCheckedByteString(text);
		int size = 2 + groupedText.Length;
		byte[] record = new byte[size + 4];

		BitConverter.GetBytes((ushort)0x100D).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 4);

		Array.Copy(groupedText, 0, record, 6, groupedText.Length);

		return record;
	}

}
