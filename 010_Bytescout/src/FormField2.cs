/// <summary>
/// Holds the settings of one form field: width, identifier, text value, background, text color,
/// font and a centered alignment style. Defaults are width 50, black text, 8-point Helvetica and no
/// background.
/// </summary>
internal class FormField2
{
    private float fieldWidth = 50f;
    private Brush2 background = null;
    private string identifier = "";
    private string fieldValue = "";
    private Settings style = new Settings();
    private Font2 font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 8f);
    private Brush2 textColor = new RgbColor(0, 0, 0);
    /// <summary>
    /// Null is ignored and the previous color is kept.
    /// </summary>
    public Brush2 TextColor
    {
        get
        {
            return textColor;
        }
        set
        {
            if (value != null)
            {
                textColor = value;
            }
        }
    }
    /// <summary>
    /// Must be strictly positive; zero and negative widths throw.
    /// </summary>
    public float FieldWidth
    {
        get
        {
            return fieldWidth;
        }
        set
        {
            if (value <= 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            fieldWidth = value;
        }
    }
    public string Value
    {
        get
        {
            return fieldValue;
        }
        set
        {
            fieldValue = value;
        }
    }
    /// <summary>
    /// Read-only and set only by the constructors.
    /// </summary>
    public string Identifier
    {
        get
        {
            return identifier;
        }
    }
    public Brush2 Background
    {
        get
        {
            return background;
        }
        set
        {
            background = value;
        }
    }
    public Settings Style
    {
        get
        {
            return style;
        }
        set
        {
            style = value;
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
    public FormField2()
    {
        style.Direction = HorizontalAlignment.Center;
        style.Fill = VerticalAlignment.Center;
        identifier = System.Guid.NewGuid().ToString();
    }
    /// <summary>
    /// An empty id is replaced by a new GUID string; any other id, null included, is stored as
    /// given.
    /// </summary>
    public FormField2(string id)
    {
        style.Direction = HorizontalAlignment.Center;
        style.Fill = VerticalAlignment.Center;
        if (id == "")
        {
            identifier = System.Guid.NewGuid().ToString();
            return;
        }
        identifier = id;
    }
    /// <summary>
    /// Stores id as given with no GUID fallback, so an empty id stays empty.
    /// </summary>
    public FormField2(string id, string initialValue)
    {
        style.Direction = HorizontalAlignment.Center;
        style.Fill = VerticalAlignment.Center;
        identifier = id;
        fieldValue = initialValue;
    }
}
