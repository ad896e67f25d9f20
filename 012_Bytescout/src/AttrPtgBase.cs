/// <summary>
/// Base for control tokens; the code-only constructor creates a one-byte data array holding that
/// code.
/// </summary>
abstract class AttrPtgBase : BiffRecord
{
    internal AttrPtgBase(byte[] buffer, ushort position) : base(buffer, position) { options = ViewKind.Control; }
    internal AttrPtgBase(byte code) : base(code)
    {
        data = new byte[] { code };
        options = ViewKind.Control;
    }
}
