using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using Bytescout.BarCode.Internal;
using CaptionPosition = Bytescout.BarCode.CaptionPosition;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Barcode UI control.
	/// </summary>
	[ToolboxItem(true)]
	public class BarcodeControl : UserControl, IBarcode, IBarCodeContainer
	{

		/// <summary>
		/// Barcode generator.
		/// </summary>
		private Barcode m_barcode = new Barcode();

		/// <summary>
		/// UI element horizontal alignment choice.
		/// </summary>
		private BarcodeHorizontalAlignment m_hAlign = BarcodeHorizontalAlignment.Center;

		/// <summary>
		/// UI element vertical alignment choice.
		/// </summary>
		private BarcodeVerticalAlignment m_vAlign = BarcodeVerticalAlignment.Middle;

		/// <summary>
		/// Auto fit barcode to Control Size choice.
		/// </summary>
		private bool m_AutoFitToControlSize = true;
		/// <summary>
		/// Background brush surrounding a barcode.
		/// </summary>
		private Brush m_brush;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Initializes a new instance of the <see cref="BarcodeControl"/> class.
		/// </summary>
		public BarcodeControl()
		{
			// The generator's margin and option change events are hooked before anything else, so
			// edits made through the Margins or Options objects also repaint the control and
			// re-check the current value.
			m_barcode.Margins.Changed += BarcodeChanged;
			m_barcode.Options.Changed += BarcodeChanged;

			InitializeComponent();

			// Double buffering keeps the control from flickering when it repaints on every resize
			// and property change.
			DoubleBuffered = true;
			// Auto-fit is on by default, so a new control stretches the barcode to its own size
			// rather than aligning it at minimal size.
			m_AutoFitToControlSize = true;
			
			// This brush paints the area around the barcode only when auto-fit is off. It is owned
			// by the control and released in Dispose.
			m_brush = new SolidBrush(Color.Beige);
		}

		#region Properties 

		/// <summary>
		/// Gets or sets the name part of the registration information.
		/// </summary>
		/// <value>The name part of the registration information.</value>
		[Category("Barcode")]
		[Description("The name part of the registration information.")]
		public string RegistrationName
		{			
			get
			{
				return m_barcode.RegistrationName;
			}
			set
			{
				m_barcode.RegistrationName = value;
				// Every setter that changes how the barcode looks calls Invalidate, so the next
				// OnPaint redraws it with the new setting.
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the key number part of the registration information.
		/// </summary>
		/// <value>The key number part of the registration information.</value>
		[Category("Barcode")]
		[Description("The key number part of the registration information.")]
		public string RegistrationKey
		{			
			get
			{
				return m_barcode.RegistrationKey;
			}
			set
			{
				m_barcode.RegistrationKey = value;
				Invalidate();
			}
		}

		#endregion

		#region Event handlers 

		/// <summary>
		/// Raises the Resize event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
		protected override void OnResize(EventArgs e)
		{
			// The base call comes first so that Resize event handlers still run. The control is
			// then invalidated because the barcode is sized or placed from Width and Height at
			// paint time.
			base.OnResize(e);
			Invalidate();
		}

		/// <summary>
		/// Custom paint routine.
		/// </summary>
		/// <param name="pe">
		/// Paint event.
		/// </param>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Module sizes are reset at the start of each paint, so every paint starts from the
			// same normal size and not from the size left by the last FitInto call.
			m_barcode.RevertToNormalSize();
			// The generator's resolution is taken from the paint surface, so pixel sizes such as
			// the minimal width and height match the device being drawn on.
			m_barcode.ResolutionX = pe.Graphics.DpiX;
			m_barcode.ResolutionY = pe.Graphics.DpiY;

			// With auto-fit on, the barcode is scaled to the control size and drawn at the origin.
			// With it off, the barcode keeps its minimal size and is placed by the alignment
			// settings.
			if (AutoFitToControlSize)
			{
				Size size = new Size(Width, Height);

				// The minimal sizes are cut to whole pixels by the int cast. For example, 120.7
				// becomes 120.
				int minWidth = (int)(m_barcode.GetMinimalWidth(UnitOfMeasure.Pixel));
				int minHeight = (int)(m_barcode.GetMinimalHeight(UnitOfMeasure.Pixel));

				// A width of zero or less always falls back to the minimal width. When
				// PreserveMinReadableSize is set, a narrower control also uses the minimal width.
				// For example, with Width 80 and minWidth 120, the barcode is fitted to 120
				// pixels, wider than the control.
				if (Width <= 0 || (m_barcode.PreserveMinReadableSize && Width < minWidth))
					size.Width = minWidth;
				// The same rule as for the width applies to the height, using the minimal height.
				if (Height <= 0 || (m_barcode.PreserveMinReadableSize && Height < minHeight))
					size.Height = minHeight;

				// FitInto changes the module sizes. That is why RevertToNormalSize runs at the top
				// of each paint.
				m_barcode.FitInto(size);

				Draw(pe.Graphics, new Point(0, 0));
			}
			else
			{
				// The minimal size is the barcode's unscaled size in pixels. CalculateDrawPosition
				// uses it to place the barcode inside Width and Height by the chosen alignment.
				Size minimalSize = m_barcode.GetMinimalSize();

				int x, y;

				Utils.CalculateDrawPosition(minimalSize, Width, Height, out x, out y, HorizontalAlignment, VerticalAlignment);

				// The background brush is painted before the barcode is drawn, so the barcode
				// stays on top of it.
				pe.Graphics.FillRectangle(m_brush, 0, 0, pe.ClipRectangle.Width, pe.ClipRectangle.Height);

				Draw(pe.Graphics, new Point(x, y));
			}
		}

		/// <summary>
		/// Barcode property has been changed.
		/// </summary>
		/// <param name="sender">The sender object (normally not used).</param>
		/// <param name="e">Not used.</param>
		protected void BarcodeChanged(object sender, EventArgs e)
		{
			// This handler runs for changes raised by the Margins and Options objects.
			Invalidate();
			// After such a change, a value the barcode no longer accepts is cleared to an empty
			// string. Setting Value invalidates the control again.
			if (!m_barcode.ValueIsValid(Value))
				Value = "";
		}
		#endregion

		#region Barcode properties 

		/// <summary>
		/// Gets or sets the additional barcode caption text to draw.
		/// </summary>
		/// <value>Additional caption text.</value>
		[Category("Barcode")]
		[Description("Additional barcode caption text to draw.")]
		public string AdditionalCaption
		{
			get
			{
				return m_barcode.AdditionalCaption;
			}
			set
			{
				m_barcode.AdditionalCaption = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether checksum should be added to barcode. 
		/// </summary>
		/// <value><c>true</c> value indicating whether checksum should be added to barcode; otherwise, <c>false</c>.</value>
		[Category("Barcode")]
		[Description("A value indicating whether checksum should be added to barcode.")]
		public bool AddChecksum
		{
			get
			{
				return m_barcode.AddChecksum;
			}
			set
			{
				m_barcode.AddChecksum = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether checksum should be added to barcode caption.
		/// </summary>
		/// <value><c>true</c> if checksum should be added to barcode caption; otherwise, <c>false</c>.</value>
		[Category("Barcode")]
		[Description("A value indicating whether checksum should be added to barcode caption.")]
		public bool AddChecksumToCaption
		{
			get
			{
				return m_barcode.AddChecksumToCaption;
			}
			set
			{
				m_barcode.AddChecksumToCaption = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a value allowing to overwrite caption (by default this contains barcode value).
		/// </summary>
		/// <value>Barcode caption text.</value>
		[Category("Barcode")]
		[Description("A value allowing to overwrite caption (by default this contains barcode value.")]
		[Browsable(true)]
		public string Caption
		{			
			get
			{
				return m_barcode.Caption;
			}
			set
			{
				m_barcode.Caption = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to draw the barcode encoded value.
		/// </summary>
		/// <value><c>true</c> if the barcode encoded value should be drawn; otherwise, <c>false</c>.</value>
		[Category("Barcode")]
		[Description("A value indicating whether to draw the barcode encoded value.")]
		public bool DrawCaption
		{
			
			get
			{
				return m_barcode.DrawCaption;
			}
			set
			{
				m_barcode.DrawCaption = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to draw the barcode encoded value for 2D barcodes.
		/// </summary>
		/// <value><c>true</c> if the barcode encoded value should be drawn; otherwise, <c>false</c>.</value>
		public bool DrawCaptionFor2DBarcodes
		{
			
			get
			{
				return m_barcode.DrawCaptionFor2DBarcodes;
			}
			set
			{
				// This setter does not call Invalidate, so the control shows the change only on
				// its next repaint.
				m_barcode.DrawCaptionFor2DBarcodes = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to draw quiet zones to the left and to the right of linear barcode.
		/// </summary>
		/// <value><c>true</c> if a quiet zone should be drawn; otherwise, <c>false</c>.</value>
		public bool DrawQuietZones
		{
			get
			{
				return m_barcode.DrawQuietZones;
			}
			set
			{
				// No Invalidate is called here either, so the control shows the change only on its
				// next repaint.
				m_barcode.DrawQuietZones = value;
			}
		}


		/// <summary>
		/// Gets or sets the barcode symbology type.
		/// </summary>
		/// <value>Barcode symbology type.</value>
		[Category("Barcode")]
		[Description("The barcode symbology type.")]
		public SymbologyType Symbology 
		{
			get
			{
				return m_barcode.Symbology;
			}
			set
			{
				m_barcode.Symbology = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the barcode symbology specific options.
		/// </summary>
		/// <value>Symbology specific options.</value>
		[Category("Barcode")]
		[Description("The barcode symbology specific options.")]
		public SymbologyOptions Options
		{
			get
			{
				return m_barcode.Options;
			}
			set
			{
				// The new options object is hooked to BarcodeChanged, so edits made on it later
				// repaint the control and re-check the value.
				m_barcode.Options = value;
				m_barcode.Options.Changed += BarcodeChanged;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the barcode value to encode.
		/// </summary>
		/// <value>Barcode value to encode.</value>
		[Category("Barcode")]
		[Description("The barcode value to encode.")]
		public string Value 
		{
			get
			{
				return m_barcode.Value;
			}
			set
			{
				// The value goes to the generator as given. ValueIsValid is not checked here, only
				// in BarcodeChanged.
				m_barcode.Value = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the supplementary barcode value to encode (Used with EAN-13, ISBN and UPC-A barcodes).
		/// </summary>
		/// <value>Barcode supplementary barcode value.</value>
		[Category("Barcode")]
		[Description("The supplementary barcode value to encode (Used with EAN-13, ISBN and UPC-A barcodes).")]
		public string SupplementValue 
		{
			get
			{
				return m_barcode.SupplementValue;
			}
			set
			{
				m_barcode.SupplementValue = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the additional barcode caption font.
		/// </summary>
		/// <value>Additional caption font.</value>
		[Category("Barcode")]
		[Description("The additional barcode caption font.")]
		public Font AdditionalCaptionFont
		{			
			get
			{
				return m_barcode.AdditionalCaptionFont;
			}
			set
			{
				m_barcode.AdditionalCaptionFont = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the height of the barcode bars in pixels.
		/// </summary>
		/// <value>Height of barcode bars in pixels.</value>
		[Category("Barcode")]
		[Description("The height of the barcode bars in pixels.")]
		public int BarHeight
		{			
			get
			{
				return m_barcode.BarHeight;
			}
			set
			{
				m_barcode.BarHeight = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the barcode caption font.
		/// </summary>
		/// <value>Caption font.</value>
		[Category("Barcode")]
		[Description("The barcode caption font.")]
		public Font CaptionFont
		{			
			get
			{
				return m_barcode.CaptionFont;
			}
			set
			{
				m_barcode.CaptionFont = value;
				Invalidate();
			}
		}

		
		/// <summary>
		/// Gets or sets the width of the narrow bar in pixels.
		/// </summary>
		/// <value>Width of the narrow bar in pixels.</value>
		[Category("Barcode")]
		[Description("The width of the narrow bar in pixels.")]
		public int NarrowBarWidth
		{			
			get
			{
				return m_barcode.NarrowBarWidth;
			}
			set
			{
				m_barcode.NarrowBarWidth = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the width of a wide bar relative to the narrow bar.
		/// </summary>
		/// <value>The width of a wide bar relative to the narrow bar.</value>
		[Category("Barcode")]
		[Description("The width of a wide bar relative to the narrow bar.")]
		public int WideToNarrowRatio
		{			
			get
			{
				return m_barcode.WideToNarrowRatio;
			}
			set
			{
				m_barcode.WideToNarrowRatio = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the barcode additional caption position.
		/// </summary>
		/// <value>The barcode additional caption position.</value>
		[Category("Barcode")]
		[Description("The barcode additional caption position.")]
		public CaptionPosition AdditionalCaptionPosition
		{			
			get
			{
				return m_barcode.AdditionalCaptionPosition;
			}
			set
			{
				m_barcode.AdditionalCaptionPosition = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the barcode rotation angle.
		/// </summary>
		/// <value>Barcode rotation angle.</value>
		[Category("Barcode")]
		[Description("The barcode rotation angle.")]
		public RotationAngle Angle
		{			
			get
			{
				return m_barcode.Angle;
			}
			set
			{
				m_barcode.Angle = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Should this barcode produce monochrome images.
		/// </summary>
		/// <value>
		/// <c>true</c> if this barcode is produce monochrome images; otherwise, <c>false</c>.	
		/// </value>
		[DefaultValue(false)]
		public bool ProduceMonochromeImages
		{
			get { return m_barcode.ProduceMonochromeImages; }
			// This passes through to the generator without repainting. It applies to the images
			// the generator produces.
			set { m_barcode.ProduceMonochromeImages = value; }
		}

		/// <summary>
		/// Gets or sets the color used to draw the barcode background.
		/// </summary>
		/// <value>Barcode background color.</value>
		[Category("Barcode")]
		[Description("The color used to draw the barcode background.")]
		public override Color BackColor
		{
			get
			{
				// BackColor is kept by the generator, not by the Control base class, so image
				// exports and drawing use this color.
				return m_barcode.BackColor;
			}
			set
			{
				m_barcode.BackColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets the barcode caption position.
		/// </summary>
		/// <value>Barcode caption position.</value>
		[Category("Barcode")]
		[Description("The barcode caption position.")]
		public CaptionPosition CaptionPosition
		{
			get
			{
				return m_barcode.CaptionPosition;
			}
			set
			{
				m_barcode.CaptionPosition = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw the barcode bars and caption(s).
		/// </summary>
		/// <value>Barcode bar and caption color.</value>
		[Category("Barcode")]
		[Description("The color used to draw the barcode bars and caption(s).")]
		public override Color ForeColor
		{
			get
			{
				// ForeColor is kept by the generator for the bars and captions, not by the Control
				// base class.
				return m_barcode.ForeColor;
			}
			set
			{
				m_barcode.ForeColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the barcode image margins.
		/// </summary>
		/// <value>Image margins.</value>
		[Category("Barcode")]
		[Description("The barcode image margins.")]
		public Margins Margins
		{
			get
			{
				return m_barcode.Margins;
			}
			set
			{
				m_barcode.Margins = value;
				// The new margins object is hooked to BarcodeChanged, so edits made on it later
				// repaint the control.
				m_barcode.Margins.Changed += BarcodeChanged;
				Invalidate();
			}
		}		

		/// <summary>
		/// Gets or sets the barcode rendering quality.
		/// </summary>
		/// <value>Barcode rendering quality.</value>
		[Category("Barcode")]
		[Description("The barcode rendering quality.")]
		public SmoothingMode SmoothingMode
		{			
			get
			{
				return m_barcode.SmoothingMode;
			}
			set
			{
				m_barcode.SmoothingMode = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Sets the barcode rendering quality using the <c>Boolean</c> value indicating Anti-Alias value.
		/// </summary>
		/// <param name="antiAlias">A value indicating whether Anti-Alias should be used to render the barcode.</param>
		public void SetSmoothingMode(bool antiAlias)
		{
			// This setter calls no Invalidate, unlike the SmoothingMode property setter.
			m_barcode.SetSmoothingMode(antiAlias);
		}

		/// <summary>
		/// Gets or sets the barcode text rendering quality.
		/// </summary>
		/// <value>Barcode text rendering quality.</value>
		[Category("Barcode")]
		[Description("The barcode text rendering quality.")]
		public System.Drawing.Text.TextRenderingHint RenderingHint
		{
			get
			{
				return m_barcode.RenderingHint;
			}
			set
			{
				m_barcode.RenderingHint = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the X resolution in DPI which will be used.
		/// </summary>
		/// <value>X resolution in DPI.</value>
		public float ResolutionX
		{
			get { return m_barcode.ResolutionX; }
			// OnPaint sets this from the paint surface's DpiX on every paint, so a value set here
			// holds only until the next paint.
			set { m_barcode.ResolutionX = value; }
		}
		
		/// <summary>
		/// Gets or sets the Y resolution in DPI which will be used.
		/// </summary>
		/// <value>Y resolution in DPI.</value>
		public float ResolutionY
		{
			get { return m_barcode.ResolutionY; }
			// OnPaint sets this from the paint surface's DpiY on every paint, so a value set here
			// holds only until the next paint.
			set { m_barcode.ResolutionY = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of the barcode within the container.
		/// </summary>
		/// <value>Horizontal barcode alignment.</value>
		[Category("Barcode")]
		[Description("The horizontal alignment of the barcode within the container.")]
		public BarcodeHorizontalAlignment HorizontalAlignment
		{
			// Alignment is used by OnPaint only when AutoFitToControlSize is false.
			get { return m_hAlign; }
			set
			{
				m_hAlign = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment of the barcode within the container.
		/// </summary>
		/// <value>Vertical barcode alignment.</value>
		[Category("Barcode")]
		[Description("The vertical alignment of the barcode within the container.")]
		public BarcodeVerticalAlignment VerticalAlignment
		{
			get { return m_vAlign; }
			set
			{
				m_vAlign = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets the minimal size necessary to hold the barcode without breaking it's legibility.
		/// </summary>
		/// <returns>A <see cref="Size"/> instance representing minimal barcode size in pixels.</returns>
		public Size GetMinimalSize()
		{
			return m_barcode.GetMinimalSize();
		}

		/// <summary>
		/// <c>true</c> value indicates whether the resulting image should be cut to center the barcode in it and remove unused space.
		/// Otherwise, <c>false</c>.
		/// </summary>
		public bool CutUnusedSpace 
		{			
			get
			{
				return m_barcode.CutUnusedSpace;
			}
			set
			{
				// This is not followed by Invalidate, so the control shows the change only on its
				// next repaint.
				m_barcode.CutUnusedSpace = value;
			}
		}

		/// <summary>
		/// <c>true</c> value indicates whether to change the size of barcode control to preserve minimal readable barcode size.
		/// Otherwise, <c>false</c>.
		/// </summary>
		public bool PreserveMinReadableSize 
		{			
			get
			{
				return m_barcode.PreserveMinReadableSize;
			}
			set
			{
				// OnPaint reads this flag when auto-fit is on. It decides whether the control size
				// may be raised to the minimal readable size.
				m_barcode.PreserveMinReadableSize = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this barcode control should be automatically resized
		/// along with any changes to control size.
		/// </summary>
		/// <value>
		/// <c>true</c> if this barcode control should be automatically resized; otherwise, <c>false</c>.
		/// </value>
		public bool AutoFitToControlSize
		{
			get
			{
				return m_AutoFitToControlSize;
			}
			set
			{
				m_AutoFitToControlSize = value;
				Invalidate();
			}
		}

		
		/// <summary>
		/// Gets the version of the Barcode SDK.
		/// </summary>
		/// <value>The version.</value>
		public string Version
		{ 
			get
			{
				// This returns the version of the assembly that contains this control.
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}
		#endregion
		#region Barcode methods 

		/// <summary>
		/// Fits barcode module sizes so the barcode will fit into the size specified.
		/// </summary>
		/// <param name="size">Size in pixels to fit into.</param>
		public void FitInto(Size size)
		{
			// Fitting changes module sizes only until the next OnPaint, which calls
			// RevertToNormalSize first. Call it before exports, not to change what the control
			// shows.
			m_barcode.FitInto(size);
		}

		/// <summary>
		/// Fits barcode module sizes so the barcode will fit into the size specified.
		/// </summary>
		/// <param name="width">The size width in pixels to fit into.</param>
		/// <param name="height">The size height in pixels to fit into.</param>
		public void FitInto(int width, int height)
		{
			m_barcode.FitInto(width, height);
		}
		
		/// <summary>
		/// Fits barcode module sizes so the barcode will fit into the size specified using unit of measure.
		/// </summary>
		/// <param name="size">Destination size in UnitOfMeasure.</param>
		/// <param name="unit">Unit of measure.</param>
		public void FitInto(SizeF size, UnitOfMeasure unit)
		{
			m_barcode.FitInto(size, unit);
		}

		/// <summary>
		/// Fits barcode module sizes so the barcode will fit into the size specified using unit of measure.
		/// </summary>
		/// <param name="width">Destination width in UnitOfMeasure.</param>
		/// <param name="height">Destination height in UnitOfMeasure.</param>
		/// <param name="unit">Unit of measure.</param>
		public void FitInto(float width, float height, UnitOfMeasure unit)
		{
			m_barcode.FitInto(width, height, unit);
		}

		/// <summary>
		/// Reverts barcode module sizes to normal.
		/// </summary>
		public void RevertToNormalSize()
		{
			// OnPaint also calls this at the start of every paint.
			m_barcode.RevertToNormalSize();
		}

		/// <summary>
		/// Draws the barcode into the supplied graphics surface <see cref="Graphics"/> at
		/// the specified position.
		/// </summary>
		/// <param name="graphics">Graphics surface to draw into.</param>
		/// <param name="position">Barcode position <see cref="Point"/> in graphics space.</param>
		public void Draw(System.Drawing.Graphics graphics, Point position)
		{
			m_barcode.Draw(graphics, position);
		}

		/// <summary>
		/// Draws the barcode on a device context (HDC) based on the specified position.
		/// </summary>
		/// <param name="hdc">Handle to device context <see cref="System.IntPtr"/> where barcode should be drawn.</param>
		/// <param name="left">Barcode left position in pixels.</param>
		/// <param name="top">Barcode top position in pixels.</param>
		public void DrawHDC(long hdc, int left, int top)
		{		
			m_barcode.DrawHDC(hdc, left, top);
		}

		/// <summary>
		/// Draws the barcode on a device context (HDC) based on the specified position.
		/// </summary>
		/// <param name="hdc">Handle to device context where barcode should be drawn.</param>
		/// <param name="left">Barcode left position in pixels.</param>
		/// <param name="top">Barcode top position in pixels.</param>
		public void DrawHDC(int hdc, int left, int top)
		{
			// The int handle is widened to long so that both overloads reach the same generator
			// call.
			m_barcode.DrawHDC((long)hdc, left, top);
		}
		
		/// <summary>
		/// Gets an instance of <see cref="Image"/> representing the current barcode.
		/// </summary>
		/// <returns>Barcode image.</returns>
		public Image GetImage()
		{
			// The image reflects the generator's current module sizes, which the last paint may
			// have fitted to the control.
			return m_barcode.GetImage();
		}

		/// <summary>
		/// Saves the barcode image to a file using ImageFormat.Png format.
		/// </summary>
        /// <param name="fileName">A string value that contains the file path or name of image file where to save the barcode.</param>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in fileName argument.</exception>
		public void SaveImage(string fileName)
		{
			m_barcode.SaveImage(fileName);
		}

		/// <summary>
		/// Saves the barcode image to a file using specified ImageFormat format.
		/// </summary>
        /// <param name="fileName">A string value that contains the file path or name of image file where to save the barcode.</param>
        /// <param name="imageFormat">An <see cref="T:System.Drawing.Imaging.ImageFormat" /> object that specifies the format of the barcode image to save.</param>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in fileName argument.</exception>
		public void SaveImage(string fileName, System.Drawing.Imaging.ImageFormat imageFormat)
		{
			m_barcode.SaveImage(fileName, imageFormat);			
		}

		/// <summary>
		/// Saves the barcode image to a stream using ImageFormat.Png format.
		/// </summary>
        /// <param name="stream">Stream to which you want to save the barcode.</param>
		public void SaveImage(System.IO.Stream stream)
		{
			m_barcode.SaveImage(stream);
		}

		/// <summary>
		/// Saves the barcode image to a stream using specified ImageFormat format.
		/// </summary>
        /// <param name="stream">Stream to which you want to save the barcode.</param>
        /// <param name="format">An <see cref="ImageFormat"/> object that specifies the format of the barcode image to save.</param>
		public void SaveImage(System.IO.Stream stream, System.Drawing.Imaging.ImageFormat format)
		{
			m_barcode.SaveImage(stream, format);
		}

		/// <summary>
		/// Returns barcode image in BMP format.
		/// </summary>
		/// <returns>Barcode image.</returns>
		public byte[] GetImageBytes()
		{
			return m_barcode.GetImageBytes();
		}

		/// <summary>
		/// Returns barcode image in EMF format.
		/// </summary>
		/// <returns>Barcode image.</returns>
		public byte[] GetImageBytesEMF()
		{
			return m_barcode.GetImageBytesEMF();
		}
		
		/// <summary>
		/// Returns barcode image in WMF format.
		/// </summary>
		/// <returns>Barcode image.</returns>
		public byte[] GetImageBytesWMF()
		{
			return m_barcode.GetImageBytesWMF();
		}		
		
		/// <summary>
		/// Returns barcode image in PNG format.
		/// </summary>
		/// <returns>Barcode image.</returns>
		public byte[] GetImageBytesPNG()
		{
			return m_barcode.GetImageBytesPNG();
		}
		
		/// <summary>
		/// Returns barcode image in GIF format.
		/// </summary>
		/// <returns>Barcode image.</returns>
		public byte[] GetImageBytesGIF()
		{
			return m_barcode.GetImageBytesGIF();
		}

		/// <summary>
		/// Returns barcode image in TIFF format.
		/// </summary>
		/// <returns>Barcode image.</returns>
		public byte[] GetImageBytesTIFF()
		{
			return m_barcode.GetImageBytesTIFF();
		}
	
		/// <summary>
		/// Returns barcode image in JPG format.
		/// </summary>
		/// <returns>Barcode image.</returns>
		public byte[] GetImageBytesJPG()
		{
			return m_barcode.GetImageBytesJPG();
		}
		
		/// <summary>
		/// Gets a <c>Boolean</c> value indicating whether the specified barcode value is valid according to symbology specification.
		/// </summary>
		/// <param name="value">Barcode value in question.</param>
		/// <returns>
		/// <c>true</c> if the specified value is valid according to symbology specification.
		/// </returns>
		public bool ValueIsValid(string value)
		{
			return m_barcode.ValueIsValid(value);
		}

		/// <summary>
		/// Gets a <c>Boolean</c> value indicating whether the specified barcode value is valid according to symbology specification.
		/// </summary>
		/// <param name="value">Barcode value in question.</param>
		/// <param name="checksumIsMandatory"><c>true</c> value indicates that checksum characher should be present.</param>
		/// <returns>
		/// <c>true</c> if the specified value is valid according to symbology specification.
		/// </returns>
		public bool ValueIsValid(string value, bool checksumIsMandatory)
		{
			return m_barcode.ValueIsValid(value, checksumIsMandatory);
		}

		/// <summary>
		/// Gets a <c>Boolean</c> value indicating whether the specified barcode value is valid according to GS1-128 symbility rules.
		/// </summary>
		/// <param name="value">Barcode value in question.</param>
		/// <returns>
		/// <c>true</c> if the specified value is valid according to symbology specification.
		/// </returns>
		public bool ValueIsValidGS1(string value)
		{
			return m_barcode.ValueIsValidGS1(value);
		}

		/// <summary>
		/// Gets the barcode value restrictions according to symbology.
		/// </summary>
		/// <param name="symbology">Symbology type.</param>
		/// <returns>Symbology restirctions.</returns>
		public string GetValueRestrictions(SymbologyType symbology)
		{
			// A separate barcode of the requested symbology is built, so the control's own
			// settings and value are left unchanged.
			Barcode barcode = new Barcode(symbology);
			return barcode.GetValueRestrictions(symbology);
		}
		
		public string GetSupplementaryValueRestrictions()
		{
			// A fresh barcode with default settings is used, so the restrictions do not depend on
			// this control's symbology.
			Barcode tempBarcode = new Barcode();
			return tempBarcode.GetSupplementaryValueRestrictions();
		}

		#endregion 

		#region IBarcode methods 

		/// <summary>
		/// Sets barcode image margins.
		/// </summary>
		/// <param name="left">Left margin.</param>
		/// <param name="top">Top margin.</param>
		/// <param name="right">Right margin.</param>
		/// <param name="bottom">Bottom margin.</param>
		/// <param name="unit">Unit of measure.</param>
		public void SetMargins(float left, float top, float right, float bottom, UnitOfMeasure unit)
		{
			m_barcode.SetMargins(left, top, right, bottom, unit);
		}

		/// <summary>
		/// Gets barcode image margins.
		/// </summary>
		/// <param name="left">Left image margin.</param>
		/// <param name="top">Top image margin.</param>
		/// <param name="right">Right image margin.</param>
		/// <param name="bottom">Bottom image margin.</param>
		/// <param name="unit">Unit of measure.</param>
		public void GetMargins(out float left, out float top, out float right, out float bottom, UnitOfMeasure unit)
		{
			m_barcode.GetMargins(out left, out top, out right, out bottom, unit);
		}

		/// <summary>
		/// Gets left image margin.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>Left image margin.</returns>
		public float GetMarginLeft(UnitOfMeasure unit)
		{
			return m_barcode.GetMarginLeft(unit);
		}

		/// <summary>
		/// Gets top image margin.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>Top image margin.</returns>
		public float GetMarginTop(UnitOfMeasure unit)
		{
			return m_barcode.GetMarginTop(unit);
		}

		/// <summary>
		/// Gets right image margin.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>Right image margin.</returns>
		public float GetMarginRight(UnitOfMeasure unit)
		{
			return m_barcode.GetMarginRight(unit);
		}

		/// <summary>
		/// Gets bottom image margin.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>Bottom image margin.</returns>
		public float GetMarginBottom(UnitOfMeasure unit)
		{
			return m_barcode.GetMarginBottom(unit);
		}

		/// <summary>
		/// Sets barcode bar height.
		/// </summary>
		/// <param name="height">Height to set.</param>
		/// <param name="unit">Unit of measure.</param>
		public void SetBarHeight(float height, UnitOfMeasure unit)
		{
			m_barcode.SetBarHeight(height, unit);
		}

		/// <summary>
		/// Gets barcode bar height.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>Height of the barcode bars.</returns>
		public float GetBarHeight(UnitOfMeasure unit)
		{
			return m_barcode.GetBarHeight(unit);
		}

		/// <summary>
		/// Sets the width of a narrow bar.
		/// </summary>
		/// <param name="width">Narrow bar width value to set.</param>
		/// <param name="unit">Unit of measure.</param>
		public void SetNarrowBarWidth(float width, UnitOfMeasure unit)
		{
			m_barcode.SetNarrowBarWidth(width, unit);
		}

		/// <summary>
		/// Gets the width of a narrow bar.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>Narrow bar width.</returns>
		public float GetNarrowBarWidth(UnitOfMeasure unit)
		{
			return m_barcode.GetNarrowBarWidth(unit);
		}

		/// <summary>
		/// Gets the minimal size.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>The minimal size.</returns>
		public SizeF GetMinimalSize(UnitOfMeasure unit)
		{
			return m_barcode.GetMinimalSize(unit);
		}

		/// <summary>
		/// Gets the minimal width.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>The minimal width.</returns>
		public float GetMinimalWidth(UnitOfMeasure unit)
		{
			return m_barcode.GetMinimalWidth(unit);
		}

		/// <summary>
		/// Gets the minimal height.
		/// </summary>
		/// <param name="unit">Unit of measure.</param>
		/// <returns>The minimal height.</returns>
		public float GetMinimalHeight(UnitOfMeasure unit)
		{
			return m_barcode.GetMinimalHeight(unit);
		}

		/// <summary>
		/// Draws the barcode into the supplied graphics surface <see cref="Graphics"/> at
		/// the specified position.
		/// </summary>
		/// <param name="graphics">Graphics surface which should be drawn into.</param>
		/// <param name="left">Left position of the barcode.</param>
		/// <param name="top">Top position of the barcode.</param>
		/// <param name="unit">Unit of measure.</param>
		public void Draw(System.Drawing.Graphics graphics, float left, float top, UnitOfMeasure unit)
		{
			m_barcode.Draw(graphics, left, top, unit);
		}

		/// <summary>
		/// Draws the barcode on a device context (HDC) based on the specified position.
		/// </summary>
		/// <param name="hdc">Handle to device context where barcode should be drawn.</param>
		/// <param name="left">Barcode left position value.</param>
		/// <param name="top">Barcode top position value.</param>
		/// <param name="unit">Unit of measure.</param>
		public void DrawHDC(long hdc, float left, float top, UnitOfMeasure unit)
		{
			m_barcode.DrawHDC(hdc, left, top, unit);
		}
	
		/// <summary>
		/// Sets barcode caption font.
		/// </summary>
		/// <param name="familyName">Font family name.</param>
		/// <param name="size">Font size.</param>
		public void SetCaptionFont(string familyName, int size)
		{
			m_barcode.SetCaptionFont(familyName, size);
		}

		/// <summary>
		/// Sets barcode caption font.
		/// </summary>
		/// <param name="familyName">Font family name.</param>
		/// <param name="size">Font size.</param>
		/// <param name="bold">Use bold font style.</param>
		/// <param name="italic">Use italic font style.</param>
		/// <param name="underline">Use underline font style.</param>
		/// <param name="strikeout">Use strikeout font style.</param>
		/// <param name="gdiCharSet">System.Drawing.Font GdiCharSet property value.</param>
		public void SetCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet)
		{
			m_barcode.SetCaptionFont(familyName, size, bold, italic, underline, strikeout, gdiCharSet);
		}

		/// <summary>
		/// Sets barcode additional caption font.
		/// </summary>
		/// <param name="familyName">Font family name.</param>
		/// <param name="size">Font size.</param>
		public void SetAdditionalCaptionFont(string familyName, int size)
		{
			m_barcode.SetAdditionalCaptionFont(familyName, size);
		}

		/// <summary>
		/// Sets barcode additional caption font.
		/// </summary>
		/// <param name="familyName">Font family name.</param>
		/// <param name="size">Font size.</param>
		/// <param name="bold">Use bold font style.</param>
		/// <param name="italic">Use italic font style.</param>
		/// <param name="underline">Use underline font style.</param>
		/// <param name="strikeout">Use strikeout font style.</param>
		/// <param name="gdiCharSet">System.Drawing.Font GdiCharSet property value.</param>
		public void SetAdditionalCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet)
		{
			m_barcode.SetAdditionalCaptionFont(familyName, size, bold, italic, underline, strikeout, gdiCharSet);
		}

		/// <summary>
		/// Gets dimensions of the first PDF page in file.
		/// </summary>
        /// <param name="inputFile">A string value that contains path to PDF file.</param>
		/// <returns>A <c>Size</c> structure value that contains dimensions of the first page in file.</returns>
        /// <exception cref="BarcodeException">Occurs when Barcode SDK fails to obtain necessary file parameters.</exception>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in inputFile argument.</exception>
		/// <exception cref="System.IO.FileNotFoundException">Occurs when specified file is not found.</exception>
		public Size GetPDFDimensions(string inputFile)
		{
			return m_barcode.GetPDFDimensions(inputFile);
		}

		/// <summary>
		/// Gets dimensions of the first PDF page in the supplied input stream.
		/// </summary>
        /// <param name="inputStream">Input PDF stream.</param>
		/// <returns>A <c>Size</c> structure value that contains dimensions of the first page in file.</returns>
        /// <exception cref="BarcodeException">Occurs when Barcode SDK fails to obtain necessary stream parameters.</exception>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used as inputStream argument.</exception>
        public Size GetPDFDimensions(System.IO.Stream inputStream)
		{
			return m_barcode.GetPDFDimensions(inputStream);
		}
		
		/// <summary>
		/// Draws the barcode into existing PDF file at the specified position and saves it as another PDF file.
		/// Generates new PDF file if provided source PDF file is blank.
        /// Throws FileNotFoundException exception only if specified input file is not found and it is not an output file.
		/// </summary>
        /// <param name="inputFile">A string value that contains path to PDF file that should be used as background. Can be blank in which case a new PDF page will be created.</param>
		/// <param name="pageIndex">Zero based page index to which barcode should be added if multiple pages present in source PDF. Otherwise – set to 0.</param>
		/// <param name="x">X position of the barcode in PDF document.</param>
		/// <param name="y">Y position of the barcode in PDF document.</param>
        /// <param name="outputFile">A string value that contains resulting PDF file path.</param>
        /// <exception cref="BarcodeException">Occurs when Barcode SDK fails to add barcode to PDF file.</exception>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in inputFile or outputFile argument.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Page index is negative or beyond the total number of document pages.</exception>
        /// <exception cref="System.IO.FileNotFoundException">Occurs when specified input file is not found.</exception>
		public void DrawToPDF(string inputFile, int pageIndex, int x, int y, string outputFile)
		{
			m_barcode.DrawToPDF(inputFile, pageIndex, x, y, outputFile);
		}

		/// <summary>
		/// Draws the barcode into existing PDF file stream at the specified position and saves it to specified output stream as PDF file.
		/// </summary>
        /// <param name="inputStream">Input stream of PDF file that should be used as background.</param>
        /// <param name="pageIndex">Zero based page index to which barcode should be added if multiple pages present in source PDF stream. Otherwise – set to 0.</param>
		/// <param name="x">X position of the barcode in PDF document.</param>
		/// <param name="y">Y position of the barcode in PDF document.</param>
		/// <param name="outputStream">Resulting PDF file stream.</param>
        /// <exception cref="BarcodeException">Occurs when Barcode SDK fails to add barcode to PDF file.</exception>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in inputStream or outputStream argument.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Page index is negative or beyond the total number of document pages.</exception>
        public void DrawToPDF(System.IO.Stream inputStream, int pageIndex, int x, int y, System.IO.Stream outputStream)
		{
			m_barcode.DrawToPDF(inputStream, pageIndex, x, y, outputStream);
		}

		/// <summary>
		/// Generates a new PDF page of specified size in millimeters, draws barcode at the specified position on it and
		/// saves resulting PDF into specified file.
		/// </summary>
        /// <param name="fileName">A string value that contains path to create PDF file.</param>
        /// <param name="pageWidth">Width of page in millimeters.</param>
        /// <param name="pageHeight">Height of page in millimeters.</param>
        /// <param name="barcodeX">X position of barcode on page in millimeters.</param>
        /// <param name="barcodeY">Y position of barcode on page in millimeters.</param>
        /// <exception cref="BarcodeException">Occurs when Barcode SDK fails to create new PDF file.</exception>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in fileName argument.</exception>
        public void DrawToNewPDF(string fileName, int pageWidth, int pageHeight, int barcodeX, int barcodeY)
		{
			m_barcode.DrawToNewPDF(fileName, pageWidth, pageHeight, barcodeX, barcodeY);
		}
		
		/// <summary>
		/// Generates a new PDF page of specified size in millimeters with barcode in the middle.
		/// </summary>
        /// <param name="fileName">A string value that contains path to create PDF file</param>
        /// <exception cref="BarcodeException">Occurs when Barcode SDK fails to create new PDF file.</exception>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in fileName argument.</exception>
        public void DrawToNewPDF(string fileName)
		{
			m_barcode.DrawToNewPDF(fileName);
		}

		/// <summary>
		/// Draws specified images into existing PDF file on the specified page and saves resulting PDF file.
		/// </summary>
        /// <param name="inputFile">Input PDF file. Can be blank in which case a new PDF page will be created.</param>
        /// <param name="pageIndex">Zero based page index.</param>
		/// <param name="images">Array of images to draw.</param>
		/// <param name="points">Array of drawing points that correspond image array items.</param>
        /// <param name="outputFile">A string value that contains resulting PDF file path.</param>
		public void DrawImagesToPDF(string inputFile, int pageIndex, Image[] images, Point[] points, string outputFile)
		{
			m_barcode.DrawImagesToPDF(inputFile, pageIndex, images, points, outputFile);
		}

		/// <summary>
		/// Draws specified images into existing PDF file on the specified page with given layer name and saves resulting PDF file.
		/// </summary>
        /// <param name="inputFile">Input PDF file. Can be blank in which case a new PDF page will be created.</param>
        /// <param name="pageIndex">Zero based page index.</param>
		/// <param name="images">Array of images to draw.</param>
		/// <param name="points">Array of drawing points that correspond image array items.</param>
        /// <param name="outputFile">A string value that contains resulting PDF file path.</param>
        /// <param name="documentLayerName">A string value that contains a name of the content layer where the images will be drawn. All images will be drawn above existing document content but on either "lower" or "higher" layer in comparison with other content of the page. If layer name is not specified an existing layer will be used or a new layer will be created.</param>
		public void DrawImagesToPDF(
			string inputFile,
			int pageIndex,
			Image[] images,
			Point[] points,
			string outputFile,
			string documentLayerName)
		{
			m_barcode.DrawImagesToPDF(inputFile, pageIndex, images, points, outputFile, documentLayerName);
		}

		/// <summary>
		/// Draws specified images into existing PDF file at the specified page and saves resulting PDF file.
		/// </summary>
        /// <param name="inputStream">Input PDF file stream.</param>
        /// <param name="pageIndex">Zero based page index.</param>
		/// <param name="images">Array of images to draw.</param>
		/// <param name="points">Array of drawing points that correspond image array items.</param>
        /// <param name="outputStream">Resulting PDF file stream.</param>
        public void DrawImagesToPDF(System.IO.Stream inputStream, int pageIndex, Image[] images, Point[] points, System.IO.Stream outputStream)
		{
			m_barcode.DrawImagesToPDF(inputStream, pageIndex, images, points, outputStream);
		}

		/// <summary>
		/// Draws specified images into existing PDF file on the specified page with given layer name and saves resulting PDF file.
		/// </summary>
        /// <param name="inputStream">Input PDF file stream.</param>
        /// <param name="pageIndex">Zero based page index.</param>
		/// <param name="images">Array of images to draw.</param>
		/// <param name="points">Array of drawing points that correspond image array items.</param>
        /// <param name="outputStream">Resulting PDF file stream.</param>
        /// <param name="documentLayerName">A string value that contains a name of the content layer where the images will be drawn. All images will be drawn above existing document content but on either "lower" or "higher" layer in comparison with other content of the page. If layer name is not specified an existing layer will be used or a new layer will be created.</param>
        public void DrawImagesToPDF(System.IO.Stream inputStream, int pageIndex, Image[] images, Point[] points, System.IO.Stream outputStream, string documentLayerName)
		{
			m_barcode.DrawImagesToPDF(inputStream, pageIndex, images, points, outputStream, documentLayerName);
		}
		
		/// <summary>
		/// Opens existing PDF file pages one by one for user code to draw images onto them.
		/// Useful for PDF document backgrounds and watermarks.
		/// </summary>
        /// <param name="inputFile">A string value that contains path to PDF file.</param>
        /// <param name="outputFile">A string value that contains resulting PDF file path.</param>
		/// <param name="pageCallback">Delegate callback which will be called for every page in PDF document.</param>
		public void DrawImagesToPDF(string inputFile, string outputFile, DrawImagesToPDFCallback pageCallback)
		{
			m_barcode.DrawImagesToPDF(inputFile, outputFile, pageCallback);
		}

		/// <summary>
		/// Opens existing PDF file pages one by one for user code to draw images onto them.
		/// Useful for PDF document backgrounds and watermarks.
		/// </summary>
        /// <param name="inputStream">Input stream of PDF file.</param>
        /// <param name="outputStream">Resulting PDF file stream.</param>
        /// <param name="pageCallback">Delegate callback which will be called for every page in PDF document.</param>
        public void DrawImagesToPDF(System.IO.Stream inputStream, System.IO.Stream outputStream, DrawImagesToPDFCallback pageCallback)
		{
			m_barcode.DrawImagesToPDF(inputStream, outputStream, pageCallback);
		}

		/// <summary>
		/// Draws the barcode into existing image file at the specified position 
		/// and saves it as another image in same format as source input file.
		/// </summary>
        /// <param name="inputFile">A string value that contains path to PNG, JPEG, BMP or TIFF file that should be used as background.</param>
		/// <param name="pageIndex">Zero based page index to which barcode should be added if multiple pages present in source image file. Otherwise – set to 0.</param>
		/// <param name="x">X position of the barcode in source document.</param>
		/// <param name="y">Y position of the barcode in source document.</param>
        /// <param name="outputFile">A string value that contains resulting PNG, JPEG, BMP or TIFF file path.</param>
        /// <exception cref="BarcodeException">Occurs when Barcode SDK fails to add barcode to image file.</exception>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in inputFile or outputFile argument.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Page index is negative or beyond the total number of document pages.</exception>
        /// <exception cref="System.NotSupportedException">Occurs when input file is not an valid PNG, JPEG, BMP or TIFF file.</exception>
        /// <exception cref="System.IO.FileNotFoundException">Occurs when specified file is not found.</exception>
        public void DrawToImage(string inputFile, int pageIndex, int x, int y, string outputFile)
		{
			m_barcode.DrawToImage(inputFile, pageIndex, x, y, outputFile);
		}
		
		/// <summary>
		/// Draws the barcode into existing image file at the specified position and saves it to specified output stream as another image in same format as source input stream.
		/// </summary>
        /// <param name="inputStream">Stream of PNG, JPEG, BMP or TIFF file that should be used as background.</param>
        /// <param name="pageIndex">Zero based page index to which barcode should be added if multiple pages present in source image stream. Otherwise – set to 0.</param>
		/// <param name="x">X position of the barcode in source document.</param>
		/// <param name="y">Y position of the barcode in source document.</param>
		/// <param name="outputStream">Resulting PNG, JPEG, BMP or TIFF file stream.</param>
        /// <exception cref="BarcodeException">Occurs when Barcode SDK fails to add barcode to image.</exception>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in inputStream or outputStream argument.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Page index is negative or beyond the total number of document pages.</exception>
        /// <exception cref="System.NotSupportedException">Occurs when input stream document is not an valid PNG, JPEG, BMP or TIFF file.</exception>
        public void DrawToImage(System.IO.Stream inputStream, int pageIndex, int x, int y, System.IO.Stream outputStream)
		{
			m_barcode.DrawToImage(inputStream, pageIndex, x, y, outputStream);
		}

		/// <summary>
		/// Sets the color used to draw the barcode bars and caption(s),
		/// using color components.
		/// </summary>
		/// <param name="R">Red color part value to set.</param>
		/// <param name="G">Green color part value to set.</param>
		/// <param name="B">Blue color part value to set.</param>
		public void SetForeColorRGB(byte R, byte G, byte B)
		{
			m_barcode.SetForeColorRGB(R, G, B);
		}

		/// <summary>
		/// Sets the background color used to draw barcode, using color components.
		/// </summary>
		/// <param name="R">Red color part value to set.</param>
		/// <param name="G">Green color part value to set.</param>
		/// <param name="B">Blue color part value to set.</param>
		public void SetBackColorRGB(byte R, byte G, byte B)
		{
			m_barcode.SetBackColorRGB(R, G, B);
		}

		/// <summary>
		/// Sets the gap/distance between barcode bars and caption.
		/// </summary>
		/// <param name="gap">Gap value to set.</param>
		/// <param name="unit">Unit of measure.</param>
		public void SetCustomCaptionGap(float gap, UnitOfMeasure unit)
		{		
			m_barcode.SetCustomCaptionGap(gap, unit);
		}

		/// <summary>
		/// Replaces various data placeholders in value with their actual values.
		/// </summary>
        /// <param name="value">A <c>String</c> value that contains macros.</param>
        /// <returns>Processed value with macros replaced by calculated values.</returns>
		public string ProcessMacros(string value)
		{
			return m_barcode.ProcessMacros(value);
		}
		#endregion 

		#region IBarCodeContainer Members 

		/// <summary>
        /// Add decoration image for QR code barcode. <br></br>
        /// Decoration image is a barcode image placed into the center of barcode. This image is not a part of barcode standard and "damage" 
        /// the barcode. Therefore high error correction level qhould be used to show decoration images in QR code.
        /// </summary>
        /// <param name="imageFileName">File that contains decoration image.</param>
        /// <param name="scale">Scale for decoration image calculated as percents of barcode height.</param>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in imageFileName argument.</exception>
        public void AddDecorationImage(string imageFileName, int scale)
		{
			m_barcode.AddDecorationImage(imageFileName, scale);
		}

		/// <summary>
        /// Add decoration image for QR code barcode. <br></br>
        /// Decoration image is a barcode image placed into the center of barcode. This image is not a part of barcode standard and "damage" 
        /// the barcode. Therefore high error correction level qhould be used to show decoration images in QR code.
        /// </summary>
        /// <param name="image">Decoration image.</param>
        /// <param name="scale">Scale for decoration image calculated as percents of barcode height.</param>
        /// <exception cref="System.ArgumentNullException">Occurs when null value is used in image argument.</exception>
        public void AddDecorationImage(Image image, int scale)
		{
			m_barcode.AddDecorationImage(image, scale);
		}

		#endregion

		#region Component Designer generated code 

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The generator and brush are released only on an explicit dispose. During
				// finalization, disposing is false and they are left alone.
				m_barcode.Dispose();
				m_brush.Dispose();
				// The components container is null unless the designer adds components.
				if (components != null)
				{
					components.Dispose();
				}
			}
			// The base Dispose runs last, after the control's own resources are released.
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BarcodeControl
			// 
			this.Name = "BarcodeControl";
			this.ResumeLayout(false);
			
		}
		#endregion
	}
}
