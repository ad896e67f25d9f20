using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

/// <summary>
/// Base class for symbologies
/// </summary>
internal abstract class Symbology : IDisposable
{
    #region Variables

    /// <summary>
    /// Rectangles of the bars to paint
    /// </summary>
    protected ArrayList BarRectangles = new ArrayList();

    /// <summary>
    /// Code type name
    /// </summary>
    protected TrueSymbologyType TrueSymbology = TrueSymbologyType.Code39;

    /// <summary>
    /// Size of the bars area in pixels
    /// </summary>
    protected Size SymbolSize;

    private string _codeText = "";

    private Font _codeFont = new Font(ResFinder.GenericMnemonicSansSerif, 12F,
                                      FontStyle.Regular, GraphicsUnit.Pixel);
    private CaptionPosition _captionPosition = CaptionPosition.Below;
    private CaptionAlignment _captionAlignment;
    private bool _includeStartStop = true;
    private bool _includeCheckDigit = true;
    private string _captionText = "";
    private bool _drawCaption = true;
    private bool _isFlagged;

    private ElementStyle _symbolOptions = new ElementStyle();

    private int _barHeight = 50;
    private int _narrowBarWidth = 3;
    private int _wideBarWidth = 3;

    private Color _barColor = Color.Black;
    private bool _quietZoneEnabled = true;
    private bool _extraEnabled;

    private int _captionSpacing = -1;
    private int _dotScalePercent = 100;

    private SizeF _captionSize;
    #endregion

    #region Constructor & destructor
    /// <summary>
    /// Default constructor
    /// </summary>
    public Symbology()
    {
    }

    /// <summary>
    /// Constructor, that takes symbology to create
    /// </summary>
    /// <param name="codeType">Symbology type to use</param>
    public Symbology(TrueSymbologyType codeType)
    {
        TrueSymbology = codeType;
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="writer">Source barcode writer</param>
    /// <param name="symbologyType">Symbology type to use</param>
    public Symbology(Symbology writer, TrueSymbologyType symbologyType)
    {
        TrueSymbology = symbologyType;

        IncludeStartStop = writer.IncludeStartStop;
        IncludeCheckDigit = writer.IncludeCheckDigit;
        BarHeight = writer.BarHeight;
        CaptionFont = (Font)writer.CaptionFont.Clone();
        CaptionPosition = writer._captionPosition;
        CaptionText = (string)writer.CaptionText.Clone();
        DrawCaption = writer.DrawCaption;
        BarColor = writer.BarColor;
        ModuleWidth = writer.ModuleWidth;
        SymbolOptions = (ElementStyle)writer.SymbolOptions.Clone();
        WideBarRatio = writer.WideBarRatio;

        if (!IsValidText(writer.Text, false))
            _codeText = GetFallbackText();
        else
            _codeText = (string)writer.Text.Clone();
    }
    #endregion

    #region Dispose
    public void Dispose()
    {
        _codeFont.Dispose();
    }
    #endregion

    #region Protected virtual methods

    /// <summary>
    /// Returns the default text for current symbology
    /// </summary>
    /// <returns>Default text for current symbology</returns>
    protected virtual string GetFallbackText()
    {
        return "";
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets whether start and stop characters are included
    /// </summary>
    public bool IncludeStartStop
    {
        get { return _includeStartStop; }
        set { _includeStartStop = value; }
    }

    /// <summary>
    /// Gets or sets whether the check digit is included
    /// </summary>
    public bool IncludeCheckDigit
    {
        get { return _includeCheckDigit; }
        set { _includeCheckDigit = value; }
    }

    /// <summary>
    /// Gets the text used for captioning: the caption text if set, otherwise the encoded data
    /// </summary>
    public string DisplayText
    {
        get
        {
            if (CaptionText.Length == 0)
                return GetEncodedData(true);
            else
                return CaptionText;
        }
    }

    /// <summary>
    /// Gets or sets caption text that is displayed
    /// along with bar code
    /// </summary>
    public string CaptionText
    {
        get { return _captionText; }
        set { _captionText = value; }
    }

    /// <summary>
    /// Gets or sets caption visibility property
    /// </summary>
    public bool DrawCaption
    {
        get { return _drawCaption; }
        set { _drawCaption = value; }
    }

    /// <summary>
    /// Gets or sets a general purpose flag
    /// </summary>
    public bool IsFlagged
    {
        get { return _isFlagged; }
        set { _isFlagged = value; }
    }

    /// <summary>
    /// Gets the real symbology type used for drawing
    /// </summary>
    public SymbologyType SymbologyKind
    {
        get
        {
            try
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(SymbologyType));
                return (SymbologyType)converter.ConvertFromString(TrueSymbology.ToString());
            }
            catch (Exception)
            {
            }
            return SymbologyType.Code39;
        }
    }

    /// <summary>
    /// Gets or sets symbol options
    /// </summary>
    public ElementStyle SymbolOptions
    {
        get { return _symbolOptions; }
        set { _symbolOptions = value; }
    }

    /// <summary>
    /// Gets or sets text of the code
    /// </summary>
    public virtual string Text
    {
        get { return _codeText; }

        set
        {
            if (IsValidText(value, false))
                _codeText = value;
            else
                throw new BarcodeException("The text is invalid. " + GetExpectedFormat());
        }
    }

    /// <summary>
    /// Gets or sets the caption size
    /// </summary>
    internal SizeF CaptionSize
    {
        get { return _captionSize; }

        set { _captionSize = value; }
    }

    /// <summary>
    /// Gets or sets the Bar's height
    /// </summary>
    public virtual int BarHeight
    {
        get { return _barHeight; }
        set { _barHeight = value; }
    }

    /// <summary>
    /// Gets or sets the code's Caption font
    /// </summary>
    public Font CaptionFont
    {
        get { return _codeFont; }
        set { _codeFont = value; }
    }

    /// <summary>
    /// Gets or sets the base bar width
    /// </summary>
    public virtual int ModuleWidth
    {
        get { return _narrowBarWidth; }
        set { _narrowBarWidth = value; }
    }

    /// <summary>
    /// Gets or sets the width multiplier for wide bars
    /// </summary>
    public int WideBarRatio
    {
        get { return _wideBarWidth; }
        set { _wideBarWidth = value; }
    }

    /// <summary>
    /// Gets or sets color to paint bars in
    /// </summary>
    public Color BarColor
    {
        get { return _barColor; }
        set { _barColor = value; }
    }

    /// <summary>
    /// Gets or sets the caption position
    /// </summary>
    public virtual CaptionPosition CaptionPosition
    {
        get { return _captionPosition; }
        set { _captionPosition = value; }
    }

    /// <summary>
    /// Gets or sets the caption's alignment mode
    /// </summary>
    public virtual CaptionAlignment CaptionAlignment
    {
        get { return _captionAlignment; }
        set { _captionAlignment = value; }
    }

    /// <summary>
    /// Gets whether the symbology is stacked (no caption is drawn then)
    /// </summary>
    public virtual bool IsStacked
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets or sets whether the quiet zone is added
    /// </summary>
    public bool QuietZoneEnabled
    {
        get { return _quietZoneEnabled; }
        set { _quietZoneEnabled = value; }
    }

    /// <summary>
    /// Gets or sets the custom caption spacing (-1 - use default)
    /// </summary>
    public int CaptionGapOverride
    {
        get { return _captionSpacing; }
        set { _captionSpacing = value; }
    }

    /// <summary>
    /// Gets or sets whether 2D modules are drawn as dots
    /// </summary>
    public bool ExtraEnabled
    {
        get { return _extraEnabled; }
        set { _extraEnabled = value; }
    }

    /// <summary>
    /// Gets or sets the dot size in %
    /// </summary>
    public int DotScalePercent
    {
        get { return _dotScalePercent; }
        set { _dotScalePercent = value; }
    }

    /// <summary>
    /// Gets whether the caption must be drawn
    /// </summary>
    protected virtual bool ShowCaption
    {
        get
        {
            if (!DrawCaption)
                return false;
            if (IsStacked)
                return false;
            if (CaptionPosition == CaptionPosition.Above)
                return true;
            return CaptionPosition == CaptionPosition.Below;
        }
    }

    #endregion

    #region Implementation


    #region CalculateSize method list

    /// <summary>
    /// Draws the barcode and calculates its size.
    /// </summary>
    /// <param name="gr">A Graphics object where symbology will be drawn</param>
    /// <param name="position">Drawing start position</param>
    /// <param name="measureOnly">if true, nothing is drawn, only the size is calculated</param>
    /// <returns>A barcode size in pixels</returns>
    public virtual Size DrawAndMeasure(Graphics gr, Point position, bool measureOnly)
    {
        bool showError = false;

        try
        {
            // Clear a previous bar codes
            BarRectangles.Clear();

            // Calculate the bars
            SymbolSize = ComputeBars(gr, CaptionFont);
        }
        catch (BarcodeException ex)
        {
            SymbolSize = DrawErrorMessage(gr, position, ex.Message, measureOnly);
            showError = true;
        }

        Font captionFont = SelectCaptionFont(gr, CaptionPosition);

        // Calculate a size of the caption above the bars
        Size actualCaptionSize = CalculateActualFontSize(gr, captionFont);

        Size captionBlockSize = MeasureCaptionBlock(gr, captionFont);
        int teLeft = GetLeftMargin(gr, captionFont);
        int teRight = GetRightMargin(gr, captionFont);
        int topBarAdditionalSpace = this is BarcodeSymbology && QuietZoneEnabled
                                        ? ModuleWidth * 2
                                        : 0;

        if (!measureOnly && !showError)
        {
            using (Brush br = new SolidBrush(_barColor))
            {
                FillBars(gr, br,
                    new Point(position.X + teLeft,
                              position.Y + actualCaptionSize.Height + topBarAdditionalSpace));

                if (ShowCaption)
                {
                    DrawCaptionTop(gr, br, captionFont, position);

                    Point capPos = new Point(position.X + teLeft,
                                             position.Y +
                                             (CaptionPosition == CaptionPosition.Below
                                                  ? topBarAdditionalSpace * 2
                                                  : 0));

                    // draw caption
                    DrawCaptionText(gr, br, captionFont, capPos);

                    // draw any additional
                    DrawCaptionBottom(gr, br, captionFont, capPos);
                }
            }
        }

        int width = teLeft +
                    Math.Max(actualCaptionSize.Width,
                             Math.Max(captionBlockSize.Width, SymbolSize.Width)) +
                    teRight;
        int height = actualCaptionSize.Height +
                     topBarAdditionalSpace +
                     SymbolSize.Height +
                     topBarAdditionalSpace +
                     captionBlockSize.Height;

        return new Size(width, height);
    }

    private Size CalculateActualFontSize(Graphics gr, Font font)
    {
        if (ShowCaption)
            switch (CaptionPosition)
            {
                case CaptionPosition.Above:
                    return MeasureText(gr, font);
            }
        return new Size();
    }

    /// <summary>
    /// Calculates the size of error text
    /// </summary>
    /// <param name="gr">Graphics object to use</param>
    /// <param name="position">Drawing position</param>
    /// <param name="message">Error message to display</param>
    /// <param name="measureOnly">Skip actual drawing or not</param>
    /// <returns>Size of the error text</returns>
    private Size DrawErrorMessage(Graphics gr, Point position, string message, bool measureOnly)
    {
        string text = ResFinder.GetString("ErrorSym") + message;

        SizeF size = gr.MeasureString(text, CaptionFont);

        if (!measureOnly)
            using (Brush br = new SolidBrush(_barColor))
                gr.DrawString(text, CaptionFont, br, position.X, position.Y);

        return new Size((int)size.Width + 1, (int)size.Height + 1);
    }


    /// <summary>
    /// Selects the font that will be used for captioning.
    /// </summary>
    protected virtual Font SelectCaptionFont(Graphics gr, CaptionPosition position)
    {
        // usually, captionFont == CaptionFont
        return CaptionFont;
    }

    /// <summary>
    /// Calculates an additional bar code's left-side graphics size in pixels.
    /// </summary>
    protected virtual int GetLeftMargin(Graphics gr, Font font)
    {
        return 0;
    }

    /// <summary>
    /// Calculates an additional bar code's right-side graphics size in pixels.
    /// </summary>
    protected virtual int GetRightMargin(Graphics gr, Font font)
    {
        return 0;
    }

    /// <summary>
    /// Calculates the size of the caption drawn below the bars.
    /// </summary>
    protected virtual Size MeasureCaptionBlock(Graphics gr, Font font)
    {
        Size size = new Size();

        if (ShowCaption && CaptionPosition == CaptionPosition.Below)
        {
            size = MeasureText(gr, font);

            if (CaptionGapOverride != -1)
                size.Height += CaptionGapOverride;
        }

        return size;
    }

    /// <summary>
    /// Calculates a bars content.
    /// </summary>
    protected virtual Size ComputeBars(Graphics g, Font captionFont)
    {
        int nextX = 0;
        int nextY = 0;
        bool haveToAddBar = true;
        bool firstBar = true;
        foreach (char c in GetEncodedData(false))
        {
            if (firstBar == false)
            {
                if (SymbologyKind == SymbologyType.Codabar)
                    nextX += ModuleWidth;
                else if (SymbolOptions.TestRatio1)
                    nextX += ModuleWidth;

                haveToAddBar = true;
            }
            else
            {
                firstBar = false;
            }

            string bits = EncodeCharacter(c);

            for (int j = 0; j < bits.Length; j++)
            {
                char c1 = bits[j];
                int addWidth = ModuleWidth;

                if (c1 == 'w') addWidth *= WideBarRatio;

                if (haveToAddBar)
                    BarRectangles.Add(new Rectangle(nextX, nextY, addWidth, BarHeight));

                nextX += addWidth;

                haveToAddBar = !haveToAddBar;
            }
        }

        Size barcodeSize = new Size(nextX, BarHeight);
        return barcodeSize;
    }

    #endregion

    #region DrawCode method list

    /// <summary>
    /// Draws code bars.
    /// </summary>
    /// <param name="graphics">Graphics context where draw to</param>
    /// <param name="brush">Brush to paint bars</param>
    /// <param name="pos">Drawing start position</param>
    protected virtual void FillBars(Graphics graphics, Brush brush, Point pos)
    {
        if (ExtraEnabled && TwoDimensional)
        {
            foreach (Rectangle rect in BarRectangles)
            {
                RectangleF dot = new RectangleF(rect.X + pos.X, rect.Y + pos.Y, rect.Width, rect.Height);

                if (DotScalePercent != 100)
                {
                    float inflate = (rect.Width / 100f * DotScalePercent - rect.Width) / 2f;
                    dot.Inflate(inflate, inflate);
                }

                graphics.FillEllipse(brush, dot);
            }
        }
        else
        {
            foreach (Rectangle rect in BarRectangles)
                graphics.FillRectangle(brush, rect.X + pos.X, rect.Y + pos.Y, rect.Width, rect.Height);
        }
    }


    /// <summary>
    /// Draws additional field above the code.
    /// </summary>
    /// <param name="graphics">Graphics context where draw to</param>
    /// <param name="brush">Brush to paint bars</param>
    /// <param name="font">Caption font</param>
    /// <param name="pos">Drawing start position</param>
    protected virtual void DrawCaptionTop(Graphics graphics, Brush brush, Font font, Point pos)
    {
    }

    /// <summary>
    /// Draws code caption.
    /// </summary>
    /// <param name="graphics">Graphics context where draw to</param>
    /// <param name="brush">Brush to paint bars</param>
    /// <param name="font">Caption font</param>
    /// <param name="pos">Drawing start position</param>
    protected virtual void DrawCaptionText(Graphics graphics, Brush brush, Font font, Point pos)
    {
        Size textSize = MeasureText(graphics, font);

        // draw a caption
        RectangleF capplaceholder = RectangleF.Empty;
        StringFormat capFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);


        StringAlignment capAlignment;

        switch (CaptionAlignment)
        {
            case CaptionAlignment.Auto:
                if (textSize.Width > SymbolSize.Width)
                    capAlignment = StringAlignment.Near;
                else
                    capAlignment = StringAlignment.Center;
                break;
            case CaptionAlignment.Left:
                capAlignment = StringAlignment.Near;
                break;
            case CaptionAlignment.Center:
                capAlignment = StringAlignment.Center;
                break;
            case CaptionAlignment.Right:
                capAlignment = StringAlignment.Far;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        switch (CaptionPosition)
        {
            case CaptionPosition.Above:
                capFormat.Alignment = capAlignment;
                capFormat.LineAlignment = StringAlignment.Near;

                capplaceholder = new Rectangle(pos.X, pos.Y,
                                                    Math.Max(
                                                        textSize.Width,
                                                        SymbolSize.Width),
                                                    textSize.Height);

                break;
            case CaptionPosition.Below:

                // get the leading
                int lead = _captionSpacing == -1
                               ? ImageHelper.GetFontUnitSize(font)
                               : _captionSpacing;

                capFormat.Alignment = capAlignment;
                capFormat.LineAlignment = StringAlignment.Far;

                capplaceholder = new Rectangle(pos.X, pos.Y + SymbolSize.Height + lead,
                                                    Math.Max(
                                                        textSize.Width,
                                                        SymbolSize.Width),
                                                    textSize.Height);

                // remove the extra leading beneath the text when custom spacing is used
                if (_captionSpacing != -1)
                {
                    var bounds = font.GetHeight(graphics.DpiY);
                    var txtBoundsHeight = graphics.MeasureString("JJJjjj", font).Height;

                    var delta = txtBoundsHeight - bounds;

                    capplaceholder.Y -= delta;
                }


                break;
        }

        if (!capplaceholder.IsEmpty)
            graphics.DrawString(DisplayText, font, brush, capplaceholder, capFormat);
    }

    /// <summary>
    /// Draws additional field under or above code, depending on symbology type
    /// </summary>
    /// <param name="graphics">Graphics context where draw to</param>
    /// <param name="brush">Brush to paint bars</param>
    /// <param name="font">Caption font</param>
    /// <param name="pos">Drawing start position</param>
    protected virtual void DrawCaptionBottom(Graphics graphics, Brush brush, Font font, Point pos)
    {
    }

    #endregion

    #region Generate method list

    /// <summary>
    /// Calcs the size that is needed to show captioning
    /// </summary>
    protected Size MeasureText(Graphics gr, Font font)
    {
        SizeF size = gr.MeasureString(DisplayText, font);
        return
            new Size
                (
                (int)(size.Width + 1),
                (int)(size.Height + 1)
                );
    }

    #endregion

    #region Abstract methods

    public abstract bool IsValidText(string Text, bool showError);

    public abstract string GetExpectedFormat();

    public abstract string GetEncodedData(bool WithStartStopCharacters);

    protected abstract string EncodeCharacter(char c);

    #endregion

    private bool TwoDimensional
    {
        get { return SymbologyKind == SymbologyType.QRCode ||
                     SymbologyKind == SymbologyType.GS1_QRCode ||
                     SymbologyKind == SymbologyType.DataMatrix ||
                     SymbologyKind == SymbologyType.GS1_DataMatrix ||
                     SymbologyKind == SymbologyType.Aztec; }
    }


    #endregion
}
