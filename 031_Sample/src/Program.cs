/*
 * Builds a QR code for a fixed value with a custom caption above it, saves it as a PNG, then opens
 * that file.
 */
using System.Drawing;

namespace Sample
{
	class Program
	{
		static void Main(string[] args)
		{
			Bytescout.BarCode.Barcode barcode = new Bytescout.BarCode.Barcode();
			barcode.Symbology = Bytescout.BarCode.SymbologyType.QRCode;
			barcode.Value = "123456";
			barcode.AdditionalCaption = "Custom caption";
			barcode.AdditionalCaptionFont = new Font("Comic Sans MS", 12);
			barcode.AdditionalCaptionPosition = Bytescout.BarCode.CaptionPosition.Above;
			// The relative name resolves against the working directory, and the start call below
			// uses the same name.
			barcode.SaveImage("result.png");

			System.Diagnostics.Process.Start("result.png");
		}
	}
}
