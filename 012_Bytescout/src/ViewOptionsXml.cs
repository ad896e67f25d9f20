/*
 * Reads and writes one selection element for a ViewOptions pane. Reading maps the pane attribute
 * to one of four pane slots and stores the active cell, active cell id and space-separated ranges
 * there. Writing rebuilds those values and omits the element, or each attribute, when it holds the
 * default.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Structures;
using System.Globalization;
using System.Text;
using System.Xml;

internal class ViewOptionsXml
{
	public static void ReadViewOptions(XmlReader reader, ViewOptions options)
	{
		// These defaults stand in for any attribute that is absent.
		string activeCell = "A1";
		string sqref = "A1";
		PaneTypes pt = PaneTypes.topLeft;
		uint activeCellId = 0u;
		if (reader.HasAttributes)
		{
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
				case "pane":
					switch (reader.Value)
					{
					case "bottomLeft":
						pt = PaneTypes.bottomLeft;
						break;
					case "topRight":
						pt = PaneTypes.topRight;
						break;
					case "bottomRight":
						pt = PaneTypes.bottomRight;
						break;
					}
					break;
				case "activeCell":
					activeCell = reader.Value;
					break;
				case "activeCellId":
					// A value that is not an unsigned integer makes uint.Parse throw.
					activeCellId = uint.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					break;
				case "sqref":
					sqref = reader.Value;
					break;
				}
			}
			// Returns the reader from the last attribute to the element so the caller can continue
			// from there.
			reader.MoveToElement();
		}
		PaneSettings paneSettings = null;
		// topLeft, or any unrecognised pane value, uses slot 0; topRight, bottomLeft and
		// bottomRight use slots 1, 2 and 3.
		switch (pt)
		{
		case PaneTypes.topRight:
			paneSettings = options.GetPane(1);
			break;
		case PaneTypes.bottomLeft:
			paneSettings = options.GetPane(2);
			break;
		case PaneTypes.bottomRight:
			paneSettings = options.GetPane(3);
			break;
		default:
			paneSettings = options.GetPane(0);
			break;
		}
		paneSettings.ActivePane = pt;
		CellAddress cellAddress = CellAddress.GetCellAddress(activeCell);
		paneSettings.SplitRow = cellAddress.Row;
		paneSettings.SplitColumn = cellAddress.Column;
		paneSettings.Flags = activeCellId;
		// Each space-separated piece becomes one CellsRange in a new list that replaces any
		// earlier selection.
		string[] ranges = sqref.Split(' ');
		paneSettings.Selection = new CellRangeList();
		for (int j = 0; j < ranges.Length; j++)
		{
			paneSettings.Selection.Add(new CellsRange(ranges[j]));
		}
	}

	public static void WritePanes(XmlWriter writer, PaneSettings pane)
	{
		// The row is increased by one before formatting, and the result is compared with "A1".
		string text = XlsxStyleConverter.FormatCellAddress(pane.SplitColumn, pane.SplitRow + 1);
		StringBuilder stringBuilder = new StringBuilder();
		int index = 0;
		// All ranges but the last are followed by a space, so "A1", "B2:C3" and "D4" give "A1
		// B2:C3 D4". An empty selection gives an empty string, which differs from "A1" and so is
		// written as sqref.
		while (index < pane.Selection.Count - 1)
		{
			stringBuilder.Append(pane.Selection[index].ToCellReference());
			stringBuilder.Append(' ');
			index++;
		}
		for (; index < pane.Selection.Count; index++)
		{
			stringBuilder.Append(pane.Selection[index].ToCellReference());
		}
		string s = stringBuilder.ToString();
		// Fully default settings write no element at all.
		if (text == "A1" && s == "A1" && pane.ActivePane == PaneTypes.topLeft)
		{
			return;
		}
		writer.WriteStartElement("selection");
		// topLeft writes no pane attribute.
		switch (pane.ActivePane)
		{
		case PaneTypes.topRight:
			writer.WriteAttributeString("pane", "topRight");
			break;
		case PaneTypes.bottomLeft:
			writer.WriteAttributeString("pane", "bottomLeft");
			break;
		case PaneTypes.bottomRight:
			writer.WriteAttributeString("pane", "bottomRight");
			break;
		}
		if (text != "A1")
		{
			writer.WriteAttributeString("activeCell", text);
		}
		if (pane.Flags != 0)
		{
			writer.WriteAttributeString("activeCellId", pane.Flags.ToString(CultureInfo.InvariantCulture));
		}
		if (s != "A1")
		{
			writer.WriteAttributeString("sqref", s);
		}
		writer.WriteEndElement();
	}
}
