using System;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// What the wizard does after a conversion when Finish is pressed.
	/// </summary>
	public enum FinalActions
	{
		Explore,
		StartAgain,
		Close
	}

	/// <summary>
	/// Answers to the "file exists" question. The "All" variants stand for the rest of the batch.
	/// </summary>
	public enum FileExistsAction
	{
		Overwrite,
		OverwriteAll,
		Rename,
		RenameAll,
		Skip,
		SkipAll,
		Abort
	}

	public delegate void ProgressEventHandler(double total, double percent, string status, string fileName, ref bool cancel);

	public delegate void UserActionRequiredEventHandler(string fileName, Exception error, ref bool cancel);

	public delegate void FileExistsEventHandler(string filePath, ref FileExistsAction action);
}
