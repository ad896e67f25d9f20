/*
 * Holds one entry of a font's table directory: a four-character tag plus checksum, offset and
 * length, with the parsed table kept in Handler. Read and Write mirror each other's field order,
 * so a record read and then written keeps its layout.
 */
using System.Data;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Bytescout.PDF;

internal class TableRecord 
{
	string tag;
	long checksum;
	long offset;
	long length;
	FontTable handler;

	public string Tag { get { return tag; } }
	public long Checksum { get { return checksum; } set { checksum = value; } }
	public long Offset { get { return offset; } set { offset = value; } }
	public long Length { get { return length; } set { length = value; } }
	public FontTable Handler { get { return handler; } set { handler = value; } }

	public void Read(ByteTextReader reader)
	{
		string name = "";
		// Each of the four tag bytes becomes one char, so the tag is always four characters long.
		name += (char)reader.ReadByte();
		name += (char)reader.ReadByte();
		name += (char)reader.ReadByte();
		name += (char)reader.ReadByte();
		tag = name;
		checksum = reader.ReadUInt32();
		offset = reader.ReadUInt32();
		length = reader.ReadUInt32();
	}

	public void Write(Stream stream)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(tag);
		stream.Write(bytes, 0, bytes.Length);
		// The values are held as long but written as four big-endian bytes each through a uint
		// cast.
		stream.Write(BigEndianConverter.GetBytesUInt32((uint)checksum), 0, 4);
		stream.Write(BigEndianConverter.GetBytesUInt32((uint)offset), 0, 4);
		stream.Write(BigEndianConverter.GetBytesUInt32((uint)length), 0, 4);
	}

	public override string ToString()
	{
		return tag;
	}
}
