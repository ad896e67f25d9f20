/*
 * Holds one cached cell value (an address, the value text and an ExcelDataType) and moves it
 * between two forms: a binary record built by RecordBuilder, and an "fp" XML element that it
 * writes and reads back. It is built either from the three parts or from an XmlReader positioned
 * on an "fp" element. EncodeValue and WriteXml read the same fields, so a value read from XML can
 * be re-encoded as a record. The type is written as a table string per data type, and an optional
 * integer "rid" is carried through unchanged.
 */
using System;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class CellValue
{
	private string _sObjectData;
	private string _sObjectName;
	/// <summary>
	/// Defaults to Number, so a value read from XML without a "t" attribute keeps Number and is
	/// encoded as a number.
	/// </summary>
	private ExcelDataType _t = ExcelDataType.Number;
	/// <summary>
	/// -1 means no relation; WriteXml only emits "rid" for values above -1.
	/// </summary>
	private int _iRelation = -1;
	public CellValue(string sName, string sData, ExcelDataType t)
	{
		this._sObjectName = sName;
		this._sObjectData = sData;
		this._t = t;
	}
	public CellValue(XmlReader xmlRdr)
	{
		// A null reader leaves the address and data null and the type at Number.
		if (xmlRdr == null) return;
		ReadXml(xmlRdr);
	}
	public string Address
	{
		get
		{
			return this._sObjectName;
		}
		set
		{
			this._sObjectName = value;
		}
	}
	/// <summary>
	/// Picks the record builder from the data type, but null or empty data gives a blank record
	/// whatever the type. Date shares the Number path, so a date must already be stored as numeric
	/// text; e.g. "45000.5" gives a number record holding 45000.5.
	/// </summary>
	public byte[] EncodeValue()
	{
		if(this._sObjectData != null && this._sObjectData != String.Empty)
		{
			switch (this._t)
			{
				case ExcelDataType.Bool:
					bool bData = StyleConverter.ParseFlag(this._sObjectData);
					return RecordBuilder.BuildBoolRecord(bData.ToString());
				case ExcelDataType.Error:
					return RecordBuilder.BuildErrorCodeRecord(this._sObjectData);
				case ExcelDataType.Date:
				case ExcelDataType.Number:
					// The invariant culture keeps "1.5" meaning one and a half under any thread
					// culture; non-numeric text throws FormatException.
					return RecordBuilder.BuildNumberRecord(Double.Parse(this._sObjectData, CultureInfo.InvariantCulture));
				case ExcelDataType.InlineString:
				case ExcelDataType.SharedString:
				case ExcelDataType.String:
					return RecordBuilder.BuildStringRecord(this._sObjectData);
				// Invalid and any other type fall back to a blank record.
				default:
					return RecordBuilder.BuildBlankRecord();
			}
		}
		return RecordBuilder.BuildBlankRecord();
	}
	public void WriteXml(XmlWriter xmlWrt)
	{
		xmlWrt.WriteStartElement("fp");
		xmlWrt.WriteAttributeString("n", this._sObjectName);
		// Number and Invalid have no case here, so they are written without a "t" attribute and
		// read back as Number.
		switch (this._t)
		{
			case ExcelDataType.Bool:
				xmlWrt.WriteAttributeString("t", StringTable3.GetString("", 60316));
				break;
			case ExcelDataType.Date:
				xmlWrt.WriteAttributeString("t", StringTable3.GetString("", 59470));
				break;
			case ExcelDataType.Error:
				xmlWrt.WriteAttributeString("t", StringTable3.GetString("", 59704));
				break;
			case ExcelDataType.InlineString:
				xmlWrt.WriteAttributeString("t", StringTable3.GetString("", 59719));
				break;
			case ExcelDataType.SharedString:
				xmlWrt.WriteAttributeString("t", StringTable3.GetString("", 60874));
				break;
			case ExcelDataType.String:
				xmlWrt.WriteAttributeString("t", StringTable3.GetString("", 61550));
				break;
		}
		if (this._iRelation > -1) xmlWrt.WriteAttributeString("rid", this._iRelation.ToString());
		// The "v" child is omitted for null or empty data, and ReadXml then leaves the data null.
		if (this._sObjectData != null && this._sObjectData.Length > 0)
		{
			xmlWrt.WriteStartElement("v");
			xmlWrt.WriteString(_sObjectData);
			xmlWrt.WriteEndElement();
		}
		xmlWrt.WriteEndElement();
	}
	/// <summary>
	/// Expects the reader on an "fp" start element. A missing or empty "n" throws
	/// OpenXMLParserException, and a non-integer "rid" throws from Int32.Parse.
	/// </summary>
	public void ReadXml(XmlReader xmlRdr)
	{
		string strTemp = xmlRdr.GetAttribute("n");
		if (strTemp != null && strTemp.Length > 0) this._sObjectName = strTemp; else throw new OpenXMLParserException(string.Format(ResourceStrings.MISSING_ATTRIBUTE, "n"));
		strTemp = xmlRdr.GetAttribute("t");
		if(strTemp != null)
		{
			// Any "t" text that matches none of these table strings becomes Number.
			if (strTemp == StringTable3.GetString("", 59977))
				this._t = ExcelDataType.Bool;
			else if (strTemp == StringTable3.GetString("", 59156))
				this._t = ExcelDataType.Date;
			else if (strTemp == StringTable3.GetString("", 57842))
				this._t = ExcelDataType.Error;
			else if (strTemp == StringTable3.GetString("", 57595))
				this._t = ExcelDataType.InlineString;
			else if (strTemp == StringTable3.GetString("", 59236))
				this._t = ExcelDataType.Number;
			else if (strTemp == StringTable3.GetString("", 58949))
				this._t = ExcelDataType.SharedString;
			else if (strTemp == StringTable3.GetString("", 57739))
				this._t = ExcelDataType.String;
			else
				this._t = ExcelDataType.Number;
		}
		string sRel = xmlRdr.GetAttribute("rid");
		if (sRel != null) this._iRelation = Int32.Parse(sRel);
		// A self-closing element has no "v" child, so the reader is left on it.
		if (xmlRdr.IsEmptyElement)
		{
			return;
		}
		// The loop reads only descendants and stops at the first node back at the element's own
		// depth; children other than "v" are skipped.
		int depth = xmlRdr.Depth;
		while (xmlRdr.Read() && xmlRdr.Depth > depth)
		{
			if (xmlRdr.IsStartElement())
			{
				switch (xmlRdr.LocalName)
				{
					case "v":
						this._sObjectData = xmlRdr.ReadString();
						break;
				}
			}
		}
	}
}
