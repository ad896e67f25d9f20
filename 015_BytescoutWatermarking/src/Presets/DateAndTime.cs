using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	///	Represents a watermark that prints string with the date based of the selected date/time format.
	/// </summary>
	public class DateAndTime : WatermarkBase
	{
		/// <summary>
		///	Gets or sets date/time format.
		/// </summary>
		public DateAndTimeFormat Format
		{
			get { return _format; }
			set { _format = value; }
		}

		private DateAndTimeFormat _format;

		/// <summary>
		/// Gets or sets the text position relative to the canvas.
		/// </summary>
		public WatermarkPlacement Placement
		{
			get { return _annotation.Placement; }
			set { _annotation.Placement = value; }
		}

		/// <summary>
		/// Gets or sets the watermark margins relative to the canvas.
		/// </summary>
		public WatermarkMargins Margins
		{
			get { return _annotation.Margins; }
			set { _annotation.Margins = value; }
		}

		/// <summary>
		/// Gets or sets watermark font which will be used to draw watermark using system fonts.
		/// </summary>
		public WatermarkFont Font
		{
			get { return _annotation.Font; }
			set { _annotation.Font = value; }
		}

		/// <summary>
		/// Gets or sets watermark color.
		/// </summary>
		public Color TextColor
		{
			get { return _annotation.TextColor; }
			set { _annotation.TextColor = value; }
		}

		/// <summary>
		/// Gets or sets alignment the text in tje box.
		/// </summary>
		public TextAlignment Alignment
		{
			get { return _annotation.Alignment; }
			set { _annotation.Alignment = value; }
		}

		/// <summary>
		///	Gets or sets background color of the text box.
		/// </summary>
		/// <remarks>The alpha component of this property is ignored. Use BackgroundTransparency property to set the transparency of the background.</remarks>
		public Color BackgroundColor
		{
			get { return _annotation.BackgroundColor; }
			set { _annotation.BackgroundColor = value; }
		}

		/// <summary>
		///	Gets or sets the transparency of background color for the text box.
		/// </summary>
		public int BackgroundTransparency
		{
			get { return _annotation.BackgroundTransparency; }
			set { _annotation.BackgroundTransparency = value; }
		}

		/// <summary>
		///	Gets or sets whether rendering must be anti-aliased.
		/// </summary>
		public bool AntialiasedText
		{
			get
			{
				return _annotation.AntialiasedText;
			}
			set
			{
				_annotation.AntialiasedText = value;
			}
		}

		/// <summary>
		///	Gets or sets text padding for the watermark.
		/// </summary>
		public WatermarkPadding Padding
		{
			get { return _annotation.Padding; }
			set { _annotation.Padding = value; }
		}

		/// <summary>
		/// 	Gets or sets corner radius for box border.
		/// </summary>
		public int Radius
		{
			get { return _annotation.Radius; }
			set { _annotation.Radius = value; }
		}

		/// <summary>
		/// Gets or sets whether watermark must be placed using absolute coordinates.
		/// </summary>
		public bool UseAbsolutePositioning
		{
			get { return _annotation.UseAbsolutePositioning; }
			set { _annotation.UseAbsolutePositioning = value; }
		}

		/// <summary>
		/// Gets or sets units that will be used by AbsoluteCoordinateUnits, AbsoluteX and AbsoluteY.
		/// </summary>
		public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
		{
			get { return _annotation.AbsoluteCoordinateUnits; }
			set { _annotation.AbsoluteCoordinateUnits = value; }
		}

		/// <summary>
		/// Gets or sets X-coordinate where watermark will be placed.
		/// </summary>
		public float AbsoluteX
		{
			get { return _annotation.AbsoluteX; }
			set { _annotation.AbsoluteX = value; }
		}

		/// <summary>
		/// Gets or sets Y-coordinate where watermark will be placed.
		/// </summary>
		public float AbsoluteY
		{
			get { return _annotation.AbsoluteY; }
			set { _annotation.AbsoluteY = value; }
		}

		private readonly TextAnnotation _annotation = new TextAnnotation();

		/// <summary>
		///	Initializes a new instance of DateAndTime class.
		/// </summary>
		public DateAndTime()
		{
			_format = DateAndTimeFormat.ShortDate;
		}

		/// <summary>
		/// Initializes a new instance of DateAndTime class.
		/// </summary>
		/// <param name="format">Format of the watermark.</param>
		public DateAndTime(DateAndTimeFormat format)
		{
			_format = format;
		}

		/// <summary>
		/// Adds watermark to given bitmap. 
		/// </summary>
		/// <param name="canvasImage">Original image before watermarking. This Bitmap object's canvas will get the watermark right after this call. </param>
		/// <param name="inputImageFile">Original input image file. This file info will be used in macro substitution.  
		/// This object is needed when watermark image can't be used to extract proper substitution info, for example if watermark is a TextWatermark</param>
		public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
		{
			if (canvasImage == null)
			{
				canvasImage = (Bitmap)inputImageFile.Image;
			}

			switch (Format)
			{
				case DateAndTimeFormat.ShortDate:
					_annotation.Text = "{{date}}";
					break;
				case DateAndTimeFormat.ShortDateWithTime:
					_annotation.Text = "{{date}} {{time}}";
					break;
				case DateAndTimeFormat.LongDate:
					_annotation.Text = "{{datelong}}";
					break;
				case DateAndTimeFormat.LongDateWithTime:
					_annotation.Text = "{{datelong}}, {{time}}";
					break;
				default:
					break;
			}

			_annotation.ApplyWatermark(ref canvasImage, inputImageFile);
		}

		/// <summary>
		/// Checks whether object's parameters contain valid values.
		/// </summary>
		/// <param name="errorInfo">Validation error information.</param>
		/// <returns>True, if watermark is valid, otherwise false.</returns>
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;
			return true;
		}

		/// <summary>
		///	Sets text color for watermark.
		/// </summary>
		/// <param name="a">Alpha component.</param>
		/// <param name="r">Red component.</param>
		/// <param name="g">Green component.</param>
		/// <param name="b">Blue component.</param>
		public void SetTextColor(int a, int r, int g, int b)
		{
			_annotation.TextColor = Color.FromArgb(a, r, g, b);
		}

		/// <summary>
		/// Sets background color for watermark.
		/// </summary>
		/// <param name="a">Alpha component.</param>
		/// <param name="r">Red component.</param>
		/// <param name="g">Green component.</param>
		/// <param name="b">Blue component.</param>
		public void SetBackgroundColor(int a, int r, int g, int b)
		{
			_annotation.BackgroundColor = Color.FromArgb(a, r, g, b);
		}
	}
}
