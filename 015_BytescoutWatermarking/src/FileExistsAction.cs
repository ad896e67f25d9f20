/*
 * Choices for a file that already exists; each has an All variant, plus Abort.
 */
namespace Bytescout.Watermarking
{
	public enum FileExistsAction
	{
		Overwrite,
		OverwriteAll,
		Rename,
		RenameAll,
		Backup,
		BackupAll,
		Skip,
		SkipAll,
		Abort
	}
}
