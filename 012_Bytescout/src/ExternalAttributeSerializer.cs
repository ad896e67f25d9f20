/*
 * Reads and writes the XML element that describes one named object entry of an external sheet
 * record, carrying three optional boolean flags. ReadAttributes reads only the attributes of the
 * reader's current element and does not move the reader. It requires a name attribute and appends
 * a new ObjectRecord to sheet.formats. WriteAttributes writes the opposite shape: one element that
 * always carries the name and adds an attribute for each flag only when that flag is set. All
 * element and attribute names are computed at run time through StringDecoder.Decode.
 */
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class ExternalAttributeSerializer
{
    public ExternalAttributeSerializer()
    {
    }
    public static void ReadAttributes(XmlReader reader, SheetRecord sheet)
    {
        // Each flag defaults to false, so a missing or empty attribute leaves it off; only
        // non-empty text reaches ParseBooleanValue.
        bool isHidden = false;
        bool isWide = false;
        bool hasFormula = false;
        string hiddenText = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("doq`dsv", 57820), 62020));
        if (hiddenText != null && hiddenText.Length > 0)
        {
            isHidden = XlsxStyleConverter.ParseBooleanValue(hiddenText);
        }
        string wideText = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("ho~f`kn", 60080), 59674));
        if (wideText != null && wideText.Length > 0)
        {
            isWide = XlsxStyleConverter.ParseBooleanValue(wideText);
        }
        string formulaText = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("~r\x007fqjr", 57799), 58219));
        if (formulaText != null && formulaText.Length > 0)
        {
            hasFormula = XlsxStyleConverter.ParseBooleanValue(formulaText);
        }
        // The name attribute is required: a null or empty value raises OpenXMLParserException, and
        // then nothing is added to sheet.formats.
        string objectName = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("\x0012\x000b0*2\x000e0(0::", 59102), 61134));
        if (objectName == null || objectName.Length == 0)
        {
            throw new OpenXMLParserException(string.Format(ErrorMessages.cjg, StringDecoder.Decode(XorHelper.XorString("GnloesdlSpmotj", 59102), 61134)));
        }
        // Records are appended in document order, and this method does not check for duplicate
        // names.
        sheet.formats.Add(new ObjectRecord(objectName, isHidden, isWide, hasFormula));
    }
    public static void WriteAttributes(XmlWriter writer, ObjectRecord record)
    {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("x`nfblf{Rec", 60189), 57773));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("\u000b\x0001(\x0015*&*+\x0016", 59102), 61134), record.ObjectName);
        // A flag that is false is written by leaving its attribute out, which matches the false
        // defaults that ReadAttributes assumes when an attribute is absent.
        if (record.IsWideFlag)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("n`pconog", 60080), 59674), StringDecoder.Decode(XorHelper.XorString("\x0004\x0016)!+'\"(", 60330), 62568));
        }
        if (record.IsHiddenFlag)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("\x0010,%+#4", 57820), 62020), StringDecoder.Decode(XorHelper.XorString("\x0004\x0016)!+'\"(", 60330), 62568));
        }
        if (record.HasFormulaFlag)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("*(=-!,2", 57799), 58219), StringDecoder.Decode(XorHelper.XorString("(\x001f+#)%,+#", 60330), 62568));
        }
        writer.WriteEndElement();
    }
}
