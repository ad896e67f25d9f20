/*
 * Ways to render a file name; TitleOnly shares the value of FileNameWithoutExtension.
 */
namespace Bytescout.Watermarking
{
	public enum FileNameFormat
	{
		FilenameWithExtension,
		FileNameWithoutExtension,
		FullPath,
		Directory,
		TitleOnly = FileNameWithoutExtension
	}
}
