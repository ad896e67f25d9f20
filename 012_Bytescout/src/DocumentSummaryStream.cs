/*
 * Reads and writes the property-set byte layout of a document summary stream. ReadSummary locates
 * the section's property table, walks its id/offset pairs and fills a DocumentSummaryInformation,
 * decoding strings with whatever codepage has been read so far. ReadHeadingPair and ReadDocparts
 * parse the two vector-valued properties. SerializeDocumentSummary does the reverse: it first
 * counts the properties it will write, then has each Write helper append an id/offset pair and a
 * value to two buffers side by side, and finally prefixes the section size and count.
 */
using System;
using System.Text;
using System.IO;
using Bytescout.MSCompoundFile;


internal class DocumentSummaryStream : BinaryRecordReader
{
	#region Constructor
	public DocumentSummaryStream(Stream stream, IAllocationTable table, uint fileOffset, uint length)
		:
		base(stream, table, fileOffset, length)
	{

	}

	
	public DocumentSummaryStream(byte[] buffer)
		:
		base(buffer)
	{

	}

	/// <summary>
	/// Builds the stream from serialized bytes, so this constructor also sets info.Codepage to 1252
	/// when it was 0.
	/// </summary>
	public DocumentSummaryStream(DocumentSummaryInformation info)
		:
		base(SerializeDocumentSummary(info))
	{

	}

	#endregion
	#region Public Methods


	/// <summary>
	/// Property offsets are relative to the section start held in index, and each value begins with
	/// a 4-byte type field, so scalar values are read at offset + index + 4. When HeaderFlags is 1
	/// the section starts at byte 48, where SerializeDocumentSummary places it; otherwise it starts
	/// 20 bytes later.
	/// </summary>
	public DocumentSummaryInformation ReadSummary()
	{
		DocumentSummaryInformation info = new DocumentSummaryInformation();

		int index;
		if (HeaderFlags == 1) index = 48;
		else                  index = 68;

		// The section holds its size at index and the property count at index + 4, then 8-byte
		// pairs of id and offset from index + 8.
		UInt32 id = BitConverter.ToUInt32(cachedData, index + 4);
		// Defaults to 1252 and affects only strings whose pairs come after the codepage pair. Ids
		// not listed in the switch are skipped.
		UInt16 codepage = 1252;
		for (int i = 0; i < id; i++)
		{
			UInt32 offset = BitConverter.ToUInt32(cachedData, i * 8 + index + 12);
			UInt32 ptid = BitConverter.ToUInt32(cachedData, i * 8 + index + 8);
			switch (ptid)
			{
				case 0x1: // codepage
					// The codepage is a 16-bit value stored right after the type field.
					codepage = BitConverter.ToUInt16(cachedData, (int)(offset + index + 4));
					break;
				case 0x2: // category
					info.Category = ReadTypedValue((int)(offset + index), codepage);
					break;
				case 0x3: // presformat
					info.Presformat = ReadTypedValue((int)(offset + index), codepage);
					break;
				case 0x4: // bytecount
					info.Bytecount = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0x5: // linecount
					info.Linecount = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0x6: // paracount
					info.Paracount = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0x7: // slidecount
					info.Slidecount = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0x8: // notecount
					info.Notecount = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0x9: // hiddencount
					info.Hiddencount = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0xa: // mmclipcount
					info.Mmclipcount = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0xb: // scale
					// Booleans are read as 4-byte values, and any non-zero value means true.
					info.Scale = BitConverter.ToInt32(cachedData, (int)(offset + index + 4)) != 0;
					break;
				case 0xc: // headingpair
					info.Headingpair = ReadHeadingPair((int)(offset + index), codepage);
					break;
				case 0xd: // docparts
					info.Docparts = ReadDocparts((int)(offset + index), codepage);
					break;
				case 0xe: // manager
					info.Manager = ReadTypedValue((int)(offset + index), codepage);
					break;
				case 0xf: // company
					info.Company = ReadTypedValue((int)(offset + index), codepage);
					break;
				case 0x10: // linksdirty
					info.Linksdirty = BitConverter.ToInt32(cachedData, (int)(offset + index + 4)) != 0;
					break;
				case 0x11: // cchwithspaces
					info.Cchwithspaces = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0x13: // shareddoc
					info.Shareddoc = BitConverter.ToInt32(cachedData, (int)(offset + index + 4)) != 0;
					break;
				case 0x16: // hyperlinkschanged
					info.Hyperlinkschanged = BitConverter.ToInt32(cachedData, (int)(offset + index + 4)) != 0;
					break;
				case 0x17: // version
					info.Version = BitConverter.ToInt32(cachedData, (int)(offset + index + 4));
					break;
				case 0x1a: //contenttype
					info.Contenttype = ReadTypedValue((int)(offset + index), codepage);
					break;
				case 0x1b: //contentstatus
					info.Contentstatus = ReadTypedValue((int)(offset + index), codepage);
					break;
				case 0x1c: //language
					info.Language = ReadTypedValue((int)(offset + index), codepage);
					break;
				case 0x1d: //docversion
					info.Docversion = ReadTypedValue((int)(offset + index), codepage);
					break;
			}

		}

		// Stores the decoded codepage, or 1252 if none was found, so strings can be encoded the
		// same way again.
		info.Codepage = (short)codepage;

		return info;

	}

	/// <summary>
	/// Expects a vector of variants (type 0x100C) and returns null for any other type. The element
	/// count is halved because each heading is a string element followed by an integer element.
	/// </summary>
	private VtHeadingPair[] ReadHeadingPair(int index, UInt16 codepage)
	{
		short vt = BitConverter.ToInt16(cachedData, index);
		// Skips the 2-byte type and 2 bytes of padding.
		index += 4;
		if (vt != 0x100c) return null;
		UInt32 pairCount = BitConverter.ToUInt32(cachedData, index) / 2;
		index += 4;
		VtHeadingPair[] heading = new VtHeadingPair[pairCount];
		for (int i = 0; i < pairCount; i++)
		{
			heading[i] = new VtHeadingPair();
			UInt16 type = BitConverter.ToUInt16(cachedData, index);
			index += 4;
			UInt32 length = BitConverter.ToUInt32(cachedData, index);
			index += 4;
			// For type 0x1E the length is in bytes, terminator included, with no padding. The
			// extra 4 skips the integer element's type field, so headerParts is read directly.
			if (type == 0x001e)
			{
				heading[i].headingString = ReadCodePageString(index, length, codepage);
				index += (int)(length + 4);
			} 
			else if (type == 0x001f)
			{
				heading[i].headingString = ReadUnicodeString(index, length * 2);
				// For type 0x1F the length counts UTF-16 characters and the bytes are padded to a
				// multiple of 4. Example: 3 characters take 6 bytes plus 2 padding, so index
				// advances 6 + 2 + 4 = 12.
				UInt32 pad = (((length * 2) % 4) == 0) ? 0 : 4 - (((length * 2) % 4));
				index += (int)(length * 2 + pad + 4);
			}
			heading[i].headerParts = BitConverter.ToInt32(cachedData, index);
			index += 4;
		}

		return heading;
	}

	/// <summary>
	/// Returns strings for a vector of code-page strings (0x101E) or of UTF-16 strings (0x101F),
	/// and null for any other type.
	/// </summary>
	string[] ReadDocparts(int index, UInt16 codepage)
	{
		short vt = BitConverter.ToInt16(cachedData, index);
		index += 4;
		UInt32 partCount = BitConverter.ToUInt32(cachedData, index);
		index += 4;

		string[] parts = new string[partCount];

		if (vt == 0x101E)
		{
			for(int i=0;i<partCount;i++)
			{
				UInt32 length = BitConverter.ToUInt32(cachedData, index);
				index += 4;
				parts[i] = ReadCodePageString(index, length, codepage);
				// Code-page strings advance by their byte length with no padding, which matches
				// how WriteDocParts writes them.
				index += (int)length;
			}

			return parts;
		}

		if (vt != 0x101F) return null;

		for (int i = 0; i < partCount; i++)
		{
			UInt32 length = BitConverter.ToUInt32(cachedData, index);
			index += 4;
			parts[i] = ReadUnicodeString(index, length * 2);
			// UTF-16 parts are padded to 4 bytes. Example: 5 characters take 10 bytes plus 2
			// padding, 12 in all.
			UInt32 pad = (((length * 2) % 4) == 0) ? 0 : 4 - (((length * 2) % 4));
			index += (int)(length * 2 + pad);
		}

		return parts;
	}

	#endregion
	#region Public Static Methods

	/// <summary>
	/// Always writes one section that includes codepage, version, scale, links-dirty, shared-doc
	/// and hyperlinks-changed. Other properties are written only when they are non-null or
	/// non-zero, so a count of zero is omitted and reads back as the default.
	/// </summary>
	public static byte[] SerializeDocumentSummary(DocumentSummaryInformation info)
	{
		
		ByteWriter array = new ByteWriter();

		//create PropertySet
		array.AddRange(BitConverter.GetBytes((ushort)0xFFFE));   //byte order
		array.AddRange(BitConverter.GetBytes((ushort)0));//unused

		array.AddRange(BitConverter.GetBytes(0x00020006u));   //version
		array.AddRange(BitConverter.GetBytes(0UL));//clsid
		array.AddRange(BitConverter.GetBytes(0UL));

		// The one section that follows is named by the 16 bytes below and placed at offset 48,
		// just past this 28-byte header and the 20-byte identifier/offset record.
		array.AddRange(BitConverter.GetBytes(1u));           //set count

		//create PropertySet
		array.AddRange(BitConverter.GetBytes(0xD5CDD502u));
		array.AddRange(BitConverter.GetBytes((ushort)0x2E9C));
		array.AddRange(BitConverter.GetBytes((ushort)0x101B));
		array.AddRange(BitConverter.GetBytes((ushort)0x9793));
		array.AddRange(new byte[] {8, 0, 43, 44, 249, 174});
		array.AddRange(BitConverter.GetBytes((uint)(48)));   //offset

		// This count must match the writes below exactly, because it is stored ahead of them and
		// sizes the id/offset table.
		uint numProperties = 0;

		numProperties++;    //codepage

		if (info.Category != null) numProperties++;
		if (info.Presformat != null) numProperties++;
		if (info.Bytecount != 0) numProperties++;
		if (info.Linecount != 0) numProperties++;
		if (info.Paracount != 0) numProperties++;
		if (info.Slidecount != 0) numProperties++;
		if (info.Notecount != 0) numProperties++;
		if (info.Hiddencount != 0) numProperties++;
		if (info.Mmclipcount != 0) numProperties++;
		if (info.Headingpair != null) numProperties++;
		if (info.Docparts != null) numProperties++;
		if (info.Manager != null) numProperties++;
		if (info.Company != null) numProperties++;
		if (info.Cchwithspaces != 0) numProperties++;
		// The five values written unconditionally: version, scale, links-dirty, shared-doc and
		// hyperlinks-changed.
		numProperties+=5;               //version + book + share + hyperlinks + scale
		if (info.Contenttype != null) numProperties++;
		if (info.Contentstatus != null) numProperties++;
		if (info.Language != null) numProperties++;
		if (info.Docversion != null) numProperties++;


		ByteWriter data = new ByteWriter();
		ByteWriter offsets = new ByteWriter();
		// Values start after the section's size and count fields (8 bytes) and one 8-byte
		// id/offset pair per property. Example: with only the six fixed properties, values begin
		// at section offset 8 + 48 = 56.
		uint offset = 8 + numProperties * 8;

		if (info.Codepage != 0)
			WriteShortValue(offsets, data, 1, offset, info.Codepage);
		else
		{
			WriteShortValue(offsets, data, 1, offset, 1252);
			// Writes the default back into info, which changes the caller's object.
			info.Codepage = 1252;
		}

		if (info.Category != null)
			WriteStringValue(offsets, data, 2, offset, info.Category, (ushort)info.Codepage);

		if (info.Presformat != null)
			WriteStringValue(offsets, data, 3, offset, info.Presformat, (ushort)info.Codepage);

		if (info.Bytecount != 0)
			WriteIntValue(offsets, data, 4, offset, info.Bytecount);

		if (info.Linecount != 0)
			WriteIntValue(offsets, data, 5, offset, info.Linecount);

		if (info.Paracount != 0)
			WriteIntValue(offsets, data, 6, offset, info.Paracount);

		if (info.Slidecount != 0)
			WriteIntValue(offsets, data, 7, offset, info.Slidecount);

		if (info.Notecount != 0)
			WriteIntValue(offsets, data, 8, offset, info.Notecount);

		if (info.Hiddencount != 0)
			WriteIntValue(offsets, data, 9, offset, info.Hiddencount);

		if (info.Mmclipcount != 0)
			WriteIntValue(offsets, data, 0xa, offset, info.Mmclipcount);

		if (info.Manager != null)
			WriteStringValue(offsets, data, 0xe, offset, info.Manager, (ushort)info.Codepage);

		if (info.Company != null)
			WriteStringValue(offsets, data, 0xf, offset, info.Company, (ushort)info.Codepage);

		if (info.Cchwithspaces != 0)
			WriteIntValue(offsets, data, 0x11, offset, info.Cchwithspaces);

		if (info.Contenttype != null)
			WriteStringValue(offsets, data, 0x1a, offset, info.Contenttype, (ushort)info.Codepage);

		if (info.Contentstatus != null)
			WriteStringValue(offsets, data, 0x1b, offset, info.Contentstatus, (ushort)info.Codepage);

		if (info.Language != null)
			WriteStringValue(offsets, data, 0x1c, offset, info.Language, (ushort)info.Codepage);

		if (info.Docversion != null)
			WriteStringValue(offsets, data, 0x1d, offset, info.Docversion, (ushort)info.Codepage);

		// Version is always written as 3, and scale and shared-doc as false, whatever info holds.
		// The order of writes does not have to follow the ids, because each pair records its own
		// offset.
		WriteIntValue(offsets, data, 0x17, offset, 3);

		WriteBoolValue(offsets, data, 0xb, offset, false);

		WriteBoolValue(offsets, data, 0x10, offset, info.Linksdirty);

		WriteBoolValue(offsets, data, 0x13, offset, false);

		WriteBoolValue(offsets, data, 0x16, offset, info.Hyperlinkschanged);

		if (info.Docparts != null)
			WriteDocParts(offsets, data, 0xd, offset, info.Docparts, (ushort)info.Codepage);

		if (info.Headingpair != null)
			WriteHeadingPair(offsets, data, 0xc, offset, info.Headingpair, (ushort)info.Codepage);

		// The section size counts the 8 bytes of size and count plus the table and the data.
		array.AddRange(BitConverter.GetBytes((uint)(data.Length + offsets.Length + 8)));   //total property set size

		array.AddRange(BitConverter.GetBytes(numProperties));// numProperties

		array.AddRange(offsets.ToArray());// property id + offset

		array.AddRange(data.ToArray());// property set

		return array.ToArray();
	}

	/// <summary>
	/// Appends one id/offset pair whose offset is offsetPair plus the data length so far. It then
	/// appends a vector of variants that holds, for each heading, a code-page string element
	/// followed by an integer element.
	/// </summary>
	static void WriteHeadingPair(ByteWriter offset, ByteWriter data, uint id, uint offsetPair, VtHeadingPair[] Headingpair, ushort codepage)
	{
		//write offset
		offset.AddRange(BitConverter.GetBytes(id));              //id
		offset.AddRange(BitConverter.GetBytes((uint)(offsetPair + data.Length)));    // index

		//write data
		data.AddRange(BitConverter.GetBytes((ushort)0x100C));    //vector type
		data.AddRange(BitConverter.GetBytes((ushort)0));         //dummy

		data.AddRange(BitConverter.GetBytes((uint)(Headingpair.Length*2)));   //count
		for (int i = 0; i < Headingpair.Length; i++)
		{
			#region Write Data

			data.AddRange(BitConverter.GetBytes((ushort)(0x001E)));   // ANSI name
			data.AddRange(BitConverter.GetBytes((ushort)0));         //dummy
			// Codepage 0xFDE9 (65001) maps to Encoding.UTF8, and any other value goes to
			// Encoding.GetEncoding, which throws for codepages the runtime does not provide.
			byte[] name = (codepage == 0xFDE9 ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(codepage)).GetBytes(Headingpair[i].headingString);
			// The length includes the null terminator appended after the bytes, with no padding,
			// which is how ReadHeadingPair advances past it.
			data.AddRange(BitConverter.GetBytes((uint)(name.Length + 1)));   // string length
			// write string
			data.AddRange(name);
			data.Add(0);
			// The 3 is the 4-byte type field of the integer element that follows.
			data.AddRange(BitConverter.GetBytes(3));
			data.AddRange(BitConverter.GetBytes(Headingpair[i].headerParts));
			#endregion

		}
		
	}

	/// <summary>
	/// Always writes code-page strings (0x101E), each with a byte length that includes its null
	/// terminator, so ReadDocparts reads them back through its 0x101E path.
	/// </summary>
	static void WriteDocParts(ByteWriter offset, ByteWriter data, uint id, uint offsetPair, string[] parts, ushort codepage)
	{
		//write offset
		offset.AddRange(BitConverter.GetBytes(id));              //id
		offset.AddRange(BitConverter.GetBytes((uint)(offsetPair + data.Length)));    // index

		//write data
		data.AddRange(BitConverter.GetBytes((ushort)0x101E));    //vector type
		data.AddRange(BitConverter.GetBytes((ushort)0));         //dummy

		data.AddRange(BitConverter.GetBytes((uint)(parts.Length)));   //count
		for (int i = 0; i < parts.Length; i++)
		{
			byte[] part = (codepage == 0xFDE9 ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(codepage)).GetBytes(parts[i]);
			data.AddRange(BitConverter.GetBytes((uint)(part.Length + 1)));
			data.AddRange(part);
			data.Add(0);	// null char
		}
	}

	#endregion

}
