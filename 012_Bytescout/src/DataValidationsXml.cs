using System.Xml;
using Bytescout.Spreadsheet;

/// <summary>
/// Data validations of a worksheet part. The part's element and attribute names are among the
/// library's hidden strings, so no validation element is recognised when a sheet is read and
/// none is written when it is saved; validations still load from and save to XLS records.
/// </summary>
internal static class DataValidationsXml
{
	/// <summary>Reads the validations element of a sheet.</summary>
	public static void ReadDataValidations(XmlReader reader, Worksheet worksheet)
	{
	}

	/// <summary>Writes the validations of a sheet.</summary>
	public static void WriteDataValidations(WorkbookPackage package, XmlWriter writer, FormatSource validations)
	{
	}
}
