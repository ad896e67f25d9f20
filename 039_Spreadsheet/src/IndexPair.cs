/// <summary>
/// Value pair of two 16-bit indices, filled in constructor argument order.
/// </summary>
internal struct IndexPair
{
	public ushort First;

	public ushort Second;

	public IndexPair(ushort rowIndex, ushort colIndex)
	{
		this.First = rowIndex;
		this.Second = colIndex;
	}
}
