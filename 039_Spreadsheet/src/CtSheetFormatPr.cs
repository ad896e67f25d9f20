/*
 * Moves the sheet's default column width and default row height between sheet format attributes
 * and the worksheet. Widths are held in 1/256-character units and heights in twips. On reading, a
 * value that converts to zero is ignored, so the sheet keeps its current default. On writing, the
 * sheetFormatPr element always gets defaultRowHeight, and it gets baseColWidth only when the width
 * is not 8.
 */
using System;
using System.Xml;
using System.Globalization;
using Bytescout.Spreadsheet;

class CtSheetFormatPr
{
    public static void ReadSheetFormat(XmlReader r, Worksheet sheet)
    {
        while (r.MoveToNextAttribute())
        {
            switch (r.Name)
            {
                case "defaultColWidth":
                    {
                        // "defaultColWidth" is parsed as an unsigned integer, so a decimal value
                        // throws. The integer is then scaled by 256: 9 becomes 2304.
                        uint width = uint.Parse(r.Value, CultureInfo.InvariantCulture);
                        width = (uint)Math.Round(width * 256d);
                        if (width != 0) sheet.DefaultColumnWidthUnits = width;
                    }
                    break;
                case "DefaultColWidth":
                    {
                        // The value is parsed as a double before scaling: 8.43 * 256 = 2158.08,
                        // which rounds to 2158.
                        uint width = (uint)Math.Round(Double.Parse(r.Value, CultureInfo.InvariantCulture) * 256);
                        if (width != 0) sheet.DefaultColumnWidthUnits = width;
                    }
                    break;
                case "DefaultRowHeight":
                    {
                        // Points become twips: 15 becomes 300.
                        uint f = (uint)Math.Round(Double.Parse(r.Value, CultureInfo.InvariantCulture) * 20);
                        if (f != 0)
                        {
                            sheet.DefaultRowHeightTwips = f;
                        }
                    }
                    break;
            }
        }
        // Returns the reader from the attributes to the element.
        r.MoveToElement();
    }

    public static void WriteSheetFormat(XmlWriter w, Worksheet sheet)
    {
        // Reverses the reading scales: 2048 / 256 gives 8, which leaves baseColWidth out, and 300
        // twips gives defaultRowHeight="15".
        double defWidth = sheet.DefaultColumnWidth / 256d;
        double defHeight = sheet.DefaultRowHeightTwips / 20d;
        w.WriteStartElement("sheetFormatPr");
        if (defWidth != 8)
            w.WriteAttributeString("baseColWidth", defWidth.ToString(CultureInfo.InvariantCulture));
        w.WriteAttributeString("defaultRowHeight", defHeight.ToString(CultureInfo.InvariantCulture));
        w.WriteEndElement();
    }
}
