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
				reader.Options.PossibleFormats = new[] {
					BarcodeFormat.EAN_13, BarcodeFormat.EAN_8, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E, BarcodeFormat.ITF, BarcodeFormat.CODABAR,
					BarcodeFormat.CODE_39, BarcodeFormat.CODE_93, BarcodeFormat.CODE_128, BarcodeFormat.MSI, BarcodeFormat.RSS_14, BarcodeFormat.RSS_EXPANDED,
					BarcodeFormat.QR_CODE, BarcodeFormat.DATA_MATRIX, BarcodeFormat.AZTEC, BarcodeFormat.PDF_417 };
				return reader.Decode(padded);
			}
		}
	}
}
