/*
 * Renders a fixed value as a captioned barcode, saves it as a PNG and opens it.
 */
namespace Sample
{
	class Program
	{
		static void Main(string[] args)
		{
			Bytescout.BarCode.Barcode barcode = new Bytescout.BarCode.Barcode();

			barcode.Symbology = Bytescout.BarCode.SymbologyType.AustralianPostCustomerBarcode;
			barcode.Value = "123456";

			// add caption with custom font and position
			barcode.Caption = "Custom caption";
			barcode.CaptionFont = new System.Drawing.Font("Comic Sans MS", 12);
			barcode.CaptionPosition = Bytescout.BarCode.CaptionPosition.Above;

			barcode.SaveImage("result.png");
			// Starts a process on the saved file, so it must come after SaveImage writes it.
			System.Diagnostics.Process.Start("result.png");
		}
	}
}
