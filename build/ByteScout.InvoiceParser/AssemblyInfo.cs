using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// EnvironmentGuard (027 SingleInstanceGuard2.cs) names its per-process lock after this Guid.
[assembly: Guid("5b0f3c57-1f4e-4d1e-9a55-2f0d1e6c7a31")]
[assembly: InternalsVisibleTo("DocumentParserEditor")]
[assembly: InternalsVisibleTo("InvoiceParser.Tests")]
