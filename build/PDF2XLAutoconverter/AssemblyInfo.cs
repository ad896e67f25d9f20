using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PdfSdks.Tests")]
