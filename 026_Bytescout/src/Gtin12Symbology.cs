/// <summary>
/// Reuses the inherited UPC-A behaviour, but both constructors set symbologyType to GTIN12
/// afterwards, even when a source is passed on to the base, and the allowed-characters hint comes
/// from ResourceStrings.
/// </summary>
internal class Gtin12Symbology : UpcaSymbology
{
    public Gtin12Symbology()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.GTIN12;
    }

    public Gtin12Symbology(BarcodeSymbology source) : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.GTIN12;
    }

    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.GetString("", 62599);
    }
}
