/*
 * Turns a value and a set of drawing settings into a barcode rendered as a bitmap, image bytes, a
 * file, a metafile, a PDF page or a drawing on a caller's Graphics or HDC. Every output path
 * builds fresh symbology objects from the current fields through CreatePrototype and
 * CreateSymbology. BuildLayout then places the symbol, an optional EAN/UPC supplement and an
 * additional caption. When FitInto has set an area, BuildFittedLayout searches for module sizes
 * before DrawLayout paints the result with the rotation applied. Besides the settings and the
 * registration flag, the class keeps decoration images and a lazily created profile reader, both
 * released by Dispose. Methods taking a unit convert to pixels at ResolutionX and ResolutionY when
 * called, so the resolution should be set first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using Bytescout.BarCode.Internal;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Barcode generator: a value and its settings become an image, image bytes, a file, a PDF page or a drawing.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Barcode : IBarcode, IDisposable
	{
		private SymbologyType symbology = SymbologyType.Code39;
		private string value = "";
		private string supplementValue = "";
		private string caption = "";
		private string additionalCaption = "";
		private Font captionFont = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Regular, GraphicsUnit.Pixel);
		private Font additionalCaptionFont = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Regular, GraphicsUnit.Pixel);
		private CaptionPosition captionPosition = CaptionPosition.Below;
		private CaptionPosition additionalCaptionPosition = CaptionPosition.Below;
		private CaptionAlignment captionAlignment = CaptionAlignment.Auto;
		private CaptionAlignment additionalCaptionAlignment = CaptionAlignment.Center;
		private bool drawCaption = true;
		private bool drawCaptionFor2DBarcodes;
		private bool addChecksum;
		private bool addChecksumToCaption;
		private bool drawQuietZones = true;
		private bool preserveMinReadableSize = true;
		private bool cutUnusedSpace;
		private bool roundDots;
		private int roundDotsScale = 100;
		/// <summary>
		/// Converts rendered bitmaps in RenderBitmap and makes WriteImage use the fax TIFF writer
		/// for TIFF output.
		/// </summary>
		private bool produceMonochromeImages;
		private int barHeight = 50;
		private int narrowBarWidth = 3;
		private int wideToNarrowRatio = 3;
		/// <summary>
		/// Passed unchanged to every symbology as CaptionGap; stays -1 until SetCustomCaptionGap
		/// stores a pixel value.
		/// </summary>
		private int captionGap = -1;
		/// <summary>
		/// Margins are in pixels and BuildLayout adds them outside the quiet zones and the
		/// additional caption.
		/// </summary>
		private Margins margins = new Margins(0, 0, 0, 0);
		private SymbologyOptions options = new SymbologyOptions();
		private RotationAngle angle = RotationAngle.Degrees0;
		private Color backColor = Color.White;
		private Color foreColor = Color.Black;
		private SmoothingMode smoothingMode = SmoothingMode.Default;
		private TextRenderingHint renderingHint = TextRenderingHint.SystemDefault;
		/// <summary>
		/// Output DPI, used for the measuring Graphics, the bitmap resolution and every unit
		/// conversion; the unit setters convert when called, so values already stored keep their
		/// pixel count if the resolution changes later.
		/// </summary>
		private float resolutionX = 96f;
		private float resolutionY = 96f;
		private string registrationName = "";
		private string registrationKey = "";
		private bool registered;
		private string profiles = "";
		private ProfileReader profileReader;
		/// <summary>
		/// Empty means natural size; otherwise it is the target area, in output orientation, toward
		/// which BuildFittedLayout scales the modules.
		/// </summary>
		private Size fitSize = Size.Empty;
		/// <summary>
		/// Owned images paired with a percentage of the symbol size; DrawLayout paints them on
		/// every render until Dispose releases and clears them.
		/// </summary>
		private readonly List<KeyValuePair<Image, int>> decorationImages = new List<KeyValuePair<Image, int>>();

		public Barcode()
		{
		}

		public Barcode(SymbologyType symbology)
		{
			this.symbology = symbology;
		}

		/// <summary>
		/// Releases the decoration images and the profile reader if one was ever created; after the
		/// list is cleared, later renders simply have no decorations.
		/// </summary>
		public void Dispose()
		{
			foreach (KeyValuePair<Image, int> decoration in decorationImages)
				decoration.Key.Dispose();
			decorationImages.Clear();

			if (profileReader != null)
				profileReader.Dispose();
		}

		/// <summary>
		/// True for the two-dimensional symbologies.
		/// </summary>
		public static bool Is2DSymblogy(SymbologyType symbology)
		{
			return ImageHelper.IsTwoDimensional(symbology);
		}

		#region Properties

		public SymbologyType Symbology
		{
			get { return symbology; }
			set { symbology = value; }
		}

		public string Value
		{
			get { return value; }
			// Null is stored as an empty string here and in the other string setters, so the
			// length checks in CreateSupplement and GetAdditionalCaptionText never meet null.
			set { this.value = value ?? ""; }
		}

		public string SupplementValue
		{
			get { return supplementValue; }
			set { supplementValue = value ?? ""; }
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value ?? ""; }
		}

		public string AdditionalCaption
		{
			get { return additionalCaption; }
			set { additionalCaption = value ?? ""; }
		}

		public Font CaptionFont
		{
			get { return captionFont; }
			set { captionFont = value; }
		}

		public Font AdditionalCaptionFont
		{
			get { return additionalCaptionFont; }
			set { additionalCaptionFont = value; }
		}

		public CaptionPosition CaptionPosition
		{
			get { return captionPosition; }
			set { captionPosition = value; }
		}

		public CaptionPosition AdditionalCaptionPosition
		{
			get { return additionalCaptionPosition; }
			set { additionalCaptionPosition = value; }
		}

		public CaptionAlignment CaptionAlignment
		{
			get { return captionAlignment; }
			set { captionAlignment = value; }
		}

		public CaptionAlignment AdditionalCaptionAlignment
		{
			get { return additionalCaptionAlignment; }
			set { additionalCaptionAlignment = value; }
		}

		public bool DrawCaption
		{
			get { return drawCaption; }
			set { drawCaption = value; }
		}

		public bool DrawCaptionFor2DBarcodes
		{
			get { return drawCaptionFor2DBarcodes; }
			set { drawCaptionFor2DBarcodes = value; }
		}

		public bool AddChecksum
		{
			get { return addChecksum; }
			set { addChecksum = value; }
		}

		public bool AddChecksumToCaption
		{
			get { return addChecksumToCaption; }
			set { addChecksumToCaption = value; }
		}

		public bool DrawQuietZones
		{
			get { return drawQuietZones; }
			set { drawQuietZones = value; }
		}

		public bool PreserveMinReadableSize
		{
			get { return preserveMinReadableSize; }
			set { preserveMinReadableSize = value; }
		}

		public bool CutUnusedSpace
		{
			get { return cutUnusedSpace; }
			set { cutUnusedSpace = value; }
		}

		public bool RoundDots
		{
			get { return roundDots; }
			set { roundDots = value; }
		}

		public int RoundDotsScale
		{
			get { return roundDotsScale; }
			set { roundDotsScale = value; }
		}

		public bool ProduceMonochromeImages
		{
			get { return produceMonochromeImages; }
			set { produceMonochromeImages = value; }
		}

		public int BarHeight
		{
			get { return barHeight; }
			set { barHeight = value; }
		}

		public int NarrowBarWidth
		{
			get { return narrowBarWidth; }
			set { narrowBarWidth = value; }
		}

		public int WideToNarrowRatio
		{
			get { return wideToNarrowRatio; }
			set { wideToNarrowRatio = value; }
		}

		public Margins Margins
		{
			get { return margins; }
			// A null assignment is replaced by a fresh instance rather than stored, so BuildLayout
			// can always read the margins; Options below does the same.
			set { margins = value ?? new Margins(); }
		}

		public SymbologyOptions Options
		{
			get { return options; }
			set { options = value ?? new SymbologyOptions(); }
		}

		public RotationAngle Angle
		{
			get { return angle; }
			set { angle = value; }
		}

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}

		public Color ForeColor
		{
			get { return foreColor; }
			set { foreColor = value; }
		}

		public SmoothingMode SmoothingMode
		{
			get { return smoothingMode; }
			set { smoothingMode = value; }
		}

		public TextRenderingHint RenderingHint
		{
			get { return renderingHint; }
			set { renderingHint = value; }
		}

		public float ResolutionX
		{
			get { return resolutionX; }
			set { resolutionX = value; }
		}

		public float ResolutionY
		{
			get { return resolutionY; }
			set { resolutionY = value; }
		}

		public string RegistrationName
		{
			get { return registrationName; }
			set
			{
				// Each change of name or key reruns CheckRegistration, so the registered flag
				// always reflects the latest pair.
				registrationName = value ?? "";
				CheckRegistration();
			}
		}

		public string RegistrationKey
		{
			get { return registrationKey; }
			set
			{
				registrationKey = value ?? "";
				CheckRegistration();
			}
		}

		/// <summary>
		/// What the registration check found for the current name and key.
		/// </summary>
		public LicenseInfo LicenseInfo
		{
			get
			{
				// A new object is built on every read, so changing the name or key later does not
				// alter one already returned.
				LicenseInfo info = new LicenseInfo();
				info.LicenseType = registered ? "Registered" : "Unregistered";
				info.LicenseKey = registrationKey;
				info.DLLVersion = Version;
				return info;
			}
		}

		public string Version
		{
			get { return typeof(Barcode).Assembly.GetName().Version.ToString(); }
		}

		/// <summary>
		/// Names (comma separated) of the loaded profiles to apply.
		/// </summary>
		public string Profiles
		{
			get { return profiles; }
			set
			{
				// ApplyNameList runs on every assignment, even when the list is unchanged, and the
				// profile reader is created on first use.
				profiles = value ?? "";
				ProfileReader.ApplyNameList(profiles);
			}
		}

		#endregion

		#region Registration

		/// <summary>
		/// Only the boolean result of the check is kept; it is recomputed from the current name and
		/// key each time either is set.
		/// </summary>
		private void CheckRegistration()
		{
			CompatibilityChecker checker = new CompatibilityChecker();
			checker.Name = registrationName;
			checker.ID = registrationKey;
			registered = checker.Check();
		}

		#endregion

		#region Encoder

		/// <summary>
		/// A Code39 symbology used as a carrier: it gathers the shared settings so
		/// SymbologyFactory.Create and the supplements can take them as a template, whatever the
		/// final symbology type is.
		/// </summary>
		private BarcodeSymbology CreatePrototype()
		{
			BarcodeSymbology prototype = new Code39Symbology();
			prototype.AddChecksum = addChecksum;
			prototype.AddChecksumToCaption = addChecksumToCaption;
			prototype.BarHeight = barHeight;
			prototype.CaptionFont = captionFont;
			prototype.CaptionLocation = captionPosition;
			prototype.CustomCaption = caption;
			prototype.ShowCaption = drawCaption;
			prototype.ForeColor = foreColor;
			prototype.NarrowBarWidth = narrowBarWidth;
			prototype.Options = options;
			prototype.WideBarFactor = wideToNarrowRatio;
			return prototype;
		}

		/// <summary>
		/// The narrowBar and height arguments override the stored sizes, so BuildFittedLayout can
		/// try other module sizes without touching the settings. The factory receives the
		/// prototype, and the remaining settings are then set directly on the created symbol.
		/// </summary>
		private BarcodeSymbology CreateSymbology(SymbologyType type, int narrowBar, int height)
		{
			BarcodeSymbology prototype = CreatePrototype();
			prototype.NarrowBarWidth = narrowBar;
			prototype.BarHeight = height;

			BarcodeSymbology symbol = SymbologyFactory.Create(type, prototype);
			symbol.DrawCaptionFor2DBarcodes = drawCaptionFor2DBarcodes;
			symbol.TextAlignment = captionAlignment;
			symbol.RoundDots = roundDots;
			symbol.DotScalePercent = roundDotsScale;
			symbol.CaptionGap = captionGap;
			symbol.UseExtraSpacing = drawQuietZones;
			return symbol;
		}

		/// <summary>
		/// Only this overload sets EncodedData; the validation methods use the overload above,
		/// which leaves the data unset.
		/// </summary>
		private BarcodeSymbology CreateSymbology(int narrowBar, int height)
		{
			BarcodeSymbology symbol = CreateSymbology(symbology, narrowBar, height);
			symbol.EncodedData = value;
			return symbol;
		}

		/// <summary>
		/// Returns null when there is no supplement value or the symbology is not one of the
		/// EAN/UPC family listed below. A two-character value selects EAN-2; every other non-empty
		/// length selects EAN-5, so a three-character value also goes to Ean5Supplement.
		/// </summary>
		private BarcodeSymbology CreateSupplement(int narrowBar, int height)
		{
			if (supplementValue.Length == 0)
				return null;

			switch (symbology)
			{
				case SymbologyType.EAN13:
				case SymbologyType.EAN8:
				case SymbologyType.UPCA:
				case SymbologyType.UPCE:
				case SymbologyType.JAN13:
				case SymbologyType.ISBN:
				case SymbologyType.Bookland:
				case SymbologyType.GTIN8:
				case SymbologyType.GTIN12:
				case SymbologyType.GTIN13:
					BarcodeSymbology prototype = CreatePrototype();
					prototype.NarrowBarWidth = narrowBar;
					prototype.BarHeight = height;
					BarcodeSymbology supplement = supplementValue.Length == 2 ? (BarcodeSymbology)new Ean2Supplement(prototype) : new Ean5Supplement(prototype);
					supplement.EncodedData = supplementValue;
					return supplement;
			}

			return null;
		}

		#endregion

		#region Layout and drawing

		/// <summary>
		/// Positions of the parts of the barcode, unrotated, in pixels.
		/// </summary>
		private class Layout
		{
			public BarcodeSymbology Symbol;
			public BarcodeSymbology Supplement;
			public Size Size;
			/// <summary>
			/// SymbolPosition, SupplementPosition and CaptionRectangle already include the margins;
			/// DrawLayout only adds its origin to them.
			/// </summary>
			public Point SymbolPosition;
			public Size SymbolSize;
			public Point SupplementPosition;
			public Rectangle CaptionRectangle;
			public string Caption;
		}

		/// <summary>
		/// The additional caption; for ISBN with ISBNAutoCaption and no caption of its own, the ISBN itself
		/// ("ISBN " + value, or the value formatted by ISBNCaptionTemplate as {0}).
		/// </summary>
		private string GetAdditionalCaptionText()
		{
			if (additionalCaption.Length != 0 || symbology != SymbologyType.ISBN || !options.ISBNAutoCaption)
				return additionalCaption;

			if (string.IsNullOrEmpty(options.ISBNCaptionTemplate))
				return "ISBN " + value;

			// string.Format throws a FormatException when the template holds a malformed
			// placeholder, such as an unclosed brace.
			return string.Format(options.ISBNCaptionTemplate, value);
		}

		/// <summary>
		/// A 1×1 bitmap at the output resolution gives a Graphics whose text measurements match the
		/// final image; the caller must dispose the returned bitmap after the Graphics.
		/// </summary>
		private static Graphics CreateMeasureGraphics(float dpiX, float dpiY, out Bitmap bitmap)
		{
			bitmap = new Bitmap(1, 1);
			bitmap.SetResolution(dpiX, dpiY);
			return Graphics.FromImage(bitmap);
		}

		/// <summary>
		/// Builds fresh symbologies for the given module sizes and places the symbol, supplement
		/// and additional caption in an unrotated box. Measurement uses g, so the same settings can
		/// lay out differently on a device Graphics in DrawAt and on the resolution-based measuring
		/// Graphics.
		/// </summary>
		private Layout BuildLayout(Graphics g, int narrowBar, int height)
		{
			Layout layout = new Layout();
			layout.Symbol = CreateSymbology(narrowBar, height);
			layout.Supplement = CreateSupplement(narrowBar, height);

			// Called with true here and with false in DrawLayout; here only the returned size is
			// used, to size the box.
			Size symbolSize = layout.Symbol.RenderSymbol(g, Point.Empty, true);
			layout.SymbolSize = symbolSize;

			int quietZone = 0;
			// Each side gets a quiet zone of 2 narrow bars for SymbologyBase2 symbols and 10 for
			// the others; with narrowBar 3, a linear symbol 200 px wide gets a body of 30 + 200 +
			// 30 = 260 px.
			if (drawQuietZones)
				quietZone = layout.Symbol is SymbologyBase2 ? narrowBar * 2 : narrowBar * 10;

			int bodyWidth = quietZone + symbolSize.Width + quietZone;
			int bodyHeight = symbolSize.Height;
			int supplementX = 0;

			if (layout.Supplement != null)
			{
				Size supplementSize = layout.Supplement.RenderSymbol(g, Point.Empty, true);
				// The supplement sits SupplementSpace pixels after the main symbol, and the right
				// quiet zone moves past it; the body takes the taller of the two heights.
				supplementX = quietZone + symbolSize.Width + options.SupplementSpace;
				bodyWidth = supplementX + supplementSize.Width + quietZone;
				bodyHeight = Math.Max(bodyHeight, supplementSize.Height);
			}

			Size captionSize = Size.Empty;
			layout.Caption = GetAdditionalCaptionText();
			if (layout.Caption.Length != 0)
			{
				SizeF measured = g.MeasureString(layout.Caption, additionalCaptionFont);
				// Adding 1 after truncation rounds the measured size up, so 41.3 × 14.6 becomes 42
				// × 15 and the box is never smaller than the text.
				captionSize = new Size((int)measured.Width + 1, (int)measured.Height + 1);
			}

			int bodyX = 0;
			int bodyY = 0;
			int width = bodyWidth;
			int totalHeight = bodyHeight;
			Rectangle captionRectangle = Rectangle.Empty;

			if (!captionSize.IsEmpty)
			{
				// Above and Below stack caption and body and widen both to the wider one; Before
				// and After place them side by side at the taller height. The caption rectangle
				// spans that full width or height, so the alignment in DrawLayout works across it.
				switch (additionalCaptionPosition)
				{
					case CaptionPosition.Above:
						width = Math.Max(bodyWidth, captionSize.Width);
						bodyY = captionSize.Height;
						totalHeight = captionSize.Height + bodyHeight;
						captionRectangle = new Rectangle(0, 0, width, captionSize.Height);
						break;

					case CaptionPosition.Below:
						width = Math.Max(bodyWidth, captionSize.Width);
						totalHeight = bodyHeight + captionSize.Height;
						captionRectangle = new Rectangle(0, bodyHeight, width, captionSize.Height);
						break;

					case CaptionPosition.Before:
						bodyX = captionSize.Width;
						width = captionSize.Width + bodyWidth;
						totalHeight = Math.Max(bodyHeight, captionSize.Height);
						captionRectangle = new Rectangle(0, 0, captionSize.Width, totalHeight);
						break;

					case CaptionPosition.After:
						width = bodyWidth + captionSize.Width;
						totalHeight = Math.Max(bodyHeight, captionSize.Height);
						captionRectangle = new Rectangle(bodyWidth, 0, captionSize.Width, totalHeight);
						break;
				}
			}

			// Only stacked captions center the body horizontally: a 260 px body under a 300 px
			// caption gets bodyX 20. Side-by-side captions leave the body at the top, with bodyY
			// 0.
			if (width > bodyWidth && (additionalCaptionPosition == CaptionPosition.Above || additionalCaptionPosition == CaptionPosition.Below))
				bodyX = (width - bodyWidth) / 2;

			// The symbol starts after the left quiet zone; supplementX already contains that zone,
			// so both positions share the same base.
			layout.SymbolPosition = new Point(margins.Left + bodyX + quietZone, margins.Top + bodyY);
			layout.SupplementPosition = new Point(margins.Left + bodyX + supplementX, margins.Top + bodyY);
			captionRectangle.Offset(margins.Left, margins.Top);
			layout.CaptionRectangle = captionRectangle;
			// Margins are added on all four sides, so a 260 × 80 layout with 5-pixel margins
			// becomes 270 × 90.
			layout.Size = new Size(margins.Left + width + margins.Right, margins.Top + totalHeight + margins.Bottom);
			return layout;
		}

		/// <summary>
		/// Paints at origin plus the stored positions, in this order: symbol, supplement, caption,
		/// decorations. Decorations therefore cover whatever lies under them.
		/// </summary>
		private void DrawLayout(Graphics g, Layout layout, Point origin)
		{
			Point symbolPoint = new Point(origin.X + layout.SymbolPosition.X, origin.Y + layout.SymbolPosition.Y);
			layout.Symbol.RenderSymbol(g, symbolPoint, false);

			if (layout.Supplement != null)
				layout.Supplement.RenderSymbol(g, new Point(origin.X + layout.SupplementPosition.X, origin.Y + layout.SupplementPosition.Y), false);

			if (!layout.CaptionRectangle.IsEmpty)
			{
				Rectangle rect = layout.CaptionRectangle;
				rect.Offset(origin);

				using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip))
				using (Brush brush = new SolidBrush(foreColor))
				{
					// Auto, Center and any other value center the text; only Left and Right change
					// it. LineAlignment centers it vertically inside the rectangle.
					switch (additionalCaptionAlignment)
					{
						case CaptionAlignment.Left:
							format.Alignment = StringAlignment.Near;
							break;
						case CaptionAlignment.Right:
							format.Alignment = StringAlignment.Far;
							break;
						default:
							format.Alignment = StringAlignment.Center;
							break;
					}

					format.LineAlignment = StringAlignment.Center;
					g.DrawString(layout.Caption, additionalCaptionFont, brush, rect, format);
				}
			}

			// Each decoration keeps its aspect ratio and is scaled to fit within its percentage of
			// the symbol's width and height, centered on the symbol rather than on the whole
			// layout. For a 200 × 100 symbol, a 50 × 50 image at 30 percent gets scale min(60/50,
			// 30/50) = 0.6 and is drawn at 30 × 30.
			foreach (KeyValuePair<Image, int> decoration in decorationImages)
			{
				Size symbolSize = layout.SymbolSize;
				float scale = Math.Min(symbolSize.Width * decoration.Value / 100f / decoration.Key.Width,
					symbolSize.Height * decoration.Value / 100f / decoration.Key.Height);
				float w = decoration.Key.Width * scale;
				float h = decoration.Key.Height * scale;
				g.DrawImage(decoration.Key, symbolPoint.X + (symbolSize.Width - w) / 2, symbolPoint.Y + (symbolSize.Height - h) / 2, w, h);
			}
		}

		/// <summary>
		/// At 90 or 270 degrees, the output's width and height are the layout's height and width.
		/// </summary>
		private static bool IsRotatedSideways(RotationAngle rotation)
		{
			return rotation == RotationAngle.Rotate90 || rotation == RotationAngle.Rotate270;
		}

		/// <summary>
		/// Layout with the module sizes that fit the area set by FitInto (or the normal ones).
		/// </summary>
		private Layout BuildFittedLayout(Graphics g, out Size imageSize)
		{
			// The first layout, built with the stored sizes, gives the natural size; with no
			// FitInto area, that layout is the result.
			Layout layout = BuildLayout(g, narrowBarWidth, barHeight);
			Size minimal = layout.Size;

			if (fitSize.IsEmpty)
			{
				imageSize = minimal;
				return layout;
			}

			// The fit area is given in output orientation while layouts are unrotated, so sideways
			// rotations swap it. PreserveMinReadableSize raises it to at least the natural size,
			// so the first module estimate is never below the stored width.
			Size target = IsRotatedSideways(angle) ? new Size(fitSize.Height, fitSize.Width) : fitSize;
			if (preserveMinReadableSize)
				target = new Size(Math.Max(target.Width, minimal.Width), Math.Max(target.Height, minimal.Height));

			bool square = layout.Symbol is SymbologyBase2;
			// The first estimate scales the module width by the width ratio, using long
			// arithmetic: narrowBarWidth 3, natural width 300 and target 500 give 3 × 500 / 300 =
			// 5. For SymbologyBase2 symbols the height ratio also limits it, and their bar height
			// is never adjusted afterwards.
			int narrow = Math.Max(1, (int)((long)narrowBarWidth * target.Width / Math.Max(1, minimal.Width)));
			if (square)
				narrow = Math.Min(narrow, Math.Max(1, (int)((long)narrowBarWidth * target.Height / Math.Max(1, minimal.Height))));

			layout = BuildLayout(g, narrow, barHeight);
			// Quiet zones are not scaled by the estimate, and margins and captions not at all, so
			// the estimate can overshoot. The module is stepped down one pixel at a time until the
			// layout fits or reaches 1; at 1 the layout may stay larger than the target.
			while (narrow > 1 && (layout.Size.Width > target.Width || (square && layout.Size.Height > target.Height)))
			{
				narrow--;
				layout = BuildLayout(g, narrow, barHeight);
			}

			if (!square)
			{
				// Linear symbols then fill the height by changing only the bar height by the
				// leftover amount: barHeight 50, target 120 and layout height 80 give 90. The
				// result is never below 1.
				int height = Math.Max(1, barHeight + target.Height - layout.Size.Height);
				layout = BuildLayout(g, narrow, height);
			}

			// the fitted barcode may not fill the whole area; CutUnusedSpace leaves the rest out of the image
			imageSize = cutUnusedSpace ? layout.Size : new Size(Math.Max(target.Width, layout.Size.Width), Math.Max(target.Height, layout.Size.Height));
			return layout;
		}

		/// <summary>
		/// Applied to each target Graphics before drawing; DrawAt restores the caller's values
		/// afterwards.
		/// </summary>
		private void PrepareGraphics(Graphics g)
		{
			g.SmoothingMode = smoothingMode;
			g.TextRenderingHint = renderingHint;
		}

		/// <summary>
		/// Draws the (rotated) barcode with its top left corner at the given point.
		/// </summary>
		private void DrawAt(Graphics g, Point position)
		{
			// The layout is measured on the caller's Graphics, and the rotation receives the
			// rotated box size so it can turn the drawing within that box.
			Size imageSize;
			Layout layout = BuildFittedLayout(g, out imageSize);
			Size rotatedSize = IsRotatedSideways(angle) ? new Size(imageSize.Height, imageSize.Width) : imageSize;

			// Saving the state restores the caller's transform, smoothing and text hint once
			// drawing ends, even if drawing throws.
			GraphicsState state = g.Save();
			try
			{
				PrepareGraphics(g);
				// Translation comes before rotation, so the barcode turns within its own box
				// placed at position.
				g.TranslateTransform(position.X, position.Y);
				ImageHelper.RotateGraphics(g, angle, rotatedSize.Width, rotatedSize.Height);
				DrawLayout(g, layout, Point.Empty);
			}
			finally
			{
				g.Restore(state);
			}
		}

		/// <summary>
		/// The layout is measured on a resolution-based Graphics, not the bitmap's, and then drawn
		/// onto a new bitmap. An empty area gives a bitmap of exactly the rotated barcode size. A
		/// given area keeps its size, the barcode goes at left, top, and anything beyond the area
		/// is cut off.
		/// </summary>
		private Bitmap RenderBitmap(Size area, int left, int top)
		{
			Bitmap measureBitmap;
			using (Graphics mg = CreateMeasureGraphics(resolutionX, resolutionY, out measureBitmap))
			{
				Size imageSize;
				Layout layout = BuildFittedLayout(mg, out imageSize);
				Size rotatedSize = IsRotatedSideways(angle) ? new Size(imageSize.Height, imageSize.Width) : imageSize;
				if (area.IsEmpty)
					area = rotatedSize;

				Bitmap bitmap = ImageHelper.CreateBitmap(area, resolutionX, resolutionY);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					// Clearing first fills the whole area with the background colour, including
					// the margins and any space around the barcode.
					g.Clear(backColor);
					PrepareGraphics(g);
					g.TranslateTransform(left, top);
					ImageHelper.RotateGraphics(g, angle, rotatedSize.Width, rotatedSize.Height);
					DrawLayout(g, layout, Point.Empty);
				}

				measureBitmap.Dispose();

				// The colour bitmap is replaced by its monochrome copy and disposed; the caller
				// owns whichever bitmap is returned.
				if (produceMonochromeImages)
				{
					Bitmap monochrome = ImageHelper.ToMonochrome(bitmap);
					bitmap.Dispose();
					return monochrome;
				}

				return bitmap;
			}
		}

		#endregion

		#region Images

		/// <summary>
		/// Returns a new bitmap on each call; the caller must dispose it.
		/// </summary>
		public Image GetImage()
		{
			return RenderBitmap(Size.Empty, 0, 0);
		}

		public void SaveImage(string fileName)
		{
			// ImageHelper.GetImageFormat picks the format from the file name.
			SaveImage(fileName, ImageHelper.GetImageFormat(fileName));
		}

		public void SaveImage(string fileName, ImageFormat format)
		{
			// FileMode.Create overwrites an existing file.
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				SaveImage(stream, format);
		}

		public void SaveImage(Stream stream)
		{
			// Without a format, the stream gets PNG.
			SaveImage(stream, ImageFormat.Png);
		}

		public void SaveImage(Stream stream, ImageFormat format)
		{
			using (Bitmap bitmap = RenderBitmap(Size.Empty, 0, 0))
				WriteImage(bitmap, stream, format);
		}

		public void SaveImage(string fileName, ImageFormat format, Size areaSize, int imageLeft, int imageTop)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				SaveImage(stream, format, areaSize, imageLeft, imageTop);
		}

		/// <summary>
		/// The area and offsets are in pixels; the area becomes the bitmap size.
		/// </summary>
		public void SaveImage(Stream stream, ImageFormat format, Size areaSize, int imageLeft, int imageTop)
		{
			using (Bitmap bitmap = RenderBitmap(areaSize, imageLeft, imageTop))
				WriteImage(bitmap, stream, format);
		}

		/// <summary>
		/// For EMF and WMF the bitmap is not used: the barcode is redrawn as a metafile at the
		/// origin, so area, offsets and monochrome conversion play no part. A monochrome TIFF goes
		/// through ImageHelper.SaveAsFaxTiff into memory and is then copied out; GDI+ saves every
		/// other format.
		/// </summary>
		private void WriteImage(Bitmap bitmap, Stream stream, ImageFormat format)
		{
			if (format.Guid == ImageFormat.Emf.Guid || format.Guid == ImageFormat.Wmf.Guid)
			{
				byte[] bytes = GetMetafileBytes(format.Guid == ImageFormat.Emf.Guid ? EmfType.EmfOnly : EmfType.EmfPlusDual);
				stream.Write(bytes, 0, bytes.Length);
				return;
			}

			if (format.Guid == ImageFormat.Tiff.Guid && produceMonochromeImages)
			{
				using (MemoryStream memory = new MemoryStream())
				{
					ImageHelper.SaveAsFaxTiff(bitmap, memory);
					memory.WriteTo(stream);
				}
				return;
			}

			bitmap.Save(stream, format);
		}

		/// <summary>
		/// A metafile needs a reference device context. The HDC of the resolution-based measuring
		/// Graphics supplies it and is released in finally. The metafile's using block closes it
		/// first, and ToArray runs only after that.
		/// </summary>
		private byte[] GetMetafileBytes(EmfType type)
		{
			using (MemoryStream memory = new MemoryStream())
			{
				Bitmap measureBitmap;
				using (Graphics mg = CreateMeasureGraphics(resolutionX, resolutionY, out measureBitmap))
				{
					IntPtr hdc = mg.GetHdc();
					try
					{
						using (Metafile metafile = new Metafile(memory, hdc, type))
						using (Graphics g = Graphics.FromImage(metafile))
							DrawAt(g, Point.Empty);
					}
					finally
					{
						mg.ReleaseHdc(hdc);
						measureBitmap.Dispose();
					}
				}
				return memory.ToArray();
			}
		}

		/// <summary>
		/// Goes through SaveImage, so the handling for metafiles and monochrome TIFF applies here
		/// too.
		/// </summary>
		private byte[] GetImageBytes(ImageFormat format)
		{
			using (MemoryStream memory = new MemoryStream())
			{
				SaveImage(memory, format);
				return memory.ToArray();
			}
		}

		/// <summary>
		/// Same output as GetImageBytesPNG.
		/// </summary>
		public byte[] GetImageBytes()
		{
			return GetImageBytes(ImageFormat.Png);
		}

		public byte[] GetImageBytesPNG()
		{
			return GetImageBytes(ImageFormat.Png);
		}

		public byte[] GetImageBytesGIF()
		{
			return GetImageBytes(ImageFormat.Gif);
		}

		public byte[] GetImageBytesJPG()
		{
			return GetImageBytes(ImageFormat.Jpeg);
		}

		public byte[] GetImageBytesTIFF()
		{
			return GetImageBytes(ImageFormat.Tiff);
		}

		public byte[] GetImageBytesEMF()
		{
			return GetMetafileBytes(EmfType.EmfOnly);
		}

		public byte[] GetImageBytesWMF()
		{
			return GetMetafileBytes(EmfType.EmfPlusDual);
		}

		public void Draw(Graphics graphics, Point position)
		{
			DrawAt(graphics, position);
		}

		public void Draw(Graphics graphics, float left, float top, UnitOfMeasure unit)
		{
			// Positions are converted with the Graphics object's own DPI, not with ResolutionX and
			// ResolutionY.
			DrawAt(graphics, new Point(ImageHelper.ConvertToPixels(graphics.DpiX, left, unit), ImageHelper.ConvertToPixels(graphics.DpiY, top, unit)));
		}

		/// <summary>
		/// The Graphics wraps the handle only while drawing and is disposed afterwards; the HDC
		/// itself stays with the caller.
		/// </summary>
		public void DrawHDC(IntPtr hdc, int left, int top)
		{
			using (Graphics graphics = Graphics.FromHdc(hdc))
				Draw(graphics, new Point(left, top));
		}

		/// <summary>
		/// Accepts the handle as a 64-bit integer and forwards it as an IntPtr.
		/// </summary>
		public void DrawHDC(long hdc, int left, int top)
		{
			DrawHDC(new IntPtr(hdc), left, top);
		}

		public void DrawHDC(IntPtr hdc, float left, float top, UnitOfMeasure unit)
		{
			using (Graphics graphics = Graphics.FromHdc(hdc))
				Draw(graphics, left, top, unit);
		}

		public void DrawHDC(long hdc, float left, float top, UnitOfMeasure unit)
		{
			DrawHDC(new IntPtr(hdc), left, top, unit);
		}

		/// <summary>
		/// Draws the barcode over a page of an image file (multipage TIFF kept) and saves the result.
		/// </summary>
		public void DrawToImage(string inputFile, int pageIndex, int x, int y, string outputFile)
		{
			using (FileStream input = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
			using (FileStream output = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
				DrawToImage(input, pageIndex, x, y, output);
		}

		/// <summary>
		/// The barcode is rendered once through GetImage, so FitInto and rotation apply. It is then
		/// handed to ImageSaver with the page index and position.
		/// </summary>
		public void DrawToImage(Stream inputStream, int pageIndex, int x, int y, Stream outputStream)
		{
			using (Image image = GetImage())
			using (ImageSaver saver = new ImageSaver())
				saver.Save(inputStream, image, pageIndex, x, y, outputStream);
		}

		/// <summary>
		/// Adds an image drawn over the middle of the symbol, <paramref name="scale"/> percent of its size.
		/// </summary>
		public void AddDecorationImage(string imageFileName, int scale)
		{
			// Image.FromFile keeps the file locked until the image is disposed, which happens only
			// in Dispose. Each call adds another decoration, and nothing here removes one before
			// Dispose.
			decorationImages.Add(new KeyValuePair<Image, int>(Image.FromFile(imageFileName), scale));
		}

		public void AddDecorationImage(Image image, int scale)
		{
			// A clone is stored, so the caller may dispose its own image; this class disposes the
			// clone.
			decorationImages.Add(new KeyValuePair<Image, int>((Image)image.Clone(), scale));
		}

		#endregion

		#region Sizes and units

		/// <summary>
		/// Sizes are in pixels and in output orientation; the area applies to every later render
		/// until RevertToNormalSize.
		/// </summary>
		public void FitInto(Size size)
		{
			fitSize = size;
		}

		public void FitInto(int width, int height)
		{
			FitInto(new Size(width, height));
		}

		public void FitInto(SizeF size, UnitOfMeasure unit)
		{
			// Converted at the resolution current when this is called.
			FitInto(ImageHelper.ConvertToSize(resolutionX, resolutionY, size, unit));
		}

		public void FitInto(float width, float height, UnitOfMeasure unit)
		{
			FitInto(new SizeF(width, height), unit);
		}

		public void RevertToNormalSize()
		{
			fitSize = Size.Empty;
		}

		/// <summary>
		/// Natural size with the stored module sizes, ignoring FitInto, and swapped for sideways
		/// rotation.
		/// </summary>
		public Size GetMinimalSize()
		{
			Bitmap measureBitmap;
			using (Graphics g = CreateMeasureGraphics(resolutionX, resolutionY, out measureBitmap))
			{
				Size size = BuildLayout(g, narrowBarWidth, barHeight).Size;
				measureBitmap.Dispose();
				return IsRotatedSideways(angle) ? new Size(size.Height, size.Width) : size;
			}
		}

		public SizeF GetMinimalSize(UnitOfMeasure unit)
		{
			return ImageHelper.ConvertToSizeF(resolutionX, resolutionY, GetMinimalSize(), unit);
		}

		public float GetMinimalWidth(UnitOfMeasure unit)
		{
			return GetMinimalSize(unit).Width;
		}

		public float GetMinimalHeight(UnitOfMeasure unit)
		{
			return GetMinimalSize(unit).Height;
		}

		/// <summary>
		/// Converts a single length by passing it as a width, with the same DPI on both axes.
		/// </summary>
		private float FromPixels(int pixels, float dpi, UnitOfMeasure unit)
		{
			return ImageHelper.ConvertToSizeF(dpi, dpi, new Size(pixels, 0), unit).Width;
		}

		public void SetMargins(float left, float top, float right, float bottom, UnitOfMeasure unit)
		{
			// Goes through the Margins property; each side is converted with the DPI of its own
			// axis.
			Margins = new Margins(
				ImageHelper.ConvertToPixels(resolutionX, left, unit),
				ImageHelper.ConvertToPixels(resolutionY, top, unit),
				ImageHelper.ConvertToPixels(resolutionX, right, unit),
				ImageHelper.ConvertToPixels(resolutionY, bottom, unit));
		}

		public void GetMargins(out float left, out float top, out float right, out float bottom, UnitOfMeasure unit)
		{
			left = GetMarginLeft(unit);
			top = GetMarginTop(unit);
			right = GetMarginRight(unit);
			bottom = GetMarginBottom(unit);
		}

		public float GetMarginLeft(UnitOfMeasure unit)
		{
			return FromPixels(margins.Left, resolutionX, unit);
		}

		public float GetMarginTop(UnitOfMeasure unit)
		{
			return FromPixels(margins.Top, resolutionY, unit);
		}

		public float GetMarginRight(UnitOfMeasure unit)
		{
			return FromPixels(margins.Right, resolutionX, unit);
		}

		public float GetMarginBottom(UnitOfMeasure unit)
		{
			return FromPixels(margins.Bottom, resolutionY, unit);
		}

		public void SetBarHeight(float height, UnitOfMeasure unit)
		{
			// Stored in pixels at the current ResolutionY; later resolution changes do not rescale
			// it.
			barHeight = ImageHelper.ConvertToPixels(resolutionY, height, unit);
		}

		public float GetBarHeight(UnitOfMeasure unit)
		{
			return FromPixels(barHeight, resolutionY, unit);
		}

		public void SetNarrowBarWidth(float width, UnitOfMeasure unit)
		{
			narrowBarWidth = ImageHelper.ConvertToPixels(resolutionX, width, unit);
		}

		public float GetNarrowBarWidth(UnitOfMeasure unit)
		{
			return FromPixels(narrowBarWidth, resolutionX, unit);
		}

		public void SetCustomCaptionGap(float gap, UnitOfMeasure unit)
		{
			captionGap = ImageHelper.ConvertToPixels(resolutionY, gap, unit);
		}

		#endregion

		#region Fonts and colors

		/// <summary>
		/// Font(string, float) measures size in points while the default caption fonts are 12
		/// pixels, so SetCaptionFont(name, 12) draws 16 pixels high at 96 DPI, larger than the
		/// default.
		/// </summary>
		public void SetCaptionFont(string familyName, int size)
		{
			CaptionFont = new Font(familyName, size);
		}

		public void SetCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet)
		{
			CaptionFont = new Font(familyName, size, GetFontStyle(bold, italic, underline, strikeout), GraphicsUnit.Point, gdiCharSet);
		}

		public void SetAdditionalCaptionFont(string familyName, int size)
		{
			AdditionalCaptionFont = new Font(familyName, size);
		}

		public void SetAdditionalCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet)
		{
			AdditionalCaptionFont = new Font(familyName, size, GetFontStyle(bold, italic, underline, strikeout), GraphicsUnit.Point, gdiCharSet);
		}

		private static FontStyle GetFontStyle(bool bold, bool italic, bool underline, bool strikeout)
		{
			FontStyle style = FontStyle.Regular;
			if (bold)
				style |= FontStyle.Bold;
			if (italic)
				style |= FontStyle.Italic;
			if (underline)
				style |= FontStyle.Underline;
			if (strikeout)
				style |= FontStyle.Strikeout;
			return style;
		}

		public void SetForeColorRGB(byte R, byte G, byte B)
		{
			// Color.FromArgb with three components gives alpha 255, so the colour is always
			// opaque.
			ForeColor = Color.FromArgb(R, G, B);
		}

		public void SetBackColorRGB(byte R, byte G, byte B)
		{
			BackColor = Color.FromArgb(R, G, B);
		}

		public void SetSmoothingMode(bool antiAlias)
		{
			// false selects SmoothingMode.None, not the Default mode the field starts with.
			SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
		}

		#endregion

		#region Value checks

		public bool ValueIsValid(string value)
		{
			return ValueIsValid(value, false);
		}

		public bool ValueIsValid(string value, bool checksumIsMandatory)
		{
			// A symbology of the current type is built without EncodedData only to validate the
			// given string, and is disposed afterwards.
			using (BarcodeSymbology symbol = CreateSymbology(symbology, narrowBarWidth, barHeight))
				return symbol.ValidateData(value, checksumIsMandatory);
		}

		public bool ValueIsValidGS1(string value)
		{
			// Delegates entirely to Code128Helper, independent of the current symbology.
			return Code128Helper.IsGS1Text(value);
		}

		public string GetValueRestrictions(SymbologyType symbology)
		{
			// Uses the symbology argument, not the current Symbology.
			using (BarcodeSymbology symbol = CreateSymbology(symbology, narrowBarWidth, barHeight))
				return symbol.GetAllowedCharsHint();
		}

		public string GetSupplementaryValueRestrictions()
		{
			BarcodeSymbology prototype = CreatePrototype();
			// Both supplement hints, EAN-2 first, separated by a newline.
			return new Ean2Supplement(prototype).GetAllowedCharsHint() + Environment.NewLine + new Ean5Supplement(prototype).GetAllowedCharsHint();
		}

		/// <summary>
		/// Macros in values: no macro syntax is defined, so the value is returned as it is.
		/// </summary>
		public string ProcessMacros(string value)
		{
			return value;
		}

		#endregion

		#region Profiles

		private ProfileReader ProfileReader
		{
			// Created on first use and kept for the life of this barcode; Dispose releases it.
			get
			{
				if (profileReader == null)
					profileReader = new ProfileReader(this);
				return profileReader;
			}
		}

		public void LoadProfiles(string fileName)
		{
			ProfileReader.LoadFromFile(fileName);
		}

		public void LoadProfilesFromString(string jsonString)
		{
			ProfileReader.LoadFromText(jsonString);
		}

		public void LoadAndApplyProfiles(string jsonString)
		{
			ProfileReader.ReloadFromText(jsonString);
		}

		public void CreateProfile(string profileName, string outputFileName)
		{
			// Overwrites outputFileName with the JSON produced by the overload below.
			File.WriteAllText(outputFileName, CreateProfile(profileName));
		}

		/// <summary>
		/// The current settings as a JSON profile named <paramref name="profileName"/>.
		/// </summary>
		public string CreateProfile(string profileName)
		{
			Newtonsoft.Json.Linq.JObject settings = new Newtonsoft.Json.Linq.JObject();
			// Exactly these 20 properties are saved; fonts, margins, options, resolution and the
			// fit area are not. Each value goes through its TypeDescriptor converter as an
			// invariant string, so BarHeight 50 is stored as "50" and booleans as "True" or
			// "False".
			foreach (string name in new string[] { "Symbology", "Value", "SupplementValue", "Caption", "AdditionalCaption", "CaptionPosition",
				"AdditionalCaptionPosition", "CaptionAlignment", "AdditionalCaptionAlignment", "DrawCaption", "DrawCaptionFor2DBarcodes", "AddChecksum",
				"AddChecksumToCaption", "DrawQuietZones", "BarHeight", "NarrowBarWidth", "WideToNarrowRatio", "Angle", "BackColor", "ForeColor" })
			{
				PropertyDescriptor property = TypeDescriptor.GetProperties(this)[name];
				settings[name] = property.Converter.ConvertToInvariantString(property.GetValue(this));
			}

			Newtonsoft.Json.Linq.JObject profile = new Newtonsoft.Json.Linq.JObject();
			profile[profileName] = settings;
			// The result is one object keyed by profileName whose value holds the settings,
			// written as indented JSON.
			return profile.ToString();
		}

		#endregion

		#region PDF

		private PdfSharp.Drawing.XImage CreatePdfImage(Image image)
		{
			// The image is saved as PNG into memory and rewound so that XImage.FromStream reads it
			// from the start.
			MemoryStream memory = new MemoryStream();
			image.Save(memory, ImageFormat.Png);
			memory.Position = 0;
			return PdfSharp.Drawing.XImage.FromStream(memory);
		}

		private static PdfSharp.Pdf.PdfDocument OpenPdf(Stream stream, PdfSharp.Pdf.IO.PdfDocumentOpenMode mode)
		{
			return PdfSharp.Pdf.IO.PdfReader.Open(stream, mode);
		}

		public Size GetPDFDimensions(string inputFile)
		{
			using (FileStream stream = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
				return GetPDFDimensions(stream);
		}

		public Size GetPDFDimensions(Stream inputStream)
		{
			using (PdfSharp.Pdf.PdfDocument document = OpenPdf(inputStream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
			{
				// Only the first page is measured; its width and height are PDF points truncated
				// to whole numbers.
				PdfSharp.Pdf.PdfPage page = document.Pages[0];
				return new Size((int)page.Width.Point, (int)page.Height.Point);
			}
		}

		public int GetPdfPageCount(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				return GetPdfPageCount(stream);
		}

		public int GetPdfPageCount(Stream stream)
		{
			using (PdfSharp.Pdf.PdfDocument document = OpenPdf(stream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
				return document.PageCount;
		}

		/// <summary>
		/// Append draws over the existing page content. images and points are paired by index, so
		/// points needs at least as many entries as images. Each image is sized from its pixels and
		/// DPI into points: 300 px at 96 DPI becomes 300 × 72 / 96 = 225 pt, and a zero DPI falls
		/// back to 96.
		/// </summary>
		private void DrawImagesOnPage(PdfSharp.Pdf.PdfPage page, Image[] images, Point[] points)
		{
			using (PdfSharp.Drawing.XGraphics graphics = PdfSharp.Drawing.XGraphics.FromPdfPage(page, PdfSharp.Drawing.XGraphicsPdfPageOptions.Append))
			{
				for (int i = 0; i < images.Length; i++)
				{
					using (PdfSharp.Drawing.XImage image = CreatePdfImage(images[i]))
					{
						float dpiX = images[i].HorizontalResolution > 0 ? images[i].HorizontalResolution : 96f;
						float dpiY = images[i].VerticalResolution > 0 ? images[i].VerticalResolution : 96f;
						graphics.DrawImage(image, points[i].X, points[i].Y, images[i].Width * 72.0 / dpiX, images[i].Height * 72.0 / dpiY);
					}
				}
			}
		}

		public void DrawToPDF(string inputFile, int pageIndex, int x, int y, string outputFile)
		{
			// The rendered image is disposed once the page has been written.
			using (Image image = GetImage())
				DrawImagesToPDF(inputFile, pageIndex, new Image[] { image }, new Point[] { new Point(x, y) }, outputFile);
		}

		public void DrawToPDF(Stream inputStream, int pageIndex, int x, int y, Stream outputStream)
		{
			using (Image image = GetImage())
				DrawImagesToPDF(inputStream, pageIndex, new Image[] { image }, new Point[] { new Point(x, y) }, outputStream);
		}

		public void DrawToNewPDF(string fileName)
		{
			Size size = GetMinimalSize();
			// The page size in points, rounded up, comes from the minimal pixel size: 300 × 150 px
			// at 96 DPI gives 225 × 113 pt.
			DrawToNewPDF(fileName, (int)Math.Ceiling(size.Width * 72.0 / resolutionX), (int)Math.Ceiling(size.Height * 72.0 / resolutionY), 0, 0);
		}

		public void DrawToNewPDF(string fileName, int pageWidth, int pageHeight, int barcodeX, int barcodeY)
		{
			// Builds a one-page document of the given size in points and places the barcode at
			// barcodeX, barcodeY, also in points.
			using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
			using (Image image = GetImage())
			{
				PdfSharp.Pdf.PdfPage page = document.AddPage();
				page.Width = PdfSharp.Drawing.XUnit.FromPoint(pageWidth);
				page.Height = PdfSharp.Drawing.XUnit.FromPoint(pageHeight);
				DrawImagesOnPage(page, new Image[] { image }, new Point[] { new Point(barcodeX, barcodeY) });
				document.Save(fileName);
			}
		}

		public void DrawImagesToPDF(string inputFile, int pageIndex, Image[] images, Point[] points, string outputFile)
		{
			DrawImagesToPDF(inputFile, pageIndex, images, points, outputFile, null);
		}

		public void DrawImagesToPDF(string inputFile, int pageIndex, Image[] images, Point[] points, string outputFile, string documentLayerName)
		{
			// The output is buffered in memory and written only after the input is closed, so
			// outputFile may name the same file as inputFile.
			using (FileStream input = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
			using (MemoryStream output = new MemoryStream())
			{
				DrawImagesToPDF(input, pageIndex, images, points, output, documentLayerName);
				input.Close();
				File.WriteAllBytes(outputFile, output.ToArray());
			}
		}

		public void DrawImagesToPDF(Stream inputStream, int pageIndex, Image[] images, Point[] points, Stream outputStream)
		{
			DrawImagesToPDF(inputStream, pageIndex, images, points, outputStream, null);
		}

		/// <summary>
		/// Draws the images on one page. The layer name is accepted for callers; the images go on the page content.
		/// </summary>
		public void DrawImagesToPDF(Stream inputStream, int pageIndex, Image[] images, Point[] points, Stream outputStream, string documentLayerName)
		{
			// pageIndex is zero-based; saving with false leaves outputStream open for the caller.
			using (PdfSharp.Pdf.PdfDocument document = OpenPdf(inputStream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify))
			{
				DrawImagesOnPage(document.Pages[pageIndex], images, points);
				document.Save(outputStream, false);
			}
		}

		public void DrawImagesToPDF(string inputFile, string outputFile, DrawImagesToPDFCallback pageCallback)
		{
			// The same buffering as above applies, so the input file may also serve as the output.
			using (FileStream input = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
			using (MemoryStream output = new MemoryStream())
			{
				DrawImagesToPDF(input, output, pageCallback);
				input.Close();
				File.WriteAllBytes(outputFile, output.ToArray());
			}
		}

		/// <summary>
		/// Asks the callback for the images of each page and draws them there.
		/// </summary>
		public void DrawImagesToPDF(Stream inputStream, Stream outputStream, DrawImagesToPDFCallback pageCallback)
		{
			using (PdfSharp.Pdf.PdfDocument document = OpenPdf(inputStream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify))
			{
				// The callback is called once per page, in order, with the zero-based index; a
				// null images or points array leaves that page unchanged.
				for (int i = 0; i < document.PageCount; i++)
				{
					Image[] images;
					Point[] points;
					pageCallback(i, out images, out points);
					if (images != null && points != null)
						DrawImagesOnPage(document.Pages[i], images, points);
				}
				document.Save(outputStream, false);
			}
		}

		#endregion
	}
}
