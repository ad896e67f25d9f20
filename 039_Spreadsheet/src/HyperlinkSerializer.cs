/*
 * Converts worksheet hyperlinks between XML element attributes and HyperLink objects. Reading
 * walks every attribute of the current element, resolves the relationship id through the
 * relationship collection into an address, and adds a new HyperLink to the worksheet. Writing
 * works the other way: it registers a non-empty address as a new relationship and writes the
 * returned id. The same relationship collection is shared with the rest of the sheet part, so
 * reads look ids up in it and writes add entries to it.
 */
using ClassLibrary;
using System;
using System.Xml;
using System.Drawing.Imaging;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.Styling;
using Bytescout.Spreadsheet.Drawing.Charts;

internal class HyperlinkSerializer
{
    public const string HyperlinkRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";

    public static void ReadHyperlink(RelationshipCollection _relationships, XmlReader _reader, Worksheet _worksheet)
    {
        // Every field starts as an empty string, so an attribute missing from the element gives an
        // empty property rather than null; a missing range attribute passes an empty string to
        // CellsRange.
        string _address = "";
        string _subaddress = "";
        string _screentip = "";
        string _texttodisplay = "";
        string _range = "";

        while (_reader.MoveToNextAttribute())
        {
            switch (_reader.Name)
            {
                case ObfuscatedStrings.freelanceMediateceramic:
                    _range = _reader.Value;
                    break;
                case ObfuscatedStrings.keymanUnalienable:
                    _subaddress = _reader.Value;
                    break;
                case ObfuscatedStrings.talkfestPatience:
                    _texttodisplay = _reader.Value;
                    break;
                case ObfuscatedStrings.dousedNovemberLoutish:
                    _screentip = _reader.Value;
                    break;
                // The relationship id itself is not kept; only the Target of the entry it names
                // becomes the hyperlink address.
                case OriginalStrings._r:
                    _address = _relationships[_reader.Value].Target;
                    break;
            }
        }
        // Moves the reader from its last attribute back to the element node, so the caller's
        // depth-based loop goes on from the element itself.
        _reader.MoveToElement();

        HyperLink _hyperlink = new HyperLink(new CellsRange(_range));
        _hyperlink.Address = _address;
        _hyperlink.SubAddress = _subaddress;
        _hyperlink.TextToDisplay = _texttodisplay;
        _hyperlink.ScreenTip = _screentip;

        _worksheet.Hyperlinks.Add(_hyperlink);
    }


    public static void WriteHyperlink(RelationshipCollection _relationships, XmlWriter _writer, HyperLink _hyperlink)
    {
        _writer.WriteStartElement(ObfuscatedStrings.fanylineSardine);
        _writer.WriteAttributeString(ObfuscatedStrings.gratedBrowbeatToddler, _hyperlink.Range.ToString());
        // Each optional value is written only when it is non-empty, so an empty string read in
        // comes back out as an omitted attribute.
        if (_hyperlink.Address != null && _hyperlink.Address.Length > 0)
        {
            // Add returns the id of the new entry; that entry's Type is then set, and the same id
            // is written as the element's reference attribute.
            string _relationshipId = _relationships.Add(ObfuscatedStrings.axisConingFreeloading, _hyperlink.Address);
            _relationships[_relationshipId].Type = ObfuscatedStrings.hyperlinkMailControl;
            _writer.WriteAttributeString(ObfuscatedStrings.leftishFlashovertemperature, _relationshipId);
        }
        if (_hyperlink.SubAddress != null && _hyperlink.SubAddress.Length > 0)
            _writer.WriteAttributeString(ObfuscatedStrings.formulatoChops, _hyperlink.SubAddress);
        if (_hyperlink.ScreenTip != null && _hyperlink.ScreenTip.Length > 0)
            _writer.WriteAttributeString(ObfuscatedStrings.weatherProofSharpnessdesensitize, _hyperlink.ScreenTip);
        if (_hyperlink.TextToDisplay != null && _hyperlink.TextToDisplay.Length > 0)
            _writer.WriteAttributeString(ObfuscatedStrings.ogreStalksubstantiate, _hyperlink.TextToDisplay);
        _writer.WriteEndElement();

    }
}
