/*
 * Reads and writes three parts of a worksheet's XML: the default column width and row height, the
 * protection settings with their password hash, and each row with its cells. Each reader walks the
 * attributes of the element the XmlReader is on and collects the values in locals. It then calls
 * MoveToElement so the caller continues from the element itself. Widths are stored on the
 * Worksheet scaled by 256 and heights scaled by 20, so readers multiply and writers divide by the
 * same factors. Row styles go through the workbook's shared CellFormats list, which the row writer
 * may extend.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Converts between the sheet format element's attributes and the worksheet's columnWidthDefault
/// and defaultRowHeight fields, which hold values scaled by 256 and by 20.
/// </summary>
internal class SheetFormatXml
{
    /// <summary>
    /// Read the sheet format attributes of a worksheet
    /// </summary>
    public static void ReadSheetFormat(System.Xml.XmlReader reader, Worksheet worksheetObject)
    {
        // Each recognised attribute is handled on its own and unrecognised ones are skipped. Two
        // branches both write columnWidthDefault, so whichever of those attributes comes later in
        // the element wins.
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            if (name == null)
            {
                continue;
            }
            if (name == StringDecoder.Decode(XorHelper.XorString("", 62727), 58397))
            {
                // This attribute is parsed as an unsigned whole number and then scaled by 256, so
                // 8 becomes 2048.
                UInt32 colWidth = UInt32.Parse(reader.Value, System.Globalization.NumberStyles.Any);
                colWidth = (UInt32)Math.Round(colWidth * 256.0);
                // A zero result keeps the default the worksheet already had instead of storing a
                // zero width.
                if (colWidth != 0)
                {
                    worksheetObject.columnWidthDefault = colWidth;
                }
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 60569), 60462))
            {
                // This attribute is read as a culture-invariant double, so a value such as 8.43
                // keeps its fraction: 8.43 * 256 = 2158.08, rounded to 2158.
                double width = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                UInt32 customColWidth = (UInt32)Math.Round(width * 256.0);
                if (customColWidth != 0)
                {
                    worksheetObject.columnWidthDefault = customColWidth;
                }
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 59972), 58557))
            {
                // The value is scaled by 20 and stored as the default row height, so 15 becomes
                // 300.
                double defaultColWidth = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                UInt32 percentageColumnWidth = (UInt32)Math.Round(defaultColWidth * 20.0);
                // As with the widths, a zero result leaves the existing default row height
                // unchanged.
                if (percentageColumnWidth != 0)
                {
                    worksheetObject.defaultRowHeight = percentageColumnWidth;
                }
            }
        }
        // Returns the reader from the last attribute to the element itself, so the caller's
        // traversal continues from the element.
        reader.MoveToElement();
    }

    /// <summary>
    /// Write the sheet format element of a worksheet
    /// </summary>
    public static void WriteSheetFormat(System.Xml.XmlWriter writer, Worksheet worksheetObject)
    {
        // Converts the stored width back from its 256 scale: 2048 gives 8.0, and 2158 gives about
        // 8.43.
        double number = (worksheetObject.DefaultColumnWidth / 256.0);

        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58228), 58716));

        // A width of exactly 8 is left out of the element. Any other width is written under the
        // same attribute name that the reader's second branch accepts.
        if (number != 8.0)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60569), 60462), number.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        // The default row height is always written, divided by 20 so that 300 becomes 15. The
        // attribute name matches the reader's third branch, which multiplies it back.
        double rowHeight = worksheetObject.defaultRowHeight / 20.0;

        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59972), 58557), rowHeight.ToString(System.Globalization.CultureInfo.InvariantCulture));

        writer.WriteEndElement();
    }
}

/// <summary>
/// Maps the sheet protection element's attributes to three worksheet fields: protectionFlag,
/// passwordHash and the protectionOptions bit set.
/// </summary>
internal class SheetProtectionXml
{
    /// <summary>
    /// Read the sheet protection attributes of a worksheet
    /// </summary>
    public static void ReadSheetProtection(System.Xml.XmlReader reader, Worksheet worksheetObject)
    {
        // All three results start from defaults and are assigned to the worksheet only after the
        // loop. An element that lacks an attribute therefore resets that setting rather than
        // keeping the earlier value.
        ushort passwordHash = 0;
        ushort protectionFlag = 0;
        // Protection options start with the two selection options set, and each attribute below
        // can only add bits, never clear them.
        EnhancedSheetProtection protection = EnhancedSheetProtection.SelectLockedCells | EnhancedSheetProtection.SelectUnlockedCells;
        while (reader.MoveToNextAttribute())
        {
            string str;
            if ((str = reader.Name) == null)
            {
                continue;
            }
            // The name-to-index table is shared through LookupTables. The first call that finds it
            // null builds it, and later calls reuse it.
            Dictionary<string, int> dictionary = LookupTables.LookupTable38;
            if (dictionary == null)
            {
                // Seventeen attribute names map to indexes 0 to 16, which the switch below turns
                // into actions. Dictionary.Add throws on a duplicate key, so each encoded name
                // must be distinct.
                Dictionary<string, int> dictionary2 = new Dictionary<string, int>(17);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 63013), 58089), 0);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 59012), 59463), 1);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 62648), 57579), 2);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 60401), 63400), 3);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 61391), 63699), 4);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 61738), 62816), 5);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 58045), 58509), 6);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 57647), 57574), 7);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 61752), 59377), 8);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 59371), 59813), 9);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 62521), 62695), 10);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 60160), 59931), 11);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 60082), 60515), 12);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 62855), 62968), 13);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 57547), 57975), 14);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 58161), 62890), 15);
                dictionary2.Add(StringDecoder.Decode(XorHelper.XorString("", 61623), 62778), 16);
                LookupTables.LookupTable38 = dictionary2;
            }
            int attributeIndex;
            // Attribute names that are not in the table are ignored.
            if (LookupTables.LookupTable38.TryGetValue(str, out attributeIndex))
            {
                switch (attributeIndex)
                {
                    // Index 0 switches protection on: a true value sets protectionFlag to 1, and a
                    // false one leaves it at 0.
                    case 0:
                        if (XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protectionFlag = 1;
                        }
                        break;

                    case 1:
                        // The password hash is parsed as hexadecimal into 16 bits, so CC1A gives
                        // 52250. More than four significant hex digits make ushort.Parse throw an
                        // overflow.
                        passwordHash = ushort.Parse(reader.Value, System.Globalization.NumberStyles.HexNumber);
                        break;

                    // Indexes 2 and 3 set bits 1 and 2 when their value is true.
                    case 2:
                        if (XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 1);
                        }
                        break;

                    case 3:
                        if (XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 2);
                        }
                        break;

                    // Indexes 4 to 7 work the other way round: a false value sets bits 4, 8, 0x10
                    // and 0x20 respectively. For these bits, a set bit records that the attribute
                    // was false.
                    case 4:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 4);
                        }
                        break;

                    case 5:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 8);
                        }
                        break;

                    case 6:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x10);
                        }
                        break;

                    case 7:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x20);
                        }
                        break;

                    // Index 8 compares the raw value against two fixed strings instead of using
                    // ParseBooleanValue, and either string sets bit 0x40.
                    case 8:
                        if ((reader.Value == StringDecoder.Decode(XorHelper.XorString("", 62768), 59224)) || (reader.Value == StringDecoder.Decode(XorHelper.XorString("", 62928), 61428)))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x40);
                        }
                        break;

                    // Indexes 9 to 11 set 0x80, 0x100 and 0x200 when their value is false.
                    case 9:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x80);
                        }
                        break;

                    case 10:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x100);
                        }
                        break;

                    case 11:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x200);
                        }
                        break;

                    // Index 12 sets 0x400 when its value is true, like indexes 2, 3 and 16.
                    case 12:
                        if (XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x400);
                        }
                        break;

                    // Indexes 13 to 15 set 0x800, 0x1000 and 0x2000 when their value is false.
                    case 13:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x800);
                        }
                        break;

                    case 14:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x1000);
                        }
                        break;

                    case 15:
                        if (!XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x2000);
                        }
                        break;

                    case 16:
                        if (XlsxStyleConverter.ParseBooleanValue(reader.Value))
                        {
                            protection = (EnhancedSheetProtection)((ushort)protection | 0x4000);
                        }
                        break;
                }
            }
        }
        // Returns to the element before storing the results, so the caller resumes from the
        // element.
        reader.MoveToElement();
        worksheetObject.protectionFlag = protectionFlag;
        worksheetObject.passwordHash = passwordHash;
        worksheetObject.protectionOptions = protection;
    }

    /// <summary>
    /// Write the sheet protection element when the worksheet is protected
    /// </summary>
    public static void WriteSheetProtection(System.Xml.XmlWriter writer, Worksheet worksheetObject)
    {
        // Nothing is written unless protectionFlag is non-zero, so an unprotected sheet produces
        // no element at all.
        ushort protectionFlag = worksheetObject.protectionFlag;
        if (protectionFlag != 0)
        {
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63043), 60210));
            ushort passwordHash = worksheetObject.passwordHash;
            // A zero hash is omitted. When the element is read back, the reader then keeps its
            // default of 0.
            if (passwordHash != 0)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59012), 59463), passwordHash.ToString(StringDecoder.Decode(XorHelper.XorString("", 60343), 59046)));
            }
            // The attribute that the reader maps to index 0 is always written, because the element
            // only exists when protection is on.
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63013), 58089), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
            // Bits 1 and 2 are written with the same value as the protection attribute. Each set
            // bit from 4 to 0x2000, other than 0x400, is written with one of the two values that
            // the reader's index 8 accepts.
            if (((ushort)worksheetObject.protectionOptions & 1) == 1)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62648), 57579), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
            }
            if (((ushort)worksheetObject.protectionOptions & 2) == 2)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60401), 63400), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
            }
            if (((ushort)worksheetObject.protectionOptions & 4) == 4)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61391), 63699), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 8) == 8)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61738), 62816), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x10) == 0x10)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58045), 58509), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x20) == 0x20)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57647), 57574), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x40) == 0x40)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61752), 59377), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x80) == 0x80)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59371), 59813), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x100) == 0x100)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62521), 62695), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x200) == 0x200)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60160), 59931), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            // Bit 0x400 is not handled in this run; it is written further down with the opposite
            // test.
            if (((ushort)worksheetObject.protectionOptions & 0x800) == 0x800)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62855), 62968), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x1000) == 0x1000)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57547), 57975), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x2000) == 0x2000)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58161), 62890), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
            }
            // Bits 0x400 and 0x4000 produce their attribute only when the bit is clear, using the
            // same value as the protection attribute. The reader sets these bits when that
            // attribute parses as true.
            if (((ushort)worksheetObject.protectionOptions & 0x400) != 0x400)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60082), 60515), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
            }
            if (((ushort)worksheetObject.protectionOptions & 0x4000) != 0x4000)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61623), 62778), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
            }
            writer.WriteEndElement();
        }
    }
}

/// <summary>
/// Reads a row element and its cells into the worksheet's Rows, and writes a row back, registering
/// row styles in the workbook's CellFormats.
/// </summary>
internal class SheetDataXml
{
    /// <summary>
    /// Read a row element: its attributes and the cells it contains
    /// </summary>
    public static void ReadSheetData(PackageContext workbookObject, WorksheetPart workbookConvertor, XmlReader reader, Worksheet worksheetObject)
    {
        // Attributes are read first. ReadCellsStyles ends with MoveToElement, leaving the reader
        // on the row element, and ReadRowsProperties relies on that element's Depth and
        // IsEmptyElement to walk the cells.
        ReadCellsStyles(workbookObject, workbookConvertor, reader, worksheetObject);

        ReadRowsProperties(workbookObject, workbookConvertor, reader, worksheetObject);
    }

    /// <summary>
    /// Read the attributes of a row element (number, style, height, hidden state)
    /// </summary>
    private static void ReadCellsStyles(PackageContext theWorkbook, WorksheetPart theConvertor, System.Xml.XmlReader reader, Worksheet worksheetObject)
    {
        // Both indexes start at -1 to mark an attribute that was not present, and rowDefinedHeight
        // uses -1 the same way.
        int rowNumber = -1;
        int code = -1;
        bool isThereCustomFormat = false;
        bool isHiddenRowFound = false;
        double rowDefinedHeight = -1;
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            if (name == null)
            {
                continue;
            }
            if (name == StringDecoder.Decode(XorHelper.XorString("", 60884), 61017))
            {
                // This is the row's style index within CellFormats.
                code = Int32.Parse(reader.Value, CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 58553), 62553))
            {
                // This is the one-based row number, as written by WriteRow.
                rowNumber = Int32.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 58566), 60369))
            {
                rowDefinedHeight = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 62763), 62684))
            {
                // The custom-format and hidden flags are true only when the value equals one exact
                // string. Any other spelling reads as false.
                isThereCustomFormat = reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 63706), 57597))
            {
                isHiddenRowFound = reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568);
            }
        }
        reader.MoveToElement();

        CellFormat font = null;
        // An index outside CellFormats, or any other failure of the lookup, is swallowed and
        // leaves font null, so the row keeps its existing format.
        if (code != -1)
        {
            try
            {
                font = theWorkbook.Styles.CellFormats[code];
            }
            catch (Exception)
            {
            }
        }
        // The one-based row number becomes a zero-based index, so row 5 is Rows[4].
        Row wsRow = worksheetObject.Rows[rowNumber - 1];

        // The style is applied only when the custom-format attribute was true and the lookup also
        // succeeded. A style index on its own is ignored.
        if (isThereCustomFormat && font != null)
        {
            wsRow.rowFormat = font.ExtendedFormat;
            wsRow.Font = font.Font.Font;
        }

        // An explicit height is converted to twentieths and truncated by the cast: 15 gives 300
        // and 12.75 gives 255. A height of 0 passes the check and is stored as 0.
        if (rowDefinedHeight > -1)
        {
            wsRow.heightTwips = (UInt32)(rowDefinedHeight * 20.0);
        }
        else
        {
            // Without a height attribute the row takes the sheet default, which ReadSheetFormat
            // may already have set.
            wsRow.heightTwips = worksheetObject.defaultRowHeight;
        }

        // Hidden is always assigned, so a row without the hidden attribute is made visible.
        wsRow.Hidden = isHiddenRowFound;
    }

    /// <summary>
    /// considering the provided XmlReader is positioned on a row element this function will parse any cell definition
    /// that is encompassed in the row
    /// </summary>
    private static void ReadRowsProperties(PackageContext theWorkbook, WorksheetPart aConverter, System.Xml.XmlReader reader, Worksheet worksheetObject)
    {
        // A self-closing row has no end tag and no cells. Reading on would leave the row and
        // consume the elements that follow it.
        if (!reader.IsEmptyElement)
        {
            // Every node read while Depth stays greater than the row's depth lies inside the row,
            // and the loop stops at the row's end tag.
            int depth = reader.Depth;

            while (reader.Read() && (reader.Depth > depth))
            {
                // Only start elements with the cell element's local name are passed to
                // ShapeItem.ReadCell; all other nodes inside the row are skipped.
                if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 57911), 63526))
                {
                    ShapeItem.ReadCell(theWorkbook, aConverter, reader, worksheetObject);
                }
            }
        }
    }

    /// <summary>
    /// Write a row element with its properties and the cells that differ from the defaults
    /// </summary>
    public static void WriteRow(PackageContext workbookObject, XmlWriter writer, Worksheet worksheetObject, int rowIndex)
    {
        // rowIndex is zero-based here.
        Row row = worksheetObject.Rows[rowIndex];
        // A row is written only if it has cell content or its height differs from the sheet
        // default. A height of 0 does not count as different, so such a row with no content is
        // dropped.
        if (row.IsNotEmptyCells || ((Math.Abs(row.heightTwips - worksheetObject.defaultRowHeight) > 1E-05) && (row.heightTwips != 0)))
        {
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61480), 63384));
            // Converted to the one-based number that ReadCellsStyles expects, so index 0 is
            // written as 1.
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), (rowIndex + 1).ToString());
            // A non-default row format is written as a CellFormats index together with the
            // custom-format flag. ReadCellsStyles needs that flag before it applies the style.
            if (row.HasNonDefaultFormat)
            {
                int styleIndex = FindRowStyleIndex(workbookObject, row);
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60884), 61017), styleIndex.ToString());
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62763), 62684), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
            }
            // This is the same height test as above. The height is converted back from twentieths,
            // so 300 is written as 15, and it is followed by a second attribute with a fixed
            // value.
            if ((Math.Abs(row.heightTwips - worksheetObject.defaultRowHeight) > 1E-05) && (row.heightTwips != 0))
            {
                double heightPercentage = row.heightTwips / 20.0;
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58566), 60369), heightPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62263), 60007), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
            }
            if (row.Hidden)
            {
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63706), 57597), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
            }

            // A ColumnMin of -1 fails the guard at once, so no cells are written. Otherwise each
            // column from ColumnMin to ColumnMax is checked.
            int ColIndex = row.ColumnMin;
            while (ColIndex > -1 && ColIndex <= row.ColumnMax)
            {
                // A cell is written if it has content, or if its font or its extended format
                // differs from the workbook's first entry and from the row's own setting. When the
                // column index is below LastFormatedColumn, that font or format must also differ
                // from the column's. A cell that only inherits its row's or column's formatting is
                // therefore left out.
                if ((row.cells[ColIndex].HasContent || (!(row.cells[ColIndex].cellFont == worksheetObject.parentWorkbook.fonts[0]) && !(row.cells[ColIndex].cellFont == row.rowFont)) && ((worksheetObject.Columns.LastFormatedColumn <= ColIndex) || !(row.cells[ColIndex].cellFont == worksheetObject.Columns[ColIndex].FontFormat)))
                    || ((row.cells[ColIndex].extFormat != worksheetObject.parentWorkbook.formats[0]) && (row.cells[ColIndex].extFormat != row.rowFormat) && ((worksheetObject.Columns.LastFormatedColumn <= ColIndex) || (row.cells[ColIndex].extFormat != worksheetObject.Columns[ColIndex].ExtFormat))))
                {
                    // The zero-based column and the one-based row together give the cell's address
                    // string.
                    string r_AttributeValue = XlsxStyleConverter.FormatCellAddress(ColIndex, rowIndex + 1);
                    ShapeItem.WriteCell(workbookObject, writer, row.cells[ColIndex], r_AttributeValue);
                }
                ColIndex++;
            }

            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// find the index of the row style parameter, registering the style when it is not known yet
    /// </summary>
    private static int FindRowStyleIndex(PackageContext theWorkbook, Row rowObject)
    {
        // The row's formatting is wrapped in a new CellFormat and looked up in the shared list
        // with IndexOf.
        CellFormat styleInformation = new CellFormat(rowObject);
        int code = theWorkbook.Styles.CellFormats.IndexOf(styleInformation);
        // An unknown format is appended, so later rows with a matching format reuse that entry
        // instead of adding another. For example, with 3 entries the new one lands at position 3.
        if (code == -1)
        {
            theWorkbook.Styles.CellFormats.Append(styleInformation);
            code = theWorkbook.Styles.CellFormats.Count - 1;
        }
        // The returned value is the list position plus one, so position 3 is returned as 4.
        return code + 1;
    }
}
