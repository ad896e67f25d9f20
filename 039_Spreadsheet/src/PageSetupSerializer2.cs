/*
 * Maps a worksheet's six page margins between XML attributes in inches and PageSetup properties in
 * points. Reading starts from fixed defaults and overrides each margin whose attribute is present,
 * then converts all six with SpreadsheetUtils.InchesToPoints. Writing converts back with
 * PointsToInches and always writes all six attributes. Numbers are parsed and formatted with the
 * invariant culture, so the decimal separator does not depend on the machine's locale.
 */
using ClassLibrary;
using System.Xml;
using System.Drawing.Imaging;
using System.Globalization;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Styling;
using Bytescout.Spreadsheet.Drawing.Charts;

internal class PageSetupSerializer2
{
	public static void ReadPageSetup(XmlReader _reader, Worksheet _sheet)
	{
		// Defaults in inches cover any margin whose attribute is absent; for example, an element
		// with only a top attribute leaves bottom at 0.75 and left at 0.7.
		double _bottommargin = 0.75, _footermargin = 0.3, _headermargin = 0.3, _leftmargin = 0.7, _rightmargin = 0.7, _topmargin = 0.75;
		while (_reader.MoveToNextAttribute())
		{
			switch (_reader.Name)
			{
				// double.Parse throws on a non-numeric value; since the sheet is only assigned
				// after the loop, a failed parse leaves all of the sheet's margins unchanged.
				case ObfuscatedStrings.bottom: _bottommargin = double.Parse(_reader.Value, CultureInfo.InvariantCulture); break;
				case ObfuscatedStrings.footer: _footermargin = double.Parse(_reader.Value, CultureInfo.InvariantCulture); break;
				case ObfuscatedStrings.head: _headermargin = double.Parse(_reader.Value, CultureInfo.InvariantCulture); break;
				case ObfuscatedStrings.left: _leftmargin = double.Parse(_reader.Value, CultureInfo.InvariantCulture); break;
				case ObfuscatedStrings.scenario: _rightmargin = double.Parse(_reader.Value, CultureInfo.InvariantCulture); break;
				case ObfuscatedStrings.top: _topmargin = double.Parse(_reader.Value, CultureInfo.InvariantCulture); break;
			}
		}
		// Returns the reader to the element node after the attribute walk, so the caller continues
		// from the element.
		_reader.MoveToElement();

		_sheet.PageSetup.BottomMargin = SpreadsheetUtils.InchesToPoints(_bottommargin);
		_sheet.PageSetup.LeftMargin = SpreadsheetUtils.InchesToPoints(_leftmargin);
		_sheet.PageSetup.RightMargin = SpreadsheetUtils.InchesToPoints(_rightmargin);
		_sheet.PageSetup.TopMargin = SpreadsheetUtils.InchesToPoints(_topmargin);
		_sheet.PageSetup.FooterMargin = SpreadsheetUtils.InchesToPoints(_footermargin);
		_sheet.PageSetup.HeaderMargin = SpreadsheetUtils.InchesToPoints(_headermargin);
	}

	/// <summary>
	/// Every margin is written, even one equal to a reading default, so values stay explicit when
	/// the file is read back.
	/// </summary>
	public static void WritePageSetup(XmlWriter _writer, Bytescout.Spreadsheet.BaseClasses.PageSetup _pagesetup)
	{
		_writer.WriteStartElement(ObfuscatedStrings.mentionWheedler);

		_writer.WriteAttributeString(ObfuscatedStrings.left, (SpreadsheetUtils.PointsToInches(_pagesetup.LeftMargin)).ToString(CultureInfo.InvariantCulture));

		_writer.WriteAttributeString(ObfuscatedStrings.scenario, (SpreadsheetUtils.PointsToInches(_pagesetup.RightMargin)).ToString(CultureInfo.InvariantCulture));

		_writer.WriteAttributeString(ObfuscatedStrings.top, (SpreadsheetUtils.PointsToInches(_pagesetup.TopMargin)).ToString(CultureInfo.InvariantCulture));
		_writer.WriteAttributeString(ObfuscatedStrings.bottom, (SpreadsheetUtils.PointsToInches(_pagesetup.BottomMargin)).ToString(CultureInfo.InvariantCulture));

		_writer.WriteAttributeString(ObfuscatedStrings.head, (SpreadsheetUtils.PointsToInches(_pagesetup.HeaderMargin)).ToString(CultureInfo.InvariantCulture));
		_writer.WriteAttributeString(ObfuscatedStrings.footer, (SpreadsheetUtils.PointsToInches(_pagesetup.FooterMargin)).ToString(CultureInfo.InvariantCulture));

		_writer.WriteEndElement();
	}
}
