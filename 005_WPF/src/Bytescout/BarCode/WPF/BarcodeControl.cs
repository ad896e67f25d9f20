/*
 * Hosts a barcode on a WPF canvas by mirroring the WPF properties into a private BarcodeWrapper
 * and drawing a cached bitmap of it. Most settings are dependency properties whose change
 * callbacks copy the new value, sometimes converted by WpfConverters, into the wrapper and then
 * call ResetImage. ResetImage drops the cached BitmapSource and invalidates the visual. The next
 * OnRender or GetImage call goes through EnsureImage, which asks BarcodeImageRenderer for a new
 * bitmap at the current render size. Export, measurement and PDF methods pass straight to the
 * wrapper and do not use or clear the cached bitmap.
 */
using System.Windows;
namespace Bytescout.BarCode.WPF {
	/// <summary>
	/// Marks the control for listing in a designer toolbox.
	/// </summary>
	[System.ComponentModel.ToolboxItem(true)]
	public class BarcodeControl : System.Windows.Controls.Canvas {
		/// <summary>
		/// Holds every barcode setting the control uses; the control reads from it for rendering
		/// and all export calls.
		/// </summary>
		private BarcodeWrapper barcode;
		/// <summary>
		/// Passed with the wrapper to BarcodeImageRenderer on each bitmap regeneration.
		/// </summary>
		private BarcodeContainer container;
		/// <summary>
		/// Cached rendering at the last render size; null means it must be regenerated before the
		/// next draw.
		/// </summary>
		private System.Windows.Media.Imaging.BitmapSource image;
		/// <summary>
		/// Each of these fields is assigned once in the static constructor, and the matching CLR
		/// property reads and writes through it with GetValue and SetValue.
		/// </summary>
		public static readonly DependencyProperty RegistrationKeyProperty;
		public static readonly DependencyProperty RegistrationNameProperty;
		public static readonly System.Windows.DependencyProperty AddChecksumProperty;
		public static readonly System.Windows.DependencyProperty AddChecksumToCaptionProperty;
		public static readonly System.Windows.DependencyProperty AdditionalCaptionProperty;
		public static readonly System.Windows.DependencyProperty AdditionalCaptionPositionProperty;
		public static readonly System.Windows.DependencyProperty AngleProperty;
		public static readonly System.Windows.DependencyProperty BackColorProperty;
		public static readonly System.Windows.DependencyProperty ForeColorProperty;
		public static readonly System.Windows.DependencyProperty BarHeightProperty;
		public static readonly System.Windows.DependencyProperty CaptionProperty;
		public static readonly System.Windows.DependencyProperty CaptionPositionProperty;
		public static readonly System.Windows.DependencyProperty DrawCaptionProperty;
		public static readonly System.Windows.DependencyProperty DrawCaptionFor2DBarcodesProperty;
		public static readonly System.Windows.DependencyProperty CutUnusedSpaceProperty;
		public static readonly System.Windows.DependencyProperty DrawQuietZonesProperty;
		public static readonly System.Windows.DependencyProperty NarrowBarWidthProperty;
		public static readonly System.Windows.DependencyProperty PreserveMinReadableSizeProperty;
		public static readonly System.Windows.DependencyProperty RenderingHintProperty;
		public static readonly System.Windows.DependencyProperty ResolutionXProperty;
		public static readonly System.Windows.DependencyProperty ResolutionYProperty;
		public static readonly System.Windows.DependencyProperty SmoothingModeProperty;
		public static readonly System.Windows.DependencyProperty SupplementValueProperty;
		public static readonly System.Windows.DependencyProperty SymbologyProperty;
		public static readonly System.Windows.DependencyProperty ValueProperty;
		public static readonly System.Windows.DependencyProperty WideToNarrowRatioProperty;
		/// <summary>
		/// Registers every dependency property with a default value and a change callback that
		/// forwards the value to the wrapper. WPF runs a callback only when the effective value
		/// changes. A metadata default such as BarHeight 50 is therefore never pushed into the
		/// wrapper, which keeps its own value until a different value is set.
		/// </summary>
		static BarcodeControl() {
			// The registered property names come from ResourceLookup.GetString, so the string used
			// for XAML and binding is whatever that lookup returns for each key.
			RegistrationKeyProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 57549), typeof(string), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata("", new System.Windows.PropertyChangedCallback(OnRegistrationKeyChanged)));
			RegistrationNameProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 62450), typeof(string), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata("", new System.Windows.PropertyChangedCallback(OnRegistrationNameChanged)));
			AddChecksumProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 58885), typeof(bool), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(true, new System.Windows.PropertyChangedCallback(OnAddChecksumChanged)));
			AddChecksumToCaptionProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 59426), typeof(bool), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(true, new System.Windows.PropertyChangedCallback(OnAddChecksumToCaptionChanged)));
			AdditionalCaptionProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 57874), typeof(string), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata("", new System.Windows.PropertyChangedCallback(OnAdditionalCaptionChanged)));
			AdditionalCaptionPositionProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 58180), typeof(CaptionPosition), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(CaptionPosition.Above, new System.Windows.PropertyChangedCallback(OnAdditionalCaptionPositionChanged)));
			AngleProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 62553), typeof(RotationAngle), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(RotationAngle.Degrees0, new System.Windows.PropertyChangedCallback(OnAngleChanged)));
			BackColorProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 58501), typeof(System.Windows.Media.Color), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(System.Windows.Media.Colors.White, new System.Windows.PropertyChangedCallback(OnBackColorChanged)));
			ForeColorProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 58224), typeof(System.Windows.Media.Color), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(System.Windows.Media.Colors.Black, new System.Windows.PropertyChangedCallback(OnForeColorChanged)));
			// The bar dimension defaults are plain ints: BarHeight 50, NarrowBarWidth 3 and
			// WideToNarrowRatio 3.
			BarHeightProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 62577), typeof(int), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(50, new System.Windows.PropertyChangedCallback(OnBarHeightChanged)));
			CaptionProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 59993), typeof(string), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata("", new System.Windows.PropertyChangedCallback(OnCaptionChanged)));
			CaptionPositionProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 57454), typeof(CaptionPosition), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(CaptionPosition.Below, new System.Windows.PropertyChangedCallback(OnCaptionPositionChanged)));
			DrawCaptionProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 57397), typeof(bool), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(false, new System.Windows.PropertyChangedCallback(OnDrawCaptionChanged)));
			DrawCaptionFor2DBarcodesProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 62530), typeof(bool), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(false, new System.Windows.PropertyChangedCallback(OnDrawCaptionFor2DBarcodesChanged)));
			CutUnusedSpaceProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 59576), typeof(bool), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(false, new System.Windows.PropertyChangedCallback(OnCutUnusedSpaceChanged)));
			DrawQuietZonesProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 63729), typeof(bool), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(true, new System.Windows.PropertyChangedCallback(OnDrawQuietZonesChanged)));
			NarrowBarWidthProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 60841), typeof(int), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(3, new System.Windows.PropertyChangedCallback(OnNarrowBarWidthChanged)));
			PreserveMinReadableSizeProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 60082), typeof(bool), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(true, new System.Windows.PropertyChangedCallback(OnPreserveMinReadableSizeChanged)));
			RenderingHintProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 57618), typeof(BarcodeTextRenderingHint), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(BarcodeTextRenderingHint.SystemDefault, new System.Windows.PropertyChangedCallback(OnRenderingHintChanged)));
			// Both resolutions default to 96, matching WPF device-independent units of 1/96 inch.
			ResolutionXProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 58196), typeof(float), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(96f, new System.Windows.PropertyChangedCallback(OnResolutionXChanged)));
			ResolutionYProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 63403), typeof(float), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(96f, new System.Windows.PropertyChangedCallback(OnResolutionYChanged)));
			SmoothingModeProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 60934), typeof(BarcodeSmoothingMode), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(BarcodeSmoothingMode.Default, new System.Windows.PropertyChangedCallback(OnSmoothingModeChanged)));
			SupplementValueProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 57421), typeof(string), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata("", new System.Windows.PropertyChangedCallback(OnSupplementValueChanged)));
			SymbologyProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 58615), typeof(SymbologyType), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(SymbologyType.Code128, new System.Windows.PropertyChangedCallback(OnSymbologyChanged)));
			// Only Value is registered with BindsTwoWayByDefault, so a binding on it without an
			// explicit Mode writes changes back to its source.
			ValueProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 61541), typeof(string), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata("", System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new System.Windows.PropertyChangedCallback(OnValueChanged)));
			WideToNarrowRatioProperty = System.Windows.DependencyProperty.Register(ResourceLookup.GetString("", 59041), typeof(int), typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(3, new System.Windows.PropertyChangedCallback(OnWideToNarrowRatioChanged)));
			// Makes WPF look up a theme style keyed by this type instead of the base Canvas style.
			System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BarcodeControl), new System.Windows.FrameworkPropertyMetadata(typeof(BarcodeControl)));
		}
		/// <summary>
		/// Initialize must run first because the AutoFitToControlSize setter reads barcode.Enabled.
		/// That setter only resets the image when the wrapper's current Enabled value differs from
		/// false.
		/// </summary>
		public BarcodeControl() {
			Initialize();
			AutoFitToControlSize = false;
		}
		/// <summary>
		/// Creates fresh wrapper and container objects and clears the cache, so the first render
		/// always regenerates the bitmap.
		/// </summary>
		private void Initialize() {
			barcode = new BarcodeWrapper();
			container = new BarcodeContainer();
			image = null;
		}
		/// <summary>
		/// Stored in the wrapper's Enabled flag instead of a field or dependency property, so it
		/// cannot be a binding target. EnsureImage passes it to the renderer.
		/// </summary>
		public bool AutoFitToControlSize {
			get {
				return barcode.Enabled;
			}
			// Comparing first avoids discarding the cached bitmap when the value does not change.
			set {
				bool _value = barcode.Enabled;
				if(_value != value) {
					barcode.Enabled = value;
					ResetImage();
				}
			}
		}
		/// <summary>
		/// Draws the cached bitmap stretched to the full render size. If the bitmap was made at the
		/// truncated integer size, the small fractional difference is covered by scaling.
		/// </summary>
		protected override void OnRender(System.Windows.Media.DrawingContext dc) {
			EnsureImage();
			dc.DrawImage(image, new System.Windows.Rect(0, 0, this.RenderSize.Width, this.RenderSize.Height));
		}
		/// <summary>
		/// The bitmap is rendered at a fixed pixel size, so any layout size change must discard it
		/// to avoid drawing a stretched old image.
		/// </summary>
		protected override void OnRenderSizeChanged(System.Windows.SizeChangedInfo sizeInfo) {
			base.OnRenderSizeChanged(sizeInfo);
			ResetImage();
		}
		/// <summary>
		/// Regenerates lazily, only when nothing is cached. Several property changes between two
		/// renders therefore cost one regeneration. The width and height are truncated to int, so a
		/// 120.7 by 40.2 size is requested as 120 by 40.
		/// </summary>
		private void EnsureImage() {
			if((image == null) && (this.RenderSize != System.Windows.Size.Empty)) {
				image = BarcodeImageRenderer.RenderBitmapSource(barcode, container, AutoFitToControlSize, (int)this.RenderSize.Width, (int)this.RenderSize.Height);
			}
		}
		/// <summary>
		/// Every state change in this class ends here. Clearing the cache alone would not repaint,
		/// and InvalidateVisual alone would redraw the old bitmap, so both steps are needed.
		/// </summary>
		private void ResetImage() {
			image = null;
			this.InvalidateVisual();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The key number part of the registration information.")]
		public string RegistrationKey {
			get {
				return (string)GetValue(RegistrationKeyProperty);
			}
			set {
				SetValue(RegistrationKeyProperty, value);
			}
		}
		/// <summary>
		/// WPF calls this for BarcodeControl instances, which is why the cast holds. Besides
		/// forwarding the key to the wrapper, it also assigns the new value back to the dependency
		/// property.
		/// </summary>
		private static void OnRegistrationKeyChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.RegistrationKey = (string)y.NewValue;
			_this.barcode.RegistrationKey = (string)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The name part of the registration information.")]
		public string RegistrationName {
			get {
				return (string)GetValue(RegistrationNameProperty);
			}
			set {
				SetValue(RegistrationNameProperty, value);
			}
		}
		/// <summary>
		/// Handles the name in the same way as the key callback: it writes the value back to the
		/// property, copies it into the wrapper and clears the cached image.
		/// </summary>
		private static void OnRegistrationNameChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.RegistrationName = (string)y.NewValue;
			_this.barcode.RegistrationName = (string)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("A value indicating whether checksum should be added to barcode.")]
		public bool AddChecksum {
			get {
				return (bool)GetValue(AddChecksumProperty);
			}
			set {
				SetValue(AddChecksumProperty, value);
			}
		}
		/// <summary>
		/// Forwards the flag as is. Whether the checksum appears is decided by the wrapper's
		/// rendering.
		/// </summary>
		private static void OnAddChecksumChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.AddChecksum = (bool)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("A value indicating whether checksum should be added to barcode caption.")]
		public bool AddChecksumToCaption {
			get {
				return (bool)GetValue(AddChecksumToCaptionProperty);
			}
			set {
				SetValue(AddChecksumToCaptionProperty, value);
			}
		}
		/// <summary>
		/// Affects only what the wrapper draws as caption text, but still forces a full bitmap
		/// regeneration.
		/// </summary>
		private static void OnAddChecksumToCaptionChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.AddChecksumToCaption = (bool)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("Additional barcode caption text to draw.")]
		public string AdditionalCaption {
			get {
				return (string)GetValue(AdditionalCaptionProperty);
			}
			set {
				SetValue(AdditionalCaptionProperty, value);
			}
		}
		/// <summary>
		/// An empty string is the registered default. It is passed through unchanged, and the
		/// wrapper decides whether anything is drawn.
		/// </summary>
		private static void OnAdditionalCaptionChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.AdditionalCaption = (string)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The additional barcode caption font.")]
		public BarcodeFont AdditionalCaptionFont {
			get {
				return WpfConverters.ToBarcodeFont(barcode.AdditionalCaptionFont);
			}
			set {
				barcode.AdditionalCaptionFont = WpfConverters.ToDrawingFont(value);
				ResetImage();
			}
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode additional caption position.")]
		public CaptionPosition AdditionalCaptionPosition {
			get {
				return (CaptionPosition)GetValue(AdditionalCaptionPositionProperty);
			}
			set {
				SetValue(AdditionalCaptionPositionProperty, value);
			}
		}
		/// <summary>
		/// Registered default is Above, the opposite of CaptionPosition's default of Below, so the
		/// two captions start on different sides.
		/// </summary>
		private static void OnAdditionalCaptionPositionChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.AdditionalCaptionPosition = (CaptionPosition)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode rotation angle.")]
		public RotationAngle Angle {
			get {
				return (RotationAngle)GetValue(AngleProperty);
			}
			set {
				SetValue(AngleProperty, value);
			}
		}
		/// <summary>
		/// The rotation is applied by the wrapper when rendering. The control's own layout size
		/// does not change, so a rotated barcode is drawn into the same rectangle.
		/// </summary>
		private static void OnAngleChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.Angle = (RotationAngle)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The color used to draw the barcode background.")]
		public System.Windows.Media.Color BackColor {
			get {
				return (System.Windows.Media.Color)GetValue(BackColorProperty);
			}
			set {
				SetValue(BackColorProperty, value);
			}
		}
		/// <summary>
		/// WPF Color values are converted to the drawing color type the wrapper uses before being
		/// stored. The registered default is White.
		/// </summary>
		private static void OnBackColorChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.BackColor = WpfConverters.ToDrawingColor((System.Windows.Media.Color)y.NewValue);
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The color used to draw the barcode bars and caption(s).")]
		public System.Windows.Media.Color ForeColor {
			get {
				return (System.Windows.Media.Color)GetValue(ForeColorProperty);
			}
			set {
				SetValue(ForeColorProperty, value);
			}
		}
		/// <summary>
		/// Uses the same conversion as BackColor. The registered default is Black.
		/// </summary>
		private static void OnForeColorChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.ForeColor = WpfConverters.ToDrawingColor((System.Windows.Media.Color)y.NewValue);
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The height of the barcode bars in pixels.")]
		public int BarHeight {
			get {
				return (int)GetValue(BarHeightProperty);
			}
			set {
				SetValue(BarHeightProperty, value);
			}
		}
		/// <summary>
		/// The int is copied unchanged. Because the default of 50 is not forwarded, the wrapper's
		/// own bar height is used until BarHeight is set to a different value.
		/// </summary>
		private static void OnBarHeightChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.BarHeight = (int)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("A value allowing to overwrite caption (by default this contains barcode value.")]
		public string Caption {
			get {
				return (string)GetValue(CaptionProperty);
			}
			set {
				SetValue(CaptionProperty, value);
			}
		}
		/// <summary>
		/// An empty caption is the registered default. Non-empty text replaces whatever caption the
		/// wrapper would otherwise draw.
		/// </summary>
		private static void OnCaptionChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.Caption = (string)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode caption font.")]
		public BarcodeFont CaptionFont {
			get {
				return WpfConverters.ToBarcodeFont(barcode.CaptionFont);
			}
			set {
				barcode.CaptionFont = WpfConverters.ToDrawingFont(value);
				ResetImage();
			}
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode caption position.")]
		public CaptionPosition CaptionPosition {
			get {
				return (CaptionPosition)GetValue(CaptionPositionProperty);
			}
			set {
				SetValue(CaptionPositionProperty, value);
			}
		}
		/// <summary>
		/// Controls where the primary caption is placed. The registered default is Below.
		/// </summary>
		private static void OnCaptionPositionChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.CaptionPosition = (CaptionPosition)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("A value indicating whether to draw the barcode encoded value.")]
		public bool DrawCaption {
			get {
				return (bool)GetValue(DrawCaptionProperty);
			}
			set {
				SetValue(DrawCaptionProperty, value);
			}
		}
		/// <summary>
		/// Defaults to false, so no caption is drawn unless this is turned on or the wrapper's own
		/// default differs.
		/// </summary>
		private static void OnDrawCaptionChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.DrawCaption = (bool)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("A value indicating whether to draw the caption for 2D barcodes.")]
		public bool DrawCaptionFor2DBarcodes {
			get {
				return (bool)GetValue(DrawCaptionFor2DBarcodesProperty);
			}
			set {
				SetValue(DrawCaptionFor2DBarcodesProperty, value);
			}
		}
		/// <summary>
		/// A separate switch from DrawCaption, passed to the wrapper for 2D symbologies.
		/// </summary>
		private static void OnDrawCaptionFor2DBarcodesChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.DrawCaptionFor2DBarcodes = (bool)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("")]
		public bool CutUnusedSpace {
			get {
				return (bool)GetValue(CutUnusedSpaceProperty);
			}
			set {
				SetValue(CutUnusedSpaceProperty, value);
			}
		}
		/// <summary>
		/// Forwarded as is. Its effect on the output size happens inside the wrapper.
		/// </summary>
		private static void OnCutUnusedSpaceChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.CutUnusedSpace = (bool)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("Draw quite zones if barcode symbology imply such zones.")]
		public bool DrawQuietZones {
			get {
				return (bool)GetValue(DrawQuietZonesProperty);
			}
			set {
				SetValue(DrawQuietZonesProperty, value);
			}
		}
		/// <summary>
		/// Defaults to true. The wrapper uses it only where the symbology defines such zones.
		/// </summary>
		private static void OnDrawQuietZonesChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.DrawQuietZones = (bool)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode image margins.")]
		public Margins Margins {
			get {
				return barcode.Margins;
			}
			set {
				if(!object.Equals(barcode.Margins, value)) {
					barcode.Margins = value;
					ResetImage();
				}
			}
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The width of the narrow bar in pixels.")]
		public int NarrowBarWidth {
			get {
				return (int)GetValue(NarrowBarWidthProperty);
			}
			set {
				SetValue(NarrowBarWidthProperty, value);
			}
		}
		/// <summary>
		/// The int is copied unchanged, in the same units as BarHeight.
		/// </summary>
		private static void OnNarrowBarWidthChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.NarrowBarWidth = (int)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode symbology specific options.")]
		public SymbologyOptions Options {
			get {
				return barcode.Options;
			}
			set {
				if(!object.ReferenceEquals(barcode.Options, value)) {
					barcode.Options = value;
					ResetImage();
				}
			}
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("")]
		public bool PreserveMinReadableSize {
			get {
				return (bool)GetValue(PreserveMinReadableSizeProperty);
			}
			set {
				SetValue(PreserveMinReadableSizeProperty, value);
			}
		}
		/// <summary>
		/// Forwarded as is. Interaction with FitInto and AutoFitToControlSize is handled by the
		/// wrapper.
		/// </summary>
		private static void OnPreserveMinReadableSizeChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.PreserveMinReadableSize = (bool)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode text rendering quality.")]
		public BarcodeTextRenderingHint RenderingHint {
			get {
				return (BarcodeTextRenderingHint)GetValue(RenderingHintProperty);
			}
			set {
				SetValue(RenderingHintProperty, value);
			}
		}
		/// <summary>
		/// The WPF-facing enum is converted to the wrapper's text rendering hint type before
		/// storing.
		/// </summary>
		private static void OnRenderingHintChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.RenderingHint = WpfConverters.ToTextRenderingHint((BarcodeTextRenderingHint)y.NewValue);
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("Horizontal resolution of barcode.")]
		public float ResolutionX {
			get {
				return (float)GetValue(ResolutionXProperty);
			}
			set {
				SetValue(ResolutionXProperty, value);
			}
		}
		/// <summary>
		/// Float resolution is forwarded unchanged. Because the 96 default is not pushed, the
		/// wrapper's own resolution applies until a different value is set.
		/// </summary>
		private static void OnResolutionXChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.ResolutionX = (float)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("Vertical resolution of barcode.")]
		public float ResolutionY {
			get {
				return (float)GetValue(ResolutionYProperty);
			}
			set {
				SetValue(ResolutionYProperty, value);
			}
		}
		/// <summary>
		/// Same handling as ResolutionX, for the vertical axis.
		/// </summary>
		private static void OnResolutionYChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.ResolutionY = (float)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode rendering quality.")]
		public BarcodeSmoothingMode SmoothingMode {
			get {
				return (BarcodeSmoothingMode)GetValue(SmoothingModeProperty);
			}
			set {
				SetValue(SmoothingModeProperty, value);
			}
		}
		/// <summary>
		/// The WPF-facing smoothing enum is converted to the wrapper's smoothing type before
		/// storing.
		/// </summary>
		private static void OnSmoothingModeChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.SmoothingMode = WpfConverters.ToSmoothingMode((BarcodeSmoothingMode)y.NewValue);
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The supplementary barcode value to encode (Used with EAN-13, ISBN and UPC-A barcodes).")]
		public string SupplementValue {
			get {
				return (string)GetValue(SupplementValueProperty);
			}
			set {
				SetValue(SupplementValueProperty, value);
			}
		}
		/// <summary>
		/// Copied into the wrapper as given. Whether it is valid for the current symbology is left
		/// to the wrapper.
		/// </summary>
		private static void OnSupplementValueChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.SupplementValue = (string)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode symbology type.")]
		public SymbologyType Symbology {
			get {
				return (SymbologyType)GetValue(SymbologyProperty);
			}
			set {
				SetValue(SymbologyProperty, value);
			}
		}
		/// <summary>
		/// Changing symbology keeps Value as it is. A value valid for Code128, the default, may not
		/// be valid for the new type, and ValueIsValid can check that beforehand.
		/// </summary>
		private static void OnSymbologyChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.Symbology = (SymbologyType)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The barcode value to encode.")]
		public string Value {
			get {
				return (string)GetValue(ValueProperty);
			}
			set {
				SetValue(ValueProperty, value);
			}
		}
		/// <summary>
		/// Runs on both direct sets and two-way bindings. The string is copied into the wrapper
		/// without validation.
		/// </summary>
		private static void OnValueChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.Value = (string)y.NewValue;
			_this.ResetImage();
		}
		[System.ComponentModel.Category("Barcode")]
		[System.ComponentModel.Description("The width of a wide bar relative to the narrow bar.")]
		public int WideToNarrowRatio {
			get {
				return (int)GetValue(WideToNarrowRatioProperty);
			}
			set {
				SetValue(WideToNarrowRatioProperty, value);
			}
		}
		/// <summary>
		/// The int is copied unchanged. Like the other metadata defaults, the 3 is not forwarded
		/// until a different value is set.
		/// </summary>
		private static void OnWideToNarrowRatioChanged(System.Windows.DependencyObject x, System.Windows.DependencyPropertyChangedEventArgs y) {
			BarcodeControl _this = (BarcodeControl)x;
			_this.barcode.WideToNarrowRatio = (int)y.NewValue;
			_this.ResetImage();
		}
		/// <summary>
		/// Writes the wrapper's barcode onto a page of the input PDF at the given position. It does
		/// not touch the cached bitmap because no setting changes.
		/// </summary>
		public void DrawToPDF(System.IO.Stream inputStream, int pageIndex, int x, int y, System.IO.Stream outputStream) {
			barcode.DrawToPDF(inputStream, pageIndex, x, y, outputStream);
		}
		/// <summary>
		/// File-path form of the same call, also without clearing the cache.
		/// </summary>
		public void DrawToPDF(string inputFile, int pageIndex, int x, int y, string outputFile) {
			barcode.DrawToPDF(inputFile, pageIndex, x, y, outputFile);
		}
		/// <summary>
		/// Each FitInto overload changes sizing inside the wrapper and then resets the image, so
		/// the control redraws with the new fit.
		/// </summary>
		public void FitInto(float width, float height, UnitOfMeasure unit) {
			barcode.FitInto(width, height, unit);
			ResetImage();
		}
		public void FitInto(int width, int height) {
			barcode.FitInto(width, height);
			ResetImage();
		}
		/// <summary>
		/// The WPF Size is converted to a drawing size before fitting, which uses the wrapper's
		/// default unit.
		/// </summary>
		public void FitInto(System.Windows.Size size) {
			barcode.FitInto(WpfConverters.ToDrawingSize(size));
			ResetImage();
		}
		/// <summary>
		/// Combines the size conversion with an explicit unit of measure.
		/// </summary>
		public void FitInto(System.Windows.Size size, UnitOfMeasure unit) {
			barcode.FitInto(WpfConverters.ToDrawingSize(size), unit);
			ResetImage();
		}
		/// <summary>
		/// A read-only query converted by the wrapper into the requested unit, so no image reset is
		/// needed.
		/// </summary>
		public float GetBarHeight(UnitOfMeasure unit) {
			return barcode.GetBarHeight(unit);
		}
		/// <summary>
		/// Returns the cached bitmap, rendering it first if needed. It can be null while the cache
		/// is empty and EnsureImage's size check does not pass.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapSource GetImage() {
			EnsureImage();
			return image;
		}
		/// <summary>
		/// All GetImageBytes variants encode from the wrapper's own settings, independently of the
		/// control's render size and cached bitmap.
		/// </summary>
		public byte[] GetImageBytes() {
			return barcode.GetImageBytes();
		}
		public byte[] GetImageBytesEMF() {
			return barcode.GetImageBytesEMF();
		}
		public byte[] GetImageBytesGIF() {
			return barcode.GetImageBytesGIF();
		}
		public byte[] GetImageBytesJPG() {
			return barcode.GetImageBytesJPG();
		}
		public byte[] GetImageBytesPNG() {
			return barcode.GetImageBytesPNG();
		}
		public byte[] GetImageBytesTIFF() {
			return barcode.GetImageBytesTIFF();
		}
		public byte[] GetImageBytesWMF() {
			return barcode.GetImageBytesWMF();
		}
		/// <summary>
		/// Each margin getter converts the wrapper's margin into the requested unit. All of these
		/// are read-only queries.
		/// </summary>
		public float GetMarginBottom(UnitOfMeasure unit) {
			return barcode.GetMarginBottom(unit);
		}
		public float GetMarginLeft(UnitOfMeasure unit) {
			return barcode.GetMarginLeft(unit);
		}
		public float GetMarginRight(UnitOfMeasure unit) {
			return barcode.GetMarginRight(unit);
		}
		public float GetMarginTop(UnitOfMeasure unit) {
			return barcode.GetMarginTop(unit);
		}
		/// <summary>
		/// Fills all four margins in one call, in the same unit as the single-side getters.
		/// </summary>
		public void GetMargins(out float left, out float top, out float right, out float bottom, UnitOfMeasure unit) {
			barcode.GetMargins(out left, out top, out right, out bottom, unit);
		}
		/// <summary>
		/// Minimal dimension queries come from the wrapper's current settings, so they change after
		/// Value, Symbology or bar widths change.
		/// </summary>
		public float GetMinimalHeight(UnitOfMeasure unit) {
			return barcode.GetMinimalHeight(unit);
		}
		/// <summary>
		/// The wrapper's drawing size is converted to a WPF Size.
		/// </summary>
		public System.Windows.Size GetMinimalSize() {
			return WpfConverters.ToWindowsSize(barcode.GetMinimalSize());
		}
		public float GetMinimalWidth(UnitOfMeasure unit) {
			return barcode.GetMinimalWidth(unit);
		}
		public float GetNarrowBarWidth(UnitOfMeasure unit) {
			return barcode.GetNarrowBarWidth(unit);
		}
		/// <summary>
		/// Takes the symbology as a parameter instead of using the current one, so restrictions can
		/// be checked before switching Symbology.
		/// </summary>
		public string GetValueRestrictions(SymbologyType symbology) {
			return barcode.GetValueRestrictions(symbology);
		}
		/// <summary>
		/// Undoes any FitInto scaling in the wrapper, then forces a redraw.
		/// </summary>
		public void RevertToNormalSize() {
			barcode.RevertToNormalSize();
			ResetImage();
		}
		/// <summary>
		/// The WPF-facing format enum is converted to the wrapper's image format. None of the
		/// SaveImage overloads use or clear the cached bitmap.
		/// </summary>
		public void SaveImage(System.IO.Stream stream, BarcodeImageFormat format) {
			barcode.SaveImage(stream, WpfConverters.ToImageFormat(format));
		}
		public void SaveImage(System.IO.Stream stream) {
			barcode.SaveImage(stream);
		}
		public void SaveImage(string fileName) {
			barcode.SaveImage(fileName);
		}
		/// <summary>
		/// The font setters change wrapper state that the CaptionFont and AdditionalCaptionFont
		/// properties read back, so they reset the image.
		/// </summary>
		public void SetAdditionalCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet) {
			barcode.SetAdditionalCaptionFont(familyName, size, bold, italic, underline, strikeout, gdiCharSet);
			ResetImage();
		}
		public void SetAdditionalCaptionFont(string familyName, int size) {
			barcode.SetAdditionalCaptionFont(familyName, size);
			ResetImage();
		}
		/// <summary>
		/// Sets the bar height in the given unit inside the wrapper. The BarHeight dependency
		/// property is not updated, so it can disagree with the wrapper afterwards.
		/// </summary>
		public void SetBarHeight(float height, UnitOfMeasure unit) {
			barcode.SetBarHeight(height, unit);
			ResetImage();
		}
		public void SetCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet) {
			barcode.SetCaptionFont(familyName, size, bold, italic, underline, strikeout, gdiCharSet);
			ResetImage();
		}
		public void SetCaptionFont(string familyName, int size) {
			barcode.SetCaptionFont(familyName, size);
			ResetImage();
		}
		/// <summary>
		/// Margins set here are read back through the Margins property, which returns the wrapper's
		/// object.
		/// </summary>
		public void SetMargins(float left, float top, float right, float bottom, UnitOfMeasure unit) {
			barcode.SetMargins(left, top, right, bottom, unit);
			ResetImage();
		}
		/// <summary>
		/// Like SetBarHeight, this changes only the wrapper, not the NarrowBarWidth dependency
		/// property.
		/// </summary>
		public void SetNarrowBarWidth(float width, UnitOfMeasure unit) {
			barcode.SetNarrowBarWidth(width, unit);
			ResetImage();
		}
		/// <summary>
		/// Checks the given string against the wrapper's current symbology without assigning it.
		/// </summary>
		public bool ValueIsValid(string value) {
			return barcode.ValueIsValid(value);
		}
		/// <summary>
		/// A query about SupplementValue rules for the current wrapper state. It does not change
		/// anything.
		/// </summary>
		public string GetSupplementaryValueRestrictions() {
			return barcode.GetSupplementaryValueRestrictions();
		}
	}
}
