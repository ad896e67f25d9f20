/// <summary>
/// Base for symbologies that draw a caption only when captions for 2D barcodes are switched on and
/// the caption is not suppressed.
/// </summary>
internal abstract class SymbologyBase2:BarcodeSymbology
{
	public SymbologyBase2()
	{
	}
	public SymbologyBase2(Bytescout.BarCode.Internal.TrueSymbologyType symbologyType):base(symbologyType)
	{
	}
	public SymbologyBase2(BarcodeSymbology source, Bytescout.BarCode.Internal.TrueSymbologyType symbologyType):base(source, symbologyType)
	{
	}
	protected override bool ShouldDrawCaption
	{
		get
		{
			return DrawCaptionFor2DBarcodes&&!IsCaptionSuppressed;
		}
	}
}
