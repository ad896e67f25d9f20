/*
 * Converts a sheet's pane settings between the attributes of a pane element and ViewOptions: split
 * sizes, top-left cell, active pane and frozen state. ReadSheetView takes attributes in any order
 * and sets the matching properties. WriteSheetView maps them back, leaving out zero splits, an
 * empty cell reference, the top-left active pane and an unfrozen state.
 */
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Structures;
using System.Globalization;
using System.Xml;

internal class SheetViewSerializer {
    public static void ReadSheetView(XmlReader reader, ViewOptions viewOptions) {
        // Only ActivePane is reset before reading. The frozen flags, split row and column, and
        // both split sizes keep their earlier values when their attributes are absent.
        viewOptions.ActivePane = PaneTypes.topLeft;

        while (reader.MoveToNextAttribute()) {
            switch (reader.Name) {
            default:
                break;
            case "activePane":
                switch (reader.Value) {
                default:
                    viewOptions.ActivePane = PaneTypes.topLeft;
                    break;
                case "bottomLeft":
                    viewOptions.ActivePane = PaneTypes.bottomLeft;
                    break;
                case "topRight":
                    viewOptions.ActivePane = PaneTypes.topRight;
                    break;
                case "bottomRight":
                    viewOptions.ActivePane = PaneTypes.bottomRight;
                    break;
                }
                break;
            case "state":
                switch (reader.Value) {
                // Any other state value leaves both frozen flags as they were.
                default:
                    break;
                // "frozen" sets FrozenNoSplit and "frozenSplit" clears it; WriteSheetView uses
                // this pairing to choose the state string again.
                case "frozen":
                    viewOptions.PanesFrozen = true;
                    viewOptions.FrozenNoSplit = true;
                    break;
                case "frozenSplit":
                    viewOptions.PanesFrozen = true;
                    viewOptions.FrozenNoSplit = false;
                    break;
                }
                break;
            case "topLeftCell":
                CellAddress cellAddress;
                cellAddress = CellAddress.GetCellAddress(reader.Value);
                viewOptions.SplitColumn = cellAddress.Column;
                viewOptions.SplitRow = cellAddress.Row;
                break;
            case "xSplit":
                // Invariant culture makes "2.5" parse as 2.5 under any locale; malformed text
                // makes double.Parse throw.
                viewOptions.xSplit = double.Parse(reader.Value, CultureInfo.InvariantCulture);
                break;
            case "ySplit":
                viewOptions.ySplit = double.Parse(reader.Value, CultureInfo.InvariantCulture);
                break;
            }
        }

        reader.MoveToElement();
    }

    public static void WriteSheetView(XmlWriter writer, ViewOptions viewOptions) {
        string cellAddress;
        // The split row is passed plus one. An empty result omits topLeftCell below.
        cellAddress = StyleConverter.CellReference(viewOptions.SplitColumn, viewOptions.SplitRow + 1);

        FrozenState rowColFrozenType;
        rowColFrozenType = FrozenState.none;

        // FrozenNoSplit gives splitpos and so state="frozen"; otherwise freezpos gives
        // state="frozenSplit". Unfrozen panes stay none and write no state attribute.
        if (viewOptions.PanesFrozen) {
            if (viewOptions.FrozenNoSplit) {
                rowColFrozenType = FrozenState.splitpos;
            } else {
                rowColFrozenType = FrozenState.freezpos;
            }
        }

        writer.WriteStartElement("pane");

        // A split of zero is not written, so on reading back that split keeps whatever value
        // ViewOptions already held.
        if (viewOptions.xSplit != 0)
            writer.WriteAttributeString("xSplit", viewOptions.xSplit.ToString(CultureInfo.InvariantCulture));

        if (viewOptions.ySplit != 0)
            writer.WriteAttributeString("ySplit", viewOptions.ySplit.ToString(CultureInfo.InvariantCulture));

        if (cellAddress != "")
            writer.WriteAttributeString("topLeftCell", cellAddress);

        // topLeft writes no activePane attribute, which ReadSheetView turns back into topLeft
        // through its reset.
        switch (viewOptions.ActivePane) {
        case PaneTypes.bottomRight:
            writer.WriteAttributeString("activePane", "bottomRight");
            break;
        case PaneTypes.topRight:
            writer.WriteAttributeString("activePane", "topRight");
            break;
        case PaneTypes.bottomLeft:
            writer.WriteAttributeString("activePane", "bottomLeft");
            break;
        }

        switch (rowColFrozenType) {
        case FrozenState.splitpos:
            writer.WriteAttributeString("state", "frozen");
            break;
        case FrozenState.freezpos:
            writer.WriteAttributeString("state", "frozenSplit");
            break;
        }

        writer.WriteEndElement();
    }
}
