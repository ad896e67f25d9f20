/*
 * Loads a PDF, or an image, from a seekable stream and exposes its info entries, permissions,
 * pages, outlines, attachments, form entries, media objects, metadata, color spaces and raw object
 * data. OpenStream fixes the loading order: header version, then the cross-reference sections
 * found from the file end (rebuilt by a byte scan when unusable), then every indexed object and
 * object stream, then the trailer's /Info and /Root, then pages and form fields. All readers share
 * the cursor of baseStream, so each lookup seeks first. Lookups search XrefTables in list order
 * and fall back to object streams. A compliance check runs lazily on the first IsCompliant read
 * and records messages in errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Schema;

namespace Bytescout.PDF2HTML
{
  /// <summary>
  /// Implements IDisposable to drop its tables, lists, attachment entries and decoded image.
  /// Dispose sets baseStream to null without closing it, so the caller still owns the stream it
  /// passed in.
  /// </summary>
  internal class PdfDocument2 : IDisposable
  {
    /// <summary>
    /// Starts as Pdf. OpenStream switches it to Image when the signature test on the stream fails,
    /// and ReadPages, BuildOutlineText, GetPageBitmap and GetImageSize branch on it.
    /// </summary>
    public DocumentState documentType = DocumentState.Pdf;
    /// <summary>
    /// Decoded frames of an image input. ReadPages sets it and GetPageBitmap and GetImageSize read
    /// it; it stays null for PDF input.
    /// </summary>
    private Image image = (Image) null;
    /// <summary>for storing file name of this class</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string fileName = string.Empty;
    /// <summary>for storing file path of this class</summary>
    private string filePath = string.Empty;
    /// <summary>
    /// Copied from isAccessible for PDF input. When true, ReadObject, ReadStream and ReadXref add
    /// syntax errors, and GetObject also checks compressed objects for external-stream keys.
    /// </summary>
    private bool strictMode = false;
    /// <summary>
    /// Starts true. Each failed check clears it, usually adding a message to errors; FindFileSpec,
    /// the stream branch of ReadXref and an intent without a profile in CheckAnnotations clear it
    /// without a message.
    /// </summary>
    private bool isCompliant = true;
    /// <summary>
    /// Lets IsCompliant run CheckCompliance once; OpenStream resets it so that a newly loaded PDF
    /// is checked again.
    /// </summary>
    private bool complianceChecked = false;
    /// <summary>holds all errors in PDF/A validation</summary>
    private ErrorList<string> errors = new ErrorList<string>();
    /// <summary>holds Permissions value</summary>
    private long permissions = 0;
    /// <summary>Holds Revision number</summary>
    private byte revision = (byte) 0;
    /// <summary>
    /// Null means not loaded yet. Attachments and HasAttachments trigger LoadAttachments, which
    /// always leaves a list behind, empty when nothing was found or loading failed.
    /// </summary>
    private List<PortfolioEntry> attachments = null;
    /// <summary>
    /// Set by ReadPages when the root page node's /Rotate rounds to a nonzero angle.
    /// </summary>
    internal bool hasRotation = false;
    /// <summary>holds the value for the property Rotation</summary>
    private int rotation = 0;
    /// <summary>
    /// Set when ReadFooter or ReadXref could not use the stored cross-reference offsets and
    /// RebuildXref scanned the whole file instead.
    /// </summary>
    public bool wasRepaired = false;
    /// <summary>
    /// Set by ReadEmbeddedFiles once a non-empty /EmbeddedFiles tree is found. HasAttachments then
    /// answers true without looking at the list.
    /// </summary>
    private bool hasEmbeddedFiles = false;
    /// <summary>
    /// Set when a dictionary reaching ReadNamesEntry or LoadFormFields carries /NeedsRendering
    /// true, compared case-insensitively.
    /// </summary>
    private bool needsRendering = false;
    /// <summary>
    /// Called by SetProgress, AdvanceProgress and CheckCancel with the current progress. A handler
    /// that sets its cancel argument makes them throw CancelException. Dispose clears this callback
    /// first.
    /// </summary>
    public PdfDocument2.ProgressHandler progressCallback = null;
    /// <summary>
    /// Running progress value: SetProgress overwrites it and AdvanceProgress adds to it. OpenStream
    /// sets it to 10 through 90 as loading advances.
    /// </summary>
    private double progress = 0.0;
    /// <summary>
    /// Consulted through RaiseException when an XRef stream fails to parse during RebuildXref; a
    /// handler that leaves abort false lets the scan continue.
    /// </summary>
    public PdfDocument2.ExceptionHandler exceptionCallback = null;
    /// <summary>
    /// Cache for OutlineText. It stays null when the document has no outlines, so that case is
    /// rebuilt on every read.
    /// </summary>
    private string outlineText = null;

    /// <summary>
    /// Created on the first Tracker read, and only when FontSupport.frd() returns true; otherwise
    /// Tracker returns null.
    /// </summary>
    private DocumentTracker tracker;
    /// <summary>
    /// Info dictionary named by the newest trailer that carries /Info. It is null when no trailer
    /// has one, and the metadata properties then return null or MinValue.
    /// </summary>
    private PdfDictionary infoDictionary;
    /// <summary>
    /// Built lazily by Info with the non-standard info keys and their decoded values.
    /// </summary>
    private Dictionary<string, string> infoEntries;
    /// <summary>
    /// Document catalog from the trailer's /Root, read by ReadInfoAndRoot. The compliance checks
    /// return early when it is null.
    /// </summary>
    private PdfDictionary catalog;
    /// <summary>
    /// Object number of the catalog, taken from the /Root reference through PdfUtil.fwz.
    /// </summary>
    private int rootObjectNumber;
    /// <summary>
    /// Encryption dictionary. While it is null every Can* property answers true; otherwise they
    /// test bits of permissions.
    /// </summary>
    private PdfDictionary encryptDictionary;
    /// <summary>
    /// Output intent dictionaries resolved by CheckCompliance. It is null when the catalog has
    /// none, and then every colored image or page color space is reported.
    /// </summary>
    private PdfDictionary[] outputIntents;
    /// <summary>
    /// Profile descriptor of the last output intent that has /DestOutputProfile. CheckXObject and
    /// the per-page color test compare against it, and each compliance run resets it to empty.
    /// </summary>
    private string outputProfile;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Dictionary<ObjectKey, PdfObject> objectsByKey;
    /// <summary>
    /// Objects collected by ReadAllObjects when isContinue is true, for dictionaries where aldc
    /// holds. Objects whose width and height are both 1 are removed again afterwards.
    /// </summary>
    private List<PdfObject> streams;
    /// <summary>
    /// The /DR value of an AcroForm found by LoadFormFields, resolved through ResolveDictionary.
    /// </summary>
    private PdfDictionary formResources;
    /// <summary>
    /// Entries built from /XFA name trees by LoadFormFields. CreateEntriesFromTree also checks this
    /// list for duplicates when dataxfa is true.
    /// </summary>
    private List<PortfolioEntry> formFields;
    /// <summary>
    /// Every /ObjStm object found by ReadAllObjects. Each lookup whose cross-reference offset is
    /// negative searches these, using the object number written as an invariant-culture decimal
    /// string.
    /// </summary>
    private List<ObjectStream> objectStreams;
    /// <summary>
    /// Page entries filled by ReadPages: one per image frame, or one per page leaf of the PDF page
    /// tree.
    /// </summary>
    private List<PageEntry> pages;
    /// <summary>
    /// Cross-reference sections in reading order: the section at startxref first, then each /Prev
    /// it names. A rebuild replaces them with one scanned table plus the parsed XRef streams.
    /// </summary>
    private List<XrefTable> xrefTables;
    /// <summary>
    /// Single cursor shared by every reader. Methods seek before reading and leave the position
    /// wherever they stopped, so no caller can rely on it between calls.
    /// </summary>
    public Stream baseStream;
    /// <summary>
    /// RebuildXref counts each object header it finds and adds the entry counts of XRef streams.
    /// ReadXref adds counts only for stream sections, so classic tables leave it unchanged.
    /// </summary>
    private int objectCount;
    /// <summary>
    /// Header version from ReadHeaderVersion for PDF input, or "0" for images.
    /// </summary>
    private string version;
    /// <summary>
    /// Offset computed by ReadFooter before validation; it is -1 when no cross-reference keyword
    /// could be located.
    /// </summary>
    public long footerPosition;

    /// <summary>
    /// Creates an empty document. baseStream stays null, so LoadStream or OpenStream must run
    /// before any reader is used.
    /// </summary>
    public PdfDocument2()
    {
      this.InitializeCollections();
    }

    /// <summary>
    /// Accepts only a non-null, readable, seekable, non-empty stream and otherwise throws
    /// FeatureDisabledException. Loads without strict checks and without collecting stream objects.
    /// </summary>
    public PdfDocument2(Stream fileStream)
    {
      if (fileStream != null && fileStream.CanRead && (fileStream.CanSeek && fileStream.Length != 0L))
      {
        this.LoadStream(fileStream, false);
      }
      else
        throw new FeatureDisabledException("Invalid input stream.");
    }

    /// <summary>
    /// Same validation as above; isAccessible becomes StrictMode and turns on the compliance checks
    /// made while loading.
    /// </summary>
    internal PdfDocument2(Stream fileStream, bool isAccessible)
    {
      if (fileStream != null && fileStream.CanRead && (fileStream.CanSeek && fileStream.Length != 0L))
      {
        this.LoadStream(fileStream, isAccessible);
      }
      else
        throw new FeatureDisabledException("Invalid input stream.");
    }

    /// <summary>
    /// Same validation as above; isContinue is passed on to ReadAllObjects, where true fills
    /// Streams.
    /// </summary>
    internal PdfDocument2(Stream fileStream, bool isAccessible, bool isContinue)
    {
      if (fileStream != null && fileStream.CanRead && (fileStream.CanSeek && fileStream.Length != 0L))
      {
        this.OpenStream(fileStream, isAccessible, isContinue);
      }
      else
        throw new FeatureDisabledException("Invalid input stream.");
    }

    /// <summary>
    /// Dispose(false) returns at once, so the finalizer releases nothing; the tables are cleared
    /// only by calling Dispose.
    /// </summary>
    ~PdfDocument2()
    {
      this.Dispose(false);
    }

    internal string FileName
    {
      set
      {
        this.fileName = value;
      }
      get
      {
        return this.fileName;
      }
    }

    internal string FilePath
    {
      set
      {
        this.filePath = value;
        // Also sets FileName to the last path component, so "dir\report.pdf" gives "report.pdf".
        this.FileName = Path.GetFileName(this.filePath);
      }
      get
      {
        return this.filePath;
      }
    }

    internal DocumentTracker Tracker
    {
      get
      {
        // Created lazily and only while FontSupport.frd() is true, so callers must handle a null
        // result.
        if (this.tracker == null && FontSupport.frd())
          this.tracker = new DocumentTracker();
        return this.tracker;
      }
    }

    public Dictionary<string, string> Info
    {
      get
      {
        // Built once. Every info key except the nine standard ones read by the Title-style
        // properties is copied, with its value passed through DecodeText. Without an info
        // dictionary the cached result is an empty dictionary.
        if (this.infoEntries == null)
        {
          this.infoEntries = new Dictionary<string, string>();
          if (this.infoDictionary != null)
          {
            foreach (DictionaryEntry dictionaryEntry in this.infoDictionary)
            {
              string key = (string) dictionaryEntry.Key;
              if (key != "/Title" && key != "/Author" && (key != "/Subject" && key != "/Keywords") && (key != "/Creator" && key != "/Producer" && (key != "/CreationDate" && key != "/ModDate")) && key != "/Trapped")
                this.infoEntries.Add(key, this.DecodeText(this.infoDictionary[key]));
            }
          }
        }
        return this.infoEntries;
      }
    }

    internal int RootObjectNumber
    {
      set
      {
        this.rootObjectNumber = value;
      }
      get
      {
        return this.rootObjectNumber;
      }
    }

    public Dictionary<ObjectKey, PdfObject> ObjectsByKey
    {
      get
      {
        return this.objectsByKey;
      }
      private set
      {
        this.objectsByKey = value;
      }
    }

    internal int Rotation
    {
      get
      {
        return this.rotation;
      }
      set
      {
        this.rotation = value;
      }
    }

    /// <summary>
    /// <para>Returns information about cross reference sections in the document </para>
    /// </summary>
    public List<XrefTable> XrefTables
    {
      get
      {
        return this.xrefTables;
      }
      set
      {
        this.xrefTables = value;
      }
    }

    /// <summary>
    /// Does nothing when called from the finalizer or when ObjectsByKey is already null, so a
    /// second Dispose returns at once. Otherwise it clears and drops each list, disposes every
    /// attachment entry and disposes the decoded image.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposing || this.ObjectsByKey == null)
        return;
      this.ObjectsByKey.Clear();
      this.ObjectsByKey = null;
      this.streams.Clear();
      this.streams = null;
      this.objectStreams.Clear();
      this.objectStreams = null;
      this.pages.Clear();
      this.pages = null;
      this.XrefTables.Clear();
      this.XrefTables = null;
      if (this.attachments != null)
      {
        foreach (PortfolioEntry entry in this.attachments)
          entry.Dispose();
        this.attachments.Clear();
        this.attachments = null;
      }
      this.formFields.Clear();
      this.formFields = null;
      this.formResources = null;
      this.baseStream = null;
      this.infoDictionary = null;
      this.encryptDictionary = null;
      this.catalog = null;
      if (this.image != null)
      {
        this.image.Dispose();
        this.image = null;
      }
    }

    public void Dispose()
    {
      // The progress callback is cleared before teardown so that nothing is reported while the
      // tables are released.
      this.progressCallback = (PdfDocument2.ProgressHandler) null;
      this.Dispose(true);
      GC.SuppressFinalize((object) this);
    }

    internal bool StrictMode
    {
      get
      {
        return this.strictMode;
      }
      set
      {
        this.strictMode = value;
      }
    }

    internal bool IsCompliant
    {
      get
      {
        // Runs CheckCompliance on the first read only. It needs a loaded PDF, because it reads
        // catalog, pages and XrefTables[0], and it renders every page at 300 dpi.
        if (!this.complianceChecked)
        {
          this.CheckCompliance();
          this.complianceChecked = true;
        }
        return this.isCompliant;
      }
      set
      {
        this.isCompliant = value;
      }
    }

    internal string[] Errors
    {
        get
        {
            // Exposes the collected messages through ErrorList.gij.
            return this.errors.gij();
        }
    }

    internal void AddError(string f)
    {
        this.errors.Add(f);
    }

    /// <summary>
    /// Re-reads the whole file as text lines from the start. An object header line must end right
    /// after "obj", so "12 0 obj &lt;&lt;" fails. Any line holding "endobj" must start with 'e' and
    /// end with 'j', so " endobj" fails.
    /// </summary>
    private void CheckObjectSyntax()
    {
      this.baseStream.Seek(0L, SeekOrigin.Begin);
      // The reader is not disposed, because disposing a StreamReader also closes baseStream, which
      // the later checks still read. Its buffering leaves the stream position arbitrary, so each
      // later check seeks first.
      StreamReader reader = new StreamReader(this.baseStream);
      while (true)
      {
        string line = reader.ReadLine();
        if (line == null)
          return;
        if (line.IndexOf(" obj") > -1 && line[line.Length - 1] != 'j' && Regex.IsMatch(line, "^\\d+ \\d+ obj"))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fsy);
        }
        if (line.IndexOf("endobj") > -1)
        {
          if (line[0] != 'e')
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.fsz);
          }
          if (line[line.Length - 1] != 'j')
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.fta);
          }
        }
      }
    }

    /// <summary>
    /// Order matters. The syntax checks run first. outputIntents and outputProfile are filled
    /// before CheckPageResources and the per-page color tests compare against them. Each page is
    /// then rendered so that its fonts and content color spaces can be examined.
    /// </summary>
    private void CheckCompliance()
    {
      this.CheckOutlineActions();
      this.CheckAcroForm();
      this.CheckObjectSyntax();
      this.CheckHeader();
      this.CheckTrailer();
      this.CheckOutputIntents();
      // Reset so that a repeat run starts clean. When several intents carry /DestOutputProfile,
      // the last one's descriptor wins.
      this.outputProfile = "";
      this.outputIntents = null;
      if (this.catalog != null && this.catalog.Contains("/OutputIntents"))
      {
        this.outputIntents = PdfUtil.fxb(this.catalog["/OutputIntents"], this);
        for (int index = 0; index < this.outputIntents.Length; ++index)
        {
          if (this.outputIntents[index].Contains("/DestOutputProfile"))
          {
            string profileRef = this.outputIntents[index]["/DestOutputProfile"];
            // The GetObject result is discarded, but reading an uncompressed object runs
            // CheckStreamObject, which can add an error.
            this.GetObject(PdfUtil.fwz(profileRef));
            this.outputProfile = this.GetIccProfileDescriptor(PdfUtil.fwz(profileRef));
          }
        }
      }
      this.CheckPageResources();
      for (int pageIndex = 0; pageIndex < this.Pages.Count; ++pageIndex)
      {
        PageEntry page = this.Pages[pageIndex];
        // Page-level additional actions: only their /O and /C entries are checked.
        if (page.alfb.Contains("/AA"))
        {
          PdfDictionary actions = new PdfDictionary(page.alfb["/AA"]);
          if (actions.Contains("/O"))
            this.CheckAction(this.GetDictionary(PdfUtil.fwz(actions["/O"])));
          if (actions.Contains("/C"))
            this.CheckAction(this.GetDictionary(PdfUtil.fwz(actions["/C"])));
        }
        using (AnnotationRenderer renderer = AnnotationRenderer.CreateForPageIndex(pageIndex, this, PdfUtil.ImageType.Png2))
        {
          this.CheckAnnotations(FormFieldWidgets.GetAnnotations(this, page.alfb));
          // renderer.aloc and alod are scaled by 300/72, so an aloc of 612 gives 612 / 72 * 300 =
          // 2550 pixels.
          int width = (int) Math.Round(renderer.aloc / 72.0 * 300.0);
          int height = (int) Math.Round(renderer.alod / 72.0 * 300.0);
          Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
          Graphics graphics = Graphics.FromImage(bitmap);
          try
          {
            renderer.alnr = width;
            renderer.RenderPage(ref graphics, ref bitmap);
            foreach (FontInfo font in renderer.FontRegistry.Values)
            {
              bool notEmbedded;
              // A font counts as not embedded when neither it nor its almw has alez data and its
              // almo dictionary is missing or lacks all of /FontFile, /FontFile2 and /FontFile3.
              // The message names /FontName when present, else almg.
              if (font.alez == null && (font.almw == null || font.almw.alez == null))
                notEmbedded = font.almo == null || !font.almo.Contains("/FontFile") && !font.almo.Contains("/FontFile2") && !font.almo.Contains("/FontFile3");
              else
                notEmbedded = false;
              if (notEmbedded)
              {
                this.IsCompliant = false;
                string fontName = font.almo != null && font.almo.Contains("/FontName") ? font.almo["/FontName"] : font.almg;
                this.AddError(string.Format(LogCategory.fvc, (object) fontName));
              }
            }
            // All content items with a non-empty alll.alkd must agree. The first one becomes the
            // reference, and each differing one adds fuv without replacing it: RGB, RGB, CMYK
            // gives one error and keeps RGB.
            if (renderer.ContentItems.Count > 0)
            {
              string colorSpace = "";
              for (int index = 0; index < renderer.ContentItems.Count; ++index)
              {
                if (renderer.ContentItems[index].alll != null && renderer.ContentItems[index].alll.alkd != "")
                {
                  if (colorSpace != "" && colorSpace != renderer.ContentItems[index].alll.alkd)
                  {
                    this.isCompliant = false;
                    this.errors.Add(LogCategory.fuv);
                  }
                  else
                    colorSpace = renderer.ContentItems[index].alll.alkd;
                }
              }
              // For a pattern color space, the text after /Pattern is read as an inline
              // dictionary, or loaded by object number when it lacks /PatternType and passes fww.
              // The last '/' segment of the first name from gpq then replaces it: "/DeviceRGB"
              // splits into "" and "DeviceRGB" and yields "/DeviceRGB".
              if (PdfUtil.fyu(colorSpace, "/Pattern"))
              {
                string patternText = colorSpace.Replace("/Pattern", "").Trim();
                PdfDictionary pattern = new PdfDictionary(patternText);
                if (!pattern.Contains("/PatternType") && PdfUtil.fww(patternText))
                  pattern = this.GetDictionary(PdfUtil.fwz(patternText));
                List<string> colorSpaces = AppearanceBuilder.gpq(pattern, this);
                if (colorSpaces.Count > 0)
                {
                  string[] parts = colorSpaces[0].Split('/');
                  colorSpace = "/" + parts[parts.Length - 1];
                }
              }
              // The resulting color space needs output intents, and must then equal outputProfile
              // exactly as text.
              if (colorSpace != "")
              {
                if (this.outputIntents == null)
                {
                  this.isCompliant = false;
                  this.errors.Add(string.Format(LogCategory.fuw, (object) colorSpace));
                }
                else if (colorSpace != this.outputProfile)
                {
                  this.isCompliant = false;
                  this.errors.Add(string.Format(LogCategory.fux, (object) colorSpace));
                }
              }
            }
          }
          finally
          {
            // Runs even when rendering throws, so the 300 dpi bitmap and its graphics are released
            // in every case.
            graphics.Dispose();
            bitmap.Dispose();
          }
        }
      }
    }

    /// <summary>
    /// Applies the annotation rules to each annotation: subtype on an allowed list, opacity, flags,
    /// colors against the output profile, appearance streams and any /A action. Each failed rule
    /// clears isCompliant and adds its message.
    /// </summary>
    private void CheckAnnotations(PdfDictionary[] annotations)
    {
      for (int index = 0; index < annotations.Length; ++index)
      {
        PdfDictionary annotation = annotations[index];
        string subtype = annotation["/Subtype"];
        // Only these sixteen subtypes pass; a missing /Subtype reads as null and is reported too.
        if (subtype != "/Text" && subtype != "/Link" && subtype != "/FreeText" && subtype != "/Line" && subtype != "/Square" && subtype != "/Circle" && subtype != "/Highlight" && subtype != "/Underline" && subtype != "/Squiggly" && subtype != "/StrikeOut" && subtype != "/Stamp" && subtype != "/Ink" && subtype != "/Popup" && subtype != "/Widget" && subtype != "/PrinterMark" && subtype != "/TrapNet")
        {
          this.isCompliant = false;
          this.errors.Add(string.Format(LogCategory.ftw, (object) subtype));
        }
        // Opacity is compared as text, so only "1" and "1.0" pass; "1.00" or "0.5" add ftx.
        if (annotation["/CA"] != null && (annotation["/CA"] != "1" && annotation["/CA"] != "1.0"))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.ftx);
        }
        // A missing /F is an error. A present one is parsed with int.Parse, so a non-numeric value
        // throws out of the compliance check.
        if (annotation["/F"] == null)
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fty);
        }
        else
        {
          // Bit 4 must be set and bits 1, 2 and 32 must be clear. For /F 6: 6 & 4 = 4 passes, 6 &
          // 1 = 0 passes, 6 & 2 = 2 adds fub, and 6 & 32 = 0 passes.
          int flags = int.Parse(annotation["/F"]);
          if ((flags & 4) != 4)
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.ftz);
          }
          if ((flags & 1) == 1)
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.fua);
          }
          if ((flags & 2) == 2)
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.fub);
          }
          if ((flags & 32) == 32)
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.fuc);
          }
        }
        // Border or interior colors need output intents. Each intent with a profile must have a
        // descriptor containing "RGB", and an intent without /DestOutputProfile clears isCompliant
        // without a message.
        if (annotation["/C"] != null || annotation["/IC"] != null)
        {
          if (!this.catalog.Contains("/OutputIntents"))
          {
            this.isCompliant = false;
            if (annotation["/C"] != null)
              this.errors.Add(LogCategory.fud);
            else
              this.errors.Add(LogCategory.fuf);
          }
          else
          {
            PdfDictionary[] intents = PdfUtil.fxb(this.catalog["/OutputIntents"], this);
            for (int intentIndex = 0; intentIndex < intents.Length; ++intentIndex)
            {
              if (intents[intentIndex].Contains("/DestOutputProfile"))
              {
                string profileRef = intents[intentIndex]["/DestOutputProfile"];
                this.GetObject(PdfUtil.fwz(profileRef));
                string profile = this.GetIccProfileDescriptor(PdfUtil.fwz(profileRef));
                if (profile.IndexOf("RGB") < 0)
                {
                  this.isCompliant = false;
                  if (annotation["/C"] != null)
                    this.errors.Add(LogCategory.fue);
                  else
                    this.errors.Add(LogCategory.fug);
                }
              }
              else
                this.isCompliant = false;
            }
          }
        }
        // The appearance dictionary must hold /N and nothing else, so /N plus /D adds fuh. Without
        // /N, fui is used when other keys exist and fuj when the dictionary is empty.
        if (annotation["/AP"] != null)
        {
          PdfDictionary appearance = new PdfDictionary(annotation["/AP"]);
          if (appearance.Contains("/N"))
          {
            if (appearance.Count > 1)
            {
              this.isCompliant = false;
              this.errors.Add(LogCategory.fuh);
            }
            else
            {
              PdfObject normal = this.GetObject(PdfUtil.fwz(appearance["/N"]));
              // The normal appearance must load with a dictionary containing /Filter and at least
              // one byte of alez. When the object is null the first operand is already true, so
              // alez is never touched.
              if (!(normal != null && normal.aley != null && normal.aley.Contains("/Filter") && normal.alez != null) || normal.alez.Length < 1)
              {
                this.isCompliant = false;
                this.errors.Add(LogCategory.fuk);
              }
            }
          }
          else
          {
            this.isCompliant = false;
            if (appearance.Count > 0)
              this.errors.Add(LogCategory.fui);
            else
              this.errors.Add(LogCategory.fuj);
          }
        }
        if (annotation.Contains("/A"))
          this.CheckAction(this.GetDictionary(PdfUtil.fwz(annotation["/A"])));
      }
    }

    /// <summary>
    /// Only dictionaries whose /Type is /Action are judged; anything else, including the empty
    /// dictionary GetDictionary returns for an unknown number, passes. The listed /S values return
    /// at once, /Named passes only for the four listed names, and every other /S adds ful with its
    /// name.
    /// </summary>
    private void CheckAction(PdfDictionary action)
    {
      if (action["/Type"] == null || action["/Type"] != "/Action")
        return;
      switch (action["/S"])
      {
        case "/GoTo":
        case "/GoToR":
        case "/Thread":
        case "/URI":
        case "/Hide":
        case "/SubmitForm":
          return;
        case "/Named":
          switch (action["/N"])
          {
            case "NextPage":
            case "PrevPage":
            case "FirstPage":
            case "LastPage":
              return;
            default:
              this.isCompliant = false;
              this.errors.Add(LogCategory.fum);
              return;
          }
        default:
          this.isCompliant = false;
          this.errors.Add(string.Format(LogCategory.ful, (object) action["/S"]));
          return;
      }
    }

    /// <summary>
    /// Walks the outline sibling chain from /First for /Count items and checks each item's /A; a
    /// /Count of 0 or less checks none. It then follows the /OpenAction chain through /Next, and a
    /// catalog /AA is always an error.
    /// </summary>
    private void CheckOutlineActions()
    {
      if (this.catalog == null)
        return;
      if (this.catalog["/Outlines"] != null && this.catalog["/Outlines"] != "null")
      {
        PdfDictionary outlines = this.GetDictionary(PdfUtil.fwz(this.catalog["/Outlines"]));
        int count = 0;
        if (outlines["/Count"] != null)
          count = PdfUtil.fwz(outlines["/Count"]);
        int index = 0;
        if (outlines["/First"] != null)
        {
          int itemNumber = PdfUtil.fwz(outlines["/First"]);
          while (index < count)
          {
            PdfDictionary item = this.GetDictionary(itemNumber);
            if (item.Contains("/A"))
              this.CheckAction(this.GetDictionary(PdfUtil.fwz(item["/A"])));
            ++index;
            if (item["/Next"] != null)
              itemNumber = PdfUtil.fwz(item["/Next"]);
          }
        }
      }
      if (this.catalog["/OpenAction"] != null && this.catalog["/OpenAction"] != "null")
      {
        PdfDictionary action = this.GetDictionary(PdfUtil.fwz(this.catalog["/OpenAction"]));
        while (true)
        {
          this.CheckAction(action);
          if (action["/Next"] != null)
            action = this.GetDictionary(PdfUtil.fwz(action["/Next"]));
          else
            break;
        }
      }
      if (this.catalog.Contains("/AA"))
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.fun);
      }
    }

    /// <summary>
    /// Reports /NeedAppearances true and any /A or /AA on the top-level /Fields entries; child
    /// fields under /Kids are not visited.
    /// </summary>
    private void CheckAcroForm()
    {
      if (this.catalog == null || !this.catalog.Contains("/AcroForm"))
        return;
      PdfDictionary form = this.GetDictionary(PdfUtil.fwz(this.catalog["/AcroForm"]));
      if (form.Contains("/NeedAppearances") && form["/NeedAppearances"] == "true")
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.fus);
      }
      if (!form.Contains("/Fields"))
        return;
      PdfDictionary[] fields = PdfUtil.fxb(form["/Fields"], this);
      for (int index = 0; index < fields.Length; ++index)
      {
        if (fields[index].Contains("/A"))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fut);
        }
        if (fields[index].Contains("/AA"))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fuu);
        }
      }
    }

    /// <summary>
    /// Matches the ValidationEventHandler signature. Every schema event clears isCompliant and adds
    /// fur, whatever its severity.
    /// </summary>
    private void OnSchemaValidation(object sender, ValidationEventArgs e)
    {
      this.isCompliant = false;
      this.errors.Add(LogCategory.fur);
    }

    /// <summary>
    /// The first byte must be 37 ('%' in ASCII). Then, within the first 128 bytes, the next '%'
    /// must be followed by four bytes that are each 127 or more. A bad first byte, a missing second
    /// '%' or a low byte all add fsn, and read failures become DocumentParseException.
    /// </summary>
    private void CheckHeader()
    {
      try
      {
        this.baseStream.Seek(0L, SeekOrigin.Begin);
        int value = this.baseStream.ReadByte();
        if (value != 37)
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fsn);
          return;
        }
        value = this.baseStream.ReadByte();
        while (value != -1 && this.baseStream.Position < 128L)
        {
          if (value == 37)
          {
            for (int index = 0; index < 4; ++index)
            {
              value = this.baseStream.ReadByte();
              if (value < 127)
              {
                this.isCompliant = false;
                this.errors.Add(LogCategory.fsn);
                return;
              }
            }
            return;
          }
          value = this.baseStream.ReadByte();
        }
        this.isCompliant = false;
        this.errors.Add(LogCategory.fsn);
      }
      catch (Exception ex)
      {
        throw new DocumentParseException("Cannot read PDF Header", ex);
      }
    }

    /// <summary>
    /// Needs /ID in the newest trailer, then a file ending of "%EOF" followed by exactly one CR,
    /// one LF or a CR LF pair and nothing more. The scan starts 10 bytes before the end and stops
    /// at the first '%'; in "...%%EOF\r\n" that is the first '%', and the next four bytes read
    /// "%EOF".
    /// </summary>
    private void CheckTrailer()
    {
      if (!this.XrefTables[0].alfm.Contains("/ID"))
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.fso);
        return;
      }
      this.baseStream.Position = this.baseStream.Length - 10L;
      int value = this.baseStream.ReadByte();
      while (value != 37 && value != -1)
        value = this.baseStream.ReadByte();
      if (value != 37)
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.fso);
        return;
      }
      StringBuilder marker = new StringBuilder();
      for (int index = 0; index < 4; ++index)
        marker.Append(Convert.ToChar(this.baseStream.ReadByte()));
      int first = this.baseStream.ReadByte();
      int second = this.baseStream.ReadByte();
      int third = this.baseStream.ReadByte();
      // Passes when first is LF or CR and second is end of stream (-1), or when first is CR,
      // second is LF and third is -1. A missing line ending or any trailing bytes fail.
      if (marker.ToString() != "%EOF" || (first != 10 && first != 13 || second != -1) && (!(first == 13 && second == 10) || third != -1))
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.fso);
      }
    }

    /// <summary>
    /// Optional content (/OCProperties) is an error. Each output intent must have /S /GTS_PDFA1,
    /// and every /DestOutputProfile must be the same text as the first one, so references to two
    /// different objects differ even when their contents are equal. The first mismatch stops the
    /// loop.
    /// </summary>
    private void CheckOutputIntents()
    {
      if (this.catalog == null)
        return;
      if (this.catalog.Contains("/OCProperties"))
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.ftd);
      }
      if (!this.catalog.Contains("/OutputIntents"))
        return;
      PdfDictionary[] intents = PdfUtil.fxb(this.catalog["/OutputIntents"], this);
      string profile = string.Empty;
      for (int index = 0; index < intents.Length; ++index)
      {
        if (intents[index]["/S"] != "/GTS_PDFA1")
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fte);
        }
        if (intents[index].Contains("/DestOutputProfile"))
        {
          if (profile == string.Empty)
            profile = intents[index]["/DestOutputProfile"];
          else if (intents[index]["/DestOutputProfile"] != profile)
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.ftf);
            return;
          }
        }
      }
    }

    /// <summary>
    /// For each page, checks the /Thumb image, every ExtGState entry of inline /Resources, and each
    /// object number in alfc through CheckXObject.
    /// </summary>
    private void CheckPageResources()
    {
      foreach (PageEntry page in this.pages)
      {
        if (page.alfb.Contains("/Thumb"))
          this.CheckXObject(this.GetObject(PdfUtil.fwz(page.alfb["/Thumb"])));
        if (page.alfb.Contains("/Resources"))
        {
          PdfDictionary resources = new PdfDictionary(page.alfb["/Resources"]);
          if (resources.Contains("/ExtGState"))
          {
            PdfDictionary states = new PdfDictionary(resources["/ExtGState"]);
            ICollection keys = states.Keys;
            foreach (string key in keys)
            {
              PdfDictionary state;
              // A negative result from fwz means the entry is inline and is parsed directly;
              // otherwise the referenced object's dictionary is used.
              int reference = PdfUtil.fwz(states[key]);
              if (reference < 0)
                state = new PdfDictionary(states[key]);
              else
                state = this.GetObject(reference).aley;
              // Graphics-state rules: no /TR, /TR2 only /Default, /SMask only /None, blend mode
              // /Normal or /Compatible, and both opacities "1" or "1.0" as text. For example, /CA
              // 0.5 adds ftu formatted with "0.5".
              if (state.Contains("/TR"))
              {
                this.isCompliant = false;
                this.errors.Add(LogCategory.ftp);
              }
              if (state.Contains("/TR2") && state["/TR2"] != "/Default")
              {
                this.isCompliant = false;
                this.errors.Add(LogCategory.ftq);
              }
              if (state.Contains("/SMask") && state["/SMask"] != "/None")
              {
                this.isCompliant = false;
                this.errors.Add(LogCategory.ftr);
              }
              if (state.Contains("/BM") && state["/BM"] != "/Normal" && state["/BM"] != "/Compatible")
              {
                this.isCompliant = false;
                this.errors.Add(string.Format(LogCategory.ftt, (object) state["/BM"]));
              }
              if (state.Contains("/CA") && state["/CA"] != "1" && state["/CA"] != "1.0")
              {
                this.isCompliant = false;
                this.errors.Add(string.Format(LogCategory.ftu, (object) state["/CA"]));
              }
              if (state.Contains("/ca") && state["/ca"] != "1" && state["/ca"] != "1.0")
              {
                this.isCompliant = false;
                this.errors.Add(string.Format(LogCategory.ftv, (object) state["/ca"]));
              }
            }
          }
        }
        // Each alfc element is an object number passed to GetObject.
        for (int index = 0; index < page.alfc.Length; ++index)
          this.CheckXObject(this.GetObject(page.alfc[index]));
      }
    }

    /// <summary>
    /// Judges an XObject dictionary: an /LZWDecode filter, image rules, form rules, /PS subtypes
    /// and /SMask. Images may use /DeviceGray even when it differs from outputProfile; any other
    /// color space needs output intents and must equal outputProfile.
    /// </summary>
    private void CheckXObject(PdfObject pdfObject)
    {
      PdfDictionary dictionary = pdfObject.aley;
      if (dictionary.Contains("/Filter") && dictionary["/Filter"] == "/LZWDecode")
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.ftb);
      }
      if (dictionary["/Subtype"] == "/Image")
      {
        if (dictionary.Contains("/Alternates"))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fth);
        }
        if (dictionary.Contains("/OPI"))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fti);
        }
        if (dictionary.Contains("/Interpolate") && dictionary["/Interpolate"] == "true")
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.ftj);
        }
        // The rendering intent, when present, must be one of the four listed names.
        if (dictionary.Contains("/Intent") && dictionary["/Intent"] != "/RelativeColorimetric" && dictionary["/Intent"] != "/AbsoluteColorimetric" && dictionary["/Intent"] != "/Perceptual" && dictionary["/Intent"] != "/Saturation")
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.ftk);
        }
        if (dictionary.Contains("/ColorSpace"))
        {
          string colorSpace = dictionary["/ColorSpace"];
          if (colorSpace != "")
          {
            if (this.outputIntents == null)
            {
              this.isCompliant = false;
              this.errors.Add(string.Format(LogCategory.fuw, (object) colorSpace));
            }
            else if (colorSpace != "/DeviceGray" && colorSpace != this.outputProfile)
            {
              this.isCompliant = false;
              this.errors.Add(string.Format(LogCategory.fux, (object) colorSpace));
            }
          }
        }
      }
      else if (dictionary["/Subtype"] == "/Form")
      {
        if (dictionary.Contains("/OPI"))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.ftl);
        }
        if (dictionary.Contains("/PS"))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fto);
        }
        // A /Group may be inline or a reference, decided as for the ExtGState entries; a
        // transparency group adds fts.
        if (dictionary.Contains("/Group"))
        {
          PdfDictionary group;
          int reference = PdfUtil.fwz(dictionary["/Group"]);
          if (reference < 0)
            group = new PdfDictionary(dictionary["/Group"]);
          else
            group = this.GetObject(reference).aley;
          if (group.Contains("/S") && group["/S"] == "/Transparency")
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.fts);
          }
        }
      }
      else if (dictionary["/Subtype"] == "/PS")
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.ftn);
      }
      if (dictionary.Contains("/Subtype2") && dictionary["/Subtype2"] == "/PS")
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.fto);
      }
      if (dictionary.Contains("/SMask") && dictionary["/SMask"] != "/None")
      {
        this.isCompliant = false;
        this.errors.Add(LogCategory.ftr);
      }
    }

    /// <summary>
    /// Streams that name external data through /F, /FFilter or /FDecodeParams add fsq; objects
    /// without a dictionary are skipped.
    /// </summary>
    private void CheckStreamObject(PdfObject pdfObject)
    {
      if (pdfObject.aley == null)
        return;
      if (pdfObject.aley["/F"] != null || pdfObject.aley["/FFilter"] != null || pdfObject.aley["/FDecodeParams"] != null)
      {
        this.IsCompliant = false;
        this.errors.Add(LogCategory.fsq);
      }
    }

    public string OutlineText
    {
      get
      {
        // Only non-null results are cached, so a document without outlines is rebuilt on every
        // read.
        if (this.outlineText == null)
          this.outlineText = this.BuildOutlineText();
        return this.outlineText;
      }
    }

    /// <summary>
    /// Returns "" for image input, and null when the catalog has no /Outlines or holds the text
    /// "null". Otherwise it writes one line per title, with each child indented two spaces deeper,
    /// such as "Intro\r\n  Part A\r\nSummary\r\n".
    /// </summary>
    private string BuildOutlineText()
    {
      StringBuilder text = new StringBuilder();
      if (this.documentType != DocumentState.Pdf)
        return "";
      if (this.catalog["/Outlines"] == null || this.catalog["/Outlines"] == "null")
        return (string) null;
      PdfDictionary outlines = this.GetDictionary(PdfUtil.fwz(this.catalog["/Outlines"]));
      if (outlines["/First"] != null)
        this.AppendOutline(PdfUtil.fwz(outlines["/First"]), "", text);
      return text.ToString();
    }

    /// <summary>
    /// Depth-first: writes this item's title, recurses into /First with more indent, then continues
    /// with /Next at the same indent. A /Next whose conversion throws, or gives -1, ends the
    /// sibling chain.
    /// </summary>
    private void AppendOutline(int itemNumber, string indent, StringBuilder text)
    {
      PdfDictionary item = this.GetDictionary(itemNumber);
      text.Append(indent + this.DecodeText(item["/Title"]) + "\r\n");
      if (item["/First"] != null)
        this.AppendOutline(PdfUtil.fwz(item["/First"]), indent + "  ", text);
      if (item["/Next"] == null)
        return;
      int next = -1;
      try
      {
        next = PdfUtil.fwz(item["/Next"]);
      }
      catch
      {
      }
      if (next != -1)
        this.AppendOutline(next, indent, text);
    }

    /// <summary>
    /// <para> A Property to get the Title of the PDF document </para>
    /// </summary>
    /// <value>
    /// A string object for Title
    /// </value>
    public string Title
    {
      get
      {
        // Null without an info dictionary. A missing entry also gives null, because ResolveValue
        // returns null for null input.
        if (this.infoDictionary == null)
          return (string) null;
        return this.DecodeText(this.infoDictionary["/Title"]);
      }
    }

    /// <summary>
    /// <para> A Property to get the Author of the PDF document </para>
    /// </summary>
    /// <value>
    /// A string object for Authour
    /// </value>
    public string Author
    {
      get
      {
        if (this.infoDictionary == null)
          return (string) null;
        return this.DecodeText(this.infoDictionary["/Author"]);
      }
    }

    /// <summary>
    /// <para> A Property to get the Producer of the PDF document </para>
    /// </summary>
    /// <value>
    /// A string object for Producer
    /// </value>
    public string Producer
    {
      get
      {
        if (this.infoDictionary == null)
          return (string) null;
        return this.DecodeText(this.infoDictionary["/Producer"]);
      }
    }

    /// <summary>
    ///  <para>A Property to get the Creator of the PDF document</para>
    /// </summary>
    /// <value>string object for Creator</value>
    public string Creator
    {
      get
      {
        if (this.infoDictionary == null)
          return (string) null;
        return this.DecodeText(this.infoDictionary["/Creator"]);
      }
    }

    /// <summary>
    /// <para>A Property to get the Keywords of the PDF document</para>
    /// </summary>
    /// <value>string object for Keywords</value>
    public string Keywords
    {
      get
      {
        if (this.infoDictionary == null)
          return (string) null;
        return this.DecodeText(this.infoDictionary["/Keywords"]);
      }
    }

    /// <summary>
    /// <para>A Property to get the Subject of the PDF document</para>
    /// </summary>
    /// <value>string object for Subject</value>
    public string Subject
    {
      get
      {
        if (this.infoDictionary == null)
          return (string) null;
        return this.DecodeText(this.infoDictionary["/Subject"]);
      }
    }

    /// <summary>
    /// <para> A Property to get the creation date of the PDF document </para>
    /// </summary>
    /// <value>
    ///  It will return DateTime minvalue if date not found else DateTime object;
    /// </value>
    public DateTime CreationDate
    {
      get
      {
        // MinValue when there is no info dictionary or no /CreationDate; otherwise the decoded
        // text goes through gba and then gca.
        if (this.infoDictionary == null || this.infoDictionary["/CreationDate"] == null)
          return DateTime.MinValue;
        return PdfUtil.gca(PdfUtil.gba(this.DecodeText(this.infoDictionary["/CreationDate"])));
      }
    }

    /// <summary>
    /// <para> A  Property For getting the creation date as string  of the PDF document </para>
    /// </summary>
    /// <value>
    /// It will return null if date not found else string of date
    /// </value>
    public string CreationDateString
    {
      get
      {
        // Same lookup as CreationDate, formatted by gcb, with null instead of MinValue when
        // missing.
        if (this.infoDictionary == null || this.infoDictionary["/CreationDate"] == null)
          return (string) null;
        return PdfUtil.gcb(PdfUtil.gba(this.DecodeText(this.infoDictionary["/CreationDate"])));
      }
    }

    /// <summary>
    /// <para> A DateTime Property to get the modified date of the PDF document </para>
    /// </summary>
    /// <value>
    ///  It will return DateTime minvalue if date not found else DateTime object;
    /// </value>
    public DateTime ModificationDate
    {
      get
      {
        // Same pattern as CreationDate, applied to /ModDate.
        if (this.infoDictionary == null || this.infoDictionary["/ModDate"] == null)
          return DateTime.MinValue;
        return PdfUtil.gca(PdfUtil.gba(this.DecodeText(this.infoDictionary["/ModDate"])));
      }
    }

    /// <summary>
    /// <para> A  string Property For getting the modified date as string  of the PDF document </para>
    /// </summary>
    /// <value>
    /// It will return null if date not found else string of date
    /// </value>
    public string ModificationDateString
    {
      get
      {
        // Same pattern as CreationDateString, applied to /ModDate.
        if (this.infoDictionary == null || this.infoDictionary["/ModDate"] == null)
          return (string) null;
        return PdfUtil.gcb(PdfUtil.gba(this.DecodeText(this.infoDictionary["/ModDate"])));
      }
    }

    public bool CanPrint
    {
      get
      {
        // Unencrypted documents allow everything; otherwise bit 4 of /P decides. With /P -44,
        // whose low byte is 0xD4, bits 4 and 16 are set and bits 8 and 32 are clear, so printing
        // and copying are allowed but modifying and annotating are not.
        if (this.encryptDictionary != null)
          return (this.permissions & 4L) == 4L;
        return true;
      }
    }

    public bool CanModify
    {
      get
      {
        if (this.encryptDictionary != null)
          return (this.permissions & 8L) == 8L;
        return true;
      }
    }

    public bool CanCopy
    {
      get
      {
        if (this.encryptDictionary != null)
          return (this.permissions & 16L) == 16L;
        return true;
      }
    }

    public bool CanAnnotate
    {
      get
      {
        if (this.encryptDictionary != null)
          return (this.permissions & 32L) == 32L;
        return true;
      }
    }

    public bool CanFillFormFields
    {
      get
      {
        // Only revision 3 and above test this bit; revision 2 or lower always answers true.
        if (this.encryptDictionary != null && (int) this.revision > 2)
          return (this.permissions & 256L) == 256L;
        return true;
      }
    }

    public bool CanExtractContent
    {
      get
      {
        // Revision 2 or lower reuses bit 16, the copy bit; later revisions test bit 512.
        if (this.encryptDictionary != null && (int) this.revision <= 2)
          return (this.permissions & 16L) == 16L;
        if (this.encryptDictionary != null && (int) this.revision > 2)
          return (this.permissions & 512L) == 512L;
        return true;
      }
    }

    public bool CanAssemble
    {
      get
      {
        // Bit 1024, tested only for revision 3 and above.
        if (this.encryptDictionary != null && (int) this.revision > 2)
          return (this.permissions & 1024L) == 1024L;
        return true;
      }
    }

    public bool CanPrintHighQuality
    {
      get
      {
        // Bit 2048, tested only for revision 3 and above.
        if (this.encryptDictionary != null && (int) this.revision > 2)
          return (this.permissions & 2048L) == 2048L;
        return true;
      }
    }

    /// <summary> Read a string and decode it
    /// based on encoding (if any) and return
    /// format (string with Unicode only, or ASCII only)
    /// </summary>
    /// <param name="s"> Encoded string</param>
    /// <returns>decoded string or null</returns>
    public string DecodeText(string s)
    {
      // Same as ResolveValue with decode true.
      return this.ResolveValue(s, true);
    }

    /// <summary> Read a string and decode it
    /// based on encoding (if any) and return
    /// format (string with Unicode only, or ASCII only)
    /// </summary>
    /// <param name="s">Encoded string</param>
    /// <returns>decoded string or null</returns>
    public string ResolveValue(string s, bool decode)
    {
      if (s == null)
        return (string) null;
      // Text without '(' or '<' that splits into exactly three tokens ending in R is treated as an
      // indirect reference, so "12 0 R" becomes FormatReference(12), the resolved object text.
      // Anything else, including literal and hex strings, goes through PdfUtil.gba.
      if (s.IndexOf('(') < 0 && s.IndexOf('<') < 0)
      {
        string[] parts = s.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 3 && parts[2] == "R")
          return this.FormatReference(PdfUtil.fxd(parts[0]));
      }
      return PdfUtil.gba(s);
    }

    public List<PageEntry> Pages
    {
      get
      {
        return this.pages;
      }
    }

    /// <summary>Read all embedded files and create a list of them.</summary>
    /// <value>Returns Files wrapped in List format</value>
    public List<PortfolioEntry> Attachments
    {
      get
      {
        // The first read loads the list; later reads return the same list, even when loading
        // failed and left it empty.
        if (this.attachments == null)
          this.LoadAttachments();
        return this.attachments;
      }
    }

    /// <summary>Read all embedded files from all AcroForms and create a list of them.</summary>
    /// <value>Returns Files wrapped in List format</value>
    public List<PortfolioEntry> FormFields
    {
      get
      {
        // Filled during OpenStream by LoadFormFields; it stays empty for encrypted or image input.
        return this.formFields;
      }
    }

    internal PdfDictionary FormResources
    {
      get
      {
        return this.formResources;
      }
    }

    public List<PdfObject> Streams
    {
      get
      {
        return this.streams;
      }
    }

    public int ObjectCount
    {
      get
      {
        return this.objectCount;
      }
    }

    internal bool LoadStream(Stream a, bool f156)
    {
      // Loads without collecting stream objects, because isContinue is false.
      return this.OpenStream(a, f156, false);
    }

    /// <summary>
    /// Loading order matters. ReadFooter fills XrefTables, which IsEncrypted inspects;
    /// ReadAllObjects records the object streams that compressed lookups need; ReadInfoAndRoot sets
    /// the catalog that ReadPages reads. Encrypted files get only their objects and encryption
    /// dictionary, so Pages stays empty.
    /// </summary>
    internal bool OpenStream(Stream fileStream, bool isAccessible, bool isContinue)
    {
      // The signature test reads from the stream, so the position is reset both before and after
      // it.
      fileStream.Position = 0L;
      if (PdfUtil.gcy(fileStream) != PdfUtil.fv.Pdf)
        this.documentType = DocumentState.Image;
      fileStream.Position = 0L;
      this.baseStream = fileStream;
      if (this.documentType == DocumentState.Pdf)
      {
        this.StrictMode = isAccessible;
        this.complianceChecked = false;
      }
      // Replaces the object tables so that a reused instance does not mix in earlier content.
      this.InitializeCollections();
      this.SetProgress(10.0);
      if (this.documentType == DocumentState.Image)
      {
        this.version = "0";
        this.ReadPages();
      }
      else if (this.documentType == DocumentState.Pdf)
      {
        this.version = this.ReadHeaderVersion();
        this.SetProgress(20.0);
        this.ReadFooter();
        this.SetProgress(30.0);
        if (!this.IsEncrypted)
        {
          this.ReadAllObjects(isContinue);
          this.SetProgress(40.0);
          this.ReadInfoAndRoot();
          this.SetProgress(50.0);
          this.ReadPages();
          this.LoadFormFields();
          this.SetProgress(70.0);
          this.SetProgress(80.0);
          // In accessible mode any attachment is an error; reading Attachments here makes
          // LoadAttachments run during loading.
          if (isAccessible && this.Attachments.Count > 0)
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.ftc);
          }
          this.SetProgress(90.0);
        }
        else
        {
          // In accessible mode encryption itself is reported with fso. The objects and the
          // encryption dictionary are still read, which sets revision and permissions.
          if (isAccessible)
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.fso);
          }
          this.ReadAllObjects(isContinue);
          this.ReadEncryption();
        }
      }
      return true;
    }

    /// <summary>
    /// Creates fresh containers for every table the loaders fill and puts the object count back at
    /// zero.
    /// </summary>
    internal void InitializeCollections()
    {
      this.ObjectsByKey = new Dictionary<ObjectKey, PdfObject>();
      this.streams = new List<PdfObject>();
      this.objectStreams = new List<ObjectStream>();
      this.pages = new List<PageEntry>();
      this.XrefTables = new List<XrefTable>();
      this.formFields = new List<PortfolioEntry>();
      this.objectCount = 0;
    }

    /// <summary>
    /// Takes /Info and /Root from the first table whose trailer has them, which is the newest
    /// section. A missing /Root leaves catalog null.
    /// </summary>
    private void ReadInfoAndRoot()
    {
      string str = "";
      foreach (XrefTable table in this.XrefTables)
      {
        if (table.alfm["/Info"] != null)
        {
          str = table.alfm["/Info"];
          break;
        }
      }
      if (str.Length > 0)
      {
        int num = PdfUtil.fwz(str);
        this.infoDictionary = this.GetDictionary(num);
      }
      str = "";
      foreach (XrefTable table in this.XrefTables)
      {
        if (table.alfm["/Root"] != null)
        {
          str = table.alfm["/Root"];
          break;
        }
      }
      if (!(str.Length > 0))
        return;
      this.rootObjectNumber = PdfUtil.fwz(str);
      this.catalog = this.GetDictionary(this.rootObjectNumber);
    }

    /// <summary>
    /// Reads /Encrypt from the newest trailer that has it, inline when fyw finds '&lt;' and by
    /// object number otherwise. /R must parse as a byte and /P as a long, or loading throws; /P
    /// stays signed, as in -44.
    /// </summary>
    private void ReadEncryption()
    {
      string str = "";
      foreach (XrefTable table in this.XrefTables)
      {
        if (table.alfm["/Encrypt"] != null)
        {
          str = table.alfm["/Encrypt"];
          break;
        }
      }
      if (!(str.Length > 0))
        return;
      if (!PdfUtil.fyw(str, '<'))
      {
        int num = PdfUtil.fwz(str);
        this.encryptDictionary = this.GetDictionary(num);
      }
      else
        this.encryptDictionary = new PdfDictionary(str);
      this.revision = byte.Parse(this.encryptDictionary["/R"]);
      this.permissions = long.Parse(this.encryptDictionary["/P"]);
    }

    /// <summary> Read the object of given position, and return its
    /// string, create an PdfObject from found Dictionary, or other
    /// </summary>
    public PdfDictionary GetDictionary(int objnr)
    {
      // Uses the file offset when the cross-reference has one; otherwise it searches the object
      // streams by decimal number. It returns an empty dictionary rather than null when nothing is
      // found.
      long index = this.GetObjectOffset(objnr);
      if (index < 0L)
      {
        foreach (ObjectStream objectStream in this.objectStreams)
        {
          if (objectStream.fno(objnr.ToString((IFormatProvider) CultureInfo.InvariantCulture)))
            return new PdfDictionary(objectStream[objnr.ToString((IFormatProvider) CultureInfo.InvariantCulture)]);
        }
        return new PdfDictionary("<<>>");
      }
      else
        return this.ReadDictionaryAt(index);
    }

    /// <summary> Read the object with given string, return its string,
    /// create an PdfObject from found Dictionary, or other
    /// </summary>
    public PdfDictionary ResolveDictionary(string reference)
    {
      // Returns null for null or empty text, an inline dictionary when gby accepts the text, null
      // when fwz gives -1, and otherwise the object looked up by number.
      if (string.IsNullOrEmpty(reference))
        return (PdfDictionary) null;
      if (PdfUtil.gby(reference))
        return new PdfDictionary(reference);
      int objnr = PdfUtil.fwz(reference);
      if (objnr == -1)
        return (PdfDictionary) null;
      return this.GetDictionary(objnr);
    }

    public bool HasAttachments
    {
      get
      {
        // True when an /EmbeddedFiles tree was seen. Otherwise, when LoadAttachments found entries
        // by other routes, the answer is needsRendering; no attachments gives false.
        if (this.hasEmbeddedFiles)
          return true;
        if (this.Attachments.Count > 0)
          return this.needsRendering;
        return false;
      }
    }

    public bool NeedsRendering
    {
      get
      {
        return this.needsRendering;
      }
    }

    /// <summary> Find encryption information in the document - determine if we
    /// can inspect deeper.
    /// </summary>
    public bool IsEncrypted
    {
      get
      {
        // The document counts as encrypted as soon as any section's trailer reports alcr.
        foreach (XrefTable table in this.XrefTables)
        {
          if (table.alfm.alcr)
            return true;
        }
        return false;
      }
    }

    /// <summary> Read an object at given position in this.File</summary>
    public PdfObject ReadObjectAtOffset(long offset)
    {
      // Reads the object at offset. When its dictionary declares a positive length, the stream
      // data is read from the same offset; otherwise the returned text goes through fym. Every
      // object read here passes CheckStreamObject.
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      int objectNumber;
      PdfDictionary dictionary;
      string hex = this.ReadObject(out objectNumber, out dictionary);
      int length = -1;
      if (dictionary != null)
        length = this.GetStreamLength(dictionary);
      byte[] bufferx = length > 0 ? this.ReadStreamAt(length, offset) : PdfUtil.fym(hex);
      PdfObject pdfObject = new PdfObject(offset, objectNumber, dictionary, bufferx);
      this.CheckStreamObject(pdfObject);
      return pdfObject;
    }

    /// <summary> Read an object with nummer nr from this.File</summary>
    public PdfObject GetObject(int objnr)
    {
      // Direct objects are read from their offset. Compressed ones come from the first object
      // stream that holds the number: text starting with '[' is wrapped as /ObjectAsArray, text
      // starting with '<' becomes the dictionary, and other text becomes bytes via fym. A
      // compressed result carries offset -1.
      long index = this.GetObjectOffset(objnr);
      if (index < 0L)
      {
        string str = "";
        foreach (ObjectStream objectStream in this.objectStreams)
        {
          string key = objnr.ToString((IFormatProvider) CultureInfo.InvariantCulture);
          if (objectStream.fno(key))
          {
            str = objectStream[key].Trim();
            break;
          }
        }
        PdfObject pdfObject;
        if (PdfUtil.fyw(str, '['))
          pdfObject = new PdfObject(index, objnr, new PdfDictionary("<</ObjectAsArray " + str + ">>"), (byte[]) null);
        else if (PdfUtil.fyw(str, '<') || PdfUtil.fyw(str, '['))
          pdfObject = new PdfObject(index, objnr, new PdfDictionary(str), (byte[]) null);
        else
          pdfObject = new PdfObject(index, objnr, (PdfDictionary) null, PdfUtil.fym(str));
        // Compressed objects are checked only in strict mode, unlike ReadObjectAtOffset, which
        // always checks.
        if (this.StrictMode)
          this.CheckStreamObject(pdfObject);
        return pdfObject;
      }
      else
        return this.ReadObjectAtOffset(index);
    }

    /// <summary> Read an object with the given reference from this.File</summary>
    public PdfObject GetObjectByKey(ObjectKey reference)
    {
      // Same as GetObject, but located through the alfj key map; the object-stream search uses
      // reference.fom as the number.
      long num1 = this.GetObjectOffsetByKey(reference);
      if (num1 < 0L)
      {
        string str = "";
        foreach (ObjectStream objectStream in this.objectStreams)
        {
          string key = reference.fom.ToString((IFormatProvider) CultureInfo.InvariantCulture);
          if (objectStream.fno(key))
          {
            str = objectStream[key].Trim();
            break;
          }
        }
        PdfObject pdfObject;
        if (PdfUtil.fyw(str, '['))
          pdfObject = new PdfObject(num1, reference, new PdfDictionary("<</ObjectAsArray " + str + ">>"), (byte[]) null);
        else if (PdfUtil.fyw(str, '<') || PdfUtil.fyw(str, '['))
          pdfObject = new PdfObject(num1, reference, new PdfDictionary(str), (byte[]) null);
        else
          pdfObject = new PdfObject(num1, reference, (PdfDictionary) null, PdfUtil.fym(str));
        if (this.StrictMode)
          this.CheckStreamObject(pdfObject);
        return pdfObject;
      }
      else
        return this.ReadObjectAtOffset(num1);
    }

    /// <summary> Return the file position of an object with the
    /// given number.
    /// </summary>
    /// <returns>offset to an object in File</returns>
    private long GetObjectOffset(int objnr)
    {
      // The first table containing the number wins, and ReadXref stores the startxref section
      // before its /Prev ones, so the latest revision of an object is used. Type 'c' entries and
      // unknown numbers give -1, which sends callers to the object streams. The object scans may
      // have overwritten alfk with the number actually found at each offset, or with -1.
      foreach (XrefTable table in this.XrefTables)
      {
        if (table.alfk.Contains(objnr))
        {
          XrefEntry entry = table.alfl[table.alfk.IndexOf(objnr)];
          entry.alfh = true;
          if (entry.Type == 'c')
            return -1;
          return entry.alfd;
        }
      }
      return -1;
    }

    /// <summary> Return the file position of an object with the
    /// given number.
    /// </summary>
    private long GetObjectOffsetByKey(ObjectKey reference)
    {
      foreach (XrefTable table in this.XrefTables)
      {
        if (table.alfj.ContainsKey(reference))
        {
          XrefEntry entry = table.alfl[table.alfj[reference]];
          entry.alfh = true;
          if (entry.Type == 'c')
            return -1;
          return entry.alfd;
        }
      }
      return -1;
    }

    /// <summary> Read all /Pages in the Catalog. Pages are contained in a tree,
    /// where nodes are called: /Pages (has /Kids - other nodes, or
    /// /Count - number), and leaves are called: /Page.
    /// </summary>
    private void ReadPages()
    {
      // The page list is rebuilt from scratch on every call.
      this.pages.Clear();
      if (this.documentType == DocumentState.Image)
      {
        // GDI+ requires the source stream to stay open for the image's lifetime; the position is
        // reset afterwards for other readers. One entry is created per page frame.
        this.image = Image.FromStream(this.baseStream);
        this.baseStream.Position = 0L;
        int frameCount = this.image.GetFrameCount(FrameDimension.Page);
        for (int index = 0; index < frameCount; ++index)
          this.pages.Add(new PageEntry(index, this));
      }
      else
      {
        // /Pages may be inline or a reference. A referenced node is read from its offset or, when
        // compressed, from an object stream; failing both throws DocumentParseException.
        string str = this.catalog["/Pages"];
        PdfDictionary dictionary = (PdfDictionary) null;
        if (PdfUtil.fyw(str, '<'))
        {
          dictionary = new PdfDictionary(str);
        }
        else
        {
          int nRefReference = PdfUtil.fwz(str);
          long index1 = this.GetObjectOffset(nRefReference);
          if (index1 < 0L)
          {
            foreach (ObjectStream objectStream in this.objectStreams)
            {
              if (objectStream.fno(nRefReference.ToString((IFormatProvider) CultureInfo.InvariantCulture)))
              {
                string dictionaryString = objectStream[nRefReference.ToString((IFormatProvider) CultureInfo.InvariantCulture)];
                dictionary = new PdfDictionary(dictionaryString);
                break;
              }
            }
          }
          else
          {
            this.baseStream.Seek(index1, SeekOrigin.Begin);
            dictionary = this.ReadDictionary();
          }
        }
        if (dictionary == null)
          throw new DocumentParseException("damaged PDF document: can not read pages information");
        // A node with /Pages but no /Kids is replaced by the first dictionary of that /Pages
        // value; an empty result throws.
        if (!dictionary.Contains("/Kids") && dictionary.Contains("/Pages"))
        {
          str = dictionary["/Pages"];
          PdfDictionary[] dictionaries = PdfUtil.fxb(str, this);
          dictionary = dictionaries == null || dictionaries.Length == 0 ? throw new DocumentParseException("damaged PDF document: can not read pages information") : dictionaries[0];
        }
        // A /Count that fxf cannot parse and that resolves to empty text throws
        // FeatureDisabledException here.
        this.ParseCount(dictionary["/Count"]);
        // /Rotate may be a reference, whose stream bytes are turned into text. The number is
        // rounded, so "90" sets Rotation to 90 and hasRotation to true, while "0" leaves
        // hasRotation false.
        if (dictionary["/Rotate"] != null)
        {
          string str1 = (string) null;
          int value = -1;
          if (PdfUtil.fwx(dictionary["/Rotate"], out value))
          {
            PdfObject rotateObject = this.GetObject(value);
            str1 = PdfUtil.fyj(rotateObject.alez).Trim();
          }
          else
            str1 = dictionary["/Rotate"];
          if (str1 != null)
          {
            this.Rotation = (int) Math.Round((double) PdfUtil.fyh(str1), 0);
            this.hasRotation = this.Rotation != 0;
          }
        }
        // /Kids is resolved when gbz rejects the text. Inline kid dictionaries each become a page;
        // otherwise each referenced kid is expanded by CollectPages in array order.
        string input = dictionary["/Kids"];
        if (!PdfUtil.gbz(input))
          input = this.ResolveReference(input).Trim();
        if (input.IndexOf("<<") > -1 && input.IndexOf(">>") > -1)
        {
          foreach (PdfDictionary kid in PdfUtil.fxb(input, this))
            this.pages.Add(new PageEntry(kid, this));
        }
        else
        {
          List<NameTreeEntry> kids = PdfUtil.gcj(input, this);
          for (int index2 = 0; index2 < kids.Count; ++index2)
          {
            NameTreeEntry kid = kids[index2];
            this.CollectPages(this.pages, kid.fnk.fom);
          }
        }
      }
    }

    /// <summary>
    /// Tries fxf on the text first. On failure the text is resolved as a reference and parsed with
    /// fxd, and an empty result throws.
    /// </summary>
    private int ParseCount(string countstr)
    {
      int num1 = -1;
      if (!PdfUtil.fxf(countstr, ref num1))
      {
        string str = this.ResolveReference(countstr);
        if (string.IsNullOrEmpty(str))
          throw new FeatureDisabledException(string.Format("Can not convert {0} to int", (object) countstr));
        num1 = PdfUtil.fxd(str.Trim());
      }
      return num1;
    }

    /// <summary>
    /// Runs once and afterwards returns the cached count. It scans every entry in every table:
    /// direct entries are validated with IsObjectAt, their real object number is stored into alfk,
    /// and their dictionaries go to ReadNamesEntry; compressed entries are read from their object
    /// stream. Any exception clears the list and returns 0.
    /// </summary>
    public int LoadAttachments()
    {
      if (this.attachments != null)
        return this.attachments.Count;
      this.attachments = new List<PortfolioEntry>();
      try
      {
        foreach (XrefTable table in this.XrefTables)
        {
          for (int index1 = 0; index1 < table.alfl.Count; ++index1)
          {
            XrefEntry entry = table.alfl[index1];
            if (entry.Type == 'n')
            {
              if (entry.alfd != 0L)
              {
                // Offsets that do not start an object are marked -1 in alfk, so later lookups skip
                // them.
                if (this.IsObjectAt(entry.alfd))
                {
                  this.baseStream.Seek(entry.alfd, SeekOrigin.Begin);
                  int objectNr;
                  PdfDictionary dictionary;
                  this.ReadObject(out objectNr, out dictionary);
                  table.alfk[index1] = objectNr;
                  if (dictionary != null)
                    this.ReadNamesEntry(dictionary, objectNr);
                }
                else
                  table.alfk[index1] = -1;
              }
            }
            else if (entry.Type == 'c')
            {
              ObjectStream objectStream = (ObjectStream) null;
              for (int index2 = 0; index2 < this.objectStreams.Count; ++index2)
              {
                if (this.objectStreams[index2].alex == entry.alfd)
                {
                  objectStream = this.objectStreams[index2];
                  break;
                }
              }
              if (objectStream != null)
              {
                // /N gives the number of objects in the stream. The code reads fnm at even
                // positions 0, 2, 4 and so on, and uses each value both as the lookup key and as
                // the object number.
                int count = PdfUtil.fxd(objectStream.aley["/N"]);
                for (int index2 = 0; index2 < count; ++index2)
                {
                  PdfDictionary dictionary = new PdfDictionary(objectStream[objectStream.fnm[index2 * 2]]);
                  string s = objectStream.fnm[index2 * 2];
                  this.ReadNamesEntry(dictionary, PdfUtil.fxd(s));
                }
              }
            }
          }
        }
        return this.attachments.Count;
      }
      catch
      {
        this.attachments.Clear();
        return 0;
      }
    }

    /// <summary>
    /// For reading all attachement in AcroForm
    /// </summary>
    public int LoadFormFields()
    {
      // The result is cached only when non-empty, so a document without form entries is rescanned
      // on each call.
      if (this.formFields.Count > 0)
        return this.formFields.Count;
      try
      {
        foreach (XrefTable table in this.XrefTables)
        {
          for (int index1 = 0; index1 < table.alfl.Count; ++index1)
          {
            XrefEntry entry = table.alfl[index1];
            if (entry.Type == 'n')
            {
              if (entry.alfd != 0L)
              {
                if (this.IsObjectAt(entry.alfd))
                {
                  this.baseStream.Seek(entry.alfd, SeekOrigin.Begin);
                  int objectNr;
                  PdfDictionary pdfdict;
                  this.ReadObject(out objectNr, out pdfdict);
                  table.alfk[index1] = objectNr;
                  // Only dictionaries where alde holds are examined. The /AcroForm value is loaded
                  // by number when it splits into three tokens with a numeric first one, or parsed
                  // inline when gby accepts it.
                  if (pdfdict != null && pdfdict.alde)
                  {
                    if (!string.IsNullOrEmpty(pdfdict["/NeedsRendering"]) && pdfdict["/NeedsRendering"].ToLower() == "true")
                      this.needsRendering = true;
                    string s = pdfdict["/AcroForm"];
                    if (!string.IsNullOrEmpty(s))
                    {
                      PdfDictionary pdfdict1 = (PdfDictionary) null;
                      int result = 0;
                      if (s.Split(' ', '\n').Length == 3 && PdfUtil.fxf(s.Split(' ', '\n')[0], ref result))
                        pdfdict1 = this.GetDictionary(result);
                      else if (PdfUtil.gby(s))
                        pdfdict1 = new PdfDictionary(s);
                      string str = "";
                      if (pdfdict1["/XFA"] != null)
                        str = pdfdict1["/XFA"];
                      // Each /XFA name tree entry becomes form entries through CreateNamedEntries
                      // with dataxfa true, keeping the entry's name.
                      if (!string.IsNullOrEmpty(str))
                      {
                        List<NameTreeEntry> entries = PdfUtil.gcj(str, this);
                        foreach (NameTreeEntry treeEntry in entries)
                        {
                          int num = treeEntry.fnk.fom;
                          this.formFields.AddRange((IEnumerable<PortfolioEntry>) this.CreateNamedEntries(true, num, -1, treeEntry.Name));
                        }
                      }
                      string input = "";
                      if (pdfdict1["/DR"] != null)
                        input = pdfdict1["/DR"];
                      // /DR becomes FormResources, so a later AcroForm overwrites an earlier one.
                      if (!string.IsNullOrEmpty(input))
                        this.formResources = this.ResolveDictionary(input);
                    }
                  }
                }
                else
                  table.alfk[index1] = -1;
              }
            }
          }
        }
        return this.formFields.Count;
      }
      catch
      {
        this.formFields.Clear();
        return 0;
      }
    }

    /// <summary>
    /// FOR READING Attachment OR embedded file one by one.
    /// </summary>
    private void ReadNamesEntry(PdfDictionary pdfdict, int objectNr)
    {
      // When alde holds, /NeedsRendering is noted and /Names, if present, replaces the dictionary.
      // The replacement is a resolved inline dictionary, resolved text wrapped in << >>, or the
      // first value from gbj, loaded by number when it is an int.
      if (pdfdict.alde)
      {
        if (pdfdict["/NeedsRendering"] != null && !string.IsNullOrEmpty(pdfdict["/NeedsRendering"]) && pdfdict["/NeedsRendering"].ToLower() == "true")
          this.needsRendering = true;
        if (pdfdict["/Names"] != null)
        {
          string dictionaryString = pdfdict["/Names"];
          string s = this.ResolveReferences(dictionaryString);
          if (PdfUtil.gby(s))
            pdfdict = new PdfDictionary(s);
          else if (s != dictionaryString)
            pdfdict = new PdfDictionary("<<" + this.ResolveReferences(dictionaryString) + ">>");
          else
          {
            object[] values = PdfUtil.gbj(dictionaryString);
            if (values[0] is int)
              pdfdict = this.GetDictionary((int) values[0]);
            else
              pdfdict = (PdfDictionary) values[0];
          }
        }
        this.ReadEmbeddedFiles(pdfdict, objectNr);
      }
      else
      {
        this.ReadEmbeddedFiles(pdfdict, objectNr);
      }
    }

    /// <summary>
    /// FOR READING Attachment OR embedded file one by one.
    /// </summary>
    private void ReadEmbeddedFiles(PdfDictionary pdfdict, int objectNr)
    {
      // Handles three cases. A dictionary where aldd holds is matched to its file specification by
      // FindFileSpec; one with /EmbeddedFiles is walked as a name tree; one with /Subtype
      // /FileAttachment uses its /FS reference. Results are merged into attachments by
      // PortfolioEntry.MergeEntries.
      if (pdfdict.aldd)
      {
        int num = this.FindFileSpec(objectNr);
        PortfolioEntry.MergeEntries(this.attachments, this.CreateEntries(false, objectNr, num));
      }
      else
      {
        if (pdfdict["/EmbeddedFiles"] != null)
        {
          string str1 = pdfdict["/EmbeddedFiles"];
          PdfDictionary embeddedFiles = this.ResolveDictionary(str1);
          // An empty or unresolvable tree returns before hasEmbeddedFiles is set.
          if (embeddedFiles == null || embeddedFiles.Count == 0)
            return;
          this.hasEmbeddedFiles = true;
          string str2 = embeddedFiles["/Kids"];
          if (string.IsNullOrEmpty(str2))
            str2 = embeddedFiles["/Names"];
          List<NameTreeEntry> entries = PdfUtil.gcj(str2, this);
          foreach (NameTreeEntry treeEntry in entries)
          {
            int objnr = treeEntry.fnk.fom;
            PortfolioEntry.MergeEntries(this.attachments, this.CreateEntriesFromTree(false, -1, objnr, treeEntry.fnl, treeEntry.Name));
          }
        }
        else
        {
          if (pdfdict["/Subtype"] == null || !(pdfdict["/Subtype"] == "/FileAttachment"))
            return;
          string str = pdfdict["/FS"];
          int nRefReference = PdfUtil.fwz(str);
          PortfolioEntry.MergeEntries(this.attachments, this.CreateEntries(false, -1, nRefReference));
        }
      }
    }

    private PortfolioEntry[] CreateEntries(bool dataxfa, int objectNr, int objectGen)
    {
      return this.CreateEntriesFromTree(dataxfa, objectNr, objectGen, (PdfDictionary) null, "");
    }

    private PortfolioEntry[] CreateNamedEntries(bool dataxfa, int objectNr, int objectGen, string name)
    {
      return this.CreateEntriesFromTree(dataxfa, objectNr, objectGen, (PdfDictionary) null, name);
    }

    /// <summary>
    /// Takes a /Names or /Kids value from arrayobj, else from objectNr, else from objectGen. When
    /// fyu accepts it against '[', each tree entry is expanded recursively by object number.
    /// Otherwise one entry is created, unless the target list already holds one with the same
    /// ObjectNumber or ObjectIndex, and it is kept only when IsValid.
    /// </summary>
    private PortfolioEntry[] CreateEntriesFromTree(bool dataxfa, int objectNr, int objectGen, PdfDictionary arrayobj, string name)
    {
      string input = null;
      if (arrayobj != null)
      {
        input = arrayobj["/Names"];
        if (string.IsNullOrEmpty(input))
          input = arrayobj["/Kids"];
      }
      else if (objectNr > -1)
      {
        PdfDictionary dictionaryObject = this.GetDictionary(objectNr);
        input = dictionaryObject["/Names"];
        if (string.IsNullOrEmpty(input))
          input = dictionaryObject["/Kids"];
      }
      else if (objectGen > -1)
      {
        PdfDictionary dictionaryObject = this.GetDictionary(objectGen);
        input = dictionaryObject["/Names"];
        if (string.IsNullOrEmpty(input))
          input = dictionaryObject["/Kids"];
      }
      if (!string.IsNullOrEmpty(input) && PdfUtil.fyu(input, "["))
      {
        List<NameTreeEntry> entries = PdfUtil.gcj(input, this);
        List<PortfolioEntry> children = new List<PortfolioEntry>();
        foreach (NameTreeEntry treeEntry in entries)
        {
          int nNumber = treeEntry.fnk.fom;
          children.AddRange((IEnumerable<PortfolioEntry>) this.CreateEntries(dataxfa, -1, nNumber));
        }
        return children.ToArray();
      }
      List<PortfolioEntry> result = new List<PortfolioEntry>();
      bool flag = false;
      if (objectNr > -1 || objectGen > -1)
      {
        // dataxfa picks which list is checked for duplicates: FormFields for XFA, attachments
        // otherwise.
        List<PortfolioEntry> existing = !dataxfa ? this.attachments : this.FormFields;
        foreach (PortfolioEntry entry in existing)
        {
          if (objectNr > -1 && entry.ObjectNumber == objectNr)
          {
            flag = true;
            break;
          }
          if (objectGen > -1 && entry.ObjectIndex == objectGen)
          {
            flag = true;
            break;
          }
        }
      }
      if (!flag)
      {
        // Entries that fail validation are disposed at once instead of being returned.
        PortfolioEntry entry = objectNr > -1 || objectGen > -1 ? new PortfolioEntry(objectNr, objectGen, this, name) : new PortfolioEntry(arrayobj, this, name);
        if (entry.IsValid)
          result.Add(entry);
        else
          entry.Dispose();
      }
      return result.ToArray();
    }

    /// <summary>
    /// Reads the node by offset or from an object stream, and skips a node that cannot be found. A
    /// /Pages node recurses into each kid except one that points back at itself; any other node
    /// becomes a page entry by number.
    /// </summary>
    private void CollectPages(List<PageEntry> target, int nRefPage)
    {
      long index1 = this.GetObjectOffset(nRefPage);
      PdfDictionary dictionary = (PdfDictionary) null;
      if (index1 < 0L)
      {
        string key = nRefPage.ToString((IFormatProvider) CultureInfo.InvariantCulture);
        foreach (ObjectStream objectStream in this.objectStreams)
        {
          if (objectStream.fno(key))
          {
            dictionary = new PdfDictionary(objectStream[key]);
            break;
          }
        }
      }
      else
        dictionary = this.ReadDictionaryAt(index1);
      if (dictionary == null)
        return;
      if (dictionary.fgl("/Pages"))
      {
        string input = dictionary["/Kids"];
        List<NameTreeEntry> kids = PdfUtil.gcj(input, this);
        foreach (NameTreeEntry kid in kids)
        {
          int nRefPage1 = kid.fnk.fom;
          if (nRefPage1 != nRefPage)
            this.CollectPages(target, nRefPage1);
        }
      }
      else
        target.Add(new PageEntry(nRefPage, this));
    }

    /// <summary>
    /// <para>This method will Read PDF Version from the PDF File</para>
    /// </summary>
    /// <returns>PDF Version</returns>
    public string ReadHeaderVersion()
    {
      // Scans bytes from the start, skipping zero bytes, until fzp reports "%PDF-"; a missing
      // signature throws. Characters are then collected until one of the terminator tests passes,
      // and the terminator itself is dropped, leaving the version text after the dash.
      try
      {
        this.baseStream.Seek(0L, SeekOrigin.Begin);
        StringBuilder stringBuilder = new StringBuilder();
        bool flag = false;
        while (true)
        {
          int num = this.baseStream.ReadByte();
          if (num == -1)
            break;
          if (num > 0)
          {
            stringBuilder.Append(Convert.ToChar(num));
            if (PdfUtil.fzp(stringBuilder, "%PDF-"))
            {
              flag = true;
              break;
            }
          }
        }
        if (!flag)
          throw new DocumentParseException("Cannot read PDF Header (no PDF signature found)");
        stringBuilder.Length = 0;
        while (!PdfUtil.gae(stringBuilder) && !PdfUtil.gai(stringBuilder) && (!PdfUtil.fzw(stringBuilder, '%') && !PdfUtil.fzw(stringBuilder, ' ')))
          stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
        stringBuilder.Remove(stringBuilder.Length - 1, 1);
        return stringBuilder.ToString();
      }
      catch (Exception ex)
      {
        throw new DocumentParseException("Cannot read PDF Header", ex);
      }
    }

    /// <summary>
    /// nOffset is used as an object number. The object's dictionary gives the stream length, the
    /// stream is read from the same offset, and the bytes come back with its filters applied.
    /// </summary>
    public byte[] GetObjectBytes(int nOffset)
    {
      long index1 = this.GetObjectOffset(nOffset);
      this.baseStream.Seek(index1, SeekOrigin.Begin);
      PdfDictionary dictionary;
      this.ReadObject(out nOffset, out dictionary);
      int length = this.GetStreamLength(dictionary);
      this.baseStream.Seek(index1, SeekOrigin.Begin);
      byte[] buffer = this.ReadStream(length);
      return StreamFilters.ApplyFilters(new PdfObject(index1, nOffset, dictionary, buffer), this);
    }

    public string FormatReference(int nNr)
    {
      // Always uses generation 0, so 12 becomes "12 0 R".
      return this.ResolveReferences(nNr.ToString() + " 0 R");
    }

    /// <summary> Check for and follow recursive reference objects</summary>
    internal string ResolveReferences(string s)
    {
      // Starts a fresh visited list for ResolveRefs.
      List<string> b = new List<string>();
      string str = this.ResolveRefs(s, ref b);
      b.Clear();
      return str;
    }

    /// <summary> Check for and follow recursive reference objects</summary>
    public string ResolveRefs(string s, ref List<string> visited)
    {
      // Replaces indirect references with the text of the objects they name, recursively. visited
      // holds texts already expanded and can be seeded with stop strings, as GetColorSpaceName
      // does. If gao finds that s and any visited text contain one another, s is returned
      // unchanged, which ends cycles.
      string original = s;
      bool found = false;
      if (visited != null)
      {
        for (int index = 0; index < visited.Count; ++index)
        {
          found = PdfUtil.gao(s, visited[index]) != -1 || PdfUtil.gao(visited[index], s) != -1;
          if (found)
            break;
        }
      }
      if (found)
        return s;
      string[] tokens = PdfUtil.fxr(s);
      // For longer token lists, the first "n g R" triple whose R sits at index 3 or later is
      // resolved, spliced in place of its three tokens, and the text is re-tokenized. This repeats
      // until no triple changes or the resolved text meets a visited entry.
      if (tokens.Length > 3)
      {
        bool replaced;
        do
        {
          replaced = false;
          found = false;
          for (int index = 3; index < tokens.Length; ++index)
          {
            if (tokens[index] != "R")
              continue;
            int number = 0;
            if (!PdfUtil.fxf(tokens[index - 1], ref number) || !PdfUtil.fxf(tokens[index - 2], ref number))
              continue;
            string reference = tokens[index - 2] + " " + tokens[index - 1] + " " + tokens[index];
            string resolved = this.ResolveRefs(reference, ref visited).Trim();
            if (resolved == reference)
              continue;
            if (visited != null)
            {
              for (int visitedIndex = 0; visitedIndex < visited.Count; ++visitedIndex)
              {
                found = PdfUtil.gao(resolved, visited[visitedIndex]) != -1 || PdfUtil.gao(visited[visitedIndex], s) != -1;
                if (found)
                  break;
              }
            }
            StringBuilder rebuilt = new StringBuilder();
            for (int tokenIndex = 0; tokenIndex < tokens.Length; ++tokenIndex)
            {
              if (tokenIndex == index - 2)
                rebuilt.Append(resolved);
              else if (tokenIndex != index - 1 && tokenIndex != index)
                rebuilt.Append(tokens[tokenIndex]);
              if (tokenIndex < tokens.Length - 1)
                rebuilt.Append(" ");
            }
            s = rebuilt.ToString();
            tokens = PdfUtil.fxr(s);
            replaced = true;
            break;
          }
        }
        while (replaced && !found);
        return s;
      }
      // Only a bare "n g R" continues past this point; other short texts return unchanged.
      if (tokens.Length != 3 || tokens[2] != "R")
        return s;
      int objectNumber = PdfUtil.fxd(tokens[0]);
      StringBuilder text = new StringBuilder();
      foreach (XrefTable table in this.XrefTables)
      {
        if (!table.alfk.Contains(objectNumber))
          continue;
        XrefEntry entry = table.alfl[table.alfk.IndexOf(objectNumber)];
        // A compressed entry leaves text empty and falls through to the object-stream search
        // below.
        if (entry.Type == 'c')
          break;
        this.baseStream.Seek(entry.alfd, SeekOrigin.Begin);
        // Reads the object header up to "obj", turning line breaks into spaces.
        while (!PdfUtil.fzm(text, "obj"))
        {
          text.Append(Convert.ToChar(this.baseStream.ReadByte()));
          if (PdfUtil.gae(text) || PdfUtil.gai(text))
          {
            if (PdfUtil.gae(text) && Convert.ToChar(this.baseStream.ReadByte()) != '\n')
              this.baseStream.Seek(-1L, SeekOrigin.Current);
            text.Remove(text.Length - 1, 1);
            text.Append(' ');
          }
        }
        text.Length = 0;
        // Skips one optional CR and one LF after the header. An object starting with "<<" (60 is
        // '<' in ASCII) returns the reference unchanged, so dictionaries are never inlined.
        if (this.baseStream.ReadByte() != 13)
          this.baseStream.Seek(-1L, SeekOrigin.Current);
        if (this.baseStream.ReadByte() != 10)
          this.baseStream.Seek(-1L, SeekOrigin.Current);
        if (this.baseStream.ReadByte() == 60)
        {
          if (this.baseStream.ReadByte() == 60)
            return s;
          this.baseStream.Seek(-2L, SeekOrigin.Current);
        }
        else
          this.baseStream.Seek(-1L, SeekOrigin.Current);
        // Copies the object body. parenDepth tracks literal strings, streamDepth tracks the stream
        // keywords, and previous lets backslash escapes be rewritten as octal digits.
        char current = ' ';
        int parenDepth = 0;
        int streamDepth = 0;
        int value = 0;
        while (value > -1)
        {
          char previous = current;
          value = this.baseStream.ReadByte();
          if (value == -1)
            break;
          current = Convert.ToChar(value);
          int code = current;
          if (PdfUtil.fzp(text, "stream"))
          {
            int next = this.baseStream.ReadByte();
            if (next == 13 || next == 10)
            {
              if (PdfUtil.fzp(text, "endstream"))
                --streamDepth;
              else
                ++streamDepth;
            }
            this.baseStream.Seek(-1L, SeekOrigin.Current);
          }
          // A parenthesis inside stream data, or escaped by a backslash, does not change the
          // depth.
          if (current == '(' && streamDepth == 0 && previous != '\\')
          {
            ++parenDepth;
            text.Append(current);
          }
          else if (parenDepth > 0)
          {
            if (current == ')' && streamDepth == 0 && previous != '\\')
            {
              --parenDepth;
              text.Append(current);
            }
            else if (current == 't' && previous == '\\')
              text.Append("011");
            else if (current == 'f' && previous == '\\')
              text.Append("014");
            else if (current == 'b' && previous == '\\')
              text.Append("010");
            else if (current == 'r' && previous == '\\')
              text.Append("015");
            else if (current == 'n' && previous == '\\')
              text.Append("012");
            else if (current == ')' && previous == '\\')
              text.Append("051");
            else if (current == '(' && previous == '\\')
              text.Append("050");
            else if (current == '\\' && previous == '\\')
            {
              // Inside strings, escapes become three octal digits after the kept backslash, so \t
              // becomes \011. A doubled backslash becomes \134 and clears current, so the next
              // character is not treated as escaped. Other bytes outside 32 to 126, except CR and
              // LF, become a backslash plus three octal digits: 7 gives \007 and 200 gives \310.
              text.Append("134");
              current = ' ';
            }
            else if ((32 > code || code > 126) && code != 10 && code != 13)
              text.Append(string.Format("\\{0:000}", (object) int.Parse(Convert.ToString(code, 8))));
            else
              text.Append(current);
          }
          else
          {
            // Outside strings, CR, LF and tab become spaces, and copying stops at "endobj", which
            // is cut off.
            if (current == '\r' || current == '\n' || current == '\t')
              text.Append(' ');
            else
              text.Append(current);
            if (PdfUtil.fzm(text, "endobj"))
            {
              text.Remove(text.Length - 6, 6);
              break;
            }
            if (PdfUtil.fzp(text, "endobj"))
            {
              text.Remove(text.Length - 6, 6);
              break;
            }
          }
        }
        break;
      }
      // An object found in an object stream replaces whatever was read from the file.
      foreach (ObjectStream objectStream in this.objectStreams)
      {
        if (objectStream.fnm != null && objectStream.fno(tokens[0]))
        {
          text = new StringBuilder(objectStream[tokens[0]]);
          break;
        }
      }
      string content = text.ToString();
      // Indexed color-space arrays skip the gbh step and are later split on spaces, CR, LF and NUL
      // instead of by fxr.
      bool indexed = PdfUtil.fyu(content, "[/Indexed ") || PdfUtil.fyu(content, "[/Indexed\n") || PdfUtil.fyu(content, "[/I ") || PdfUtil.fyu(content, "[/I\n");
      if (!indexed)
        content = PdfUtil.gbh(content);
      // Stops and returns the object text unexpanded when, per gao, it contains a visited entry or
      // the original reference.
      found = false;
      if (visited != null)
      {
        for (int index = 0; index < visited.Count; ++index)
        {
          found = PdfUtil.gao(content, visited[index]) != -1;
          if (found)
            break;
        }
      }
      if (!found)
        found = PdfUtil.gao(content, original) > -1;
      if (found)
        return content;
      string[] parts;
      if (!PdfUtil.fyu(content, "[/Indexed ") && !PdfUtil.fyu(content, "[/Indexed\n") && !PdfUtil.fyu(content, "[/I ") && !PdfUtil.fyu(content, "[/I\n"))
        parts = PdfUtil.fxr(content);
      else
        parts = content.Split(new char[4] { ' ', '\r', '\n', '\0' }, StringSplitOptions.RemoveEmptyEntries);
      StringBuilder result = new StringBuilder();
      // Copies tokens, each followed by a space. At each R preceded by two integers, the number
      // pair already copied is removed and replaced by the recursive expansion.
      for (int index = 0; index < parts.Length; ++index)
      {
        if (parts[index] != "R")
        {
          result.Append(parts[index]);
          result.Append(' ');
          continue;
        }
        int number = 0;
        if (PdfUtil.fxf(parts[index - 1], ref number) && PdfUtil.fxf(parts[index - 2], ref number))
        {
          string reference = parts[index - 2] + " " + parts[index - 1] + " R";
          // Walks back over three spaces to find where the pair began. For result "/A 5 0 " the
          // spaces at 6, 4 and 2 are counted and start becomes 3, leaving "/A ".
          int spaces = 3;
          int start = result.Length - 1;
          for (int position = result.Length - 1; position >= 0; --position)
          {
            if (result[position] == ' ')
              --spaces;
            if (spaces <= 0 || spaces == 1 && position == 0)
            {
              start = position != 0 ? position + 1 : position;
              break;
            }
          }
          result.Remove(start, result.Length - start);
          // Records this object's text before recursing, so a reference back to it stops at the
          // guard above.
          visited.Add(content);
          result.Append(this.ResolveRefs(reference, ref visited));
          result.Append(' ');
        }
        else
        {
          result.Append(parts[index]);
          result.Append(' ');
        }
      }
      // When nothing was copied, the raw object text is returned; a single trailing space is
      // trimmed.
      if (result.Length == 0)
        result = text;
      if (result.Length > 0 && result[result.Length - 1] == ' ')
        result.Remove(result.Length - 1, 1);
      return result.ToString();
    }

    /// <summary>
    /// Stream objects give their filtered bytes as text. Dictionary-only objects give
    /// /ObjectAsArray, or null when it is absent. Anything else gives "".
    /// </summary>
    internal string GetObjectString(int imgObj)
    {
      string s = "";
      PdfObject pdfObject = this.GetObject(imgObj);
      if (pdfObject.alez != null)
      {
        byte[] bytes = StreamFilters.ApplyFilters(pdfObject, this);
        s = PdfUtil.fyj(bytes);
      }
      else if (pdfObject.aley != null && pdfObject.aley.Count > 0)
      {
        if (pdfObject.aley["/ObjectAsArray"] == null)
          return (string) null;
        s = pdfObject.aley["/ObjectAsArray"];
      }
      return s;
    }

    /// <summary>
    /// For returning the color space of a given image
    /// </summary>
    public string GetColorSpaceName(ref PdfObject nImg)
    {
      // Looks for /MyAltColorSpace, then /ColorSpace, then /CS; when none is present the result is
      // "/G".
      string objstr = nImg.aley["/MyAltColorSpace"];
      if (objstr == null)
        objstr = nImg.aley["/ColorSpace"];
      if (objstr == null)
        objstr = nImg.aley["/CS"];
      if (objstr == null)
        return "/G";
      string str1 = "";
      // str1 keeps the indexed form as it was before references are expanded, trimmed of brackets.
      if (PdfUtil.fyu(objstr, "[/Indexed ") || PdfUtil.fyu(objstr, "[/Indexed\n") || PdfUtil.fyu(objstr, "[/I ") || PdfUtil.fyu(objstr, "[/I\n"))
        str1 = objstr.Trim('[', ']');
      objstr = PdfUtil.gbh(objstr);
      // Seeding visited with "/Device" and "/ICC" makes ResolveRefs stop at any text containing
      // them, so device and ICC names stay unexpanded.
      List<string> exclusions = new List<string>();
      exclusions.Add("/Device");
      exclusions.Add("/ICC");
      objstr = this.ResolveRefs(objstr, ref exclusions).Trim();
      if (str1 == "" && (PdfUtil.fyu(objstr, "[/Indexed ") || PdfUtil.fyu(objstr, "[/Indexed\n") || PdfUtil.fyu(objstr, "[ /Indexed ") || PdfUtil.fyu(objstr, "[ /Indexed\n")))
        str1 = objstr.Trim('[', ']', ' ');
      exclusions.Clear();
      objstr = PdfUtil.fxk(objstr);
      // Calibrated spaces map to their device equivalents, /ICCBased returns the profile
      // description via GetIccProfileName, and any other non-indexed space is returned as text.
      if (PdfUtil.fyu(objstr, "/CalRGB") || PdfUtil.fyu(objstr, "/DeviceRGB"))
        return "/DeviceRGB";
      if (PdfUtil.fyu(objstr, "/CalGray") || PdfUtil.fyu(objstr, "/DeviceGray"))
        return "/DeviceGray";
      if (PdfUtil.fyu(objstr, "/CalCMYK") || PdfUtil.fyu(objstr, "/DeviceCMYK"))
        return "/DeviceCMYK";
      if (PdfUtil.fyu(objstr, "/ICCBased"))
      {
        objstr = objstr.Substring(objstr.IndexOf(' ')).Trim();
        return this.GetIccProfileName(objstr);
      }
      if (!PdfUtil.fyu(objstr, "/Indexed ") && !PdfUtil.fyu(objstr, "/I "))
        return objstr;
      // Builds "[/Indexed base hival lookup ]". components tracks channels per entry (1, 3 or 4)
      // for sizing a palette read from a stream.
      StringBuilder stringBuilder = new StringBuilder("[/Indexed ");
      int components = 1;
      if (str1.Length > 0)
      {
        objstr = str1.Substring(objstr.IndexOf(' ')).Trim();
        int num2 = objstr.IndexOf('(');
        if (num2 > 0 && objstr[num2 - 1] != ' ')
          objstr = objstr.Insert(num2, " ");
      }
      else
        objstr = objstr.Substring(objstr.IndexOf(' ')).Trim();
      objstr = objstr.Replace("\n", " ");
      int num3 = objstr.IndexOf('<');
      int num4 = objstr.IndexOf('(');
      if (num3 > -1 && (num4 == -1 || num3 < num4))
      {
        while (objstr[num3 + 1] == ' ')
          objstr = objstr.Remove(num3 + 1, 1);
        if (objstr[num3 - 1] != ' ')
          objstr = objstr.Insert(num3, " ");
      }
      string[] strArray1 = objstr.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      // An array base is examined. An ICC reference becomes its profile name, or "[/ICCBased n g R
      // ]" when the name is /ICCDunno; Cal* names map to device names with their channel counts;
      // other arrays are copied in brackets.
      if (PdfUtil.fyw(objstr, '['))
      {
        string str5 = PdfUtil.fxk(objstr);
        string[] strArray2 = PdfUtil.fxr(str5);
        int num2 = PdfUtil.gdb(strArray2);
        int index = 0;
        if (num2 > -1)
        {
          index = num2 - 3;
          if (!PdfUtil.fyu("/", strArray2[index]))
          {
            index = 0;
            if (PdfUtil.fyw(strArray2[index], '['))
              ++index;
          }
        }
        else if (PdfUtil.fyw(strArray2[0], '['))
          index = 1;
        if (strArray2.Length >= 4 && PdfUtil.fyu(strArray2[index], "/ICC") && strArray2[num2] == "R")
        {
          str5 = string.Format("{0} {1} {2}", (object) strArray2[num2 - 2], (object) strArray2[num2 - 1], (object) strArray2[num2]);
          string profile = this.GetIccProfileName(str5);
          if (profile != "/ICCDunno")
          {
            stringBuilder.Append(profile);
            stringBuilder.Append(" ");
          }
          else
          {
            stringBuilder.Append("[/ICCBased ");
            stringBuilder.Append(str5);
            stringBuilder.Append(" ] ");
          }
        }
        else if (PdfUtil.fyu(strArray2[index], "/CalRGB"))
        {
          stringBuilder.Append("/DeviceRGB ");
          components = 3;
        }
        else if (PdfUtil.fyu(strArray2[index], "/CalGray"))
        {
          stringBuilder.Append("/DeviceGray ");
          components = 1;
        }
        else if (PdfUtil.fyu(strArray2[index], "/CalCMYK"))
        {
          stringBuilder.Append("/DeviceCMYK ");
          components = 4;
        }
        else
        {
          stringBuilder.Append("[");
          stringBuilder.Append(str5);
          stringBuilder.Append(" ] ");
        }
        objstr = objstr.Substring(PdfUtil.gdc(objstr) + 1).Trim();
      }
      else
      {
        // A referenced base is expanded with FormatReference. A named base sets components from
        // RGB, CMYK or Gray in the name and is copied as is.
        if (strArray1.Length > 2 && strArray1[2] == "R")
        {
          int result = PdfUtil.fxd(strArray1[0]);
          string str6 = this.FormatReference(result);
          stringBuilder.Append(str6);
          int startIndex = objstr.IndexOf("R");
          objstr = objstr.Substring(startIndex + 1, objstr.Length - startIndex - 1);
          objstr = objstr.Trim();
        }
        else
        {
          string str6 = strArray1[0];
          if (PdfUtil.gao(str6, "RGB") > -1)
          {
            components = 3;
            objstr = objstr.Substring(objstr.IndexOf(' ')).Trim();
          }
          else if (PdfUtil.gao(str6, "CMYK") > -1)
          {
            components = 4;
            objstr = objstr.Substring(objstr.IndexOf(' ')).Trim();
          }
          else if (PdfUtil.gao(str6, "Gray") > -1)
          {
            components = 1;
            objstr = objstr.Substring(objstr.IndexOf(' ')).Trim();
          }
          else
            components = 1;
          stringBuilder.Append(str6);
        }
      }
      objstr = objstr.Trim();
      int result1 = 0;
      // With exactly three tokens the second is hival. Otherwise hival is read from the first
      // three characters when they parse, else two, else one, so "255 <...>" gives 255.
      if (strArray1.Length == 3)
      {
        result1 = PdfUtil.fxd(strArray1[1]);
        objstr = result1.ToString() + " " + strArray1[2].Trim();
      }
      else
      {
        if (PdfUtil.fxf(objstr.Substring(0, 3), ref result1))
        {
          objstr = objstr.Substring(3).Trim();
          objstr = result1.ToString() + " " + objstr;
        }
        else if (PdfUtil.fxf(objstr.Substring(0, 2), ref result1))
        {
          objstr = objstr.Substring(2).Trim();
          objstr = result1.ToString() + " " + objstr;
        }
        else
        {
          result1 = PdfUtil.fxd(objstr.Substring(0, 1));
          objstr = objstr.Substring(1).Trim();
          objstr = result1.ToString() + " " + objstr;
        }
      }
      // hival must then parse as an integer up to the first space, or DocumentParseException is
      // thrown.
      int result2 = 0;
      if (!PdfUtil.fxf(objstr.Substring(0, objstr.IndexOf(' ')), ref result2))
        throw new DocumentParseException("Number of indexed colors is not an integer");
      stringBuilder.Append(' ');
      stringBuilder.Append(result2);
      stringBuilder.Append(' ');
      objstr = objstr.Substring(objstr.IndexOf(' ')).Trim();
      // A lookup given by reference is read as a stream and turned into hex. Hex text then passes
      // through gat and string text through gdj, and a gdj failure gives "/G".
      if (PdfUtil.fzj(objstr, " R"))
        objstr = this.ReadPalette(objstr, result2, components);
      if (PdfUtil.gde(objstr))
      {
        objstr = PdfUtil.gat(objstr);
      }
      else if (PdfUtil.fyw(objstr, '('))
      {
        try
        {
          objstr = PdfUtil.gdj(objstr);
        }
        catch (Exception)
        {
          return "/G";
        }
      }
      else
      {
        string[] strArray2 = objstr.Split(' ');
        if (strArray2.Length == 3 && strArray2[2] == "R")
          stringBuilder.Append(this.ReadPalette(objstr, result2, components));
      }
      stringBuilder.Append(objstr);
      stringBuilder.Append(" ]");
      return stringBuilder.ToString();
    }

    /// <summary> Method to return color palette from a resource stream</summary>
    private string ReadPalette(string reference, int maxIndex, int components)
    {
      // Reads the referenced stream, applies its filters and returns it as hex in angle brackets,
      // so bytes 0A FF give "<0AFF>". maxIndex arrives as hival, so the entry count is hival + 1.
      maxIndex = maxIndex + 1;
      string[] parts = reference.Split(' ');
      byte[] data = null;
      if (parts.Length == 3 && parts[2] == "R")
      {
        foreach (XrefTable table in this.XrefTables)
        {
          int objectNumber = PdfUtil.fxd(parts[0]);
          if (!table.alfk.Contains(objectNumber))
            continue;
          long offset = table.alfl[table.alfk.IndexOf(objectNumber)].alfd;
          this.baseStream.Seek(offset, SeekOrigin.Begin);
          int number;
          PdfDictionary dictionary;
          this.ReadObject(out number, out dictionary);
          int length = this.GetStreamLength(dictionary);
          this.baseStream.Seek(offset, SeekOrigin.Begin);
          // Without a usable /Length the stream is read up to "endstream" and then cut to entries
          // times components bytes; hival 255 with 3 components keeps 768 bytes.
          data = length < 0 ? this.ReadStreamToEnd() : this.ReadStream(length);
          data = StreamFilters.ApplyFilters(new PdfObject(offset, number, dictionary, data), this);
          if (data == null)
          {
            // Null filter output throws, with an encryption message when the file is encrypted and
            // the object number otherwise.
            if (this.IsEncrypted)
              throw new DocumentParseException("Error: Cannot process data, file is encrypted");
            throw new DocumentParseException("Incompatible filter in obj " + number.ToString());
          }
          if (length < 0)
          {
            byte[] palette = new byte[maxIndex * components];
            Array.Copy(data, 0, palette, 0, palette.Length);
            data = palette;
          }
          break;
        }
      }
      return "<" + BitConverter.ToString(data).Replace("-", "") + ">";
    }

    /// <summary>
    /// Only a bare "n g R" is resolved; anything else gives "/ICCDunno".
    /// </summary>
    internal string GetIccProfileName(string objstr)
    {
      string[] strArray = objstr.Split(' ');
      if (strArray.Length == 3 && strArray[2] == "R")
      {
        int objectNumber = PdfUtil.fxd(strArray[0]);
        return this.GetIccProfileDescriptor(objectNumber);
      }
      return "/ICCDunno";
    }

    /// <summary> Retrieve profile description from indirect object ICCBased object
    /// with reference provided
    /// </summary>
    /// <returns>description or "/ICCDunno"</returns>
    public string GetIccProfileDescriptor(int objectNumber)
    {
      // Reads the object from the first table that lists the number and asks gdt for the profile
      // description; numbers not listed give "/ICCDunno".
      foreach (XrefTable table in this.XrefTables)
      {
        if (table.alfk.Contains(objectNumber))
        {
          int index = table.alfk.IndexOf(objectNumber);
          this.baseStream.Seek(table.alfl[index].alfd, SeekOrigin.Begin);
          int id;
          PdfDictionary pdfDict;
          this.ReadObject(out id, out pdfDict);
          return PdfUtil.gdt(pdfDict);
        }
      }
      return "/ICCDunno";
    }

    /// <summary> Checks to see if a valid object is at the specified offset.
    /// </summary>
    /// <returns>true if value is found</returns>
    private bool IsObjectAt(long offset)
    {
      // Reads up to the first 'o' plus two more characters and splits on spaces and LF. The last
      // token must be "obj" and the two before it unsigned integers, so "12 0 obj" passes and "12
      // obj" fails. Offsets past the end return false.
      if (offset > this.baseStream.Length)
        return false;
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      StringBuilder stringBuilder = new StringBuilder();
      char ch = Convert.ToChar(this.baseStream.ReadByte());
      while (ch != 'o')
      {
        stringBuilder.Append(ch);
        ch = Convert.ToChar(this.baseStream.ReadByte());
      }
      stringBuilder.Append(ch);
      stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
      stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
      string[] strArray = stringBuilder.ToString().Split(new char[2] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
      if (strArray.Length < 3 || strArray[strArray.Length - 1] != "obj")
        return false;
      uint result;
      return uint.TryParse(strArray[strArray.Length - 2], out result) && uint.TryParse(strArray[strArray.Length - 3], out result);
    }

    /// <summary>
    /// Visits every direct entry with a positive offset. Non-objects are marked -1 in alfk, read
    /// failures are skipped, and each real object number is stored in alfk. /ObjStm objects become
    /// ObjectStream instances, and with beReadAllObjects, dictionaries where aldc holds are
    /// collected into streams.
    /// </summary>
    private void ReadAllObjects(bool beReadAllObjects)
    {
      foreach (XrefTable table in this.XrefTables)
      {
        for (int index = 0; index < table.alfl.Count; ++index)
        {
          XrefEntry entry = table.alfl[index];
          if (entry.Type != 'n')
            continue;
          long beginOffset = entry.alfd;
          if (!(beginOffset > 0L))
            continue;
          if (!this.IsObjectAt(beginOffset))
          {
            table.alfk[index] = -1;
            continue;
          }
          this.baseStream.Seek(beginOffset, SeekOrigin.Begin);
          int objectNr;
          PdfDictionary entryDictionary;
          try
          {
            this.ReadObject(out objectNr, out entryDictionary);
          }
          catch (Exception)
          {
            continue;
          }
          table.alfk[index] = objectNr;
          if (entryDictionary != null && entryDictionary.fgl("/ObjStm"))
          {
            int length = this.GetStreamLength(entryDictionary);
            byte[] stream = (byte[]) null;
            // A missing or non-positive /Length gives the ObjectStream a null byte array.
            if (length > 0)
            {
              this.baseStream.Seek(entry.alfd, SeekOrigin.Begin);
              stream = this.ReadStream(length);
            }
            this.objectStreams.Add(new ObjectStream(entry.alfd, objectNr, entryDictionary, stream, this));
          }
          if (beReadAllObjects && entryDictionary != null && entryDictionary.aldc)
            this.AddObject(this.streams, beginOffset, objectNr, entryDictionary);
        }
      }
      // Objects whose width and height both read as 1 are removed; objects without dimensions read
      // -1 and stay.
      if (!beReadAllObjects)
        return;
      List<PdfObject> objLst = new List<PdfObject>();
      foreach (PdfObject pdfObject in this.streams)
      {
        if (this.GetImageWidth(pdfObject.aley) == 1 && this.GetImageHeight(pdfObject.aley) == 1)
          objLst.Add(pdfObject);
      }
      foreach (PdfObject pdfObject in objLst)
        this.streams.Remove(pdfObject);
    }

    /// <summary>
    /// Searches every object whose dictionary satisfies aldf for one whose /EF names the given
    /// number. Inline /EF text must contain " N " per gao, and a referenced /EF dictionary's /F
    /// must pass fyu against "N ". Returns the found object's number or -1, and any /EF seen clears
    /// isCompliant.
    /// </summary>
    private int FindFileSpec(int nObjectFind)
    {
      string str = nObjectFind.ToString((IFormatProvider) CultureInfo.InvariantCulture);
      foreach (XrefTable table in this.XrefTables)
      {
        for (int index1 = 0; index1 < table.alfl.Count; ++index1)
        {
          XrefEntry entry = table.alfl[index1];
          if (entry.Type != 'n' || entry.alfd == 0L)
            continue;
          if (!this.IsObjectAt(entry.alfd))
          {
            table.alfk[index1] = -1;
            continue;
          }
          this.baseStream.Seek(entry.alfd, SeekOrigin.Begin);
          int objectNr;
          PdfDictionary pdfDict;
          this.ReadObject(out objectNr, out pdfDict);
          table.alfk[index1] = objectNr;
          if (pdfDict == null || !pdfDict.aldf)
            continue;
          string dictionaryString = pdfDict["/EF"];
          if (dictionaryString != null)
            this.isCompliant = false;
          if (dictionaryString != null)
          {
            if (PdfUtil.fyw(dictionaryString, '<'))
            {
              if (PdfUtil.gao(dictionaryString, " " + str + " ") > -1)
                return objectNr;
            }
            else
            {
              PdfDictionary fileSpec = this.GetDictionary(PdfUtil.fwz(dictionaryString));
              string s = fileSpec["/F"];
              if (s != null && PdfUtil.fyu(s, str + " "))
                return objectNr;
            }
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// Direct entries are validated and read from their offset. Compressed ones come from the
    /// object stream whose alex equals the entry's alfd, keyed by alfi.fom. Anything else gives
    /// null.
    /// </summary>
    private PdfDictionary ReadEntryDictionary(XrefEntry entry, out int objectNumber)
    {
      objectNumber = -1;
      if (entry.Type == 'n')
      {
        if (entry.alfd == 0L || !this.IsObjectAt(entry.alfd))
          return (PdfDictionary) null;
        this.baseStream.Seek(entry.alfd, SeekOrigin.Begin);
        PdfDictionary dictionary;
        this.ReadObject(out objectNumber, out dictionary);
        return dictionary;
      }
      if (entry.Type != 'c')
        return (PdfDictionary) null;
      ObjectStream objectStream = (ObjectStream) null;
      for (int index = 0; index < this.objectStreams.Count; ++index)
      {
        if (this.objectStreams[index].alex == entry.alfd)
        {
          objectStream = this.objectStreams[index];
          break;
        }
      }
      string key = entry.alfi.fom.ToString();
      if (objectStream != null && objectStream.fno(key))
        return new PdfDictionary(objectStream[key]);
      return (PdfDictionary) null;
    }

    /// <summary>
    /// Classifies objects from every table: subtypes containing /video or /audio, /Sound objects
    /// through their /Sound reference, RichMedia assets, media clips with /D and /CT, and 3D
    /// streams of /PRC or /U3D. AddObject keeps one entry per offset.
    /// </summary>
    public void GetMediaObjects(out List<PdfObject> videos, out List<PdfObject> sounds, out List<PdfObject> models)
    {
      videos = new List<PdfObject>();
      sounds = new List<PdfObject>();
      models = new List<PdfObject>();
      foreach (XrefTable table in this.XrefTables)
      {
        for (int index = 0; index < table.alfl.Count; ++index)
        {
          XrefEntry entry = table.alfl[index];
          long offset = entry.alfd;
          int objectNumber;
          PdfDictionary dictionary = this.ReadEntryDictionary(entry, out objectNumber);
          if (dictionary == null)
            continue;
          table.alfk[index] = objectNumber;
          if (dictionary.ContainsKey("/Subtype") && dictionary["/Subtype"].IndexOf("/video") > -1)
            this.AddObject(videos, offset, objectNumber, dictionary);
          if (dictionary.ContainsKey("/Subtype") && dictionary["/Subtype"].IndexOf("/audio") > -1)
            this.AddObject(sounds, offset, objectNumber, dictionary);
          if (dictionary.ContainsKey("/Subtype") && dictionary["/Subtype"] == "/Sound")
          {
            int soundNumber;
            if (PdfUtil.fwx(dictionary["/Sound"], out soundNumber))
            {
              long soundOffset = this.GetObjectOffset(soundNumber);
              PdfDictionary sound = this.GetDictionary(soundNumber);
              this.AddObject(sounds, soundOffset, soundNumber, sound);
            }
          }
          if (dictionary.ContainsKey("/Subtype") && dictionary["/Subtype"].IndexOf("/RichMedia") > -1 && dictionary.ContainsKey("/RichMediaContent"))
          {
            PdfDictionary content = this.GetDictionary(PdfUtil.fwz(dictionary["/RichMediaContent"]));
            string kind = "";
            if (content.ContainsKey("/Configurations"))
            {
              PdfDictionary configurations = this.GetDictionary(PdfUtil.fwz(content["/Configurations"]));
              if (configurations.ContainsKey("/Subtype"))
                kind = configurations["/Subtype"];
            }
            if (content.ContainsKey("/Assets"))
              content = this.GetDictionary(PdfUtil.fwz(content["/Assets"]));
            if (content.ContainsKey("/Names"))
            {
              string names = content["/Names"];
              // Takes the text between the first '>' or ')' and the next '(', '<' or ']' as the
              // asset reference, so "[(clip.mp4) 15 0 R]" yields " 15 0 R".
              int start = names.IndexOfAny(new char[2] { '>', ')' }) + 1;
              int end = names.IndexOfAny(new char[3] { '(', '<', ']' }, start);
              content = this.GetDictionary(PdfUtil.fwz(names.Substring(start, end - start)));
              if (content.ContainsKey("/EF"))
              {
                // The extension comes from the asset's /F, defaulting to ".avi", and is stored
                // under /ext; the /Subtype of /Configurations decides between video and sound.
                string extension = ".avi";
                if (content.ContainsKey("/F"))
                  extension = Path.GetExtension(content["/F"].Trim('(', ')'));
                content = new PdfDictionary(content["/EF"]);
                if (content.ContainsKey("/F"))
                {
                  objectNumber = PdfUtil.fwz(content["/F"]);
                  offset = this.GetObjectOffset(objectNumber);
                  content = this.GetDictionary(objectNumber);
                  content.Add("/ext", extension);
                  if (kind == "/Video")
                    this.AddObject(videos, offset, objectNumber, content);
                  else if (kind == "/Sound")
                    this.AddObject(sounds, offset, objectNumber, content);
                }
              }
            }
          }
          if (dictionary.ContainsKey("/D") && dictionary.ContainsKey("/CT"))
          {
            // The content type becomes a name, so (video/mp4) gives "/video/mp4", which is added
            // as /Subtype when the embedded file has none.
            string mediaType = "/" + dictionary["/CT"].Trim('(', ')');
            int fileNumber;
            if (PdfUtil.fwx(dictionary["/D"], out fileNumber))
            {
              PdfObject fileSpec = this.GetObject(fileNumber);
              if (fileSpec.aley.Contains("/EF"))
              {
                PdfDictionary embedded = new PdfDictionary(fileSpec.aley["/EF"]);
                if (embedded.Contains("/F") && PdfUtil.fwx(embedded["/F"], out fileNumber))
                {
                  long fileOffset = this.GetObjectOffset(fileNumber);
                  PdfDictionary file = this.GetDictionary(fileNumber);
                  if (!file.Contains("/Subtype"))
                    file.Add("/Subtype", mediaType);
                  if (mediaType.IndexOf("video") > -1)
                    this.AddObject(videos, fileOffset, fileNumber, file);
                  else if (mediaType.IndexOf("audio") > -1)
                    this.AddObject(sounds, fileOffset, fileNumber, file);
                }
              }
            }
          }
          if (dictionary.ContainsKey("/Type") && dictionary["/Type"] == "/3D" && dictionary.ContainsKey("/Subtype") && (dictionary["/Subtype"] == "/PRC" || dictionary["/Subtype"] == "/U3D"))
            this.AddObject(models, offset, objectNumber, dictionary);
        }
      }
    }

    public string Metadata
    {
      get
      {
        // Null without a catalog or /Metadata. The stream's filtered bytes, or its raw alez when
        // filtering returns null, are decoded as UTF-8, and any exception gives null.
        if (this.catalog == null)
          return (string) null;
        if (this.catalog["/Metadata"] == null || this.catalog["/Metadata"] == "null")
          return (string) null;
        string text;
        try
        {
          PdfObject metadata = this.GetObject(PdfUtil.fwz(this.catalog["/Metadata"]));
          byte[] data = StreamFilters.ApplyFilters(metadata, this) ?? metadata.alez;
          text = Encoding.UTF8.GetString(data);
        }
        catch (Exception)
        {
          text = (string) null;
        }
        return text;
      }
    }

    private void AddObject(List<PdfObject> target, long offset, int objectNumber, PdfDictionary dictionary)
    {
      // A second object at an offset already in the list is ignored.
      foreach (PdfObject pdfObject in target)
      {
        if (pdfObject.alew == offset)
          return;
      }
      target.Add(new PdfObject(offset, objectNumber, dictionary, (byte[]) null));
    }

    /// <summary> Given unencrypted object string (without encryption)
    /// find number of bytes string takes in pdf file.
    /// </summary>
    /// <param name="s">DictionaryObject with string and references</param>
    /// <returns>number of bytes taken by stream</returns>
    public int GetStreamLength(PdfDictionary s)
    {
      // Uses /Length, then /L, and returns -1 when both are missing. A reference is resolved
      // first, so "7 0 R" whose object text is "1024" gives 1024.
      string str = s["/Length"];
      if (str == null)
        str = s["/L"];
      if (str == null)
        return -1;
      string[] strArray = str.Split(new char[2] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
      if (strArray.Length == 3 && strArray[2] == "R")
        str = this.ResolveReferences(str).Trim();
      return PdfUtil.fxd(str);
    }

    /// <summary> Given unencrypted object string (without encryption)
    /// find the given height
    /// </summary>
    /// <returns>Height</returns>
    public int GetImageHeight(PdfDictionary s)
    {
      // Uses /Height, then /H, and returns -1 when both are missing; a reference is resolved as
      // for /Length.
      string str = s["/Height"];
      if (str == null)
        str = s["/H"];
      if (str == null)
        return -1;
      string[] strArray = str.Split(' ');
      if (strArray.Length == 3 && strArray[2] == "R")
        str = this.ResolveReferences(str).Trim();
      return PdfUtil.fxd(str);
    }

    /// <summary> Given unencrypted object string (without encryption)
    /// find the given width
    /// </summary>
    /// <returns>Width</returns>
    public int GetImageWidth(PdfDictionary s)
    {
      // Uses /Width, then /W. A value of three tokens ending in "%" keeps just the first token.
      string str = s["/Width"];
      if (str == null)
        str = s["/W"];
      if (str == null)
        return -1;
      string[] strArray = str.Split(' ');
      if (strArray.Length == 3 && strArray[2] == "R")
        str = this.ResolveReferences(str).Trim();
      else if (strArray.Length == 3 && strArray[2] == "%")
        str = strArray[0];
      return PdfUtil.fxd(str);
    }

    /// <summary> Given unencrypted object string (without encryption)
    /// find the given filter
    /// </summary>
    /// <returns>Filter</returns>
    public string GetFilter(PdfDictionary s)
    {
      // Uses /Filter, then /F. A reference is resolved to the filter text; otherwise the value is
      // returned as written.
      string str = s["/Filter"];
      if (str == null)
        str = s["/F"];
      if (str == null)
        return (string) null;
      string[] strArray = str.Split(' ', '\n');
      if (strArray.Length == 3 && strArray[2] == "R")
        str = this.ResolveReferences(str);
      return str;
    }

    /// <summary> Read a number of bytes defined by size on a position.
    /// </summary>
    /// <returns>byte[] of data</returns>
    public byte[] ReadStreamAt(int size, long offset)
    {
      // Seeks to the object start; ReadStream then finds the dictionary and the stream keyword
      // itself.
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      return this.ReadStream(size);
    }

    /// <summary>
    /// Read data from this.File, and put it in a byte-array. Uses the ending to find
    /// number of bytes to read.
    /// </summary>
    /// <returns>Read data</returns>
    private byte[] ReadStreamToEnd()
    {
      // Skips to the first '<', consumes the dictionary with ReadToken, reads up to "stream",
      // skips an optional CR and LF, and copies bytes until "endstream". The last 9 bytes, the
      // keyword itself, are dropped.
      StringBuilder stringBuilder = new StringBuilder();
      while (Convert.ToChar(this.baseStream.ReadByte()) != '<')
      {
      }
      this.baseStream.Seek(-1L, SeekOrigin.Current);
      this.ReadToken();
      while (!PdfUtil.fzp(stringBuilder, "stream"))
        stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
      if ('\r' != Convert.ToChar(this.baseStream.ReadByte()))
        this.baseStream.Seek(-1L, SeekOrigin.Current);
      if (Convert.ToChar(this.baseStream.ReadByte()) != '\n')
        this.baseStream.Seek(-1L, SeekOrigin.Current);
      MemoryStream memoryStream = new MemoryStream();
      while (!PdfUtil.fyn(ref memoryStream, "endstream"))
        memoryStream.WriteByte((byte) this.baseStream.ReadByte());
      byte[] numArray = new byte[memoryStream.Length - 9L];
      Array.Copy(memoryStream.ToArray(), 0, numArray, 0, numArray.Length);
      return numArray;
    }

    /// <summary> Returns an array of <i>length</i> containing the data
    /// between the current file position and "endstream".
    /// </summary>
    /// <param name="length">Expected number of bytes</param>
    /// <returns>byte[] of read bytes</returns>
    public byte[] ReadStream(int length)
    {
      // Expects the position at an object start. After the stream keyword, LF or CR LF is the
      // expected line end; anything else is a strict-mode error, and the rest of that line is
      // skipped.
      byte[] numArray = (byte[]) null;
      while (Convert.ToChar(this.baseStream.ReadByte()) != '<')
      {
      }
      this.baseStream.Seek(-1L, SeekOrigin.Current);
      this.ReadToken();
      StringBuilder stringBuilder = new StringBuilder();
      while (!PdfUtil.fzp(stringBuilder, "stream"))
        stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
      stringBuilder.Length = 0;
      int num = this.baseStream.ReadByte();
      bool flag = true;
      if (num != 10)
      {
        if (num == 13)
        {
          num = this.baseStream.ReadByte();
          if (num != 10)
          {
            flag = false;
            this.baseStream.Seek(-1L, SeekOrigin.Current);
          }
        }
        else
          flag = false;
      }
      if (!flag)
      {
        if (this.strictMode)
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fsr);
        }
        this.baseStream.Seek(-1L, SeekOrigin.Current);
        while (!PdfUtil.gai(stringBuilder) && !PdfUtil.gae(stringBuilder))
          stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
        if (PdfUtil.gae(stringBuilder) && Convert.ToChar(this.baseStream.ReadByte()) != '\n')
          this.baseStream.Seek(-1L, SeekOrigin.Current);
      }
      stringBuilder.Length = 0;
      // The declared length is trusted only when it stays inside the file and the next nine
      // non-whitespace characters spell "endstream"; otherwise the data is measured by scanning.
      long position = this.baseStream.Position;
      bool flag1 = false;
      if (length < 0 || this.baseStream.Length < position + (long) length)
      {
        flag1 = true;
      }
      else
      {
        this.baseStream.Position = position + (long) length;
        StringBuilder stringBuilder1 = new StringBuilder(10);
        while (stringBuilder1.Length < 9)
        {
          char ch = Convert.ToChar(this.baseStream.ReadByte());
          if (ch != ' ' && ch != '\n' && ch != '\r')
            stringBuilder1.Append(ch);
        }
        if (stringBuilder1.ToString() != "endstream")
          flag1 = true;
      }
      this.baseStream.Position = position;
      // Strict mode always scans, so that it can check the line end before "endstream" and compare
      // the measured length with the declared one.
      if (this.strictMode | flag1)
      {
        while (true)
        {
          char ch = Convert.ToChar(this.baseStream.ReadByte());
          stringBuilder.Append(ch);
          if (ch == 'm' && PdfUtil.fzp(stringBuilder, "endstream"))
            break;
        }
        if (this.strictMode && stringBuilder[stringBuilder.Length - 10] != '\n' && stringBuilder[stringBuilder.Length - 10] != '\r')
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fss);
        }
        // The measured length is the bytes read minus the 9-byte keyword and one line-end byte,
        // minus one more for a CR LF or LF CR pair. 100 data bytes plus "\r\nendstream" read 111
        // bytes; 111 - 10 = 101, then 100.
        int num2 = (int) (this.baseStream.Position - position - 10L);
        if (stringBuilder.Length > 10 && (stringBuilder[stringBuilder.Length - 11] == '\n' && stringBuilder[stringBuilder.Length - 10] == '\r' || stringBuilder[stringBuilder.Length - 11] == '\r' && stringBuilder[stringBuilder.Length - 10] == '\n'))
          --num2;
        if (num2 != length)
        {
          if (this.strictMode)
          {
            this.isCompliant = false;
            this.errors.Add(LogCategory.fst);
          }
          // The measured size replaces the declared one only when the declared one failed its
          // check; a strict-mode mismatch on its own is only reported.
          if (flag1)
            numArray = new byte[Math.Max(0, num2)];
        }
      }
      // A negative length with no measured size gives an empty array.
      if (numArray == null)
        numArray = new byte[Math.Max(0, length)];
      this.baseStream.Position = position;
      this.baseStream.Read(numArray, 0, numArray.Length);
      return numArray;
    }

    /// <summary> This method will Map All the Cross References in the Given PDF</summary>
    private void ReadFooter()
    {
      // Looks backwards in 1024-byte blocks for "startxref", then for "startref", and reads the
      // offset on the line after the keyword. If neither is found or the offset lies beyond the
      // file, it searches the end for "xref". A valid offset is read by ReadXref; otherwise
      // RebuildXref scans the whole file and wasRepaired is set.
      bool found = true;
      long offset = 0L;
      try
      {
        this.baseStream.Seek(0L, SeekOrigin.End);
        int index = -1;
        while (index == -1)
        {
          long count = Math.Min(1024L, this.baseStream.Position);
          if (count > 0L)
          {
            // Each step moves back one block, reads it and moves back again, so index is relative
            // to the start of the block.
            this.baseStream.Seek(-count, SeekOrigin.Current);
            byte[] buffer = new byte[count];
            this.baseStream.Read(buffer, 0, (int) count);
            this.baseStream.Seek(-count, SeekOrigin.Current);
            index = PdfUtil.gan(buffer, "startxref");
          }
          else
          {
            found = false;
            break;
          }
        }
        if (index > -1)
          this.baseStream.Seek((long) index, SeekOrigin.Current);
        StringBuilder text = new StringBuilder();
        if (!found)
        {
          found = true;
          this.baseStream.Seek(0L, SeekOrigin.End);
          index = -1;
          while (index == -1)
          {
            long count = Math.Min(1024L, this.baseStream.Position);
            if (count > 0L)
            {
              this.baseStream.Seek(-count, SeekOrigin.Current);
              byte[] buffer = new byte[count];
              this.baseStream.Read(buffer, 0, (int) count);
              this.baseStream.Seek(-count, SeekOrigin.Current);
              text.Insert(0, Encoding.ASCII.GetString(buffer));
            }
            else
            {
              found = false;
              break;
            }
            index = PdfUtil.gal(text, "startref", 0, false);
            // Blocks are prepended, so keeping the first 7 characters preserves a keyword split
            // across the boundary with the next, earlier block.
            if (index == -1)
              text.Length = 7;
          }
          if (index > -1)
            this.baseStream.Seek((long) index, SeekOrigin.Current);
        }
        if (found)
        {
          PdfUtil.fwv(this.baseStream);
          string line = "";
          while (line == "")
            line = PdfUtil.fwu(this.baseStream).Trim();
          offset = PdfUtil.fxe(line.Split(' ')[0]);
        }
        if (offset >= this.baseStream.Length || !found)
        {
          text.Length = 0;
          this.baseStream.Seek(0L, SeekOrigin.End);
          index = -1;
          while (index == -1)
          {
            long count = Math.Min(1024L, this.baseStream.Position);
            if (count > 0L)
            {
              this.baseStream.Seek(-count, SeekOrigin.Current);
              byte[] buffer = new byte[count];
              this.baseStream.Read(buffer, 0, (int) count);
              this.baseStream.Seek(-count, SeekOrigin.Current);
              text.Insert(0, Encoding.UTF8.GetString(buffer));
            }
            else
            {
              found = false;
              break;
            }
            index = PdfUtil.gal(text, "xref", 0, false);
            if (index == -1)
            {
              text.Length = 8;
              // This last search gives up once more than 1024 bytes from the end have been scanned
              // without a match.
              if (this.baseStream.Length - this.baseStream.Position > 1024L)
                break;
            }
          }
          if (index > -1)
          {
            this.baseStream.Seek((long) index, SeekOrigin.Current);
            offset = (long) (int) (this.baseStream.Length - this.baseStream.Position);
          }
          else
            offset = -1L;
        }
      }
      catch (Exception ex)
      {
        throw new DocumentParseException("Could not read document footer: " + ex.Message, ex);
      }
      // Recorded before validation; a -1 here makes IsInvalidXrefOffset reject the offset.
      this.footerPosition = offset;
      if (!this.IsInvalidXrefOffset(offset))
      {
        this.ReadXref(offset);
        return;
      }
      this.RebuildXref();
      this.wasRepaired = true;
    }

    /// <summary> Read the entire file to seek all objects and
    /// make an XRef-hashmap, and an hashmap for trailer.
    /// </summary>
    private void RebuildXref()
    {
      // Scans byte by byte for "N G obj" headers made only of digits, spaces and the letters of
      // obj, with at most two spaces; each one becomes a type 'n' entry at its offset. Catalog,
      // XRef stream and /Standard-filter objects are noted, a trailer with /Size, /Root and an
      // optional /Encrypt is built, and the XRef streams are then parsed into extra tables.
      this.XrefTables.Clear();
      this.baseStream.Seek(0L, SeekOrigin.Begin);
      XrefTable table = new XrefTable(-1L);
      List<int> xrefStreams = new List<int>();
      string root = "";
      string encrypt = "";
      StringBuilder stringBuilder = new StringBuilder();
      while (this.baseStream.Position < this.baseStream.Length)
      {
        char ch = Convert.ToChar(this.baseStream.ReadByte());
        if ("1234567890".IndexOf(ch) < 0)
          continue;
        int start = (int) this.baseStream.Position - 1;
        stringBuilder.Append(ch);
        int spaces = 0;
        while (!PdfUtil.fzp(stringBuilder, " obj") && this.baseStream.Position < this.baseStream.Length)
        {
          ch = Convert.ToChar(this.baseStream.ReadByte());
          if ("0123456789 obj".IndexOf(ch) < 0)
          {
            stringBuilder.Length = 0;
            break;
          }
          if (ch == ' ')
            ++spaces;
          if (spaces > 2)
          {
            stringBuilder.Length = 0;
            break;
          }
          stringBuilder.Append(ch);
        }
        // A failed header restarts the scan one byte after its first digit, so overlapping
        // candidates are still tried.
        if (stringBuilder.Length == 0)
        {
          this.baseStream.Seek((long) (start + 1), SeekOrigin.Begin);
          continue;
        }
        string[] strArray = stringBuilder.ToString().Split(' ');
        if (strArray.Length != 3)
        {
          this.baseStream.Seek((long) (start + 1), SeekOrigin.Begin);
          stringBuilder.Length = 0;
          continue;
        }
        int result1 = 0;
        int result2 = 0;
        if (!PdfUtil.fxf(strArray[0], ref result1) || !PdfUtil.fxf(strArray[1], ref result2))
        {
          this.baseStream.Seek((long) (start + 1), SeekOrigin.Begin);
          stringBuilder.Length = 0;
          continue;
        }
        table.fpz(result1, new XrefEntry((long) start, result2, 'n'));
        ++this.objectCount;
        this.baseStream.Seek((long) start, SeekOrigin.Begin);
        int nRefNr;
        PdfDictionary dictionaryObject;
        // ReadObject leaves the position after the object's dictionary or endobj, so scanning
        // resumes there.
        this.ReadObject(out nRefNr, out dictionaryObject);
        if (dictionaryObject != null)
        {
          if (dictionaryObject.fgl("/XRef"))
            xrefStreams.Add(start);
          if (dictionaryObject.fgl("/Catalog"))
            root = nRefNr.ToString() + " 0 R";
          // An object whose filter is /Standard is recorded as the /Encrypt reference.
          if (this.GetFilter(dictionaryObject) == "/Standard")
            encrypt = nRefNr.ToString() + " 0 R";
        }
        stringBuilder.Length = 0;
      }
      PdfDictionary pdfDict = new PdfDictionary("<<>>");
      pdfDict.Add("/Size", (object) this.ObjectCount.ToString((IFormatProvider) CultureInfo.InvariantCulture));
      pdfDict.Add("/Root", (object) root);
      if (encrypt != "")
        pdfDict.Add("/Encrypt", (object) encrypt);
      table.alfm = pdfDict;
      this.XrefTables.Add(table);
      // XRef stream tables come after the scanned table, so lookups prefer the scanned offsets.
      foreach (int position in xrefStreams)
      {
        this.baseStream.Seek((long) position, SeekOrigin.Begin);
        int objectNumber;
        PdfDictionary dictionary;
        this.ReadObject(out objectNumber, out dictionary);
        int length = this.GetStreamLength(dictionary);
        if (length != -1)
        {
          this.baseStream.Seek((long) position, SeekOrigin.Begin);
          byte[] streamBytes = this.ReadStream(length);
          PdfObject pdfObject = new PdfObject((long) position, objectNumber, dictionary, streamBytes);
          try
          {
            XrefTable streamTable = StreamFilters.ReadXrefStream(pdfObject, this);
            streamTable.alfm = dictionary;
            this.XrefTables.Add(streamTable);
            this.objectCount += streamTable.alfl.Count;
          }
          catch (Exception ex)
          {
            // Parse failures go to the exception handler; the exception propagates only when the
            // handler sets the flag.
            bool rethrow = false;
            this.RaiseException(ex.ToString(), ref rethrow);
            if (rethrow)
              throw;
          }
        }
      }
    }

    /// <summary>Validates an offset that should point to an XRef section.</summary>
    /// <returns>True if invalid offset, False will continue reading</returns>
    private bool IsInvalidXrefOffset(long offset)
    {
      // Negative offsets are invalid. A line "xref" is valid; otherwise the line must contain "
      // obj", and the object there must be a dictionary where fgl("/XRef") holds. Read failures
      // count as invalid.
      if (offset < 0L)
        return true;
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      string line = PdfUtil.fwu(this.baseStream).Trim();
      while (line == "" && this.baseStream.Position < this.baseStream.Length)
        line = PdfUtil.fwu(this.baseStream).Trim();
      if (line == "xref")
        return false;
      if (PdfUtil.gao(line, " obj") < 0)
        return true;
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      try
      {
        int objectNumber;
        PdfDictionary dictionary;
        this.ReadObject(out objectNumber, out dictionary);
        if (dictionary == null)
          return true;
        if (dictionary.fgl("/XRef"))
          return false;
        return true;
      }
      catch
      {
        return true;
      }
    }

    /// <summary>Read the XRef-section on the given offset, fill the hashmap, jump to
    /// Prev in trailer, if any.
    /// </summary>
    /// <param name="offset">Offset to valid XRef</param>
    private void ReadXref(long offset)
    {
      // Classic tables read subsection headers and entries until "trailer", then the trailer
      // dictionary and the following startxref number. Stream sections are decoded by
      // StreamFilters.ReadXrefStream. Each section is stored before its /Prev is followed, and an
      // invalid /Prev discards everything and rebuilds.
      XrefTable table = new XrefTable(offset);
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      string line = PdfUtil.fwu(this.baseStream).Trim();
      while (line == "")
        line = PdfUtil.fwu(this.baseStream).Trim();
      if (line == "xref")
      {
        table.alfr = XrefTable.EntryKind.Table;
        string entryLine = PdfUtil.fwu(this.baseStream).TrimEnd();
        int objectNumber = 0;
        while (!PdfUtil.fyu(line = entryLine.Trim(), "trailer"))
        {
          // Splitting with null separators breaks the line on any whitespace.
          string[] parts = entryLine.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
          if (parts.Length == 3 && (parts[2] == "f" || parts[2] == "n"))
          {
            long entryOffset = 0L;
            if (!long.TryParse(parts[0], out entryOffset))
            {
              entryLine = PdfUtil.fwu(this.baseStream).TrimEnd().Trim();
              continue;
            }
            int generation = int.Parse(parts[1]);
            char type = parts[2][0];
            // Free entries with generation 65535 after object 0 are stored as type 'c', so
            // GetObjectOffset returns -1 for them.
            if (type == 'f' && objectNumber > 0 && generation == 65535)
              table.fpz(objectNumber, new XrefEntry(entryOffset, 0, 'c'));
            else
              table.fpz(objectNumber, new XrefEntry(entryOffset, generation, type));
            // Entries are numbered consecutively from the last subsection header, so after "10 3"
            // the next three entry lines become objects 10, 11 and 12.
            ++objectNumber;
          }
          else if (entryLine != "")
          {
            if (this.strictMode && !Regex.IsMatch(entryLine, "^\\d+ \\d+"))
            {
              this.isCompliant = false;
              this.errors.Add(LogCategory.fsu);
            }
            // A two-token line is a subsection header; any other unrecognized line abandons the
            // table and rebuilds.
            if (parts.Length == 2)
            {
              objectNumber = int.Parse(parts[0]);
            }
            else
            {
              this.RebuildXref();
              return;
            }
          }
          entryLine = PdfUtil.fwu(this.baseStream).TrimEnd().Trim();
        }
        // Steps back by the length of the trimmed line; ReadDictionary then skips ahead to the
        // first '<' of the trailer.
        this.baseStream.Seek((long) -line.Length, SeekOrigin.Current);
        table.alfm = this.ReadDictionary();
        StringBuilder text = new StringBuilder();
        // Reads on until the text ends in "xref"; when that was "startxref", the number after it
        // is stored in alfq.
        while (!PdfUtil.fzp(text, "xref"))
          text.Append(Convert.ToChar(this.baseStream.ReadByte()));
        if (PdfUtil.fzp(text, "startxref"))
        {
          while ("1234567890".IndexOf(Convert.ToChar(this.baseStream.ReadByte())) < 0)
          {
          }
          this.baseStream.Seek(-1L, SeekOrigin.Current);
          StringBuilder number = new StringBuilder();
          char digit = '1';
          while ("1234567890".IndexOf(digit) > -1)
          {
            digit = Convert.ToChar(this.baseStream.ReadByte());
            number.Append(digit);
          }
          number = number.Remove(number.Length - 1, 1);
          table.alfq = number.ToString();
        }
        this.XrefTables.Add(table);
        // A non-negative alcz on the trailer is followed as the next section to read.
        if (table.alfm.alcz > -1)
        {
          if (!this.IsInvalidXrefOffset(table.alfm.alcz))
            this.ReadXref(table.alfm.alcz);
          else
          {
            this.XrefTables.Clear();
            this.RebuildXref();
            this.wasRepaired = true;
          }
        }
        return;
      }
      // A cross-reference stream clears isCompliant without a message.
      this.isCompliant = false;
      table.alfr = XrefTable.EntryKind.Stream;
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      int streamNumber;
      PdfDictionary streamDictionary;
      this.ReadObject(out streamNumber, out streamDictionary);
      int length = this.GetStreamLength(streamDictionary);
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      byte[] data = this.ReadStream(length);
      table = StreamFilters.ReadXrefStream(new PdfObject(offset, streamNumber, streamDictionary, data), this);
      table.alfm = streamDictionary;
      table.alfo = streamNumber;
      this.XrefTables.Add(table);
      this.objectCount += table.alfl.Count;
      if (streamDictionary.alcz > -1)
      {
        if (!this.IsInvalidXrefOffset(streamDictionary.alcz))
          this.ReadXref(streamDictionary.alcz);
        else
        {
          this.XrefTables.Clear();
          this.RebuildXref();
          this.wasRepaired = true;
        }
      }
    }

    /// <summary>Read the content of an object at the given offset.
    /// </summary>
    /// <param name="offset">Offset of first charachter in a valid object.</param>
    /// <returns>A string containing all conteted inside.</returns>
    public string ReadObjectText(long offset)
    {
      // Works like ReadObject but returns the body text, reading and discarding any dictionary.
      // '[' raises a depth counter, so a '<' inside an array is not taken as the start of a
      // dictionary.
      StringBuilder stringBuilder = new StringBuilder();
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      while (!PdfUtil.fzp(stringBuilder, "obj"))
      {
        try
        {
          stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
        }
        catch
        {
          throw new DocumentParseException("Invalid offset");
        }
      }
      stringBuilder.Length = 0;
      int num1 = 0;
      while (!PdfUtil.fzp(stringBuilder, "endobj"))
      {
        stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
        if (PdfUtil.fzw(stringBuilder, '<') && num1 < 1)
        {
          stringBuilder.Append(Convert.ToChar(this.baseStream.ReadByte()));
          if (PdfUtil.fzp(stringBuilder, "<<"))
          {
            this.baseStream.Seek(-2L, SeekOrigin.Current);
            this.ReadDictionary();
            while (Convert.ToChar(this.baseStream.ReadByte()) == ' ')
            {
            }
            this.baseStream.Seek(-1L, SeekOrigin.Current);
            if (Convert.ToChar(this.baseStream.ReadByte()) != '\r')
              this.baseStream.Seek(-1L, SeekOrigin.Current);
            if (Convert.ToChar(this.baseStream.ReadByte()) != '\n')
              this.baseStream.Seek(-1L, SeekOrigin.Current);
          }
        }
        else if (PdfUtil.fzw(stringBuilder, '['))
          ++num1;
        if (num1 > 0 && PdfUtil.fzw(stringBuilder, ']'))
          --num1;
      }
      string input = stringBuilder.ToString();
      string s = input.Substring(0, input.Length - 6);
      if (PdfUtil.gag(s))
        s = s.Substring(0, s.Length - 1);
      if (PdfUtil.gac(s))
        s = s.Substring(0, s.Length - 1);
      return s;
    }

    /// <summary> Parse the object at the current file position. A dictionary
    /// object is returned through the out parameter, other content as string.
    /// </summary>
    /// <returns>A string containing the object content. null if a dictionary was found.</returns>
    public string ReadObject(out int objectNumber, out PdfDictionary dictionary)
    {
      // Reads the header up to "obj", and a failed read throws DocumentParseException. A
      // dictionary body returns null text with the dictionary as out value; any other body returns
      // its text with "endobj" removed.
      StringBuilder text = new StringBuilder();
      while (!PdfUtil.fzp(text, "obj"))
      {
        try
        {
          text.Append(Convert.ToChar(this.baseStream.ReadByte()));
        }
        catch
        {
          throw new DocumentParseException("Invalid crossreference offset");
        }
      }
      // Strict header checks walk back from "obj". For "12 0 obj", index 4 is the space, index 3
      // the generation digit, the digit loop stops at the space at index 2, and index 1 holds the
      // object digit.
      if (this.strictMode)
      {
        if (!char.IsDigit(text[0]))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fsx);
        }
        int index = text.Length - 4;
        if (text[index] != ' ' || !char.IsDigit(text[--index]))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fsw);
        }
        while (char.IsDigit(text[--index]))
        {
        }
        if (text[index] != ' ' || !char.IsDigit(text[--index]))
        {
          this.isCompliant = false;
          this.errors.Add(LogCategory.fsv);
        }
      }
      string header = PdfUtil.gas(text.ToString()).Trim();
      objectNumber = PdfUtil.fwz(header);
      text.Length = 0;
      bool inArray = false;
      // inArray is set by the first '[' and never cleared, so any later '<<' or '%' in that object
      // is copied as text.
      while (!PdfUtil.fzp(text, "endobj"))
      {
        text.Append(Convert.ToChar(this.baseStream.ReadByte()));
        if (PdfUtil.fzw(text, '['))
          inArray = true;
        if (PdfUtil.fzw(text, '<') && !inArray)
        {
          text.Append(Convert.ToChar(this.baseStream.ReadByte()));
          if (PdfUtil.fzp(text, "<<"))
          {
            this.baseStream.Seek(-2L, SeekOrigin.Current);
            dictionary = this.ReadDictionary();
            return (string) null;
          }
        }
        // Outside arrays a '%' starts a comment: the '%' is dropped and the rest of the line is
        // skipped.
        if (PdfUtil.fzw(text, '%') && !inArray)
        {
          text.Remove(text.Length - 1, 1);
          int value = this.baseStream.ReadByte();
          while (value != 10 && value != -1)
            value = this.baseStream.ReadByte();
        }
      }
      dictionary = null;
      // Steps back seven bytes, to the byte before "endobj".
      this.baseStream.Seek(-7L, SeekOrigin.Current);
      string result = text.ToString();
      result = result.Substring(0, result.Length - 6);
      // A final character is cut when gag accepts the text, and another when gac does.
      if (PdfUtil.gag(result))
        result = result.Substring(0, result.Length - 1);
      if (PdfUtil.gac(result))
        result = result.Substring(0, result.Length - 1);
      return result;
    }

    /// <summary>Read the object with given number
    /// and parse the entire object, return object as string.
    /// </summary>
    /// <param name="nr"> Number of object to read.</param>
    /// <returns> A string containing the whole object.</returns>
    public string ReadObjectById(int nr, out PdfDictionary dictionary)
    {
      // Direct objects are read from their offset. Compressed ones return their object-stream
      // text, with a dictionary only when the text starts with '<'. Unknown numbers give "" and a
      // null dictionary.
      long offset = this.GetObjectOffset(nr);
      string text = string.Empty;
      dictionary = null;
      if (offset < 0L)
      {
        foreach (ObjectStream objectStream in this.objectStreams)
        {
          if (objectStream.fno(nr.ToString()))
          {
            text = objectStream[nr.ToString()];
            if (PdfUtil.fyw(text, '<'))
              dictionary = new PdfDictionary(text);
            break;
          }
        }
        return text;
      }
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      return this.ReadObject(out nr, out dictionary);
    }

    /// <summary> Read and create a dictionary object from which
    /// file position is currently set.
    /// </summary>
    /// <returns>A dictionary object</returns>
    public PdfDictionary ReadDictionary()
    {
      return new PdfDictionary(this.ReadToken());
    }

    /// <summary>
    /// Read an object from file position
    /// </summary>
    /// <param name="offset">Starting position of object</param>
    /// <returns>A dictionary object</returns>
    private PdfDictionary ReadDictionaryAt(long offset)
    {
      this.baseStream.Seek(offset, SeekOrigin.Begin);
      return this.ReadDictionary();
    }

    /// <summary> Read the next dictionary at current file position
    /// and return it as a string.
    /// </summary>
    public string ReadToken()
    {
      // Copies from the first '<' to the '>>' that closes it. A first '<' sets openPending and a
      // second raises depth; a '>' after a lone '<' ends a hex string and only clears openPending;
      // two '>' lower depth. For "<< /A <41> >>", depth is 1 after "<<", the hex string leaves it
      // unchanged, and ">>" brings it to 0 and stops.
      StringBuilder text = new StringBuilder();
      int depth = -1;
      bool openPending = false;
      bool closePending = false;
      char current = ' ';
      int parenDepth = 0;
      while (true)
      {
        char previous = current;
        current = Convert.ToChar(this.baseStream.ReadByte());
        if (depth == -1)
        {
          if (current != '<')
            continue;
          depth = 0;
        }
        if (current == '<' && parenDepth == 0)
        {
          text.Append(current);
          closePending = false;
          if (openPending)
          {
            ++depth;
            openPending = false;
          }
          else
            openPending = true;
          continue;
        }
        if (current == '>' && parenDepth == 0)
        {
          text.Append(current);
          if (openPending)
            openPending = false;
          else if (closePending)
          {
            --depth;
            closePending = false;
            if (depth == 0)
              break;
          }
          else
            closePending = true;
          continue;
        }
        closePending = false;
        // Inside literal strings '<' and '>' are plain text, and escapes are rewritten as in
        // ResolveRefs. A backslash before CR, LF or CR LF removes both the line break and the
        // backslash.
        if (parenDepth > 0)
        {
          if (current == ')' && previous != '\\')
          {
            --parenDepth;
            text.Append(current);
          }
          else if (current == '\r' && previous == '\\')
          {
            string content = text.ToString();
            text = new StringBuilder(content.Substring(0, content.Length - 1));
            current = Convert.ToChar(this.baseStream.ReadByte());
            if (current != '\n')
              this.baseStream.Seek(-1L, SeekOrigin.Current);
          }
          else if (current == '\n' && previous == '\\')
          {
            string content = text.ToString();
            text = new StringBuilder(content.Substring(0, content.Length - 1));
          }
          else if (current == ')' && previous == '\\')
            text.Append("051");
          else if (current == '(' && previous == '\\')
            text.Append("050");
          else if (current == 't' && previous == '\\')
            text.Append("011");
          else if (current == 'b' && previous == '\\')
            text.Append("010");
          else if (current == 'f' && previous == '\\')
            text.Append("014");
          else if (current == 'r' && previous == '\\')
            text.Append("015");
          else if (current == 'n' && previous == '\\')
            text.Append("012");
          else if (current == '\\' && previous == '\\')
          {
            text.Append("134");
            current = ' ';
          }
          else if (' ' > current || current > '~')
          {
            int code = current;
            text.Append(string.Format("\\{0:000}", (object) int.Parse(Convert.ToString(code, 8))));
          }
          else
            text.Append(current);
          continue;
        }
        // Outside strings '(' opens a literal string; CR and tab become spaces while LF is kept.
        if (current == '(')
          ++parenDepth;
        if (current != '\r' && current != '\t')
          text.Append(current);
        else
          text.Append(' ');
      }
      return text.ToString();
    }

    internal string ResolveReference(string s)
    {
      // When fwx yields an object number, returns that object's text from GetObjectString;
      // otherwise, or when that text is null, the input comes back unchanged.
      int number = -1;
      if (string.IsNullOrEmpty(s) || !PdfUtil.fwx(s, out number))
        return s;
      string str = this.GetObjectString(number);
      if (str == null)
        return s;
      s = str;
      return s;
    }

    public void SetFileName(string sFileName)
    {
      this.FileName = sFileName;
    }

    /// <summary>
    /// <para>Call to render the image document page to a bitmap</para>
    /// </summary>
    /// <param name="pageNumber">Which page to render</param>
    /// <returns>A bitmap of the document</returns>
    public Bitmap GetPageBitmap(int pageNumber)
    {
      // Image input only. pageNumber is a zero-based frame index, and the returned clone belongs
      // to the caller, who must dispose it.
      if (this.documentType != DocumentState.Image)
        throw new FeatureDisabledException("Invalid document type");
      this.image.SelectActiveFrame(FrameDimension.Page, pageNumber);
      return (Bitmap) this.image.Clone();
    }

    /// <summary>
    /// <para>A method to get the size of the image document</para>
    /// </summary>
    /// <param name="horizontalRes"> Returns the horizontal resolution of the documentation</param>
    /// <param name="verticalRes">  Returns the vertical resolution of the documentation</param>
    /// <returns> A System.Drawing.Size containing the width and height of the docuemnt</returns>
    public Size GetImageSize(out float horizontalRes, out float verticalRes)
    {
      // Image input only; reports the image's resolution and pixel size.
      if (this.documentType != DocumentState.Image)
        throw new FeatureDisabledException("Invalid document type");
      horizontalRes = this.image.HorizontalResolution;
      verticalRes = this.image.VerticalResolution;
      return this.image.Size;
    }

    /// <summary>
    /// Adds the amount to progress before reporting, unlike SetProgress, which replaces it.
    /// </summary>
    internal void AdvanceProgress(double milliseconds)
    {
      this.progress = this.progress + milliseconds;
      if (this.progressCallback == null)
        return;
      bool cancel = false;
      this.progressCallback(this.progress, ref cancel);
      if (cancel)
        throw new CancelException();
    }

    internal void SetProgress(double position)
    {
      this.progress = position;
      if (this.progressCallback == null)
        return;
      bool cancel = false;
      this.progressCallback(this.progress, ref cancel);
      if (cancel)
        throw new CancelException();
    }

    /// <summary>
    /// Reports the unchanged progress only so that a handler gets a chance to cancel.
    /// </summary>
    internal void CheckCancel()
    {
      if (this.progressCallback == null)
        return;
      bool cancel = false;
      this.progressCallback(this.progress, ref cancel);
      if (cancel)
        throw new CancelException();
    }

    /// <summary><para>This method is Used to provide details about the errors to the exception handler</para> </summary>
    /// <param name="A_1">Details about the error</param>
    /// <param name="A_2">A flag to set if this process needs to be aborted</param>
    protected internal virtual void RaiseException(string A_1, ref bool A_2)
    {
      // Without a handler A_2 keeps its value, so RebuildXref continues after a failed XRef
      // stream.
      if (this.exceptionCallback == null)
        return;
      this.exceptionCallback(A_1, ref A_2);
    }

    /// <summary>
    /// Handlers receive the progress value and set cancel to stop; cancelling surfaces as
    /// CancelException from the reporting call.
    /// </summary>
    public delegate void ProgressHandler(double elapsed, ref bool cancel);

    /// <summary><para>A delegate to handle errors</para></summary>
    /// <param name="errormessage">Details about the error</param>
    /// <param name="abort">A flag to set if this process needs to be aborted</param>
    public delegate void ExceptionHandler(string errormessage, ref bool abort);
  }
}
