namespace Bytescout.Watermarking
{
	public enum ActualSizeUnits
	{
		inches,
		cm,
		mm
	}
}
