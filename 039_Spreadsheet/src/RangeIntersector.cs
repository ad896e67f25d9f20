/*
 * Evaluates the range intersection operator on reference operands and returns the overlap as an
 * area or a cell. Combine accepts two plain references, or one OperandList with one plain
 * reference; in the list case each item is intersected with the other operand and replaced in
 * place, so the same list object comes back. Intersect handles the pairings: two 3D areas, a 3D
 * area with anything else, and the 2D mix of cell references and areas. No overlap is signalled by
 * the bounds FirstColumn 1, LastColumn 0, FirstRow 1, LastRow 0.
 */
using System;

internal class RangeIntersector : FormulaBase2 {
    internal RangeIntersector(byte[] data, ushort offset) : base(data, offset) {
    }
    /// <summary>
    /// Two OperandLists yield null, and each Intersect call keeps the operands in the order they
    /// arrived.
    /// </summary>
    internal override object Combine(object first, object second, Bytescout.Spreadsheet.Cell cell) {
        object obj;
        if (!(first is OperandList))
        {
            if (!(second is OperandList))
            {
                return Intersect(first, second);
            }
            OperandList list = (OperandList)second;
            for (int i = 0; i < list.Items.Count; i++)
            {
                // Overwrites the item, so the caller's list object is changed rather than copied.
                list.Items[i] = Intersect(first, list.Items[i]);
            }
            obj = list;
        }
        else
        {
            if (second is OperandList)
            {
                return null;
            }
            OperandList list2 = (OperandList)first;
            for (int j = 0; j < list2.Items.Count; j++)
            {
                list2.Items[j] = Intersect(list2.Items[j], second);
            }
            obj = list2;
        }
        return obj;
    }
    /// <summary>
    /// Returns a new Area3D, a new Area2D, or one of the two cell operands itself; operands of
    /// other types reach the 2D branch and leave the new area at its default bounds.
    /// </summary>
    private object Intersect(object first, object second) {
        object result;
        if (first is Area3D && second is Area3D)
        {
            Area3D area = new Area3D();
            Area3D other = (Area3D)second;
            area.FirstColumn = other.FirstColumn;
            area.LastColumn = other.LastColumn;
            area.FirstRow = other.FirstRow;
            area.LastRow = other.LastRow;
            area.Sheets = other.Sheets;
            // bounds keeps second's extents while other is reused for first; the extents just
            // copied into area are then replaced by the empty marker, so area stays empty unless
            // the sheet and box checks below pass.
            Area3D bounds = other;
            other = (Area3D)first;
            area.FirstColumn = 1u;
            area.LastColumn = 0u;
            area.FirstRow = 1u;
            area.LastRow = 0u;
            if (area.Sheets != null && area.Sheets.Length > 0 && other.Sheets != null && other.Sheets.Length > 0)
            {
                WorksheetSet sheets = new WorksheetSet();
                for (int i = 0; i < other.Sheets.Length; i++)
                {
                    // Keeps only the sheets of first that also appear in second, in first's order.
                    if (Array.IndexOf<Bytescout.Spreadsheet.Worksheet>(area.Sheets, other.Sheets[i]) > -1)
                    {
                        sheets.Add(other.Sheets[i]);
                    }
                }
                // Two boxes overlap when each starts no later than the other ends, on both axes.
                if (sheets.Count > 0 && bounds.FirstColumn <= other.LastColumn && bounds.LastColumn >= other.FirstColumn && bounds.FirstRow <= other.LastRow && bounds.LastRow >= other.FirstRow)
                {
                    area.Sheets = sheets.ToArray();
                    // The overlap takes the larger start and smaller end per axis: cols 2-4, rows
                    // 2-5 with cols 3-6, rows 3-8 gives cols 3-4, rows 3-5.
                    area.FirstColumn = ((bounds.FirstColumn > other.FirstColumn) ? bounds.FirstColumn : other.FirstColumn);
                    area.LastColumn = ((bounds.LastColumn < other.LastColumn) ? bounds.LastColumn : other.LastColumn);
                    area.FirstRow = ((bounds.FirstRow > other.FirstRow) ? bounds.FirstRow : other.FirstRow);
                    area.LastRow = ((bounds.LastRow < other.LastRow) ? bounds.LastRow : other.LastRow);
                }
            }
            result = area;
        }
        else
        {
            // Mixing a 3D area with a 2D operand gives the empty marker as an Area2D.
            if (first is Area3D || second is Area3D)
            {
                Area2D empty = new Area2D();
                empty.FirstColumn = 1u;
                empty.LastColumn = 0u;
                empty.FirstRow = 1u;
                empty.LastRow = 0u;
                result = empty;
            }
            else
            {
                Area2D area2 = new Area2D();
                if (second is CellReference2)
                {
                    CellReference2 reference = (CellReference2)second;
                    area2.FirstColumn = reference.Column;
                    area2.LastColumn = reference.Column;
                    // aghd is set from the second operand only, taken from agig when it is a cell.
                    area2.aghd = reference.agig;
                    area2.FirstRow = reference.Row;
                    area2.LastRow = reference.Row;
                }
                else
                {
                    if (second is Area2D)
                    {
                        Area2D secondArea = (Area2D)second;
                        area2.FirstColumn = secondArea.FirstColumn;
                        area2.LastColumn = secondArea.LastColumn;
                        area2.LastRow = secondArea.LastRow;
                        area2.FirstRow = secondArea.FirstRow;
                        area2.aghd = secondArea.aghd;
                    }
                }
                if (first is CellReference2)
                {
                    CellReference2 reference2 = (CellReference2)first;
                    // The cell lies inside the area when its column and row fall within the
                    // inclusive bounds; the result then shrinks to that one cell.
                    if (area2.FirstColumn <= reference2.Column && area2.LastColumn >= reference2.Column && area2.FirstRow <= reference2.Row && area2.LastRow >= reference2.Row)
                    {
                        area2.FirstColumn = reference2.Column;
                        area2.LastColumn = reference2.Column;
                        area2.FirstRow = reference2.Row;
                        area2.LastRow = reference2.Row;
                    }
                    else
                    {
                        area2.FirstColumn = 1u;
                        area2.LastColumn = 0u;
                        area2.FirstRow = 1u;
                        area2.LastRow = 0u;
                    }
                }
                else
                {
                    if (first is Area2D)
                    {
                        Area2D firstArea = (Area2D)first;
                        // Same overlap test and start/end clamping as the 3D case, applied to the
                        // two 2D areas.
                        if (area2.FirstColumn <= firstArea.LastColumn && area2.LastColumn >= firstArea.FirstColumn && area2.FirstRow <= firstArea.LastRow && area2.LastRow >= firstArea.FirstRow)
                        {
                            area2.FirstColumn = ((area2.FirstColumn > firstArea.FirstColumn) ? area2.FirstColumn : firstArea.FirstColumn);
                            area2.LastColumn = ((area2.LastColumn < firstArea.LastColumn) ? area2.LastColumn : firstArea.LastColumn);
                            area2.FirstRow = ((area2.FirstRow > firstArea.FirstRow) ? area2.FirstRow : firstArea.FirstRow);
                            area2.LastRow = ((area2.LastRow < firstArea.LastRow) ? area2.LastRow : firstArea.LastRow);
                        }
                        else
                        {
                            area2.FirstColumn = 1u;
                            area2.LastColumn = 0u;
                            area2.FirstRow = 1u;
                            area2.LastRow = 0u;
                        }
                    }
                }
                // When a cell is involved and the bounds are not the empty marker, the cell
                // operand object itself is returned.
                if ((first is CellReference2 || second is CellReference2) && area2.FirstColumn != 1u && area2.LastColumn != 0u)
                {
                    result = first is CellReference2 ? first : second;
                }
                else
                {
                    result = area2;
                }
            }
        }
        return result;
    }
    public override string ToString() {
        return StringLookup.GetString(2923);
    }
}
