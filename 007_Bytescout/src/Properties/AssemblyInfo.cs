using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PDF.Tests")]
