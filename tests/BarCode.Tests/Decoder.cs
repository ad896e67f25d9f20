using System.Drawing;
using ZXing;

namespace BarCode.Tests
{
	/// <summary>
	/// Reads a barcode image back with ZXing (on a white border, as printed).
	/// </summary>
	internal static class Decoder
	{
		public static Result Decode(Image image)
		{
			using (Bitmap padded = new Bitmap(image.Width + 40, image.Height + 40))
			{
				using (Graphics g = Graphics.FromImage(padded))
				{
					g.Clear(Color.White);
					g.DrawImage(image, 20, 20, image.Width, image.Height);
				}

				BarcodeReader reader = new BarcodeReader { AutoRotate = true };
				reader.Options.TryHarder = true;
				return reader.Decode(padded);
			}
		}
	}
}
