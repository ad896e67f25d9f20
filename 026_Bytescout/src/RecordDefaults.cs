/// <summary>
/// Subclass that supplies its own label, reports a fixed code of 48, and on default setup runs the
/// base defaults before overwriting eight fields with fixed values.
/// </summary>
internal class RecordDefaults : aul
{
    public RecordDefaults()
    {
    }

    public RecordDefaults(RecordDefaults barcode)
        : base(barcode)
    {
    }

    public override string Label
    {
        get { return ResourceStrings.vug(58152); }
    }

    public override int Code()
    {
        return 48;
    }

    public override void InitializeDefaults()
    {
        // Runs first so the assignments below replace whatever the base sets for these fields.
        base.InitializeDefaults();
        plp = 1526699215303891257;
        pln = 7105036623409894663;
        plr = -8163818279084223215;
        plm = -3766243637369397544;
        plq = 7436329637833083697;
        plo = -7973340178411365097;
        pls = -2662702644619276377;
        plt = 5167115440072839076;
    }
}
