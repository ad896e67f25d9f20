/// <summary>
/// Adds no fields to RecordBase; the one-argument constructor reads from offset 0.
/// </summary>
internal class BlankRecord2 : RecordBase
{
    internal BlankRecord2(byte[] data) : this(data, 0u)
    {
    }

    internal BlankRecord2(byte[] data, uint offset) : base(data, offset)
    {
    }
}
