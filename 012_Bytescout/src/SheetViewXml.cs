/*
 * Reads and writes a worksheet's pane settings, mapping the attributes of one XML element to
 * ViewOptions and back. ReadViewOptions translates the active pane, the frozen or split state, the
 * split cell address and two split counts. WriteViewOptions derives a DirectionKind from
 * PanesFrozen and FrozenNoSplit and writes only attributes that differ from their defaults. Both
 * methods use the same name and value keys. topLeft and the unfrozen state are therefore written
 * as absent attributes and read back as those defaults.
 */
using System.Xml;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Structures;

internal class SheetViewXml
{
    public static void ReadViewOptions(XmlReader reader, ViewOptions viewOptions)
    {
        // Reset first because a missing active-pane attribute means topLeft. Only two values are
        // matched, and any other value also yields topLeft.
        viewOptions.ActivePane = PaneTypes.topLeft;
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            if (name == null)
            {
                continue;
            }
            if (name == StringDecoder.Decode(XorHelper.XorString("", 63375), 58117))
            {
                string value = reader.Value;
                if (value == StringDecoder.Decode(XorHelper.XorString("", 63676), 61002))
                {
                    viewOptions.ActivePane = PaneTypes.bottomLeft;
                }
                else if (value == StringDecoder.Decode(XorHelper.XorString("", 63703), 61293))
                {
                    viewOptions.ActivePane = PaneTypes.topRight;
                }
                else
                {
                    viewOptions.ActivePane = PaneTypes.topLeft;
                }
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 60378), 59255))
            {
                string state = reader.Value;
                if (state == null)
                {
                    continue;
                }
                // One value sets frozen without a split and the other sets frozen with a split.
                // Unmatched values leave both flags as they were.
                if (state == StringDecoder.Decode(XorHelper.XorString("", 62348), 61717))
                {
                    viewOptions.PanesFrozen = true;
                    viewOptions.FrozenNoSplit = true;
                }
                else if (state == StringDecoder.Decode(XorHelper.XorString("", 57866), 60557))
                {
                    viewOptions.PanesFrozen = true;
                    viewOptions.FrozenNoSplit = false;
                }
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 60974), 61875))
            {
                // The address text is parsed into a column and a row, which are stored as given.
                // WriteViewOptions adds 1 to SplitRow when it formats the address back.
                CellAddress address = CellAddress.GetCellAddress(reader.Value);
                viewOptions.SplitColumn = address.Column;
                viewOptions.SplitRow = address.Row;
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 59296), 62211))
            {
                viewOptions.splitColumnCount = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 63582), 59980))
            {
                viewOptions.splitRowCount = double.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        // Moves the reader back from the last attribute to the element, so the caller's read loop
        // continues at that node.
        reader.MoveToElement();
    }

    public static void WriteViewOptions(XmlWriter writer, ViewOptions viewOptions)
    {
        DirectionKind state;
        // SplitRow gets +1 here. SplitColumn 2 and SplitRow 4, for example, are passed to
        // FormatCellAddress as (2, 5).
        string text = XlsxStyleConverter.FormatCellAddress(viewOptions.SplitColumn, viewOptions.SplitRow + 1);
        // PanesFrozen with FrozenNoSplit gives Frozen, and PanesFrozen alone gives FrozenSplit.
        // Not frozen gives Split, which writes no state attribute below.
        if (viewOptions.PanesFrozen)
        {
            if (viewOptions.FrozenNoSplit)
            {
                state = DirectionKind.Frozen;
            }
            else
            {
                state = DirectionKind.FrozenSplit;
            }
        }
        else
        {
            state = DirectionKind.Split;
        }
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58833), 63611));
        // Zero counts are omitted, and ReadViewOptions then leaves the stored counts unchanged
        // when it reads the element back.
        if (viewOptions.splitColumnCount != 0.0)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59296), 62211), viewOptions.splitColumnCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        if (viewOptions.splitRowCount != 0.0)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63582), 59980), viewOptions.splitRowCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        // The address attribute is skipped when the formatted text equals the fixed key compared
        // here.
        if (text != StringDecoder.Decode(XorHelper.XorString("", 60282), 57534))
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60974), 61875), text);
        }
        PaneTypes activePane = viewOptions.ActivePane;
        // topLeft has no case and writes nothing, which ReadViewOptions turns back into topLeft.
        switch (activePane)
        {
            case PaneTypes.bottomRight:
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63375), 58117), StringDecoder.Decode(XorHelper.XorString("", 60568), 58763));
                break;

            case PaneTypes.topRight:
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63375), 58117), StringDecoder.Decode(XorHelper.XorString("", 63703), 61293));
                break;

            case PaneTypes.bottomLeft:
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63375), 58117), StringDecoder.Decode(XorHelper.XorString("", 63676), 61002));
                break;
        }
        switch (state)
        {
            case DirectionKind.Frozen:
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60378), 59255), StringDecoder.Decode(XorHelper.XorString("", 62348), 61717));
                break;

            case DirectionKind.FrozenSplit:
                writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60378), 59255), StringDecoder.Decode(XorHelper.XorString("", 57866), 60557));
                break;
        }
        writer.WriteEndElement();
    }
}
