/// <summary>
/// Abstract contract for area reference tokens. Each area token type implements these eight
/// accessors over its own byte layout, so callers can read and change bounds and relativity flags
/// without knowing the layout.
/// </summary>
abstract class AreaPtgBase : ValueRecord
{
    abstract public uint FirstRow { get; set; }
    abstract public uint LastRow { get; set; }
    abstract public uint FirstColumn { get; set; }
    abstract public uint LastColumn { get; set; }
    abstract public bool FirstRowRelative { get; set; }
    abstract public bool LastRowRelative { get; set; }
    abstract public bool FirstColumnRelative { get; set; }
    abstract public bool LastColumnRelative { get; set; }
    internal AreaPtgBase(byte[] buffer, ushort position) : base(buffer, position) { }
    internal AreaPtgBase(byte code) : base(code) { }
}
