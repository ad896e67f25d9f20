/// <summary>
/// Base for constant tokens; both constructors mark the instance as ViewKind.Value.
/// </summary>
abstract class ValuePtgBase : ValueRecord
{
    internal ValuePtgBase(byte[] buffer, ushort position) : base(buffer, position) { options = ViewKind.Value; }
    internal ValuePtgBase(byte code) : base(code) { options = ViewKind.Value; }
}
