/*
 * Models one cell of an external sheet as a name (its address text), raw value text, a CellState
 * and an optional metadata index. A cell is built either from explicit values, as
 * ExternalRow.AddCells does, or by ReadXml from a reader positioned on a cell element. WriteXml
 * emits the same shape that ReadXml accepts: a name attribute, a type attribute chosen from the
 * state, an optional metadata attribute and a child element holding the value. GetBytes turns the
 * value into an encoded chunk through ValueEncoder, for the binary record path in
 * ExternalRow.ToBlocks.
 */
using System.Xml;
using System.Collections.Generic;
using Bytescout.Spreadsheet;
using System.Globalization;

internal class ExternalCell
{
    private string cellValue;
    private string cellName;
    /// <summary>
    /// NUMERIC is also the state that is kept when ReadXml finds no type attribute at all.
    /// </summary>
    private CellState cellType = CellState.NUMERIC;
    /// <summary>
    /// -1 means there is no metadata index; WriteXml emits the attribute only for values above -1.
    /// </summary>
    private int metadataIndex = -1;
    public ExternalCell(string name, string value, CellState type)
    {
        cellName = name;
        cellValue = value;
        cellType = type;
    }
    /// <summary>
    /// A null reader leaves the name and value null and the type NUMERIC.
    /// </summary>
    public ExternalCell(XmlReader reader)
    {
        if (reader != null)
        {
            ReadXml(reader);
        }
    }
    public string Name
    {
        get
        {
            return cellName;
        }
        set
        {
            cellName = value;
        }
    }
    /// <summary>
    /// A null or empty value, or any state outside the listed cases, encodes as blank. Example:
    /// NUMERIC with "1.5" is parsed with the invariant culture and passed to EncodeDouble as 1.5.
    /// DATE values go through the same double.Parse, so they must hold numeric text, otherwise a
    /// FormatException is thrown.
    /// </summary>
    public byte[] GetBytes()
    {
        string text = cellValue;
        if (text != null)
        {
            bool notEmpty = cellValue != string.Empty;
            if (notEmpty)
            {
                CellState state = cellType;
                switch (state)
                {
                    case CellState.BOOL:
                    // The value is passed through bool.ToString, so EncodeBoolean always receives
                    // "True" or "False", whatever spelling the stored text used.
                    bool flag = XlsxStyleConverter.ParseBooleanValue(cellValue);
                    return ValueEncoder.EncodeBoolean(flag.ToString());
                    case CellState.ERROR:
                    return ValueEncoder.EncodeError(cellValue);
                    case CellState.DATE:
                    case CellState.NUMERIC:
                    return ValueEncoder.EncodeDouble(double.Parse(cellValue, CultureInfo.InvariantCulture));
                    case CellState.INLINE_STRING:
                    case CellState.SHARED_STRING:
                    case CellState.STRING:
                    return ValueEncoder.EncodeString(cellValue);
                    default:
                    return ValueEncoder.EncodeBlank();
                }
            }
        }
        return ValueEncoder.EncodeBlank();
    }
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("]XT\\ELGb", 61622), 58833));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("/,4-\x0018\x0016\x0018", 58553), 62553), cellName);
        // NUMERIC and NONE write no type attribute, so after a round trip through ReadXml both
        // come back as the default NUMERIC.
        switch (cellType)
        {
            case CellState.BOOL:
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("~rz{cwpr_\u007fs", 62007), 63637), StringDecoder.Decode(XorHelper.XorString("y`naZ+cZh", 62803), 61302));
            break;
            case CellState.DATE:
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("\x002f\x000c!4=.7))", 62007), 63637), StringDecoder.Decode(XorHelper.XorString("')$+&-", 61314), 60147));
            break;
            case CellState.ERROR:
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("\x002f\x000c!4=.7))", 62007), 63637), StringDecoder.Decode(XorHelper.XorString("r\\]]kZH\\", 61103), 62050));
            break;
            case CellState.INLINE_STRING:
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("\x002f\x000c!4=.7))", 62007), 63637), StringDecoder.Decode(XorHelper.XorString("jruarsH", 62197), 57808));
            break;
            case CellState.SHARED_STRING:
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("\x002f\x000c!4=.7))", 62007), 63637), StringDecoder.Decode(XorHelper.XorString("zmxszr{fuovdr", 60884), 61017));
            break;
            case CellState.STRING:
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("1\x0006# '\"$)'&", 62007), 63637), StringDecoder.Decode(XorHelper.XorString("sux~lrjuh{umjl", 60647), 59457));
            break;
        }
        if (metadataIndex > -1)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("\x0016\x0013,q:FZXZ@W\\@", 60235), 57529), metadataIndex.ToString());
        }
        // The value element is written only for non-empty text, so a null value and an empty one
        // both read back as null, because ReadXml sets cellValue only when it finds that child.
        if (cellValue != null)
        {
            if (cellValue.Length > 0)
            {
                writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("\x001db__]\\`__c", 58290), 60225));
                writer.WriteString(cellValue);
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
    }
    public void ReadXml(XmlReader reader)
    {
        // The name is required; if it is missing or empty, OpenXMLParserException is thrown before
        // any field changes.
        string name = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("A.\"!3/+", 58553), 62553));
        if (name == null || name.Length == 0)
        {
            throw new OpenXMLParserException(string.Format(ErrorMessages.cjg, StringDecoder.Decode(XorHelper.XorString("", 63088), 62028)));
        }
        cellName = name;
        string type = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("\x002f\x000c!4=.7))", 62007), 63637));
        if (type != null)
        {
            // The type-text-to-index table is built on first use and cached in the static
            // LookupTables.LookupTable24, so every later cell reuses it.
            if (LookupTables.LookupTable24 == null)
            {
                Dictionary<string, int> table = new Dictionary<string, int>(7);
                table.Add(StringDecoder.Decode(XorHelper.XorString("\x0004\x0003 \u001f\u001c!$>> 8", 62803), 61302), 0);
                table.Add(StringDecoder.Decode(XorHelper.XorString("\x000b\u001a\x0002\x0016*)&/./  +", 61314), 60147), 1);
                table.Add(StringDecoder.Decode(XorHelper.XorString("\x0007\x000e\u001e\b!!\x001c!\x001b\x000f\x0001 ", 61103), 62050), 2);
                table.Add(StringDecoder.Decode(XorHelper.XorString("{hygrsrsn", 62197), 57808), 3);
                table.Add(StringDecoder.Decode(XorHelper.XorString("\x0002\u001c\u001d!\v$+ \u001a\x000e$", 60752), 63520), 4);
                table.Add(StringDecoder.Decode(XorHelper.XorString("-\b\u001d\u000e", 60884), 61017), 5);
                table.Add(StringDecoder.Decode(XorHelper.XorString("*\tEABqHC\x0019H\x0004", 60647), 59457), 6);
                LookupTables.LookupTable24 = table;
            }
            int index;
            // Indices 0 to 6 follow the order in which entries were added to the table; type text
            // that is not in the table falls back to NUMERIC.
            if (LookupTables.LookupTable24.TryGetValue(type, out index))
            {
                switch (index)
                {
                    case 0:
                    cellType = CellState.BOOL;
                    break;
                    case 1:
                    cellType = CellState.DATE;
                    break;
                    case 2:
                    cellType = CellState.ERROR;
                    break;
                    case 3:
                    cellType = CellState.INLINE_STRING;
                    break;
                    case 4:
                    cellType = CellState.NUMERIC;
                    break;
                    case 5:
                    cellType = CellState.SHARED_STRING;
                    break;
                    case 6:
                    cellType = CellState.STRING;
                    break;
                    default:
                    cellType = CellState.NUMERIC;
                    break;
                }
            }
            else
            {
                cellType = CellState.NUMERIC;
            }
        }
        string metadata = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("\u007f\a|~,;\r\u0016\u0016-\x0015\x000e\u001d", 60235), 57529));
        if (metadata != null)
        {
            // int.Parse uses the current culture; non-numeric text throws a FormatException.
            metadataIndex = int.Parse(metadata);
        }
        // An empty element has no children, so the scan is skipped. Otherwise reading stops at the
        // first node back at the cell's own depth, which leaves the reader on the cell's end tag.
        if (!reader.IsEmptyElement)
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
                    if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("\x001f;){,:;\u001c)\u0013", 58290), 60225))
                    {
                        // If the value element appears more than once, the last one read wins.
                        cellValue = reader.ReadString();
                    }
                }
            }
        }
    }
}
