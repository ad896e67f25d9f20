using System;
using System.Collections.Generic;
using System.Drawing;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// A piece of text of a page and its box (points, top-left origin).
	/// </summary>
	internal class TextCell
	{
		public string Text;
		public RectangleF Rect;
	}

	/// <summary>
	/// Finds tables among the text cells of a page: cells whose vertical middles lie within
	/// <see cref="Tolerance"/> of each other form a row; consecutive rows of two or more cells form a
	/// table, its columns being the x ranges that its cells cover (overlapping ranges joined).
	/// </summary>
	internal class TableAnalyzer
	{
		internal class Column
		{
			public float Left;
			public float Right;
		}

		internal class FoundTable
		{
			public RectangleF Bounds;
			public List<Column> Columns = new List<Column>();
		}

		private readonly List<TextCell> cells;

		public float Tolerance = 2f;
		/// <summary>A row of one cell ends the table (else it is taken into it when more rows of cells follow).</summary>
		public bool EndTableOnSingleCellRow;
		public readonly List<FoundTable> Tables = new List<FoundTable>();

		public TableAnalyzer(List<TextCell> cells)
		{
			this.cells = cells;
		}

		public void Detect()
		{
			Tables.Clear();
			List<TextCell> sorted = new List<TextCell>(cells);
			sorted.Sort((a, b) => (a.Rect.Top + a.Rect.Height / 2).CompareTo(b.Rect.Top + b.Rect.Height / 2));
			List<List<TextCell>> rows = new List<List<TextCell>>();
			float rowMiddle = float.NaN;
			foreach (TextCell cell in sorted)
			{
				float middle = cell.Rect.Top + cell.Rect.Height / 2;
				if (rows.Count == 0 || middle - rowMiddle > Tolerance)
				{
					rows.Add(new List<TextCell>());
					rowMiddle = middle;
				}
				rows[rows.Count - 1].Add(cell);
			}

			List<List<TextCell>> run = new List<List<TextCell>>();
			foreach (List<TextCell> row in rows)
			{
				if (row.Count >= 2 || (!EndTableOnSingleCellRow && run.Count > 0))
					run.Add(row);
				else
				{
					AddTable(run);
					run.Clear();
				}
			}
			AddTable(run);
		}

		private void AddTable(List<List<TextCell>> run)
		{
			while (run.Count > 0 && run[run.Count - 1].Count < 2)
				run.RemoveAt(run.Count - 1);
			if (run.Count < 2)
				return;
			FoundTable table = new FoundTable { Bounds = run[0][0].Rect };
			List<Column> columns = new List<Column>();
			foreach (List<TextCell> row in run)
				foreach (TextCell cell in row)
				{
					table.Bounds = RectangleF.Union(table.Bounds, cell.Rect);
					columns.Add(new Column { Left = cell.Rect.Left, Right = cell.Rect.Right });
				}
			columns.Sort((a, b) => a.Left.CompareTo(b.Left));
			foreach (Column column in columns)
			{
				Column last = table.Columns.Count > 0 ? table.Columns[table.Columns.Count - 1] : null;
				if (last != null && column.Left <= last.Right)
					last.Right = Math.Max(last.Right, column.Right);
				else
					table.Columns.Add(column);
			}
			if (table.Columns.Count >= 2)
				Tables.Add(table);
		}
	}
}
