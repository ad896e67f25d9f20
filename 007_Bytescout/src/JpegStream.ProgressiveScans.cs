/// <summary>
/// Progressive and non-interleaved JPEG scans: their decoding routines are not among the sources
/// and are not written here, so such images report that they cannot be decoded (baseline
/// interleaved JPEG decodes as before).
/// </summary>
internal partial class JpegStream
{
	private void DecodeProgressiveScan()
	{
		throw new System.NotSupportedException("progressive JPEG");
	}

	private void CompleteProgressiveDecoding()
	{
	}
}
