/*
 * Reads and writes the workbook's file-sharing settings as attributes of one element: a sharing
 * password held as a hexadecimal 16-bit value, a user name, and a read-only-recommended flag.
 */
using ClassLibrary;
using System.Xml;
using System.Drawing.Imaging;
using System.Globalization;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Styling;
using Bytescout.Spreadsheet.Drawing.Charts;

internal class WorkbookFileSharingSerializer
{
    public static void ReadFileSharing(XmlReader _reader, Workbook _workbook)
    {
        // Reset before the attribute walk, so a password or flag missing from the element ends up
        // as zero or false; the user name is not reset.
        _workbook.WorkbookSharingPassword = 0;
        _workbook.ReadOnlyRecommended = false;
        while (_reader.MoveToNextAttribute())
        {
            switch (_reader.Name)
            {
                case ObfuscatedStrings.spokesmanKinshipDelightful:
                // Two attribute names both feed the password. ushort.Parse with HexNumber throws
                // on non-hex text or on more than four significant hex digits.
                case ObfuscatedStrings.sharingPasswordAlternate: _workbook.WorkbookSharingPassword = ushort.Parse(_reader.Value, NumberStyles.HexNumber); break;
                case ObfuscatedStrings.dogbaneRainyBrugesMembershipWorthyCurveyGoodie: _workbook.FileSharingInfo.UserName = _reader.Value; break;
                case ObfuscatedStrings.readOnlyPropertyRecommended: _workbook.ReadOnlyRecommended = StyleConverter.ParseFlag(_reader.Value); break;
            }
        }
        _reader.MoveToElement();
    }

    public static void WriteFileSharing(XmlWriter _writer, Workbook _workbook)
    {
        // The element is written only when ReadOnlyRecommended is true, so a password or user name
        // without that flag is not saved.
        if (_workbook.ReadOnlyRecommended)
        {
            _writer.WriteStartElement(ObfuscatedStrings.mindedHopedBone);
            _writer.WriteAttributeString(ObfuscatedStrings.readOnlyPropertyRecommended, ObfuscatedStrings.falsetrue);
            _writer.WriteAttributeString(ObfuscatedStrings.dogbaneRainyBrugesMembershipWorthyCurveyGoodie, _workbook.FileSharingInfo.UserName);
            _writer.WriteAttributeString(ObfuscatedStrings.spokesmanKinshipDelightful, _workbook.WorkbookSharingPassword.ToString(ObfuscatedStrings.happyShoddyHeight));
            _writer.WriteEndElement();
        }
    }
}
