/// <summary>
/// Abstract Symbology base whose constructors defer to Symbology, adding one rule for caption
/// display.
/// </summary>
internal abstract class BarcodeSymbology : Symbology {
    public BarcodeSymbology() {
    }


    public BarcodeSymbology(Bytescout.BarCode.Internal.TrueSymbologyType symbologyType) 
        : base(symbologyType) {
    }


    public BarcodeSymbology(Symbology source, 
        Bytescout.BarCode.Internal.TrueSymbologyType symbologyType)
        : base(source, symbologyType) {
    }

    protected override bool ShowCaption {
        get {
            // Caption appears only when flagged and not stacked, so a stacked symbology never
            // shows one, even when flagged.
            return IsFlagged && !IsStacked;
        }
    }
} 
