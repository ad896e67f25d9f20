/*
 * Both constructors select the truncated PDF417 symbology and turn on compact layout, and the
 * allowed-characters hint is read from ResourceStrings.
 */
using Bytescout.BarCode.Internal;

class TruncatedPdf417Barcode : Pdf417Encoder
{
    public TruncatedPdf417Barcode() => (symbologyType, compactLayout) = (TrueSymbologyType.PDF417Truncated, true);
    public TruncatedPdf417Barcode(BarcodeSymbology a) : base(a) => (symbologyType, compactLayout) = (TrueSymbologyType.PDF417Truncated, true);
    /// <summary>
    /// The hint text is looked up by a numeric key.
    /// </summary>
    public override string GetAllowedCharsHint() => ResourceStrings.akef("", 59274);
}
