namespace Bytescout.BarCode.WPF
{
	/// <summary>
	/// Smoothing of the barcode drawing (the values of System.Drawing.Drawing2D.SmoothingMode).
	/// </summary>
	public enum BarcodeSmoothingMode
	{
		Default = 0,
		HighSpeed = 1,
		HighQuality = 2,
		None = 3,
		AntiAlias = 4
	}

	/// <summary>
	/// Rendering of the caption texts (the values of System.Drawing.Text.TextRenderingHint).
	/// </summary>
	public enum BarcodeTextRenderingHint
	{
		SystemDefault = 0,
		SingleBitPerPixelGridFit = 1,
		SingleBitPerPixel = 2,
		AntiAliasGridFit = 3,
		AntiAlias = 4,
		ClearTypeGridFit = 5
	}

	/// <summary>
	/// Image format for saving the barcode.
	/// </summary>
	public enum BarcodeImageFormat
	{
		Png,
		Bmp,
		Gif,
		Jpeg,
		Tiff,
		Emf,
		Wmf
	}
}
