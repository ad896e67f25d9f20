/// <summary>
/// The bytes of a BIFF record with the offset at which the record starts.
/// </summary>
internal class RecordBuffer
{
	private byte[] data;
	private int offset;

	public RecordBuffer(byte[] data, int offset)
	{
		this.data = data;
		this.offset = offset;
	}
}
