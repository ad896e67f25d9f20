/*
 * Finds a display name in a name table and keeps the table's raw bytes for output. ReadFrom loads
 * every record and picks a text through a fixed fallback of platform, encoding and language
 * triples. It then discards the records and rereads the whole table into a byte array that ToBytes
 * returns as is. FindRecord works only while ReadFrom runs.
 */
using System;
using System.Collections.Generic;

class NameTable : SubtableBase
{
	public string Text { get { return tableText; } }

	public override void ReadFrom(ByteStream bytes, int single_offset, int single_size)
	{
		if (single_size < 0 || single_offset <= 0 || single_offset >= bytes.aqdw)
			throw new InvalidFontException();

		// set read position
		bytes.aqdv = single_offset;

		ushort tableVersion = (ushort)bytes.ajjx();
		ushort recordsCount = (ushort)bytes.ajjx();
		ushort storageOffset = (ushort)bytes.ajjx();

		encodingRecords = new List<NameRecord>();
		for (int k = 0; k < recordsCount; k++)
			encodingRecords.Add(NameRecord.ReadRecord(bytes));

		// Text offsets are taken relative to the position just after the last record.
		ReadSubTable(bytes, bytes.aqdv);

		encodingRecords.Clear();
		encodingRecords = null;

		// Reading the text moved the position, so it is reset before single_size bytes are copied
		// from the table start.
		mapDataArray = new byte[single_size];
		bytes.aqdv = single_offset;

		bytes.ajjv(mapDataArray);
	}

	public override byte[] ToBytes(ushort[] gid_translate)
	{
		return mapDataArray;
	}

	private void ReadSubTable(ByteStream bytes, long fpos)
	{
		// Order tried: (3,1,1033), (3,0,1033), (1,0,0), (2,2,0); the first non-empty text wins,
		// else a resource string is used.
		string s = ReadTableText(3, 1, 1033, bytes, fpos);
		if (s == "")
		{
			s = ReadTableText(3, 0, 1033, bytes, fpos);
			if (s == "")
			{
				s = ReadTableText(1, 0, 0, bytes, fpos);
				if (s == "")
					s = ReadTableText(2, 2, 0, bytes, fpos);
			}
		}

		if (s != "")
		{
			tableText = s;
			return;
		}
		tableText = ResourceKeys.GetString("Charset_Symbol", 58920);
	}

	private string ReadTableText(ushort PlatformID, ushort EncodingID, ushort LanguageID, ByteStream bytes, long fpos)
	{
		// Tries name id 4, then 6, then id 1 joined directly to id 2, e.g. "Sans" and "Bold" give
		// "SansBold"; a style text of "NA" is dropped.
		var record = FindRecord(PlatformID, EncodingID, LanguageID, 4);

		if (record != null)
			return ReadRecordText(record, bytes, fpos);

		record = FindRecord(PlatformID, EncodingID, LanguageID, 6);
		if (record != null)
		{
			return ReadRecordText(record, bytes, fpos);
		}

		// return full name
		var familyNameRecord = FindRecord(PlatformID, EncodingID, LanguageID, 1);
		var styleNameRecord = FindRecord(PlatformID, EncodingID, LanguageID, 2);

		if (familyNameRecord != null)
		{
			string retStr = ReadRecordText(familyNameRecord, bytes, fpos);
			string familyName = "";
			if (styleNameRecord != null)
			{
				familyName = ReadRecordText(styleNameRecord, bytes, fpos);
				if (familyName == "NA")
					familyName = "";
			}

			return retStr + familyName;
		}

		return "";
	}

	private string ReadRecordText(NameRecord record, ByteStream bytes, long fpos)
	{
		int size = record.Length;

		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		byte[] recordBytesData = new byte[size];
		bytes.aqdv = (int)(fpos + record.Offset);
		bytes.ajjv(recordBytesData);

		// Every zero byte is dropped and the rest become chars one by one, so bytes 00 41 00 42
		// give "AB".
		for (int i = 0; i < recordBytesData.Length; i++)
		{
			if (recordBytesData[i] != 0)
				sb.Append((char)recordBytesData[i]);
		}

		return sb.ToString();
	}

	private NameRecord FindRecord(ushort PlatformID, ushort EncodingID, ushort LanguageID, ushort NameID)
	{
		for (int i = 0; i < encodingRecords.Count; i++)
		{
			var rec = encodingRecords[i];

			if (
				rec.PlatformId == PlatformID
				&&
				rec.EncodingId == EncodingID
				&&
				rec.LanguageId == LanguageID
				&&
				rec.NameId == NameID
				)
			{
				return rec;
			}
		}

		return null;
	}

	private List<NameRecord> encodingRecords = new List<NameRecord>();

	private string tableText = "";

	private byte[] mapDataArray;
}
