/*
 * Encodes the text Sample as a Code 128 barcode, saves it to result.png, then opens that image.
 */
namespace Sample
{
    class Program
    {
        static void Main(string[] args)
        {
            Bytescout.BarCode.Barcode barcode = new Bytescout.BarCode.Barcode();

            barcode.Symbology = Bytescout.BarCode.SymbologyType.Code128;
            barcode.Value = "Sample";
            // The path is relative, so the image is written to the current working directory.
            barcode.SaveImage("result.png");

            System.Diagnostics.Process.Start("result.png");
        }
    }
}
