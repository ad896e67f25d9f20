/*
 * Reads and writes a workbook's structure lock, window lock and modification password hash as
 * attributes of a workbookProtection element. Reading resets all three values and then takes
 * whichever attributes are present.
 */
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Workbook protection serialization/deserialization.
/// </summary>
internal class WorkbookProtectionXml
{
    /// <summary>Reads workbook protection from XML.</summary>
    /// <param name="xmlReader">The XML reader.</param>
    /// <param name="_workbook">The Workbook.</param>
    public static void ReadProtection(XmlReader xmlReader, Workbook _workbook)
    {
        // The reset makes attributes missing from the element leave the workbook unprotected
        // instead of keeping earlier values.
        _workbook.ProtectStructure = false;
        _workbook.ModificationPasswordHash = 0;
        _workbook.ProtectWindows = false;

        while (xmlReader.MoveToNextAttribute())
        {
            switch (xmlReader.Name)
            {
                case "lockStructure":
                    _workbook.ProtectStructure = XlsxStyleConverter.ParseBooleanValue(xmlReader.Value);
                    break;
                case "lockWindows":
                    _workbook.ProtectWindows = XlsxStyleConverter.ParseBooleanValue(xmlReader.Value);
                    break;
                case "revisionsPassword":
                    // The hash is hexadecimal text. Text that is not hex or is above FFFF makes
                    // ushort.Parse throw, and nothing here catches it.
                    _workbook.ModificationPasswordHash = ushort.Parse(xmlReader.Value, System.Globalization.NumberStyles.HexNumber);
                    break;
            }
        }

        // This moves the reader back from the last attribute to the element so the caller can go
        // on reading.
        xmlReader.MoveToElement();
    }

    /// <summary>Writes workbook protection as XML.</summary>
    /// <param name="xmlWriter">The XML writer.</param>
    /// <param name="_workbook">The Workbook.</param>
    public static void WriteProtection(XmlWriter xmlWriter, Workbook _workbook)
    {
        // With a zero hash, no element is written, so lock flags set without a hash are not saved.
        if (_workbook.ModificationPasswordHash != 0)
        {
            xmlWriter.WriteStartElement("workbookProtection");
            xmlWriter.WriteAttributeString("revisionsPassword", _workbook.ModificationPasswordHash.ToString("X"));
            if (_workbook.ProtectStructure)
            {
                xmlWriter.WriteAttributeString("lockStructure", "1");
            }
            if (_workbook.ProtectWindows)
            {
                xmlWriter.WriteAttributeString("lockWindows", "1");
            }
            xmlWriter.WriteEndElement();
        }
    }
}
