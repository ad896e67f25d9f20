/*
 * Keeps a text element's font and brush in step with a default-appearance string stored in its PDF
 * dictionary, and rebuilds that string from the font resource name, size, brush and colour
 * component count. When loaded from an existing dictionary, it reads the style back by parsing
 * that string's content operations. A lazily built TextLineCollection wraps a line array from the
 * dictionary or from an ancestor, and its events re-select fonts and rebuild the appearance.
 * Boolean options are stored as bits of Flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal abstract partial class TextElement : ConnectorShape
{
    /// <summary>
    /// The current font's Changed event is wired to OnFontChanged, so every replacement must first
    /// unsubscribe the old font, as the Font setter and ApplyStyle do.
    /// </summary>
    private Font2 _font;
    private Brush2 _brush;
    /// <summary>
    /// Stays null until Lines is first read, when LoadLines builds it.
    /// </summary>
    private TextLineCollection _lines;

    /// <summary>
    /// Flag bit numbers are 1-based, so bit 20 tests the mask 1 &lt;&lt; 19 through GetFlag.
    /// </summary>
    public bool IsBoldFlag
    {
        get { return GetFlag(20); }
        set { SetFlag(20, value); }
    }

    /// <summary>
    /// The bit is inverted: setting bit 23 disables wrapping, so a Flags value of zero reads as
    /// wrap enabled.
    /// </summary>
    public bool IsWrapEnabled
    {
        get { return !GetFlag(23); }
        set { SetFlag(23, !value); }
    }

    public bool IsJustified
    {
        get { return GetFlag(27); }
        set { SetFlag(27, value); }
    }

    public Font2 Font
    {
        get { return _font; }
        // The order matters here: the old handler is detached, the appearance string is rewritten
        // for the new font, each existing line and a combo box's selected text go to the new
        // engine's SelectFont, and then the appearance is rebuilt.
        set
        {
            if (value == null)
                throw new NullReferenceException();
            if (_font != null)
                _font.Changed -= OnFontChanged;
            _font = value;
            UpdateDefaultAppearance();
            _font.Changed += OnFontChanged;
            for (int i = 0; i < Lines.Count; i++)
                _font.Engine.SelectFont(Lines[i]);
            if (this is ComboBoxAnnotation)
                _font.Engine.SelectFont(((ComboBoxAnnotation)this).SelectedText);
            RebuildAppearance();
        }
    }

    public Brush2 Color
    {
        get { return _brush; }
        set
        {
            if (value == null)
                throw new NullReferenceException();
            _brush = value;
            UpdateDefaultAppearance();
            RebuildAppearance();
        }
    }

    public TextAlignment ExtraData
    {
        get
        {
            // A missing or non-number entry reaches the mapper as null through the as-cast.
            return PdfEnumMapper.NumberToScaleMode(Dictionary[StringDecryptor.DecryptString("", 57833)] as PdfNumber);
        }
        set
        {
            Dictionary.SetItem(StringDecryptor.DecryptString("", 63127), PdfEnumMapper.ScaleModeToNumber(value));
            RebuildAppearance();
        }
    }

    public TextLineCollection Lines
    {
        // The first read builds the collection and hooks its events; later reads return the same
        // instance.
        get
        {
            if (_lines == null)
                LoadLines();
            return _lines;
        }
    }

    internal bool IsKeptTogether
    {
        get { return GetFlag(22); }
        set { SetFlag(22, value); }
    }

    internal bool IsHidden
    {
        get { return GetFlag(18); }
        set { SetFlag(18, value); }
    }

    internal bool IsLocked
    {
        get { return GetFlag(19); }
        set { SetFlag(19, value); }
    }

    /// <summary>
    /// A new element gets a name-typed entry, 12-point Helvetica and a black RGB brush, but no
    /// default-appearance string is written here.
    /// </summary>
    internal TextElement(float left, float top, float width, float height, string name, PdfDocument2 document)
        : base(left, top, width, height, name, document)
    {
        Dictionary.SetItem(StringDecryptor.DecryptString("", 62672), new PdfName(StringDecryptor.DecryptString("", 58353)));
        _font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
        _font.Changed += OnFontChanged;
        _brush = new RgbColor(0, 0, 0);
    }

    /// <summary>
    /// The font and colour come from the parsed appearance in LoadStyle rather than from fixed
    /// defaults.
    /// </summary>
    internal TextElement(PdfDictionary dictionary, PdfDocument2 document)
        : base(dictionary, document)
    {
        LoadStyle();
    }

    /// <summary>
    /// Each of the five entries found in source is stored in target as a clone; entries that source
    /// lacks are left as they are in target.
    /// </summary>
    internal static void CopyStandardEntries(PdfDictionary source, PdfDictionary target)
    {
        string[] keys = new string[]
        {
            StringDecryptor.DecryptString("", 58223),
            StringDecryptor.DecryptString("", 62264),
            StringDecryptor.DecryptString("", 57983),
            StringDecryptor.DecryptString("", 63377),
            StringDecryptor.DecryptString("", 62108)
        };
        for (int i = 0; i < keys.Length; i++)
        {
            PdfObject value = source[keys[i]];
            if (value != null)
                target.SetItem(keys[i], value.Clone());
        }
    }

    /// <summary>
    /// Unlike the Font setter, this neither re-selects the lines nor rebuilds the appearance; it
    /// only rewrites the default-appearance string.
    /// </summary>
    internal void ApplyStyle(Font2 font, Brush2 brush)
    {
        if (_font != null)
            _font.Changed -= OnFontChanged;
        _font = font;
        _brush = brush;
        UpdateDefaultAppearance();
        _font.Changed += OnFontChanged;
    }

    /// <summary>
    /// Builds an ASCII string from a prefix, the font resource name, a separator, the size
    /// formatted invariantly, another separator, the brush text, and a suffix. It does nothing
    /// without a document, brush or font.
    /// </summary>
    private void UpdateDefaultAppearance()
    {
        if (Document == null || _brush == null || _font == null)
            return;

        string fontName = Document.GetFontResourceName(_font);
        string appearance = StringDecryptor.DecryptString("", 61477) + fontName
            + StringDecryptor.DecryptString("", 62244) + TextHelpers.FormatInvariant(_font.Size)
            + StringDecryptor.DecryptString("", 60075) + _brush?.ToString();
        // Component counts 1, 3 and 4 each append their own suffix, so an RGB brush with N = 3
        // takes the second case; any other count appends nothing.
        switch (_brush.Colorspace.N)
        {
            case 1:
                appearance += StringDecryptor.DecryptString("", 60092);
                break;
            case 3:
                appearance += StringDecryptor.DecryptString("", 61213);
                break;
            case 4:
                appearance += StringDecryptor.DecryptString("", 60773);
                break;
        }
        Dictionary.SetItem(StringDecryptor.DecryptString("", 63173), new PdfString(Encoding.ASCII.GetBytes(appearance), false));
    }

    private bool GetFlag(byte bit)
    {
        // Shifts the 1-based bit down to position zero and tests for oddness: bit 20 with Flags =
        // 0x80000 shifts by 19 to 1, which is odd, so it returns true.
        return (Flags >> (bit - 1)) % 2u != 0u;
    }

    private void SetFlag(byte bit, bool value)
    {
        // Setting ORs in the mask; clearing ANDs with the mask's complement, which is built by XOR
        // with all ones.
        if (value)
            Flags = Flags | (1u << (bit - 1));
        else
            Flags = Flags & (uint.MaxValue ^ (1u << (bit - 1)));
    }

    private void LoadLines()
    {
        // An array already present in the element's own dictionary is used directly.
        PdfArray options = Dictionary[StringDecryptor.DecryptString("", 58342)] as PdfArray;
        if (options == null)
        {
            // Otherwise a new empty array is stored first, so lines added later persist into this
            // dictionary.
            PdfArray created = new PdfArray();
            Dictionary.SetItem(StringDecryptor.DecryptString("", 58342), created);
            _lines = new TextLineCollection(created);
            // When the element lacks one entry but has a link entry, the loop follows links upward
            // until an ancestor has that entry or has no further link. That ancestor's array is
            // used if present, and the new empty array otherwise.
            if (Dictionary[StringDecryptor.DecryptString("", 59663)] == null && Dictionary[StringDecryptor.DecryptString("", 60177)] != null)
            {
                PdfDictionary parent = Dictionary[StringDecryptor.DecryptString("", 60177)] as PdfDictionary;
                while (parent[StringDecryptor.DecryptString("", 59663)] == null && parent[StringDecryptor.DecryptString("", 60177)] != null)
                    parent = parent[StringDecryptor.DecryptString("", 60177)] as PdfDictionary;
                PdfArray inherited = parent[StringDecryptor.DecryptString("", 58342)] as PdfArray;
                _lines = new TextLineCollection(inherited ?? created);
            }
        }
        else
        {
            _lines = new TextLineCollection(options);
        }
        // The handlers attach once, since LoadLines runs only while _lines is null.
        _lines.LineAdded += OnLineAdded;
        _lines.LinesChanged += OnLinesChanged;
    }

    private void OnLinesChanged(object sender)
    {
        RebuildAppearance();
    }

    private void OnLineAdded(object sender, TextLineEventArgs e)
    {
        _font.Engine.SelectFont(e.Text);
    }

    /// <summary>
    /// The appearance bytes come from the element's own entry, or else from the document default.
    /// With neither, it falls back to black and 12-point Helvetica without parsing anything.
    /// </summary>
    private void LoadStyle()
    {
        if (Document == null)
            return;

        byte[] data = null;
        PdfString appearance = Dictionary[StringDecryptor.DecryptString("", 60576)] as PdfString;
        if (appearance != null)
        {
            data = appearance.GetBytes();
        }
        else
        {
            PdfString documentAppearance = Document.GetDefaultAppearance();
            if (documentAppearance != null)
                data = documentAppearance.GetBytes();
        }

        if (data == null)
        {
            _brush = new RgbColor(0, 0, 0);
            _font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
            _font.Changed += OnFontChanged;
            return;
        }

        ContentParser parser = new ContentParser(new MemoryStream(data));
        List<ContentOperation> operations = new List<ContentOperation>();
        ContentOperation operation;
        // Collects every operation until ReadOperation returns null.
        while ((operation = parser.ReadOperation()) != null)
            operations.Add(operation);
        ReadFont(operations);
        ReadColor(operations);
    }

    private void ReadFont(List<ContentOperation> operations)
    {
        // Scanning backwards makes the last font operation in the string win.
        for (int i = operations.Count - 1; i >= 0; i--)
        {
            if (operations[i] is FontOperation)
            {
                FontOperation fontOperation = (FontOperation)operations[i];
                // The operation's font name loses its first character before the document lookup.
                PdfDictionary fontDictionary = Document.GetFontDictionary(fontOperation.FontName.Substring(1));
                float size = fontOperation.FontSize;
                // An unresolved name falls back to Helvetica, and its 8-point size is then
                // overwritten by the operation's size.
                if (fontDictionary != null)
                    _font = new Font2(FontEngine.Create(fontDictionary));
                else
                    _font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 8f);
                _font.Size = size;
                break;
            }
        }
        // If no font operation was found, _font keeps its earlier value, or becomes 12-point
        // Helvetica if it was null.
        if (_font == null)
            _font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
        _font.Changed += OnFontChanged;
    }

    private void OnFontChanged(object sender)
    {
        // Both steps run because a font change can alter the size or resource name written into
        // the string.
        RebuildAppearance();
        UpdateDefaultAppearance();
    }
}

/// <summary>
/// Wraps a PdfArray whose items are either strings or arrays; the indexer reads a string item or an
/// array's first element, and GetLineText reads a string item or an array's second element.
/// </summary>
internal class TextLineCollection
{
    private readonly PdfArray _items;

    public string this[int index]
    {
        get
        {
            if (index < 0 || index >= Count)
                throw new IndexOutOfRangeException();
            PdfString text = _items[index] as PdfString;
            if (text != null)
                return text.DecodeText();
            PdfArray pair = _items[index] as PdfArray;
            if (pair != null)
            {
                PdfString value = pair[0] as PdfString;
                // A pair whose first element is missing or not a string yields an empty string; so
                // does any other item type.
                return (value != null ? value.DecodeText() : null) ?? "";
            }
            return "";
        }
    }

    public string GetLineText(int index)
    {
        if (index < 0 || index >= Count)
            throw new IndexOutOfRangeException();
        PdfString text = _items[index] as PdfString;
        if (text != null)
            return text.DecodeText();
        PdfArray pair = _items[index] as PdfArray;
        // The pair needs at least two elements; a single-element pair yields an empty string.
        if (pair != null && pair.Count > 1)
        {
            PdfString value = pair[1] as PdfString;
            return (value != null ? value.DecodeText() : null) ?? "";
        }
        return "";
    }

    public int Count
    {
        get { return _items.Count; }
    }

    internal event TextLineAddedHandler LineAdded;

    internal event TextLinesChangedHandler LinesChanged;

    internal TextLineCollection(PdfArray items) => _items = items;

    /// <summary>
    /// A null value is stored as an empty string, and LineAdded fires before LinesChanged.
    /// </summary>
    public void Add(string value)
    {
        if (value == null)
            value = "";
        _items.Add(new PdfString(value, false));
        LineAdded?.Invoke(this, new TextLineEventArgs(value));
        LinesChanged?.Invoke(this);
    }

    public void Insert(int index, string text)
    {
        // index equal to Count is accepted and appends at the end.
        if (index < 0 || index > Count)
            throw new IndexOutOfRangeException();
        if (text == null)
            text = "";
        _items.Insert(index, new PdfString(text, false));
        LineAdded?.Invoke(this, new TextLineEventArgs(text));
        LinesChanged?.Invoke(this);
    }

    public void RemoveAt(int index)
    {
        if (index < 0 || index >= Count)
            throw new IndexOutOfRangeException();
        _items.RemoveAt(index);
        LinesChanged?.Invoke(this);
    }

    /// <summary>
    /// Matches on the indexer's text, removes only the first match, and does nothing when no line
    /// matches.
    /// </summary>
    public void Remove(string text)
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (this[i] == text)
            {
                RemoveAt(i);
                return;
            }
        }
    }

    public void Clear()
    {
        _items.Clear();
        LinesChanged?.Invoke(this);
    }

    /// <summary>
    /// Uses the indexer, so pair items contribute their first element.
    /// </summary>
    public string[] ToArray()
    {
        string[] result = new string[Count];
        for (int i = 0; i < Count; i++)
            result[i] = this[i];
        return result;
    }

    public string[] ToStrings()
    {
        string[] result = new string[Count];
        for (int i = 0; i < Count; i++)
            result[i] = GetLineText(i) + StringDecryptor.DecryptString("", 60252) + i.ToString();
        return result;
    }
}
