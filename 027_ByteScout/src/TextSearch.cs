/*
 * Extracts page text from a loaded PDF and runs pattern searches over its pages, with the results
 * built as invoice-shaped records. ReadText and every search method first set up each page object
 * in the same order: base page configuration, page layout with the content bounds, the wrap and
 * overlap flags, and then any custom bounds. Only after that does it read text or search. Searches
 * store the last pattern and page index so FindNext can continue on that same page, and Start or a
 * cancelled read clears that state. The Write, WriteAt, WriteStream, WriteLine and ReadStreamLine
 * methods send ReadText output to files or streams. MatchLocation is a small holder for a name, a
 * score and a rectangle.
 */
using System.Drawing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Reads page text and searches PDF pages with patterns
/// </summary>
internal class TextSearch : PdfOcrProcessor, ITextDocument
{
    /// <summary>
    /// The last search pattern
    /// </summary>
    private string lastPattern;

    /// <summary>
    /// The current match
    /// </summary>
    private ITextLine currentMatch;

    /// <summary>
    /// Exact match flag passed to the page search
    /// </summary>
    private bool exactMatch;

    /// <summary>
    /// The search mode
    /// </summary>
    private AlignmentMode searchMode = AlignmentMode.Left;

    /// <summary>
    /// The label passed to the page search as delimiters
    /// </summary>
    private string label = "";

    /// <summary>
    /// The separator written between pages
    /// </summary>
    private string separator = "";

    /// <summary>
    /// Gets the current match.
    /// </summary>
    /// <value>The current match.</value>
    public ITextLine CurrentMatch
    {
        // This is null after a Find, FindNext or FindAll that finds nothing, and also after Start
        // or a cancelled read; the setter is private, so only the search code changes it.
        get
        {
            return currentMatch;
        }
        private set
        {
            currentMatch = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the search matches exactly.
    /// </summary>
    public bool ExactMatch
    {
        get
        {
            return exactMatch;
        }
        set
        {
            exactMatch = value;
        }
    }

    /// <summary>
    /// Gets or sets the search mode.
    /// </summary>
    public AlignmentMode SearchMode
    {
        get
        {
            return searchMode;
        }
        // Searches cast this to TextMatchMode, which keeps the underlying number, so the two enums
        // must stay aligned value for value.
        set
        {
            searchMode = value;
        }
    }

    /// <summary>
    /// Gets or sets the label.
    /// </summary>
    public string Label
    {
        get
        {
            return this.label;
        }
        // Find and FindAll pass this unchanged as the page matcher's Delimiters; FindNext does not
        // set it again.
        set
        {
            this.label = value;
        }
    }

    /// <summary>
    /// Gets or sets the page separator.
    /// </summary>
    public string Separator
    {
        get
        {
            return this.separator;
        }
        // When ReadText covers more than one page, this is appended after every page's text,
        // including the last; a single-page read never gets it.
        set
        {
            this.separator = value;
        }
    }

    /// <summary>
    /// The last page searched
    /// </summary>
    private int lastPageIndex = -1;

    /// <summary>
    /// Creates new TextSearch instance
    /// </summary>
    public TextSearch()
    {
        // Only the inherited OCR option defaults are set here; the search fields take their values
        // from their initializers.
        ResetProperties();
    }

    public TextSearch(string input, string locPath)
        : base(input, locPath)
    {
        // These repeat the field initializers, so this constructor starts in the same search state
        // as the parameterless one.
        lastPageIndex = -1;
        searchMode = AlignmentMode.Left;
        label = "";
        separator = "";
        ResetProperties();
    }

    /// <summary>
    /// Both constructors call this before any caller code runs, so settings a caller makes later
    /// override these defaults (hyphen merging off, scale factor 1.2).
    /// </summary>
    private void ResetProperties()
    {
        MergeHyphenated = false;
        ScaleFactor = 1.2f;
        ShowProgress3 = false;
    }

    /// <summary>
    /// Resets the search state and starts the base processor.
    /// </summary>
    public override void Start()
    {
        // Search state is cleared before the base start, so a FindNext after a restart returns
        // false instead of resuming an old search.
        ResetObj();

        base.Start();
    }

    /// <summary>
    /// Forgets the last search and the current match
    /// </summary>
    private void ResetObj()
    {
        // FindNext checks for a page index of -1 and a null or empty pattern, so these two resets
        // alone are enough to disable it.
        this.lastPattern = null;
        this.lastPageIndex = -1;
        CurrentMatch = null;
    }

    /// <summary>
    /// Recognizes the whole PDF document as text.
    /// </summary>
    /// <returns>Document text</returns>
    public string ReadText()
    {
        // An end page of -1 is clamped to the last page below, so this reads from page 0 through
        // the last page.
        return ReadText(0, -1);
    }

    /// <summary>
    /// Recognizes a range of pages of the PDF document as text.
    /// </summary>
    /// <param name="startPageNumber">page zero-based index of first page to recognize</param>
    /// <param name="endPageNumber">page zero-based index of last page to recognize</param>
    /// <returns>Page text</returns>
    public string ReadText(int startPageNumber, int endPageNumber)
    {
        if (!Context.IsLicensed)
            throw new OcrException("PdfInvoice license is invalid!");
        if (currentDocument == null)
        {
            throw new OcrException("No PDF loaded on recognition!");
        }
        // With 5 pages, (-3, 10) becomes 0..4, (4, -1) becomes 4..4, and (3, 1) throws; a document
        // with no pages clamps the end to -1 and also throws.
        if (startPageNumber < 0) startPageNumber = 0;
        if (endPageNumber < 0 || endPageNumber > Pages2.Count - 1) endPageNumber = Pages2.Count - 1;
        if (startPageNumber > endPageNumber)
            throw new OcrException("End page number can't be less than start page number!");

        FlushState();

        // A progress handler sets this stop flag on the final 100% report, and setting it cancels
        // even after every page has been read.
        bool flag = false;
        StringBuilder stringBuilder = new StringBuilder();
        // This is the running sum of page skew angles, averaged after the loop.
        float value = 0f;
        try
        {
            for (int i = startPageNumber; i <= endPageNumber; ++i)
            {
                // The page index is copied per iteration because a for-loop variable is shared,
                // and a lambda capturing i would see later values.
                int pageIndex = i;
                PageItem matcher = (PageItem)Pages2[i];
                // Page progress is mapped into the whole range; reading pages 2..5 (4 pages) while
                // on page 3 at progress 50 reports 1*100/4 + 50/4 = 37.5.
                matcher.LineCallback = (double progress, ref bool stop) =>
                {
                    int pageCount = endPageNumber - startPageNumber + 1;
                    OnProgress(DirectionKind.RecognizeText, (pageIndex - startPageNumber) * 100f / pageCount + progress / pageCount, ref stop);
                    // CancelOperation throws PdfParseException, and the catch at the end of this
                    // method rethrows it as AsyncCanceledException.
                    if (stop)
                    {
                        CancelOperation();
                    }
                };

                this.ConfigurePage(matcher);
                if (this.ApplyPageLayout(matcher, this.contentBounds))
                {
                    matcher.ResetLines();
                }

                // With RemoveWatermarks, both wrap and overlap are turned off; otherwise only wrap
                // is turned on, and AllowOverlap keeps whatever value the page already had.
                if (this.RemoveWatermarks)
                {
                    matcher.AllowWrap = false;
                    matcher.AllowOverlap = false;
                }
                else
                {
                    matcher.AllowWrap = true;
                }
                // Custom bounds replace any bounds left on the page by an earlier call; a null or
                // empty array leaves the page's existing bounds untouched.
                if (this.CustomBounds != null && this.CustomBounds.Length != 0)
                {
                    matcher.CustomBounds.Clear();
                    matcher.CustomBounds.AddRange(this.CustomBounds);
                }
                string pageText = matcher.GetText();
                value += matcher.SkewAngle;
                stringBuilder.Append(pageText);
                // For multi-page reads, each page's text is followed by a newline and the
                // separator, so the result also ends with the separator.
                if (startPageNumber != endPageNumber)
                {
                    stringBuilder.AppendLine();
                    stringBuilder.Append(this.Separator);
                }
                // This is overwritten on every page, so after the loop it holds only the last
                // page's boundaries.
                ColumnBoundaries = matcher.ColumnBoundaries.ToArray();

                // The callback is detached so later use of this page does not report progress
                // against this read's page range.
                matcher.LineCallback = null;
            }
            // Pages with skew 1.0 and 3.0 give an average of 2.0; the divisor is at least 1
            // because start ≤ end was enforced.
            SkewAngle = value / (endPageNumber - startPageNumber + 1);
            this.OnProgress(DirectionKind.RecognizeText, 100d, ref flag);
            if (flag)
            {
                CancelOperation();
            }
            string p = stringBuilder.ToString();
            if (this.TrimLines) this.ClassifyText(p);
            return p;
        }
        catch (PdfParseException)
        {
            // Only the cancellation path is translated here; other exceptions from page reading
            // propagate unchanged.
            throw new AsyncCanceledException();
        }
    }

    /// <summary>
    /// Search state and pages are cleared before the throw, so after a cancelled read CurrentMatch
    /// is null and FindNext returns false.
    /// </summary>
    private void CancelOperation()
    {
        ResetObj();
        ClearPages();
        throw new PdfParseException();
    }

    /// <summary>
    /// This returns one page's whole text through ReadText's clamping: ReadLine(-1) reads the
    /// entire document with separators, and ReadLine(100) on 5 pages throws.
    /// </summary>
    public string ReadLine(int pageIndex) { return ReadText(pageIndex, pageIndex); }

    /// <summary>
    /// When no encoding is given, UTF-8 is used.
    /// </summary>
    public void Write(string fileName) { Write(fileName, System.Text.Encoding.UTF8); }
    [System.Runtime.InteropServices.ComVisible(false)]
    public void Write(string fileName, System.Text.Encoding encoding)
    {
        // Recognition runs before the file is opened, so a failed read creates no file and its
        // exception is not wrapped; only writing failures become "Output creation failed!".
        string text = ReadText();
        // Append is false, so an existing file is overwritten.
        try { using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fileName, false, encoding)) { writer.Write(text); } }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }

    public void WriteAt(int startPage, int endPage, string fileName) { WriteAt(startPage, endPage, fileName, System.Text.Encoding.UTF8); }
    [System.Runtime.InteropServices.ComVisible(false)]
    public void WriteAt(int startPage, int endPage, string fileName, System.Text.Encoding encoding)
    {
        string text = ReadText(startPage, endPage);
        try { using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fileName, false, encoding)) { writer.Write(text); } }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }

    /// <summary>
    /// The writer is flushed but not disposed, so the caller's stream stays open; with no encoding,
    /// StreamWriter writes UTF-8 without a byte order mark.
    /// </summary>
    public void WriteStream(System.IO.Stream stream)
    {
        string text = ReadText();
        try { System.IO.StreamWriter writer = new System.IO.StreamWriter(stream); writer.Write(text); writer.Flush(); }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }
    /// <summary>
    /// This works like the overload above but with the caller's encoding; the stream is still left
    /// open.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public void WriteStream(System.IO.Stream stream, System.Text.Encoding encoding)
    {
        string text = ReadText();
        try { System.IO.StreamWriter writer = new System.IO.StreamWriter(stream, encoding); writer.Write(text); writer.Flush(); }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }

    /// <summary>
    /// This writes a page range read through ReadText's clamping rules; the stream stays open after
    /// the flush.
    /// </summary>
    public void WriteStream(int startPage, int endPage, System.IO.Stream stream)
    {
        string text = ReadText(startPage, endPage);
        try { System.IO.StreamWriter writer = new System.IO.StreamWriter(stream); writer.Write(text); writer.Flush(); }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }
    [System.Runtime.InteropServices.ComVisible(false)]
    public void WriteStream(int startPage, int endPage, System.IO.Stream stream, System.Text.Encoding encoding)
    {
        string text = ReadText(startPage, endPage);
        try { System.IO.StreamWriter writer = new System.IO.StreamWriter(stream, encoding); writer.Write(text); writer.Flush(); }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }

    public void WriteLine(int pageIndex, string fileName) { WriteLine(pageIndex, fileName, System.Text.Encoding.UTF8); }
    [System.Runtime.InteropServices.ComVisible(false)]
    public void WriteLine(int pageIndex, string fileName, System.Text.Encoding encoding)
    {
        string text = ReadLine(pageIndex);
        try { using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fileName, false, encoding)) { writer.Write(text); } }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }

    /// <summary>
    /// Here the writer is disposed, and that also closes the caller's stream, unlike the
    /// WriteStream overloads.
    /// </summary>
    public void ReadStreamLine(int pageIndex, System.IO.Stream stream)
    {
        string text = ReadLine(pageIndex);
        try { using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream)) { writer.Write(text); } }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }
    [System.Runtime.InteropServices.ComVisible(false)]
    public void ReadStreamLine(int pageIndex, System.IO.Stream stream, System.Text.Encoding encoding)
    {
        string text = ReadLine(pageIndex);
        try { using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream, encoding)) { writer.Write(text); } }
        catch (System.Exception e)
        {
            throw new OcrException("Output creation failed!", e);
        }
    }

    public bool Find(int pageIndex, string pattern, bool caseSensitive)
    {
        // The match is cleared before validation, so even a thrown exception leaves CurrentMatch
        // null.
        CurrentMatch = null;
        if (currentDocument == null) throw new OcrException("No document is loaded!");
        if (currentDocument.Pages.Count == 0) { throw new OcrException("No pages in document"); }
        // The index is checked against currentDocument.Pages, while the matcher comes from Pages2
        // at the same index.
        if (!IndexValidator.IsValidIndex(currentDocument.Pages, pageIndex))
            throw new IndexOutOfRangeException("Start page index is out of range!");

        // Pattern and page are stored before searching and kept even when no match is found, so
        // FindNext can still run on this page.
        this.lastPattern = pattern;
        this.lastPageIndex = pageIndex;

        HtmlPageConverter matcher = Pages2[pageIndex];
        matcher.PageIndex = pageIndex;
        this.ConfigurePage(matcher);
        matcher.CaseSensitive = caseSensitive;
        // Singleline lets '.' match line breaks, so a pattern can span lines; IgnoreCase is added
        // only when caseSensitive is false.
        matcher.SearchOptions = RegexOptions.Singleline | (caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        matcher.MatchMode = (TextMatchMode)this.SearchMode;
        matcher.Delimiters = this.Label;
        matcher.ApplyScale = false;

        // Clipping and a line reset happen only when ApplyPageLayout returns true.
        if (this.ApplyPageLayout(matcher, this.contentBounds))
        {
            matcher.ClipToRegion = true;
            matcher.ResetLines();
        }
        if (this.RemoveWatermarks)
        {
            matcher.AllowWrap = false;
            matcher.AllowOverlap = false;
        }
        else
        {
            matcher.AllowWrap = true;
        }
        if (this.CustomBounds != null && this.CustomBounds.Length != 0)
        {
            matcher.CustomBounds.Clear();
            matcher.CustomBounds.AddRange(this.CustomBounds);
        }

        ISectionMatchData result = matcher.SearchWithOptions(this.lastPattern, false, this.ExactMatch);

        // Boundaries are taken from this page after the search, whether or not it matched.
        this.ColumnBoundaries = matcher.ColumnBoundaries.ToArray();
        if (result != null)
        {
            // The match is built as InvoiceData and exposed through CurrentMatch as an ITextLine.
            CurrentMatch = this.CreateMatch(pageIndex, result);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The options are used exactly as given, so Singleline is not added here; CaseSensitive is
    /// forced true, and the exact-match argument is always true regardless of ExactMatch.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public bool Find(int pageIndex, string pattern, System.Text.RegularExpressions.RegexOptions options)
    {
        CurrentMatch = null;
        if (currentDocument == null) throw new OcrException("No document is loaded!");
        if (currentDocument.Pages.Count == 0) { throw new OcrException("No pages in document"); }
        if (!IndexValidator.IsValidIndex(currentDocument.Pages, pageIndex))
            throw new IndexOutOfRangeException("Start page index is out of range!");

        this.lastPattern = pattern;
        this.lastPageIndex = pageIndex;

        HtmlPageConverter matcher = Pages2[pageIndex];
        matcher.PageIndex = pageIndex;
        this.ConfigurePage(matcher);
        matcher.CaseSensitive = true;
        matcher.SearchOptions = options;
        matcher.MatchMode = (TextMatchMode)this.SearchMode;
        matcher.Delimiters = this.Label;
        matcher.ApplyScale = false;
        if (this.ApplyPageLayout(matcher, this.contentBounds))
        {
            matcher.ClipToRegion = true;
            matcher.ResetLines();
        }
        if (this.RemoveWatermarks)
        {
            matcher.AllowWrap = false;
            matcher.AllowOverlap = false;
        }
        else
        {
            matcher.AllowWrap = true;
        }

        if (this.CustomBounds != null && this.CustomBounds.Length != 0)
        {
            matcher.CustomBounds.Clear();
            matcher.CustomBounds.AddRange(this.CustomBounds);
        }

        ISectionMatchData result = matcher.SearchWithOptions(this.lastPattern, false, true);
        this.ColumnBoundaries = matcher.ColumnBoundaries.ToArray();
        if (result != null)
        {
            CurrentMatch = this.CreateMatch(pageIndex, result);
            return true;
        }
        return false;
    }

    /// <summary>
    /// This only continues on the last searched page and never moves to another page; ExecuteSearch
    /// resumes from the matcher's state left by the earlier search.
    /// </summary>
    public bool FindNext()
    {
        CurrentMatch = null;
        if (currentDocument == null) return false;
        // This returns false rather than throwing; FindAll with -1 also stores -1 as the page, so
        // FindNext after a whole-document FindAll returns false.
        if (this.lastPageIndex == -1 || string.IsNullOrEmpty(this.lastPattern)) return false;
        // Search options, delimiters and custom bounds are not set again here; the page keeps the
        // values from the previous search.
        HtmlPageConverter matcher = Pages2[this.lastPageIndex];
        this.ConfigurePage(matcher);
        if (this.ApplyPageLayout(matcher, this.contentBounds))
        {
            matcher.ClipToRegion = true;
            matcher.ResetLines();
        }
        if (this.RemoveWatermarks)
        {
            matcher.AllowWrap = false;
            matcher.AllowOverlap = false;
        }
        else
        {
            matcher.AllowWrap = true;
        }
        ISectionMatchData result = matcher.ExecuteSearch(false);
        if (result != null)
        {
            CurrentMatch = this.CreateMatch(this.lastPageIndex, result);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The match's header fields and page index are copied into InvoiceData, and each sub-item
    /// becomes an InvoiceField in enumeration order.
    /// </summary>
    private InvoiceData CreateMatch(int pageIndex, ISectionMatchData match)
    {
        InvoiceData result = new InvoiceData
            (
                match.invoiceDate,
                match.billTo,
                match.shipTo,
                match.invoiceId,
                match.orderKey,
                pageIndex
            );

        // The post-increment gives the first item index 0, the second 1, and so on.
        int i = 0;
        foreach (ISectionMatchSubData data2 in match.items)
        {
            InvoiceField item = new InvoiceField
                    (
                        i++,
                        data2.text,
                        data2.qaShipTermsTop,
                        data2.invoiceTermsTop,
                        data2.alwaysDiscountTop,
                        data2.invoiceLastLine,
                        data2.quantity,
                        data2.itemIndex,
                        data2.itemCode,
                        data2.itemDescription,
                        data2.itemRate,
                        data2.itemTotal,
                        data2.originalRate,
                        data2.discount,
                        data2.w_unique_qty,
                        data2.unit,
                        data2.unit_measurement
                    );
            result.Fields.Add(item);
        }

        return result;
    }

    /// <summary>
    /// A start index of -1 searches every page; any other valid index searches only that one page.
    /// With 5 pages, -1 searches 0..4 and 2 searches page 2 only.
    /// </summary>
    public ITextLine[] FindAll(int startPageIndex, string regExpr, bool IgnoreCase)
    {
        CurrentMatch = null;
        if (currentDocument == null) throw new OcrException("No document is loaded!");
        // Unlike Find, an empty document is not rejected; with -1 the last page is -1, the loop
        // never runs, and an empty array is returned.
        if (startPageIndex != -1 && !IndexValidator.IsValidIndex(currentDocument.Pages, startPageIndex))
            throw new IndexOutOfRangeException("Start page index is out of range!");

        this.lastPattern = regExpr;
        this.lastPageIndex = startPageIndex;
        int pfirst = startPageIndex == -1 ? 0 : startPageIndex;
        int plast = startPageIndex == -1 ? currentDocument.Pages.Count - 1 : startPageIndex;
        List<ITextLine> resList = new List<ITextLine>();

        for (int i = pfirst; i <= plast; ++i)
        {
            HtmlPageConverter matcher = Pages2[i];
            matcher.PageIndex = i;
            this.ConfigurePage(matcher);
            matcher.CaseSensitive = IgnoreCase;
            matcher.MatchMode = (TextMatchMode)this.SearchMode;
            matcher.Delimiters = this.Label;
            // SearchOptions is not set here, so the page keeps whatever regex options an earlier
            // Find left on it.
            matcher.ApplyScale = false;
            if (this.ApplyPageLayout(matcher, this.contentBounds))
            {
                matcher.ClipToRegion = true;
                matcher.ResetLines();
            }
            if (this.RemoveWatermarks)
            {
                matcher.AllowWrap = false;
                matcher.AllowOverlap = false;
            }
            else
            {
                matcher.AllowWrap = true;
            }

            if (this.CustomBounds != null && this.CustomBounds.Length != 0)
            {
                matcher.CustomBounds.Clear();
                matcher.CustomBounds.AddRange(this.CustomBounds);
            }
            // Here the boundaries are captured before the search runs, not after it as in Find.
            this.ColumnBoundaries = matcher.ColumnBoundaries.ToArray();
            ISectionMatchData result = matcher.SearchWithOptions(this.lastPattern, false, this.ExactMatch);
            // All matches on the page are drained, the first from SearchWithOptions and the rest
            // from ExecuteSearch until it returns null; results are ordered by page and then by
            // match.
            while (result != null)
            {
                resList.Add(this.CreateMatch(i, result));
                result = matcher.ExecuteSearch(false);
            }
        }
        // CurrentMatch becomes the first result found, or null when there are none.
        CurrentMatch = resList.Count > 0 ? resList[0] : null;
        return resList.ToArray();
    }

    public string ReplaceInLines(int startPageIndex, string regExpr, bool IgnoreCase)
    {
        // The FindAll results are serialized as indented JSON, with the same page and pattern
        // rules as FindAll.
        return JsonDeserializerFacade.Serialize(FindAll(startPageIndex, regExpr, IgnoreCase), JsonFormatting.Indented);
    }
}

/// <summary>
/// Holds a name, a score and a rectangle; Bounds starts as Rectangle.Empty, which is all zero.
/// </summary>
internal class MatchLocation
{
    public string Name;
    public float Score;
    public Rectangle Bounds = Rectangle.Empty;

    public override string ToString()
    {
        // Bounds (10, 20, 30, 40), Score 0.5 and Name "Total" format as "10:20:30:40, Score=0.5,
        // Text=Total", with the score formatted in the current culture.
        return string.Format("{0}:{1}:{2}:{3}, Score={4}, Text={5}", Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height, Score, Name);
    }
}
