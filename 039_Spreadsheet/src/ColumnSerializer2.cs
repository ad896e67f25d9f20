/*
 * Reads and writes the entries nested inside an embedded object's record. ReadColumn takes three
 * optional flag attributes and one required identifier from the current element and appends a
 * DefinedNameRecord to the given SupBookRecord. WriteColumn writes one element per record, holding
 * its name and only the flags that are set. OleObjectSerializer calls ReadColumn once per matching
 * child element and WriteColumn once per stored record.
 */
using System.Drawing.Imaging;
using System.Xml;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class ColumnSerializer2
{
    public static void ReadColumn(XmlReader reader, SupBookRecord supBook)
    {
        bool icon = false;
        bool dvAspect = false;
        bool advise = false;

        string iconAttribute = "icon";
        string dvAspectAttribute = "dvAspect"; //optional
        string adviseAttribute = "advise"; // optional. default false

        string iconValue = reader.GetAttribute(iconAttribute);
        // An absent or empty attribute leaves the flag false, and only a non-empty value is passed
        // to ParseFlag.
        if (iconValue != null && iconValue.Length > 0) icon = StyleConverter.ParseFlag(iconValue);

        string dvAspectValue = reader.GetAttribute(dvAspectAttribute);
        if (dvAspectValue != null && dvAspectValue.Length > 0) dvAspect = StyleConverter.ParseFlag(dvAspectValue);

        string adviseValue = reader.GetAttribute(adviseAttribute);
        if (adviseValue != null && adviseValue.Length > 0) advise = StyleConverter.ParseFlag(adviseValue);

        string id = reader.GetAttribute(StringTable3.GetString("", 61359));
        // The identifier is mandatory. If it is missing or empty, the read stops with
        // OpenXMLParserException and no nameless record is added.
        if (id == null || id.Length == 0)
            { throw new OpenXMLParserException(string.Format(ResourceStrings.ahit, StringTable3.GetString("", 61359))); }

        supBook.ajed.Add(new DefinedNameRecord(id, icon, dvAspect, advise));
    }

    public static void WriteColumn(XmlWriter writer, DefinedNameRecord nameRecord)
    {
        writer.WriteStartElement(StringTable3.GetString("", 59105));
        writer.WriteAttributeString(StringTable3.GetString("", 62889), nameRecord.Name); // REQUIRED

        // A false flag writes no attribute at all, so a record with no flags set produces an
        // element that carries only its name.
        if (nameRecord.IsGlobal) writer.WriteAttributeString(StringTable3.GetString("", 61852), StringTable3.GetString("", 58669));
        if (nameRecord.IsFunction) writer.WriteAttributeString(StringTable3.GetString("", 61174), StringTable3.GetString("", 58669));
        if (nameRecord.IsCommand)
        {
            writer.WriteAttributeString(StringTable3.GetString("", 63492), StringTable3.GetString("", 58669));
        }

        writer.WriteEndElement();
    }
}
