using System.Xml;
using System.Globalization;

internal class DefinedNameSerializer
{
    /// <summary>
    /// Expects the reader to be on the element itself, so that MoveToNextAttribute starts at its
    /// first attribute. Any failure other than DefinedNameException is replaced by a
    /// SpreadsheetException with a fixed message, so the original exception's details do not reach
    /// the caller.
    /// </summary>
    public static Bytescout.Spreadsheet.DefinedName ReadDefinedName(XmlReader xmlReader, Bytescout.Spreadsheet.Workbook parent)
    {
        Bytescout.Spreadsheet.DefinedName shinm = new Bytescout.Spreadsheet.DefinedName(parent);
        try
        {
            // Because the tests form an else-if chain, each attribute sets at most one member. An
            // attribute that matches no key is skipped, and a repeated attribute overwrites the
            // earlier value.
            while (xmlReader.MoveToNextAttribute())
            {
                string attributeName = xmlReader.Name;
                if (attributeName == StringTable3.GetString("", 62457))
                {
                    shinm.Comment = xmlReader.Value;
                }
                else if (attributeName == StringTable3.GetString("", 62798))
                {
                    shinm.atif = xmlReader.Value;
                }
                else if (attributeName == StringTable3.GetString("", 62963))
                {
                    shinm.atig = xmlReader.Value;
                }
                else if (attributeName == StringTable3.GetString("", 62072))
                {
                    shinm.atij = StyleConverter.ParseFlag(xmlReader.Value);
                }
                else if (attributeName == StringTable3.GetString("", 59029))
                {
                    // Parsed with the invariant culture. A value such as "-1" or "abc" throws
                    // here, and the general catch turns that into SpreadsheetException.
                    shinm.atik = uint.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                }
                else if (attributeName == StringTable3.GetString("", 59704))
                {
                    shinm.atii = xmlReader.Value;
                }
                else if (attributeName == StringTable3.GetString("", 63270))
                {
                    shinm.atih = StyleConverter.ParseFlag(xmlReader.Value);
                }
                else if (attributeName == StringTable3.GetString("", 61676))
                {
                    // A signed parse, so a negative value is accepted here, unlike the unsigned
                    // atik above.
                    shinm.atid = int.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                }
                else if (attributeName == StringTable3.GetString("", 63731))
                {
                    shinm.agnx(xmlReader.Value);
                }
                else if (attributeName == StringTable3.GetString("", 58768))
                {
                    shinm.atil = StyleConverter.ParseFlag(xmlReader.Value);
                }
                else if (attributeName == StringTable3.GetString("", 58229))
                {
                    shinm.agnn(xmlReader.Value);
                }
                else if (attributeName == StringTable3.GetString("", 60548))
                {
                    shinm.atin = xmlReader.Value;
                }
                else if (attributeName == StringTable3.GetString("", 63303))
                {
                    shinm.atio = StyleConverter.ParseFlag(xmlReader.Value);
                }
                else if (attributeName == StringTable3.GetString("", 58066))
                {
                    shinm.atiq = StyleConverter.ParseFlag(xmlReader.Value);
                }
                else if (attributeName == StringTable3.GetString("", 63033))
                {
                    shinm.atip = StyleConverter.ParseFlag(xmlReader.Value);
                }
            }
            // Moves the reader from the last attribute back to the element, so that ReadString
            // reads the element's text content rather than starting from an attribute node.
            xmlReader.MoveToElement();
            shinm.agmu(xmlReader.ReadString());
        }
        catch (Bytescout.Spreadsheet.DefinedNameException)
        {
            // Rethrown unchanged so that the general catch below does not wrap it.
            throw;
        }
        catch
        {
            throw new Bytescout.Spreadsheet.SpreadsheetException(StringTable3.GetString("", 58132));
        }
        return shinm;
    }

    /// <summary>
    /// worksheets and e are used only when the stored tokens are turned back into formula text.
    /// </summary>
    public static void WriteDefinedName(System.Xml.XmlWriter xmlWriter, Bytescout.Spreadsheet.DefinedName definedName, Bytescout.Spreadsheet.Worksheet worksheets, WorkbookExporter e)
    {
        xmlWriter.WriteStartElement(StringTable3.GetString("", 58338));
        // Both branches write the same attribute key. When atie is set, the name is written with a
        // fixed string from StringTable3 in front of it.
        if (definedName.atie)
        {
            xmlWriter.WriteAttributeString(StringTable3.GetString("", 63711), StringTable3.GetString("", 59016) + definedName.Name);
        }
        else
        {
            xmlWriter.WriteAttributeString(StringTable3.GetString("", 63711), definedName.Name);
        }
        // String members are written only when non-null and non-empty, flags only when true, and
        // atik only when nonzero, so default values produce no attribute at all.
        if (definedName.Comment != null && definedName.Comment.Length > 0) xmlWriter.WriteAttributeString(StringTable3.GetString("", 61266), definedName.Comment);
        if (definedName.atif != null && definedName.atif.Length > 0) xmlWriter.WriteAttributeString(StringTable3.GetString("", 62056), definedName.atif);
        if (definedName.atig != null && definedName.atig.Length > 0) xmlWriter.WriteAttributeString(StringTable3.GetString("", 60801), definedName.atig);
        if (definedName.atih) xmlWriter.WriteAttributeString(StringTable3.GetString("", 61071), StringTable3.GetString("", 60421));
        if (definedName.atij) xmlWriter.WriteAttributeString(StringTable3.GetString("", 59082), StringTable3.GetString("", 60421));
        if (definedName.atip) xmlWriter.WriteAttributeString(StringTable3.GetString("", 61461), StringTable3.GetString("", 60421));
        if (definedName.atik != 0) xmlWriter.WriteAttributeString(StringTable3.GetString("", 63038), definedName.atik.ToString());
        if (definedName.atil) xmlWriter.WriteAttributeString(StringTable3.GetString("", 59694), StringTable3.GetString("", 60421));
        if (definedName.atio) xmlWriter.WriteAttributeString(StringTable3.GetString("", 62069), StringTable3.GetString("", 60421));
        if (definedName.atiq) xmlWriter.WriteAttributeString(StringTable3.GetString("", 59744), StringTable3.GetString("", 60421));
        if (definedName.atii != null && definedName.atii.Length > 0) xmlWriter.WriteAttributeString(StringTable3.GetString("", 61736), definedName.atii);
        if (definedName.atin != null && definedName.atin.Length > 0) xmlWriter.WriteAttributeString(StringTable3.GetString("", 62520), definedName.atin);
        string r = "";
        if (definedName.atic != null && definedName.atic.auvu > 0)
        {
            r = FormulaParser.DecompileTokens(definedName.atic, worksheets, e);
            r = r.Substring(1);
        }
        // XmlWriter.WriteString escapes characters such as < and & in the formula text.
        xmlWriter.WriteString(r);
        xmlWriter.WriteEndElement();
    }
}
