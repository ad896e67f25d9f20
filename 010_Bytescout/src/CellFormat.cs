/// <summary>
/// Holds the text and drawing settings for one cell: alignment settings, a font (Helvetica at 8
/// points by default), an optional background brush and a foreground brush that starts as black.
/// Both constructors center the content horizontally and vertically. The string constructor also
/// sets the text.
/// </summary>
class CellFormat
{
    private string text = "";

    /// <summary>
    /// Null means no background brush, and the setter accepts null, so a background can be cleared.
    /// </summary>
    private Brush2 background = null;

    private Settings style = new Settings();

    private Font2 font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 8f);

    private Brush2 foreground = new RgbColor(0, 0, 0);

    public Brush2 Background
    {
        get
        {
            return this.background;
        }
        set
        {
            this.background = value;
        }
    }

    public Settings Style
    {
        get
        {
            return this.style;
        }
        set
        {
            this.style = value;
        }
    }

    public Font2 Font
    {
        get
        {
            return this.font;
        }
        set
        {
            this.font = value;
        }
    }

    public Brush2 Foreground
    {
        get
        {
            return this.foreground;
        }
        set
        {
            bool flag = value != null;
            // A null assignment is ignored and the previous brush is kept, so Foreground is never
            // null.
            if (flag)
            {
                this.foreground = value;
            }
        }
    }

    public string Text
    {
        get
        {
            return this.text;
        }
        set
        {
            this.text = value;
        }
    }

    public CellFormat()
    {
        this.style.Direction = HorizontalAlignment.centered;
        this.style.Fill = VerticalAlignment.center;
    }

    public CellFormat(string a)
    {
        this.text = a;
        // These are the same centering defaults as the parameterless constructor, so both
        // constructors start with identical alignment.
        this.style.Direction = HorizontalAlignment.centered;
        this.style.Fill = VerticalAlignment.center;
    }
}
