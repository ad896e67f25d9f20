/// <summary>
/// Abstract component base that defines readiness from two inherited flags; its constructors only
/// forward to the base.
/// </summary>
internal abstract class ReadyStateBase : ComponentBase
{
    public ReadyStateBase() { }

    public ReadyStateBase(ComponentOptions encoder) : base(encoder) { }

    public ReadyStateBase(ComponentBase parent, ComponentOptions encoder) : base(parent, encoder) { }

    protected override bool IsReady
    {
        // Ready only when text mode is supported and IsDmRegistered is false.
        get { return SupportsTextMode && !IsDmRegistered; }
    }
}
