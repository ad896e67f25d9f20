/*
 * Holds a table's appearance settings together with its columns and rows. Columns are created on
 * first access and keep the cells of rows already in Rows in step with them. CreateRow builds a
 * row with one CellStyle per current column key but does not add it, so the caller passes it to
 * Rows.Add. A row created before a column is added, but added to Rows afterwards, lacks that
 * column's cell.
 */
using System;
using System.Runtime.CompilerServices;


class Table2
{

	/// <summary>
	/// No initializer, so BorderColor is null until assigned.
	/// </summary>
	private ColorModel borderColor;

	private CellLayout layout;

	private ColumnCollection columns;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public ColorModel BorderColor
	{
		get
		{
			return borderColor;
		}
		set
		{
			borderColor = value;
		}
	}

	public ColorModel TextColor
	{
		get
		{
			return textColor;
		}
		set
		{
			textColor = value;
		}
	}

	public CellLayout Layout
	{
		get
		{
			return layout;
		}
		set
		{
			layout = value;
		}
	}

	public float BorderWidth
	{
		get
		{
			return borderWidth;
		}
		set
		{
			if (value <= 0f)
			{
				throw new ArgumentOutOfRangeException();
			}
			borderWidth = value;
		}
	}

	public float RowHeight
	{
		get
		{
			return rowHeight;
		}
		set
		{
			if (value <= 0f)
			{
				throw new ArgumentOutOfRangeException();
			}
			rowHeight = value;
		}
	}

	public BorderStyle Border
	{
		get
		{
			return border;
		}
		set
		{
			border = value;
		}
	}

	public FontSpec Font
	{
		get
		{
			return font;
		}
		set
		{
			font = value;
		}
	}

	public ColorModel BackgroundColor
	{
		get
		{
			return backgroundColor;
		}
		set
		{
			// A null background is ignored and the previous value kept.
			if (value != null)
			{
				backgroundColor = value;
			}
		}
	}

	public ColumnCollection Columns
	{
		get
		{
			if (columns == null)
			{
				// Created on first access, with this table as the owner whose rows it updates.
				columns = new ColumnCollection(this);
			}
			return columns;
		}
	}

	public RowCollection Rows
	{
		get
		{
			return rows;
		}
	}

	private string name = "";

	private ColorModel textColor = new RgbColor(0, 0, 0);

	private float borderWidth = 1f;

	private float rowHeight = 20f;

	private BorderStyle border = new BorderStyle();

	private FontSpec font = new FontSpec(Bytescout.PDF.StandardFonts.Helvetica, 8f);

	private ColorModel backgroundColor = new RgbColor(0, 0, 0);

	private readonly RowCollection rows = new RowCollection();

	public Table2()
	{
		border.EndCap = EndCapStyle.Round;
		border.Join = JoinStyle.Round;
	}

	public Table2(string tableName)
	{
		name = tableName;
		border.EndCap = EndCapStyle.Round;
		border.Join = JoinStyle.Round;
	}

	public Row CreateRow()
	{
		return new Row(Columns.ColumnKeys, true);
	}
}
