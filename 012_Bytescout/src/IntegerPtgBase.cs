/// <summary>
/// Base for small special constant tokens; parsed instances are marked ViewKind.Special.
/// </summary>
abstract class IntegerPtgBase : ConstantToken
{
    internal IntegerPtgBase(byte[] buffer, ushort position) : base(buffer, position) { options = ViewKind.Special; }
    internal IntegerPtgBase(byte code) : base(code) { }
}
