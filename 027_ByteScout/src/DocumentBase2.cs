/*
 * Loads a file or a readable, seekable stream into a PdfDocument, reports loading progress and
 * parser messages through events, and answers page count, size and link queries through the
 * abstract Pages2 collection. Load(string) opens the file and passes it to Load(Stream), which
 * validates it and calls Load(Stream, bool); when the parsed document's becg flag is set, the
 * input is reopened as a Document, saved to a MemoryStream and parsed again, with one retry if a
 * Retrying handler is attached. Start releases the parsed document and the source stream and
 * clears both stored regions; Dispose and the load methods call it. RenderPage and ApplyPageLayout
 * share contentBounds, set by DrawRegion, and cache the last page, bounds and layout mode so a
 * page is laid out again only when one of them changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Threading;
using System.Linq;
using System.IO.Compression;

internal abstract class DocumentBase2 : IOcrDocument, IDisposable, IDrawingSurface, ITextHolder {
    
    /// <summary>
    /// Handlers may set cancel to true; OnProgress passes the flag back by ref, and Load throws egi
    /// if it is set after the first report.
    /// </summary>
    public delegate void ProgressHandler(object sender, DirectionKind loadingStep, double progress, ref bool cancel);
    public delegate void CancelableTextHandler(object sender, string message, ref bool abort);
    
    /// <summary>
    /// Layout mode used by the last ApplyPageLayout call; compared with LayoutMode2 to decide
    /// whether to lay the page out again.
    /// </summary>
    private VisibilityState appliedLayoutMode;
    private DocumentBase2.ProgressHandler progressHandler;
    private VisibilityState layoutMode;
    internal bool IsModified;

    private System.EventHandler retryingHandler;
    /// <summary>
    /// Region set by DrawRegion and cleared by Reset and Start; Empty means the whole page, and
    /// RenderPage passes it to ApplyPageLayout.
    /// </summary>
    internal RectangleF contentBounds = RectangleF.Empty;
    private string tag;
    /// <summary>
    /// Bounds recorded by the last ApplyPageLayout call; Start resets them to Empty so the next
    /// render sees a change.
    /// </summary>
    private RectangleF appliedBounds = RectangleF.Empty;
    private DocumentBase2.CancelableTextHandler textRequestedHandler;
    /// <summary>
    /// Null before a load and after Start; most page queries throw OcrException while it is null.
    /// </summary>
    internal PdfDocument currentDocument;
    /// <summary>
    /// Holds the benx of the last page laid out; -1 until ApplyPageLayout first stores one, and a
    /// mismatch forces layout again.
    /// </summary>
    private int lastPageNumber = -1;
    private string title;
    private string subtitle;
    /// <summary>
    /// File stream opened by Load(string); this class disposes it in Start.
    /// </summary>
    private Stream sourceStream;
    private string caption = string.Empty;
    /// <summary>
    /// Fit sets Pages2.OwnsItems to true only when this is Exclusive.
    /// </summary>
    private SelectionMode fitMode = SelectionMode.Shared;
    
    private LicenseManager context = new LicenseManager();

    /// <summary>
    /// Backs CheckPermissions; while true, Load throws egf when the parsed document's bebt flag is
    /// false.
    /// </summary>
    private bool showProgress = true;
    private ImageFormats host;

    internal LicenseManager Context
    {
        get
        {
            return context;
        }
        
        set
        {
            context = value;
        }
    }

    /// <summary>
    /// Each accessor reads the delegate, builds the combined or reduced delegate and publishes it
    /// with CompareExchange, retrying if another thread changed the field in between, so concurrent
    /// subscriptions are not lost and no lock is needed.
    /// </summary>
    public event DocumentBase2.ProgressHandler Progress2
    {
      add
      {
        DocumentBase2.ProgressHandler a = progressHandler;
        DocumentBase2.ProgressHandler b;
        do {
          b = a;
          a = System.Threading.Interlocked.CompareExchange<DocumentBase2.ProgressHandler>(ref progressHandler, (DocumentBase2.ProgressHandler) System.Delegate.Combine((System.Delegate) b, (System.Delegate) value), b);
        }
        while (a != b);
      }
      remove
      {
        DocumentBase2.ProgressHandler a = progressHandler;
        DocumentBase2.ProgressHandler b;
        do {
          b = a;
          a = System.Threading.Interlocked.CompareExchange<DocumentBase2.ProgressHandler>(ref progressHandler, (DocumentBase2.ProgressHandler) System.Delegate.Remove((System.Delegate) b, (System.Delegate) value), b);
        }
        while (a != b);
      }
    }

    /// <summary>
    /// Same lock-free CompareExchange loop as Progress2.
    /// </summary>
    public event DocumentBase2.CancelableTextHandler TextRequested
    {
      add
      {
        DocumentBase2.CancelableTextHandler a = textRequestedHandler;
        DocumentBase2.CancelableTextHandler b;
        do {
          b = a;
          a = System.Threading.Interlocked.CompareExchange<DocumentBase2.CancelableTextHandler>(ref textRequestedHandler, (DocumentBase2.CancelableTextHandler) System.Delegate.Combine((System.Delegate) b, (System.Delegate) value), b);
        }
        while (a != b);
      }
      remove
      {
        DocumentBase2.CancelableTextHandler a = textRequestedHandler;
        DocumentBase2.CancelableTextHandler b;
        do {
          b = a;
          a = System.Threading.Interlocked.CompareExchange<DocumentBase2.CancelableTextHandler>(ref textRequestedHandler, (DocumentBase2.CancelableTextHandler) System.Delegate.Remove((System.Delegate) b, (System.Delegate) value), b);
        }
        while (a != b);
      }
    }

    internal abstract DisposableList<HtmlPageConverter> Pages2
    {
      get;
    }

    /// <summary>
    /// Returns sourceStream before a document is parsed and the parsed document's advz afterwards.
    /// </summary>
    internal Stream ActiveStream
    {
      get
      {
        if (currentDocument == null)
          return sourceStream;
        else
          return currentDocument.advz;
      }
    }

    /// <summary>
    /// Same lock-free CompareExchange loop as Progress2; Load raises this only before retrying a
    /// failed Document construction.
    /// </summary>
    public event EventHandler Retrying
    {
      add
      {
        EventHandler a = retryingHandler;
        EventHandler b;
        do {
          b = a;
          a = System.Threading.Interlocked.CompareExchange<EventHandler>(ref retryingHandler, (EventHandler) System.Delegate.Combine((System.Delegate) b, (System.Delegate) value), b);
        }
        while (a != b);
      }
      remove
      {
        EventHandler a = retryingHandler;
        EventHandler b;
        do {
          b = a;
          a = System.Threading.Interlocked.CompareExchange<EventHandler>(ref retryingHandler, (EventHandler) System.Delegate.Remove((System.Delegate) b, (System.Delegate) value), b);
        }
        while (a != b);
      }
    }

    public
    string Title2
    {
      get
      {
        return title;
      }
      
      // Context.Initialize receives both values on every set, so the current subtitle is passed
      // along.
      set
      {
        title = value;
        Context.Initialize(title, subtitle);
      }
    }

    public
    string Subtitle2
    {
      get
      {
        return subtitle;
      }
      
      // Passes the current title along with the new subtitle to Context.Initialize.
      set
      {
        subtitle = value;
        Context.Initialize(title, subtitle);
      }
    }

    public
    string Caption
    {
      get
      {
        return caption;
      }
      
      // A null value is stored as an empty string, so the Document constructor in Load never
      // receives null here.
      set
      {
        caption = value;
        if (caption == null)
          caption = string.Empty;
      }
    }

    public
    string Version
    {
      get
      {
        return Assembly.GetExecutingAssembly().GetName().Version.ToString();
      }
    }

    public
    TrialInfo Info
    {
      get
      {
        return Context.GetTrialInfo();
      }
    }

    public
    bool IsLoaded
    {
      // Forwards to Cancel, so it throws OcrException when no document is loaded instead of
      // returning false.
      get
      {
        return Cancel();
      }
    }

    public
    SelectionMode Fit
    {
      get
      {
        return fitMode;
      }
      
      // The mode is stored even when Pages2 is null; OwnsItems is only updated when the collection
      // exists.
      set
      {
        fitMode = value;
        if (Pages2 == null)
          return;
        Pages2.OwnsItems = fitMode == SelectionMode.Exclusive;
      }
    }

    public
    string Tag
    {
      get
      {
        return tag;
      }
      
      set
      {
        tag = value;
      }
    }

    public
    bool HasStream
    {
      // Unlike ActiveStream, this ignores sourceStream and is false when no document is loaded or
      // its advz is null.
      get
      {
        if (currentDocument != null)
          return currentDocument.advz != null;
        else
          return false;
      }
    }

    public
    ImageFormats Host
    {
      get
      {
        return this.host;
      }
      private set
      {
        this.host = value;
      }
    }

    public
      bool CheckPermissions
      {
          get
          {
              return this.showProgress;
          }

          set
          {
              this.showProgress = value;
          }
      }
    public 
      VisibilityState LayoutMode2
    {
      get
      {
        return layoutMode;
      }
      
      set
      {
        this.layoutMode = value;
      }
    }

    /// <summary>
    /// Title and subtitle are still null here, so Context is first initialized with two nulls.
    /// </summary>
    protected DocumentBase2()
    {
        Host = new ImageFormats(this);
        Context.Initialize(title, subtitle);
    }

    /// <summary>
    /// The setters reinitialize Context, so it ends up initialized three times, the last with both
    /// given values.
    /// </summary>
    protected DocumentBase2(string title, string subtitle) : this() {
        Title2 = title;
        Subtitle2 = subtitle;
    }

    /// <summary>
    /// Only releases resources through Start; nothing stops the instance from loading again
    /// afterwards.
    /// </summary>
    public void Dispose()
    {
      Start();
    }

    virtual public void Start()
    {
      // The read and write callbacks are detached before disposal so the parsed document no longer
      // calls back into this instance.
      if (currentDocument != null)
      {
        currentDocument.adwg = (PdfDocument.ReadCallback) null;
        currentDocument.adwi = (PdfDocument.WriteCallback) null;
        currentDocument.Dispose();
        currentDocument = (PdfDocument) null;
      }
      if (sourceStream != null)
      {
        sourceStream.Dispose();
        sourceStream = (Stream) null;
      }
      contentBounds = RectangleF.Empty;
      appliedBounds = RectangleF.Empty;
    }

    /// <summary>
    /// The file stream is stored in sourceStream before the stream overload runs, so Load(Stream,
    /// bool) sees the same stream and keeps it; OcrException passes through unchanged and any other
    /// exception is wrapped in an OcrException with the original as inner exception.
    /// </summary>
    virtual public void Load(string filepath)
    {
      Start();
      try
      {
        FileStream fileStream = File.OpenRead(filepath);
        sourceStream = (Stream) fileStream;
        Load((Stream) fileStream);
        currentDocument.beax = filepath;
      }
      catch (OcrException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new OcrException(EmbeddedStringDecoder.DecodeString("ɒəըɫȹ𗞵ٻ줽윿웁ࠃ㹅欇⍉찋쩍▏퍑뱓뭕᝗✙캛ⱝ", 60603) + ex.Message, ex);
      }
    }

    /// <summary>
    /// Null, unreadable, unseekable or empty input is rejected because the reload path rewinds the
    /// stream to position 0.
    /// </summary>
    virtual public void Load(Stream input)
    {
      if (input == null || !input.CanRead || !input.CanSeek || input.Length == 0L)
        throw new ArgumentException(EmbeddedStringDecoder.DecodeString("ᐑɓᓕɗ᱙ʛᕝɟᙟʡᝡᩣƥAd‧Ξ⥧敩杫橭敯浱湳⁵ⱷ쉻쥽", 58279));
      Load(input, false);
    }

    virtual internal void Load(Stream input, bool skipIfNeeded)
    {
      // Start runs only when a different stream is held, so the file stream set by Load(string)
      // survives.
      Stream stream = sourceStream;
      if (stream != null && !(stream == input))
        Start();
      try
      {
        bool cancel = false;
        // Initial progress of 1 lets a handler cancel before any parsing starts.
        OnProgress(DirectionKind.Forward, 1.0, ref cancel);
        if (cancel)
          throw new egi();
        currentDocument = new PdfDocument();
        // Parser progress goes to Progress2 and parser messages to TextRequested through these
        // callbacks.
        currentDocument.adwg = new PdfDocument.ReadCallback(OnReadProgress);
        currentDocument.adwi = new PdfDocument.WriteCallback(OnWriteMessage);
        currentDocument.adyr(input, skipIfNeeded);
        // When becg is set, the input is converted through Document and the result parsed again.
        if (currentDocument.becg)
        {
          if (skipIfNeeded)
          {
            currentDocument.bebe = false;
            currentDocument.adxb(FontWarnings.aerh);
          }
          if (CheckPermissions && !currentDocument.bebt)
            throw new egf(EmbeddedStringDecoder.DecodeString("", 57814));
          Document document = (Document) null;
          try
          {
            // The first parse has moved the stream, so it is rewound before Document reads it.
            input.Position = 0L;
            document = new Document(input, Caption);
          }
          catch (dtw)
          {
            string moreInfo = EmbeddedStringDecoder.DecodeString("", 62997);
            // One retry happens only if a Retrying handler is attached; a second dtw, or none
            // attached, ends in egg.
            if (this.retryingHandler != null)
            {
              this.retryingHandler((object) this, EventArgs.Empty);
              input.Position = 0L;
              if (document != null)
              {
                document.Dispose();
              }
              try
              {
                document = new Document(input, Caption);
              }
              catch (dtw)
              {
                throw new egg(moreInfo);
              }
            }
            else
              throw new egg(moreInfo);
          }
          // Layout is set to eda.Default before the document is saved into memory.
          document.Layout.bgkg = eda.Default;
          MemoryStream memoryStream = new MemoryStream();
          document.Save((Stream) memoryStream);
          document.Dispose();
          // The path is read before Start discards the document and is restored on the new one via
          // aeav; Start also disposes sourceStream here.
          string filepath = currentDocument.beaw;
          Start();
          currentDocument = new PdfDocument();
          // Only the read callback is attached to the second document, so its messages do not
          // reach TextRequested.
          currentDocument.adwg = new PdfDocument.ReadCallback(OnReadProgress);
          currentDocument.adyr((Stream) memoryStream, skipIfNeeded);
          currentDocument.aeav(filepath);
        }
        // The cancel flag set by this final report is not checked.
        OnProgress(DirectionKind.Forward, 100.0, ref cancel);
      }
      catch (PdfParseException)
      {
        Start();
        throw new egi();
      }
      catch (chb ex)
      {
        // chb and dtm failures are both wrapped in egh with the same message prefix and the
        // original exception as inner.
        throw new egh(EmbeddedStringDecoder.DecodeString("ƾז²Ɋ𗜷ٻ줹웻࠿ࠗ㹉欓⍑찗쩙✛퍝뱟뭑ᝓ", 59959) + ex.Message, (Exception) ex);
      }
      catch (dtm ex)
      {
        throw new egh(EmbeddedStringDecoder.DecodeString("ƾז²Ɋ𗜷ٻ줹웻࠿ࠗ㹉欓⍑찗쩙✛퍝뱟뭑ᝓ", 59959) + ex.Message, (Exception) ex);
      }
    }

    public int GetPageCount()
    {
      // Counts the parsed document's bebz collection, not Pages2.
      if (currentDocument == null)
        throw new OcrException(EmbeddedStringDecoder.DecodeString("", 60114));
      else
        return currentDocument.bebz.Count;
    }

    public int GetPageWidth(int page)
    {
      // Only a loaded document is checked here; the page index goes straight to the Pages2
      // indexer.
      if (currentDocument == null)
        throw new OcrException(EmbeddedStringDecoder.DecodeString("", 58719));
      else
        return Pages2[page].benv;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public RectangleF GetPageBounds(int page)
    {
      return GetPageBounds(page, false);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public RectangleF GetPageBounds(int page, bool correctRotation)
    {
      // The page index is checked against bebz with IndexValidator.axty before Pages2 is used.
      if (currentDocument == null)
        throw new OcrException(EmbeddedStringDecoder.DecodeString("", 62541));
      if (!IndexValidator.axty(currentDocument.bebz, page))
        throw new ArgumentOutOfRangeException(EmbeddedStringDecoder.DecodeString("", 63389), EmbeddedStringDecoder.DecodeString("", 58802));
      RectangleF rectangleF = Pages2[page].agus(correctRotation);
      // The origin is always 0,0 and width and height are rounded to two decimals, e.g. 612.004 by
      // 791.996 becomes 612 by 792.
      return new RectangleF(0.0f, 0.0f, (float) System.Math.Round((double) rectangleF.Width, 2), (float) System.Math.Round((double) rectangleF.Height, 2));
    }

    public float GetPageScale(int page)
    {
      return 0.0f;
    }

    public float GetPageRotation(int page)
    {
      return 0.0f;
    }

    public float GetPageDpi(int page)
    {
      return GetPageBounds(page).Width;
    }

    public float GetPageHeight(int page)
    {
      // Uses the uncorrected bounds, so rotation is not applied.
      return GetPageBounds(page).Height;
    }

    public
    ColumnKind DocumentState
    {
      get
      {
        // bece takes precedence: Single even when becb also has entries.
        if (currentDocument.bece)
          return ColumnKind.Single;
        if (currentDocument.becb.Count > 0)
          return ColumnKind.Multiple;
        else
          return ColumnKind.None;
      }
    }

    [System.Obsolete]
    public
    int LegacyFlag
    {
      get
      {
        return 0;
      }
    }

    virtual public bool Cancel()
    {
      // Returns becg, the same flag that triggers the Document reload in Load.
      if (currentDocument == null)
        throw new OcrException(EmbeddedStringDecoder.DecodeString("", 58523));
      else
        return currentDocument.becg;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    virtual public void DrawRegion(RectangleF rectangle)
    {
      // Only stored; it takes effect on the next RenderPage through ApplyPageLayout.
      contentBounds = rectangle;
    }

    virtual public void DrawRegion(float left, float top, float width, float height)
    {
      contentBounds = new RectangleF(left, top, width, height);
    }

    virtual public void Reset()
    {
      // Empty bounds make the next render lay out the whole page through aguz.
      contentBounds = RectangleF.Empty;
    }

    /// <summary>
    /// Hook for derived classes; RenderPage calls it before applying the layout.
    /// </summary>
    virtual internal void PreparePage(HtmlPageConverter page)
    {
    }

    internal bool HasBounds()
    {
      // Compares with Rectangle.Empty converted to RectangleF, so only an all-zero region counts
      // as none.
      return contentBounds != (RectangleF) Rectangle.Empty;
    }

    /// <summary>
    /// Returns true after laying the page out when its benx, the bounds or LayoutMode2 differ from
    /// the last call, false otherwise; e.g. rendering page 3 twice with the same region and mode
    /// returns true then false.
    /// </summary>
    internal bool ApplyPageLayout(HtmlPageConverter page, RectangleF rect)
    {
      if (lastPageNumber != page.benx || appliedBounds != rect || appliedLayoutMode != LayoutMode2)
      {
        if (rect != (RectangleF) Rectangle.Empty)
        {
          // A non-empty region is passed as left, top, width and height; an empty one resets the
          // page through aguz.
          page.agux(rect.Left, rect.Top, rect.Width, rect.Height);
        }
        else
        {
          page.aguz();
        }
        // Stores contentBounds, which equals rect when called from RenderPage.
        appliedBounds = contentBounds;
        if (LayoutMode2 == VisibilityState.Visible)
        {
          page.agnv = RegionMode.Visible;
        }
        else
        {
          // Layout modes other than Visible and Hidden leave the page's agnv unchanged.
          if (LayoutMode2 == VisibilityState.Hidden)
          {
            page.agnv = RegionMode.Hidden;
          }
        }
        appliedLayoutMode = LayoutMode2;
      }
      else
        return false;
      lastPageNumber = page.benx;
      return true;
    }

    public void AppendText(string filepath)
    {
      if (!File.Exists(filepath))
        throw new ArgumentException(EmbeddedStringDecoder.DecodeString("", 57457), EmbeddedStringDecoder.DecodeString("", 62638));
    }

    public void InsertText(string filepath)
    {
    }

    public void RemoveText(string filepath)
    {
    }

    public void ReplaceAll(string source, string filepath)
    {
      // Overwrites the target file with the string Find builds from source.
      File.WriteAllText(filepath, Find(source));
    }

    public string Find(string source)
    {
      // Concatenates fixed text, source and the result of JsonDeserializerFacade.wfu for this
      // instance.
      return EmbeddedStringDecoder.DecodeString("䤠א₝محولةלـ穟昡旣数", 61503) + source + EmbeddedStringDecoder.DecodeString("", 60072) + JsonDeserializerFacade.wfu(this) + EmbeddedStringDecoder.DecodeString("ἡἥἶἴἬἢ࠶㹨樀", 62868);
    }

    internal void FlushState()
    {
    }

    private void OnReadProgress(double percent, ref bool cancel)
    {
      // Adapts the parser's read callback to OnProgress, always as a Forward step.
      OnProgress(DirectionKind.Forward, percent, ref cancel);
    }

    virtual protected void OnProgress(DirectionKind loadingStep, double progress, ref bool cancel)
    {
      // The handler is copied to a local so a concurrent unsubscribe cannot null it between the
      // check and the call.
      DocumentBase2.ProgressHandler handler = progressHandler;
      if (handler == null)
        return;
      // Rounds to two decimals away from zero, e.g. 0.125 becomes 0.13.
      progress = System.Math.Round(progress, 2, MidpointRounding.AwayFromZero);
      handler((object) this, loadingStep, progress, ref cancel);
    }

    private void OnWriteMessage(string msg, ref bool abort)
    {
      // The abort flag set by TextRequested handlers flows back to the parser through the ref
      // parameter.
      OnTextRequest(msg, ref abort);
    }

    virtual protected void OnTextRequest(string message, ref bool abort)
    {
      DocumentBase2.CancelableTextHandler handler = this.textRequestedHandler;
      if (handler == null)
        return;
      handler((object) this, message, ref abort);
    }

    internal cmr RenderPage(int page)
    {
      HtmlPageConverter converter = this.Pages2[page];
      converter.PageIndex = page;
      PreparePage(converter);
      // Scaling is turned off each call; clipping and line reset happen only when ApplyPageLayout
      // reports a change.
      converter.ApplyScale = false;
      if (this.ApplyPageLayout(converter, this.contentBounds))
      {
        converter.ClipToRegion = true;
        converter.ResetLines();
      }
      return converter.BuildHighlights();
    }

    internal CellAddress FindLinkAt(int page, PointF p)
    {
      HtmlPageConverter converter = this.Pages2[page];
      List<PageElement> elements = converter.agvk(true, true, false, null);
      // Converts a top-down point to the page's bottom-up space: x plus agps, benu minus y plus
      // agpt; with benu 792 and zero offsets, (100, 50) becomes (100, 742).
      PointF point = new PointF((float) ((double) p.X + (double) converter.agps), (float) ((double) converter.benu - (double) p.Y + (double) converter.agpt));
      foreach (PageElement element in elements)
      {
        // Returns the first bekr entry of the first matching element whose box contains the point,
        // or null when none does.
        if (element.bele && element.bekr != null)
        {
          RectangleF rectangleF = new RectangleF((float) element.bell.beke, (float) element.bell.bekf, (float) element.bell.bekg, (float) element.bell.bekh);
          if (rectangleF.Contains(point))
            return element.bekr[0];
        }
      }
      return (CellAddress) null;
    }

    internal CellAddress[] FindLinksIn(int page, RectangleF rec)
    {
      List<CellAddress> list = new List<CellAddress>();
      HtmlPageConverter converter = this.Pages2[page];
      List<PageElement> elements = converter.agvk(true, true, false, null);
      // Same flip for a rectangle, also subtracting its height so its bottom edge becomes the
      // origin; with benu 792 and zero offsets, (100, 50, 200, 100) becomes (100, 642, 200, 100).
      RectangleF rectangleF = new RectangleF((float) ((double) rec.X + (double) converter.agps), (float) ((double) converter.benu - (double) rec.Y - (double) rec.Height + (double) converter.agpt), rec.Width, rec.Height);
      foreach (PageElement element in elements)
      {
        if (element.bele && element.bekr != null)
        {
          RectangleF rectangleF1 = new RectangleF((float) element.bell.beke, (float) element.bell.bekf, (float) element.bell.bekg, (float) element.bell.bekh);
          // Collects only elements lying wholly inside the rectangle, not ones that merely overlap
          // it; the array is empty when none match.
          if (rectangleF.Contains(rectangleF1))
            list.Add(element.bekr[0]);
        }
      }
      return list.ToArray();
    }
}
