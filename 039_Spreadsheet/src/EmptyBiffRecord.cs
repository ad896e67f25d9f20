/// <summary>
/// Wraps a record at a buffer offset and adds no members to RecordBase.
/// </summary>
internal class EmptyBiffRecord : RecordBase
{
	internal EmptyBiffRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset){ }

	internal EmptyBiffRecord(byte[] inbuffer) : this(inbuffer, 0){ }
}
