using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bytescout.PDFRenderer")]
[assembly: InternalsVisibleTo("Bytescout.PDFExtractor")]
[assembly: InternalsVisibleTo("ByteScout.TextRecognition")]
[assembly: InternalsVisibleTo("Bytescout.PDF2HTML")]
[assembly: InternalsVisibleTo("Bytescout.PDFViewer")]
[assembly: InternalsVisibleTo("Bytescout.BarCodeReader")]
[assembly: InternalsVisibleTo("PDFCore.Tests")]
