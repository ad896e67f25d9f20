/// <summary>
/// Holds a named text style: stroke, fill and border colors, rendering mode, horizontal scale,
/// leading, format, font and a metrics collection. Defaults are black fill, no stroke, fill mode,
/// scale 1, leading 20, 8-point Helvetica and centered alignment. Builder creates its
/// ColumnCollection on first read, passing this style, and BuildContent reads that collection's
/// NameIndex to create a StyleCollection.
/// </summary>
internal class TextStyle
{
    private ColumnCollection builder;
    private string name = "";
    /// <summary>
    /// Null by default, so callers must handle a missing stroke color.
    /// </summary>
    private Brush2 strokeColor = null;
    private Brush2 fillColor = new RgbColor(0, 0, 0);
    private TextRenderingMode textMode = TextRenderingMode.Fill;
    private float horizontalScale = 1f;
    private float leading = 20f;
    private Settings format = new Settings();
    private Font2 font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 8f);
    private Brush2 borderColor = new RgbColor(0, 0, 0);
    private readonly RowCollection metrics = new RowCollection();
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
    public Brush2 StrokeColor
    {
        get
        {
            return strokeColor;
        }
        set
        {
            strokeColor = value;
        }
    }
    public Brush2 FillColor
    {
        get
        {
            return fillColor;
        }
        set
        {
            fillColor = value;
        }
    }
    public TextRenderingMode TextMode
    {
        get
        {
            return textMode;
        }
        set
        {
            textMode = value;
        }
    }
    /// <summary>
    /// Must be strictly positive; zero and negatives throw.
    /// </summary>
    public float HorizontalScale
    {
        get
        {
            return horizontalScale;
        }
        set
        {
            if (value <= 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            horizontalScale = value;
        }
    }
    /// <summary>
    /// Must be strictly positive; zero and negatives throw.
    /// </summary>
    public float Leading
    {
        get
        {
            return leading;
        }
        set
        {
            if (value <= 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            leading = value;
        }
    }
    public Settings Format
    {
        get
        {
            return format;
        }
        set
        {
            format = value;
        }
    }
    public Font2 Font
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
    public Brush2 BorderColor
    {
        get
        {
            return borderColor;
        }
        set
        {
            // Null is ignored and the previous border color is kept.
            if (value != null)
            {
                borderColor = value;
            }
        }
    }
    /// <summary>
    /// Created on first read and then reused, so every read after the first returns the same
    /// collection.
    /// </summary>
    public ColumnCollection Builder
    {
        get
        {
            if (builder == null)
            {
                builder = new ColumnCollection(this);
            }
            return builder;
        }
    }
    public RowCollection Metrics
    {
        get
        {
            return metrics;
        }
    }
    public TextStyle()
    {
        format.Direction = HorizontalAlignment.Center;
        format.Fill = VerticalAlignment.Center;
    }
    public TextStyle(string styleName)
    {
        name = styleName;
        format.Direction = HorizontalAlignment.Center;
        format.Fill = VerticalAlignment.Center;
    }
    /// <summary>
    /// Reading Builder here creates the collection if it does not exist yet; the second argument is
    /// always true.
    /// </summary>
    public StyleCollection BuildContent()
    {
        return new StyleCollection(Builder.NameIndex, true);
    }
}
