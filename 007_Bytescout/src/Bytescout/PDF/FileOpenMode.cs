namespace Bytescout.PDF
{
	/// <summary>
	/// The file open mode
	/// </summary>
	public enum FileOpenMode
	{
		/// <summary>Read mode</summary>
		Read = 0,
		/// <summary>Write mode</summary>
		Write = 1
	}
}
