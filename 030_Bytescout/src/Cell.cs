/// <summary>
/// Holds the display data of one table cell: its text, fill, style, font and text color. Each new
/// cell gets its own CellStyle and font, empty text, no fill, and black RGB text (0, 0, 0). Both
/// constructors set the style's alignment to Near and its vertical alignment to Center, which
/// replaces the CellStyle defaults. The TextColor setter ignores null, so that property never
/// becomes null through it, while Fill may stay null.
/// </summary>
internal class Cell {
    public BorderStyle Fill
    {
        get
        {
            return this.fill;
        }
        set
        {
            this.fill = value;
        }
    }
    public CellStyle Style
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
    public BorderStyle TextColor
    {
        get
        {
            return this.textColor;
        }
        set
        {
            if (value == null) return;
            this.textColor = value;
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


    private string text = "";
    private BorderStyle fill = null;
    private CellStyle style = new CellStyle();
    private Font2 font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 8);
    private BorderStyle textColor = new RgbColor(0, 0, 0);

    public Cell() {
        this.style.Alignment = EncodingKind.Near;
        this.style.VerticalAlignment = BitKind.Center;
    }

    public Cell(string name) {
        this.text = name;
        this.style.Alignment = EncodingKind.Near;
        this.style.VerticalAlignment = BitKind.Center;
    }
}
