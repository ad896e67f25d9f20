/*
 * Describes one defined name: its name, optional formula text and an integer index, taken from a
 * DefinedNameRecord or from the attributes of a "colDefinition" XML element. AddTo turns it back
 * into a DefinedNameRecord on a SupBookRecord, compiling the formula against the workbook after
 * splicing the workbook path into it. WriteXml writes the same three attributes that the XML
 * constructor reads.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class SheetReference
{
	private string _sColName;
	private string _sColType;
	private int _iTypeDefMax = -1;
	public SheetReference(DefinedNameRecord nameRecord, StringList strings)
	{
		this._sColName = nameRecord.Name;
		if (nameRecord.ExtraData != null && nameRecord.ExtraData.Length > 0)
			this._sColType = FormulaParser.DecompileFormula(nameRecord.ExtraData, strings);
		// Kept one lower than the record's SheetIndex; e.g. SheetIndex 0 gives -1, which WriteXml
		// omits.
		this._iTypeDefMax = nameRecord.SheetIndex - 1;
	}
	public SheetReference(XmlReader xmlRdr)
	{
		string strTemp = xmlRdr.GetAttribute("colName");
		if (strTemp != null && strTemp.Length > 0) this._sColName = strTemp; else throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(ResourceStrings.MISSING_ATTRIBUTE, "colName"));
		strTemp = xmlRdr.GetAttribute("colType");
		if (strTemp != null && strTemp.Length > 0) this._sColType = strTemp;
		strTemp = xmlRdr.GetAttribute("maxTypeDef");
		// An absent attribute keeps -1.
		if (strTemp != null) this._iTypeDefMax = Int32.Parse(strTemp);
	}
	public string Name
	{
		get
		{
			return this._sColName;
		}
	}
	public string Formula
	{
		get
		{
			return this._sColType;
		}
	}
	public int Index
	{
		get
		{
			return this._iTypeDefMax;
		}
	}
	public void AddTo(Workbook wb, SupBookRecord supBook)
	{
		DefinedNameRecord nameRecord;
		// Null or empty formula text gives a record holding the name alone.
		if (this._sColType == null || this._sColType == "")
		{
			nameRecord = new DefinedNameRecord(this._sColName);
		} else
		{
			byte[] data;
			// Text that starts with '#' and ends with '!' goes through ResolveErrorReference
			// instead of being compiled.
			if (this._sColType[0] == '#' && this._sColType[this._sColType.Length - 1] == '!')
			{
				data = FormulaParser.ResolveErrorReference(supBook.WorkbookPath, this._sColName, wb);
			} else
			{
				string sFormula;
				// The path text goes in after the first character, or after the second when that
				// one is a quote, so a quoted name keeps its quote ahead of the path; e.g.
				// "=Sheet1!A1" gets it right after "=".
				if (this._sColType[1] == '\'')
					sFormula = this._sColType.Insert(2, StringTable3.GetString("", 62160) + supBook.WorkbookPath + StringTable3.GetString("", 63570));
				else
					sFormula = this._sColType.Insert(1, StringTable3.GetString("", 62160) + supBook.WorkbookPath + StringTable3.GetString("", 63570));
				data = FormulaParser.CompileReferenceBytes(sFormula, wb);
			}
			nameRecord = new DefinedNameRecord(this._sColName, data, this._iTypeDefMax);
		}
		supBook.AddNameRecord(nameRecord);
	}
	public void WriteXml(System.Xml.XmlWriter wrt)
	{
		XmlWriter xmlWrt = wrt;
		xmlWrt.WriteStartElement("colDefinition");
		xmlWrt.WriteAttributeString("colName",this.Name);
		// colType is written only when non-empty, which matches the XML constructor ignoring an
		// empty one.
		if(this._sColType != null && this._sColType != "")
		xmlWrt.WriteAttributeString("colType",this.Formula);
		if(this._iTypeDefMax > -1)
			xmlWrt.WriteAttributeString("maxTypeDef",this._iTypeDefMax.ToString());
		xmlWrt.WriteEndElement();
	}
}
