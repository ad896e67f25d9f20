/// <summary>
/// Sets the Singapore postal code symbology type in both constructors, whether built new or copied
/// from a BarcodeSymbology passed to the base, and reads its display name from the resource
/// strings.
/// </summary>
internal class SingaporePostalCodeSymbology : SymbologyBase
{
    public SingaporePostalCodeSymbology()
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.SingaporePostalCode;
    }
    public SingaporePostalCodeSymbology(BarcodeSymbology source) : base(source)
    {
        symbologyType = Bytescout.BarCode.Internal.TrueSymbologyType.SingaporePostalCode;
    }
    public override string GetName()
    {
        return ResourceStrings.GetString("", 57995);
    }
}
