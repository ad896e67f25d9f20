using System;
using System.IO;

/// <summary>
/// Stand-in for a stream filter whose decoder is not among the sources (its codec tables are
/// missing). Decoding reports the filter as unsupported; PdfStream.ApplyFilters then keeps the
/// data as it is.
/// </summary>
internal static class DctFilter
{
	internal static MemoryStream Decode(MemoryStream data, PdfDictionary2 parameters)
	{
		throw new NotSupportedException("DctFilter");
	}
}
