using System.Runtime.CompilerServices;

// The WPF control (005) uses the library's alignment routine.
[assembly: InternalsVisibleTo("Bytescout.BarCode.WPF")]
// The PDF extractor and the barcode reader run their registration check through this library's checker.
[assembly: InternalsVisibleTo("Bytescout.PDFExtractor")]
[assembly: InternalsVisibleTo("Bytescout.BarCodeReader")]
