/// <summary>
/// Pairs a source byte code with the target bytes it maps to.
/// </summary>
class ByteMapping
{
    public byte[] SourceBytes;
    public byte[] TargetBytes;

    public ByteMapping(byte[] source, byte[] target)
    {
        SourceBytes = source;
        TargetBytes = target;
    }
}
