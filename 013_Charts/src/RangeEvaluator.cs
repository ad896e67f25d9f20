/*
 * Computes the smallest rectangular area that encloses two formula operands, such as cells or
 * areas, for a formula's range operator. Evaluate unpacks UnionOperator operands and folds their
 * items one at a time through MergeIntoBoundingArea, which returns a new Area3D when either side
 * is three-dimensional and an Area otherwise. For three-dimensional results the worksheet name
 * lists of the operands are combined.
 */
using System;

internal class RangeEvaluator : FormulaToken
{
	internal RangeEvaluator(byte[] buf, ushort sz) : base(buf, sz)
	{
	}

	/// <summary>
	/// Returns null when both operands are UnionOperator; otherwise the result is one bounding area
	/// or, in the single-cell case, op1 itself.
	/// </summary>
	internal override object Evaluate(object op1, object op2, Bytescout.Spreadsheet.Cell ownerCell)
	{
		object result = null;

		if ((op1 is UnionOperator) && (op2 is UnionOperator))
			return null;

		if (op1 is UnionOperator)
		{
			int currArea = 0;
			var areaExp = (UnionOperator)op1;
			// The first item is merged with op2 to seed the accumulator, and each later item
			// widens it, so the result encloses every union item and the other operand.
			result = MergeIntoBoundingArea(areaExp.Items[0], op2);
			for (currArea = 1; currArea < areaExp.Items.Count; currArea++)
				result = MergeIntoBoundingArea(areaExp.Items[currArea], result);
			return result;
		}

		if (op2 is UnionOperator)
		{
			int currArea = 0;
			var areaExp = (UnionOperator)op2;
			result = MergeIntoBoundingArea(op1, areaExp.Items[0]);
			for (currArea = 1; currArea < areaExp.Items.Count; currArea++)
				result = MergeIntoBoundingArea(result, areaExp.Items[currArea]);
			return result;
		}
		return MergeIntoBoundingArea(op1, op2);
	}


	/// <summary>
	/// op2 sets the starting bounds and op1 only widens them. For example, op1 a cell at column 5,
	/// row 2 and op2 an area over columns 1–3 and rows 1–4 give columns 1–5 and rows 1–4.
	/// </summary>
	private object MergeIntoBoundingArea(object op1, object op2)
	{
		if ((op1 is Area3D) || (op2 is Area3D))
		{
			Area3D result = new Area3D();

			// If op2 is neither a CellRef nor an AreaBase, the bounds start at the new object's
			// defaults.
			if (op2 is CellRef)
			{
				var cell = (CellRef) op2;
				result.FirstColumn = cell.Column;
				result.LastColumn = cell.Column;
				result.FirstRow = cell.Row;
				result.LastRow = cell.Row;
			}
			else if (op2 is AreaBase)
			{
				var area = (AreaBase) op2;
				result.FirstColumn = area.FirstColumn;
				result.LastColumn = area.LastColumn;
				result.FirstRow = area.FirstRow;
				result.LastRow = area.LastRow;
				if (op2 is Area3D)
				{
					// Takes op2's name array itself rather than a copy of it.
					result.WorksheetNames = ((Area3D)op2).WorksheetNames;
				}
			}

			if (op1 is CellRef)
			{
				var cell1 = (CellRef) op1;
				// The else branch widens the far edge only when the cell lies beyond it, so a cell
				// inside the area leaves it as it is.
				if (result.FirstColumn > cell1.Column) result.FirstColumn = cell1.Column; else if (result.LastColumn < cell1.Column) result.LastColumn = cell1.Column;
				if (result.FirstRow > cell1.Row) result.FirstRow = cell1.Row; else if (result.LastRow < cell1.Row) result.LastRow = cell1.Row;
			}
			else if (op1 is AreaBase)
			{
				var area1 = (AreaBase) op1;
				if (result.FirstColumn > area1.FirstColumn) result.FirstColumn = area1.FirstColumn;
				if (result.LastColumn < area1.LastColumn) result.LastColumn = area1.LastColumn;
				if (result.FirstRow > area1.FirstRow) result.FirstRow = area1.FirstRow;
				if (result.LastRow < area1.LastRow) result.LastRow = area1.LastRow;
				if (op1 is Area3D)
				{
					var area3D = (Area3D) op1;
					AreaSet wsArr;
					// Adds op1's sheet names to op2's, skipping any name already present; when op2
					// has no names, the result holds op1's names alone.
					if (result.WorksheetNames != null && result.WorksheetNames.Length > 0)
					{
						wsArr = new AreaSet(result.WorksheetNames);
						if (area3D.WorksheetNames != null)
						{
							for (int i = 0; i < area3D.WorksheetNames.Length; i++)
							{
								if (!wsArr.Contains(area3D.WorksheetNames[i]))
									wsArr.Add(area3D.WorksheetNames[i]);
							}
						}
					}
					else
					{
						wsArr = new AreaSet();
						if (area3D.WorksheetNames != null)
						{
							for (int i = 0; i < area3D.WorksheetNames.Length; i++)
							{
								wsArr.Add(area3D.WorksheetNames[i]);
							}
						}
					}
					result.WorksheetNames = wsArr.ToArray();
				}
			}

			return result;
		}

		// In this two-dimensional path only op2's worksheet is carried over, so op1's worksheet
		// has no effect on the result.
		Area area2D = new Area();

		if (op2 is CellRef)
		{
			var cell = (CellRef) op2;
			area2D.FirstColumn = cell.Column;
			area2D.LastColumn = cell.Column;
			area2D.FirstRow = cell.Row;
			area2D.LastRow = cell.Row;
			area2D.Worksheet = cell.Worksheet;
		}
		else if (op2 is Area)
		{
			var area = (Area) op2;
			area2D.FirstColumn = area.FirstColumn;
			area2D.LastColumn = area.LastColumn;
			area2D.FirstRow = area.FirstRow;
			area2D.LastRow = area.LastRow;
			area2D.Worksheet = area.Worksheet;
		}

		if (op1 is CellRef)
		{
			var cell1 = (CellRef) op1;
			if (area2D.FirstColumn > cell1.Column) area2D.FirstColumn = cell1.Column; else if (area2D.LastColumn < cell1.Column) area2D.LastColumn = cell1.Column;
			if (area2D.FirstRow > cell1.Row) area2D.FirstRow = cell1.Row; else if (area2D.LastRow < cell1.Row) area2D.LastRow = cell1.Row;
		}
		else if (op1 is Area)
		{
			var area1 = (Area) op1;
			if (area2D.FirstColumn > area1.FirstColumn) area2D.FirstColumn = area1.FirstColumn;
			if (area2D.LastColumn < area1.LastColumn) area2D.LastColumn = area1.LastColumn;
			if (area2D.FirstRow > area1.FirstRow) area2D.FirstRow = area1.FirstRow;
			if (area2D.LastRow < area1.LastRow) area2D.LastRow = area1.LastRow;
		}

		if ((op1 is CellRef) || (op2 is CellRef))
		{
			// When the merged bounds still cover a single cell, op1 is returned unchanged instead
			// of a one-cell Area. For example, merging a cell with itself gives that same cell
			// object back.
			if (area2D.FirstColumn == area2D.LastColumn && area2D.FirstRow == area2D.LastRow)
				return op1;
		}

		return area2D;
	}

	public override string ToString()
	{
		// The text comes from the resource table entry for this id.
		return ResourceText.GetString(4469);
	}
}
