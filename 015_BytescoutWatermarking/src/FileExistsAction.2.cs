/*
 * Choices for when an output file already exists, most of them paired with an All variant, plus
 * Abort. The handler receives the action by reference, so it can replace the value it is given.
 */
using System.Drawing.Imaging;
using System.Drawing.Text;
using Bytescout.Watermarking.Properties;
using Bytescout.Watermarking.Presets;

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

	public delegate void FileExistsEventHandler(string processedFile, ref FileExistsAction action);
}
