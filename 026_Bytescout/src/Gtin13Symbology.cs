/// <summary>
/// Reuses the inherited EAN-13 behaviour, but both constructors set symbologyType to GTIN13
/// afterwards, even when a source is passed on to the base, and the allowed-characters hint comes
/// from ResourceStrings.
/// </summary>
internal class Gtin13Symbology : Ean13Symbology
{
    public Gtin13Symbology()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.GTIN13;
    }

    public Gtin13Symbology(BarcodeSymbology source) : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.GTIN13;
    }

    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.GetString("", 59336);
    }
}
