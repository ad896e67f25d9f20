using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

/// <summary>
/// Creates the encoder of a symbology from a prototype that carries the common settings (copy constructors).
/// </summary>
internal static class SymbologyFactory
{
	public static BarcodeSymbology Create(SymbologyType type, BarcodeSymbology source)
	{
		switch (type)
		{
			case SymbologyType.Code39: return new Code39Symbology(source);
			case SymbologyType.Code128: return new Code128Encoder(source);
			case SymbologyType.EAN8: return new Ean8Symbology(source);
			case SymbologyType.EAN13: return new Ean13Symbology(source);
			case SymbologyType.UPCA: return new UpcaSymbology(source);
			case SymbologyType.UPCE: return new UpceSymbology(source);
			case SymbologyType.Codabar: return new CodabarSymbology(source);
			case SymbologyType.GTIN12: return new Gtin12Symbology(source);
			case SymbologyType.I2of5: return new NumericBarcodeBase(source);
			case SymbologyType.Postnet: return new DigitBarcodeBase(source);
			case SymbologyType.EAN128: return new Ean128Symbology(source);
			case SymbologyType.EAN14: return new Ean14Symbology(source);
			case SymbologyType.JAN13: return new Jan13Barcode(source);
			case SymbologyType.ITF14: return new Itf14Barcode(source);
			case SymbologyType.Planet: return new PlanetBarcode(source);
			case SymbologyType.RoyalMail: return new SymbologyBase(source);
			case SymbologyType.MaxiCode: return new MaxiCodeBarcode(source);
			case SymbologyType.Bookland: return new BooklandSymbology(source);
			case SymbologyType.ISBN: return new IsbnSymbology(source);
			case SymbologyType.GTIN13: return new Gtin13Symbology(source);
			case SymbologyType.GTIN14: return new Gtin14Symbology(source);
			case SymbologyType.PZN: return new PznSymbology(source);
			case SymbologyType.DeutschePostIdentcode: return new IdentcodeSymbology(source);
			case SymbologyType.DeutschePostLeitcode: return new LeitcodeSymbology(source);
			case SymbologyType.OpticalProduct: return new OpticalProductBarcode(source);
			case SymbologyType.USPSSackLabel: return new UspsSackLabelSymbology(source);
			case SymbologyType.USPSTrayLabel: return new UspsTrayLabelSymbology(source);
			case SymbologyType.GS1_DataBar_Omnidirectional: return new GS1DataBarOmnidirectional(source);
			case SymbologyType.GS1_DataBar_Truncated: return new GS1DataBarTruncated(source);
			case SymbologyType.GS1_DataBar_Stacked: return new GS1DataBarStacked(source);
			case SymbologyType.GS1_DataBar_Stacked_Omnidirectional: return new GS1DataBarStackedOmnidirectional(source);
			case SymbologyType.GS1_DataBar_Limited: return new DataBarLimitedSymbology(source);
			case SymbologyType.GTIN8: return new Gtin8Symbology(source);
			case SymbologyType.DutchKix: return new DutchKixSymbology(source);
			case SymbologyType.SingaporePostalCode: return new SingaporePostalCodeSymbology(source);
			case SymbologyType.SwissPostParcel: return new SwissPostParcelSymbology(source);
			case SymbologyType.Numly: return new SpacedNumericBarcode(source);
			case SymbologyType.PharmaCode: return new PharmaCodeBarcode(source);
			case SymbologyType.Plessey: return new PlesseyBarcode(source);
			case SymbologyType.EAN2: return new Ean2Supplement(source);
			case SymbologyType.EAN5: return new Ean5Supplement(source);
			case SymbologyType.AustralianPostCustomerBarcode: return new AustralianPostSymbology(source);
			case SymbologyType.Code11: return new Code11Symbology(source);
			case SymbologyType.Telepen: return new TelepenSymbology(source);
			case SymbologyType.GS1_DataBar_Expanded_Stacked: return new GS1ExpandedStackedSymbology(source);
		}

		return new MatrixSymbology(source, (TrueSymbologyType)System.Enum.Parse(typeof(TrueSymbologyType), type.ToString()));
	}
}
