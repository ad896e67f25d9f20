/*
 * Describes one table column: its key, caption, width, colors, font and a border whose caps and
 * joins every constructor sets to round.
 */
using System;


class Column
{

	/// <summary>
	/// No initializer, so BackColor is null until assigned, while ForeColor starts as black RGB.
	/// </summary>
	private ColorModel backColor;

	public ColorModel ForeColor
	{
		get
		{
			return foreColor;
		}
		set
		{
			// A null fore color is ignored and the old one kept.
			if (value != null)
			{
				foreColor = value;
			}
		}
	}

	public float Width
	{
		get
		{
			return width;
		}
		set
		{
			if (value <= 0f)
			{
				throw new ArgumentOutOfRangeException();
			}
			width = value;
		}
	}

	public string Caption
	{
		get
		{
			return caption;
		}
		set
		{
			caption = value;
		}
	}

	/// <summary>
	/// Read-only; ColumnCollection uses this key to find the column's cell in each row, and it is
	/// fixed at construction.
	/// </summary>
	public string Key
	{
		get
		{
			return key;
		}
	}

	public ColorModel BackColor
	{
		get
		{
			return backColor;
		}
		set
		{
			backColor = value;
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

	private float width = 50f;

	private string key = "";

	private string caption = "";

	private BorderStyle border = new BorderStyle();

	private FontSpec font = new FontSpec(Bytescout.PDF.StandardFonts.Helvetica, 8f);

	private ColorModel foreColor = new RgbColor(0, 0, 0);

	public Column()
	{
		border.EndCap = EndCapStyle.Round;
		border.Join = JoinStyle.Round;
		// Without a key, a new GUID string is used, so each such column gets a distinct key.
		key = Guid.NewGuid().ToString();
	}

	public Column(string columnKey)
	{
		border.EndCap = EndCapStyle.Round;
		border.Join = JoinStyle.Round;
		// Only an empty string falls back to a GUID; null is kept as the key.
		if (columnKey == "")
		{
			key = Guid.NewGuid().ToString();
		}
		else
		{
			key = columnKey;
		}
	}

	public Column(string columnKey, string columnCaption)
	{
		border.EndCap = EndCapStyle.Round;
		border.Join = JoinStyle.Round;
		// This overload takes the key as given, even when it is empty.
		key = columnKey;
		caption = columnCaption;
	}
}
