/// <summary>
/// Plain fields for L, A and B ranges and offsets, plus an illuminant.
/// </summary>
internal class ImageGeometry
{
	public int RangeL;
	public int OffsetL;
	public int RangeA;
	public int OffsetA;
	public int RangeB;
	public int OffsetB;
	public int Illuminant;
}
