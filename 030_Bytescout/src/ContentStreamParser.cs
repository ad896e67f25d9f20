/*
 * Turns content-stream operations, fed one at a time, into drawable items. ProcessOperation sends
 * color operators to processColorOperation, path and line-style operators to
 * processGraphicsOperation, and everything else to processTextOperation, which also handles
 * save/restore, the current matrix and text positioning. Path operators build up text in
 * CurrentTextObject until a painting operator stamps it with the graphics and text state in force
 * and returns it as a finished ContentItem. Show-text operands are rewritten by normalizeShowText,
 * then scanned byte by byte, with decodeGlyph turning byte groups into characters and widths.
 * Matrices, fonts and the saved-state stack persist across calls, so operations must arrive in
 * stream order on one instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using PDFCore.Font;

/// <summary>
/// Interprets content stream operations and collects text runs, paths and shadings.
/// </summary>
internal class ContentStreamParser
{
	#region Variables
	/// <summary>
	/// The crop edges, scale factors, page size and rotation are only stored here. They go to
	/// PathBuilder.BuildPath whenever a path is turned into GraphicsPaths, and rotation with the
	/// two offsets also rotates the text matrix.
	/// </summary>
	private double cropLeft;
	private double cropRight;
	private double cropTop;
	private double cropBottom;
	private double pageWidth;
	private double scaleX;
	private double scaleY;
	public static bool EnableTracing;
	/// <summary>
	/// Text matrix at the start of the current show-text operation. A TJ adjustment that comes
	/// before the first glyph shifts it, and it becomes the item's starting position.
	/// </summary>
	private Matrix2 startMatrix;
	/// <summary>
	/// Running text matrix during one show-text operation. decodeGlyph advances it by each glyph's
	/// width, so at the end it holds the position after the last glyph.
	/// </summary>
	private Matrix2 textMatrix;
	/// <summary>
	/// Advance accumulated since the last BT, Tm, Td or cm. Its translation is added when the next
	/// show-text operation builds its start matrix, so consecutive Tj operators continue where the
	/// previous one ended.
	/// </summary>
	private Matrix2 textOffsetMatrix;
	/// <summary>
	/// Text line matrix set by Tm and moved by Td, TD and T*. Every user creates it on demand when
	/// it is null.
	/// </summary>
	internal Matrix2 PendingTransform;
	/// <summary>
	/// Font resources keyed by resource name and looked up by Tf. The constructor fills a new
	/// dictionary from the caller's entries, so entries the caller adds later are not seen here.
	/// </summary>
	private Dictionary<string, FontInfo> fonts;
	private FontInfo currentFont;
	/// <summary>
	/// Operator sets that ProcessOperation uses to route a statement. Membership is tested with
	/// gih.
	/// </summary>
	private ErrorList<ContentOperator> colorOperators;
	private ErrorList<ContentOperator> graphicsOperators;
	public const double DefaultStrokeWidth = 0.44999998807907104;
	public const double DefaultDashPhase = 0.3100000023841858;

	/// <summary>
	/// Chooses how cm recomputes the translation. When false, the operand offset is mapped through
	/// the old matrix. When true, a delta derived from the old matrix's alkl, alkj and alkk is
	/// added to the old translation.
	/// </summary>
	public bool UseRelativeTransform = false;
	/// <summary>
	/// When true, a glyph that maps to several UTF-16 units is split into one width entry per unit.
	/// </summary>
	private bool simplifyText = true;
	private double pageHeight = 0d;
	private double offsetX = 0d;
	private double offsetY = 0d;
	private int rotation = 0;
	private PdfDocument2 document = null;
	/// <summary>
	/// Path under construction, held as operator text with one m, l, c or h line per entry. A
	/// painting operator finishes it and resets it to null, and cm splits it.
	/// </summary>
	internal ContentItem CurrentTextObject = null;
	public bool ShouldEmitText = true;
	public GraphicsState3 TextState = new GraphicsState3();
	/// <summary>
	/// Resource maps by name, supplied by the caller. ShadingsByName values are integer references
	/// or inline dictionaries. PatternsByName values are appended to the color space string by scn.
	/// </summary>
	public Hashtable ExtGStatesByName = null;
	public Hashtable ShadingsByName = null;
	public Hashtable PatternsByName = null;
	public GraphicsState2 GraphicsState = new GraphicsState2();
	/// <summary>
	/// Set when W or W* arrives while no path exists. The next fill or fill-and-stroke builds the
	/// path and adds it as a clip with the matching fill mode.
	/// </summary>
	private bool pendingNonZeroClip = false;
	private bool pendingEvenOddClip = false;
	/// <summary>
	/// When set, curve operators are not added to the path, while m, l and re still are.
	/// </summary>
	internal bool IsTextSuppressed = false;
	/// <summary>
	/// When set, multi-unit glyph text whose first character passes PdfUtil.gcn is appended in
	/// reverse order.
	/// </summary>
	internal bool IsReversedText = false;
	/// <summary>
	/// Stack for q and Q. Each entry records the matrix, text state, graphics state and font at the
	/// time of the q.
	/// </summary>
	private List<SavedState> savedStates = new List<SavedState>();
	private Matrix2 currentMatrix = new Matrix2();
	/// <summary>
	/// Five marker characters built from fixed big-endian byte pairs. A space glyph that directly
	/// follows any of them is not emitted as text; its width is added to the previous width entry
	/// instead.
	/// </summary>
	private char endMarker = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x02 })[0];
	private char beginMarker = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x01 })[0];
	private char markerChar0 = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x00 })[0];
	private char markerChar3 = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x03 })[0];
	private char markerChar4 = Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x04 })[0];

	/// <summary>
	/// Both accessors go through gtp on the way out and in, the same way every other place that
	/// captures currentMatrix does.
	/// </summary>
	public Matrix2 GetCurrentMatrix()
	{
		return currentMatrix.gtp();
	}

	public void SetCurrentMatrix(Matrix2 cm)
	{
		currentMatrix = cm.gtp();
	}

	/// <summary>
	/// Handles BT. The line matrix and the accumulated advance both restart from new Matrix2
	/// instances, so the next text is positioned from Tm/Td and the current matrix alone.
	/// </summary>
	public void ResetState()
	{
		const string cmd = "BT";
		trace(cmd);
		PendingTransform = new Matrix2();
		textOffsetMatrix = new Matrix2();
	}
	#endregion

	#region Constructor
	/// <summary>
	/// fontName only seeds currentFont until a Tf selects an entry from the fonts dictionary. A
	/// null or empty dictionary leaves an empty map, so every Tf then keeps the initial font while
	/// still changing the size.
	/// </summary>
	public ContentStreamParser(ref PdfDocument2 aDoc, string fontName, Dictionary<string, FontInfo> fonts, int rotation, double offsetX, double offsetY, double pageHeight, double pageWidth, double cropLeft, double cropTop, double cropRight, double cropBottom, double scaleX, double scaleY, bool simplifyText)
	{
		this.simplifyText = simplifyText;
		this.scaleX = scaleX;
		this.scaleY = scaleY;
		this.pageHeight = pageHeight;
		this.cropLeft = cropLeft;
		this.cropTop = cropTop;
		this.cropRight = cropRight;
		this.cropBottom = cropBottom;
		this.pageWidth = pageWidth;
		this.document = aDoc;
		this.offsetY = offsetY;
		this.offsetX = offsetX;
		this.rotation = rotation;
		bool addFont = fonts != null && fonts.Count > 0;
		if (addFont)
		{
			this.fonts = new Dictionary<string, FontInfo>(fonts);
		}
		else
		{
			this.fonts = new Dictionary<string, FontInfo>();
		}
		this.currentFont = new FontInfo(fontName);
		// Both operator lists are built once per instance and are only read afterwards.
		colorOperators = createColorOperators();
		graphicsOperators = createGraphicsOperators();
	}
	#endregion

	/// <summary>
	/// Covers fill and stroke variants of the five color operators. ProcessOperation sends all of
	/// them to processColorOperation.
	/// </summary>
	private ErrorList<ContentOperator> createColorOperators()
	{
		ErrorList<ContentOperator> ar = new ErrorList<ContentOperator>();
		ar.Add(ContentOperator.SetFillColor);
		ar.Add(ContentOperator.SetStrokeColor);
		ar.Add(ContentOperator.SetFillColorN);
		ar.Add(ContentOperator.SetStrokeColorN);
		ar.Add(ContentOperator.SetFillRgb);
		ar.Add(ContentOperator.SetStrokeRgb);
		ar.Add(ContentOperator.SetFillGray);
		ar.Add(ContentOperator.SetStrokeGray);
		ar.Add(ContentOperator.SetFillCmyk);
		ar.Add(ContentOperator.SetStrokeCmyk);
		return ar;
	}

	/// <summary>
	/// Operators handled by processGraphicsOperation: the glyph-width operators, which are ignored,
	/// plus dash, shading, path construction, clipping, painting and line-style settings.
	/// </summary>
	private ErrorList<ContentOperator> createGraphicsOperators()
	{
		ErrorList<ContentOperator> gs = new ErrorList<ContentOperator>();
		gs.Add(ContentOperator.SetGlyphWidth);
		gs.Add(ContentOperator.SetGlyphWidthAndBounds);
		gs.Add(ContentOperator.SetDash);
		gs.Add(ContentOperator.PaintShading);
		gs.Add(ContentOperator.LineTo);
		gs.Add(ContentOperator.Rectangle);
		gs.Add(ContentOperator.CurveTo);
		gs.Add(ContentOperator.CurveToInitial);
		gs.Add(ContentOperator.CurveToFinal);
		gs.Add(ContentOperator.ClosePath);
		gs.Add(ContentOperator.Clip);
		gs.Add(ContentOperator.ClipEvenOdd);
		gs.Add(ContentOperator.Stroke);
		gs.Add(ContentOperator.CloseFillStrokeEvenOdd);
		gs.Add(ContentOperator.CloseFillStroke);
		gs.Add(ContentOperator.FillStrokeEvenOdd);
		gs.Add(ContentOperator.FillStroke);
		gs.Add(ContentOperator.CloseStrokeEvenOdd);
		gs.Add(ContentOperator.CloseStroke);
		gs.Add(ContentOperator.SetLineCap);
		gs.Add(ContentOperator.SetLineJoin);
		gs.Add(ContentOperator.SetLineWidth);
		gs.Add(ContentOperator.MoveTo);
		gs.Add(ContentOperator.FillEvenOdd);
		gs.Add(ContentOperator.Fill);
		gs.Add(ContentOperator.SetExtGState);
		gs.Add(ContentOperator.SetMiterLimit);
		gs.Add(ContentOperator.SetFlatness);
		return gs;
	}

	#region Methods

	/// <summary>
	/// Routes one statement and returns a finished item or null. Graphics operators return a path
	/// or shading item, color operators update the graphics state and return null, and everything
	/// else goes to text processing. When skipGraphics is true, graphics operators also fall
	/// through to processTextOperation, which returns null for anything that is not show-text.
	/// </summary>
	public ContentItem ProcessOperation(ContentStream stmt, bool removeInvisibleText, bool skipGraphics)
	{
		bool isColor = colorOperators.gih(stmt.Type);
		if (isColor)
		{
			// Putting a space before every slash splits a name glued to a number, so '0.5/CS0'
			// becomes '0.5 /CS0' and the operands separate into words.
			stmt.algz = stmt.algz.Replace("/", " /");
		}

		// Tj, TJ and statements ending in ' or " are kept as they are, because their string
		// operands must keep their exact characters and spacing.
		if (stmt.Type != ContentOperator.ShowText && stmt.Type != ContentOperator.ShowTextArray && stmt.algz[stmt.algz.Length - 1] != '\'' && !(stmt.algz[stmt.algz.Length - 1] == '"'))
		{
			stmt.algz = PdfUtil.gap(stmt.algz);
		}

		if (!skipGraphics && graphicsOperators.gih(stmt.Type))
		{
			return processGraphicsOperation(stmt);
		}
		if (colorOperators.gih(stmt.Type))
		{
			processColorOperation(stmt);
			return null;
		}
		return processTextOperation(stmt, removeInvisibleText);
	}

	/// <summary>
	/// The first segment creates the path item with the current matrix, graphics state and text
	/// state and the Stroke flag. Later segments are added to it. Each segment is followed by CRLF
	/// so the path text keeps one operator per line, which the closing-h checks rely on.
	/// </summary>
	private void appendPathSegment(string segment)
	{
		if (CurrentTextObject == null)
		{
			CurrentTextObject = new ContentItem(currentMatrix.gtp(), GraphicsState.gsv(), TextState.Clone(), segment, PdfUtil.DrawFlags.Stroke);
			CurrentTextObject.hau("\r\n");
		}
		else
		{
			CurrentTextObject.hau(segment);
			CurrentTextObject.hau("\r\n");
		}
	}

	private PathPair buildPaths()
	{
		return PathBuilder.BuildPath(ref CurrentTextObject, cropLeft, cropTop, cropRight, cropBottom, scaleX, scaleY, pageHeight, rotation, pageWidth);
	}

	/// <summary>
	/// Turns a W or W* that arrived before any path into a clip once a path exists. Nonzero winding
	/// wins when both flags are set, and both flags are cleared so the clip is added only once.
	/// </summary>
	private void applyPendingClip()
	{
		if (pendingNonZeroClip || pendingEvenOddClip)
		{
			PathPair paths = buildPaths();
			if (pendingNonZeroClip) paths.StrokePath.FillMode = FillMode.Winding;
			else paths.StrokePath.FillMode = FillMode.Alternate;
			GraphicsState.grs.Add(paths.StrokePath);
			pendingEvenOddClip = false;
			pendingNonZeroClip = false;
		}
	}

	private ContentItem processGraphicsOperation(ContentStream stmt)
	{
		ContentItem item = null;
		switch (stmt.Type)
		{
			case ContentOperator.SetGlyphWidth:
			case ContentOperator.SetGlyphWidthAndBounds:
				break;
			// The dash array is rebuilt with zero-length entries merged away and the phase
			// appended as the last element. For '[3 0 2] 1 d', the 0 is skipped and the following
			// 2 is added to the 3, giving [5, 1]. For '[0 4] 0 d', the leading 0 becomes 0.01 and
			// the 4 is added to it, giving [4.01, 0].
			case ContentOperator.SetDash:
				{
					trace(stmt.algz);
					int start = stmt.algz.IndexOf("[", StringComparison.Ordinal);
					if (start != -1)
					{
						string dash = stmt.algz.Substring(start).Trim();
						// Drops the two-character ' d' tail first, so the closing bracket and the
						// phase are found in what is left.
						dash = dash.Substring(0, dash.Length - 2).Trim();
						int end = dash.IndexOf("]", StringComparison.Ordinal);
						double phase = PdfUtil.fyh(dash.Substring(end + 1).Trim());
						dash = dash.Substring(1, end - 1).Trim();
						// An empty array produces no parts, so the stored pattern then holds only
						// the phase.
						string[] parts = dash.Length > 0 ? dash.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
						List<float> pattern = new List<float>(parts.Length + 1);
						for (int i = 0; i < parts.Length; i++)
						{
							float value = PdfUtil.fyh(parts[i]);
							if (value == 0f)
							{
								if (i == 0)
								{
									pattern.Add(0.01f);
								}
								if (i < parts.Length - 1)
								{
									i++;
									value = PdfUtil.fyh(parts[i]);
									pattern[pattern.Count - 1] += value;
								}
							}
							else
							{
								pattern.Add(value);
							}
						}
						pattern.Add((float)phase);
						GraphicsState.gsc = pattern.ToArray();
					}
					break;
				}
			// The shading name is the second-to-last word. Its ShadingsByName value is either
			// accepted by PdfUtil.fwx as an integer object reference, or is an inline '<<...>>'
			// dictionary wrapped in a PdfObject with number and generation zero. Any other value
			// throws.
			case ContentOperator.PaintShading:
				{
					string[] words = stmt.algz.Split(new char[] { ' ' });
					int i = 0;
					string bRef = (string)ShadingsByName[words[words.Length - 2]];
					Shading refr;
					if (PdfUtil.fwx(bRef, out i))
					{
						refr = new Shading(i, ref document);
					}
					else if (PdfUtil.fyu(bRef, "<<") && PdfUtil.fzj(bRef, ">>"))
					{
						PdfObject obj = new PdfObject(0L, 0, new PdfDictionary(bRef), (byte[])null);
						refr = new Shading(obj, ref document);
					}
					else
					{
						throw new FeatureDisabledException("invalid shader map");
					}

					// The shading becomes an item at once, independent of any path being built.
					// TextState.Hidden is then reset, as it is after every painted item.
					item = new ContentItem(currentMatrix.gtp(), GraphicsState.gsv(), TextState.Clone(), "shading", PdfUtil.DrawFlags.Outline, refr);
					TextState.Hidden = false;
					break;
				}
			case ContentOperator.MoveTo:
			case ContentOperator.LineTo:
				trace(stmt.algz);
				appendPathSegment(stmt.algz);
				break;
			case ContentOperator.CurveTo:
			case ContentOperator.CurveToInitial:
			case ContentOperator.CurveToFinal:
				// Curves are only recorded while text is not suppressed, so a suppressed curve
				// leaves gaps in the path text.
				if (!IsTextSuppressed)
				{
					trace(stmt.algz);
					appendPathSegment(stmt.algz);
				}
				break;
			// re is rewritten as four points and a close, so BuildPath only sees m, l and h lines.
			// A zero width or height is widened to 0.05 so the rectangle does not collapse. '10 20
			// 30 40 re' becomes corners (10,20), (40,20), (40,60) and (10,60) followed by h. The
			// invariant culture keeps '.' as the decimal separator whatever the thread culture is.
			case ContentOperator.Rectangle:
				{
					string[] words = stmt.algz.Split(new char[] { ' ' });
					double x = PdfUtil.fyh(words[words.Length - 5]);
					double y = PdfUtil.fyh(words[words.Length - 4]);
					double width = PdfUtil.fyh(words[words.Length - 3]);
					double height = PdfUtil.fyh(words[words.Length - 2]);
					if (width == 0d) width = 0.05f;
					if (height == 0d) height = 0.05f;
					CultureInfo culture = CultureInfo.InvariantCulture;
					stmt.algz = x.ToString(culture) + " " + y.ToString(culture) + " m\r\n"
						+ (x + width).ToString(culture) + " " + y.ToString(culture) + " l\r\n"
						+ (x + width).ToString(culture) + " " + (y + height).ToString(culture) + " l\r\n"
						+ x.ToString(culture) + " " + (y + height).ToString(culture) + " l\r\n"
						+ " h\r\n";
					trace(stmt.algz);
					appendPathSegment(stmt.algz);
					break;
				}
			// h is added only when the path text does not already end with it, so repeated closes
			// do not stack. With no path, the operator is ignored.
			case ContentOperator.ClosePath:
				trace(stmt.algz);
				if (CurrentTextObject != null && !PdfUtil.fzp(CurrentTextObject.alky, "h\r\n"))
				{
					CurrentTextObject.hau("h\r\n");
				}
				break;
			// With no path yet, the clip waits in pendingNonZeroClip. Otherwise the built stroke
			// path is added to GraphicsState.grs with winding fill, and CurrentTextObject stays
			// open for the painting operator that follows.
			case ContentOperator.Clip:
				if (CurrentTextObject == null)
				{
					pendingNonZeroClip = true;
				}
				else
				{
					PathPair paths = buildPaths();
					GraphicsPath path = paths.StrokePath;
					path.FillMode = FillMode.Winding;
					GraphicsState.grs.Add(path);
					paths.ClearPaths();
					paths.Dispose();
				}
				break;
			case ContentOperator.ClipEvenOdd:
				if (CurrentTextObject == null)
				{
					pendingEvenOddClip = true;
				}
				else
				{
					trace(stmt.algz);
					PathPair paths = buildPaths();
					paths.StrokePath.FillMode = FillMode.Alternate;
					GraphicsState.grs.Add(paths.StrokePath);
				}
				break;
			// Only a path with content (alkx above zero) is emitted. It takes the graphics and
			// text state in force at paint time rather than at creation, is finished through hbf,
			// and CurrentTextObject is cleared so the next m starts a new path.
			case ContentOperator.Stroke:
				trace(stmt.algz);
				if (CurrentTextObject != null && CurrentTextObject.alkx > 0)
				{
					CurrentTextObject.alll = GraphicsState.gsv();
					CurrentTextObject.allk = TextState.Clone();
					CurrentTextObject.allg = PdfUtil.DrawFlags.Stroke;
					item = CurrentTextObject.hbf();
					CurrentTextObject = null;
					TextState.Hidden = false;
				}
				break;
			// The six combined operators share one branch. A pending clip is built from the same
			// path first, and h is added to all six, including B and B*. Even-odd variants get
			// OutlineEvenOdd and the rest get Outline. Every one except s and its even-odd form
			// also gets Fill, so B* ends up with OutlineEvenOdd | Fill and s with Outline only.
			case ContentOperator.CloseStroke:
			case ContentOperator.CloseStrokeEvenOdd:
			case ContentOperator.FillStroke:
			case ContentOperator.FillStrokeEvenOdd:
			case ContentOperator.CloseFillStroke:
			case ContentOperator.CloseFillStrokeEvenOdd:
				trace(stmt.algz);
				if (CurrentTextObject != null)
				{
					applyPendingClip();
					if (!PdfUtil.fzp(CurrentTextObject.alky, "h\r\n")) CurrentTextObject.hau("h\r\n");
					CurrentTextObject.alll = GraphicsState.gsv();
					CurrentTextObject.allk = TextState.Clone();
					if (stmt.Type == ContentOperator.CloseFillStrokeEvenOdd || stmt.Type == ContentOperator.FillStrokeEvenOdd || stmt.Type == ContentOperator.CloseStrokeEvenOdd)
					{
						CurrentTextObject.allg = PdfUtil.DrawFlags.OutlineEvenOdd;
					}
					else
					{
						CurrentTextObject.allg = PdfUtil.DrawFlags.Outline;
					}
					if (stmt.Type != ContentOperator.CloseStrokeEvenOdd && stmt.Type != ContentOperator.CloseStroke)
					{
						CurrentTextObject.allg |= PdfUtil.DrawFlags.Fill;
					}
					item = CurrentTextObject.hbf();
					CurrentTextObject = null;
					TextState.Hidden = false;
				}
				break;
			// Unlike the stroke branches, this returns null at once when no path exists. Only f*
			// gets a closing h; a plain f leaves the path text open.
			case ContentOperator.Fill:
			case ContentOperator.FillEvenOdd:
				trace(stmt.algz);
				if (CurrentTextObject == null) return null;
				applyPendingClip();
				if (!PdfUtil.fzp(CurrentTextObject.alky, "h\r\n") && stmt.Type != ContentOperator.Fill)
					CurrentTextObject.hau("h\r\n");
				CurrentTextObject.alll = GraphicsState.gsv();
				CurrentTextObject.allk = TextState.Clone();
				CurrentTextObject.allg = PdfUtil.DrawFlags.Fill;
				item = CurrentTextObject.hbf();
				CurrentTextObject = null;
				TextState.Hidden = false;
				break;
			case ContentOperator.SetLineCap:
				{
					string[] words = stmt.algz.Split(new char[] { ' ' });
					// In these line-style cases the operand is the word before the operator, and
					// the operator is the last word.
					GraphicsState.gse = PdfUtil.fxd(words[words.Length - 2]);
					break;
				}
			case ContentOperator.SetLineJoin:
				{
					string[] words = stmt.algz.Split(new char[] { ' ' });
					GraphicsState.gsd = PdfUtil.fxd(words[words.Length - 2]);
					break;
				}
			case ContentOperator.SetLineWidth:
				{
					string[] words = stmt.algz.Split(new char[] { ' ' });
					GraphicsState.grt = PdfUtil.fyh(words[words.Length - 2]);
					break;
				}
			case ContentOperator.SetExtGState:
				{
					string[] words = stmt.algz.Split(new char[] { ' ' });
					// AppearanceBuilder.gpv receives the graphics state, the ExtGState map and the
					// document by reference, together with the state name.
					AppearanceBuilder.gpv(ref GraphicsState, ref ExtGStatesByName, ref document, words[words.Length - 2]);
					break;
				}
			case ContentOperator.SetMiterLimit:
				{
					string[] words = stmt.algz.Split(new char[] { ' ' });
					// If reading the new value throws, the previous miter limit is put back, so a
					// malformed operand leaves the state unchanged.
					double ld = GraphicsState.gsb;
					try
					{
						GraphicsState.gsb = PdfUtil.fyh(words[words.Length - 2]);
					}
					catch
					{
						GraphicsState.gsb = ld;
					}
					break;
				}
			case ContentOperator.SetFlatness:
				{
					string[] words = stmt.algz.Split(new char[] { ' ' });
					// A statement with fewer than two words leaves flatness unchanged.
					if (words.Length >= 2)
					{
						GraphicsState.gsf = PdfUtil.fyh(words[words.Length - 2]);
					}
					break;
				}
		}
		return item;
	}

	/// <summary>
	/// For stroke operators, grx goes in as the color space with stroke alpha alke, gsa receives
	/// the color, and grx takes the returned space. Fill operators use alkd, alkf and grz the same
	/// way. Because the returned space replaces the stored one, rg, g and k switch the space
	/// implicitly.
	/// </summary>
	private void processColorOperation(ContentStream stmt)
	{
		ContentOperator type = stmt.Type;
		bool isStrokeColor = type == ContentOperator.SetStrokeColor || type == ContentOperator.SetStrokeColorN
			|| type == ContentOperator.SetStrokeRgb || type == ContentOperator.SetStrokeGray || type == ContentOperator.SetStrokeCmyk;
		if (isStrokeColor)
		{
			GraphicsState.grx = applyColor(stmt.algz, GraphicsState.grx, GraphicsState.alke, ref GraphicsState.gsa);
			return;
		}
		if (type == ContentOperator.SetFillColor || type == ContentOperator.SetFillColorN || type == ContentOperator.SetFillRgb
			|| type == ContentOperator.SetFillGray || type == ContentOperator.SetFillCmyk)
		{
			GraphicsState.alkd = applyColor(stmt.algz, GraphicsState.alkd, GraphicsState.alkf, ref GraphicsState.grz);
		}
	}

	/// <summary>
	/// Operands are counted back from the operator, which is the last word. DeviceN spaces convert
	/// all numeric operands through DeviceNColorSpace. Otherwise rg, k or g force the matching
	/// device space, and the device and Separation branches scale 0 to 1 operands to 0 to 255
	/// channels. Alpha in the main path is 255 times alpha rounded away from zero, so 0.5 gives
	/// 128; the DeviceN branch truncates instead, giving 127.
	/// </summary>
	private string applyColor(string operation, string colorSpace, double alpha, ref Color color)
	{
		string[] words = operation.Split(new char[] { ' ' });
		int red = 0;
		int green = 0;
		int blue = 0;
		int alphaValue = 0;
		if (PdfUtil.fyu(colorSpace, "/DeviceN") && (!(PdfUtil.fzl(operation.ToLower(), "k") || PdfUtil.fzl(operation.ToLower(), "g")) || !(colorSpace.IndexOf("") > -1)))
		{
			DeviceNColorSpace deviceN = new DeviceNColorSpace(colorSpace, document);
			string[] parts = PdfUtil.fxr(operation);
			// The last part is the operator, so there is one component per operand. '0.2 0.7 scn'
			// yields two components.
			double[] components = new double[parts.Length - 1];
			for (int i = 0; i < components.Length; i++)
			{
				components[i] = PdfUtil.fyi(parts[i]);
			}
			byte[] rgb = deviceN.iwq(components);
			alphaValue = (int)(255d * alpha);
			if (alphaValue > 255) alphaValue /= 255;
			// A null conversion result gives black at the computed alpha.
			if (rgb == null) color = Color.FromArgb(alphaValue, 0, 0, 0);
			else color = Color.FromArgb(alphaValue, rgb[0], rgb[1], rgb[2]);
			return colorSpace;
		}

		// rg is tested before g because "rg" also contains the letter g.
		if (PdfUtil.fzl(operation.ToLower(), "rg")) colorSpace = "/DeviceRGB";
		else if (PdfUtil.fzl(operation.ToLower(), "k")) colorSpace = "/DeviceCMYK";
		else if (PdfUtil.fzl(operation.ToLower(), "g")) colorSpace = "/DeviceGray";

		// When the operand is a name starting with '/', the matching PatternsByName value is
		// appended to the space after a single space, and that string is returned. An unknown name
		// throws FeatureDisabledException.
		if (PdfUtil.fyu(colorSpace, "/Pattern"))
		{
			if (PdfUtil.fyw(words[words.Length - 2], '/'))
			{
				string patternName = words[words.Length - 2];
				foreach (DictionaryEntry entry in PatternsByName)
				{
					if ((string)entry.Key == patternName)
					{
						if (!PdfUtil.fzj(colorSpace, " ")) colorSpace += " ";
						colorSpace += (string)entry.Value;
						return colorSpace;
					}
				}
				throw new FeatureDisabledException("cannot find named pattern in context");
			}
			if (colorSpace.IndexOf("/DeviceRGB") > -1)
			{
				if (words.Length >= 5)
				{
					red = (int)(PdfUtil.fyh(words[words.Length - 5]) * 255f);
					green = (int)(PdfUtil.fyh(words[words.Length - 4]) * 255f);
					blue = (int)(PdfUtil.fyh(words[words.Length - 3]) * 255f);
				}
				else if (words.Length == 4)
				{
					red = (int)(PdfUtil.fyh(words[words.Length - 4]) * 255f);
					green = (int)(PdfUtil.fyh(words[words.Length - 3]) * 255f);
					blue = (int)(PdfUtil.fyh(words[words.Length - 2]) * 255f);
				}
			}
			else if (colorSpace.IndexOf("/DeviceGray") > -1)
			{
				red = (int)(PdfUtil.fyh(words[words.Length - 3]) * 255f);
				green = (int)(PdfUtil.fyh(words[words.Length - 3]) * 255f);
				blue = (int)(PdfUtil.fyh(words[words.Length - 3]) * 255f);
			}
			else if (colorSpace.IndexOf("/DeviceCMYK") > -1)
			{
				try
				{
					byte c = (byte)(PdfUtil.fyh(words[words.Length - 6]) * 255f);
					byte m = (byte)(PdfUtil.fyh(words[words.Length - 5]) * 255f);
					byte y = (byte)(PdfUtil.fyh(words[words.Length - 4]) * 255f);
					byte k = (byte)(PdfUtil.fyh(words[words.Length - 3]) * 255f);
					byte[] ret = document.Tracker.irn(c, m, y, k);
					red = ret[0];
					green = ret[1];
					blue = ret[2];
				}
				catch
				{
					int gray = (int)(PdfUtil.fyh(words[words.Length - 2]) * 255f);
					green = gray;
					blue = gray;
					red = gray;
				}
			}
			// A missing pattern entry gives just "/Pattern/", because ?. yields null and string
			// concatenation treats null as empty.
			return "/Pattern/" + PatternsByName[words[words.Length - 2]]?.ToString();
		}

		// Four or more words read the three operands before the operator, so '1 0.5 0 rg' gives
		// 255, 127, 0. Fewer words treat the single operand as gray. If reading throws, the last
		// operand is used as gray, or black when only the operator is present.
		if (colorSpace == "/DeviceRGB")
		{
			try
			{
				if (words.Length >= 4)
				{
					red = (int)(PdfUtil.fyh(words[words.Length - 4]) * 255f);
					green = (int)(PdfUtil.fyh(words[words.Length - 3]) * 255f);
					blue = (int)(PdfUtil.fyh(words[words.Length - 2]) * 255f);
				}
				else
				{
					int gray = (int)(PdfUtil.fyh(words[words.Length - 2]) * 255f);
					green = gray;
					blue = gray;
					red = gray;
				}
			}
			catch
			{
				if (words.Length > 1)
				{
					int gray = (int)(PdfUtil.fyh(words[words.Length - 2]) * 255f);
					blue = gray;
					green = gray;
					red = gray;
				}
				else
				{
					blue = 0;
					green = 0;
					red = 0;
				}
			}
		}
		else if (colorSpace == "/DeviceGray" && words.Length >= 2)
		{
			int gray = (int)(PdfUtil.fyh(words[words.Length - 2]) * 255f);
			green = gray;
			blue = gray;
			red = gray;
		}
		else if (colorSpace == "/DeviceCMYK")
		{
			try
			{
				byte c = (byte)(PdfUtil.fyh(words[words.Length - 5]) * 255f);
				byte m = (byte)(PdfUtil.fyh(words[words.Length - 4]) * 255f);
				byte y = (byte)(PdfUtil.fyh(words[words.Length - 3]) * 255f);
				byte k = (byte)(PdfUtil.fyh(words[words.Length - 2]) * 255f);
				byte[] ret = document.Tracker.irn(c, m, y, k);
				red = ret[0];
				green = ret[1];
				blue = ret[2];
			}
			catch
			{
				int gray = (int)(PdfUtil.fyh(words[words.Length - 2]) * 255f);
				green = gray;
				blue = gray;
				red = gray;
			}
		}
		else if (PdfUtil.fyu(colorSpace, "/Separation"))
		{
			SeparationColorSpace separation = new SeparationColorSpace(colorSpace, document);
			double tint = PdfUtil.fyh(words[words.Length - 2]);
			int[] rgb = separation.__n5c328662f5e153059e07f17f(tint);
			red = rgb[0];
			green = rgb[1];
			blue = rgb[2];
		}

		// Channels are made non-negative before the range check and Color.FromArgb.
		red = Math.Abs(red);
		green = Math.Abs(green);
		blue = Math.Abs(blue);
		if (!(red <= 255 && green <= 255) || blue > 255)
		{
			red /= 255;
			green /= 255;
			blue /= 255;
		}
		alphaValue = (int)Math.Round(255d * alpha, MidpointRounding.AwayFromZero);
		if (alphaValue > 255)
		{
			alphaValue /= 255;
		}
		color = Color.FromArgb(alphaValue, red, green, blue);
		return colorSpace;
	}

	/// <summary>
	/// Works on the bytes collected so far in pending. When no glyph is found yet it returns false
	/// without consuming them, so the caller adds the next byte and tries again; this is how
	/// one-byte and two-byte codes are both handled. On success it appends characters to text, adds
	/// one entry per emitted character to widths and glyphWidths, appends bytes to decoded, and
	/// clears pending.
	/// </summary>
	private bool decodeGlyph(ref List<byte> pending, ref List<double> widths, ref StringBuilder text, ref List<byte> decoded, ref byte current, ref double widthScale, ref double heightScale, ref List<double> glyphWidths)
	{
		// The first lookup uses only the latest byte. The branches below may replace it with a
		// lookup on the whole pending sequence.
		ByteSnapshot glyph = currentFont.hml(current);
		byte[] bytes = pending.ToArray();
		uint code;
		// The code is built big-endian from the first two pending bytes, so {0x01, 0x02} gives
		// 0x0102 (258). A single byte is used on its own.
		if (bytes.Length > 1)
			code = ((uint)bytes[0] << 8) + bytes[1];
		else
			code = bytes[0];
		ushort charCode = (ushort)code;

		// For KSC encodings, codes found in IntegerLookup.LookupTable are replaced by the table
		// value written big-endian. Other codes below 128 keep their bytes, and the rest yield no
		// glyph yet.
		if (currentFont.aley["/Encoding"] != null && currentFont.aley["/Encoding"].IndexOf("/KSC") == 0)
		{
			if (IntegerLookup.LookupTable.ContainsKey((int)charCode))
			{
				bytes = BitConverter.GetBytes((ushort)IntegerLookup.LookupTable[(int)charCode]);
				Array.Reverse(bytes);
				glyph = new ByteSnapshot(bytes, 1);
			}
			else if (charCode < 128)
			{
				glyph = new ByteSnapshot(bytes, 1);
			}
			else
			{
				glyph = null;
			}
		}
		else if (currentFont.Type == FontType.CIDFontType0 || currentFont.Type == FontType.CIDFontType2 ||
			(currentFont.Type == FontType.Type0 && currentFont.almw != null &&
				(currentFont.almw.Type == FontType.CIDFontType2 || currentFont.almw.Type == FontType.CIDFontType0)))
		{
			if (glyph == null)
			{
				glyph = currentFont.hmn(bytes);
				if (glyph == null && currentFont.almn != null)
				{
					glyph = currentFont.hmm(bytes);
				}
			}
			else if (currentFont.hkd != null && glyph.Bytes.Length == 1 && currentFont.hkd.almb == 1)
			{
				glyph = currentFont.hmn(glyph.Bytes);
			}
			else if (pending.Count % 2 != 0 && glyph.Bytes.Length == 2)
			{
				if (currentFont.hjw != null)
				{
					if (currentFont.almp == null)
					{
						glyph = null;
					}
				}
				else glyph = null;
			}
		}

		// Fonts with neither hjw nor hkd get two fallbacks. Identity-H descendants with an Adobe
		// Japan1 system info map two-byte codes below Placeholder.hhk's length through that table.
		// UniCNS-UTF16 and UniGB-UCS2 encodings use the multi-byte code itself as the glyph bytes.
		if (currentFont.hjw == null && currentFont.hkd == null)
		{
			if (currentFont.aley["/Encoding"] == "/Identity-H" && currentFont.almw.almj)
			{
				PdfDictionary info = new PdfDictionary(currentFont.almw.aley["/CIDSystemInfo"]);
				if (info["/Registry"] == "(Adobe)" && info["/Ordering"] == "(Japan1)" && bytes.Length == 2)
				{
					if (charCode < Placeholder.hhk.Length)
					{
						bytes = BitConverter.GetBytes((ushort)Placeholder.hhk[(int)charCode]);
						Array.Reverse(bytes);
						glyph = new ByteSnapshot(bytes, 1);
					}
				}
			}
			else if (bytes.Length > 1 && (
				currentFont.aley["/Encoding"].IndexOf("/UniCNS-UTF16") == 0 ||
				currentFont.aley["/Encoding"].IndexOf("/UniGB-UCS2") == 0))
			{
				glyph = new ByteSnapshot(bytes, 1);
			}
		}

		if (glyph == null)
		{
			return false;
		}
		// RenderMode is set to 0 at the start of each show-text operation and here accumulates
		// each glyph's Offset.
		TextState.RenderMode += glyph.Offset;
		byte[] raw = pending.ToArray();
		double width = currentFont.hly(raw);

		// For a CIDFontType0 descendant, the width is taken from the hmm-mapped bytes when that
		// mapping exists.
		if (currentFont.Type == FontType.Type0 &&
			currentFont.almw != null &&
			(currentFont.almw.Type == FontType.CIDFontType2 ||
			currentFont.almw.Type == FontType.CIDFontType0))
		{
			ByteSnapshot mapped = currentFont.hmm(bytes);
			if (mapped != null && currentFont.almw.Type == FontType.CIDFontType0) width = currentFont.hly(mapped.Bytes);
		}

		// Widths are multiplied by the Tf size stored in ScaleX and divided by widthScale; only a
		// TrueType width of -1 is left unscaled. A width of 500 at size 12 with widthScale 1000
		// gives 6.
		if (width != -1d || currentFont.Type != FontType.TrueType)
		{
			width *= TextState.ScaleX / widthScale;
		}
		// rawWidth is the size-scaled width before spacing and horizontal scaling, and it is what
		// glyphWidths records.
		double rawWidth = width;
		// TextState.WordSpacing is added to every glyph here, not only to spaces.
		width += TextState.WordSpacing;
		string chars = "";
		// A glyph that maps to several UTF-16 units is split when simplifyText is on. The scaled
		// width is shared equally, so a width of 12 mapping to three units gives three entries of
		// 4. pending is overwritten or extended with the mapped units so that decoded carries
		// them.
		if (glyph.Bytes.Length / 2 > 1 && simplifyText)
		{
			width *= TextState.HorizontalScale / 100d;
			width /= glyph.Bytes.Length / 2;

			for (int i = 0; i < glyph.Bytes.Length / 2; i++)
			{
				byte[] pair = new byte[] { glyph.Bytes[i * 2], glyph.Bytes[i * 2 + 1] };
				if (pending.Count > i * 2 + 1)
				{
					pending[i * 2] = pair[0];
					pending[i * 2 + 1] = pair[1];
				}
				else
				{
					pending.AddRange(pair);
				}
				chars += Encoding.BigEndianUnicode.GetString(pair);

				widths.Add(width);
				glyphWidths.Add(rawWidth / (glyph.Bytes.Length / 2));
			}
			if (IsReversedText && PdfUtil.gcn(chars[0]))
			{
				for (int i = chars.Length - 1; i >= 0; i--)
				{
					text.Append(chars[i]);
				}
			}
			else
			{
				text.Append(chars);
			}
			decoded.AddRange(pending.ToArray());
			pending.Clear();
			return true;
		}

		// Characters come from the raw bytes when simplifyText is off and the glyph exceeds two
		// bytes, or for UniKS-UTF16-H. Other two-byte glyphs are read as UTF-16 from the glyph
		// bytes, and single bytes as UTF-8.
		if (!simplifyText && glyph.Bytes.Length > 2)
		{
			chars = Encoding.BigEndianUnicode.GetString(raw);
		}
		else if (glyph.Bytes.Length > 1)
		{
			if (currentFont.aley["/Encoding"] != null && currentFont.aley["/Encoding"] == "/UniKS-UTF16-H")
			{
				chars = Encoding.BigEndianUnicode.GetString(raw);
			}
			else
				chars = Encoding.BigEndianUnicode.GetString(glyph.Bytes);
		}
		else chars = Encoding.UTF8.GetString(glyph.Bytes);

		// Only a glyph that decodes to a single space gets TextState.Rise added to its width.
		if (chars == " ") width += TextState.Rise;

		// The two-byte glyph 0x00 0xA0 is emitted as an ordinary space.
		if (glyph.Bytes.Length > 1 && glyph.Bytes[0] == 0 && glyph.Bytes[1] == 160) chars = " ";

		// Horizontal scale is a percentage, so at 50 a width of 6 advances 3.
		width *= TextState.HorizontalScale / 100d;

		textMatrix = textMatrix.gtr(width);
		textOffsetMatrix = textOffsetMatrix.gtr(width);
		char last = (text.Length == 0) ? ' ' : text[text.Length - 1];
		// A space right after a marker character is dropped and its width is folded into the
		// previous entry, so no width is added for a character that is never emitted.
		if (chars == " " && (last == endMarker || last == beginMarker || last == markerChar0 || last == markerChar3
			|| last == markerChar4))
		{
			chars = "";
			pending = new List<byte>();
			widths[widths.Count - 1] = widths[widths.Count - 1] + width;
		}
		else
		{
			widths.Add(width);
			glyphWidths.Add(rawWidth);
		}

		text.Append(chars);

		// decoded gets the second glyph byte for a UTF-8 ordering with a zero high byte, the glyph
		// bytes for ZapfDingbats, and the source bytes otherwise. processTextOperation later reads
		// it two bytes per non-space character.
		if (currentFont.almp != null && currentFont.almp["/Ordering"] == "(UTF-8)" && glyph.Bytes.Length == 2 && glyph.Bytes[0] == 0)
		{
			decoded.Add(glyph.Bytes[1]);
		}
		else if (currentFont.almf == "/ZapfDingbats")
		{
			decoded.AddRange(glyph.Bytes);
		}
		else
		{
			decoded.AddRange(pending.ToArray());
		}
		pending.Clear();
		return true;
	}

	/// <summary>
	/// Handles state and positioning operators, then show-text. For Tj and TJ it builds the start
	/// matrix, walks the normalized operand character by character, feeds bytes to decodeGlyph, and
	/// collects TJ spacing numbers as adjustments. It returns one ContentItem per show-text
	/// operation, a split path item for cm, or null.
	/// </summary>
	private ContentItem processTextOperation(ContentStream stmt, bool removeInvisibleText)
	{
		trace(stmt.algz);
		string[] words = stmt.algz.Split(new char[] { ' ' });
		ContentOperator opType = stmt.Type;
		// T* is rewritten as a Td whose y is the negated TextOffsetX, which Tf-independent TL
		// stores. With TextOffsetX at 14, T* becomes '0 -14 Td'.
		bool isNextLine = stmt.Type == ContentOperator.NextLine;
		if (isNextLine)
		{
			stmt = new EmptyToken();
			stmt.algz = "0 " + (TextState.TextOffsetX * -1d).ToString(CultureInfo.InvariantCulture) + " Td";
			words = stmt.algz.Split(new char[] { ' ' });
			opType = ContentOperator.MoveText;
		}
		// TD first stores the negated y operand in TextOffsetX, then moves like Td. '0 -14 TD'
		// sets TextOffsetX to 14.
		if (stmt.Type == ContentOperator.MoveTextSetLeading)
		{
			stmt = new EmptyToken();
			TextState.TextOffsetX = -1f * PdfUtil.fyh(words[words.Length - 2]);
			words[words.Length - 1] = "Td";
			opType = ContentOperator.MoveText;
		}

		switch (opType)
		{
			case ContentOperator.SaveState:
				savedStates.Add(new SavedState(currentMatrix.gtp(), TextState.Clone(), GraphicsState.gsv(), currentFont));
				return null;
			// An unmatched Q is ignored. The clip list is replaced by a new list holding the saved
			// paths, so clips added inside the q/Q pair are dropped. TextState.Hidden is set to
			// true on every restore.
			case ContentOperator.RestoreState:
				{
					if (savedStates.Count == 0) return null;
					SavedState saved = savedStates[savedStates.Count - 1];
					currentMatrix = saved.gtx.gtp();
					GraphicsState.grs = new List<GraphicsPath>();
					GraphicsState.grs.AddRange(saved.gtw.ToArray());
					currentFont = saved.gty;
					GraphicsState.gsh = saved.guy;
					GraphicsState.gsi = saved.gux;
					GraphicsState.gsg = saved.guw;
					GraphicsState.grt = saved.gur;
					GraphicsState.grv = saved.gup;
					if (saved.guz != null) GraphicsState.grr = new string(saved.guz.ToCharArray());
					else GraphicsState.grr = null;
					GraphicsState.gru = saved.guo;
					GraphicsState.grw = saved.guq;
					GraphicsState.alkf = saved.gui;
					GraphicsState.alke = saved.guj;
					GraphicsState.gsd = saved.gus;
					GraphicsState.gsc = saved.guu;
					GraphicsState.gse = saved.gut;
					GraphicsState.gsb = saved.guv;
					GraphicsState.gsf = (float)saved.guh;
					GraphicsState.grz = Color.FromArgb((int)saved.guk.A, saved.guk);
					GraphicsState.gsa = Color.FromArgb((int)saved.gul.A, saved.gul);
					GraphicsState.grx = saved.gun;
					GraphicsState.alkd = saved.gum;
					TextState.ScaleX = saved.gtz;
					TextState.WordSpacing = saved.gua;
					TextState.Hidden = true;
					TextState.CharacterSpacing = saved.guf;
					TextState.HorizontalScale = saved.guc;
					TextState.TextOffsetX = saved.gud;
					TextState.TextOffsetY = saved.gue;
					TextState.Rise = saved.gub;
					TextState.Visible = saved.gug;
					savedStates.RemoveAt(savedStates.Count - 1);
					return null;
				}
			case ContentOperator.ConcatMatrix:
				{
					// cm needs six operands plus the operator; with fewer words it does nothing.
					if (words.Length < 7)
					{
						return null;
					}
					Matrix2 matrix = new Matrix2();
					matrix[0, 0] = PdfUtil.fyh(words[words.Length - 7]);
					matrix[0, 1] = PdfUtil.fyh(words[words.Length - 6]);
					matrix[1, 0] = PdfUtil.fyh(words[words.Length - 5]);
					matrix[1, 1] = PdfUtil.fyh(words[words.Length - 4]);
					double tx = PdfUtil.fyh(words[words.Length - 3]);
					double ty = PdfUtil.fyh(words[words.Length - 2]);
					double oldX = currentMatrix[2, 0];
					double oldY = currentMatrix[2, 1];
					PdfPoint origin = currentMatrix.gto(new PdfPoint(tx, ty));
					double newX = origin.allx;
					double newY = origin.ally;
					// The old translation is cleared before multiplying so it does not enter the
					// product. The separately computed translation is written in afterwards.
					currentMatrix[2, 1] = 0d;
					currentMatrix[2, 0] = 0d;
					if (!UseRelativeTransform)
					{
						currentMatrix = matrix * currentMatrix;
						currentMatrix[2, 0] = newX;
						currentMatrix[2, 1] = newY;
					}
					else
					{
						// In relative mode, the operand offset is combined with fxw and fxv of the
						// old matrix's alkl, scaled by alkj and alkk, and added to the old
						// translation. The y delta is negated when alkl is -90.
						double dx = tx * PdfUtil.fxw(currentMatrix.alkl) + ty * PdfUtil.fxv(currentMatrix.alkl);
						double dy = ty * PdfUtil.fxw(currentMatrix.alkl) + tx * PdfUtil.fxv(currentMatrix.alkl);
						dx *= currentMatrix.alkj;
						dy *= currentMatrix.alkk;
						if (currentMatrix.alkl == -90) dy = -dy;
						currentMatrix = matrix * currentMatrix;
						currentMatrix[2, 0] = oldX + dx;
						currentMatrix[2, 1] = oldY + dy;
					}
					// Extra leading words are another statement merged in front of cm, and they
					// are processed recursively after the matrix is applied. 'q 1 0 0 1 5 5 cm'
					// has eight words, so 'q' is processed as its own statement.
					if (words.Length > 7)
					{
						string rest = "";
						for (int i = 0; i < words.Length - 7; i++) rest = rest + words[i] + " ";
						stmt.algz = rest.Trim();
						processTextOperation(stmt, removeInvisibleText);
					}
					// An open path is split at a cm: the part so far is returned as an item, and a
					// new empty path starts under the new matrix, because each ContentItem carries
					// a single matrix.
					textOffsetMatrix = new Matrix2();
					if (CurrentTextObject != null)
					{
						ContentItem item = CurrentTextObject.hbf();
						CurrentTextObject = new ContentItem(currentMatrix.gtp(), GraphicsState.gsv(), TextState.Clone(), "", PdfUtil.DrawFlags.Stroke);
						return item;
					}
					return null;
				}
			case ContentOperator.SetRenderMode:
				TextState.CharacterSpacing = PdfUtil.fyh(words[words.Length - 2]);
				TextState.Visible = PdfUtil.fxd(words[words.Length - 2]) == 0;
				return null;
			case ContentOperator.SetCharSpacing:
				TextState.WordSpacing = PdfUtil.fyh(words[words.Length - 2]);
				return null;
			case ContentOperator.SetHorizontalScale:
				TextState.HorizontalScale = PdfUtil.fyh(words[words.Length - 2]);
				return null;
			case ContentOperator.SetWordSpacing:
				TextState.Rise = PdfUtil.fyh(words[words.Length - 2]);
				return null;
			case ContentOperator.SetLeading:
				TextState.TextOffsetX = PdfUtil.fyh(words[words.Length - 2]);
				return null;
			case ContentOperator.SetRise:
				TextState.TextOffsetY = PdfUtil.fyh(words[words.Length - 2]);
				return null;
			// '/F1 12 Tf' selects F1 from the font map when it is present and stores 12 in ScaleX.
			// An unknown name keeps the previous font but still changes the size.
			case ContentOperator.SetFont:
				if (words.Length >= 3)
				{
					trace(stmt.algz);
					string fontName = words[words.Length - 3];
					TextState.ScaleX = PdfUtil.fyh(words[words.Length - 2]);
					if (fonts != null && fonts.ContainsKey(fontName)) currentFont = fonts[fontName];
				}
				return null;
			// Tm replaces all six entries of the line matrix and clears the accumulated advance,
			// so the next text starts exactly at the given origin.
			case ContentOperator.SetTextMatrix:
				if (words.Length >= 7)
				{
					if (PendingTransform == null) PendingTransform = new Matrix2();
					PendingTransform[0, 0] = PdfUtil.fyh(words[words.Length - 7]);
					PendingTransform[0, 1] = PdfUtil.fyh(words[words.Length - 6]);
					PendingTransform[1, 0] = PdfUtil.fyh(words[words.Length - 5]);
					PendingTransform[1, 1] = PdfUtil.fyh(words[words.Length - 4]);
					PendingTransform[2, 0] = PdfUtil.fyh(words[words.Length - 3]);
					PendingTransform[2, 1] = PdfUtil.fyh(words[words.Length - 2]);
					textOffsetMatrix = new Matrix2();
				}
				return null;
			// Td moves the line matrix by the offset transformed through the matrix's own linear
			// part. With 2 in [0,0] and [1,1], '10 -5 Td' adds 20 and -10.
			case ContentOperator.MoveText:
				if (words.Length >= 3)
				{
					if (PendingTransform == null) PendingTransform = new Matrix2();
					double tx = PdfUtil.fyh(words[words.Length - 3]);
					double ty = PdfUtil.fyh(words[words.Length - 2]);
					PendingTransform[2, 0] += tx * PendingTransform[0, 0] + ty * PendingTransform[1, 0];
					PendingTransform[2, 1] += ty * PendingTransform[1, 1] + tx * PendingTransform[0, 1];
					textOffsetMatrix = new Matrix2();
				}
				return null;
			// The " operator is split into a Tw for the first number, a Tc for the second, and a '
			// operator on the rest, each sent back through ProcessOperation so its normal handling
			// applies. Spaces are forced around the string first so numbers glued to the
			// parentheses still split into words.
			case ContentOperator.NextLineShowTextSpaced:
				{
					int open = stmt.algz.IndexOf('(');
					int close = stmt.algz.LastIndexOf(')');
					if (open > 0 && close > 0)
					{
						string spaced = stmt.algz.Substring(0, open) + " " + stmt.algz.Substring(open, close - open + 1) + " " + stmt.algz.Substring(close + 1);
						words = spaced.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					}
					ContentStream wordSpacing = new TwordOperator();
					wordSpacing.algz = words[0] + " Tw";
					ProcessOperation(wordSpacing, removeInvisibleText, false);
					ContentStream charSpacing = new TcOperator();
					charSpacing.algz = words[1] + " Tc";
					ProcessOperation(charSpacing, removeInvisibleText, false);
					stmt = new TjOperator();
					string t = "";
					for (int i = 2; i < words.Length; i++)
						t += words[i] + " ";
					// t ends with the old operator word and a space, so removing two characters
					// drops both before ' is appended. '(abc) " ' becomes "(abc) '".
					stmt.algz = t.Substring(0, t.Length - 2) + "'";
					return ProcessOperation(stmt, removeInvisibleText, false);
				}
			// ' runs a T* first, then its last character is swapped for Tj, so "(abc) '" becomes
			// "(abc) Tj". The break continues into the show-text code below.
			case ContentOperator.NextLineShowText:
				{
					ContentStream nextLine = new TStarOperator();
					nextLine.algz = "T*";
					ProcessOperation(nextLine, removeInvisibleText, false);
					string oldOp = stmt.algz;
					stmt = new TjStringOperator();
					stmt.algz = oldOp.Substring(0, oldOp.Length - 1) + "Tj";
					break;
				}
		}

		if (stmt.Type != ContentOperator.ShowText && stmt.Type != ContentOperator.ShowTextArray)
		{
			return null;
		}

		stmt.algz = normalizeShowText(stmt.algz);
		StringBuilder text = new StringBuilder();
		List<double> widths = new List<double>();
		List<double> glyphWidths = new List<double>();
		List<double> adjustments = new List<double>();
		TextState.RenderMode = 0;
		if (PendingTransform == null) PendingTransform = new Matrix2();
		if (textOffsetMatrix == null) textOffsetMatrix = new Matrix2();
		// The start position composes the line matrix with the current matrix and adds the advance
		// accumulated since the last positioning operator. Page rotation about the offsets is
		// applied when rotation is nonzero, and the result is shifted by TextOffsetY.
		textMatrix = PendingTransform.gtp() * currentMatrix.gtp();
		textMatrix = textMatrix.gtq(textOffsetMatrix[2, 0], textOffsetMatrix[2, 1]);
		if (rotation != 0) textMatrix = textMatrix.gtu(offsetX, offsetY, rotation);
		textMatrix = textMatrix.gtq(0d, TextState.TextOffsetY);
		startMatrix = textMatrix.gtp();
		// Both scales invert a font matrix entry and are rounded to four places, so a [0,0] of
		// 0.001 gives 1000. decodeGlyph divides widths by widthScale.
		double widthScale = Math.Round(1d / currentFont.hjj[0, 0], 4);
		double heightScale = Math.Round(1d / currentFont.hjj[1, 1], 4);
		TextState.Size = currentFont.hlr() / heightScale * TextState.ScaleX;
		TextState.ScaleY = currentFont.hls() / heightScale * TextState.ScaleX;
		TextState.LineLeading = currentFont.hlo() / widthScale * TextState.ScaleX;

		List<byte> pending = new List<byte>();
		List<byte> decoded = new List<byte>();
		bool inString = false;
		bool inHex = false;
		// For TJ, the opening '[' is consumed by the between-strings scan, which then enters the
		// first string or hex run; normalizeShowText guarantees one follows.
		bool afterString = stmt.Type == ContentOperator.ShowTextArray;
		byte current = 0;
		int opLen = stmt.algz.Length;
		int index = 0;
		while (index < stmt.algz.Length)
		{
			char cha = stmt.algz[index];
			if (!inHex && !inString && cha == '(')
			{
				inString = true;
			}
			else if (!inHex && !inString && cha == '<')
			{
				inHex = true;
			}
			else
			{
				if (inHex)
				{
					// Hex digits are read in pairs into current, skipping one space between a
					// pair. '>' ends the run, discards any partial bytes and switches to the
					// between-strings scan. A pair that fails to parse gives byte 0.
					if (cha == '>')
					{
						pending.Clear();
						inHex = false;
						afterString = true;
					}
					else if (cha != ' ' && index < opLen - 1)
					{
						char nextCh = stmt.algz[index + 1];
						string charCode;
						if (nextCh == ' ')
						{
							charCode = cha.ToString() + stmt.algz[index + 2].ToString();
							index++;
						}
						else
							charCode = cha.ToString() + nextCh.ToString();

						try
						{
							current = byte.Parse(charCode, NumberStyles.AllowHexSpecifier);
							index++;
						}
						catch
						{
							current = 0;
						}
					}
					else if (cha == ' ')
					{
						index++;
						continue;
					}
				}
				else if (inString)
				{
					// Escapes try three octal digits first, so '\050' gives 40. A non-digit escape
					// takes the next character's own code, so '\n' gives the byte for 'n' rather
					// than a newline. When three digits fail, two and then one are tried, so
					// '\400' gives 32 followed by a literal '0'.
					if (cha == '\\')
					{
						try
						{
							string cca = stmt.algz.Substring(index + 1, 3);
							if (char.IsDigit(cca[0]))
							{
								if (Convert.ToInt32(cca, 8) > 255)
									throw new Exception("out of range");
								current = Convert.ToByte(Convert.ToInt32(cca, 8));
								index += 3;
							}
							else
							{
								current = Convert.ToByte(cca[0]);
								index++;
							}
						}
						catch
						{
							try
							{
								string cca = stmt.algz[index + 1].ToString() + stmt.algz[index + 2].ToString();
								current = Convert.ToByte(Convert.ToInt32(cca, 8));
								index += 2;
							}
							catch
							{
								string cca = stmt.algz[index + 1].ToString() ?? "";
								try
								{
									current = Convert.ToByte(Convert.ToInt32(cca, 8));
									index++;
								}
								catch
								{
									if (cca.Length == 1)
									{
										current = Convert.ToByte(cca[0]);
										index++;
									}
									else
										throw new Exception("can not decode string (length is too long)" + cca);
								}
							}
						}
					}
					else if (cha == ')')
					{
						// On ')', a single leftover byte gets a zero high byte and one last decode
						// attempt. Longer leftovers are decoded as they are, and whatever still
						// fails is discarded.
						if (pending.Count == 1)
						{
							pending.Insert(0, 0);
							decodeGlyph(ref pending, ref widths, ref text, ref decoded, ref current, ref widthScale, ref heightScale, ref glyphWidths);
						}
						else if (pending.Count > 1)
						{
							decodeGlyph(ref pending, ref widths, ref text, ref decoded, ref current, ref widthScale, ref heightScale, ref glyphWidths);
						}
						inString = false;
						pending.Clear();
						afterString = true;
					}
					else
					{
						// A plain character becomes its own byte. Convert.ToByte throws for
						// character codes above 255.
						current = Convert.ToByte(cha);
					}
				}

				// After a string or hex run ends, everything up to the next '(', '<' or ']' is
				// read as numbers, summed, divided by 1000, and scaled by the horizontal scale and
				// the font size. At size 10 and 100 percent, -250 gives -2.5.
				if (afterString)
				{
					string ext = "";
					index++;
					while (index < stmt.algz.Length && stmt.algz[index] != '(' && stmt.algz[index] != '<' && stmt.algz[index] != ']')
					{
						ext += stmt.algz[index].ToString();
						index++;
					}

					if (index < stmt.algz.Length && (stmt.algz[index] == '(' || stmt.algz[index] == '<' || stmt.algz[index] == ']') && ext.Length > 0)
					{
						double add = 0d;
						ext = ext.Trim();

						while (ext.IndexOf("  ") > -1)
							ext = ext.Replace("  ", " ");

						if (ext.Length > 0)
						{
							string[] numsBelow = ext.Split(new char[] { ' ' });

							foreach (string s in numsBelow)
								add += PdfUtil.fyh(s);

							add /= 1000d;
							add *= TextState.HorizontalScale / 100d * TextState.ScaleX;
						}

						// Before any glyph, the negated adjustment moves startMatrix. After glyphs
						// it attaches to the last glyph: adjustments is padded with zeros to line
						// up with widths, and a second number group after the same glyph adds to
						// the existing value.
						if (widths.Count == 0)
						{
							startMatrix = startMatrix.gtr(-add);
						}
						else if (adjustments.Count == widths.Count)
						{
							adjustments[adjustments.Count - 1] += add;
						}
						else
						{
							for (int p = adjustments.Count; p < widths.Count; p++)
							{
								adjustments.Add(0d);
							}
							adjustments[adjustments.Count - 1] = add;
						}
					}
					if (index < stmt.algz.Length && stmt.algz[index] == '(') inString = true;
					if (index < stmt.algz.Length && stmt.algz[index] == '<') inHex = true;
					afterString = false;
				}
				else if (inString || inHex)
				{
					pending.Add(current);
					decodeGlyph(ref pending, ref widths, ref text, ref decoded, ref current, ref widthScale, ref heightScale, ref glyphWidths);
				}
			}
			index++;
		}

		trace(text.ToString());
		// An operation that decoded no characters produces no item, even when it carried
		// adjustments.
		if (text.Length == 0) return null;

		// Counts one byte per space and two per other character, matching how decoded is filled
		// for two-byte codes, so 'a b' expects 5.
		int expectedBytes = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == ' ') expectedBytes++;
			else expectedBytes += 2;
		}

		StringBuilder remapped = new StringBuilder();
		// Without a ToUnicode entry and with almi false, text is rebuilt from decoded as
		// big-endian pairs while spaces are kept; Identity-H Japan1 fonts keep their already
		// mapped characters. A space consumes one decoded byte when that byte is 32, and two
		// otherwise.
		if (currentFont.aley["/ToUnicode"] == null && decoded.Count > 0 && decoded.Count >= expectedBytes)
		{
			if (!currentFont.almi)
			{
				int byteIndex = 0;
				for (int i = 0; i < text.Length; i++)
				{
					char glyph = text[i];
					if (glyph != ' ')
					{
						byte[] pair = new byte[] { decoded[byteIndex], decoded[byteIndex + 1] };
						if (currentFont.aley["/Encoding"] == "/Identity-H" && currentFont.almw != null)
						{
							PdfDictionary info = new PdfDictionary(currentFont.almw.aley["/CIDSystemInfo"]);
							if (info["/Registry"] == "(Adobe)" && info["/Ordering"] == "(Japan1)") glyph = text[i];
							else glyph = Encoding.BigEndianUnicode.GetString(pair)[0];
						}
						else glyph = Encoding.BigEndianUnicode.GetString(pair)[0];
						remapped.Append(glyph);
						byteIndex += 2;
					}
					else
					{
						remapped.Append(glyph);
						byteIndex += (byteIndex < decoded.Count && decoded[byteIndex] == 32) ? 1 : 2;
					}
				}
				text = remapped;
			}
		}

		// Adjustments are padded to one per width. Their negated total advances both the running
		// text matrix and the stored offset, so the next Tj continues after them; a -250 at size
		// 10 adds 2.5 to the advance.
		for (int i = adjustments.Count; i < widths.Count; i++)
		{
			adjustments.Add(0d);
		}
		if (adjustments.Count > 0)
		{
			double total = 0d;
			for (int i = 0; i < adjustments.Count; i++) total += adjustments[i];
			textOffsetMatrix = textOffsetMatrix.gtr(-total);
			textMatrix = textMatrix.gtr(-total);
		}

		// startMatrix and textMatrix give the item its start and end positions, and widths,
		// glyphWidths and adjustments are index-aligned per emitted character.
		ContentItem result = new ContentItem(startMatrix, textMatrix, text.ToString(), TextState, GraphicsState, currentFont, widths, glyphWidths, adjustments, decoded);
		TextState.Hidden = false;
		return result;
	}

	/// <summary>
	/// Rewrites a Tj or TJ operand into the form the scanner walks. Literal strings get their inner
	/// parentheses written as octal \050 and \051, TJ arrays are rebuilt as '[segment spacing
	/// ...]TJ', and hex Tj strings lose all whitespace. Any other operator comes back as an empty
	/// string.
	/// </summary>
	private string normalizeShowText(string op)
	{
		StringBuilder sb = new StringBuilder();
		if (PdfUtil.fzj(op, "TJ"))
		{
			// Keeps the text from '[' onward, then strips '[', the trailing 'TJ' and ']' to get
			// the array body. A body that does not start with a string gets an empty '()' so the
			// loop always begins on a segment.
			op = op.Substring(PdfUtil.gao(op, "["));
			op = op.Substring(1, op.Length - 3).Trim();
			op = op.Substring(0, op.Length - 1).Trim();
			if (!PdfUtil.fyw(op, '(') && !PdfUtil.fyw(op, '<')) op = "()" + op;
			sb.Append("[");
			string segment = "";
			string spacing = "";
			bool invalidNumbers = false;
			// Bounds the loop at twice the body length. If that is exceeded, the unparsed rest is
			// appended raw and the loop stops.
			int maxIterations = op.Length * 2;
			int iterations = 0;
			while (op.Length > 0)
			{
				if (!invalidNumbers && PdfUtil.fyw(op, '<'))
				{
					segment = op.Substring(0, PdfUtil.gao(op, ">") + 1);
					op = op.Substring(PdfUtil.gao(op, ">") + 1);
					int paren = PdfUtil.gao(op, "(");
					int angle = PdfUtil.gao(op, "<");
					if (paren == -1 && angle == -1)
					{
						spacing = op.Trim();
						op = "";
					}
					else if (paren > -1 && (angle == -1 || paren < angle))
					{
						spacing = op.Substring(0, PdfUtil.gao(op, "("));
						op = op.Substring(PdfUtil.gao(op, "("));
					}
					else if (angle > -1 && (paren == -1 || angle < paren))
					{
						spacing = op.Substring(0, PdfUtil.gao(op, "<"));
						op = op.Substring(PdfUtil.gao(op, "<"));
					}
				}
				else
				{
					// Text up to the next ')' is added to segment. If the words before the next
					// string do not all read as numbers, invalidNumbers makes the next pass extend
					// the same segment, so '(a)b) 5 (c)' is rejoined as one string 'a)b' followed
					// by 5. The continue skips the iteration counter.
					segment += op.Substring(0, PdfUtil.gao(op, ")") + 1);
					op = op.Substring(PdfUtil.gao(op, ")") + 1);
					int paren = PdfUtil.gao(op, "(");
					int angle = PdfUtil.gao(op, "<");
					if (paren == -1 && angle == -1)
					{
						spacing = op.Trim();
						op = "";
					}
					else if (paren > -1 && (angle == -1 || paren < angle))
					{
						spacing = op.Substring(0, PdfUtil.gao(op, "(")).Trim();
						if (spacing.Length > 0)
						{
							string[] numbers = spacing.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							try
							{
								foreach (string number in numbers) PdfUtil.fyh(number);
							}
							catch
							{
								invalidNumbers = true;
								continue;
							}
						}
						invalidNumbers = false;
						op = op.Substring(PdfUtil.gao(op, "("));
					}
					else if (angle > -1 && (paren == -1 || angle < paren))
					{
						spacing = op.Substring(0, PdfUtil.gao(op, "<")).Trim();
						if (spacing.Length > 0)
						{
							string[] numbers = spacing.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							try
							{
								foreach (string number in numbers) PdfUtil.fyh(number);
							}
							catch
							{
								invalidNumbers = true;
								continue;
							}
						}
						invalidNumbers = false;
						op = op.Substring(PdfUtil.gao(op, "<"));
					}
					// Escaped parentheses are first unescaped, then every inner parenthesis
					// becomes an octal escape, so the scanner never meets a bare ')' inside a
					// string. The rejoined 'a)b' becomes '(a\051b)'.
					segment = segment.Substring(1, segment.Length - 2);
					segment = segment.Replace("\\(", "(").Replace("\\)", ")");
					segment = segment.Replace("(", "\\050").Replace(")", "\\051");
					segment = "(" + segment + ")";
				}
				sb.Append(segment).Append(spacing);
				segment = "";
				spacing = "";
				iterations++;
				if (iterations > maxIterations)
				{
					sb.Append(op);
					break;
				}
			}
			sb.Append("]TJ");
		}
		else if (PdfUtil.fzj(op, "Tj"))
		{
			op = op.Substring(0, op.Length - 2).Trim();
			if (PdfUtil.fzu(op, ')'))
			{
				int start = PdfUtil.gao(op, "(");
				if (start > -1)
				{
					op = op.Substring(start);
				}
				op = op.Substring(1, op.Length - 2);
				op = op.Replace("\\(", "(").Replace("\\)", ")");
				op = op.Replace("(", "\\050").Replace(")", "\\051");
				sb.Length = 0;
				sb.Append("(").Append(op).Append(")Tj");
			}
			else
			{
				int start = op.IndexOf('<');
				if (start > 0)
				{
					op = op.Substring(start);
				}
				op = op.Replace(" ", "").Replace("\r", "").Replace("\n", "");
				sb.Length = 0;
				sb.Append(op).Append("Tj");
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Has an empty body, so every trace call in this class has no effect.
	/// </summary>
	private static void trace(string message)
	{
	}
	#endregion
}
