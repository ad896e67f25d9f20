namespace Sample
{
	class Program
	{
		static void Main(string[] args)
		{
			// Interleaved 2 of 5 encodes only digits, in pairs; "123456" has six.
			Bytescout.BarCode.Barcode barcode = new Bytescout.BarCode.Barcode();
			//set the required barcode symbology
			barcode.Symbology = Bytescout.BarCode.SymbologyType.I2of5;
			// set the required value to encode
			barcode.Value = "123456";

			//get the generated barcode image and save it to file
			barcode.SaveImage("result.png");

			// The shell opens the file with its associated viewer.
			System.Diagnostics.Process.Start("result.png");
		}
	}
}
