/// <summary>
/// Wraps a record at a buffer offset and adds no members to RecordBase.
/// </summary>
internal class EmptyRecord2 : RecordBase
{
	internal EmptyRecord2(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset){ }
	
	internal EmptyRecord2(byte[] inbuffer) : this(inbuffer, 0){ }
}
