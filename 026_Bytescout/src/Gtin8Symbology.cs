/// <summary>
/// Reuses the inherited EAN-8 behaviour, but both constructors set symbologyType to GTIN8
/// afterwards, even when a source is passed on to the base, and the allowed-characters hint comes
/// from ResourceStrings.
/// </summary>
internal class Gtin8Symbology : Ean8Symbology
{
    public Gtin8Symbology()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.GTIN8;
    }

    public Gtin8Symbology(BarcodeSymbology source) : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.GTIN8;
    }

    public override string GetAllowedCharsHint()
    {
        return ResourceStrings.GetString("", 59206);
    }
}
