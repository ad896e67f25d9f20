/*
 * Constructs a stream reader and, from the source descriptor, fills a DetailedResult with either a
 * parsed limit or a segment's offset and header value, rethrowing any IOException from parsing as
 * an ArgumentException.
 */
using System;
using System.IO;
internal class SecureStreamReader : StreamReaderBase
{
	public SecureStreamReader(ReaderOptions options, TransformHelper transformHelper, Stream stream) : base(transformHelper, TransformHelper.Resolve(options.TransformKey), stream)
	{
		this.readerOptions = options;
		this.result = new DetailedResult();
		SourceDescriptor source = options.Source;
		try
		{
			// The branches are exclusive, so the result gets either the limit or the offset and
			// header, never both.
			if (source.HasLimit)
			{
				LimitValue limit = LimitValue.Parse(source.Data);
				this.result.Limit = limit.GetValue();
			}
			else
			{
				SegmentInfo segment = SegmentInfo.Parse(source.Data);
				this.result.Offset = segment.Offset;
				this.result.HeaderValue = segment.Header.Value;
			}
		}
		catch (IOException)
		{
			throw new ArgumentException(ResourceStrings.Get(136373));
		}
	}

	private string GetSymbolName(SymbolRef symbol)
	{
		if (!KnownSymbols.Empty.Equals(symbol))
		{
			return symbol.Name;
		}
		return ResourceStrings.Get(136417);
	}
}
