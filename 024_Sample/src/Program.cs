/*
 * Encodes the text Sample as a Code128 barcode, saves it as result.png, then opens that image.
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

            // A relative path, so the image is written to the current working directory, where the
            // later open call also looks.
            barcode.SaveImage("result.png");

            // Open generated result.png
            System.Diagnostics.Process.Start("result.png");
        }
    }
}
