/*
 * Converts between external-link XML and the workbook's SheetRecord model. ReadExternalLink
 * resolves the element's relationship id through ResourceIndex into a path. It then collects sheet
 * names, a definitions block and row groups from the child elements, builds a SheetRecord, applies
 * each group to it and adds it to workbook.externalSheets. Only after that does it apply each
 * definition entry. WriteExternalLink goes the other way: it gathers names, formats and extras
 * from a SheetRecord, registers a relationship for the sheet's RawText and writes the child
 * elements in the order names, definitions, groups.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class ExternalLinkSerializer
{
    /// <summary>
    /// Relationship type URI for external link path parts, as defined by Office Open XML.
    /// </summary>
    public const string ExternalLinkPathRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLinkPath";

    public ExternalLinkSerializer()
    {
    }
    public static void ReadExternalLink(XmlReader reader, ResourceIndex resources, Workbook workbook)
    {
        // The relationship id is used as a key into resources. The Third item of that entry is the
        // target path, which has one substring replaced before it becomes the sheet's path.
        string relationshipId = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("dMNoI$E", 62638), 60986));
        string path = resources[relationshipId].Third.Replace(StringDecoder.Decode(XorHelper.XorString("\x2f\x3b\x1c\x47\x14\x23\x1b\x10", 62611), 58984), StringDecoder.Decode(XorHelper.XorString("(318%&,,", 60007), 59670));
        StringList sheetNames = new StringList();
        ExternalDefinitions definitions = null;
        HyperlinkList rowGroups = new HyperlinkList();
        // For an empty link element the method builds nothing, and no SheetRecord is added to the
        // workbook.
        bool isEmpty = reader.IsEmptyElement;
        if (!isEmpty)
        {
            int depth = reader.Depth;
            while (reader.Read())
            {
                if (reader.Depth <= depth)
                {
                    break;
                }
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("hMEmLbblblbQErHo`b", 61607), 60039))
                    {
                        if (!reader.IsEmptyElement)
                        {
                            int namesDepth = reader.Depth;
                            // Each inner loop stops on the container's own end tag, which sits
                            // deeper than the link element, so the outer loop keeps going with the
                            // next sibling.
                            while (reader.Read() && reader.Depth > namesDepth)
                            {
                                if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("p\\IZ^Z\\^UZ", 61536), 57977))
                                {
                                    // The attribute value is added as returned, so a child that
                                    // lacks the attribute adds null to sheetNames.
                                    sheetNames.Add(reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("fDGMY!$+", 62357), 62726)));
                                }
                            }
                        }
                    }
                    else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("j\\J\\IZ\\", 60192), 60042))
                    {
                        // ExternalDefinitions reads its own subtree from the reader; a later
                        // definitions element replaces an earlier one.
                        definitions = new ExternalDefinitions(reader);
                    }
                    else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("h\\L\\\\MN", 59641), 61834) && !reader.IsEmptyElement)
                    {
                        int groupsDepth = reader.Depth;
                        while (reader.Read() && reader.Depth > groupsDepth)
                        {
                            if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("d[IYOK[", 61228), 61920))
                            {
                                rowGroups.Add(new RowLevelGroup(reader));
                            }
                        }
                    }
                }
            }
            // The sheet is built only after the whole link element has been read, so it receives
            // the complete list of names.
            SheetRecord sheet = new SheetRecord(path, sheetNames);
            if (rowGroups != null)
            {
                int groupIndex = 0;
                while (groupIndex < rowGroups.Count)
                {
                    rowGroups[groupIndex].ApplyTo(sheet);
                    groupIndex++;
                }
            }
            // The sheet is already in workbook.externalSheets when each definition's ApplyTo runs.
            workbook.externalSheets.Add(sheet);
            if (definitions != null)
            {
                int definitionIndex = 0;
                while (definitionIndex < definitions.Count)
                {
                    definitions.GetEntry(definitionIndex).ApplyTo(workbook, sheet);
                    definitionIndex++;
                }
            }
        }
    }
    public static void WriteExternalLink(XmlWriter writer, SheetRecord sheet, ResourceIndex resources)
    {
        StringList names = new StringList();
        int i = 0;
        while (i < sheet.NameCount)
        {
            names.Add(sheet.GetName(i));
            i++;
        }
        // Definitions are rebuilt from the sheet's formats list together with the copied name
        // list.
        ExternalDefinitions definitions = new ExternalDefinitions(sheet.formats, names);
        HyperlinkList groups = new HyperlinkList();
        for (int j = 0; j < sheet.extras.Count; j++)
        {
            groups.Add(new RowLevelGroup(sheet.extras.GetByIndex(j)));
        }
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("PZIH\x2d`\x0048Q__mPK\x0047", 60899), 57544));
        // Four-argument overload: prefix, local name, a null namespace and the attribute value.
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("xZ_ePa@ZAA?", 62507), 62425), StringDecoder.Decode(XorHelper.XorString("\x002c\x0044\x0041A\x007fJHIM", 58553), 62553), null, StringDecoder.Decode(XorHelper.XorString("\x0002\x0001\x000b#A\x003f\x0039,?\x003a\x0012ql?^hxishw'swzn\x0012{{ed\x0012I\x000b$&$#\x00284s4w\x001b8+9299{HEYofrkl>lkh\x0015", 63312), 62865));
        // The sheet's RawText is registered in resources first, and the id that comes back is
        // written as the link element's relationship attribute, so both sides refer to the same
        // entry.
        string relationshipId = resources.AddEntryDetailed(StringDecoder.Decode(XorHelper.XorString("\x0009\x003f;\x0010\x0002\x0035\x000c\x001b\u001d\x0003", 61724), 62568), sheet.RawText, StringDecoder.Decode(XorHelper.XorString("NGEC\x0047", 63148), 59495));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("~|xz\u0080", 62638), 60986), relationshipId);
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("ACC\u0001D", 61607), 60039));
        int k;
        // One child element is written per name, up to names.Count2.
        for (k = 0; k < names.Count2; k++)
        {
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("W^[Y8*2.+>:", 61536), 57977));
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("`iiukyZ``^W", 62357), 62726), names[k]);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
        if (definitions != null)
        {
            definitions.Write(writer);
        }
        // The groups container is always written, even when the sheet has no extras.
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("?6@7((<+?", 59641), 61834));
        k = 0;
        while (k < groups.Count)
        {
            groups[k].WriteXml(writer);
            k++;
        }
        writer.WriteEndElement();
        // Closes the root link element opened above.
        writer.WriteEndElement();
    }
}
