/*
 * Moves a worksheet selection between a selection element's attributes and one of the four pane
 * records in ViewOptions. ReadSelection collects every attribute before choosing the pane record,
 * so attribute order does not matter. WriteSelection reverses the mapping and leaves out
 * attributes equal to the reader's starting defaults.
 */
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Structures;
using System;
using System.Globalization;
using System.Text;
using System.Xml;

internal class SelectionSerializer {
    public static void ReadSelection(XmlReader reader, ViewOptions viewOptions) {
        PaneTypes paneTypes;
        paneTypes = PaneTypes.topLeft;

        string activeCellAddress;
        activeCellAddress = "";

        uint activeCell;
        activeCell = 0;

        string sqrefSelection;
        sqrefSelection = "";

        while (reader.MoveToNextAttribute()) {
            switch (reader.Name) {
            default:
                break;
            case "activeCell":
                activeCellAddress = reader.Value;
                break;
            case "activeCellId":
                // Invariant culture keeps parsing independent of the thread locale; a negative or
                // non-numeric value makes uint.Parse throw.
                activeCell = uint.Parse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                break;
            case "pane":
                // An unrecognized pane name, including topLeft itself, leaves the default topLeft
                // in place.
                switch (reader.Value) {
                default:
                    break;
                case "bottomLeft":
                    paneTypes = PaneTypes.bottomLeft;
                    break;
                case "bottomRight":
                    paneTypes = PaneTypes.bottomRight;
                    break;
                case "topRight":
                    paneTypes = PaneTypes.topRight;
                    break;
                }
                break;
            case "sqref":
                sqrefSelection = reader.Value;
                break;
            }
        }

        // Puts the reader back on the element after the attribute walk so the caller continues
        // from a known position.
        reader.MoveToElement();

        PaneRecord2 paneView;
        // Pane records are indexed 0 topLeft, 1 topRight, 2 bottomLeft, 3 bottomRight.
        switch (paneTypes) {
        case PaneTypes.topLeft:
        default:
            paneView = viewOptions.GetPane(0);
            break;
        case PaneTypes.bottomRight:
            paneView = viewOptions.GetPane(3);
            break;
        case PaneTypes.bottomLeft:
            paneView = viewOptions.GetPane(2);
            break;
        case PaneTypes.topRight:
            paneView = viewOptions.GetPane(1);
            break;
        }

        paneView.PaneType = paneTypes;

        CellAddress cellAddress;
        cellAddress = CellAddress.GetCellAddress(activeCellAddress);

        // The active cell is stored as the pane's top row and left column, and the active cell
        // index as its Flags.
        paneView.TopRow = cellAddress.Row;
        paneView.LeftColumn = cellAddress.Column;

        paneView.Flags = activeCell;

        string[] selections;
        // Ranges are separated by single spaces, so "A1:B2 D4" yields two entries. The pane's
        // existing list is replaced rather than appended to.
        selections = sqrefSelection.Split(' ');

        paneView.Selections = new CellsRangeList();

        for (int i = 0; i < selections.Length; i++) {
            paneView.Selections.Add(new CellsRange(selections[i]));
        }
    }

    public static void WriteSelection(XmlWriter writer, PaneRecord2 paneView) {
        string topLeftCell;
        // The stored row is passed plus one. An empty reference suppresses the activeCell
        // attribute below.
        topLeftCell = StyleConverter.CellReference(paneView.LeftColumn, paneView.TopRow + 1);

        StringBuilder sb;
        sb = new StringBuilder();

        // Joins ranges with one space and no trailing separator, so A1:B2 and D4 give "A1:B2 D4".
        for (int i = 0; i < paneView.Selections.Count; i++) {
            sb.Append(paneView.Selections[i].ToAddressString());

            if (i != paneView.Selections.Count - 1) {
                sb.Append(' ');
            }
        }

        string selection;
        selection = sb.ToString();

        // When every value equals the reader's defaults, the selection element is omitted
        // entirely.
        if (topLeftCell == "" && selection == "" && paneView.PaneType == PaneTypes.topLeft)
            return;

        writer.WriteStartElement("selection");

        // topLeft gets no pane attribute because ReadSelection already assumes it when the
        // attribute is missing.
        switch (paneView.PaneType) {
        case PaneTypes.bottomRight:
            writer.WriteAttributeString("pane", "bottomRight");
            break;
        case PaneTypes.topRight:
            writer.WriteAttributeString("pane", "topRight");
            break;
        case PaneTypes.bottomLeft:
            writer.WriteAttributeString("pane", "bottomLeft");
            break;
        }

        if (topLeftCell != "")
            writer.WriteAttributeString("activeCell", topLeftCell);

        // An index of zero is skipped because ReadSelection starts Flags at 0.
        if (paneView.Flags != 0)
            writer.WriteAttributeString("activeCellId", paneView.Flags.ToString(CultureInfo.InvariantCulture));

        if (selection != "")
            writer.WriteAttributeString("sqref", selection);

        writer.WriteEndElement();
    }
}
