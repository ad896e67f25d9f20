/// <summary>
/// A CellReference read from a buffer, parsed exactly like its base.
/// </summary>
internal class ExtendedCellReference : CellReference
{

	internal ExtendedCellReference(byte[] buffer, ushort position) : base(buffer, position)
	{
	}
}
