using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Text;

/// <summary>
/// Reads and writes the values of an OLE property set stream.
/// </summary>
internal class PropertySetReader : EncryptionInfo
{
	/// <summary>
	/// Gets the number of property sections.
	/// </summary>
	/// <value>The number of property sections.</value>
	protected uint SectionCount
	{
		// The section count sits at byte 24, after the 2-byte byte order, 2-byte version, 4-byte
		// OS version and 16-byte class ID.
		get { return BitConverter.ToUInt32(raw, 24); }
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="PropertySetReader"/> class.
	/// </summary>
	/// <param name="s">The stream.</param>
	/// <param name="compoundFile">The compoundfile.</param>
	/// <param name="reference">The sector reference.</param>
	/// <param name="size">The size.</param>
	public PropertySetReader(Stream s, EncryptionContext compoundFile, uint reference, uint size)
		: base(s, compoundFile, reference, size)
	{

	}

	/// <summary>
	/// Initializes a new instance of the <see cref="PropertySetReader"/> class.
	/// </summary>
	/// <param name="raw">The sector data.</param>
	public PropertySetReader(byte[] raw)
	{
		// Wraps data already in memory; the sector reference is set to zero because nothing is
		// read from a stream.
		this.raw = raw;
		raw_ref = 0;
	}

	/// <summary>
	/// Gets the string.
	/// </summary>
	/// <param name="offset">The offset.</param>
	/// <param name="count">Length of the string.</param>
	/// <param name="codepage">The codepage.</param>
	/// <returns>The string.</returns>
	protected string ReadCodepageString(int offset, uint count, ushort codepage)
	{

		ByteList barray = new ByteList();
		int i = 0;
		// Stops at the first zero byte or after count bytes, whichever comes first, so the
		// terminator never reaches the decoder.
		for (; i < count && raw[offset + i] != 0; i++)
		{
			barray.Add(raw[offset + i]);
		}

		// Code page 65001 is decoded with the built-in UTF-8 encoding instead of being looked up
		// by number.
		if (codepage == 65001)
		{
			return Encoding.UTF8.GetString(barray.ToArray(), 0, barray.Count);
		}
		else
		{
			// On .NET Core, code pages such as 1252 are only found if a code page encoding
			// provider has been registered; otherwise this throws.
			Encoding enc = Encoding.GetEncoding(codepage);
			return enc.GetString(barray.ToArray(), 0, barray.Count);
		}
	}

	/// <summary>
	/// Gets the string.
	/// </summary>
	/// <param name="offset">The offset.</param>
	/// <param name="count">The count.</param>
	/// <returns></returns>
	protected string ReadUnicodeString(int offset, uint count)
	{
		ByteList barray = new ByteList();
		// Here count is taken as a byte count, and only whole 2-byte units are read, so an odd
		// final byte is ignored. A count of zero wraps to uint.MaxValue when 1 is subtracted, and
		// the loop then runs until a zero unit is found.
		for (int i = 0; i < count - 1; i += 2)
		{
			// A 16-bit zero ends the string early; a zero byte inside a character does not.
			if (raw[offset + i] == 0 && raw[offset + i + 1] == 0)
			{
				break;
			}
			barray.Add(raw[offset + i]);
			barray.Add(raw[offset + i + 1]);
		}
		return Encoding.Unicode.GetString(barray.ToArray(), 0, barray.Count);
	}

	/// <summary>
	/// Gets the string from offset.
	/// </summary>
	/// <param name="offset">The offset.</param>
	/// <param name="codepage">The codepage.</param>
	/// <returns></returns>
	protected string ReadStringValue(int offset, ushort codepage)
	{
		// A typed value starts with a 2-byte type, then 2 bytes of padding, then a 4-byte length;
		// the data follows 8 bytes after the start.
		short type = BitConverter.ToInt16(raw, offset);
		offset += 4;
		uint length = BitConverter.ToUInt32(raw, offset);
		offset += 4;
		if (type == 30)// VT_LPSTR: a count of bytes + null terminator 
		{
			ByteList barray = new ByteList();
			int i = 0;
			for (; i < length; i++)
			{
				if (raw[offset + i] == 0)
					break;
				barray.Add(raw[offset + i]);
			}

			if (codepage == 65001)
			{
				return Encoding.UTF8.GetString(barray.ToArray(), 0, barray.Count);
			}
			else
			{
				Encoding enc = Encoding.GetEncoding(codepage);
				return enc.GetString(barray.ToArray(), 0, barray.Count);
			}
		}
		if (type == 31)// VT_LPWSTR
		{
			return ReadUnicodeString(offset, length * 2);
		}
		// Types other than 30 and 31 give null, so the caller's property is left null.
		return null;
	}

	protected IntPair ReadIntPair(int offset)
	{
		// The value starts 4 bytes past the offset, after its type and padding, and holds the low
		// 32 bits followed by the high 32 bits.
		IntPair ftime = default(IntPair);
		offset += 4;
		ftime.dwLowDateTime = BitConverter.ToInt32(raw, offset);
		ftime.dwHighDateTime = BitConverter.ToInt32(raw, offset + 4);
		return ftime;
	}

	/// <summary>
	/// Each property adds a tag and offset pair (8 bytes) to props and its typed value to values.
	/// The offset is counted from the start of the section, so values.Count must be read before the
	/// value is appended.
	/// </summary>
	protected static void WriteStringProperty(ByteList props, ByteList values, uint tag, uint offset, string str, ushort codepage)
	{
		// type
		props.AddRange(BitConverter.GetBytes(tag));
		// offset
		props.AddRange(BitConverter.GetBytes((uint)(offset + values.Count)));
		// value			
		values.AddRange(EncodeString(str, codepage));
	}

	protected static void WriteFileTimeProperty(ByteList props, ByteList values, uint tag, uint offset, IntPair ftime)
	{
		// type
		props.AddRange(BitConverter.GetBytes(tag));
		// offset
		props.AddRange(BitConverter.GetBytes((uint)(offset + values.Count)));
		// value type: VT_FILETIME
		values.AddRange(BitConverter.GetBytes(64u));
		// low part
		values.AddRange(BitConverter.GetBytes((uint)ftime.dwLowDateTime));
		// high part
		values.AddRange(BitConverter.GetBytes((uint)ftime.dwHighDateTime));
	}

	protected static void WriteShortProperty(ByteList props, ByteList values, uint tag, uint offset, short val)
	{
		// type
		props.AddRange(BitConverter.GetBytes(tag));
		// offset
		props.AddRange(BitConverter.GetBytes((uint)(offset + values.Count)));
		// value type: VT_I2
		values.AddRange(BitConverter.GetBytes(2u));
		// VT_I2 takes only 2 bytes, so 2 bytes of padding follow to keep every value 4-byte
		// aligned.
		values.AddRange(BitConverter.GetBytes(val));
		// padding
		values.AddRange(BitConverter.GetBytes((short)0));
	}

	protected static void WriteIntProperty(ByteList props, ByteList values, uint tag, uint offset, int val)
	{
		// type
		props.AddRange(BitConverter.GetBytes(tag));
		// offset
		props.AddRange(BitConverter.GetBytes((uint)(offset + values.Count)));
		// value type: VT_I4
		values.AddRange(BitConverter.GetBytes(3u));
		values.AddRange(BitConverter.GetBytes(val));
	}

	protected static void WriteBoolProperty(ByteList props, ByteList values, uint tag, uint offset, bool val)
	{
		// type
		props.AddRange(BitConverter.GetBytes(tag));
		// offset
		props.AddRange(BitConverter.GetBytes((uint)(offset + values.Count)));
		// value type: VT_BOOL
		values.AddRange(BitConverter.GetBytes(11u));
		// VT_BOOL stores true as 0xFFFF. The int overloads write 4 bytes, which covers the 2-byte
		// value and its padding.
		if (val)
		{
			// TRUE
			values.AddRange(BitConverter.GetBytes(65535));
		}
		else
		{
			// FALSE
			values.AddRange(BitConverter.GetBytes(0));
		}
	}

	/// <summary>
	/// Layout: type 30, 2 bytes of padding, a 4-byte length that includes the terminator and the
	/// padding, then the bytes. For example, "abc" in 1252 becomes 3 bytes + 1 terminator = 4, so
	/// the length is 4 and the total is 12 bytes.
	/// </summary>
	protected static byte[] EncodeString(string str, ushort codepage)
	{
		ByteList res = new ByteList();
		Encoding enc = Encoding.GetEncoding(codepage);
		byte[] tmp = enc.GetBytes(str);
		res.AddRange(tmp);
		// null terminator
		res.Add(0);
		// Pads with zeros up to a multiple of 4 so that the next value stays aligned.
		while (res.Count % 4 != 0)
		{
			res.Add(0);
		}
		uint count = (uint)res.Count;
		// The length is inserted first and the type after it; each insert goes to index 0, so the
		// type ends up first in the output.
		res.InsertRange(0, BitConverter.GetBytes(count));

		res.InsertRange(0, BitConverter.GetBytes((ushort)0));
		// VT_LPSTR
		res.InsertRange(0, BitConverter.GetBytes((ushort)30));

		return res.ToArray();
	}

}
