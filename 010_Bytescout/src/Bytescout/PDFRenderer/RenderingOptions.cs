using System;

using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing.Imaging;

namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Provides options to control the rendering output.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class RenderingOptions: IRenderingOptions
	{
		GraphicsTransformationQuality textSmoothingMode = GraphicsTransformationQuality.HighQuality;

		/// <summary>
		/// Sets the text smoothing mode.
		/// </summary>
		[Category("Drawing")]
		[Description("Sets the text smoothing mode.")]
		[DefaultValue(GraphicsTransformationQuality.HighQuality)]
		public GraphicsTransformationQuality TextSmoothingMode
		{
			get { return textSmoothingMode; }
			set
			{
				textSmoothingMode = value;
			}
		}

		GraphicsTransformationQuality vectorSmoothingMode = GraphicsTransformationQuality.HighQuality;

		/// <summary>
		/// Sets the vector smoothing mode.
		/// </summary>
		[Category("Drawing")]
		[Description("Sets the vector smoothing mode.")]
		[DefaultValue(GraphicsTransformationQuality.HighQuality)]
		public GraphicsTransformationQuality VectorSmoothingMode
		{
			get { return vectorSmoothingMode; }
			set
			{
				vectorSmoothingMode = value;
			}
		}

		GraphicsTransformationQuality imageInterpolationMode = GraphicsTransformationQuality.HighQuality;

		/// <summary>
		/// Sets the image interpolation mode.
		/// </summary>
		[Category("Drawing")]
		[Description("Sets the image interpolation mode.")]
		[DefaultValue(GraphicsTransformationQuality.HighQuality)]
		public GraphicsTransformationQuality ImageInterpolationMode
		{
			get { return imageInterpolationMode; }
			set
			{
				imageInterpolationMode = value;
			}
		}

		bool renderTextObjects = true;

		/// <summary>
		/// Sets whether to render text objects.
		/// </summary>
		[Category("Drawing")]
		[Description("Sets whether to render text objects.")]
		[DefaultValue(true)]
		public bool RenderTextObjects
		{
			get { return renderTextObjects; }
			set
			{
				renderTextObjects = value;
			}
		}

		bool renderVectorObjects = true;

		/// <summary>
		/// Sets whether to render vector objects.
		/// </summary>
		[Category("Drawing")]
		[Description("Sets whether to render vector objects.")]
		[DefaultValue(true)]
		public bool RenderVectorObjects
		{
			get { return renderVectorObjects; }
			set
			{
				renderVectorObjects = value;
			}
		}

		bool renderImageObjects = true;

		/// <summary>
		/// Sets whether to render image objects.
		/// </summary>
		[Category("Drawing")]
		[Description("Sets whether to render image objects.")]
		[DefaultValue(true)]
		public bool RenderImageObjects
		{
			get { return renderImageObjects; }
			set
			{
				renderImageObjects = value;
			}
		}

		bool renderCurveVectorObjects = true;

		/// <summary>
		/// Sets whether to render curve vector objects. Set 'false' if you need to hide curves but keep straight lines.
		/// </summary>
		[Category("Drawing")]
		[Description("Sets whether to render curve vector objects. Set 'false' if you need to hide curves but keep straight lines.")]
		[DefaultValue(true)]
		public bool RenderCurveVectorObjects
		{
			get { return renderCurveVectorObjects; }
			set
			{
				renderCurveVectorObjects = value;
			}
		}

		

		bool preferSystemFonts = false;

		/// <summary>
		/// OBSOLETE! DO NOT USE.
		/// </summary>
		[Obsolete]
		[Browsable(false)]
		public bool PreferSystemFonts
		{
			get { return preferSystemFonts; }
			set
			{
				preferSystemFonts = value;
			}
		}

		int jpegQuality = 80;

		/// <summary>
		/// Sets quality of output JPEG images. From 0 to 100 (0 - lowest quality, smallest file size; 100 - best quality, largest file size).
		/// </summary>
		[Category("Output")]
		[Description("Sets quality of output JPEG images. From 0 to 100 (0 - lowest quality, smallest file size; 100 - best quality, largest file size).")]
		[DefaultValue(80)]
		public int JPEGQuality
		{
			get { return jpegQuality; }
			set
			{
				jpegQuality = value;
			}
		}

		TIFFCompression tiffCompression = TIFFCompression.LZW;

		/// <summary>
		/// Sets the compression type of output TIFF images.
		/// </summary>
		[Category("Output")]
		[Description("Sets the compression type of output TIFF images.")]
		[DefaultValue(TIFFCompression.LZW)]
		public TIFFCompression TIFFCompression
		{
			get { return tiffCompression; }
			set
			{
				tiffCompression = value;
			}
		}

		RotateFlipType rotateFlipType = RotateFlipType.Rotate180FlipXY;

		/// <summary>
		/// Sets the rotation of output image.
		/// </summary>
		[Category("Output")]
		[Description("Sets the rotation of output image.")]
		[DefaultValue(RotateFlipType.Rotate180FlipXY)]
		public RotateFlipType RotateFlipType
		{
			get { return rotateFlipType; }
			set
			{
				rotateFlipType = value;
			}
		}

		ImageBitsPerPixel imageBitsPerPixel = ImageBitsPerPixel.BPP24;

		/// <summary>
		/// Sets output images pixel format (bits per pixel).
		/// </summary>
		[Category("Output")]
		[Description("Sets output images pixel format (bits per pixel).")]
		[DefaultValue(ImageBitsPerPixel.BPP24)]
		public ImageBitsPerPixel ImageBitsPerPixel
		{
			get { return imageBitsPerPixel; }
			set
			{
				imageBitsPerPixel = value;
			}
		}

		OneBitConversionAlgorithm oneBitConversionAlgorithm = OneBitConversionAlgorithm.OtsuThreshold;

		/// <summary>
		/// The algorithm to use for conversion to 1-bit (black and white) image.
		/// </summary>
		[Category("Output")]
		[Description("The algorithm to use for conversion to 1-bit (black and white) image.")]
		[DefaultValue(OneBitConversionAlgorithm.OtsuThreshold)]
		public OneBitConversionAlgorithm OneBitConversionAlgorithm
		{
			get { return oneBitConversionAlgorithm; }
			set
			{
				oneBitConversionAlgorithm = value;
			}
		}

		FontHintingMode fontHintingMode = FontHintingMode.Default;

		/// <summary>
		/// Sets the font hinting mode. Affects the appearance of small fonts.
		/// </summary>
		[Category("Drawing")]
		[Description("Sets the font hinting mode. Affects the appearance of small fonts.")]
		[DefaultValue(FontHintingMode.Default)]
		public FontHintingMode FontHintingMode
		{
			get { return fontHintingMode; }
			set
			{
				fontHintingMode = value;
			}
		}

		float resolutionOverride = 0;

		/// <summary>
		/// se this property if you need to override the resolution field of the generated image.
		/// </summary>
		[Category("Output")]
		[Description("se this property if you need to override the resolution field of the generated image.")]
		[DefaultValue(0.0f)]
		public float ResolutionOverride
		{
			get { return resolutionOverride; }
			set
			{
				resolutionOverride = value;
			}
		}

		bool nightMode = false;

		/// <summary>
		/// Gets or sets whether the 'Night Mode' is enabled. In the night mode document is rendered with black background, black text becomes white, images are dimmed.
		/// </summary>
		[Category("Output")]
		[Description("Gets or sets whether the 'Night Mode' is enabled. In the night mode document is rendered with black background, black text becomes white, images are dimmed.")]
		[DefaultValue(false)]
		public bool NightMode
		{
			get { return nightMode; }
			set
			{
				nightMode = value;
			}
		}
	}
}
