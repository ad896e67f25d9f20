/*
 * Encodes a fixed value as a Code 39 barcode with a checksum, saves it as PNG, then opens it.
 */
namespace Sample
{
	class Program
	{
		static void Main(string[] args)
		{
			Bytescout.BarCode.Barcode barcode = new Bytescout.BarCode.Barcode();

			barcode.Symbology = Bytescout.BarCode.SymbologyType.Code39Standard;
			barcode.Value = "123456";
			barcode.AddChecksum = true; // Will encode checksum symbol in barcode image

			// A relative path, so the image is written to the current working directory.
			barcode.SaveImage("result.png");

			System.Diagnostics.Process.Start("result.png");
		}
	}
}
