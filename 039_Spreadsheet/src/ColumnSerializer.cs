/*
 * Converts worksheet column settings to and from XML. WriteColumns gathers the worksheet's column
 * entries, may append one entry carrying the default font and format, and writes each entry that
 * passes a filter. ReadColumns collects entries from the reader's children, then walks them
 * backwards: an entry ending at column 16384 sets the worksheet's default width and format, and
 * every other entry is applied with its custom-width flag recomputed against that default.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet;

internal class ColumnSerializer
{
    public static void WriteColumns(PackageContext context, XmlWriter writer, Worksheet worksheet)
    {
        ColumnList columns = new ColumnList();
        if ((worksheet.Columns.Items.Count > 0))
        {
            for (int i = 0; (i < worksheet.Columns.Items.Count); i++)
            {
                ColumnInfo column = new ColumnInfo(context, worksheet, worksheet.Columns[i]);
                int firstColumn = column.FirstColumn;
                int missingColumn = -1;
                // An entry is kept only when neither its first nor its last column is -1.
                if (((firstColumn != missingColumn)
                            && (column.LastColumn != -1)))
                {
                    columns.Add(column);
                }
            }
        }
        int nextColumn = -1;
        if (((worksheet.DefaultFont != null)
                    && (worksheet.DefaultCellFormat != null)))
        {
            // The default entry starts one past the last kept entry, so a last entry ending at 5
            // gives 6; with no kept entries it starts at 1.
            if ((columns.Count > 0))
            {
                nextColumn = (columns[(columns.Count - 1)].LastColumn + 1);
            }
            else
            {
                nextColumn = 1;
            }
            ColumnInfo defaultColumn = new ColumnInfo(context, worksheet, nextColumn);
            columns.Add(defaultColumn);
        }
        if ((columns.Count > 0))
        {
            // Stored widths are divided by 256, so a default of 2304 compares as 9.0.
            double defaultWidth = (worksheet.DefaultColumnWidth / 256.0);
            writer.WriteStartElement("sheetFormatPr");
            for (int index = 0; (index < columns.Count); index++)
            {
                ColumnInfo column = columns[index];
                // An entry is written when its style index is above zero, when the last entry ends
                // at 16384, when its width differs from the default by more than 0.0001, or when
                // it is hidden.
                if (!((columns[(columns.Count - 1)].LastColumn != 16384)
                            && !(Math.Abs((column.ColumnWidth - defaultWidth)) > 0.0001)
                            && !column.IsHidden)
                            || column.StyleIndex > 0)
                {
                    column.WriteXml(writer);
                }
            }
            writer.WriteEndElement();
        }
    }

    public static void ReadColumns(PackageContext context, XmlReader reader, Worksheet worksheet)
    {
        ColumnList columns = new ColumnList();
        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 57578))
                {
                    columns.Add(new ColumnInfo(context, reader));
                }
            }
        }
        // Walking backwards handles the last entry first, so a trailing entry ending at 16384 sets
        // DefaultColumnWidth before the earlier entries compare their widths against it.
        for (int i = columns.Count - 1; i >= 0; i--)
        {
            ColumnInfo column = columns[i];
            if (column.LastColumn == 16384)
            {
                if (!column.HasCustomWidth)
                {
                    // The width is scaled back by 256 and rounded, so 8.43 becomes 2158.
                    worksheet.DefaultColumnWidth = (uint)Math.Round(column.ColumnWidth * 256.0);
                }
                if (column.StyleIndex >= 0)
                {
                    CellFormat format = null;
                    try
                    {
                        // Any exception from this lookup is swallowed, which leaves format null
                        // and the worksheet defaults unchanged.
                        format = context.Styles.CellFormats[column.StyleIndex];
                    }
                    catch (Exception)
                    {
                    }
                    if (format != null)
                    {
                        worksheet.DefaultCellFormat = format.Format;
                        worksheet.DefaultFont = format.Font;
                    }
                }
            }
            else
            {
                column.HasCustomWidth = worksheet.DefaultColumnWidth != (uint)Math.Round(column.ColumnWidth * 256.0);
                column.ApplyToWorksheet(worksheet);
            }
        }
    }
}
