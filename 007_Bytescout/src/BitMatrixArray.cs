/// <summary>
/// Holds a fixed number of bitmap slots under a handle, typed as a bitmap array. Slots start null
/// until SetMatrix fills them, and indexes are checked only by the array.
/// </summary>
internal class BitMatrixArray : Element
{
	private int count;
	private BitMatrix[] matrices;

	public BitMatrixArray(uint handle, int count) : base(handle)
	{
		this.count = count;
		matrices = new BitMatrix[this.count];
	}

	public override SlotKind Type
	{
		get
		{
			return SlotKind.BitmapArray;
		}
	}

	public int Count
	{
		get
		{
			return count;
		}
	}

	public void SetMatrix(int index, BitMatrix matrix)
	{
		matrices[index] = matrix;
	}

	public BitMatrix GetMatrix(int index)
	{
		return matrices[index];
	}
}
