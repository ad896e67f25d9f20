/// <summary>
/// Wraps a parsed PDF object graph, a Document for the root and a CookieHelper for the info store,
/// and drives loading, editing and saving it. Loading goes through Load and Open: a PdfReader
/// decrypts and reads a SaveState, and the catalog, document and options are rebuilt from it; if
/// the read throws InvalidMatrixException, it is retried once after dropping the bytes before the
/// first line that contains a marker string. Saving runs through CreateWriter, which rewrites
/// cross-page destinations, applies the deferred creator, date and linearization settings, visits
/// the info store and root into a new SaveState and hands it to a PdfWriter along with any pending
/// signature source. RenderPages flattens form widgets into page content, and the layout helpers
/// draw Graphics text runs onto the pages before each save. A FileStream opened from a path is
/// owned by the instance and is closed by Dispose, by a reload, or just before writing.
/// </summary>
internal class PdfDocument : System.IDisposable
{

    /// <summary>
    /// Starts as a new MetadataBlock, so Title, Author and InfoDictionary work before anything is
    /// loaded; setting it to null makes those three throw.
    /// </summary>
    internal MetadataBlock Metadata
    {
        get
        {
            return _metadata;
        }

        set
        {
            _metadata = value;
        }
    }

    public string Title
    {
        get
        {
            return Metadata.Title;
        }

        set
        {
            Metadata.Title = value;
        }
    }

    public string Author
    {
        get
        {
            return Metadata.Author;
        }

        set
        {
            Metadata.Author = value;
        }
    }

    /// <summary>
    /// Reads one entry of the document root and returns its decoded stream bytes as text in the
    /// system default encoding. It returns null when no document is set, when the entry is absent
    /// or equals the one string compared against, when it is not a stream, or when decoding throws.
    /// </summary>
    public string Text
    {
        get
        {
            if (_document != null)
            {
                PdfObject value = _document.GetRoot()[StringDecryptor.DecryptString("", 62131)];
                if (value == null || value.ToString() == StringDecryptor.DecryptString("", 62265))
                    return null;
                try
                {
                    if (value is PdfStream)
                    {
                        byte[] data = (value as PdfStream).GetDecodedStream().ToArray();
                        return System.Text.Encoding.Default.GetString(data);
                    }
                }
                catch (System.Exception)
                {
                    return null;
                }
            }

            return null;
        }
    }

    public CookieHelper Catalog
    {
        get
        {
            return _catalog;
        }
    }

    public PageGeometry2 Options
    {
        get
        {
            return _options;
        }
    }

    /// <summary>
    /// This and the forwarding properties below read through _document, which every constructor
    /// sets: to an empty Document by default, or to the one Open builds from the read state.
    /// </summary>
    public PageList Pages
    {
        get
        {
            return _document.Pages;
        }
    }

    /// <summary>
    /// The setter also sets IsDirty on the wrapped document to the same value, so turning
    /// compression off clears IsDirty as well.
    /// </summary>
    public bool IsCompressed
    {
        get
        {
            return _compressed;
        }

        set
        {
            _compressed = value;
            if (_document != null)
                _document.IsDirty = value;
        }
    }

    public Orientation Format
    {
        get
        {
            return _format;
        }

        set
        {
            _format = value;
        }
    }

    public AnnotationSettings Resources
    {
        get
        {
            return _document.Outlines;
        }
    }

    public EmbeddedFileCollection Fonts
    {
        get
        {
            return _document.Resources.EmbeddedFiles;
        }
    }

    public OutlineCollection Outlines
    {
        get
        {
            return _document.FormFields;
        }
    }

    internal DocumentCatalog Structure
    {
        get
        {
            return _document.DocumentRoot;
        }
    }

    public GraphicsList Graphics
    {
        get
        {
            return _graphics;
        }

        private set
        {
            _graphics = value;
        }
    }

    public PageLabelCollection Images
    {
        get
        {
            return _document.Viewer;
        }
    }

    public PenCap Compression
    {
        get
        {
            return _document.Author;
        }

        set
        {
            _document.Author = value;
        }
    }

    public ColorSpace2 PageMode
    {
        get
        {
            return _document.Keywords;
        }

        set
        {
            _document.Keywords = value;
        }
    }

    public FormNode Content
    {
        get
        {
            return _document.Contents;
        }

        set
        {
            _document.Contents = value;
        }
    }

    public TextNode2 Styles
    {
        get
        {
            return _document.ActionMap;
        }

        set
        {
            _document.ActionMap = value;
        }
    }

    public TextNode2 Stamps
    {
        get
        {
            return _document.NamedActions;
        }

        set
        {
            _document.NamedActions = value;
        }
    }

    public TextNode2 Watermarks
    {
        get
        {
            return _document.OpenAction;
        }

        set
        {
            _document.OpenAction = value;
        }
    }

    public TextNode2 Overlays
    {
        get
        {
            return _document.ActionSet;
        }

        set
        {
            _document.ActionSet = value;
        }
    }

    public TextNode2 Signatures
    {
        get
        {
            return _document.AdditionalActions;
        }

        set
        {
            _document.AdditionalActions = value;
        }
    }

    public DocumentWrapper FormFields
    {
        get
        {
            return _document.DocumentInfo;
        }
    }

    /// <summary>
    /// Returns the full four-part assembly version, while GetProducer drops the last part.
    /// </summary>
    public string LibraryVersion
    {
        get
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }

    public DocumentInfoDictionary InfoDictionary
    {
        get
        {
            return Metadata.GetInfoDictionary();
        }
    }

    public string Caption
    {
        get
        {
            return _caption;
        }

        set
        {
            _caption = value;
        }
    }

    /// <summary>
    /// When true, which is the default, the Append methods pass false as the last argument of
    /// Pages.Import; when false, they pass true.
    /// </summary>
    public bool ShareObjects
    {
        get
        {
            return _shareObjects;
        }

        set
        {
            _shareObjects = value;
        }
    }

    internal SaveState State
    {
        get
        {
            return _state;
        }

        set
        {
            _state = value;
        }
    }

    /// <summary>
    /// CreateWriter visits this catalog's store before the root and registers it as the info
    /// dictionary of the written state.
    /// </summary>
    private CookieHelper _catalog;
    private Document _document;
    private PageGeometry2 _options;
    /// <summary>
    /// FileStream opened by this instance from a path; it stays null when loading from a caller's
    /// stream. It is disposed by Dispose, by the Load methods before they replace it, and by
    /// CreateWriter before writing.
    /// </summary>
    private System.IO.FileStream _stream;
    /// <summary>
    /// Name given to the signature annotation by the last AddAnnotation or AddNote call;
    /// FindSignatureObject matches titles against it at save time.
    /// </summary>
    private string _signatureName;
    /// <summary>
    /// Reader for the signing source of the last such call, handed to the PdfWriter as
    /// SignatureSource; each call replaces the previous reader.
    /// </summary>
    private PdfDocumentReader _signatureSource;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private GraphicsList _graphics;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private SaveState _state;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private MetadataBlock _metadata = new MetadataBlock();
    private Orientation _format = Orientation.Portrait;
    private string _caption = null;
    /// <summary>
    /// These three deferred settings, filled by SetCreator, SetCreationDate and SetLinearized,
    /// change nothing until CreateWriter applies them to the catalog and the new SaveState.
    /// </summary>
    private string _creator = null;
    private System.Nullable<System.DateTime> _creationDate = default(System.Nullable<System.DateTime>);
    private bool _linearized = false;
    private bool _compressed = false;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _shareObjects = true;

    /// <summary>
    /// Builds an empty document: options, catalog and document are created from null sources, and
    /// then the catalog receives the producer string and the current local time.
    /// </summary>
    public PdfDocument()
    {
        InitializeGraphics();
        SetOptions(null);
        SetCatalog(null);
        SetDocument(null);
        Catalog.SetBothValues(GetProducer());
        Catalog.LastVisitDate = System.DateTime.Now;
    }

    /// <summary>
    /// Opens the file read-only and keeps the stream in _stream for the life of the instance. Only
    /// InvalidMatrixException is caught here; for it, the stream is closed and cleared before the
    /// exception is rethrown.
    /// </summary>
    public PdfDocument(string path, string password)
    {
        InitializeGraphics();
        try
        {
            _stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            Load(_stream, password);
        }
        catch (InvalidMatrixException)
        {
            _stream?.Dispose();
            _stream = null;
            throw;
        }
    }

    public PdfDocument(string path) : this(path, "")
    {
    }

    /// <summary>
    /// The caller keeps ownership of stream: _stream stays null, so Dispose will not close it.
    /// </summary>
    public PdfDocument(System.IO.Stream stream, string password)
    {
        InitializeGraphics();
        Load(stream, password);
    }

    public PdfDocument(System.IO.Stream stream) : this(stream, "")
    {
    }

    /// <summary>
    /// Tries a normal read; if it throws InvalidMatrixException, it reads once more from the stream
    /// returned by SkipLeadingGarbage, and a second failure propagates. Both attempts go through
    /// Open, so a success replaces the catalog, document, options and State.
    /// </summary>
    private void Load(System.IO.Stream stream, string password)
    {
        try
        {
            PdfReader reader = new PdfReader(stream);
            Open(reader, password);
        }
        catch (InvalidMatrixException)
        {
            System.IO.Stream repaired = SkipLeadingGarbage(stream);
            PdfReader retryReader = new PdfReader(repaired);
            Open(retryReader, password);
        }
    }

    /// <summary>
    /// Reads lines from the start until one contains the marker string. headerOffset keeps the
    /// position after the last non-matching line, which is where the matching line begins. Example:
    /// one 5-byte junk line before the marker line gives headerOffset 5 and a copy of bytes 5
    /// onward. When the very first line matches, found stays -1 and the original stream is
    /// returned, positioned after that line.
    /// </summary>
    private static System.IO.Stream SkipLeadingGarbage(System.IO.Stream stream)
    {
        string line;
        long headerOffset = -1L;
        long found = -1L;
        stream.Position = 0L;
        while ((line = TextHelpers.ReadLine(stream)) != null && line.IndexOf(StringDecryptor.DecryptString("", 59060)) == -1)
        {
            if (found == -1L)
                found = 0L;
            headerOffset = stream.Position;
        }

        if (!(found == -1L || headerOffset == -1L))
        {
            stream.Position = headerOffset;
            byte[] buffer = new byte[8192];
            int read;
            // The capacity is the remaining length cast to int. The copy is filled in 8192-byte
            // chunks and returned with its position at the end of the written data.
            System.IO.MemoryStream result = new System.IO.MemoryStream((int)(stream.Length - headerOffset));
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                result.Write(buffer, 0, read);

            return result;
        }

        return stream;
    }

    private void InitializeGraphics()
    {
        Graphics = new GraphicsList();
    }

    /// <summary>
    /// Dispose(false) releases nothing; only an explicit Dispose closes the owned stream.
    /// </summary>
    ~PdfDocument()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// A second call finds _stream null and has nothing left to close.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            System.GC.SuppressFinalize(this);
            _stream?.Dispose();
            _stream = null;
        }
    }

    public void LoadFile(string path)
    {
        LoadFileWithKey(path, "");
    }

    /// <summary>
    /// Closes any stream owned from an earlier load before opening the new file. On
    /// InvalidMatrixException the new stream is closed and cleared before rethrowing, so the
    /// instance then owns no stream.
    /// </summary>
    public void LoadFileWithKey(string path, string password)
    {
        try
        {
            if (_stream != null)
                _stream.Dispose();
            _stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            Load(_stream, password);
        }
        catch (InvalidMatrixException)
        {
            _stream?.Dispose();
            _stream = null;
            throw;
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void LoadStream(System.IO.Stream stream)
    {
        LoadStreamWithKey(stream, "");
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void LoadStreamWithKey(System.IO.Stream stream, string password)
    {
        if (_stream != null)
            _stream.Dispose();
        _stream = null;
        Load(stream, password);
    }

    /// <summary>
    /// The drawing steps run before CreateWriter, so their content is already on the pages when
    /// CreateWriter visits the object graph. CreateWriter closes _stream, so this instance no
    /// longer holds the loaded file open during WriteToFile.
    /// </summary>
    public void SaveFile(string path)
    {
        bool toStream = false;
        DrawBanner(toStream);
        DrawGraphics();
        PdfWriter writer = CreateWriter();
        writer.WriteToFile(path);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void WriteTo(System.IO.Stream stream)
    {
        try
        {
            bool toStream = true;
            DrawBanner(toStream);
            DrawGraphics();
            PdfWriter writer = CreateWriter();
            writer.WriteToStream(stream);
            stream.Flush();
        }
        catch (System.Exception e)
        {
            Logger.Write(e.ToString(), System.Array.Empty<object>());
            if (e.InnerException != null)
                Logger.Write(StringDecryptor.DecryptString("", 58115) + e.InnerException.ToString(), System.Array.Empty<object>());
            throw;
        }
    }

    /// <summary>
    /// Builds a temporary document holding pages start through start+count-1 and a copy of the info
    /// entries, saves it, and disposes it.
    /// </summary>
    public void SaveRangeToFile(string path, int start, int count)
    {
        using (PdfDocument range = ExtractRange(start, count))
            range.SaveFile(path);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void SaveRangeToStream(System.IO.Stream stream, int start, int count)
    {
        using (PdfDocument range = ExtractRange(start, count))
            range.WriteTo(stream);
    }

    /// <summary>
    /// Serializes through WriteTo into a MemoryStream and returns its contents; the finally block
    /// disposes the memory stream even when writing throws.
    /// </summary>
    public byte[] ToBytes()
    {
        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        try
        {
            WriteTo(stream);
            return stream.ToArray();
        }
        finally
        {
            if (stream != null)
                stream.Dispose();
        }
    }

    /// <summary>
    /// A null source throws ArgumentNullException. Count is read once before the loop, so passing
    /// this document as the source adds each existing page once rather than chasing the growing
    /// list.
    /// </summary>
    public void ImportPages(PdfDocument source)
    {
        if (source == null)
            throw new System.ArgumentNullException();
        int count = source.Pages.Count;
        for (int i = 0; i < count; i++)
            Pages.Add(source.Pages[i]);
    }

    public void SaveText(string path)
    {
        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(path))
            WriteText(writer);
    }

    /// <summary>
    /// The writer is flushed but not disposed, so the caller's stream stays open. StreamWriter
    /// writes in its default UTF-8 encoding here and in SaveText.
    /// </summary>
    public void SaveTextToStream(System.IO.Stream stream)
    {
        System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
        WriteText(writer);
        writer.Flush();
    }

    /// <summary>
    /// For each page, writes a header line formatted with the 1-based page number, a blank line,
    /// the page's extracted text and another blank line; for example, the third page's header gets
    /// the argument 3.
    /// </summary>
    private void WriteText(System.IO.StreamWriter writer)
    {
        int count = Pages.Count;
        for (int i = 0; i < count; i++)
        {
            writer.WriteLine(StringDecryptor.DecryptString("", 57581), i + 1);
            writer.WriteLine();
            writer.WriteLine(Pages[i].ExtractText());
            writer.WriteLine();
        }
    }

    /// <summary>
    /// Takes one content stream found by _document.FindPage and registers it as an XObject resource
    /// on every page. Into each page's output it writes an optional translation and then the named
    /// operation for that resource. Nothing happens when FindPage returns no stream.
    /// </summary>
    internal void RenderTextRuns()
    {
        PdfArray box;
        PdfStream content = _document.FindPage(out box);
        if (content == null)
            return;
        for (int index = 0; index < Pages.Count; index++)
        {
            string name = Pages[index].Resources.AddObject(ResourceKind.XObject, content);
            // The translation is written only when the box has exactly four entries, and entries 0
            // and 1 are cast to PdfNumber. Example: page Bounds.X 0 and Height 792 with a box
            // starting [20 800 ...] give x = 20 and y = 800 - 792 = 8.
            if (box != null && box.Count == 4)
            {
                PdfNumber left = (PdfNumber)box[0];
                PdfNumber top = (PdfNumber)box[1];
                float x = (float)(Pages[index].Bounds.X + left.GetValue());
                float y = (float)(top.GetValue() - Pages[index].Bounds.Height);
                // With unit scale and no skew, this matrix is a pure translation by (x, y).
                ContentOperation transform = new Matrix2(1.0f, 0.0f, 0.0f, 1.0f, x, y);
                transform.WriteTo(Pages[index].Editor.Output);
            }

            ContentOperation operation = new NamedMetadataWriter(name);
            operation.WriteTo(Pages[index].Editor.Output);
        }
    }

    /// <summary>
    /// Paints an edit box's visible text straight into the page content. With an appearance
    /// dictionary, the text runs come from its normal appearance stream. Without one, the field's
    /// Text2 and Font are drawn in the field rectangle with the mapped alignment. If the dictionary
    /// exists but its entry is not a stream, nothing is drawn.
    /// </summary>
    private void DrawEditBox(EditBoxAnnotation field, PdfPage page)
    {
        string text;
        Font2 font;
        text = field.Text2;
        font = field.Font;
        System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(field.X, field.Y, field.Width, field.Height);
        Settings settings = new Settings();
        // Alignment values other than the three listed keep the default direction of Settings.
        switch (field.Alignment)
        {
            case TextAlignment.Left:
                settings.Direction = HorizontalAlignment.Left;
                break;
            case TextAlignment.Center:
                settings.Direction = HorizontalAlignment.Center;
                break;
            case TextAlignment.Right:
                settings.Direction = HorizontalAlignment.Right;
                break;
        }

        settings.Fill = VerticalAlignment.Center;
        PdfDictionary appearance = field.Dictionary[StringDecryptor.DecryptString("", 62422)] as PdfDictionary;
        if (appearance != null)
        {
            PdfStream normal = appearance[StringDecryptor.DecryptString("", 58245)] as PdfStream;
            if (normal != null)
            {
                PdfDictionary resources = normal.Dictionary[StringDecryptor.DecryptString("", 58807)] as PdfDictionary;
                AcroFormManager manager;
                // A missing resources dictionary is created and stored back into the appearance
                // stream's dictionary, so this call changes the document as well as drawing on it.
                if (resources == null)
                {
                    manager = new AcroFormManager();
                    normal.Dictionary.Set(StringDecryptor.DecryptString("", 58807), manager.Root);
                }
                else
                {
                    manager = new AcroFormManager(resources);
                }

                System.Collections.Generic.List<TextRun> runs;
                runs = new System.Collections.Generic.List<TextRun>();
                // The identity matrix yields run positions relative to the appearance stream's own
                // origin, and the loop below adds them to the field's X.
                TextExtractor.Extract(runs, new float[]
                {1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f}, appearance[StringDecryptor.DecryptString("", 58245)], manager);
                settings.Direction = HorizontalAlignment.Left;
                // Several runs are bottom-aligned inside a rectangle shortened by each run's Y,
                // while a single run keeps the full height and is centered vertically. Example:
                // bounds (100, 200, 150, 30) and a run at (4, 8) give rect (104, 200, 150, 22)
                // among several runs, or a height of 30 when it is the only run.
                settings.Fill = (runs.Count > 1 ? VerticalAlignment.Bottom : VerticalAlignment.Center);
                for (int n = 0; n < runs.Count; n++)
                {
                    // Each run uses its own font engine but the first run's size and scale.
                    font = CreateFont(runs[n].Font, runs[0].FontSize, runs[0].Scale);
                    System.Drawing.RectangleF rect = new System.Drawing.RectangleF(bounds.X + runs[n].Position.X, bounds.Y, bounds.Width, bounds.Height - runs[n].Position.Y);
                    if (runs.Count == 1)
                        rect.Height = bounds.Height;
                    page.Editor.DrawText(runs[n].Text.ToString(), font, new TintedColor((ColorSpace)field.BackgroundColor2), rect, settings);
                }
            }
        }
        else
        {
            page.Editor.DrawText(text, font, new TintedColor((ColorSpace)field.BackgroundColor2), bounds, settings);
        }
    }

    /// <summary>
    /// Draws a check box's current look into the page. The first path runs when the box is checked
    /// and the first dictionary looked up is missing or lacks the state entry; it picks the
    /// appearance by the field's own state name. Otherwise the second path picks the appearance by
    /// the state name inside that dictionary; it draws only extracted text and has no symbol
    /// fallback.
    /// </summary>
    private void DrawCheckBox(CheckBoxAnnotation field, PdfPage page)
    {
        PdfDictionary state = field.Dictionary[StringDecryptor.DecryptString("", 58233)] as PdfDictionary;
        bool useFieldState;
        if (field.Checked)
            useFieldState = state == null || state[StringDecryptor.DecryptString("", 62725)] == null;
        else
            useFieldState = false;
        if (useFieldState)
        {
            PdfName stateName = field.Dictionary[StringDecryptor.DecryptString("", 62725)] as PdfName;
            PdfDictionary appearance = field.Dictionary[StringDecryptor.DecryptString("", 61229)] as PdfDictionary;
            if (appearance != null)
            {
                PdfDictionary normal = appearance[StringDecryptor.DecryptString("", 58383)] as PdfDictionary;
                if (normal != null)
                {
                    // The state name selects which stream of the normal appearance dictionary is
                    // drawn.
                    PdfStream stream = normal[stateName.GetValue()] as PdfStream;
                    if (stream != null)
                    {
                        PdfDictionary resources = stream.Dictionary[StringDecryptor.DecryptString("", 63081)] as PdfDictionary;
                        AcroFormManager manager;
                        if (resources == null)
                        {
                            manager = new AcroFormManager();
                            stream.Dictionary.Set(StringDecryptor.DecryptString("", 63081), manager.Root);
                        }
                        else
                        {
                            manager = new AcroFormManager(resources);
                        }

                        System.Collections.Generic.List<TextRun> runs;
                        runs = new System.Collections.Generic.List<TextRun>();
                        TextExtractor.Extract(runs, new float[]
                        {1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f}, stream, manager);
                        if (runs.Count > 0)
                        {
                            string text;
                            text = TextExtractor.JoinText(runs);
                            System.Drawing.RectangleF rect;
                            rect = new System.Drawing.RectangleF(field.X + runs[0].Position.X, field.Y + runs[0].Position.Y, field.Width, field.Height);
                            // Non-empty extracted text is drawn at the first run's offset in that
                            // run's font.
                            if (!string.IsNullOrEmpty(text))
                            {
                                Font2 font;
                                font = CreateFont(runs[0].Font, runs[0].FontSize, runs[0].Scale);
                                page.Editor.DrawText(text, font, new TintedColor(), rect, new Settings());
                            }
                            else
                            {
                                // With empty text, a fixed symbol string is drawn in a fixed
                                // symbol font. The font is sized to the box height less a 1-unit
                                // margin at top and bottom, and the string is centered
                                // horizontally. Example: a 20 by 14 box gives size 12, offset (20
                                // - 12) / 2 = 4 and rect (X+4, Y+1, 16, 13).
                                Font2 symbolFont;
                                int margin = 1;
                                int size = (int)(field.Height - 2 * margin);
                                int offset = (int)((field.Width - size) / 2.0f);
                                rect = new System.Drawing.RectangleF(field.X + offset, field.Y + margin, field.Width - offset, field.Height - margin);
                                symbolFont = new Font2(StringDecryptor.DecryptString("", 60441), (float)size);
                                page.Editor.DrawText(StringDecryptor.DecryptString("", 60749), symbolFont, new TintedColor(), rect, new Settings());
                            }
                        }
                        else
                        {
                            // The same symbol fallback applies when the appearance stream yields
                            // no runs at all.
                            Font2 symbolFont;
                            int margin = 1;
                            int size = (int)(field.Height - 2 * margin);
                            int offset = (int)((field.Width - size) / 2.0f);
                            System.Drawing.RectangleF rect = new System.Drawing.RectangleF(field.X + offset, field.Y + margin, field.Width - offset, field.Height - margin);
                            symbolFont = new Font2(StringDecryptor.DecryptString("", 60441), (float)size);
                            page.Editor.DrawText(StringDecryptor.DecryptString("", 60749), symbolFont, new TintedColor(), rect, new Settings());
                        }
                    }
                }
            }

            return;
        }

        // An unchecked box without that dictionary draws nothing.
        if (state == null)
            return;
        PdfName ownState;
        ownState = state[StringDecryptor.DecryptString("", 62725)] as PdfName;
        PdfDictionary ownAppearance;
        ownAppearance = field.Dictionary[StringDecryptor.DecryptString("", 61229)] as PdfDictionary;
        if (ownState != null && ownAppearance != null)
        {
            PdfDictionary normal;
            normal = ownAppearance[StringDecryptor.DecryptString("", 58383)] as PdfDictionary;
            if (normal != null)
            {
                PdfStream stream;
                stream = normal[ownState.GetValue()] as PdfStream;
                if (stream != null)
                {
                    PdfDictionary resources;
                    resources = stream.Dictionary[StringDecryptor.DecryptString("", 63081)] as PdfDictionary;
                    AcroFormManager manager;
                    if (resources == null)
                    {
                        manager = new AcroFormManager();
                        stream.Dictionary.Set(StringDecryptor.DecryptString("", 63081), manager.Root);
                    }
                    else
                    {
                        manager = new AcroFormManager(resources);
                    }

                    System.Collections.Generic.List<TextRun> runs;
                    runs = new System.Collections.Generic.List<TextRun>();
                    TextExtractor.Extract(runs, new float[]
                    {1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f}, stream, manager);
                    if (runs.Count > 0)
                    {
                        string text;
                        text = TextExtractor.JoinText(runs);
                        System.Drawing.RectangleF rect;
                        rect = new System.Drawing.RectangleF(field.X + runs[0].Position.X, field.Y + runs[0].Position.Y, field.Width, field.Height);
                        Font2 font;
                        font = CreateFont(runs[0].Font, runs[0].FontSize, runs[0].Scale);
                        Settings settings;
                        settings = new Settings();
                        page.Editor.DrawText(text, font, new TintedColor(), rect, settings);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the button caption. When an appearance dictionary exists, the normal stream's runs are
    /// drawn left-aligned, each at its own offset. Otherwise Caption2 is drawn centered
    /// horizontally and bottom-aligned in the field bounds, painted with BackColor.
    /// </summary>
    private void DrawPushButton(PushButtonAnnotation field, PdfPage page)
    {
        string text;
        Font2 font;
        text = field.Caption2;
        font = field.Font;
        System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(field.X, field.Y, field.Width, field.Height);
        Settings settings = new Settings();
        settings.Direction = HorizontalAlignment.Center;
        settings.Fill = VerticalAlignment.Bottom;
        PdfDictionary appearance = field.Dictionary[StringDecryptor.DecryptString("", 61059)] as PdfDictionary;
        if (appearance != null)
        {
            PdfStream normal = appearance[StringDecryptor.DecryptString("", 63597)] as PdfStream;
            if (normal != null)
            {
                PdfDictionary resources = normal.Dictionary[StringDecryptor.DecryptString("", 61302)] as PdfDictionary;
                AcroFormManager manager;
                if (resources == null)
                {
                    manager = new AcroFormManager();
                    normal.Dictionary.Set(StringDecryptor.DecryptString("", 61302), manager.Root);
                }
                else
                {
                    manager = new AcroFormManager(resources);
                }

                System.Collections.Generic.List<TextRun> runs;
                runs = new System.Collections.Generic.List<TextRun>();
                TextExtractor.Extract(runs, new float[]
                {1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f}, appearance[StringDecryptor.DecryptString("", 63597)], manager);
                text = TextExtractor.JoinText(runs);
                settings.Direction = HorizontalAlignment.Left;
                for (int n = 0; n < runs.Count; n++)
                {
                    font = CreateFont(runs[n].Font, runs[0].FontSize, runs[0].Scale);
                    System.Drawing.RectangleF rect = new System.Drawing.RectangleF(bounds.X + runs[n].Position.X, bounds.Y, bounds.Width, bounds.Height - runs[n].Position.Y);
                    page.Editor.DrawText(runs[n].Text.ToString(), font, new TintedColor((ColorSpace)field.BackColor), rect, settings);
                }
            }
        }
        else
        {
            page.Editor.DrawText(text, font, new TintedColor((ColorSpace)field.BackColor), bounds, settings);
        }
    }

    /// <summary>
    /// An editable box shows SelectedText, and a fixed one shows Value, falling back to
    /// SelectedText when Value is empty. Drawing then follows the same appearance-or-fallback
    /// pattern as DrawEditBox, but bottom-aligned, with ExtraData as the alignment and Color as the
    /// paint.
    /// </summary>
    private void DrawComboBox(ComboBoxAnnotation field, PdfPage page)
    {
        string text;
        if (field.IsEditable)
            text = field.SelectedText;
        else
            text = field.Value == "" ? field.SelectedText : field.Value;
        Font2 font;
        font = field.Font;
        System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(field.X, field.Y, field.Width, field.Height);
        Settings settings = new Settings();
        switch (field.ExtraData)
        {
            case TextAlignment.Left:
                settings.Direction = HorizontalAlignment.Left;
                break;
            case TextAlignment.Center:
                settings.Direction = HorizontalAlignment.Center;
                break;
            case TextAlignment.Right:
                settings.Direction = HorizontalAlignment.Right;
                break;
        }

        settings.Fill = VerticalAlignment.Bottom;
        PdfDictionary appearance = field.Dictionary[StringDecryptor.DecryptString("", 60842)] as PdfDictionary;
        if (appearance != null)
        {
            PdfStream normal = appearance[StringDecryptor.DecryptString("", 62728)] as PdfStream;
            if (normal != null)
            {
                PdfDictionary resources = normal.Dictionary[StringDecryptor.DecryptString("", 61051)] as PdfDictionary;
                AcroFormManager manager;
                if (resources == null)
                {
                    manager = new AcroFormManager();
                    normal.Dictionary.Set(StringDecryptor.DecryptString("", 61051), manager.Root);
                }
                else
                    manager = new AcroFormManager(resources);
                System.Collections.Generic.List<TextRun> runs;
                runs = new System.Collections.Generic.List<TextRun>();
                TextExtractor.Extract(runs, new float[]
                {1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f}, appearance[StringDecryptor.DecryptString("", 62728)], manager);
                settings.Direction = HorizontalAlignment.Left;
                for (int n = 0; n < runs.Count; n++)
                {
                    font = CreateFont(runs[n].Font, runs[0].FontSize, runs[0].Scale);
                    System.Drawing.RectangleF rect = new System.Drawing.RectangleF(bounds.X + runs[n].Position.X, bounds.Y, bounds.Width, bounds.Height - runs[n].Position.Y);
                    page.Editor.DrawText(runs[n].Text.ToString(), font, new TintedColor((ColorSpace)field.Color), rect, settings);
                }
            }
        }
        else
        {
            page.Editor.DrawText(text, font, new TintedColor((ColorSpace)field.Color), bounds, settings);
        }
    }

    /// <summary>
    /// Builds a font from the run's engine at size times scale; for example, 12 and 0.5 give 6. If
    /// that throws, the engine name is matched case-insensitively against the standard font names.
    /// Helvetica is used only when font is still null, that is when the constructor itself threw.
    /// If only the Size assignment threw, the engine font is returned with its earlier size unless
    /// a standard name matches.
    /// </summary>
    private Font2 CreateFont(FontEngine engine, float size, float scale)
    {
        Font2 font = null;
        try
        {
            font = new Font2(engine);
            font.Size = size * scale;
        }
        catch
        {
            foreach (Bytescout.PDF.StandardFonts standardFont in System.Enum.GetValues(typeof(Bytescout.PDF.StandardFonts)))
            {
                if (string.Compare(standardFont.ToString(), engine.Name, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    font = new Font2(standardFont, size * scale);
                    break;
                }
            }

            if (font == null)
                font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, size * scale);
        }

        return font;
    }

    /// <summary>
    /// Flattens form widgets. After the page destinations are rewritten, each edit box, check box,
    /// push button and combo box is drawn into its page's content and removed from that page's
    /// annotations, while other annotation kinds stay. Then it removes, from one array in the
    /// document root, the dictionary entries whose type, subtype and field-type names match the
    /// compared values.
    /// </summary>
    public void RenderPages()
    {
        FixPageReferences();
        for (int pageIndex = 0; pageIndex < _document.Pages.Count; pageIndex++)
        {
            PdfPage page = _document.Pages[pageIndex];
            if (page.Annotations != null)
            {
                // Walking backwards keeps RemoveItemAt from shifting the indices still to be
                // visited.
                for (int i = page.Annotations.Count - 1; i >= 0; i--)
                {
                    if (page.Annotations[i] is EditBoxAnnotation)
                    {
                        DrawEditBox(page.Annotations[i] as EditBoxAnnotation, page);
                        page.Annotations.RemoveItemAt(i);
                    }
                    else if (page.Annotations[i] is CheckBoxAnnotation)
                    {
                        DrawCheckBox(page.Annotations[i] as CheckBoxAnnotation, page);
                        page.Annotations.RemoveItemAt(i);
                    }
                    else if (page.Annotations[i] is PushButtonAnnotation)
                    {
                        DrawPushButton(page.Annotations[i] as PushButtonAnnotation, page);
                        page.Annotations.RemoveItemAt(i);
                    }
                    else if (page.Annotations[i] is ComboBoxAnnotation)
                    {
                        DrawComboBox(page.Annotations[i] as ComboBoxAnnotation, page);
                        page.Annotations.RemoveItemAt(i);
                    }
                }
            }
        }

        // A document without a DocumentRoot stops after the page pass.
        if (_document.DocumentRoot == null)
            return;
        PdfDictionary root = _document.DocumentRoot.GetDictionary();
        PdfArray fields = root[StringDecryptor.DecryptString("", 58372)] as PdfArray;
        if (fields != null)
        {
            // This also walks backwards, so RemoveAt never moves an unvisited entry; entries that
            // are not dictionaries stay in place.
            for (int i = fields.Count - 1; i >= 0; i--)
            {
                PdfDictionary field = fields[i] as PdfDictionary;
                if (field != null)
                {
                    PdfName type = field[StringDecryptor.DecryptString("", 60052)] as PdfName;
                    if (type != null && type.GetValue() == StringDecryptor.DecryptString("", 62976))
                    {
                        PdfName subtype;
                        subtype = field[StringDecryptor.DecryptString("", 62877)] as PdfName;
                        if (subtype != null && subtype.GetValue() == StringDecryptor.DecryptString("", 60559))
                        {
                            PdfName fieldType = field[StringDecryptor.DecryptString("", 59440)] as PdfName;
                            if (fieldType != null && (fieldType.GetValue() == StringDecryptor.DecryptString("", 58677) || fieldType.GetValue() == StringDecryptor.DecryptString("", 59484)))
                                ((PdfArray)root[StringDecryptor.DecryptString("", 58372)]).RemoveAt(i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the signing source, names the signature, builds its appearance and adds a signature
    /// annotation to the first page, so the document needs at least one page. The source and name
    /// are kept for CreateWriter, which finds the annotation's object by that name and gives the
    /// writer the source.
    /// </summary>
    public void AddAnnotation(string fileName, string password)
    {
        _signatureSource = new PdfDocumentReader(fileName, password);
        _signatureName = StringDecryptor.DecryptString("", 63071);
        AppearanceBuilder2 builder = new AppearanceBuilder2(_signatureSource);
        SignatureAnnotation annotation = new SignatureAnnotation(_signatureName, builder.Build());
        Pages[0].Annotations.Add(annotation);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void AddNote(string fileName, string password, System.Drawing.RectangleF bounds, string reason, string contact, string location)
    {
        AddNoteWithDate(fileName, password, bounds, reason, contact, location, System.DateTime.Now);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void AddNoteWithDate(string fileName, string password, System.Drawing.RectangleF bounds, string reason, string contact, string location, System.Nullable<System.DateTime> date)
    {
        _signatureSource = new PdfDocumentReader(fileName, password);
        _signatureName = StringDecryptor.DecryptString("", 62118);
        AppearanceBuilder2 builder = new AppearanceBuilder2(_signatureSource, reason, contact, location, date);
        SignatureAnnotation annotation = new SignatureAnnotation(bounds.Left, bounds.Top, bounds.Width, bounds.Height, _signatureName, builder.Build(), reason, contact, location, date);
        Pages[0].Annotations.Add(annotation);
    }

    /// <summary>
    /// Forwards with the current local time as the date.
    /// </summary>
    public void AddNoteAt(string fileName, string password, float x, float y, float width, float height, string reason, string contact, string location)
    {
        AddNoteAtWithDate(fileName, password, x, y, width, height, reason, contact, location, System.DateTime.Now);
    }

    /// <summary>
    /// Does the same as AddNoteWithDate, with explicit coordinates instead of a RectangleF.
    /// </summary>
    public void AddNoteAtWithDate(string fileName, string password, float x, float y, float width, float height, string reason, string contact, string location, System.Nullable<System.DateTime> date)
    {
        _signatureSource = new PdfDocumentReader(fileName, password);
        _signatureName = StringDecryptor.DecryptString("", 62944);
        AppearanceBuilder2 builder = new AppearanceBuilder2(_signatureSource, reason, contact, location, date);
        SignatureAnnotation annotation = new SignatureAnnotation(x, y, width, height, _signatureName, builder.Build(), reason, contact, location, date);
        Pages[0].Annotations.Add(annotation);
    }

    /// <summary>
    /// Looks among the collected objects for a dictionary whose type name matches, whose title
    /// decodes to _signatureName and which has a value dictionary. It returns that value's object
    /// number, or -1 when nothing matches. Index 0 is skipped because CreateWriter puts its
    /// PdfRange(0, 65535) there before visiting any objects.
    /// </summary>
    private int FindSignatureObject(SaveState state)
    {
        for (int i = 1; i < state.Ranges.Count; i++)
        {
            if (state.Ranges[i].Value is PdfDictionary)
            {
                PdfDictionary dictionary = (PdfDictionary)state.Ranges[i].Value;
                PdfObject type = dictionary[StringDecryptor.DecryptString("", 57635)];
                if (type != null && type is PdfName)
                {
                    PdfName name = (PdfName)type;
                    if (name.GetValue() == StringDecryptor.DecryptString("", 61982))
                    {
                        PdfString title = (PdfString)dictionary[StringDecryptor.DecryptString("", 60093)];
                        if (title != null && title.DecodeText() == _signatureName)
                        {
                            PdfDictionary value = (PdfDictionary)dictionary[StringDecryptor.DecryptString("", 62114)];
                            if (value != null)
                                return value.ObjectNumber;
                        }
                    }
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// The license check runs before anything else here. Destinations are rewritten and the page
    /// mode is set from the page count before objects are collected. Creator and creation date go
    /// into the catalog before its store is visited, so the written info carries them. The owned
    /// source stream is closed only after the whole object graph has been visited.
    /// </summary>
    private PdfWriter CreateWriter()
    {
        FontFactory.VerifyLicense();
        FixReferences();
        _document.SetPageMode(Pages.Count);
        SaveState state;
        state = new SaveState();
        if (_creator != null)
        {
            // The creator string is written to two catalog text fields.
            Catalog.QuinaryText = _creator;
            Catalog.SenaryText = _creator;
        }

        if (_creationDate.HasValue)
        {
            // The creation date replaces the LastVisitDate set by the default constructor and is
            // also recorded on the new state.
            Catalog.LastVisitDate = _creationDate.Value;
            state.CreationDate = new System.Nullable<System.DateTime>(_creationDate.Value);
        }

        state.Linearized = _linearized;
        // This placeholder range is added before the store and root are visited, which is why
        // FindSignatureObject starts at index 1.
        state.Ranges.Add(new PdfRange(0, 65535));
        // The info store is visited before the root, so its objects are registered first.
        _catalog.GetStore().Accept(state);
        _document.GetRoot().Accept(state);
        state.SetInfo(_catalog.GetStore());
        state.SetRoot(_document.GetRoot());
        state.SetOptions(_options);
        _stream?.Dispose();
        _stream = null;
        PdfWriter writer = new PdfWriter(state, _format);
        // This stays -1 when no signature annotation named _signatureName was found.
        writer.SignatureObjectNumber = FindSignatureObject(state);
        writer.SignatureSource = _signatureSource;
        return writer;
    }

    /// <summary>
    /// A null password is treated like the empty one the overloads pass. Read follows Decrypt, and
    /// the results replace the catalog, document and options of any earlier load. Graphics is not
    /// reset, so items added before a reload remain.
    /// </summary>
    private void Open(PdfReader reader, string password)
    {
        if (password == null)
            password = "";
        reader.Decrypt(password);
        SaveState state = reader.Read();
        SetCatalog(state.GetInfo());
        SetDocument(state.GetRoot());
        SetOptions(state.Options);
        State = state;
    }

    /// <summary>
    /// A null dictionary yields a fresh empty CookieHelper, which is how the default constructor
    /// gets its catalog.
    /// </summary>
    private void SetCatalog(PdfDictionary dictionary)
    {
        if (dictionary != null)
        {
            _catalog = new CookieHelper(dictionary);
        }
        else
        {
            _catalog = new CookieHelper();
        }
    }

    /// <summary>
    /// A null dictionary yields a fresh empty Document, which is how the default constructor gets
    /// its document.
    /// </summary>
    private void SetDocument(PdfDictionary dictionary)
    {
        if (dictionary != null)
        {
            _document = new Document(dictionary);
        }
        else
        {
            _document = new Document();
        }
    }

    private string GetProducer()
    {
        string producer = "";
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
        if (attributes.Length != 0)
            producer += ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
        producer += StringDecryptor.DecryptString("", 62118);
        string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        version = version.Substring(0, version.LastIndexOf('.'));
        return producer + version;
    }

    /// <summary>
    /// Always replaces _options with a new PageGeometry2. Only when a source is given are its
    /// version, flags, encryption and identifier copied in, so a null source leaves the defaults.
    /// </summary>
    private void SetOptions(PdfOptionsSource source)
    {
        _options = new PageGeometry2();
        if (source != null)
        {
            _options.Version = source.Version;
            _options.Flags = source.Flags;
            _options.Encryption = source.GetEncryption();
            _options.SetIdentifier(source.Identifier);
        }
    }

    private void DrawBanner(bool toStream)
    {
        string text = "";
        if (!string.IsNullOrEmpty(text))
        {
            Font2 font;
            font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 10.0f);
            PaintBase paint;
            paint = new TintedColor((ColorSpace)new RgbColor(0, 0, 255));
            int count = Pages.Count;
            for (int i = 0; i < count; i++)
            {
                PdfPage page;
                float y;
                page = Pages[i];
                page.Editor.Reset();
                page.Editor.SaveState();
                if (page.Rotation == ShapeType.Rotate0 || page.Rotation == ShapeType.Rotate180)
                    y = page.Height - 2.5f * font.GetLineHeight();
                else
                    y = page.Width - 2.5f * font.GetLineHeight();
                switch (page.Rotation)
                {
                    case ShapeType.Rotate90:
                        {
                            page.Editor.Rotate(-90.0f);
                            page.Editor.Translate(-page.CropBox.Height, 0.0f);
                            break;
                        }

                    case ShapeType.Rotate180:
                        {
                            page.Editor.Rotate(180.0f);
                            page.Editor.Translate(-page.CropBox.Width, -page.CropBox.Height);
                            break;
                        }

                    case ShapeType.Rotate270:
                        {
                            page.Editor.Rotate(-270.0f);
                            page.Editor.Translate(0.0f, -page.CropBox.Width);
                            break;
                        }
                }

                page.Editor.DrawTextAt(text, font, paint, 5.0f, y);
            }
        }
    }

    /// <summary>
    /// For every page, draws the document-wide Graphics list first and then the page's own Group,
    /// so the page's items are painted after the shared ones.
    /// </summary>
    private void DrawGraphics()
    {
        for (int i = 0; i < Pages.Count; i++)
        {
            PdfPage page = Pages[i];
            DrawGraphicsList(page, Graphics);
            DrawGraphicsList(page, page.Group);
        }
    }

    /// <summary>
    /// Only TextRunItem entries are drawn, and other items are passed over. Custom runs use their
    /// own font, angle and position, and Tiled runs get a grid from LayoutTiles. Every other layout
    /// gets a fitted size, origin and angle from LayoutSingle, plus a copy of the font at that
    /// size.
    /// </summary>
    private void DrawGraphicsList(PdfPage page, GraphicsList items)
    {
        foreach (GraphicItem item in items)
        {
            if (item is TextRunItem)
            {
                TextRunItem run = (TextRunItem)item;
                BoundingBox editor = page.Editor;
                Font2 font;
                float angle;
                System.Drawing.PointF origin;
                int rows = 1;
                int columns = 1;
                float columnStep = 0.0f;
                float rowStep = 0.0f;
                if (run.Layout == LayoutKind.Custom)
                {
                    font = run.Font;
                    angle = run.Angle;
                    origin = new System.Drawing.PointF(run.X, run.Y);
                }
                else if (run.Layout == LayoutKind.Tiled)
                {
                    font = run.Font;
                    angle = run.Angle;
                    LayoutTiles(page, run.Text, run.Font, run.Angle, out rows, out columns, out origin, out columnStep, out rowStep);
                }
                else
                {
                    float size;
                    LayoutSingle(page, run.Text, run.Font, run.Layout, out size, out origin, out angle);
                    font = new Font2(run.Font.Name, size, run.Font.Bold, run.Font.Italic, run.Font.Embedded, run.Font.Subset);
                }

                // Each cell is drawn between SaveState and RestoreState, so its translation and
                // rotation do not build up into the next cell. Runs that are not tiled have a 1 by
                // 1 grid with zero steps.
                for (int row = 0; row < rows; row++)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        editor.SaveState();
                        // Translation is applied only when the origin is nonzero beyond
                        // float.Epsilon, and rotation only when the angle is.
                        if (System.Math.Abs(origin.X) > float.Epsilon || System.Math.Abs(origin.Y) > float.Epsilon)
                            editor.Translate(origin.X + columnStep * column, origin.Y + rowStep * row);
                        if (System.Math.Abs(angle) > float.Epsilon)
                            editor.Rotate(angle);
                        // Text is centered on the translated origin.
                        Settings settings = new Settings();
                        settings.Direction = HorizontalAlignment.Center;
                        settings.Fill = VerticalAlignment.Center;
                        if (run.Pen != null)
                            editor.DrawStringOutlined(run.Text, font, run.Brush, run.Pen, 0.0f, 0.0f, settings);
                        else
                            editor.DrawString(run.Text, font, run.Brush, 0.0f, 0.0f, settings);
                        editor.RestoreState();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fits the text to the page inside a 10-unit border and returns the size, origin and angle for
    /// one placement. The angle is 0 for TopLeft, BottomLeft and Center, 90 or -90 for the vertical
    /// kinds, and plus or minus the angle of the usable area's diagonal for the diagonal kinds.
    /// Custom and Tiled throw ArgumentException, and any other unlisted value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private void LayoutSingle(PdfPage page, string text, Font2 font, LayoutKind layout, out float size, out System.Drawing.PointF origin, out float angle)
    {
        float width = page.Width - 20.0f;
        float height = page.Height - 20.0f;
        switch (layout)
        {
            case LayoutKind.Custom:
            case LayoutKind.Tiled:
                {
                    throw new System.ArgumentException();
                }

            case LayoutKind.TopLeft:
            case LayoutKind.BottomLeft:
            case LayoutKind.Center:
                {
                    angle = 0.0f;
                    break;
                }

            case LayoutKind.Vertical:
                {
                    angle = 90.0f;
                    break;
                }

            case LayoutKind.VerticalReversed:
                {
                    angle = -90.0f;
                    break;
                }

            case LayoutKind.Diagonal:
                {
                    // Dividing radians by pi/180 gives degrees; a 612 by 792 page has a 592 by 772
                    // area, whose diagonal is at about 52.5 degrees.
                    angle = (float)(System.Math.Atan2(height, width) / 0.017453292519943295);
                    break;
                }

            case LayoutKind.ReverseDiagonal:
                {
                    angle = -(float)(System.Math.Atan2(height, width) / 0.017453292519943295);
                    break;
                }

            default:
                {
                    throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 58728), layout, null);
                }
        }

        // The area loses 3% of the width, split between the two sides: for a width of 592 that is
        // 17.76, giving x 18.88 and width 574.24 at full height.
        float margin = width * 0.03f;
        System.Drawing.RectangleF area = new System.Drawing.RectangleF(10.0f + margin / 2.0f, 10.0f, width - margin, height);
        // The text is measured at 9 points and scaled linearly to fill the area along its longer
        // measured side. Example: 90 by 11 at 9 points gives 9 * 574.24 / 90, about 57.4. The size
        // is then kept at 1 or more and at most the smaller side of the area.
        Font2 probeFont = new Font2(font.Name, 9.0f, font.Bold, font.Italic, font.Embedded, font.Subset);
        System.Drawing.SizeF measured = page.Editor.MeasureText(text, probeFont);
        if (measured.Width > measured.Height)
            size = 9.0f * area.Width / measured.Width;
        else
            size = 9.0f * area.Height / measured.Height;
        if (size < 1.0f)
            size = 1.0f;
        size = System.Math.Min(size, System.Math.Min(area.Height, area.Width));
        Font2 sizedFont = new Font2(font.Name, size, font.Bold, font.Italic, font.Embedded, font.Subset);
        measured = page.Editor.MeasureText(text, sizedFont);
        // The text rectangle is centered in the area, then moved to the left edge for TopLeft and
        // BottomLeft, and to the top or bottom edge respectively.
        System.Drawing.RectangleF textRect = new System.Drawing.RectangleF(area.Left + area.Width / 2.0f - measured.Width / 2.0f, area.Top + area.Height / 2.0f - measured.Height / 2.0f, measured.Width, measured.Height);
        if (layout == LayoutKind.TopLeft)
        {
            textRect.X = area.Left;
            textRect.Y = area.Top;
        }
        else if (layout == LayoutKind.BottomLeft)
        {
            textRect.X = area.Left;
            textRect.Y = area.Bottom - textRect.Height;
        }

        System.Drawing.PointF[] corners;
        corners = new System.Drawing.PointF[]
        {new System.Drawing.PointF(textRect.Left, textRect.Top), new System.Drawing.PointF(textRect.Right, textRect.Top), new System.Drawing.PointF(textRect.Right, textRect.Bottom), new System.Drawing.PointF(textRect.Left, textRect.Bottom)};
        // The corners are rotated about the area's center, and the rotated top-left corner becomes
        // the origin that DrawGraphicsList translates to before rotating by the same angle.
        if (System.Math.Abs(angle) > 0.0f)
        {
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.RotateAt(angle, new System.Drawing.PointF(area.X + area.Width / 2.0f, area.Y + area.Height / 2.0f));
            matrix.TransformPoints(corners);
        }

        origin = corners[0];
    }

    /// <summary>
    /// Measures the text at its own font size and takes the bounding box of its rectangle rotated
    /// about its center. It then fits as many such boxes, with 10-unit spacing, as the page less 10
    /// units allows, at least one each way. The leftover space is split evenly into columns + 1
    /// gaps, which shift the origin and widen each step.
    /// </summary>
    private void LayoutTiles(PdfPage page, string text, Font2 font, float angle, out int rows, out int columns, out System.Drawing.PointF origin, out float columnStep, out float rowStep)
    {
        System.Drawing.SizeF measured = page.Editor.MeasureText(text, font);
        System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(0.0f, 0.0f, measured.Width, measured.Height);
        System.Drawing.PointF[] corners = new System.Drawing.PointF[]
        {new System.Drawing.PointF(bounds.Left, bounds.Top), new System.Drawing.PointF(bounds.Right, bounds.Top), new System.Drawing.PointF(bounds.Right, bounds.Bottom), new System.Drawing.PointF(bounds.Left, bounds.Bottom)};
        if (System.Math.Abs(angle) > 0.0f)
        {
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.RotateAt(angle, new System.Drawing.PointF(bounds.X + bounds.Width / 2.0f, bounds.Y + bounds.Height / 2.0f));
            matrix.TransformPoints(corners);
            // Point types 0, 1, 1, 1 form one start point and three line segments, so GetBounds
            // gives the extent of the rotated rectangle.
            using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(corners, new byte[]
            {0, 1, 1, 1}))
            {
                bounds = path.GetBounds();
            }
        }

        origin = new System.Drawing.PointF(10.0f + corners[0].X, 10.0f + corners[0].Y);
        // For rotated text, Y moves by half the rotated box height less half the text height; for
        // unrotated text, it moves by half the text height.
        origin.Y += bounds.Height / 2.0f - (System.Math.Abs(angle) > 0.0f ? measured.Height / 2.0f : 0.0f);
        // Example: a page width of 612 and a box width of 190 give 602 / 200 = 3 columns, a
        // leftover of 602 - 600 = 2, a gap of 0.5 and a column step of 200.5. A box wider than the
        // page still gives one column, with a negative leftover and gap.
        columns = System.Math.Max(1, (int)((page.Width - 10.0f) / (bounds.Width + 10.0f)));
        rows = System.Math.Max(1, (int)((page.Height - 10.0f) / (bounds.Height + 10.0f)));
        float horizontalSpace = page.Width - 10.0f - (bounds.Width + 10.0f) * columns;
        float horizontalGap = horizontalSpace / (columns + 1);
        columnStep = horizontalGap + bounds.Width + 10.0f;
        float verticalSpace = page.Height - 10.0f - (bounds.Height + 10.0f) * rows;
        float verticalGap = verticalSpace / (rows + 1);
        rowStep = verticalGap + bounds.Height + 10.0f;
        origin.X += horizontalGap;
        origin.Y += verticalGap;
    }

    /// <summary>
    /// Rewrites destinations in page annotations, page actions and outlines so that none points at
    /// a page outside this document's page tree; CreateWriter runs it before every save.
    /// </summary>
    private void FixReferences()
    {
        FixPageReferences();
        FixOutlineReferences();
    }

    /// <summary>
    /// Annotations are walked only for pages whose dictionary has the entry checked here, while the
    /// open and close actions are handled for every page.
    /// </summary>
    private void FixPageReferences()
    {
        for (int i = 0; i < Pages.Count; i++)
        {
            if (Pages[i].GetDictionary()[StringDecryptor.DecryptString("", 60065)] != null)
            {
                AnnotationCollection annotations = Pages[i].Annotations;
                for (int j = 0; j < annotations.Count; j++)
                    FixAnnotationReferences(annotations[j]);
            }

            FixNodeReferences(Pages[i].CloseAction);
            FixNodeReferences(Pages[i].OpenAction);
        }
    }

    /// <summary>
    /// Only link annotations and ConnectorShape objects are handled, and any other annotation is
    /// left as it is. A link has its action's destination and its target node rewritten.
    /// </summary>
    private void FixAnnotationReferences(Annotation annotation)
    {
        if (annotation is LinkAnnotation)
        {
            Appearance action = (annotation as LinkAnnotation).LinkAction;
            FixDestination(action);
            FixNodeReferences((annotation as LinkAnnotation).LinkTarget);
            return;
        }

        if (annotation is ConnectorShape)
        {
            ConnectorShape shape = (annotation as ConnectorShape);
            FixNodeReferences(shape.AppearanceStream);
            FixNodeReferences(shape.TopAnchor);
            FixNodeReferences(shape.RightAnchor);
            FixNodeReferences(shape.LeftAnchor);
            FixNodeReferences(shape.FocusAppearance);
            FixNodeReferences(shape.PressedAppearance);
            FixNodeReferences(shape.NormalAppearance);
            FixNodeReferences(shape.HoverAppearance);
            FixNodeReferences(shape.DisabledAppearance);
            FixNodeReferences(shape.BottomAnchor);
            FixNodeReferences(shape.UncheckedAppearance);
            FixNodeReferences(shape.PressedCheckAppearance);
            FixNodeReferences(shape.CheckedAppearance);
            FixNodeReferences(shape.IndeterminateAppearance);
            FixNodeReferences(shape.ActiveAppearance);
        }
    }

    /// <summary>
    /// Null nodes are ignored. An AppearanceNode has its own destination rewritten, and children
    /// are visited only when the node's dictionary has the entry checked here.
    /// </summary>
    private void FixNodeReferences(FormNode node)
    {
        if (node == null)
            return;
        if (node is AppearanceNode)
        {
            Appearance appearance = (node as AppearanceNode).Appearance;
            FixDestination(appearance);
        }

        if (node.GetDictionary()[StringDecryptor.DecryptString("", 62180)] == null)
            return;
        for (int i = 0; i < node.Children.Count; i++)
            FixNodeReferences(node.Children[i]);
    }

    /// <summary>
    /// Operand 0 of a destination is its page. It becomes PdfNull when the page is missing, or when
    /// the page belongs to this tree but is no longer in Pages. A page whose parent entry is a
    /// different tree root is replaced by this document's page with the same Identifier, or by
    /// PdfNull if there is none.
    /// </summary>
    private void FixDestination(Appearance destination)
    {
        if (destination == null)
            return;
        if (destination.Page == null)
        {
            PdfArray operands = destination.GetOperands();
            operands.RemoveAt(0);
            operands.Insert(0, new PdfNull());
            return;
        }

        // ReferenceEquals compares object identity, so an equal-looking tree root from another
        // document still counts as foreign.
        if (!ReferenceEquals(destination.Page.GetDictionary()[StringDecryptor.DecryptString("", 60252)], Pages.GetTreeRoot()))
        {
            PdfArray operands = destination.GetOperands();
            operands.RemoveAt(0);
            PdfPage page = Pages.FindById(destination.Page.Identifier);
            if (page == null)
                operands.Insert(0, new PdfNull());
            else
                operands.Insert(0, page.GetDictionary());
            return;
        }

        if (Pages.FindByDictionary(destination.Page.GetDictionary()) == null)
        {
            PdfArray operands = destination.GetOperands();
            operands.RemoveAt(0);
            operands.Insert(0, new PdfNull());
        }
    }

    /// <summary>
    /// Outlines are walked only when the root has the entry checked here, and FixOutline then
    /// recurses through each item's children.
    /// </summary>
    private void FixOutlineReferences()
    {
        if (_document.GetRoot()[StringDecryptor.DecryptString("", 57418)] != null)
        {
            for (int i = 0; i < Outlines.Count; i++)
                FixOutline(Outlines[i]);
        }
    }

    private void FixOutline(Outline outline)
    {
        Appearance destination = outline.Destination;
        FixDestination(destination);
        FormNode action = outline.Action;
        FixNodeReferences(action);
        for (int i = 0; i < outline.Children.Count; i++)
            FixOutline(outline.Children[i]);
    }

    /// <summary>
    /// start must be a valid index even when count is 0, and start + count may not exceed
    /// Pages.Count. With 10 pages, start 8 and count 3 throw, while start 8 and count 2 take pages
    /// 8 and 9. The new document's info store, filled by its constructor, is cleared and refilled
    /// from this one's entries.
    /// </summary>
    private PdfDocument ExtractRange(int start, int count)
    {
        if (start < 0 || start >= Pages.Count)
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 62063));
        if (count < 0 || start + count > Pages.Count)
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 63640));
        PdfDocument document = new PdfDocument();
        for (int i = start; i - start < count; i++)
            document.Pages.Add(Pages[i]);
        document.Catalog.GetStore().Clear();
        document.Catalog.GetStore().CopyFrom(Catalog.GetStore());
        return document;
    }

    /// <summary>
    /// Throws ArgumentException when no file exists at path, and otherwise does nothing.
    /// </summary>
    public void CheckOutputFile(string path)
    {
        if (!System.IO.File.Exists(path))
            throw new System.ArgumentException(StringDecryptor.DecryptString("", 59698), StringDecryptor.DecryptString("", 61298));
    }

    public void OnSaving(string path)
    {
    }

    public void OnSaved(string path)
    {
    }

    /// <summary>
    /// Pages are imported into this document, and the last argument is true only when ShareObjects
    /// is false.
    /// </summary>
    public void AppendDocument(PdfDocument document)
    {
        Pages.Import(this, document.Pages, !ShareObjects);
    }

    public void AppendTwoDocuments(PdfDocument first, PdfDocument second)
    {
        Pages.Import(this, first.Pages, !ShareObjects);
        Pages.Import(this, second.Pages, !ShareObjects);
    }

    public void AppendThreeDocuments(PdfDocument first, PdfDocument second, PdfDocument third)
    {
        Pages.Import(this, first.Pages, !ShareObjects);
        Pages.Import(this, second.Pages, !ShareObjects);
        Pages.Import(this, third.Pages, !ShareObjects);
    }

    /// <summary>
    /// Documents are appended in array order, and an empty array changes nothing.
    /// </summary>
    public void AppendDocuments(params PdfDocument[] documents)
    {
        for (int i = 0; i < documents.Length; i++)
            Pages.Import(this, documents[i].Pages, !ShareObjects);
    }

    /// <summary>
    /// The value is only stored here; CreateWriter writes it into the catalog at the next save.
    /// </summary>
    public void SetCreator(string creator)
    {
        _creator = creator;
    }

    /// <summary>
    /// The date is only stored here; at the next save it replaces the catalog's LastVisitDate and
    /// is set on the new state.
    /// </summary>
    public void SetCreationDate(System.DateTime date)
    {
        _creationDate = new System.Nullable<System.DateTime>(date);
    }

    /// <summary>
    /// The flag is only stored here; CreateWriter copies it to the new state's Linearized at the
    /// next save.
    /// </summary>
    public void SetLinearized(bool linearized)
    {
        _linearized = linearized;
    }

    /// <summary>
    /// The registration goes to FontFactory, whose VerifyLicense runs at the start of every
    /// CreateWriter call.
    /// </summary>
    public void RegisterLicense(string name, string key)
    {
        FontFactory.Register(name, key);
    }

    public void ClearLicense()
    {
        FontFactory.Unregister();
    }
}
