/// <summary>
/// Evaluates the range union operator by folding reference operands into one bounding area, the
/// smallest rectangle covering all of them. Combine handles two plain operands directly, or one
/// OperandList with one plain operand by folding Unite over the list items; two lists yield null.
/// Unite builds a fresh area from second and widens it by first, returning an Area3D when either
/// side is 3D, otherwise an Area2D or, for a single-cell result involving a cell, the first operand
/// itself. Sheets of 3D operands are merged into one list.
/// </summary>
internal class RangeUnion : FormulaBase2 {
    internal RangeUnion(byte[] data, ushort offset) : base(data, offset) {
    }
    /// <summary>
    /// An empty OperandList makes Items[0] throw ArgumentOutOfRangeException, so each list must
    /// hold at least one item.
    /// </summary>
    internal override object Combine(object first, object second, Bytescout.Spreadsheet.Cell cell) {
        object obj;
        if (!(first is OperandList))
        {
            if (!(second is OperandList))
            {
                return Unite(first, second);
            }
            OperandList list = (OperandList)second;
            // The running result is passed as first, so each new area starts from the next item
            // and is widened by what has been accumulated so far.
            obj = Unite(first, list.Items[0]);
            for (int i = 1; i < list.Items.Count; i++)
            {
                obj = Unite(obj, list.Items[i]);
            }
        }
        else
        {
            if (second is OperandList)
            {
                return null;
            }
            OperandList list2 = (OperandList)first;
            obj = Unite(list2.Items[0], second);
            for (int j = 1; j < list2.Items.Count; j++)
            {
                // Here the order flips: the list item is first and the running result second, so
                // each new area starts from the accumulated range.
                obj = Unite(list2.Items[j], obj);
            }
        }
        return obj;
    }
    /// <summary>
    /// Example: first A1:B2 (cols 1-2, rows 1-2) with second C5 (col 3, row 5) starts at cols 3-3,
    /// rows 5-5 and widens to cols 1-3, rows 1-5, which is A1:C5.
    /// </summary>
    private object Unite(object first, object second) {
        object result;
        if (first is Area3D || second is Area3D)
        {
            Area3D area = new Area3D();
            // A 3D result starts from second's bounds; a second operand that is neither a cell nor
            // an AreaBounds leaves the new area at its default bounds.
            if (second is CellReference2)
            {
                CellReference2 reference = (CellReference2)second;
                area.FirstColumn = reference.Column;
                area.LastColumn = reference.Column;
                area.FirstRow = reference.Row;
                area.LastRow = reference.Row;
            }
            else
            {
                if (second is AreaBounds)
                {
                    AreaBounds bounds = (AreaBounds)second;
                    area.FirstColumn = bounds.FirstColumn;
                    area.FirstRow = bounds.FirstRow;
                    area.LastRow = bounds.LastRow;
                    area.LastColumn = bounds.LastColumn;
                    if (second is Area3D)
                    {
                        // Only a 3D second supplies sheets here; a 2D AreaBounds leaves Sheets at
                        // its default.
                        area.Sheets = ((Area3D)second).Sheets;
                    }
                }
            }
            if (first is CellReference2)
            {
                CellReference2 reference2 = (CellReference2)first;
                // The else-if means a cell moves at most one edge per axis, which is enough when
                // the area is non-empty, since the cell cannot lie both before the start and past
                // the end.
                if (area.FirstColumn > reference2.Column)
                {
                    area.FirstColumn = reference2.Column;
                }
                else if (area.LastColumn < reference2.Column)
                {
                    area.LastColumn = reference2.Column;
                }
                if (area.FirstRow > reference2.Row)
                {
                    area.FirstRow = reference2.Row;
                }
                else if (area.LastRow < reference2.Row)
                {
                    area.LastRow = reference2.Row;
                }
            }
            else
            {
                if (first is AreaBounds)
                {
                    AreaBounds bounds2 = (AreaBounds)first;
                    if (area.FirstColumn > bounds2.FirstColumn)
                    {
                        area.FirstColumn = bounds2.FirstColumn;
                    }
                    if (area.LastColumn < bounds2.LastColumn)
                    {
                        area.LastColumn = bounds2.LastColumn;
                    }
                    if (area.FirstRow > bounds2.FirstRow)
                    {
                        area.FirstRow = bounds2.FirstRow;
                    }
                    if (area.LastRow < bounds2.LastRow)
                    {
                        area.LastRow = bounds2.LastRow;
                    }
                    if (first is Area3D)
                    {
                        Area3D other = (Area3D)first;
                        if (area.Sheets != null && area.Sheets.Length > 0)
                        {
                            // Starts from second's sheets and adds each of first's sheets for
                            // which ahjc returns false, so second's sheets keep their place at the
                            // front.
                            WorksheetSet sheets = new WorksheetSet(area.Sheets);
                            if (other.Sheets != null)
                            {
                                for (int k = 0; k < other.Sheets.Length; k++)
                                {
                                    if (!sheets.ahjc(other.Sheets[k]))
                                    {
                                        sheets.Add(other.Sheets[k]);
                                    }
                                }
                            }
                            area.Sheets = sheets.ToArray();
                        }
                        else
                        {
                            // When second supplied no sheets, first's sheets are copied over as
                            // they are.
                            WorksheetSet sheets2 = new WorksheetSet();
                            if (other.Sheets != null)
                            {
                                for (int i = 0; i < other.Sheets.Length; i++)
                                {
                                    sheets2.Add(other.Sheets[i]);
                                }
                            }
                            area.Sheets = sheets2.ToArray();
                        }
                    }
                }
            }
            result = area;
        }
        else
        {
            Area2D area2 = new Area2D();
            if (second is CellReference2)
            {
                CellReference2 reference3 = (CellReference2)second;
                area2.FirstColumn = reference3.Column;
                area2.LastColumn = reference3.Column;
                // aghd comes from second only, taken from agig when second is a cell.
                area2.aghd = reference3.agig;
                area2.FirstRow = reference3.Row;
                area2.LastRow = reference3.Row;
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
                CellReference2 reference4 = (CellReference2)first;
                if (area2.FirstColumn > reference4.Column)
                {
                    area2.FirstColumn = reference4.Column;
                }
                else if (area2.LastColumn < reference4.Column)
                {
                    area2.LastColumn = reference4.Column;
                }
                if (area2.FirstRow > reference4.Row)
                {
                    area2.FirstRow = reference4.Row;
                }
                else if (area2.LastRow < reference4.Row)
                {
                    area2.LastRow = reference4.Row;
                }
            }
            else
            {
                if (first is Area2D)
                {
                    Area2D firstArea = (Area2D)first;
                    // Each edge is widened on its own, taking the smaller start and the larger
                    // end.
                    if (area2.FirstColumn > firstArea.FirstColumn)
                    {
                        area2.FirstColumn = firstArea.FirstColumn;
                    }
                    if (area2.LastColumn < firstArea.LastColumn)
                    {
                        area2.LastColumn = firstArea.LastColumn;
                    }
                    if (area2.FirstRow > firstArea.FirstRow)
                    {
                        area2.FirstRow = firstArea.FirstRow;
                    }
                    if (area2.LastRow < firstArea.LastRow)
                    {
                        area2.LastRow = firstArea.LastRow;
                    }
                }
            }
            // A union that collapses to one cell, with a cell among the operands, returns first
            // unchanged rather than a one-cell Area2D.
            if ((first is CellReference2 || second is CellReference2) && area2.FirstColumn == area2.LastColumn && area2.FirstRow == area2.LastRow)
            {
                result = first;
            }
            else
            {
                result = area2;
            }
        }
        return result;
    }
    public override string ToString() {
        return StringLookup.GetString(5518);
    }
}
