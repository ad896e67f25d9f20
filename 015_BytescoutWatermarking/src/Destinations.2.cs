/*
 * Output goes either to a specified directory or to the same directory.
 */
namespace Bytescout.Watermarking
{
	public enum Destinations
	{
		SpecifiedDirectory,
		SameDirectory
	}
}
