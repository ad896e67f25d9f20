/// <summary>
/// Reuses the inherited ITF-14 behaviour, but both constructors set symbologyType to GTIN14
/// afterwards, even when a source is passed on to the base, and the symbology name, not the hint,
/// comes from ResourceStrings.
/// </summary>
internal class Gtin14Symbology : Itf14Barcode
{
    public Gtin14Symbology()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.GTIN14;
    }

    public Gtin14Symbology(BarcodeSymbology source) : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.GTIN14;
    }

    public override string GetSymbologyName()
    {
        return ResourceStrings.GetString("", 57807);
    }
}
