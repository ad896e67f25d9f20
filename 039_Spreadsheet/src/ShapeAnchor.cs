/*
 * Holds the cell position of one corner of a picture or chart, taken from the shape's top-left or
 * bottom-right corner depending on the flag, and round-trips it through XML. WriteXml emits four
 * child elements under one wrapper, and the XmlReader constructor reads them back through
 * LoadFromXML with the same tag-to-field mapping.
 */
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

/// <summary>
/// Stores a column and row index, each with an offset inside that cell.
/// </summary>
internal struct ShapeAnchor
{
	public int FromColumn;
	public int FromColumnOffset;
	public int FromRow;
	public int FromRowOffset;

	// PictureShape-related implementation
	public ShapeAnchor(PictureShape largePictureShape, bool threated)
	{
		// True takes the left/top corner, false takes the right/bottom corner.
		if (threated)
		{
			FromColumn = largePictureShape.LeftColumn;
			FromColumnOffset = (int) largePictureShape.LeftX;
			FromRow = largePictureShape.TopRow;
			FromRowOffset = (int) largePictureShape.TopY;
		}
		else
		{
			FromColumn = largePictureShape.RightColumn;
			FromColumnOffset = (int) largePictureShape.RightX;
			FromRow = largePictureShape.BottomRow;
			FromRowOffset = (int) largePictureShape.BottomY;
		}
	}

	// Chart-related implementation
	public ShapeAnchor(Chart chart, bool threated)
	{
		if (threated)
		{
			FromColumn = chart.ChartArea.LeftColumn;
			// Chart areas carry only whole cells here, so both offsets are always zero.
			FromColumnOffset = 0;
			FromRow = chart.ChartArea.TopRow;
			FromRowOffset = 0;
		}
		else
		{
			FromColumn = chart.ChartArea.RightColumn;
			FromColumnOffset = 0;
			FromRow = chart.ChartArea.BottomRow;
			FromRowOffset = 0;
		}
	}

	// XML loading infrastructure
	public ShapeAnchor(XmlReader reader)
	{
		// C# requires every struct field to be assigned before the constructor calls an instance
		// method such as LoadFromXML.
		FromColumn = 0;
		FromColumnOffset = 0;
		FromRow = 0;
		FromRowOffset = 0;

		LoadFromXML(reader);
	}

	/// <summary>
	/// The nsPrefix is added to each child tag name but not to mainTag.
	/// </summary>
	public void WriteXml(XmlWriter writer, string mainTag, string nsPrefix)
	{
		writer.WriteStartElement(mainTag);

		{
			writer.WriteStartElement(nsPrefix + SpreadsheetWorkbook.A_xoffset);
			writer.WriteString(FromColumn.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement(nsPrefix + SpreadsheetWorkbook.A_yoffset);
			writer.WriteString(FromColumnOffset.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement(nsPrefix + SpreadsheetWorkbook.A_row);
			writer.WriteString(FromRow.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement(nsPrefix + SpreadsheetWorkbook.A_column);
			writer.WriteString(FromRowOffset.ToString());
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
	}

	private void LoadFromXML(XmlReader reader)
	{
		// An empty element leaves all four fields at zero.
		if (reader.IsEmptyElement)
		{
			// nothing specified within the tag
			return;
		}
		else
		{
			int startDepth = reader.Depth;
			// Stops once the reader leaves the subtree of the starting element.
			while (reader.Read() && (reader.Depth > startDepth))
			{
				if (reader.IsStartElement())
				{
					// parsing awaited values

					switch (reader.LocalName)
					{
						case SpreadsheetWorkbook.A_xoffset:
							// Non-integer text makes int.Parse throw, and child elements with
							// unknown names are skipped.
							FromColumn = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
							break;
						case SpreadsheetWorkbook.A_yoffset:
							FromColumnOffset = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
							break;
						case SpreadsheetWorkbook.A_row:
							FromRow = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
							break;
						case SpreadsheetWorkbook.A_column:
							FromRowOffset = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
							break;
						default:
							break;
					}
				}
			}
		}
	}
}
