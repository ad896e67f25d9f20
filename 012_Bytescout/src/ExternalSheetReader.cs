using System.Xml;
using Bytescout.Spreadsheet;

/// <summary>
/// DDE/OLE link parts of a package. A link read from a package becomes an external link
/// record of the workbook, so that the link indexes of formulas stay in place; the part's
/// element names are among the library's hidden strings, so its content is not read and
/// nothing is written inside the link element.
/// </summary>
internal static class ExternalSheetReader
{
	public static void Read(XmlReader reader, Workbook workbook)
	{
		workbook.externalSheets.Add(new SheetRecord(OptionFlags.Link));
	}

	public static void Write(XmlWriter writer, SheetRecord record)
	{
	}
}
