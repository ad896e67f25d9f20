/// <summary>
/// Contract shared by tables read from a ByteStream and reserialized to bytes.
/// </summary>
abstract class SubtableBase
{
	public abstract void ReadFrom(ByteStream bytes, int single_offset, int single_size);

	public abstract byte[] ToBytes(ushort[] gid_translate);
}
