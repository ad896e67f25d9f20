/// <summary>
/// Sets the DutchKix symbology type in both constructors, reports the "KIX" allowed-chars hint, and
/// returns EncodedData upper-cased whatever the forDisplay flag.
/// </summary>
internal class DutchKixSymbology : SymbologyBase
{
    public DutchKixSymbology()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.DutchKix;
    }

    public DutchKixSymbology(BarcodeSymbology source) : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.DutchKix;
    }

    public override string GetAllowedCharsHint()
    {
        return "KIX";
    }

    public override string GetEncodedText(bool forDisplay)
    {
        return EncodedData.ToUpper();
    }
}
