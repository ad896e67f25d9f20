using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("InvoiceParser.Tests")]
