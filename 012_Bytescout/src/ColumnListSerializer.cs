/*
 * Converts a worksheet's column settings to and from a list of LinkPart range entries in XML.
 * WriteColumns gathers one entry per stored column and adds an open-ended entry that carries the
 * sheet-wide format when one is set. It then writes the qualifying entries inside one container
 * element. ReadColumns parses each matching child element into a LinkPart, then walks the list
 * backwards. An entry ending at 16384 becomes sheet defaults; every other entry is applied to its
 * columns.
 */
using System;
using Bytescout.Spreadsheet;

/// <summary>
/// Read/writes cols
/// </summary>
internal class ColumnListSerializer
{
    /// <summary>
    /// Writes cols
    /// </summary>
    public static void WriteColumns(PackageContext p_file, System.Xml.XmlWriter p_xmlWriter, Bytescout.Spreadsheet.Worksheet p_sheet)
    {
        // Columns that LinkPart left with a -1 index need no entry and are dropped.
        LinkPartList mngDataList = new LinkPartList();
        for (int columnIndex = 0; columnIndex < p_sheet.Columns.columnList.Count; columnIndex++)
        {
            LinkPart mngColInfo = new LinkPart(p_file, p_sheet, p_sheet.Columns[columnIndex]);
            if (mngColInfo.FirstIndex != -1 && mngColInfo.LastIndex != -1)
                mngDataList.Add(mngColInfo);
        }
        // When the sheet has both a font and a format setting, an extra entry runs from just after
        // the last entry's range through 16384; e.g. a last entry ending at column 5 gives a start
        // of 6, and an empty list starts it at 1.
        if (p_sheet.FontSetting != null && p_sheet.FormatSetting != null)
        {
            int firstFreeColumn;
            if (mngDataList.Count > 0)
            {
                firstFreeColumn = mngDataList[mngDataList.Count - 1].LastIndex + 1;
            }
            else
            {
                firstFreeColumn = 1;
            }

            LinkPart p_item = new LinkPart(p_file, p_sheet, firstFreeColumn);
            mngDataList.Add(p_item);
        }
        // With no entries, no container element is written at all.
        if (mngDataList.Count <= 0) return;

        // The default width is divided by 256 to compare with entry widths, so 2560 becomes 10.0.
        double defaultWidth = p_sheet.DefaultColumnWidth / 256.0;
        p_xmlWriter.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57452), 60522));
        for (int i = 0; i < mngDataList.Count; i++)
        {
            LinkPart mngColInfo3 = mngDataList[i];
            // When the last entry ends at 16384, as the extra entry does, every entry is written;
            // otherwise only entries that are hidden or whose width differs from the default by
            // more than 0.0001. If none qualify, the container is written empty.
            if (mngDataList[mngDataList.Count - 1].LastIndex == 16384 ||
                Math.Abs(mngColInfo3.Width - defaultWidth) > 0.0001 || mngColInfo3.Hidden)
            {
                mngColInfo3.WriteXml(p_xmlWriter);
            }
        }
        p_xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Reads cols
    /// </summary>
    public static void ReadColumns(PackageContext p_file, System.Xml.XmlReader p_xmlReader, Bytescout.Spreadsheet.Worksheet p_sheet)
    {
        LinkPartList mngDataList = new LinkPartList();
        if (!p_xmlReader.IsEmptyElement)
        {
            int depth = p_xmlReader.Depth;
            // Every descendant start element with the column element name used by
            // LinkPart.WriteXml becomes an entry, not just direct children.
            while (p_xmlReader.Read() && p_xmlReader.Depth > depth)
            {
                if (!p_xmlReader.IsStartElement() || !(p_xmlReader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 62878), 59709)))
                {
                    continue;
                }
                mngDataList.Add(new LinkPart(p_file, p_xmlReader));
            }
        }
        // Walking backwards handles the entry ending at 16384, normally the last, before the
        // others, so DefaultColumnWidth is already updated when their widths are compared with it.
        for (int index = mngDataList.Count - 1; index >= 0; index--)
        {
            LinkPart mngColInfo = mngDataList[index];

            if (mngColInfo.LastIndex == 16384)
            {
                if (!mngColInfo.CustomWidth)
                {
                    // Width is scaled back by 256 and rounded; e.g. 8.5 gives 2176.
                    p_sheet.DefaultColumnWidth = (uint)Math.Round(mngColInfo.Width * 256.0);
                }
                if (mngColInfo.StyleIndex >= 0)
                {
                    CellFormat format = null;
                    // A style index outside the format list leaves format null, so the sheet
                    // settings stay unchanged.
                    try
                    {
                        format = p_file.Styles.CellFormats[mngColInfo.StyleIndex];
                    }
                    catch (Exception)
                    {
                    }
                    if (format != null)
                    {
                        p_sheet.FormatSetting = format.ExtendedFormat;
                        p_sheet.FontSetting = format.Font;
                    }
                }
            }
            else
            {
                // The custom-width flag read from the XML is replaced by this comparison, so a
                // width equal to the default is not reapplied to the column.
                if (p_sheet.DefaultColumnWidth != (uint)Math.Round(mngColInfo.Width * 256.0))
                {
                    mngColInfo.CustomWidth = true;
                }
                else
                {
                    mngColInfo.CustomWidth = false;
                }
                mngColInfo.ApplyToWorksheet(p_sheet);
            }
        }
    }
}
