/*
 * Four ways to write a file name: with or without its extension, as the full path, or as the
 * directory.
 */
namespace Bytescout.Watermarking
{
	public enum FileNameFormat
	{
		FilenameWithExtension,
		FileNameWithoutExtension,
		FullPath,
		Directory
	}
}
