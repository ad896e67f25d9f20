/*
 * Destination choices; Directory and FixDetailedImage share the value of SpecifiedDirectory.
 */
namespace Bytescout.Watermarking
{
	public enum Destinations
	{
		SpecifiedDirectory,
		SameDirectory,
		Directory = SpecifiedDirectory,
		FixDetailedImage = SpecifiedDirectory
	}
}
