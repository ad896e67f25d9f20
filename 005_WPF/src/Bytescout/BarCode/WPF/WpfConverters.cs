using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace Bytescout.BarCode.WPF
{
	/// <summary>
	/// Converts the WPF-side values of the control to the System.Drawing values of the barcode library and back.
	/// </summary>
	internal static class WpfConverters
	{
		internal static BarcodeFont ToBarcodeFont(System.Drawing.Font font)
		{
			return BarcodeFont.FromDrawingFont(font);
		}

		internal static System.Drawing.Font ToDrawingFont(BarcodeFont font)
		{
			return BarcodeFont.ToDrawingFont(font);
		}

		internal static System.Drawing.Color ToDrawingColor(System.Windows.Media.Color color)
		{
			return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		internal static System.Drawing.Size ToDrawingSize(System.Windows.Size size)
		{
			return new System.Drawing.Size((int)Math.Round(size.Width), (int)Math.Round(size.Height));
		}

		internal static System.Windows.Size ToWindowsSize(System.Drawing.Size size)
		{
			return new System.Windows.Size(size.Width, size.Height);
		}

		internal static ImageFormat ToImageFormat(BarcodeImageFormat format)
		{
			switch (format)
			{
				case BarcodeImageFormat.Bmp: return ImageFormat.Bmp;
				case BarcodeImageFormat.Gif: return ImageFormat.Gif;
				case BarcodeImageFormat.Jpeg: return ImageFormat.Jpeg;
				case BarcodeImageFormat.Tiff: return ImageFormat.Tiff;
				case BarcodeImageFormat.Emf: return ImageFormat.Emf;
				case BarcodeImageFormat.Wmf: return ImageFormat.Wmf;
				default: return ImageFormat.Png;
			}
		}

		internal static SmoothingMode ToSmoothingMode(BarcodeSmoothingMode mode)
		{
			return (SmoothingMode)mode;
		}

		internal static TextRenderingHint ToTextRenderingHint(BarcodeTextRenderingHint hint)
		{
			return (TextRenderingHint)hint;
		}
	}
}
