/*
 * Wraps a PdfDocument loaded from a file or stream and exposes its page count, rounded page sizes,
 * a clip rectangle and serialized render options. OpenFile opens a read-only file stream and
 * passes it to LoadStream. LoadStream creates the PdfDocument, routes its read and write callbacks
 * to the ProgressChanged and TextFilterRequested events, and replaces damaged input with a
 * repaired in-memory copy. The PdfDocument and any stream opened by OpenFile are disposed together
 * by ReleaseDocument, which runs before each new load. Title and Author changes are pushed into
 * the Settings instance.
 */
using System;
using System.Drawing;
using System.IO;

using CoreRuntimeInteropServices = System.Runtime.InteropServices;
using SystemIO = System.IO;

internal abstract class DocumentBase : IDocumentBase, IDisposable, IDisposableDocument {
	#region Events

	public delegate void TextFilterHandler(object sender, string fileName, ref bool cancel);
	/// <summary>
	/// Handlers receive a percentage already rounded by OnProgress. Setting cancel on the first
	/// loading report makes LoadStream throw DefaultAppException.
	/// </summary>
	public delegate void ProgressHandler(object sender, ProgressStage stage, double percentage, ref bool cancel);

	public event TextFilterHandler TextFilterRequested;
	public event ProgressHandler ProgressChanged;
	/// <summary>
	/// Raised when a damaged document cannot be reopened with the current Password. The handler
	/// gets one chance, for example to set Password, before a second and final attempt.
	/// </summary>
	public event EventHandler RepairRequested;

	#endregion

	#region Fields

	private string title;
	private string author;
	/// <summary>
	/// Null until a load succeeds and again after ReleaseDocument. GetPageCount and GetPageSize
	/// throw AppException while it is null.
	/// </summary>
	internal PdfDocument document;
	/// <summary>
	/// Set only by OpenFile. A stream passed straight to LoadStream is not stored here, so it is
	/// not disposed by ReleaseDocument.
	/// </summary>
	private SystemIO.Stream sourceStream;
	private string tag;
	private Settings settings = new Settings();
	private string password = string.Empty;
	/// <summary>
	/// Empty means no clip, which is how ApplyClipBounds tells clearing from setting.
	/// </summary>
	internal RectangleF pageBounds = RectangleF.Empty;

	protected internal readonly RenderOptions3 DefaultRenderOptions = new RenderOptions3();

	#endregion

	#region C-tors

	/// <summary>
	/// UpdateState runs here with null title and author. The two-argument constructor then triggers
	/// it twice more, once through each property setter.
	/// </summary>
	protected DocumentBase() {
		Options.UpdateState(title, author);
	}

	protected DocumentBase(string title, string author)
		: this() {
		Title = title;
		Author = author;
	}

	#endregion

	#region Properties

	internal Settings Options {
		get {
			return settings;
		}

		set {
			settings = value;
		}
	}

	public string Title {
		get {
			return title;
		}

		set {
			title = value;
			Options.UpdateState(title, author);
		}
	}

	public string Author {
		get {
			return author;
		}

		set {
			author = value;
			Options.UpdateState(title, author);
		}
	}

	public string Password {
		get {
			return password;
		}

		set {
			// Null is turned into an empty string, so the repair path never passes a null
			// password.
			password = value ?? string.Empty;
		}
	}

	/// <summary>
	/// Returns assembly version string of the SDK used; always use this method for identification of versions
	/// </summary>
	public string Version {
		get {
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
	}

	public PackageInfo Statistics {
		get {
			return Options.GetStatistics();
		}
	}

	public string Tag {
		get {
			return tag;
		}

		set {
			tag = value;
		}
	}

	#endregion

	#region Instance members

	#region Interface Methods
	public void Dispose() {
		ReleaseDocument();
	}

	/// <summary>
	/// Detaches both callbacks before disposing and nulls both fields, so a second call does
	/// nothing.
	/// </summary>
	public virtual void ReleaseDocument() {
		if (document != null) {
			document.ReadHandler = null;
			document.WriteHandler = null;
			document.Dispose();
			document = null;
		}

		if (sourceStream != null) {
			sourceStream.Dispose();
			sourceStream = null;
		}
	}

	public void OpenFile(string PDFPath) {
		ReleaseDocument();
		try {
			SystemIO.FileStream fs = SystemIO.File.OpenRead(PDFPath);
			// Stored before LoadStream runs so that LoadStream's reference check treats it as the
			// current source instead of releasing and disposing it.
			sourceStream = fs;
			LoadStream(fs);
			document.SourcePath = PDFPath;
		} catch (AppException) {
			throw;
		} catch (Exception ex) {
			throw new AppException(
			    "Error opening PDF file: " +
			    ex.Message,
			    ex);
		}
	}

	public void LoadStream(SystemIO.Stream stream) {
		// When OpenFile supplied this stream, the release already happened there. Otherwise the
		// previous document and stored stream are disposed here.
		if (!ReferenceEquals(stream, sourceStream))
			ReleaseDocument();

		try {
			bool cancelled = false;
			OnProgress(ProgressStage.Loading, 1d, ref cancelled);
			if (cancelled)
				throw new DefaultAppException();

			document = new PdfDocument();
			document.ReadHandler = new PdfDocument.ReadCallback(HandleReadProgress);
			document.WriteHandler = new PdfDocument.WriteCallback(HandleWriteRequest);

			document.Open(stream, false);

			if (document.IsDamaged) {
				Document repaired = null;
				try {
					// Rewound because Open has already read from the stream.
					stream.Position = 0L;
					repaired = new Document(stream, Password);
				} catch (InvalidPasswordException) {
					string message = EmbeddedStringDecoder.DecodeString("", 63160);
					EventHandler repairHandler = RepairRequested;
					if (repairHandler == null)
						throw new ValueException(message);

					// Once the handler returns, the stream is rewound and the load is tried once
					// more. A second password failure throws the same ValueException.
					repairHandler(this, EventArgs.Empty);
					stream.Position = 0L;
					if (repaired != null)
						repaired.Dispose();

					try {
						repaired = new Document(stream, Password);
					} catch (InvalidPasswordException) {
						throw new ValueException(message);
					}
				}

				repaired.Layout.Mode = LayoutMode.Default;

				// The repaired copy is saved to memory and reopened, so the damaged document is no
				// longer used. The file name is captured first because ReleaseDocument disposes
				// the old document.
				SystemIO.Stream safestream = new SystemIO.MemoryStream();
				repaired.Save(safestream);
				repaired.Dispose();
				var filename = document.FileName;//store
				ReleaseDocument();
				document = new PdfDocument();
				document.ReadHandler = new PdfDocument.ReadCallback(HandleReadProgress);
				document.Open(safestream, false);
				document.SetFileName(filename);
			}

			Options.Checkpoint(0L);

			// The cancel flag set by this final 100 percent report is not checked.
			OnProgress(ProgressStage.Loading, 100d, ref cancelled);
		} catch (PdfParseException) {
			ReleaseDocument();
			throw new DefaultAppException();
		} catch (PdfFormatException ex) {
			throw new StateException(
			    "Unexpected error occurred while parsing the PDF document: " +
			    ex.Message, ex);
		} catch (DocumentFormatException ez) {
			throw new StateException(
			    "Unexpected error occurred while parsing the PDF document: " +
			    ez.Message, ez);
		}
	}

	public int GetPageCount() {
		if (null == document) {
			throw new AppException("Document has not been loaded");
		}

		return (document.Pages.Count);
	}

	[CoreRuntimeInteropServices.ComVisible(false)]
	public RectangleF GetPageSize(int pageNo) {
		return GetPageSize(pageNo, false);
	}

	[CoreRuntimeInteropServices.ComVisible(false)]
	public RectangleF GetPageSize(int pageNo, bool withRotation) {
		if (null == document) {
			throw new AppException("Document has not been loaded");
		}

		if (!ExportHelpers.IsValidIndex(document.Pages, pageNo))
			throw new ArgumentOutOfRangeException("pageNo", "The page number is incorrect!");

		// The size is measured through a temporary png PageWriter built over the page bounds and
		// disposed in the finally block. The result sits at origin 0,0 with width and height
		// rounded to two decimals, so 595.2756 becomes 595.28.
		PageWriter bmp = PageWriter.Create(document.Pages[pageNo].Bounds, document, ImageKinds.ImageType.png);
		try {
			RectangleF docSize = bmp.GetActualSize(withRotation);
			return new RectangleF(
			           0,
			           0,
			           (float)System.Math.Round(docSize.Width, 2),
			           (float)System.Math.Round(docSize.Height, 2));
		} finally {
			if (bmp != null)
				((IDisposable)bmp).Dispose();
		}
	}

	/// <summary>
	/// Margins are constant zero for every page.
	/// </summary>
	public float GetPageMarginLeft(int pageNo) {
		return 0f;
	}

	public float GetPageMarginTop(int pageNo) {
		return 0f;
	}

	public float GetPageWidth(int pageNo) {
		return GetPageSize(pageNo).Width;
	}

	public float GetPageHeight(int pageNo) {
		return GetPageSize(pageNo).Height;
	}

	[CoreRuntimeInteropServices.ComVisible(false)]
	public void SetClipBounds(RectangleF size) {
		pageBounds = size;
	}

	public void SetClipBounds(float x, float y, float width, float height) {
		pageBounds = new RectangleF(x, y, width, height);
	}

	public void ResetClipBounds() {
		pageBounds = RectangleF.Empty;
	}

	/// <summary>
	/// Non-empty bounds turn clipping on for the codec. Empty bounds clear it, but HasClipBounds
	/// keeps its value while the codec reports IsClipLocked.
	/// </summary>
	internal void ApplyClipBounds(HtmlPageConverter codec, RectangleF bounds) {
		bool boundsAreSet = bounds != Rectangle.Empty;
		if (boundsAreSet) {
			codec.SetClipBounds(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			codec.HasClipBounds = true;
			return;
		}

		codec.ClearClipBounds();
		if (!codec.IsClipLocked) {
			codec.HasClipBounds = false;
		}
	}
	#endregion

	#region Handlers

	private void HandleReadProgress(double progress, ref bool cancelled) {
		OnProgress(ProgressStage.Loading, progress, ref cancelled);
	}

	protected virtual void OnProgress(ProgressStage stage, double percentage, ref bool cancelled) {
		var handler = ProgressChanged;
		if (handler != null) {
			// Rounding happens only when a handler is subscribed. It goes away from zero to two
			// decimals, so 0.125 becomes 0.13.
			percentage = Math.Round(percentage, 2, MidpointRounding.AwayFromZero);

			handler(this, stage, percentage, ref cancelled);
		}
	}

	/// <summary>
	/// A write callback from PdfDocument is forwarded to TextFilterRequested, and a handler can
	/// cancel it through the ref flag.
	/// </summary>
	private void HandleWriteRequest(string fileName, ref bool cancelled) {
		OnTextFilter(fileName, ref cancelled);
	}

	protected virtual void OnTextFilter(string fileName, ref bool cancelled) {
		var handler = TextFilterRequested;
		if (handler != null) {
			handler(this, fileName, ref cancelled);
		}
	}
	#endregion

	#region Option Methods
	/// <summary>
	/// File.Exists is false for a null, empty or inaccessible path as well as a missing one, so all
	/// of these throw ArgumentException.
	/// </summary>
	public void CheckFileExists(string filePath) {
		if (!File.Exists(filePath)) {
			throw new ArgumentException(EmbeddedStringDecoder.DecodeString("", 62424), EmbeddedStringDecoder.DecodeString("", 59833));
		}
	}

	public void Load(string filePath) {
	}

	public void ExportFile(string filePath, RenderOptions3 Options = null) {
	}

	/// <summary>
	/// Overwrites filePath with the string built by the overload below.
	/// </summary>
	public void SerializeOptions(string name, string filePath, RenderOptions3 Options = null) {
		File.WriteAllText(filePath, SerializeOptions(name, Options));
	}

	/// <summary>
	/// Text from EmbeddedStringDecoder is placed around name and around the JSON of Options. When
	/// Options is null, DefaultRenderOptions is serialized instead.
	/// </summary>
	public string SerializeOptions(string name, RenderOptions3 Options = null) {
		return EmbeddedStringDecoder.DecodeString("", 59276) + name + EmbeddedStringDecoder.DecodeString("", 63313) + JsonDeserializerFacade.Serialize(Options ?? DefaultRenderOptions) + EmbeddedStringDecoder.DecodeString("", 57886);
	}

	internal void ApplyExportOptions(RenderOptions3 Options) {
	}
	#endregion
	#endregion
}
