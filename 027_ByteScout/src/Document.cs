/*
 * Document wraps one PDF document. It either builds a new empty catalog, page tree and layout, or
 * parses them from a file or stream through PdfReader and LoadFrom. Most properties simply forward
 * to the page tree, so the page tree must exist before any of them is read. Saving runs in a fixed
 * order: stamps are drawn onto each page canvas, then CreateWriter checks destinations, registers
 * the catalog and page tree in a fresh LoadContext and hands it to PdfWriter. FlattenContent draws
 * edit box, check box and combo box fields as plain text and removes them. A file opened by this
 * class stays open until CreateWriter or Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class Document : IDisposable
{
    /// <summary>
    /// Replaced by CreateCatalog each time a document is built or loaded; ExtractPages reads and
    /// overwrites its dictionary directly.
    /// </summary>
    private PdfCatalog _catalog = null;
    /// <summary>
    /// Every construction path sets this through CreatePageTree, either directly or via LoadFrom.
    /// Most properties below use it without a null check.
    /// </summary>
    private PageTree _pageTree = null;
    private PageLayout2 _layout = null;

    /// <summary>
    /// Holds only a file this class opened itself. A stream passed by the caller to Load or to the
    /// stream constructor is never stored here, so this class never disposes it.
    /// </summary>
    private FileStream _inputStream = null;

    /// <summary>
    /// Set by each AddTextBox overload. FindTextBoxObjectNumber later compares it with a string
    /// entry of each registered object.
    /// </summary>
    private string _textBoxName = null;
    /// <summary>
    /// Stays null until AddTextBox runs; CreateWriter passes it to PdfWriter as SecureLoader.
    /// </summary>
    private SecureFileLoader _loader = null;

    /// <summary>
    /// Document-wide stamps. DrawStamps draws them on every page, after that page's own images.
    /// </summary>
    private ImageList _images = null;
    private Serializer _serializer = null;

    private LoadContext _context = null;
    /// <summary>
    /// Created at field initialization, so Title and Author can be read during Initialize, before
    /// any constructor body has set anything else.
    /// </summary>
    private DocumentInfo _info = new DocumentInfo();

    /// <summary>
    /// Read only by CreateWriter, which passes it to the PdfWriter.
    /// </summary>
    private RenderMode _renderMode = RenderMode.Normal;

    internal DocumentInfo Info
    {
        get { return _info; }
        set { _info = value; }
    }

    public string Title
    {
        get
        {
            return Info.Title;
        }
        set
        {
            Info.Title = value;
        }
    }

    public string Author
    {
        get
        {
            return Info.Author;
        }
        set
        {
            Info.Author = value;
        }
    }

    public PdfCatalog Catalog
    {
        get { return _catalog; }
    }

    public PageLayout2 Layout
    {
        get { return _layout; }
    }

    public PageCollection Pages
    {
        get { return _pageTree.Pages; }
    }

    public RenderMode RenderMode
    {
        get
        {
            return _renderMode;
        }
        set
        {
            _renderMode = value;
        }
    }

    public DocumentResources Resources
    {
        get { return _pageTree.Resources; }
    }

    public OutlineCollection Outlines
    {
        get { return _pageTree.Outlines; }
    }

    public ImageList Images
    {
        get { return _images; }
        private set { _images = value; }
    }

    public DestinationCollection Destinations
    {
        get { return _pageTree.Destinations; }
    }

    public CompressionOptions Compression
    {
        get
        {
            return _pageTree.Compression;
        }
        set
        {
            _pageTree.Compression = value;
        }
    }

    public EncryptionOptions Encryption
    {
        get
        {
            return _pageTree.Encryption;
        }
        set
        {
            _pageTree.Encryption = value;
        }
    }

    public PdfAction Forms
    {
        get
        {
            return _pageTree.Forms;
        }
        set
        {
            _pageTree.Forms = value;
        }
    }

    public ObjectCache FontCache
    {
        get
        {
            return _pageTree.FontCache;
        }
        set
        {
            _pageTree.FontCache = value;
        }
    }

    public ObjectCache ColorSpaces
    {
        get
        {
            return _pageTree.ColorSpaces;
        }
        set
        {
            _pageTree.ColorSpaces = value;
        }
    }

    public ObjectCache XObjects
    {
        get
        {
            return _pageTree.XObjects;
        }
        set
        {
            _pageTree.XObjects = value;
        }
    }

    public ObjectCache Shadings
    {
        get
        {
            return _pageTree.Shadings;
        }
        set
        {
            _pageTree.Shadings = value;
        }
    }

    public ObjectCache ExtGStates
    {
        get
        {
            return _pageTree.ExtGStates;
        }
        set
        {
            _pageTree.ExtGStates = value;
        }
    }

    public LayerCollection Layers
    {
        get { return _pageTree.Layers; }
    }

    public Serializer Serializer
    {
        get { return _serializer; }
        private set { _serializer = value; }
    }

    /// <summary>
    /// Returns all four parts of the assembly version, while GetProducer drops the last part.
    /// </summary>
    public string Version
    {
        get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
    }

    /// <summary>
    /// Every read calls CreateSnapshot again rather than returning a stored object.
    /// </summary>
    public DocumentInfoSnapshot Snapshot
    {
        get { return Info.CreateSnapshot(); }
    }

    internal LoadContext Context
    {
        get
        {
            return _context;
        }
        set
        {
            _context = value;
        }
    }

    /// <summary>
    /// Initialize runs first so that Serializer and Images exist before the empty layout, catalog
    /// and page tree are made. The catalog then gets the producer string and the local creation
    /// time.
    /// </summary>
    public Document()
    {
        Initialize();

        CreateLayout(null);
        CreateCatalog(null);
        CreatePageTree(null);

        Catalog.SetProducer(GetProducer());
        Catalog.CreationDate = DateTime.Now;
    }

    /// <summary>
    /// The file is opened read-only and kept in _inputStream. Only PdfReaderException is caught: it
    /// closes the file and is rethrown with its original stack.
    /// </summary>
    public Document(string pathToPdf, string templateXml)
    {
        Initialize();

        try
        {
            _inputStream = new FileStream(pathToPdf, FileMode.Open, FileAccess.Read);

            PdfReader doc = new PdfReader(_inputStream);
            LoadFrom(doc, templateXml);
        }
        catch (PdfReaderException)
        {
            _inputStream?.Dispose();
            _inputStream = null;

            throw;
        }
    }

    /// <summary>
    /// An empty template string is passed on to PdfReader.Parse.
    /// </summary>
    public Document(string pathToPdf)
        : this(pathToPdf, "")
    {
    }

    /// <summary>
    /// The caller keeps ownership of streamToPdf; it is read but not stored or disposed.
    /// </summary>
    public Document(Stream streamToPdf, string templateXml)
    {
        Initialize();

        PdfReader doc = new PdfReader(streamToPdf);
        LoadFrom(doc, templateXml);
    }

    public Document(Stream streamToPdf)
        : this(streamToPdf, "")
    {
    }

    /// <summary>
    /// Title and Author read back from Info itself, so Info.Initialize receives the values _info
    /// already holds.
    /// </summary>
    private void Initialize()
    {
        Serializer = new Serializer(this);
        Images = new ImageList();

        Info.Initialize(Title, Author);
    }

    /// <summary>
    /// Dispose(false) touches no managed state, so the finalizer does nothing beyond that call.
    /// </summary>
    ~Document()
    {
        Dispose(false);
    }

    // Implement IDisposable.
    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// SuppressFinalize runs only on explicit disposal, so the finalizer is skipped after Dispose
    /// has already run.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Free other state (managed objects).
            GC.SuppressFinalize(this);

            _inputStream?.Dispose();
            _inputStream = null;
        }
    }

    public void Open(string pathToPdf)
    {
        Open(pathToPdf, "");
    }

    /// <summary>
    /// Any earlier file is closed before the new one opens, so reopening does not hold two handles.
    /// LoadFrom then replaces the catalog, page tree, layout and context.
    /// </summary>
    public void Open(string pathToPdf, string templateXml)
    {
        try
        {
            _inputStream?.Dispose();
            _inputStream = new FileStream(pathToPdf, FileMode.Open, FileAccess.Read);

            PdfReader doc = new PdfReader(_inputStream);
            LoadFrom(doc, templateXml);
        }
        catch (PdfReaderException)
        {
            _inputStream?.Dispose();
            _inputStream = null;

            throw;
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void Load(Stream streamToPdf)
    {
        Load(streamToPdf, "");
    }

    /// <summary>
    /// Any file this class opened is released here, because the new content comes from the caller's
    /// stream and that stream is not stored.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public void Load(Stream streamToPdf, string templateXml)
    {
        _inputStream?.Dispose();
        _inputStream = null;

        PdfReader doc = new PdfReader(streamToPdf);
        LoadFrom(doc, templateXml);
    }

    /// <summary>
    /// Stamps are drawn onto the page canvases before writing. CreateWriter also closes the input
    /// file, so after Save the source file is no longer held.
    /// </summary>
    public void Save(string pathToOutputPdf)
    {
        bool remove = false;
        DrawLicenseNotice(remove);
        DrawStamps();

        CreateWriter().Write(pathToOutputPdf);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void Save(Stream streamOutput)
    {
        try
        {
            bool remove = true;
            DrawLicenseNotice(remove);
            DrawStamps();

            CreateWriter().Write(streamOutput);

            streamOutput.Flush();
        }
        catch (Exception e)
        {
            Logger.WriteLine(e.ToString(), new object[0]);

            if (e.InnerException != null)
            {
                Logger.WriteLine("---------- INNER ---------\r\n" + e.InnerException.ToString(), new object[0]);
            }

            throw;
        }
    }

    /// <summary>
    /// Indexes are zero-based. With 10 pages, index 2 and count 3 saves pages 3 to 5 as a reader
    /// counts them. Index 8 and count 3 throws, because 8 + 3 is greater than 10.
    /// </summary>
    public void SavePageRange(string pathToPdfOutputPage, int nPageIndex, int nPageCount)
    {
        // The temporary document opened no file, so disposing it only suppresses its finalizer.
        using (Document invoice = ExtractPages(nPageIndex, nPageCount))
            invoice.Save(pathToPdfOutputPage);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public void SavePageRange(Stream streamOutputPdf, int nPageIndex, int nPageCount)
    {
        using (Document invoice = ExtractPages(nPageIndex, nPageCount))
            invoice.Save(streamOutputPdf);
    }

    /// <summary>
    /// Uses the stream overload of Save, so the same stamping, writing and logging apply. The bytes
    /// are copied out before the MemoryStream is disposed.
    /// </summary>
    public byte[] ToBytes()
    {
        using (MemoryStream buffer = new MemoryStream())
        {
            Save(buffer);
            return buffer.ToArray();
        }
    }

    /// <summary>
    /// The page count is read once before the loop. Appending a 3-page document to itself therefore
    /// adds exactly 3 pages instead of running forever.
    /// </summary>
    public void AppendDocument(Document right)
    {
        if (right == null)
            throw new ArgumentNullException();

        for (int i = 0, count = right.Pages.Count; i < count; i++)
        {
            Pages.Add(right.Pages[i]);
        }
    }

    public void ExportText(string outputFile)
    {
        using (StreamWriter xmlDataStream = new StreamWriter(outputFile))
            WriteText(xmlDataStream);
    }

    /// <summary>
    /// The StreamWriter is left undisposed because disposing it would close the caller's stream;
    /// Flush is needed so its buffered text reaches the stream.
    /// </summary>
    public void ExportText(Stream stream)
    {
        StreamWriter xmlDataStream = new StreamWriter(stream);
        WriteText(xmlDataStream);
        xmlDataStream.Flush();
    }

    /// <summary>
    /// Pages are numbered from 1 in the header, for example "page 1". Each page's text is followed
    /// by two blank lines.
    /// </summary>
    private void WriteText(StreamWriter xmlDataStream)
    {
        for (int i = 0; i < Pages.Count; i++)
        {
            xmlDataStream.WriteLine("page {0}", i + 1);

            xmlDataStream.WriteLine(Pages[i].ExtractText());
            xmlDataStream.WriteLine();
            xmlDataStream.WriteLine();
        }
    }

    /// <summary>
    /// Runs ValidatePageDestinations first. It then walks an array in the form dictionary and, for
    /// each dictionary entry whose two name entries match, sets bit 1 of an integer flag entry. A
    /// missing flag becomes 1, 4 becomes 5, and 5 stays 5.
    /// </summary>
    private void MakeFieldsReadOnly()
    {
        ValidatePageDestinations();

        if (_pageTree.AcroForm == null)
            return;

        PdfArray PageList = _pageTree.AcroForm.GetDictionary()[EmbeddedStringDecoder.DecodeString("", 63250)] as PdfArray;

        if (PageList == null)
            return;

        for (int i = 0; i < PageList.Count; i++)
        {
            PdfDictionary CatalogPage = PageList[i] as PdfDictionary;

            if (CatalogPage == null)
                continue;

            PdfName Type = CatalogPage[EmbeddedStringDecoder.DecodeString("", 58730)] as PdfName;

            if (Type == null || Type.GetValue() != EmbeddedStringDecoder.DecodeString("", 60510))
                continue;

            PdfName Subtype = CatalogPage[EmbeddedStringDecoder.DecodeString("", 63566)] as PdfName;

            if (Subtype == null || Subtype.GetValue() != EmbeddedStringDecoder.DecodeString("", 62786))
                continue;

            PdfInteger CatalogPageFlags = CatalogPage[EmbeddedStringDecoder.DecodeString("", 60072)] as PdfInteger;
            int n = 0;

            if (CatalogPageFlags != null)
            {
                // The old entry is removed before Set, and its value is kept in n so the other
                // bits survive the OR.
                CatalogPage.Remove(EmbeddedStringDecoder.DecodeString("", 60072));
                n = (int)CatalogPageFlags.GetValue();
            }

            CatalogPage.Set(EmbeddedStringDecoder.DecodeString("", 60072), new PdfInteger(n | 1));
        }
    }

    /// <summary>
    /// Nothing is drawn when the field has no Font. If a nested stream is found through two
    /// dictionary lookups, its text fragments are drawn one by one, left-aligned. Otherwise
    /// field.Text is drawn in the field rectangle with the field's own horizontal alignment,
    /// aligned to the bottom.
    /// </summary>
    private void FlattenEditBox(EditBoxField field, Page page)
    {
        string Text = field.Text;

        if (field.Font != null)
        {
            System.Drawing.RectangleF RectangleF = new System.Drawing.RectangleF(field.Left, field.Top, field.Width, field.Height);
            TextFormat StringFormat = new TextFormat();

            switch (field.TextAlign)
            {
                case TextAlign.Left:
                    StringFormat.HorizontalAlign = HorizontalAlign.Left; break;
                case TextAlign.Center:
                    StringFormat.HorizontalAlign = HorizontalAlign.Center; break;
                case TextAlign.Right:
                    StringFormat.HorizontalAlign = HorizontalAlign.Right; break;
            }
            StringFormat.VerticalAlign = VerticalAlign.Bottom;

            PdfDictionary FragList = field.Dictionary[EmbeddedStringDecoder.DecodeString("", 57549)] as PdfDictionary;

            if (FragList != null)
            {
                PdfStream FragText = FragList[EmbeddedStringDecoder.DecodeString("", 57531)] as PdfStream;

                if (FragText != null)
                {
                    // When the stream dictionary lacks this entry, a new empty StreamResources is
                    // created and stored in it. This changes the field's stream in place before
                    // the field is removed.
                    PdfDictionary ToUnicode = FragText.Dictionary[EmbeddedStringDecoder.DecodeString("", 63522)] as PdfDictionary;
                    StreamResources ToUnicodeMapWrapper;

                    if (ToUnicode == null)
                    {
                        ToUnicodeMapWrapper = new StreamResources();
                        FragText.Dictionary.Set(EmbeddedStringDecoder.DecodeString("", 63522), ToUnicodeMapWrapper.Dictionary);
                    }
                    else
                    {
                        ToUnicodeMapWrapper = new StreamResources(ToUnicode);
                    }

                    List<TextFragment> Fragments = new List<TextFragment>();
                    // The identity matrix {1,0,0,1,0,0} keeps fragment positions in the stream's
                    // own coordinates, which are then added to the field rectangle.
                    TextExtractor.ExtractFragments(Fragments, new float[] { 1, 0, 0, 1, 0, 0 }, FragList[EmbeddedStringDecoder.DecodeString("", 57531)], ToUnicodeMapWrapper);

                    Text = TextExtractor.JoinFragments(Fragments);
                    StringFormat.HorizontalAlign = HorizontalAlign.Left;

                    for (int n = 0; n < Fragments.Count; n++)
                    {
                        // draw a text fragment
                        Font2 rFont = null;
                        try
                        {
                            // The name comes from each fragment, but the size always comes from
                            // the first fragment.
                            rFont = new Font2(Fragments[n].Font.Name, Fragments[0].FontSize);
                        }
                        catch
                        {
                            // If the name cannot be built directly, it is matched against the
                            // standard font enum names, ignoring case. Helvetica is used when no
                            // name matches.
                            foreach (Bytescout.PDF.StandardFonts sf in Enum.GetValues(typeof(Bytescout.PDF.StandardFonts)))
                            {
                                if (String.Compare(sf.ToString(), Fragments[n].Font.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    rFont = new Font2(sf, Fragments[0].FontSize);
                                    break;
                                }
                            }
                            if (rFont == null)
                                rFont = new Font2(Bytescout.PDF.StandardFonts.Helvetica, Fragments[0].FontSize);
                        }
                        // X moves right by the fragment's X. Because the height shrinks by the
                        // fragment's Y and text is bottom-aligned, the baseline rises by that
                        // amount. A 20-high field with a fragment at Y 4 draws in a 16-high box.
                        System.Drawing.RectangleF FragRectangleF = new System.Drawing.RectangleF(
                            RectangleF.X + Fragments[n].Position.X,
                            RectangleF.Y,
                            RectangleF.Width,
                            RectangleF.Height - Fragments[n].Position.Y);

                        page.Canvas.DrawString(
                            Fragments[n].Text.ToString(),
                            rFont,
                            new SolidBrush(),
                            FragRectangleF,
                            StringFormat);
                    }

                    // Returning here skips the single whole-text draw that follows.
                    return;
                }
            }

            page.Canvas.DrawString(Text, field.Font, new SolidBrush(), RectangleF, StringFormat);
        }
    }

    /// <summary>
    /// Two branches pick a stream by name from a nested dictionary. When the field has a state, the
    /// name comes from the field's own dictionary; otherwise it comes from the parent's dictionary.
    /// Both branches then extract fragments, join them and draw the joined text at the field origin
    /// plus the first fragment's offset, using that fragment's font. Each failed lookup, or finding
    /// no fragments, returns without drawing.
    /// </summary>
    private void FlattenCheckBox(CheckBoxField annot, Page page)
    {
        PdfDictionary Parent = annot.Dictionary[EmbeddedStringDecoder.DecodeString("", 59592)] as PdfDictionary;

        if (annot.HasState)
        {
            PdfName UID = annot.Dictionary[EmbeddedStringDecoder.DecodeString("", 60445)] as PdfName;
            PdfDictionary Appearance = annot.Dictionary[EmbeddedStringDecoder.DecodeString("", 61416)] as PdfDictionary;

            if (Appearance == null)
                return;

            PdfDictionary Normal = Appearance[EmbeddedStringDecoder.DecodeString("", 59866)] as PdfDictionary;

            if (Normal == null)
                return;

            PdfStream FontRef = Normal[UID.GetValue()] as PdfStream;

            if (FontRef == null)
                return;

            PdfDictionary Font = FontRef.Dictionary[EmbeddedStringDecoder.DecodeString("", 58765)] as PdfDictionary;
            StreamResources ToUnicodeMapWrapper;

            // As in FlattenEditBox, a missing resource entry is created empty and stored into the
            // stream dictionary before extraction.
            if (Font == null)
            {
                ToUnicodeMapWrapper = new StreamResources();
                FontRef.Dictionary.Set(EmbeddedStringDecoder.DecodeString("", 58765), ToUnicodeMapWrapper.Dictionary);
            }
            else
            {
                ToUnicodeMapWrapper = new StreamResources(Font);
            }

            List<TextFragment> Fragments = new List<TextFragment>();
            TextExtractor.ExtractFragments(Fragments, new float[] { 1, 0, 0, 1, 0, 0 }, FontRef, ToUnicodeMapWrapper);

            if (Fragments.Count <= 0)
                return;

            string res = TextExtractor.JoinFragments(Fragments);

            // draw a text fragment
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF(
                annot.Left + Fragments[0].Position.X,
                annot.Top + Fragments[0].Position.Y,
                annot.Width,
                annot.Height);

            Font2 font = CreateFont(Fragments[0].Font, Fragments[0].FontSize);

            TextFormat csf = new TextFormat();
            page.Canvas.DrawString(res, font, new SolidBrush(), rect, csf);
            return;
        }

        // This path is reached only when the field has no state; without a parent dictionary
        // nothing is drawn.
        if (Parent == null)
            return;

        PdfName ParentUID = Parent[EmbeddedStringDecoder.DecodeString("", 60445)] as PdfName;
        PdfDictionary Appearance1 = annot.Dictionary[EmbeddedStringDecoder.DecodeString("", 61416)] as PdfDictionary;

        if (ParentUID == null || Appearance1 == null)
            return;

        PdfDictionary Normal1 = Appearance1[EmbeddedStringDecoder.DecodeString("", 59866)] as PdfDictionary;

        if (Normal1 == null)
            return;

        PdfStream FormFieldRef = Normal1[ParentUID.GetValue()] as PdfStream;

        if (FormFieldRef == null)
            return;

        PdfDictionary DataFormField = FormFieldRef.Dictionary[EmbeddedStringDecoder.DecodeString("", 58765)] as PdfDictionary;
        StreamResources DataFormFields1;

        if (DataFormField == null)
        {
            DataFormFields1 = new StreamResources();
            FormFieldRef.Dictionary.Set(EmbeddedStringDecoder.DecodeString("", 58765), DataFormFields1.Dictionary);
        }
        else
        {
            DataFormFields1 = new StreamResources(DataFormField);
        }

        List<TextFragment> Fragments1 = new List<TextFragment>();
        TextExtractor.ExtractFragments(Fragments1, new float[] { 1, 0, 0, 1, 0, 0 }, FormFieldRef, DataFormFields1);

        if (Fragments1.Count <= 0)
            return;

        string res1 = TextExtractor.JoinFragments(Fragments1);

        // draw a text fragment
        System.Drawing.RectangleF rect1 = new System.Drawing.RectangleF(
            annot.Left + Fragments1[0].Position.X,
            annot.Top + Fragments1[0].Position.Y,
            annot.Width,
            annot.Height);

        Font2 font1 = CreateFont(Fragments1[0].Font, Fragments1[0].FontSize);

        TextFormat csf1 = new TextFormat();
        page.Canvas.DrawString(res1, font1, new SolidBrush(), rect1, csf1);
    }

    /// <summary>
    /// Works like FlattenEditBox, with two differences: the fallback text is centered, and the
    /// Font2 constructor in the loop has no try/catch, so a font it cannot build throws out of
    /// FlattenContent.
    /// </summary>
    private void FlattenComboBox(ComboBoxField annot, Page page)
    {
        string Text = annot.Text;

        if (annot.Font != null)
        {
            System.Drawing.RectangleF RectangleF = new System.Drawing.RectangleF(annot.Left, annot.Top, annot.Width, annot.Height);
            TextFormat StringFormat = new TextFormat();

            StringFormat.HorizontalAlign = HorizontalAlign.Center;
            StringFormat.VerticalAlign = VerticalAlign.Bottom;

            PdfDictionary annots = annot.Dictionary[EmbeddedStringDecoder.DecodeString("", 60840)] as PdfDictionary;

            if (annots != null)
            {
                PdfStream UID1 = annots[EmbeddedStringDecoder.DecodeString("", 59679)] as PdfStream;

                if (UID1 != null)
                {
                    // A missing entry is created empty and written back into the stream
                    // dictionary, as in the other flatten methods.
                    PdfDictionary DataFormField1 = UID1.Dictionary[EmbeddedStringDecoder.DecodeString("", 58014)] as PdfDictionary;
                    StreamResources DataFormFields2;

                    if (DataFormField1 == null)
                    {
                        DataFormFields2 = new StreamResources();
                        UID1.Dictionary.Set(EmbeddedStringDecoder.DecodeString("", 58014), DataFormFields2.Dictionary);
                    }
                    else
                    {
                        DataFormFields2 = new StreamResources(DataFormField1);
                    }

                    List<TextFragment> Fragments2 = new List<TextFragment>();
                    TextExtractor.ExtractFragments(Fragments2, new float[] { 1, 0, 0, 1, 0, 0 }, annots[EmbeddedStringDecoder.DecodeString("", 59679)], DataFormFields2);

                    Text = TextExtractor.JoinFragments(Fragments2);
                    StringFormat.HorizontalAlign = HorizontalAlign.Left;

                    for (int n = 0; n < Fragments2.Count; n++)
                    {
                        // draw the text fragment
                        Font2 rFont = new Font2(Fragments2[n].Font.Name, Fragments2[0].FontSize);
                        System.Drawing.RectangleF FragRectangleF = new System.Drawing.RectangleF(
                            RectangleF.X + Fragments2[n].Position.X,
                            RectangleF.Y,
                            RectangleF.Width,
                            RectangleF.Height - Fragments2[n].Position.Y);

                        page.Canvas.DrawString(
                            Fragments2[n].Text.ToString(),
                            rFont,
                            new SolidBrush(),
                            FragRectangleF,
                            StringFormat);
                    }

                    return;
                }
            }

            page.Canvas.DrawString(Text, annot.Font, new SolidBrush(), RectangleF, StringFormat);
        }
    }

    /// <summary>
    /// Builds the font by name with bold and italic. If the resulting Font2 reports a different
    /// name, it looks for an exactly equal, case-sensitive standard font enum name. When one
    /// matches, that standard font is used without bold or italic.
    /// </summary>
    private Font2 CreateFont(FontInfo fontInfo, float fontSize)
    {
        Font2 Font = new Font2(fontInfo.Name, fontSize, fontInfo.Bold, fontInfo.Italic, false, false);

        if (Font.Name != fontInfo.Name)
        {
            string[] StandardFontNames = Enum.GetNames(typeof(Bytescout.PDF.StandardFonts));
            foreach (string StdFontName in StandardFontNames)
            {
                if (StdFontName == fontInfo.Name)
                {
                    Bytescout.PDF.StandardFonts StdFont = (Bytescout.PDF.StandardFonts)Enum.Parse(typeof(Bytescout.PDF.StandardFonts), StdFontName);
                    Font = new Font2(StdFont, fontSize, false, false);
                    break;
                }
            }
        }

        return Font;
    }

    /// <summary>
    /// Destinations are checked first. Annotations are then visited from last to first, so RemoveAt
    /// never shifts an index still to be visited: with 3 annotations, removing index 2 leaves 0 and
    /// 1 where they were. Other annotation types stay on the page.
    /// </summary>
    public void FlattenContent()
    {
        ValidatePageDestinations();

        for (var iPage = 0; iPage < this._pageTree.Pages.Count; iPage++)
        {
            Page page = _pageTree.Pages[iPage];

            if (page.Annotations == null)
                continue;

            for (int iann = page.Annotations.Count - 1; iann >= 0; iann--)
            {
                if (page.Annotations[iann] is EditBoxField)
                {
                    FlattenEditBox(page.Annotations[iann] as EditBoxField, page);

                    page.Annotations.RemoveAt(iann);
                }
                else if (page.Annotations[iann] is CheckBoxField)
                {
                    FlattenCheckBox(page.Annotations[iann] as CheckBoxField, page);

                    page.Annotations.RemoveAt(iann);
                }
                else if (page.Annotations[iann] is ComboBoxField)
                {
                    FlattenComboBox(page.Annotations[iann] as ComboBoxField, page);

                    page.Annotations.RemoveAt(iann);
                }
            }
        }

        if (_pageTree.AcroForm == null)
            return;

        PdfDictionary FormDictionary = _pageTree.AcroForm.GetDictionary();
        PdfArray PageList = FormDictionary[EmbeddedStringDecoder.DecodeString("", 58029)] as PdfArray;

        if (PageList == null)
            return;

        // Walks the form's array backwards for the same reason. An entry is removed only when two
        // name entries equal fixed values and a third equals one of two values.
        for (int index = PageList.Count - 1; index >= 0; index--)
        {
            PdfDictionary CatalogPage = PageList[index] as PdfDictionary;

            if (CatalogPage == null)
                continue;

            PdfName Type = CatalogPage[EmbeddedStringDecoder.DecodeString("", 57922)] as PdfName;
            if (Type == null || Type.GetValue() != EmbeddedStringDecoder.DecodeString("", 58562))
                continue;

            PdfName PageName = CatalogPage[EmbeddedStringDecoder.DecodeString("", 57423)] as PdfName;
            if (PageName == null || PageName.GetValue() != EmbeddedStringDecoder.DecodeString("", 62813))
                continue;

            PdfName Subtype = CatalogPage[EmbeddedStringDecoder.DecodeString("", 60132)] as PdfName;
            if (Subtype == null)
                continue;

            if (Subtype.GetValue() != EmbeddedStringDecoder.DecodeString("", 60133) && Subtype.GetValue() != EmbeddedStringDecoder.DecodeString("", 59952))
                continue;

            ((PdfArray)FormDictionary[EmbeddedStringDecoder.DecodeString("", 58029)]).RemoveAt(index);
        }
    }

    /// <summary>
    /// Each call replaces _loader and _textBoxName, so only the last text box added reaches the
    /// writer through FindTextBoxObjectNumber and SecureLoader. The field is always added to the
    /// first page, so the document needs at least one page.
    /// </summary>
    public void AddTextBox(string text, string options)
    {
        this._loader = new SecureFileLoader(text, options);
        this._textBoxName = EmbeddedStringDecoder.DecodeString("", 58075);

        AppearanceBuilder appearance = new AppearanceBuilder(this._loader);

        TextBoxField textBox = new TextBoxField(this._textBoxName, appearance.Build());
        this.Pages[0].Annotations.Add(textBox);
    }

    /// <summary>
    /// The same as the short overload, but with explicit bounds, font and colours; each overload
    /// uses its own fixed name constant.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public void AddTextBox(string text, string options, RectangleF bounds, string fontName, string textColor, string borderColor)
    {
        this._loader = new SecureFileLoader(text, options);
        this._textBoxName = EmbeddedStringDecoder.DecodeString("", 60834);

        AppearanceBuilder Font = new AppearanceBuilder(this._loader, fontName, textColor, borderColor);

        TextBoxField Button = new TextBoxField(bounds.Left, bounds.Top, bounds.Width, bounds.Height, this._textBoxName, Font.Build(), fontName, textColor, borderColor);
        this.Pages[0].Annotations.Add(Button);
    }

    public void AddTextBox(string text, string options, float left, float top,
                                  float width, float height, string fontName, string textColor, string borderColor)
    {
        this._loader = new SecureFileLoader(text, options);
        this._textBoxName = EmbeddedStringDecoder.DecodeString("", 60632);

        AppearanceBuilder Font = new AppearanceBuilder(this._loader, fontName, textColor, borderColor);

        TextBoxField Button = new TextBoxField(left, top, width, height, this._textBoxName, Font.Build(), fontName, textColor, borderColor);
        this.Pages[0].Annotations.Add(Button);
    }

    /// <summary>
    /// Starts at index 1 because entry 0 is the free-list head added in CreateWriter. It returns
    /// the object number of the nested dictionary of the first entry whose subtype and string name
    /// match _textBoxName, and -1 when no entry matches.
    /// </summary>
    private int FindTextBoxObjectNumber(LoadContext context)
    {
        for (int i = 1; i < context.Entries.Count; i++)
        {
            PdfDictionary XObject = context.Entries[i].Value as PdfDictionary,
                Reference = null;
            PdfName Subtype = null;
            PdfString Name = null;

            if (XObject == null)
                continue;

            if ((Subtype = XObject[EmbeddedStringDecoder.DecodeString("", 58766)] as PdfName) == null || Subtype.GetValue() != EmbeddedStringDecoder.DecodeString("", 62637))
                continue;

            if ((Name = XObject[EmbeddedStringDecoder.DecodeString("", 61840)] as PdfString) == null || Name.GetValue() != this._textBoxName)
                continue;

            if ((Reference = XObject[EmbeddedStringDecoder.DecodeString("", 58386)] as PdfDictionary) == null)
                continue;

            return Reference.ObjectNumber;
        }

        return -1;
    }

    /// <summary>
    /// The order matters here. The registry is reset and destinations are checked before
    /// registration, so link targets point at this document's pages. The page count is updated
    /// before the page tree is registered. The input file is closed only after everything is
    /// registered in the new context.
    /// </summary>
    private PdfWriter CreateWriter()
    {
        ResourceRegistry.Reset();
        ValidateDestinations();

        _pageTree.UpdatePageCount(Pages.Count);

        LoadContext context = new LoadContext();
        // Object 0 with generation 65535 is the head of the free list in the PDF cross-reference
        // table.
        context.Entries.Add(new XRefEntry(0, 65535));

        _catalog.GetDictionary().Register(context);
        _pageTree.GetDictionary().Register(context);

        context.SetCatalog(_catalog.GetDictionary());
        context.SetPageTree(_pageTree.GetDictionary());
        context.SetLayout(_layout);

        _inputStream?.Dispose();
        _inputStream = null;

        return new PdfWriter(context, this._renderMode) { TextBoxObjectNumber = FindTextBoxObjectNumber(context), SecureLoader = this._loader };
    }

    /// <summary>
    /// The template is passed to Parse. The catalog, page tree and layout are then rebuilt from the
    /// parsed context, which is also kept in Context.
    /// </summary>
    void LoadFrom(PdfReader doc, string templateXml)
    {
        doc.Parse(templateXml);
        LoadContext p = doc.GetContext();

        CreateCatalog(p.GetCatalog());
        CreatePageTree(p.GetPageTree());
        CreateLayout(p.LayoutInfo);

        Context = p;
    }

    private void CreateCatalog(PdfDictionary dictionary)
    {
        _catalog = (dictionary != null) ? new PdfCatalog(dictionary) : new PdfCatalog();
    }

    private void CreatePageTree(PdfDictionary dictionary)
    {
        _pageTree = (dictionary != null) ? new PageTree(dictionary) : new PageTree();
    }

    private string GetProducer()
    {
        string producer = "",
            version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        {
            System.Object[] Attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (Attributes.Length > 0)
            {
                producer += ((AssemblyProductAttribute)Attributes[0]).Product;
            }
            else
            {
                producer += "PDF Studio";
            }
        }

        version = version.Substring(0, version.LastIndexOf('.'));

        return producer + version;
    }

    /// <summary>
    /// Always makes a new layout. The name, mode, options and viewer preferences are copied only
    /// when parsed layout information exists.
    /// </summary>
    private void CreateLayout(LayoutInfo layoutInfo)
    {
        _layout = new PageLayout2();

        if (layoutInfo != null)
        {
            this._layout.Name = layoutInfo.Name;
            _layout.Mode = layoutInfo.Mode;
            _layout.Options = layoutInfo.GetOptions();
            this._layout.SetViewerPreferences(layoutInfo.ViewerPreferences);
        }
    }

    private void DrawLicenseNotice(bool remove)
    {
        string LicenseString = "";
        if (string.IsNullOrEmpty(LicenseString))
            return;

        Font2 LicenseFont = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 10);
        Brush Brush = new SolidBrush(new RgbColor(0, 0, 255));
        for (int i = 0; i < Pages.Count; i++)
        {
            Page page = Pages[i];
            page.Canvas.ResetTransform();
            page.Canvas.SaveGraphicsState();
            float iy;
            if (page.Orientation == Orientation.Rotate0 || page.Orientation == Orientation.Rotate180)
            {
                iy = page.Height - 2.5f * LicenseFont.GetHeight();
            }
            else
            {
                iy = page.Width - 2.5f * LicenseFont.GetHeight();
            }

            switch (page.Orientation)
            {
                case Orientation.Rotate90:
                    page.Canvas.RotateTransform(-90);
                    page.Canvas.TranslateTransform(-page.Height, 0);
                    break;
                case Orientation.Rotate180:
                    page.Canvas.RotateTransform(180);
                    page.Canvas.TranslateTransform(-page.Width, -page.Height);
                    break;
                case Orientation.Rotate270:
                    page.Canvas.RotateTransform(-270);
                    page.Canvas.TranslateTransform(0, -page.Width);
                    break;
            }

            page.Canvas.DrawString(LicenseString, LicenseFont, Brush, 5, iy);
        }
    }

    /// <summary>
    /// For each page, that page's own stamps are drawn first, then the document-wide Images.
    /// </summary>
    private void DrawStamps()
    {
        for (int i = 0; i < Pages.Count; i++)
        {
            Page page = Pages[i];
            ImageList documentImages = Images;

            DrawStamps(page, page.Images);
            DrawStamps(page, documentImages);
        }
    }

    /// <summary>
    /// Only TextStamp items are drawn; any other item is skipped. Custom uses the stamp's font,
    /// angle and X,Y. Tiled computes a grid. Every other placement gets a fitted font size, origin
    /// and angle from CalculateStampLayout.
    /// </summary>
    private void DrawStamps(Page page, ImageList images)
    {
        foreach (StampItem item in images)
        {
            TextStamp stamp = item as TextStamp;

            if (stamp == null)
                continue;

            Canvas g = page.Canvas;

            Font2 font;
            float angle;
            PointF origin;
            int rows = 1;
            int columns = 1;
            float stepX = 0;
            float stepY = 0;

            if (stamp.Placement == StampPlacement.Custom)
            {
                font = stamp.Font;
                angle = stamp.Angle;
                origin = new PointF(stamp.X, stamp.Y);
            }
            else if (stamp.Placement == StampPlacement.Tiled)
            {
                font = stamp.Font;
                angle = stamp.Angle;
                CalculateTiledLayout(page, stamp.Text, stamp.Font, stamp.Angle, out rows, out columns, out origin, out stepX, out stepY);
            }
            else
            {
                float fontSize;
                CalculateStampLayout(page, stamp.Text, stamp.Font, stamp.Placement, out fontSize, out origin, out angle);
                font = new Font2(stamp.Font.Name, fontSize, stamp.Font.Bold, stamp.Font.Italic, stamp.Font.Underline, stamp.Font.Strikeout);
            }

            for (int row = 0; row < rows; row++)
            for (int column = 0; column < columns; column++)
            {
                // Each cell saves and restores the graphics state, so one cell's translation and
                // rotation never add up with the next.
                g.SaveGraphicsState();

                // The translation, including the row and column steps, is applied only when the
                // origin is farther than float.Epsilon from zero on some axis.
                if (Math.Abs(origin.X) > float.Epsilon
                    || Math.Abs(origin.Y) > float.Epsilon)
                {
                    g.TranslateTransform(origin.X + stepX * column, origin.Y + stepY * row);
                }

                if (Math.Abs(angle) > float.Epsilon)
                {
                    g.RotateTransform(angle);
                }

                TextFormat StringFormat = new TextFormat()
                {
                    HorizontalAlign = HorizontalAlign.Center,
                    VerticalAlign = VerticalAlign.Center
                };

                // Text is drawn at (0,0) in the moved and rotated space, centered both ways. When
                // the stamp has a Pen, the outlined overload is used.
                if (stamp.Pen != null)
                {
                    g.DrawString(
                        stamp.Text,
                        font,
                        stamp.Brush,
                        stamp.Pen,
                        0,
                        0,
                        StringFormat);
                }
                else
                {
                    g.DrawString(
                        stamp.Text,
                        font,
                        stamp.Brush,
                        0,
                        0,
                        StringFormat);
                }

                g.RestoreGraphicsState();
            }
        }
    }

    /// <summary>
    /// The usable area is the page less 10 on each side, with 3% of that width taken off across
    /// both horizontal edges. On a 612 by 792 page, the width is 592, the margin 17.76, and the
    /// area is 574.24 by 772 starting at (18.88, 10).
    /// </summary>
    private void CalculateStampLayout(Page page, string text, Font2 font, StampPlacement placement, out float fontSize, out PointF origin, out float angle)
    {
        float width = page.Width - 20,
            height = page.Height - 20;

        switch (placement)
        {
            // Custom and Tiled are laid out by DrawStamps itself, so receiving them here throws.
            case StampPlacement.Custom:
            case StampPlacement.Tiled:
                throw new ArgumentException();
            case StampPlacement.TopLeft:
            case StampPlacement.BottomLeft:
            case StampPlacement.Center:
                angle = 0;
                break;
            case StampPlacement.Vertical:
                angle = 90;
                break;
            case StampPlacement.VerticalReversed:
                angle = -90;
                break;
            case StampPlacement.Diagonal:
                // Dividing by pi/180 turns radians into degrees. For the 592 by 772 area,
                // atan2(772, 592) gives about 52.5 degrees, the slope of the page diagonal.
                angle = (float)(Math.Atan2(height, width) / 0.017453292519943295);
                break;
            case StampPlacement.DiagonalReversed:
                angle = -(float)(Math.Atan2(height, width) / 0.017453292519943295);
                break;
            default:
                throw new ArgumentOutOfRangeException(EmbeddedStringDecoder.DecodeString("", 58150), placement, null);
        }

        float margin = width * 0.03f;

        RectangleF area = new RectangleF(10 + margin / 2, 10, width - margin, height);
        Font2 TempFont = new Font2(font.Name, 9, font.Bold, font.Italic, font.Underline, font.Strikeout);
        SizeF textSize = page.Canvas.MeasureString(text, TempFont);

        // The text is measured at 9 points and scaled so its longer side fills the area. Text 90
        // wide at 9 points gives 9 * 574.24 / 90, about 57.4.
        if (textSize.Width > textSize.Height)
            fontSize = 9 * area.Width / textSize.Width;
        else
            fontSize = 9 * area.Height / textSize.Height;

        // The size is then kept at 1 or more, and at most the smaller side of the area.
        if (fontSize < 1)
            fontSize = 1;

        fontSize = Math.Min(fontSize, Math.Min(area.Height, area.Width));

        Font2 scaledFont = new Font2(font.Name, fontSize, font.Bold, font.Italic, font.Underline, font.Strikeout);
        textSize = page.Canvas.MeasureString(text, scaledFont);

        RectangleF textRect = new RectangleF(
            area.Left + area.Width / 2 - textSize.Width / 2,
            area.Top + area.Height / 2 - textSize.Height / 2,
            textSize.Width, textSize.Height);

        // TopLeft and BottomLeft move the centered rectangle to the left edge and to the top or
        // bottom edge of the area.
        if (placement == StampPlacement.TopLeft) // position
        {
            textRect.X = area.Left;
            textRect.Y = area.Top;
        }
        else if (placement == StampPlacement.BottomLeft) // position
        {
            textRect.X = area.Left;
            textRect.Y = area.Bottom - textRect.Height;
        }

        PointF[] corners =
        {
            new PointF(textRect.Left, textRect.Top),
            new PointF(textRect.Right, textRect.Top),
            new PointF(textRect.Right, textRect.Bottom),
            new PointF(textRect.Left, textRect.Bottom)
        };

        // The corners are rotated about the area center, not the text center. The rotated first
        // corner becomes the drawing origin.
        if (Math.Abs(angle) > 0.0f)
        {
            System.Drawing.Drawing2D.Matrix rotation = new System.Drawing.Drawing2D.Matrix();
            rotation.RotateAt(angle, new PointF(area.X + area.Width / 2, area.Y + area.Height / 2));
            rotation.TransformPoints(corners);
        }

        origin = corners[0];
    }

    /// <summary>
    /// The text is measured at the stamp's own font. Its rectangle is rotated about its center, and
    /// the bounding box of the rotated corners sets the cell size. Path types 0 then 1,1,1 make one
    /// figure of a start point and three lines.
    /// </summary>
    private void CalculateTiledLayout(Page page, string text, Font2 font, float angle, out int rows, out int columns, out PointF origin, out float stepX, out float stepY)
    {
        SizeF textSize = page.Canvas.MeasureString(text, font);
        float left = 0, top = 0;
        RectangleF bounds = new RectangleF(left, top,
            textSize.Width,
            textSize.Height);

        PointF[] corners =
        {
            new PointF(bounds.Left, bounds.Top),
            new PointF(bounds.Right, bounds.Top),
            new PointF(bounds.Right, bounds.Bottom),
            new PointF(bounds.Left, bounds.Bottom)
        };

        if (Math.Abs(angle) > 0.0f)
        {
            System.Drawing.Drawing2D.Matrix rotation = new System.Drawing.Drawing2D.Matrix();
            rotation.RotateAt(angle, new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
            rotation.TransformPoints(corners);

            using (GraphicsPath path = new GraphicsPath(corners, new byte[] { 0, 1, 1, 1 }))
            {
                bounds = path.GetBounds();
            }
        }

        // The rotated first corner, moved in by 10, starts the grid. When rotated, it is also
        // shifted down by half the bounding height less half the text height.
        origin = new PointF(10 + corners[0].X, 10 + corners[0].Y);
        origin.Y += bounds.Height / 2 - (Math.Abs(angle) > 0.0f ? textSize.Height / 2 : 0);
        // Columns are the number of cells of bounds width plus 10 that fit in the page width less
        // 10, never fewer than 1. Width 612 with bounds 190 gives 602 / 200, so 3 columns, a
        // margin of (602 - 600) / 4 = 0.5 and a step of 200.5.
        columns = Math.Max(1, (int)((page.Width - 10) / (bounds.Width + 10)));
        rows = Math.Max(1, (int)((page.Height - 10) / (bounds.Height + 10)));
        // The leftover space is split into columns + 1 gaps. This margin is negative when one cell
        // does not fit: bounds 700 gives (602 - 710) / 2 = -54.
        var marginX = (page.Width - 10 - (bounds.Width + 10) * columns) / (columns + 1);
        stepX = marginX + bounds.Width + 10;
        var marginY = (page.Height - 10 - (bounds.Height + 10) * rows) / (rows + 1);
        stepY = marginY + bounds.Height + 10;
        origin.X += marginX;
        origin.Y += marginY;
    }

    /// <summary>
    /// Page links and actions are checked before outlines. Both rewrite destination arrays in
    /// place.
    /// </summary>
    private void ValidateDestinations()
    {
        ValidatePageDestinations();
        ValidateOutlineDestinations();
    }

    /// <summary>
    /// Annotations are checked only when the page dictionary has that entry. Open and close actions
    /// are checked on every page.
    /// </summary>
    private void ValidatePageDestinations()
    {
        for (int i = 0; i < Pages.Count; i++)
        {
            PdfObject annots = Pages[i].GetDictionary()[EmbeddedStringDecoder.DecodeString("", 60284)];

            if (annots != null)
            {
                AnnotationCollection annotations = Pages[i].Annotations;

                for (int j = 0; j < annotations.Count; j++)
                    ValidateAnnotation(annotations[j]);
            }

            ValidateAction(Pages[i].OpenAction);
            ValidateAction(Pages[i].CloseAction);
        }
    }

    /// <summary>
    /// Links have their destination and action checked. Form fields have their fifteen event
    /// actions checked. Other annotation types are left as they are.
    /// </summary>
    private void ValidateAnnotation(Annotation annotation)
    {
        LinkAnnotation link = annotation as LinkAnnotation;

        if (link != null)
        {
            ValidateDestination(link.Destination);
            ValidateAction(link.Action);
            return;
        }

        FormField field = annotation as FormField;

        if (field == null)
            return;

        ValidateAction(field.OnActivate);
        ValidateAction(field.KeystrokeAction);
        ValidateAction(field.FormatAction);
        ValidateAction(field.CalculateAction);
        ValidateAction(field.OnBlur);
        ValidateAction(field.OnMouseDown);
        ValidateAction(field.OnMouseEnter);
        ValidateAction(field.OnMouseExit);
        ValidateAction(field.OnMouseUp);
        ValidateAction(field.ValidateAction);
        ValidateAction(field.OnPageClose);
        ValidateAction(field.OnPageInvisible);
        ValidateAction(field.OnPageOpen);
        ValidateAction(field.OnPageVisible);
        ValidateAction(field.OnFocus);
    }

    /// <summary>
    /// A GoTo action's destination is checked. Chained actions are followed recursively, but only
    /// when the action dictionary has the chain entry.
    /// </summary>
    private void ValidateAction(PdfAction action)
    {
        if (action == null)
            return;

        GoToAction goTo = action as GoToAction;

        if (goTo != null)
            ValidateDestination(goTo.Destination);

        if (action.GetDictionary()[EmbeddedStringDecoder.DecodeString("", 63154)] != null)
        {
            for (int i = 0; i < action.NextActions.Count; i++)
                ValidateAction(action.NextActions[i]);
        }
    }

    /// <summary>
    /// Element 0 of the destination array is the target page, and it is replaced in place. A
    /// missing page becomes null. A page whose parent is this document's page root is kept only if
    /// FindPage finds it. A page from any other tree is replaced by this document's page at the
    /// same index, or by null; a target at index 2 of another document becomes this document's page
    /// 2.
    /// </summary>
    private void ValidateDestination(Destination destination)
    {
        if (destination == null)
            return;

        if (destination.Page == null)
        {
            PdfArray emptyTarget = destination.GetArray();
            emptyTarget.RemoveAt(0);
            emptyTarget.Insert(0, new PdfNull());
            return;
        }

        PdfObject parent = destination.Page.GetDictionary()[EmbeddedStringDecoder.DecodeString("", 60532)];
        PdfDictionary pagesRoot = Pages.GetDictionary();

        // ReferenceEquals requires the very same dictionary instance, not one with equal contents.
        if (ReferenceEquals(parent, pagesRoot))
        {
            if (Pages.FindPage(destination.Page.GetDictionary()) == null)
            {
                PdfArray missingTarget = destination.GetArray();
                missingTarget.RemoveAt(0);
                missingTarget.Insert(0, new PdfNull());
            }

            return;
        }

        PdfArray target = destination.GetArray();
        target.RemoveAt(0);
        Page page = Pages.FindPage(destination.Page.Index);

        if (page == null)
            target.Insert(0, new PdfNull());
        else
            target.Insert(0, page.GetDictionary());
    }

    /// <summary>
    /// Nothing is checked unless the page tree dictionary has the outline entry. Each outline and
    /// all its children are then walked recursively.
    /// </summary>
    private void ValidateOutlineDestinations()
    {
        PdfObject outlines = _pageTree.GetDictionary()[EmbeddedStringDecoder.DecodeString("", 58495)];

        if (outlines == null)
            return;

        for (int i = 0; i < Outlines.Count; i++)
            ValidateOutline(Outlines[i]);
    }

    private void ValidateOutline(Outline outline)
    {
        ValidateDestination(outline.Destination);
        ValidateAction(outline.Action);

        for (int i = 0; i < outline.Children.Count; i++)
            ValidateOutline(outline.Children[i]);
    }

    /// <summary>
    /// The start index must be a valid page even when the count is 0. A count of 0 gives a document
    /// with no pages. With 5 pages, index 4 and count 1 is accepted, while index 4 and count 2
    /// throws.
    /// </summary>
    private Document ExtractPages(int pageIndex, int pageCount)
    {
        if (pageIndex < 0)
            throw new ArgumentOutOfRangeException(EmbeddedStringDecoder.DecodeString("", 60946));

        if (pageIndex >= Pages.Count)
            throw new ArgumentOutOfRangeException(EmbeddedStringDecoder.DecodeString("", 60946));

        if (pageCount < 0)
            throw new ArgumentOutOfRangeException(EmbeddedStringDecoder.DecodeString("", 59707));

        if (pageIndex + pageCount > Pages.Count)
            throw new ArgumentOutOfRangeException(EmbeddedStringDecoder.DecodeString("", 59707));

        Document document = new Document();

        for (int i = pageIndex; i - pageIndex < pageCount; i++)
            document.Pages.Add(Pages[i]);

        // Clearing before CopyFrom means no entry set by the new Document's constructor is kept
        // unless the source catalog supplies it too.
        document.Catalog.GetDictionary().Clear();

        document.Catalog.GetDictionary().CopyFrom(Catalog.GetDictionary());

        return document;
    }
}
