using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Bytescout.Watermarking
{
	/// <summary>
	/// Action over the file if specified one already exists.
	/// </summary>
	public enum FileExistsActions
	{
		/// <summary>
		/// Rename New File.
		/// </summary>
		Rename = 0, 

		/// <summary>
		/// Back Up Old File and Overwrite.
		/// </summary>
		OverwriteWithBackup = 1, 

		/// <summary>
		/// Overwrite Old File Without Backup.
		/// </summary>
		OverwriteWithoutBackup = 2
	}

	/// <summary>
	/// Actio over the file if specified one already exists for process multiple files.
	/// </summary>
	public enum FileExistsActions2
	{
		/// <summary>
		/// Overwrite.
		/// </summary>
		Overwrite = 0, 

		/// <summary>
		/// Overwrite All.
		/// </summary>
		OverwriteAll = 1, 

		/// <summary>
		/// Skip on overwriting.
		/// </summary>
		Skip = 2, 

		/// <summary>
		/// Abort whole overwrite opertaion.
		/// </summary>
		Abort = 3
	}
}
