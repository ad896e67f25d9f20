using System.Resources;
using System.Drawing;
using System.Drawing.Drawing2D;
#if !COMPACT_FRAMEWORK
#else
#endif

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Implements image stamp.
	/// </summary>
	public class Stamp : StampWatermarkBase
	{
		#region ctors

		public Stamp()
		{
		}

		public Stamp(string imageFile)
			: base(imageFile)
		{
		}

		public Stamp(Image image)
			: base(image)
		{
		}


		public Stamp(StampPresetType stampPresetType)
			: base(stampPresetType)
		{
		}




		#endregion

		#region Methods

		#region Properties

		/// <summary>
		/// Gets or sets the preferred watermark placement.
		/// </summary>
		public WatermarkPlacement Placement
		{
			get
			{
				return _watermark.Placement;
			}
			set
			{
				_watermark.Placement = value;
			}
		}

		/// <summary>
		/// Gets or sets a rotation angle in degree for rotated watermark.
		/// </summary>
		public int Angle
		{
			get
			{
				return _watermark.Angle;
			}
			set
			{
				_watermark.Angle = value;
			}
		}

		/// <summary>
		/// Gets or sets a scale for watermark images. Default is 1.0.
		/// </summary>
		public float Scale
		{
			get
			{
				return _watermark.Scale;
			}
			set
			{
				_watermark.Scale = value;
			}
		}


		/// <summary>
		/// Gets or sets a flag that indicates whether absolute position should be used.
		/// </summary>
		public bool UseAbsolutePositioning
		{
			get
			{
				return _watermark.UseAbsolutePositioning;
			}
			set
			{
				_watermark.UseAbsolutePositioning = value;
			}
		}

		/// <summary>
		/// Gets or sets a measurement units for absolute coordinates.
		/// </summary>
        public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
		{
			get
			{
				return _watermark.AbsoluteCoordinateUnits;
			}
			set
			{
				_watermark.AbsoluteCoordinateUnits = value;
			}
		}

		/// <summary>
		/// Gets or sets absolute x-coordinate of watermark on target image.
		/// </summary>
		public float AbsoluteX
		{
			get
			{
				return _watermark.AbsoluteX;
			}
			set
			{
				_watermark.AbsoluteX = value;
			}
		}

		/// <summary>
		/// Gets or sets absolute y-coordinate of watermark on target image.
		/// </summary>
		public float AbsoluteY
		{
			get
			{
				return _watermark.AbsoluteY;
			}
			set
			{
				_watermark.AbsoluteY = value;
			}
		}



		#endregion

		#endregion

	}
}
