/*
 * Wraps a PDF object graph, either newly created or loaded, with its info dictionary, document
 * root, metadata and page collection Objects, and drives it through loading, editing and saving.
 * Loading goes through LoadDocument, which applies the password before parsing and then rebuilds
 * info, root and metadata from the parsed file. Both Save overloads run the watermark steps and
 * then BuildWriter, which repairs link destinations and outlines against the current pages and
 * assembles a fresh object file for the writer. FlattenContent draws four kinds of annotation into
 * page content and removes them. The append methods merge page collections from other documents
 * into this one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Reflection;

internal class PdfDocument : IDisposable
{
	#region Fields
	private ceo info;
	private buz root;
	private ceu metadata;
	/// <summary>
	/// Holds only a stream this class opened itself from a path. Streams passed in by callers are
	/// never stored here, so Dispose and BuildWriter close only files the document opened.
	/// </summary>
	private FileStream fileStream;
	/// <summary>
	/// Set by the AddText overloads. FindTrackedLength compares it against TrackingID entries while
	/// saving.
	/// </summary>
	private string trackingKey;
	/// <summary>
	/// Handed to the writer in BuildWriter. It stays null unless AddText was called.
	/// </summary>
	private cng tracking;
	private cdr annotations;
	private bux pageResources;
	/// <summary>
	/// Initialized inline so Title, Author and Statistics work on a document that never loaded a
	/// file.
	/// </summary>
	private cmm trailer = new cmm();
	/// <summary>
	/// Passed to the writer by BuildWriter.
	/// </summary>
	private EndianKind pageSize = EndianKind.Standard;
	private string label = null;
	/// <summary>
	/// The append methods pass its negation to acds, so with the default of true they pass false.
	/// </summary>
	private bool copyResources = true;
	#endregion
	#region Public properties
	internal cmm Trailer
	{
		get
		{
			return trailer;
		}
		set
		{
			trailer = value;
		}
	}
	public string Title
	{
		get
		{
			return Trailer.aqcb;
		}
		set
		{
			Trailer.aqcb = value;
		}
	}
	public string Author
	{
		get
		{
			return Trailer.aqcc;
		}
		set
		{
			Trailer.aqcc = value;
		}
	}
	public string ContentText
	{
		get
		{
			// Returns null when the Creator entry is missing, prints as an empty string, is not a
			// TableData, or throws while its bytes are read. Only the TableData case yields text,
			// decoded with Encoding.Default.
			if (root == null)
				return null;
			IChainable creator = root.abxi()["Creator"];
			if (creator == null || creator.ToString() == "")
				return null;
			try
			{
				if (creator is TableData)
				{
					byte[] bytes = (creator as TableData).ajbg().ToArray();
					return Encoding.Default.GetString(bytes);
				}
			}
			catch (Exception)
			{
				return null;
			}
			return null;
		}
	}
	public ceo Info
	{
		get
		{
			return info;
		}
	}
	public ceu Metadata
	{
		get
		{
			return metadata;
		}
	}
	public AnnotationGroup Objects
	{
		get
		{
			return root.aord;
		}
	}
	public EndianKind PageSize
	{
		get
		{
			return pageSize;
		}
		set
		{
			pageSize = value;
		}
	}
	public cen Fonts
	{
		get
		{
			return root.aorf;
		}
	}
	public bvm Images
	{
		get
		{
			return root.aorg;
		}
	}
	internal MergeTarget Catalog
	{
		get
		{
			return root.aorr;
		}
	}
	public cdr Annotations
	{
		get
		{
			return annotations;
		}
		private set
		{
			annotations = value;
		}
	}
	public bvp Forms
	{
		get
		{
			return root.aorh;
		}
	}
	public FilterKind Encryption
	{
		get
		{
			return root.aori;
		}
		set
		{
			root.aori = value;
		}
	}
	public SizeKind Permissions
	{
		get
		{
			return root.aorj;
		}
		set
		{
			root.aorj = value;
		}
	}
	public btu Watermark
	{
		get
		{
			return root.aork;
		}
		set
		{
			root.aork = value;
		}
	}
	public buc ZoomLevel
	{
		get
		{
			return root.aorp;
		}
		set
		{
			root.aorp = value;
		}
	}
	public buc Rotation
	{
		get
		{
			return root.aorn;
		}
		set
		{
			root.aorn = value;
		}
	}
	public buc MarginLeft
	{
		get
		{
			return root.aorl;
		}
		set
		{
			root.aorl = value;
		}
	}
	public buc MarginTop
	{
		get
		{
			return root.aoro;
		}
		set
		{
			root.aoro = value;
		}
	}
	public buc MarginRight
	{
		get
		{
			return root.aorm;
		}
		set
		{
			root.aorm = value;
		}
	}
	public bvg Links
	{
		get
		{
			return root.aore;
		}
	}
	/// <summary>
	/// Reports the version of the executing assembly, not anything read from the PDF file.
	/// </summary>
	public string Version
	{
		get
		{
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
	}
	/// <summary>
	/// Computed by Trailer.aiwx() on every read and not cached.
	/// </summary>
	public cms Statistics
	{
		get
		{
			return Trailer.aiwx();
		}
	}
	internal bux PageResources
	{
		get
		{
			return pageResources;
		}
		set
		{
			pageResources = value;
		}
	}
	public string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value;
		}
	}
	public bool CopyResources
	{
		get
		{
			return copyResources;
		}
		set
		{
			copyResources = value;
		}
	}
	#endregion
	#region Constructors
	/// <summary>
	/// Builds an empty document. Info must exist before the creator string and the current local
	/// time are stamped on it.
	/// </summary>
	public PdfDocument()
	{
		InitAnnotations();
		CreateMetadata(null);
		CreateInfo(null);
		CreateRoot(null);

		Info.afkz(GetCreator());
		Info.apri = DateTime.Now;
	}

	/// <summary>
	/// Opens the file read-only and keeps the stream in fileStream for later use. If loading fails
	/// with cfi, the stream is closed before the exception is rethrown so the handle is released.
	/// </summary>
	public PdfDocument(String path, String password)
	{
		InitAnnotations();
		try
		{
			fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			cnl reader = new cnl(fileStream);
			LoadDocument(reader, password);
		}
		catch (cfi)
		{
			fileStream?.Dispose(); fileStream = null; throw;
		}
	}
	public PdfDocument(string path): this(path, "") { }

	/// <summary>
	/// Reads the caller's stream without storing it, so disposing this document does not close it.
	/// </summary>
	public PdfDocument(Stream stream, string password)
	{
		InitAnnotations();
		cnl reader = new cnl(stream);
		LoadDocument(reader, password);
	}
	public PdfDocument(Stream stream) : this(stream, "") {  }
	#endregion
	#region Private methods
	void InitAnnotations()
	{
		Annotations = new cdr();
	}

	/// <summary>
	/// Dispose(false) does no work; fileStream is closed only through an explicit Dispose or by
	/// BuildWriter.
	/// </summary>
	~PdfDocument() => Dispose(false);

	public void Dispose() => Dispose(true);

	void Dispose(bool disposing)
	{ 
		if (disposing)
		{
			GC.SuppressFinalize(this);
			fileStream?.Dispose(); fileStream = null;
		}
	}
	#endregion
	#region Functions - Open, Save, Save with metadata
	public void OpenFile(string path)
	{
		OpenFile(path, "");
	}
	/// <summary>
	/// Closes any previously opened file first, so reopening through the same instance replaces the
	/// handle instead of keeping two open.
	/// </summary>
	public void OpenFile(string path, string password)
	{
		try
		{
			fileStream?.Dispose();
			fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			cnl reader = new cnl(fileStream);
			LoadDocument(reader, password);
		}
		catch (cfi)
		{
			fileStream?.Dispose(); fileStream = null; throw;
		}
	}
	[ComVisible(false)]
	public void Load(Stream stream)
	{
		Load(stream, "");
	}
	[ComVisible(false)]
	public void Load(Stream stream, string password)
	{
		// Drops the previously opened file, because the new source is the caller's stream, which
		// is not kept.
		fileStream?.Dispose(); fileStream = null;
		cnl reader = new cnl(stream);
		LoadDocument(reader, password);
	}
	/// <summary>
	/// Draws watermarks into page content before the writer is built, so they become part of the
	/// saved pages. ajgi then writes to the path.
	/// </summary>
	public void Save(String path)
	{
		DrawWatermarkText(false);
		ApplyWatermarks();
		var writer = BuildWriter();
		writer.ajgi(path);
	}
	[ComVisible(false)]
	public void Save(System.IO.Stream stream)
	{
		try
		{
			DrawWatermarkText(true);
			ApplyWatermarks();
			var writer = BuildWriter();
			writer.ajgj(stream);
			stream.Flush();
		}
		catch(Exception ex)
		{
			but.abty(ex.ToString());
			if (ex.InnerException != null) but.abty("Inner exception: " + ex.InnerException.ToString());
			throw;
		}
	}
	/// <summary>
	/// Disposes the temporary document holding the extracted pages after saving. ExtractRange sets
	/// the accepted page and count values.
	/// </summary>
	public void SaveRange(String path, int page, int count)
	{
		using (PdfDocument range = ExtractRange(page, count))
		{
			range.Save(path);
		}
	}
	[ComVisible(false)]
	public void SaveRange(Stream stream, int page, int count)
	{
		using (var range = ExtractRange(page, count))
		{
			range.Save(stream);
		}
	}
	/// <summary>
	/// Saves through the stream overload into memory, so the watermark and link repair steps run
	/// here too.
	/// </summary>
	public byte[] ToBytes()
	{
		using (var memory = new MemoryStream())
		{
			Save(memory);
			return memory.ToArray();
		}
	}
	#endregion
	#region Functions - append and insert
	public void AppendPages(PdfDocument document)
	{
		if (document == null)
			throw new ArgumentNullException();
		// Reads the count once, so appending a document to itself copies its pages a single time
		// instead of looping while the collection grows.
		int count = document.Objects.Count;
		for (int i = 0; i < count; i++)
			Objects.Add(document.Objects[i]);
	}
	public void ExportText(string path)
	{
		using (StreamWriter writer = new StreamWriter(path))
		{
			WriteText(writer);
		}
	}
	/// <summary>
	/// Flushes the StreamWriter without disposing it, which leaves the caller's stream open.
	/// </summary>
	public void ExportText(System.IO.Stream stream)
	{
		var writer = new StreamWriter(stream);
		WriteText(writer);
		writer.Flush();
	}
	private void WriteText(StreamWriter writer)
	{
		for (int i = 0; i < Objects.Count; i++)
		{
			// Numbers the page headings from 1; each page's text comes from afhe.
			writer.WriteLine("--- Next page: {0} ---", 1+i);
			writer.WriteLine();
			writer.WriteLine(Objects[i].afhe());
			writer.WriteLine();
		}
	}
	#endregion
	#region Functions - Prepare output
	internal void RenderText()
	{
		ElementList watermarks;
		TableData content = root.abxh(out watermarks);
		if (content == null)
			return;
		for (int i = 0; i < Objects.Count; i++)
		{
			String html = Objects[i].apqg.afjc(LevelKind.Html, content);
			// Applies the translation only when the list has exactly four entries: entry 0 as a
			// left offset and entry 1 as a bottom value. For a page at X 0 and height 792, with
			// left 36 and bottom 756, the translation is (36, -36). It is written before the HTML
			// text operator so it shifts that text.
			if (watermarks != null && watermarks.aqcx == 4)
			{
				var left = (FlagSet)watermarks[0];
				var bottom = (FlagSet)watermarks[1];
				var x = (float)(Objects[i].apqh.X + left.ajbs());
				var y = (float)(bottom.ajbs() - Objects[i].apqh.Height);
				IObjectNode transform = new TransformOperator(1, 0, 0, 1, x, y);
				transform.__ncad035c1a9dd3acc1ad6c109(Objects[i].appz.ContentStream);
			}
			IObjectNode text = new cco(html);
			text.__ncad035c1a9dd3acc1ad6c109(Objects[i].appz.ContentStream);
		}
	}
	private void FlattenSimpleAnnotation(SimpleAnnotation annotation, LoadContext page)
	{
		string text = annotation.apcb;
		Font2 font = annotation.apby;
		RectangleF rect = new RectangleF(annotation.apcp, annotation.apcq, annotation.apcr, annotation.apcs);
		CellStyle style = new CellStyle();
		// Alignment values other than the three listed keep CellStyle's default.
		switch (annotation.apca)
		{
			case TargetKind.Left:
				style.Alignment = EncodingKind.Left;
				break;
			case TargetKind.Center:
				style.Alignment = EncodingKind.Center;
				break;
			case TargetKind.Right:
				style.Alignment = EncodingKind.Right;
				break;
		}
		style.VerticalAlignment = BitKind.Top;
		// When the BBox entry is a dictionary, the method returns inside this block even if no
		// Resources stream was found. The plain text and font below are drawn only when that entry
		// is absent.
		ElementNode appearance = annotation.aoub["BBox"] as ElementNode;
		if (appearance != null)
		{
			TableData stream = appearance["Resources"] as TableData;
			if (stream != null)
			{
				ResourceDictionary fonts;
				// Adds a Font dictionary to the stream's aqde when one is missing, so the stream
				// and the ResourceDictionary given to aemn share the same Font entry.
				ElementNode fontNode = stream.aqde["Font"] as ElementNode;
				if (fontNode == null)
				{
					fonts = new ResourceDictionary();
					stream.aqde.ajag("Font", fonts.apqs);
				}
				else
					fonts = new ResourceDictionary(fontNode);
				List<TextRun> runs = new List<TextRun>();
				// Collects runs with the identity matrix, so their locations stay relative and are
				// added to the annotation rectangle below.
				ccw.aemn(runs, new float[] { 1,0,0,1,0,0}, appearance["Resources"], fonts);
				style.Alignment = EncodingKind.Left;
				for (int i = 0; i < runs.Count; i++)
				{
					Font2 runFont = null;
					try
					{
						// Sizes every run by the first run's Ascent. When the named font cannot be
						// built, it uses a StandardFonts member whose name matches
						// case-insensitively, and Helvetica when none does.
						runFont = new Font2(runs[i].Font.Name, runs[0].Ascent);
					}
					catch
					{
						foreach (Bytescout.PDF.StandardFonts fontType in Enum.GetValues(typeof(Bytescout.PDF.StandardFonts)))
						{
							if (String.Compare(fontType.ToString(), runs[i].Font.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
							{
								runFont = new Font2(fontType, runs[0].Ascent);
								break;
							}
						}
						if (runFont == null)
							runFont = new Font2(Bytescout.PDF.StandardFonts.Helvetica, runs[0].Ascent);
					}
					// Shifts each run right by its X and shortens its rectangle by its Y. For a
					// 100x20 rectangle at (50, 300) and a run at (4, 6), the run is drawn in (54,
					// 300, 100, 14).
					RectangleF runRect = new RectangleF(rect.X + runs[i].Location.X, rect.Y, rect.Width, rect.Height - runs[i].Location.Y);
					page.appz.DrawTextInRectWithPenOptions(runs[i].Text.ToString(), runFont, new Paint(), runRect, style);
				}
			}
			return;
		}
		page.appz.DrawTextInRectWithPenOptions(text, font, new Paint(), rect, style);
	}

	private void FlattenMethodAnnotation(MethodAnnotation annotation, LoadContext page)
	{
		ElementNode characteristics = annotation.aoub[ResourceKeys.GetString("", 62036)] as ElementNode;
		// Takes the state path when apao is set and the characteristics dictionary is missing or
		// lacks the state-name key. Otherwise the caption path below reads that key from the
		// characteristics dictionary instead.
		bool useState = annotation.apao && (characteristics == null || characteristics[ResourceKeys.GetString("", 57703)] == null);
		if (useState)
		{
			FontNameRecord state = annotation.aoub[ResourceKeys.GetString("", 57703)] as FontNameRecord;
			ElementNode appearances = annotation.aoub[ResourceKeys.GetString("", 59594)] as ElementNode;
			if (state != null && appearances != null)
			{
				ElementNode normal = appearances[ResourceKeys.GetString("", 57925)] as ElementNode;
				if (normal != null)
				{
					// Picks the appearance stream by the current state's name inside the normal
					// appearance dictionary.
					TableData stream = normal[state.ajbp()] as TableData;
					if (stream != null)
					{
						ResourceDictionary fonts;
						var fontNode = stream.aqde["Font"] as ElementNode;
						if (fontNode == null)
						{
							fonts = new ResourceDictionary();
							stream.aqde.ajag("Font", fonts.apqs);
						}
						else
						{
							fonts = new ResourceDictionary(fontNode);
						}
						var runs = new List<TextRun>();
						ccw.aemn(runs, new float[] { 1, 0, 0, 1, 0, 0 }, stream, fonts);
						if (runs.Count > 0)
						{
							var text = ccw.aemo(runs);
							// Joins the text of all runs with aemo and draws it once, at the
							// annotation origin offset by the first run's location, in a font from
							// CreateFont.
							var rect = new RectangleF(annotation.apcp + runs[0].Location.X, annotation.apcq + runs[0].Location.Y, annotation.apcr, annotation.apcs);
							var font = CreateFont(runs[0].Font, runs[0].Ascent);
							var style = new CellStyle();
							page.appz.DrawTextInRectWithPenOptions(text, font, new Paint(), rect, style);
						}
						else
						{
							// With no runs, draws a fixed mark instead, truncating sizes to int.
							// For a 20x14 annotation, markSize is 12 and offset is 4, giving a 16
							// by 13 rectangle at (apcp+4, apcq+1).
							int margin = 1;
							int markSize = (int)(annotation.apcs - 2 * margin);
							int offset = (int)((annotation.apcr - markSize) / 2f);
							var markRect = new RectangleF(annotation.apcp + offset, annotation.apcq + margin, annotation.apcr - offset, annotation.apcs - margin);
							var markFont = new Font2(ResourceKeys.GetString("", 57601), (float)markSize);
							var markStyle = new CellStyle();
							page.appz.DrawTextInRectWithPenOptions(ResourceKeys.GetString("", 63249), markFont, new Paint(), markRect, markStyle);
						}
					}
				}
			}
			return;
		}
		// Without a characteristics dictionary there is nothing to draw on this path.
		if (characteristics == null)
		{
			return;
		}
		// Follows the same lookup chain as the state path but is keyed by the name stored in
		// characteristics. When no runs are found, nothing is drawn.
		FontNameRecord caption = characteristics[ResourceKeys.GetString("", 57703)] as FontNameRecord;
		ElementNode captionAppearances = annotation.aoub[ResourceKeys.GetString("", 59594)] as ElementNode;
		if (caption != null && captionAppearances != null)
		{
			ElementNode captionNormal = captionAppearances[ResourceKeys.GetString("", 57925)] as ElementNode;
			if (captionNormal != null)
			{
				TableData captionStream = captionNormal[caption.ajbp()] as TableData;
				if (captionStream != null)
				{
					ResourceDictionary captionFonts;
					var captionFontNode = captionStream.aqde["Font"] as ElementNode;
					if (captionFontNode == null)
					{
						captionFonts = new ResourceDictionary();
						captionStream.aqde.ajag("Font", captionFonts.apqs);
					}
					else
					{
						captionFonts = new ResourceDictionary(captionFontNode);
					}
					var captionRuns = new List<TextRun>();
					ccw.aemn(captionRuns, new float[] { 1, 0, 0, 1, 0, 0 }, captionStream, captionFonts);
					if (captionRuns.Count > 0)
					{
						var captionText = ccw.aemo(captionRuns);
						var captionRect = new RectangleF(annotation.apcp + captionRuns[0].Location.X, annotation.apcq + captionRuns[0].Location.Y, annotation.apcr, annotation.apcs);

						var captionFont = CreateFont(captionRuns[0].Font, captionRuns[0].Ascent);
						var captionStyle = new CellStyle();
						page.appz.DrawTextInRectWithPenOptions(captionText, captionFont, new Paint(), captionRect, captionStyle);
					}
				}
			}
		}
	}
	/// <summary>
	/// Fixes the plain-text alignment to Center, unlike the other flatteners. Run fonts are built
	/// by name with no fallback.
	/// </summary>
	private void FlattenFieldAnnotation(FieldAnnotation annotation, LoadContext page)
	{
		string text = annotation.apaq;
		Font2 font = annotation.apar;
		RectangleF rect = new RectangleF(annotation.apcp, annotation.apcq, annotation.apcr, annotation.apcs);
		CellStyle style = new CellStyle();
		style.Alignment = EncodingKind.Center;
		style.VerticalAlignment = BitKind.Top;
		// Returns inside the block whenever this entry is a dictionary, as in
		// FlattenSimpleAnnotation.
		ElementNode appearance = annotation.aoub["BBox"] as ElementNode;
		if (appearance != null)
		{
			TableData stream = appearance["Resources"] as TableData;
			if (stream != null)
			{
				ResourceDictionary fonts;
				ElementNode fontNode = stream.aqde["Font"] as ElementNode;
				if (fontNode == null)
				{
					fonts = new ResourceDictionary();
					stream.aqde.ajag("Font", fonts.apqs);
				}
				else
					fonts = new ResourceDictionary(fontNode);
				List<TextRun> runs = new List<TextRun>();
				ccw.aemn(runs, new float[] { 1, 0, 0, 1, 0, 0 }, appearance["Resources"], fonts);
				style.Alignment = EncodingKind.Left;
				for (int i = 0; i < runs.Count; i++)
				{
					Font2 runFont = new Font2(runs[i].Font.Name, runs[0].Ascent);
					RectangleF runRect = new RectangleF(rect.X + runs[i].Location.X, rect.Y, rect.Width, rect.Height-runs[i].Location.Y);
					page.appz.DrawTextInRectWithPenOptions(runs[i].Text.ToString(), runFont, new Paint(), runRect, style);
				}
			}
			return;
		}
		page.appz.DrawTextInRectWithPenOptions(text, font, new Paint(), rect, style);
	}
	private void FlattenChoiceField(SingleChoiceField field, LoadContext page)
	{
		// Draws the typed text when UseTextValue is set, otherwise the selected value.
		string text = field.UseTextValue ? field.TextValue : field.SelectedValue;
		Font2 font = ((ConditionalAnnotation)field).apay;
		RectangleF rect = new RectangleF(field.apcp, field.apcq, field.apcr, field.apcs);
		CellStyle style = new CellStyle();
		switch (field.apba)
		{
			case TargetKind.Left:
				style.Alignment = EncodingKind.Left;
				break;
			case TargetKind.Center:
				style.Alignment = EncodingKind.Center;
				break;
			case TargetKind.Right:
				style.Alignment = EncodingKind.Right;
				break;
		}
		style.VerticalAlignment = BitKind.Top;
		// Takes the appearance from the N entry. As in the other flatteners, finding it ends the
		// method inside the block.
		ElementNode appearance = field.aoub["N"] as ElementNode;
		if (appearance != null)
		{
			TableData stream = appearance["Resources"] as TableData;
			if (stream != null)
			{
				ResourceDictionary fonts;
				ElementNode fontNode = stream.aqde["Font"] as ElementNode;
				if (fontNode == null)
				{
					fonts = new ResourceDictionary();
					stream.aqde.ajag("Font", fonts.apqs);
				}
				else
					fonts = new ResourceDictionary(fontNode);
				List<TextRun> runs = new List<TextRun>();
				ccw.aemn(runs, new float[] { 1, 0, 0, 1, 0, 0 }, appearance["Resources"], fonts);
				style.Alignment = EncodingKind.Left;
				for (int i = 0; i < runs.Count; i++)
				{
					Font2 runFont = null;
					try
					{
						runFont = new Font2(runs[i].Font.Name, runs[0].Ascent);
					}
					catch
					{
						foreach (Bytescout.PDF.StandardFonts fontType in Enum.GetValues(typeof(Bytescout.PDF.StandardFonts)))
						{
							if (String.Compare(fontType.ToString(), runs[i].Font.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
							{
								runFont = new Font2(fontType, runs[0].Ascent);
								break;
							}
						}
						if (runFont == null)
							runFont = new Font2(Bytescout.PDF.StandardFonts.Helvetica, runs[0].Ascent);
					}
					RectangleF runRect = new RectangleF(rect.X + runs[i].Location.X, rect.Y, rect.Width, rect.Height - runs[i].Location.Y);
					page.appz.DrawTextInRectWithPenOptions(runs[i].Text.ToString(), runFont, new Paint(), runRect, style);
				}
			}
			return;
		}
		page.appz.DrawTextInRectWithPenOptions(text, font, new Paint(), rect, style);
	}
	private Font2 CreateFont(FontBase source, float size)
	{
		var font = new Font2(source.Name, size, source.aqac, source.aqad, false, false);
		// Treats a name mismatch as Font2 having resolved to a different font. It then tries an
		// exact, case-sensitive StandardFonts name and keeps the first font when none matches.
		if (font.Name != source.Name)
		{
			foreach (string fontName in Enum.GetNames(typeof(Bytescout.PDF.StandardFonts)))
			{
				if (fontName == source.Name)
				{
					var standardFont = (Bytescout.PDF.StandardFonts)Enum.Parse(typeof(Bytescout.PDF.StandardFonts), fontName);
					font = new Font2(standardFont, size, false, false);
					break;
				}
			}
		}
		return font;
	}
	public void FlattenContent()
	{
		// Repairs destinations first, while the annotations that carry them still exist.
		FixPageLinks();
		for (int po = 0; po < root.aord.Count; po++)
		{
			LoadContext page = root.aord[po];
			if (page.apqa != null)
			{
				// Walks backwards so RemoveAnnotationAt does not shift indices still to be
				// visited. Annotation types other than these four stay on the page.
				for (int i = page.apqa.Count - 1; i >= 0; i--)
				{
					if (page.apqa[i] is SimpleAnnotation)
					{
						FlattenSimpleAnnotation(page.apqa[i] as SimpleAnnotation, page);
						page.apqa.RemoveAnnotationAt(i);
					}
					else if (page.apqa[i] is MethodAnnotation)
					{
						FlattenMethodAnnotation(page.apqa[i] as MethodAnnotation, page);
						page.apqa.RemoveAnnotationAt(i);
					}
					else if (page.apqa[i] is FieldAnnotation)
					{
						FlattenFieldAnnotation(page.apqa[i] as FieldAnnotation, page);
						page.apqa.RemoveAnnotationAt(i);
					}
					else if (page.apqa[i] is SingleChoiceField)
					{
						FlattenChoiceField(page.apqa[i] as SingleChoiceField, page);
						page.apqa.RemoveAnnotationAt(i);
					}
				}
			}
		}
		// Then removes Kids entries of the catalog that pass the Subtype, Rect and A checks, again
		// from the end so removals keep earlier indices valid.
		if (root.aorr == null)
		{
			return;
		}
		ElementNode catalog = root.aorr.abvp();
		ElementList kids = catalog["Kids"] as ElementList;
		if (kids == null)
		{
			return;
		}
		for (int i = kids.aqcx - 1; i >= 0; i--)
		{
			ElementNode kid = kids[i] as ElementNode;
			if (kid != null)
			{
				FontNameRecord subtype = kid["Subtype"] as FontNameRecord;
				if (subtype != null && subtype.ajbp() == "Link")
				{
					FontNameRecord type = kid["Rect"] as FontNameRecord;
					if (type != null && type.ajbp() == "Annot")
					{
						FontNameRecord action = kid["A"] as FontNameRecord;
						if (action != null && (action.ajbp() == "GoTo" || action.ajbp() == "GoTo3DView"))
						{
							((ElementList)catalog["Kids"]).aizw(i);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces any earlier tracking data and always adds the annotation to the first page, so the
	/// document needs at least one page. The key chosen here is what FindTrackedLength matches on
	/// save.
	/// </summary>
	public void AddText(string trackingId, string customerId)
	{
		tracking = new cng(trackingId, customerId);
		trackingKey = ResourceKeys.GetString("", 61663);
		var api = new cev(tracking);
		var box = new EventAnnotation(trackingKey, api.afqu());
		Objects[0].apqa.Add(box);
	}
	[ComVisible(false)]
	public void AddText(string trackingId, string customerId, RectangleF rect, string htmlBeforeBox, string htmlAfterBox, string htmlBetweenBox)
	{
		tracking = new cng(trackingId, customerId);
		trackingKey = ResourceKeys.GetString("", 62145);
		cev api = new cev(tracking, htmlBeforeBox, htmlAfterBox, htmlBetweenBox);
		EventAnnotation box = new EventAnnotation(rect.Left, rect.Top, rect.Width, rect.Height, trackingKey, api.afqu(),
			htmlBeforeBox, htmlAfterBox, htmlBetweenBox);
		Objects[0].apqa.Add(box);
	}
	/// <summary>
	/// Same as the RectangleF overload with the box given as four floats, and again with its own
	/// resource key.
	/// </summary>
	public void AddText(string trackingId, string customerId, float left, float top, float width, float height, string htmlBeforeBox, string htmlAfterBox, string htmlBetweenBox)
	{
		tracking = new cng(trackingId, customerId);
		trackingKey = ResourceKeys.GetString("", 61265);
		cev api = new cev(tracking, htmlBeforeBox, htmlAfterBox, htmlBetweenBox);
		EventAnnotation box = new EventAnnotation(left, top, width, height, trackingKey, api.afqu(),
			htmlBeforeBox, htmlAfterBox, htmlBetweenBox);
		Objects[0].apqa.Add(box);
	}
	/// <summary>
	/// Starts at index 1, skipping the first entry BuildWriter adds. Returns the Length value of
	/// the first dictionary whose Creator is the fixed name and whose TrackingID equals
	/// trackingKey, or -1 when none matches. The result becomes the writer's aqdp.
	/// </summary>
	private int FindTrackedLength(bux file)
	{
		for (int i = 1; i < file.aoqz.Count; i++)
		{
			ElementNode dictionary = file.aoqz[i].aoqy as ElementNode;
			if (dictionary != null)
			{
				IChainable creator = dictionary["Creator"];
				if (creator != null && creator is FontNameRecord)
				{
					FontNameRecord creatorName = creator as FontNameRecord;
					if (creatorName.ajbp() == "Bytescout PDF2HTML")
					{
						ByteString trackingId = (ByteString)dictionary["TrackingID"];
						if (trackingId != null && trackingId.ajce() == trackingKey)
						{
							ElementNode length = (ElementNode)dictionary["Length"];
							if (length != null)
							{
								return length.aqdb;
							}
						}
					}
				}
			}
		}
		return -1;
	}
	#endregion
	#region Private supporting functions
	private cnm BuildWriter()
	{
		cld.aiji();
		// Repairs links and outlines, and passes the page count to root.abxj, before the object
		// graph is copied into the new file.
		FixReferences();
		root.abxj(Objects.Count);

		// Builds a fresh bux on every save. Its first entry is buv(0, 65535), ahead of everything
		// detached from info and root.
		var file = new bux();
		file.aoqz.Add(new buv(0, 65535));
		// Detaches info and root into the new file before registering them with abuz and abvb.
		// Metadata is added last.
		info.afky().Detach(file);
		root.abxi().Detach(file);
		file.abuz(info.afky());
		file.abvb(root.abxi());
		file.abvc(metadata);
		// Releases the file opened for reading here, before writing starts.
		fileStream?.Dispose(); fileStream = null;

		var writer = new cnm(file, pageSize)
		{
			aqdp = FindTrackedLength(file),
			ajgf = tracking,
		};
		return writer;
	}
	private void LoadDocument(cnl reader, string password)
	{
		// Applies the password through ajfk before ajfl parses the file. The parsed file is kept
		// as PageResources after info, root and metadata are rebuilt from it.
		reader.ajfk(password);
		bux file = reader.ajfl();
		CreateInfo(file.abuy());
		CreateRoot(file.abva());
		CreateMetadata(file.aora);
		PageResources = file;
	}
	private void CreateInfo(ElementNode source)
	{
		if (source != null)
			info = new ceo(source);
		else
			info = new ceo();
	}
	private void CreateRoot(ElementNode source)
	{
		if (source != null)
			root = new buz(source);
		else
			root = new buz();
	}
	private String GetCreator()
	{
		string creator = "";
		object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
		if (attributes.Length > 0)
			creator += ((AssemblyProductAttribute)attributes[0]).Product;
		creator += " ";
		var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		version = version.Substring(0, version.LastIndexOf('.'));
		return creator + version;
	}
	private void CreateMetadata(ces source)
	{
		// Always replaces metadata with a new ceu, copying four values from source when one is
		// given.
		metadata = new ceu();
		if (source != null)
		{
			metadata.apru = source.aprn;
			metadata.aprv = source.apro;
			metadata.aprw = source.afmx();
			metadata.afqr(source.aprp);
		}
	}
	private void DrawWatermarkText(bool toStream)
	{
		String text = "";
		if (String.IsNullOrEmpty(text))
		{
			return;
		}
		Font2 font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 10);
		Paint paint = new Paint(new RgbColor(0, 0, 255));
		int count = Objects.Count;
		for (int i = 0; i < count; i++)
		{
			LoadContext page = Objects[i];
			page.appz.Reset();
			page.appz.SaveState();
			float wordWidth;
			if (page.appy == SeekKind.Upright || page.appy == SeekKind.Rotate180)
				wordWidth = page.appx - 2.5f * font.aiha();
			else
				wordWidth = page.appw - 2.5f * font.aiha();
			switch (page.appy)
			{
				case SeekKind.Rotate270:
					page.appz.Rotate(-90);
					page.appz.Translate(-page.apqj.Height, 0);
					break;
				case SeekKind.Rotate180:
					page.appz.Rotate(180);
					page.appz.Translate(-page.apqj.Width, -page.apqj.Height);
					break;
				case SeekKind.Rotate90:
					page.appz.Rotate(-270);
					page.appz.Translate(0, -page.apqj.Width);
					break;
			}
			page.appz.DrawTextWithPen(text, font, paint, 5, wordWidth);
		}
	}
	private void ApplyWatermarks()
	{
		// Gives each page the document-wide Annotations items first, then its own apqe items. Only
		// cdo entries are drawn.
		for (int i = 0; i < Objects.Count; i++)
		{
			LoadContext page = Objects[i];
			DrawWatermarkItems(page, Annotations);
			DrawWatermarkItems(page, page.apqe);
		}
	}
	private void DrawWatermarkItems(LoadContext page, cdr items)
	{
		foreach (cdq item in items)
		{
			if (item is cdo)
			{
				cdo watermark = (cdo)item;
				PdfCanvas canvas = page.appz;
				Font2 font;
				float angle;
				PointF start;
				// Uses one row and one column unless the tiled layout sets more, so Custom and
				// computed layouts draw a single copy.
				int rows = 1;
				int columns = 1;
				float stepX = 0;
				float stepY = 0;
				// Custom uses the watermark's own font, angle and position as given. Tiled keeps
				// the font and angle and computes a grid. Every other kind gets a computed font
				// size, position and angle.
				if (watermark.appd == FontKind.Custom)
				{
					font = watermark.appa;
					angle = watermark.apoz;
					start = new PointF(watermark.apox, watermark.apoy);
				}
				else if (watermark.appd == FontKind.Tiled)
				{
					font = watermark.appa;
					angle = watermark.apoz;
					LayoutTiledWatermark(
						page, watermark.apow, watermark.appa, watermark.apoz,
						out rows, out columns, out start,
						out stepX, out stepY
					);
				}
				else
				{
					float fontSize;
					LayoutWatermark(page, watermark.apow, watermark.appa, watermark.appd, out fontSize, out start, out angle);
					font = new Font2(watermark.appa.Name, fontSize,
						watermark.appa.apzv, watermark.appa.apzw, watermark.appa.apzx, watermark.appa.apzy);
				}
				for (int row = 0; row < rows; row++)
				{
					for (int column = 0; column < columns; column++)
					{
						// Saves and restores the canvas state for each copy, so translations and
						// rotations do not accumulate across tiles. A zero start skips the
						// translation and a zero angle skips the rotation; text is drawn centered
						// on the transformed origin.
						canvas.SaveState();
						if (Math.Abs(start.X) > float.Epsilon || Math.Abs(start.Y) > float.Epsilon)
						{
							canvas.Translate(start.X + stepX * column,
							start.Y + stepY * row);
						}
						if (Math.Abs(angle) > float.Epsilon)
						{
							canvas.Rotate(angle);
						}
						CellStyle style = new CellStyle
						{
							Alignment = EncodingKind.Center,
							VerticalAlignment = BitKind.Middle
						};
						// Uses the pen-and-brush overload when appc is set, otherwise the pen-only
						// one.
						if (watermark.appc != null)
							canvas.DrawTextWithPenAndBrushOptions(watermark.apow, font, watermark.appb, watermark.appc, 0f, 0f, style);
						else
							canvas.DrawTextWithPenOptions(watermark.apow, font, watermark.appb, 0f, 0f, style);
						canvas.RestoreState();
					}
				}
			}
		}
	}
	private void LayoutWatermark(LoadContext page, string text, Font2 font, FontKind kind, out float fontSize, out PointF location, out float angle)
	{
		// Removes a 10 point border on each side from appw and appx, which are used here as width
		// and height.
		float width = page.appw - 20f;
		float height = page.appx - 20f;
		switch (kind)
		{
			// Rejects Custom and Tiled, since DrawWatermarkItems lays those out itself.
			case FontKind.Custom:
			case FontKind.Tiled:
				throw new ArgumentException();
			case FontKind.TopLeft:
			case FontKind.BottomLeft:
			case FontKind.Center:
				angle = 0f;
				break;
			case FontKind.Vertical:
				angle = 90f;
				break;
			case FontKind.VerticalReversed:
				angle = -90f;
				break;
			case FontKind.Diagonal:
				// Follows the area's diagonal; dividing by π/180 converts radians to degrees. For
				// a 600 by 792 area, the angle is about 52.9 degrees.
				angle = (float)(Math.Atan2(height, width) / 0.017453292519943295);
				break;
			case FontKind.ReverseDiagonal:
				angle = -(float)(Math.Atan2(height, width) / 0.017453292519943295);
				break;
			default:
				throw new ArgumentOutOfRangeException(ResourceKeys.GetString("", 59038), kind, null);
		}
		// Narrows the area by 3% of its width, half of it taken on the left.
		float margin = width * 0.03f;
		RectangleF area = new RectangleF(10f + margin / 2f, 10f, width - margin, height);
		// Measures the text at 9 points and scales it linearly to fill the area along its longer
		// measured side. An area width of 582 and a 9-point width of 90 give 58.2. The result is
		// kept at least 1 and at most the area's shorter side.
		Font2 measureFont = new Font2(font.Name, 9f, font.apzv, font.apzw, font.apzx, font.apzy);
		SizeF size = page.appz.MeasureText(text, measureFont);
		if (size.Width > size.Height)
			fontSize = 9f * area.Width / size.Width;
		else
			fontSize = 9f * area.Height / size.Height;
		if (fontSize < 1f)
			fontSize = 1f;
		fontSize = Math.Min(fontSize, Math.Min(area.Height, area.Width));
		Font2 sizedFont = new Font2(font.Name, fontSize, font.apzv, font.apzw, font.apzx, font.apzy);
		size = page.appz.MeasureText(text, sizedFont);
		// Centers the box by default; TopLeft and BottomLeft pin it to the area's left edge, at
		// the top or at the bottom.
		RectangleF bounds = new RectangleF(area.Left + area.Width / 2f - size.Width / 2f, area.Top + area.Height / 2f - size.Height / 2f, size.Width, size.Height);
		if (kind == FontKind.TopLeft)
		{
			bounds.X = area.Left;
			bounds.Y = area.Top;
		}
		else if (kind == FontKind.BottomLeft)
		{
			bounds.X = area.Left;
			bounds.Y = area.Bottom - bounds.Height;
		}
		PointF[] corners = new[]
		{
			new PointF(bounds.Left, bounds.Top),
			new PointF(bounds.Right, bounds.Top),
			new PointF(bounds.Right, bounds.Bottom),
			new PointF(bounds.Left, bounds.Bottom)
		};
		// Rotates the box about the area centre, and its transformed top-left corner becomes the
		// drawing origin.
		if (Math.Abs(angle) > 0f)
		{
			System.Drawing.Drawing2D.Matrix rotation = new System.Drawing.Drawing2D.Matrix();
			rotation.RotateAt(angle, new PointF(area.X + area.Width / 2f, area.Y + area.Height / 2f));
			rotation.TransformPoints(corners);
		}
		location = corners[0];
	}
	private void LayoutTiledWatermark(LoadContext page, string text, Font2 font, float angle, out int rows, out int columns, out PointF start, out float stepX, out float stepY)
	{
		SizeF size = page.appz.MeasureText(text, font);
		float textWidth = size.Width;
		float textHeight = size.Height;
		float left = 0;
		float top = 0;

		RectangleF bounds = new RectangleF(left, top, textWidth, textHeight);

		PointF[] corners = new[]
		{
			new PointF(bounds.Left, bounds.Top),
			new PointF(bounds.Right, bounds.Top),
			new PointF(bounds.Right, bounds.Bottom),
			new PointF(bounds.Left, bounds.Bottom)
		};
		// When there is an angle, the path through the rotated corners gives the axis-aligned box
		// each tile occupies.
		if (Math.Abs(angle) > 0)
		{
			System.Drawing.Drawing2D.Matrix rotation = new System.Drawing.Drawing2D.Matrix();
			rotation.RotateAt(angle, new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
			rotation.TransformPoints(corners);
			using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(corners, new byte[] { 0, 1, 1, 1 }))
				bounds = path.GetBounds();
		}

		// Offsets the start 10 points from the rotated first corner. When rotated, Y moves by half
		// the box height minus half the text height.
		start = new PointF(10 + corners[0].X, 10 + corners[0].Y);
		start.Y += bounds.Height / 2 - (Math.Abs(angle) > 0 ? textHeight / 2 : 0);
		// Each tile reserves its box plus 10 points, with at least one tile per direction. For
		// appw 612 and a box width of 100, (612-10)/110 gives 5 columns; freeWidth is 52, spacingX
		// is 52/6 ≈ 8.67 and stepX is about 118.67.
		columns =
			Math.Max(1,
			(int)((page.appw - 10) / (bounds.Width + 10))
			);
		rows =
			Math.Max(1,
			(int)((page.appx - 10) / (bounds.Height + 10))
			);
		//Equally spaced
		float freeWidth = page.appw - 10 - (bounds.Width + 10) * columns;
		float spacingX = freeWidth / (columns + 1);
		stepX = spacingX + bounds.Width + 10;

		float freeHeight = page.appx - 10 - (bounds.Height + 10) * rows;
		float spacingY = freeHeight / (rows + 1);
		stepY = spacingY + bounds.Height + 10;

		// Shifts the first tile by one gap, so gaps fall before, between and after the tiles.
		start.X += spacingX;
		start.Y += spacingY;
	}
	private void FixReferences()
	{
		FixPageLinks();
		FixOutlines();
	}
	private void FixPageLinks()
	{
		// Visits annotation links only on pages whose dictionary holds a particular key. The page
		// actions apqd and apqc are visited on every page.
		for (int page = 0; page < Objects.Count; page++)
		{
			if (Objects[page].afhg()[ResourceKeys.GetString("", 59603)] != null)
			{
				AnnotationCollection pageAnnotations = Objects[page].apqa;
				for (int i = 0; i < pageAnnotations.Count; i++)
					FixAnnotationLinks(pageAnnotations[i]);
			}
			FixAction(Objects[page].apqd);
			FixAction(Objects[page].apqc);
		}
	}
	private void FixAnnotationLinks(Annotation annotation)
	{
		// InterfaceAnnotation has one destination and one action, and NamedAnnotation has fifteen
		// action slots, each repaired. Other annotation kinds are left untouched.
		if (annotation is InterfaceAnnotation)
		{
			bup destination = ((InterfaceAnnotation)annotation).aouz;
			FixDestination(destination);
			FixAction(((InterfaceAnnotation)annotation).aova);
			return;
		}
		if (annotation is NamedAnnotation)
		{
			NamedAnnotation named = (NamedAnnotation)annotation;
			FixAction(named.apcx);
			FixAction(named.apck);
			FixAction(named.apcl);
			FixAction(named.apcj);
			FixAction(named.apdd);
			FixAction(named.apda);
			FixAction(named.apcy);
			FixAction(named.apcz);
			FixAction(named.apdb);
			FixAction(named.apcm);
			FixAction(named.apdf);
			FixAction(named.apdh);
			FixAction(named.apde);
			FixAction(named.apdg);
			FixAction(named.apdc);
		}
	}
	private void FixAction(btu action)
	{
		if (action == null)
		{
			return;
		}
		// Fixes the destination of btx actions, then recurses into the aogj children only when the
		// action dictionary has an A entry.
		if (action is btx)
		{
			bup destination = ((btx)action).aogn;
			FixDestination(destination);
		}
		if (action.__n83fea13a858bd74a10e8e737()["A"] == null)
		{
			return;
		}
		for (int i = 0; i < action.aogj.aogm; i++)
		{
			FixAction(action.aogj[i]);
		}
	}
	private void FixDestination(bup destination)
	{
		if (destination == null)
		{
			return;
		}
		// Replaces the first element of the destination array by removing it and inserting at 0. A
		// new cnb is used when there is no aoht page or the page cannot be found through acdq;
		// otherwise the page dictionary is used. When the page's D entry equals Objects.acdo(),
		// the element is reset only if acdp cannot find the page.
		if (destination.aoht == null)
		{
			ElementList target = destination.abes();
			target.aizw(0);
			target.aizx(0, new cnb());
			return;
		}
		if (destination.aoht.afhg()["D"] != Objects.acdo())
		{
			ElementList target = destination.abes();
			target.aizw(0);
			LoadContext page = Objects.acdq(destination.aoht.apqo);
			if (page == null)
				target.aizx(0, new cnb());
			else
				target.aizx(0, page.afhg());
		}
		else
		{
			if (Objects.acdp(destination.aoht.afhg()) == null)
			{
				ElementList target = destination.abes();
				target.aizw(0);
				target.aizx(0, new cnb());
			}
		}
	}
	private void FixOutlines()
	{
		// Walks the outline entries in Images only when the root dictionary holds a particular
		// key. FixOutline then descends depth-first through each entry's aosi children.
		if (root.abxi()[ResourceKeys.GetString("", 58120)] != null)
		{
			for (int i = 0; i < Images.aosu; i++)
			{
				bvl outline = Images[i];
				FixOutline(outline);
			}
		}
	}
	private void FixOutline(bvl outline)
	{
		FixDestination(outline.aosm);
		FixAction(outline.aosn);
		for (int i = 0; i < outline.aosi.aosu; i++)
		{
			FixOutline(outline.aosi[i]);
		}
	}
	/// <summary>
	/// Creates a document that holds the given range of pages.
	/// </summary>
	/// <param name="page">The index of the first page to copy.</param>
	/// <param name="count">The number of pages to copy.</param>
	/// <returns>
	/// The new document.
	/// </returns>
	private PdfDocument ExtractRange(int page, int count)
	{
		// Requires page to index an existing page even when count is 0, so an empty document
		// always throws. With 10 pages, page 8 and count 3 fail because 11 > 10.
		if (page < 0 || page >= Objects.Count)
			throw new System.ArgumentOutOfRangeException("page");
		if (count < 0 || page + count > Objects.Count)
			throw new System.ArgumentOutOfRangeException("count");
		PdfDocument range;
		range = new PdfDocument();
		for (int i = page; i - page < count; i++)
			range.Objects.Add(Objects[i]);
		range.Info.afky().ajan();
		range.Info.afky().ajai(Info.afky());
		return range;
	}
	public void CheckFileNotExists(string path)
	{
		// Throws ArgumentException when no file exists at path and returns quietly when one does.
		if (!File.Exists(path))
			throw new ArgumentException(ResourceKeys.GetString("", 61964), ResourceKeys.GetString("", 59094));
	}
	public void Reserved1(string path)
	{
	}
	public void Reserved2(string path)
	{
	}

	#endregion
	#region Join documents into one

	public void AppendDocument(PdfDocument b)
	{
		// Passes this document and the negated CopyResources flag to acds. A null argument fails
		// when its Objects is read.
		Objects.acds(this, b.Objects, !CopyResources);
	}
	public void AppendDocuments(PdfDocument b1, PdfDocument b2)
	{
		Objects.acds(this, b1.Objects, !CopyResources);
		Objects.acds(this, b2.Objects, !CopyResources);
	}
	public void AppendThree(PdfDocument b1, PdfDocument b2, PdfDocument b3)
	{
		Objects.acds(this, b1.Objects, !CopyResources);
		Objects.acds(this, b2.Objects, !CopyResources);
		Objects.acds(this, b3.Objects, !CopyResources);
	}
	public void AppendAll(params PdfDocument[] bb)
	{
		// Appends in argument order; an empty array changes nothing.
		for (int i = 0; i < bb.Length; i++)
			Objects.acds(this, bb[i].Objects, !CopyResources);
	}
	#endregion
}
