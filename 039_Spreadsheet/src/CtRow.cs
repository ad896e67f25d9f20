/*
 * Reads a spreadsheet row element into a worksheet row and writes a worksheet row back out as a
 * row element. On reading, the reader must sit on the row element: ReadAttributes parses the row's
 * attributes, applies them to the row and returns the reader to the element, then ReadCells passes
 * each nested "c" element to WorksheetXmlSerializer.ReadCell. On writing, rows with no non-empty
 * cells and a default or zero height are skipped; otherwise the row index, style, height and
 * hidden flag are written, followed by each cell that carries its own content or style. Row styles
 * are looked up, or appended, in the shared CellFormats list through WriteStyleIndex.
 */
using System;
using System.Xml;
using System.Globalization;
using Bytescout.Spreadsheet;

class CtRow
{
    public static void ReadRowElement(PackageContext package, SheetPart2 sheetPart, XmlReader reader, Worksheet sheet)
    {
        ReadAttributes(package, sheetPart, reader, sheet);
        ReadCells(package, sheetPart, reader, sheet);
    }

    private static void ReadAttributes(PackageContext p, SheetPart2 sheetPart, XmlReader r, Worksheet sheet)
    {
        // A value of -1 or false means the attribute was absent; the later steps test these values
        // to decide what to apply.
        int styleIndex = -1;
        int rowIndex = -1;
        double height = -1;
        bool customFormat = false;
        bool customHeight = false;
        bool hidden = false;
        while (r.MoveToNextAttribute())
        {
            switch (r.Name)
            {
                case "Index":
                    // Numbers are parsed with the invariant culture, so a value that is not an
                    // integer makes int.Parse throw and ends the read.
                    styleIndex = int.Parse(r.Value, CultureInfo.InvariantCulture);
                    break;
                case "r":
                    rowIndex = int.Parse(r.Value, CultureInfo.InvariantCulture);
                    break;
                case "ht":
                    height = Double.Parse(r.Value, CultureInfo.InvariantCulture);
                    break;
                case "customFormat":
                    customFormat = r.Value == "true";
                    break;
                case "customHeight":
                    customHeight = r.Value == "true";
                    break;
                case "hidden":
                    hidden = r.Value == "true";
                    break;
            }
        }
        // Returns the reader from the last attribute to the row element itself, so that ReadCells
        // sees the element's IsEmptyElement and Depth.
        r.MoveToElement();

        CellFormat cellFormat = null;

        if (styleIndex != -1)
        {
            // Any exception from the lookup is swallowed and leaves cellFormat null, so a style
            // index that cannot be resolved only means no row format is applied.
            try
            {
                cellFormat = p.Styles.CellFormats[styleIndex];
            }
            catch (Exception)
            {
            }
        }

        // add new row
        if (rowIndex == -1) rowIndex = sheet.Rows.Items.LastIndex + 1;
        // The "r" attribute is one-based and the Rows collection is zero-based: r="5" selects
        // sheet.Rows[4].
        Row docRow = sheet.Rows[rowIndex - 1];

        // The format and font are copied only when the row declares a custom format and the style
        // lookup succeeded.
        if (customFormat && cellFormat != null)
        {
            docRow.format = cellFormat.FormatIndex;
            docRow.Font = cellFormat.Font.Font;
        }
        if (customHeight)
            docRow.CustomHeight = true;

        // "ht" is in points and RawHeight is in twips (1/20 point): ht="15" gives 300. A row
        // without "ht" takes the sheet's default height.
        if (height > -1)
            docRow.RawHeight = (uint)(height * 20);
        else
            docRow.RawHeight = sheet.DefaultRowHeightTwips;

        // Set unconditionally, so a row without a "hidden" attribute ends up visible.
        docRow.Hidden = hidden;
    }

    private static void ReadCells(PackageContext package, SheetPart2 sheetPart, XmlReader r, Worksheet sheet)
    {
        // A self-closing row has no children, and reading on would consume the elements that
        // follow it.
        if (r.IsEmptyElement) return;
        int startDepth = r.Depth;
        // The loop ends at the row's end tag, the first node at a depth no greater than the row's
        // own.
        while (r.Read() && r.Depth > startDepth)
        {
            if (r.IsStartElement() && r.LocalName == "c")
            {
                WorksheetXmlSerializer.ReadCell(package, sheetPart, r, sheet);
            }
        }
    }

    public static void WriteRow(PackageContext cc, XmlWriter w, Worksheet ws, int row)
    {
        // The row index is zero-based here. A row with no non-empty cells is left out when its
        // RawHeight equals the default: default 300 and RawHeight 300 means nothing is written.
        Row docRow = ws.Rows[row];

        // don't write empty row
        if (!docRow.IsNotEmptyCells &&
            (Math.Abs((long)(docRow.RawHeight - ws.DefaultRowHeightTwips)) <= 0.00001 || docRow.RawHeight == 0)) return;

        //"row" element
        w.WriteStartElement("row");
        //index attribute
        w.WriteAttributeString("r", (row + 1).ToString());

        // style index of row
        if (docRow.StyleIndexApplied)
        {
            // The returned index is one more than the format's position in CellFormats. A format
            // appended to a list of three sits at position 3 and is written as s="4".
            int styleIndex = WriteStyleIndex(cc, docRow);

            w.WriteAttributeString("s", styleIndex.ToString());
            w.WriteAttributeString("customFormat", "true");
        }

        // Example: a RawHeight of 360 twips is written as ht="18" with customHeight="true".
        if (docRow.CustomHeight || Math.Abs((long)(docRow.RawHeight - ws.DefaultRowHeightTwips)) > 0.00001 && docRow.RawHeight != 0)
        {
            double h = docRow.RawHeight / 20.0;
            w.WriteAttributeString("ht", (h).ToString(CultureInfo.InvariantCulture));
            w.WriteAttributeString("customHeight", "true");
        }
        if (docRow.Hidden)
            w.WriteAttributeString("hidden", "true");

        //column elements
        int column = docRow.ColumnMin;
        // If ColumnMin is -1, the loop never runs and the row is written with no cells.
        while (column > -1 && column <= docRow.ColumnMax)
        {
            // A cell is skipped when it is unmodified and both its font and its format equal the
            // workbook default, the row's own value, or, within LastFormatedColumn, the column's
            // value. Such a cell would only repeat formatting that already applies.
            if (!docRow.columns[column].modified &&
                (docRow.columns[column].fontIndex == ws.WorkbookStyles.Fonts[0] || docRow.columns[column].fontIndex == docRow.font ||
                (ws.Columns.LastFormatedColumn > column && docRow.columns[column].fontIndex == ws.Columns[column].fontIndex)) &&
                (docRow.columns[column].formatIndex == ws.WorkbookStyles.Formats[0] || docRow.columns[column].formatIndex == docRow.format ||
                (ws.Columns.LastFormatedColumn > column && docRow.columns[column].formatIndex == ws.Columns[column].formatIndex)))
            {
                column++;
                continue;
            }
            // Built from the zero-based column and the one-based row number.
            string r = StyleConverter.CellReference(column, row + 1);
            WorksheetXmlSerializer.WriteCell(cc, w, docRow.columns[column], r);

            column++;
        }
        w.WriteEndElement();
    }

    // Method for writing style index, used in row and column elements.
    private static int WriteStyleIndex(PackageContext cc, Row row)
    {
        // Finding an existing entry relies on how CellFormat defines equality in IndexOf. When no
        // match is found, a new format is appended at the end of the list.
        CellFormat cellFormat = new CellFormat(row);

        int styleIndex = cc.Styles.CellFormats.IndexOf(cellFormat);

        // adding new style
        if (styleIndex == -1)
        {
            cc.Styles.CellFormats.Add(cellFormat);
            styleIndex = cc.Styles.CellFormats.Count - 1;
        }
        return styleIndex + 1;
    }
}
