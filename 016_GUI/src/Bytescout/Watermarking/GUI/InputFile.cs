namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Input file object with root support
	/// </summary>
	public class InputFile
	{
		/// <summary>
		/// File path
		/// </summary>
		public string path;
		/// <summary>
		/// SubDir support (root derictory for output creation)
		/// </summary>
		public string root;

		/// <summary>
		/// Initialization
		/// </summary>
		public InputFile(string path)
		{
			// With no root the file is written through the engine's default output naming.
			this.path = path;
			this.root = null;
		}

		/// <summary>
		/// Initialization
		/// </summary>
		public InputFile(string path, string root)
		{
			this.path = path;
			// root must be a prefix of path, because its length is cut from the start of path.
			this.root = root;
		}
	}
}
