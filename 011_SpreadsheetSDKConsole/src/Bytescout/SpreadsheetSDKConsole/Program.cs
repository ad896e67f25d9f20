using Bytescout.Spreadsheet;

namespace Bytescout.SpreadsheetSDKConsole
{
    // This enum is responsible for input formats.
	public enum InputFormat
	{
		/// <summary>
		/// Default zero value, so an unset or unrecognised input format reads as Unknown.
		/// </summary>
		Unknown,
		XLS,
		XLSX,
		CSV,
		TXT,
		ODS
	}

    // This enum manages the possible output file formats.
	public enum OutputFormat
	{
		XLS,
		XLSX,
		CSV,
		TXT,
        HTML
	}

    // This enum controls the actions when output file already exists.
	public enum FileExistsAction
	{
		/// <summary>
		/// The All variants apply one choice to every remaining file.
		/// </summary>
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
