/*
 * Converts between a SummaryInformation object and the bytes of a single-section property set
 * stream, on top of PropertySetReader. BuildStream lays out a 48-byte header, then a section
 * holding its size, a property count, an index of id and offset pairs, and the values; the third
 * constructor hands that result to the base. ReadProperties walks the same layout in base.afqw and
 * dispatches on each property id. Offsets in the index are relative to the section, which both
 * sides place at byte 48.
 */
using Bytescout.MSCompoundFile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal class SummaryInformationStream : PropertySetReader
{
	/// <summary>
	/// constructor for writing a new file
	/// </summary>
	public SummaryInformationStream(System.IO.Stream stream, EncryptionContext FAT, uint sectorIndex, uint size)
		: base(stream, FAT, sectorIndex, size)
	{ }

	/// <summary>
	/// constructor for reading a file
	/// </summary>
	/// <param name="data"></param>
	public SummaryInformationStream(byte[] data)
		: base(data)
	{ }

	/// <summary>
	/// Builds the bytes first, so constructing from a SummaryInformation whose Codepage is 0 also
	/// sets that object's Codepage to 1252.
	/// </summary>
	public SummaryInformationStream(SummaryInformation sInfo)
		: base(SummaryInformationStream.BuildStream(sInfo))
	{ }

	/// <summary>
	/// gets a SummaryInformation object created from the stream's content
	/// </summary>
	public SummaryInformation ReadProperties()
	{
		//the new SummaryInformations object
		SummaryInformation info = new SummaryInformation();

		//Number of properties in the section
		uint numProperties = BitConverter.ToUInt32(base.afqw, 52);
		// Used for strings until a codepage property is read; strings indexed before that entry
		// are decoded with 1252, and if the stream has none, 1252 is reported.
		ushort codePageID = 1252;

		// Index entries start at 56, right after the section size at 48 and the count at 52, and
		// take 8 bytes each: id, then offset. For i = 2 the id is at 72 and its offset at 76.
		for (int i = 0; i < numProperties; i++)
		{
			//Property-ID
			uint PropertySetID = BitConverter.ToUInt32(base.afqw, 56 + (i * 8));
			//Offset for property from beginning of the section
			uint PropertyOffset = BitConverter.ToUInt32(base.afqw, 56 + (i * 8) + 4);

			// Each offset is section-relative, so 48 is added. The value's type field sits there
			// and its data four bytes later, which is why the numeric cases read at +52.
			switch (PropertySetID)
			{
				case 1: //Codepage
					// Stored as a 16-bit value; it governs every string property that comes later
					// in the index.
					codePageID = BitConverter.ToUInt16(base.afqw, (int)PropertyOffset + 48 + 4);
					break;
				case 2: //Title
					info.Title = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 3: //Subject
					info.Subject = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 4: //Author
					info.Author = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 5: //Keywords
					info.Keywords = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 6: //Comments
					info.Comments = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 7: //Template
					info.Template = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 8: //LastAuthor
					info.LastAuthor = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 9: //RevisionNumber
					info.RevisionNumber = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 10: //CreateTime/Date
					// Time properties pass the property start, type field included, to
					// ReadIntPair, as the string cases do.
					info.afqe = ReadIntPair((int)PropertyOffset + 48);
					break;
				case 11: //LastSaveTime
					info.afqf = ReadIntPair((int)PropertyOffset + 48);
					break;
				case 12: //LastPrinted
					info.afqg = ReadIntPair((int)PropertyOffset + 48);
					break;
				case 13: //EditTime
					info.afqh = ReadIntPair((int)PropertyOffset + 48);
					break;
				case 14: //PageCount
					info.PageCount = BitConverter.ToInt32(base.afqw, (int)PropertyOffset + 48 + 4);
					break;
				case 15: //WordCount
					info.WordCount = BitConverter.ToInt32(base.afqw, (int)PropertyOffset + 48 + 4);
					break;
				case 16: //CharCount
					info.CharCount = BitConverter.ToInt32(base.afqw, (int)PropertyOffset + 48 + 4);
					break;
				case 18: //ApplicationName
					info.ApplicationName = ReadStringValue((int)PropertyOffset + 48, codePageID);
					break;
				case 19: //Security
					info.Security = BitConverter.ToInt32(base.afqw, (int)PropertyOffset + 48 + 4);
					break;
				default:
					// Ids not handled here are skipped without an error.
					continue;
			}
		}

		// The cast wraps codepages above 32767, e.g. 65001 becomes -535; BuildStream casts back to
		// ushort, so the value round-trips.
		info.Codepage = (short)codePageID;

		return info;
	}

	/// <summary>
	/// Creates a SummaryInformation stream from of a SummaryInformations object
	/// </summary>
	/// <param name="sInfo"></param>
	public static byte[] BuildStream(SummaryInformation sInfo)
	{
		//Used for collecting the data for the actual stream
		ByteList SummaryInfoStreamData = new ByteList();

		// Header length
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((ushort)0xFFFE)); //ByteOrder
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((ushort)0x0000)); //Format
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((uint)0x00020006)); //OS-Version
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((ulong)0)); //CLSID
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((ulong)0)); //CLSID
		// These header fields total 28 bytes; with the 16-byte FMTID and 4-byte address that
		// follow, the section starts at 48, which is the address written below.
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((uint)0x00000001)); //Section Count

		// Section FMTID
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((uint)0xF29F85E0));
		// Section FMTID
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((uint)0x10684FF9));
		// Section FMTID
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((uint)0x000891AB));
		// Section FMTID
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((uint)0xD9B3272B));
		// Section address
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((uint)0x00000030));


		// Counting how many Summary Properties we have
		uint pCount = 0;
		// The count must match the properties written below. Each condition here mirrors a write
		// condition, and the codepage is written in both branches, so pCount is at least 1.
		pCount++; //We must add the codepage as property
		if (sInfo.Title != null) pCount++;
		if (sInfo.Subject != null) pCount++;
		if (sInfo.Author != null) pCount++;
		if (sInfo.Keywords != null) pCount++;
		if (sInfo.Comments != null) pCount++;
		if (sInfo.Template != null) pCount++;
		if (sInfo.LastAuthor != null) pCount++;
		if (sInfo.RevisionNumber != null) pCount++;
		// A time pair counts only if either half is non-zero; an all-zero pair is omitted, as are
		// zero counts and null strings.
		if ((sInfo.afqe.afpo != 0) || (sInfo.afqe.afpp != 0)) pCount++;
		if ((sInfo.afqf.afpo != 0) || (sInfo.afqf.afpp != 0)) pCount++;
		if ((sInfo.afqg.afpo != 0) || (sInfo.afqg.afpp != 0)) pCount++;
		if ((sInfo.afqh.afpo != 0) || (sInfo.afqh.afpp != 0)) pCount++;
		if (sInfo.PageCount != 0) pCount++;
		if (sInfo.WordCount != 0) pCount++;
		if (sInfo.CharCount != 0) pCount++;
		if (sInfo.ApplicationName != null) pCount++;
		if (sInfo.Security != 0) pCount++;

		// The value area begins after the 8-byte section header (size and count) and 8 bytes per
		// index entry; with only a title and an author, pCount is 3 and values start at 32.
		uint PropertyOffset = 8 + (8 * pCount);

		//Created used for collecting properties
		ByteList PropertyIndex = new ByteList();
		// Index entries and values are gathered in separate lists because the section size written
		// first depends on both.
		ByteList PropertyData = new ByteList();

		// Codepage
		if (sInfo.Codepage != 0)
		{
			// Written before every string, which ReadProperties needs: it switches from the
			// default codepage only when it reaches this entry.
			PropertySetReader.WriteShortProperty(PropertyIndex, PropertyData, 0x00000001, PropertyOffset, sInfo.Codepage);
		}
		else
		{
			PropertySetReader.WriteShortProperty(PropertyIndex, PropertyData, 0x00000001, PropertyOffset, 1252);
			// Changes the caller's object so it reports the codepage actually written.
			sInfo.Codepage = 1252; //Set to actually used Codepage
		}

		// Title
		if (sInfo.Title != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000002, PropertyOffset, sInfo.Title, (ushort)sInfo.Codepage);
		// Subject
		if (sInfo.Subject != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000003, PropertyOffset, sInfo.Subject, (ushort)sInfo.Codepage);
		// Author
		if (sInfo.Author != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000004, PropertyOffset, sInfo.Author, (ushort)sInfo.Codepage);
		// Keywords
		if (sInfo.Keywords != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000005, PropertyOffset, sInfo.Keywords, (ushort)sInfo.Codepage);
		// Comments
		if (sInfo.Comments != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000006, PropertyOffset, sInfo.Comments, (ushort)sInfo.Codepage);
		// Template
		if (sInfo.Template != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000007, PropertyOffset, sInfo.Template, (ushort)sInfo.Codepage);
		// LastAuthor
		if (sInfo.LastAuthor != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000008, PropertyOffset, sInfo.LastAuthor, (ushort)sInfo.Codepage);
		// RevisionNumber
		if (sInfo.RevisionNumber != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000009, PropertyOffset, sInfo.RevisionNumber, (ushort)sInfo.Codepage);
		// ApplicationName
		if (sInfo.ApplicationName != null) PropertySetReader.WriteStringProperty(PropertyIndex, PropertyData, 0x00000012, PropertyOffset, sInfo.ApplicationName, (ushort)sInfo.Codepage);

		// CreateTime
		if ((sInfo.afqe.afpo != 0) || (sInfo.afqe.afpp != 0)) PropertySetReader.WriteFileTimeProperty(PropertyIndex, PropertyData, 0x0000000A, PropertyOffset, sInfo.afqe);
		// LastSaveTime
		if ((sInfo.afqf.afpo != 0) || (sInfo.afqf.afpp != 0)) PropertySetReader.WriteFileTimeProperty(PropertyIndex, PropertyData, 0x0000000B, PropertyOffset, sInfo.afqf);
		// LastPrinted
		if ((sInfo.afqg.afpo != 0) || (sInfo.afqg.afpp != 0)) PropertySetReader.WriteFileTimeProperty(PropertyIndex, PropertyData, 0x0000000C, PropertyOffset, sInfo.afqg);
		// EditingTime
		if ((sInfo.afqh.afpo != 0) || (sInfo.afqh.afpp != 0)) PropertySetReader.WriteFileTimeProperty(PropertyIndex, PropertyData, 0x0000000D, PropertyOffset, sInfo.afqh);

		// PageCount
		if (sInfo.PageCount != 0) PropertySetReader.WriteIntProperty(PropertyIndex, PropertyData, 0x0000000E, PropertyOffset, sInfo.PageCount);
		// WordCount
		if (sInfo.WordCount != 0) PropertySetReader.WriteIntProperty(PropertyIndex, PropertyData, 0x0000000F, PropertyOffset, sInfo.WordCount);
		// CharCount
		if (sInfo.CharCount != 0) PropertySetReader.WriteIntProperty(PropertyIndex, PropertyData, 0x00000010, PropertyOffset, sInfo.CharCount);
		// Security
		if (sInfo.Security != 0) PropertySetReader.WriteIntProperty(PropertyIndex, PropertyData, 0x00000013, PropertyOffset, sInfo.Security);


		//Write Header-Index-Data to Data Stream
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes((uint)((int)PropertyData.Count + PropertyIndex.Count + 8)));
		// The section size written just before counts its own 8-byte header plus index and values;
		// a 24-byte index with 40 bytes of values gives 72.
		SummaryInfoStreamData.AddRange(BitConverter.GetBytes(pCount));
		//Write Property Index and Property data
		SummaryInfoStreamData.AddRange(PropertyIndex.ToArray());
		// Values follow the index directly, which is where PropertyOffset places the first value.
		SummaryInfoStreamData.AddRange(PropertyData.ToArray());

		return SummaryInfoStreamData.ToArray();
	}
}
