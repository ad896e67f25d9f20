namespace Bytescout.Watermarking
{
	public enum Destinations
	{
		SpecifiedDirectory,
		SameDirectory
	}
}
