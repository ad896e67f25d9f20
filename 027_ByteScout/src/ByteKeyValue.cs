/// <summary>
/// Pairs a byte-array key with a byte-array value as one map entry.
/// </summary>
internal class ByteKeyValue
{
	public byte[] Key;

	public byte[] Value;

	public ByteKeyValue(byte[] key, byte[] value)
	{
		Key = key;
		Value = value;
	}
}
