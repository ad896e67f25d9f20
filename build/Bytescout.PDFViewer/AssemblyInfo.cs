using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PDFViewer.Tests")]
