namespace Bytescout.BarCode
{
	/// <summary>
	/// Barcode symbologies.
	/// </summary>
	public enum SymbologyType
	{
		Code39,
		Code128,
		EAN8,
		EAN13,
		UPCA,
		UPCE,
		Codabar,
		GTIN12,
		I2of5,
		DataMatrix,
		PDF417,
		Code93,
		Postnet,
		MSI,
		Code11,
		EAN128,
		Telepen,
		EAN14,
		JAN13,
		ITF14,
		Planet,
		RoyalMail,
		AustralianPostCustomerBarcode,
		QRCode,
		Aztec,
		MaxiCode,
		MicroPDF417,
		MacroPDF417,
		PDF417Truncated,
		GS1_DataMatrix,
		GS1_QRCode,
		CodablockF,
		GS1_DataBar_Expanded_Stacked,
		GS1_DataBar_Stacked,
		GS1_DataBar_Stacked_Omnidirectional,
		Bookland,
		ISBN,
		GTIN13,
		GTIN14,
		PZN,
		DeutschePostIdentcode,
		DeutschePostLeitcode,
		OpticalProduct,
		USPSSackLabel,
		USPSTrayLabel,
		GS1_DataBar_Omnidirectional,
		GS1_DataBar_Truncated,
		GS1_DataBar_Limited,
		GTIN8,
		DutchKix,
		SingaporePostalCode,
		SwissPostParcel,
		Numly,
		PharmaCode,
		Plessey,
		EAN2,
		EAN5,
		Code39Standard = Code39,
		RSS14StackedOmnidirectional = GS1_DataBar_Stacked_Omnidirectional,
	}

	/// <summary>Position of a caption relative to the bars.</summary>
	public enum CaptionPosition
	{
		Above,
		Below,
		Before,
		After,
		Bottom = Below,
	}

	/// <summary>Horizontal alignment of a caption.</summary>
	public enum CaptionAlignment
	{
		Auto,
		Left,
		Center,
		Right,
		Near = Left,
	}

	/// <summary>Rotation of the barcode image.</summary>
	public enum RotationAngle
	{
		Degrees0,
		Rotate90,
		Rotate180,
		Rotate270,
		RotateNoneFlipNone = Degrees0,
	}

	/// <summary>Units of measure for sizes and positions.</summary>
	public enum UnitOfMeasure
	{
		Pixel,
		Inch,
		Document,
		Point,
		Millimeter,
		Centimeter,
		Twip,
	}

	public enum BarcodeHorizontalAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum BarcodeVerticalAlignment
	{
		Top,
		Middle,
		Bottom,
		Center = Middle,
	}

	public enum QRErrorCorrectionLevel
	{
		Low,
		Medium,
		Quartile,
		High,
		ErrorCorrectionLevelDefault = Low,
	}

	public enum QREncodeHint
	{
		Auto,
		BestEncoding,
		AVOID_SPEC_CHARS = BestEncoding,
	}

	public enum AztecErrorCorrectionLevel
	{
		Low,
		Medium,
		Quartile,
		High,
		Level1 = Low,
	}

	public enum AztecCompactionMode
	{
		Auto,
	}

	public enum DataMatrixCompactionMode
	{
		Auto,
	}

	public enum DataMatrixSize
	{
		Auto,
		AutoSquare,
	}

	public enum CodabarChecksumAlgorithm
	{
		Auto,
		Simple,
		LAST,
	}

	public enum CodabarSpecialSymbol
	{
		A,
		B,
		C,
		D,
		None,
		Automatic,
	}

	public enum Code128Alphabet
	{
		Auto,
		A,
		B,
		C,
		ABCSetAuto = Auto,
	}

	public enum MSIChecksumAlgorithm
	{
		Modulo10,
		Common = Modulo10,
	}

	public enum PDF417CompactionMode
	{
		Auto,
		Text,
		Numeric,
		Binary,
	}

	public enum PDF417ErrorCorrectionLevel
	{
		Auto = -1,
		Level0,
		Level1,
		Level2,
		Level3,
		Level4,
		Level5,
		Level6,
		Level7,
		Level8,
	}

	public enum PZNType
	{
		PZN7,
		PZN8,
		PZN80 = PZN8,
	}

	public enum TelepenAlphabet
	{
		Auto,
		NumericCompatible,
	}

	/// <summary>Marker interface of the barcode class.</summary>
	public interface IBarcode
	{
	}

	/// <summary>Marker interface of the symbology options.</summary>
	public interface IBarcodeOptions
	{
	}

	/// <summary>Marker interface of the margin values.</summary>
	public interface IMarginValues
	{
	}

	/// <summary>Called for each page by <see cref="Barcode.DrawImagesToPDF(string, string, DrawImagesToPDFCallback)"/>.</summary>
	public delegate void DrawImagesToPDFCallback(int pageIndex, out System.Drawing.Image[] images, out System.Drawing.Point[] positions);
}
