/// <summary>
/// Holds the settings of one table cell: text, text color, background, font and a border whose end
/// caps and joins both constructors set to round.
/// </summary>
class CellStyle
{

	private string text = "";

	/// <summary>
	/// No initializer, so Color is null until assigned.
	/// </summary>
	private ColorModel color;

	private BorderStyle border = new BorderStyle();

	private FontSpec font = new FontSpec(Bytescout.PDF.StandardFonts.Helvetica, 8f);

	private ColorModel background = new RgbColor(0, 0, 0);

	public ColorModel Color
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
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

	public ColorModel Background
	{
		get
		{
			return background;
		}
		set
		{
			// A null background is ignored and the previous value kept.
			if (value != null)
			{
				background = value;
			}
		}
	}

	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
		}
	}

	public CellStyle()
	{
		border.EndCap = EndCapStyle.Round;
		border.Join = JoinStyle.Round;
	}

	public CellStyle(string cellText)
	{
		text = cellText;
		border.EndCap = EndCapStyle.Round;
		border.Join = JoinStyle.Round;
	}
}
