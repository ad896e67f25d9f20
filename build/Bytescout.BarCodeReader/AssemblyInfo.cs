using System.Runtime.CompilerServices;

// The program (002) uses the reader's internal filter options and the hidden-string table.
[assembly: InternalsVisibleTo("BarCodeReader")]
[assembly: InternalsVisibleTo("BarCodeReader.Tests")]
