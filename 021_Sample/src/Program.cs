using Bytescout.BarCode;

namespace Sample
{
	/// <summary>
	/// Main class
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
            Barcode barcode;    // Barcode object
            barcode = new Barcode();    // Init instance
            barcode.Symbology = SymbologyType.Code128;  // Set barcode symbology
			barcode.Value = "123456";   // Set barcode value
            // Rotation must be set before SaveImage to affect the saved image.
            barcode.Angle = RotationAngle.Rotate90;
            barcode.SaveImage("result.png");   // Save barcode image
            // Relative path: the file is written to and opened from the current working directory,
            // so both calls must resolve the same location.
            System.Diagnostics.Process.Start("result.png"); // Open image in associated viewer
		}
	}
}
