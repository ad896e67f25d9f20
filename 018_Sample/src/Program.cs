/*
 * Encodes "123456" as a Code 128 barcode with no caption, saves it as result.png, then opens that
 * file.
 */
namespace Sample
{
    class Program
    {
        static void Main(string[] args)
        {
            Bytescout.BarCode.Barcode barcode = new Bytescout.BarCode.Barcode();
            barcode.Symbology = Bytescout.BarCode.SymbologyType.Code128;
            barcode.Value = "123456";

            barcode.DrawCaption = false;

            barcode.SaveImage("result.png");
            // Must follow SaveImage, because it opens the file that call wrote.
            System.Diagnostics.Process.Start("result.png");	
        }
    }
}
