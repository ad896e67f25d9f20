/*
 * Moves worksheet page margins between XML attributes and the worksheet's PageSetup. ReadPageSetup
 * walks the current element's attributes and parses any of six matched margin values with the
 * invariant culture. It then converts all six with InchesToPoints and stores them. WritePageSetup
 * reverses this with PointsToInches and writes one element. Both methods use the same name key for
 * each margin, so a written element reads back into the same fields.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

class PageSetupXml2
{
    public static void ReadPageSetup(XmlReader reader, Worksheet worksheet)
    {
        // These are defaults in the XML's unit, used for any margin whose attribute is absent. All
        // six setters run after the loop, so a missing attribute replaces the worksheet's old
        // margin with its default rather than keeping it.
        double bottom = 0.75;
        double left = 0.7;
        double right = 0.7;
        double top = 0.75;
        double footer = 0.3;
        double header = 0.3;
        // Attributes whose names match none of the keys are skipped. A matched value that is not a
        // number makes double.Parse throw FormatException before any margin is stored.
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            if (name == null)
            {
                continue;
            }
            if (name == StringDecoder.Decode(XorHelper.XorString("", 59405), 61353))
            {
                bottom = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 63156), 62926))
            {
                footer = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 63145), 60210))
            {
                header = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 60270), 62614))
            {
                left = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 63494), 63680))
            {
                right = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 58948), 60430))
            {
                top = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        // Returns the reader from the last attribute to the element itself, so the caller can keep
        // reading from there.
        reader.MoveToElement();
        worksheet.PageSetup.BottomMargin = CellConversionHelper.InchesToPoints(bottom);
        worksheet.PageSetup.LeftMargin = CellConversionHelper.InchesToPoints(left);
        worksheet.PageSetup.RightMargin = CellConversionHelper.InchesToPoints(right);
        worksheet.PageSetup.TopMargin = CellConversionHelper.InchesToPoints(top);
        worksheet.PageSetup.FooterMargin = CellConversionHelper.InchesToPoints(footer);
        worksheet.PageSetup.HeaderMargin = CellConversionHelper.InchesToPoints(header);
    }

    public static void WritePageSetup(XmlWriter writer, PageSetup pageSetup)
    {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62446), 58149));
        // InvariantCulture keeps '.' as the decimal separator whatever the current culture, which
        // matches the invariant parse in ReadPageSetup.
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60270), 62614), CellConversionHelper.PointsToInches(pageSetup.LeftMargin).ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63494), 63680), CellConversionHelper.PointsToInches(pageSetup.RightMargin).ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58948), 60430), CellConversionHelper.PointsToInches(pageSetup.TopMargin).ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59405), 61353), CellConversionHelper.PointsToInches(pageSetup.BottomMargin).ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63145), 60210), CellConversionHelper.PointsToInches(pageSetup.HeaderMargin).ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63156), 62926), CellConversionHelper.PointsToInches(pageSetup.FooterMargin).ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
        writer.WriteEndElement();
    }
}
