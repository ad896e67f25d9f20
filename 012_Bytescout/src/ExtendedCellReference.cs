internal class ExtendedCellReference : CellReference
{

	internal ExtendedCellReference(byte[] b, ushort c) : base(b, c)
	{
	}
}
