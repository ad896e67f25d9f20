namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// One entry of the input list: a file path or URL, and for files found by a folder scan the
	/// folder that was picked, so the output keeps the subfolders below it.
	/// </summary>
	public class InputFile
	{
		public string Path;
		public string Root;

		public InputFile(string path)
		{
			Path = path;
		}

		public InputFile(string path, string root)
		{
			Path = path;
			Root = root;
		}
	}
}
