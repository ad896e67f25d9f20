/*
 * Writes a worksheet's vertical page breaks as one VerticalPageBreaks element and reads them back,
 * passing each single break to PageBreakSerializer. Both operations are static; the instance
 * constructor holds no state.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Generic;

/// <summary>
/// Utility calsses for loading/saving the vertical page breaks
/// </summary>
internal class PageBreakSerializer2
{
    /// <summary>
    /// Default constructor
    /// </summary>
    public PageBreakSerializer2()
    {
    }

    /// <summary>
    /// Write to XML
    /// </summary>
    public static void WritePageBreaks(XmlWriter writer, VPageBreaks vpBreaks)
    {
        // A null or empty collection writes nothing, so no empty VerticalPageBreaks element is
        // produced.
        if (vpBreaks != null && vpBreaks.Count >= 1)
        {
            writer.WriteStartElement("VerticalPageBreaks");
            {
                // Count and ManualBreakCount both receive the collection size.
                writer.WriteAttributeString("Count", vpBreaks.Count.ToString());
                writer.WriteAttributeString("ManualBreakCount", vpBreaks.Count.ToString());

                for (Int32 i = 0; i < vpBreaks.Count; i++)
                {
                    PageBreakSerializer.WritePageBreak(writer, vpBreaks[i]); 
                }
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Read from XML.
    /// </summary>
    public static void ReadPageBreaks(XmlReader reader, Worksheet worksheet)
    {
        // Depth of the VerticalPageBreaks element. Reaching this depth again means its end tag has
        // been read.
        int d = reader.Depth;

        if (!reader.IsEmptyElement)
        {
            while (reader.Read())
            {
                if (reader.Depth <= d) break;

                if (!reader.IsStartElement()) continue;

                // Each Break element, at any depth below, is read by PageBreakSerializer and
                // appended to VPageBreaks in document order.
                if (reader.LocalName == "Break")
                    worksheet.VPageBreaks.Append(PageBreakSerializer.ReadVerticalPageBreak(reader));
            }
        }
    }

}
