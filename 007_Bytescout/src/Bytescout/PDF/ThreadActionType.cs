namespace Bytescout.PDF
{
	/// <summary>
	/// This chooses which field of ThreadActionSettings identifies the thread.
	/// </summary>
	public enum ThreadActionType
	{
		/// <summary>
		/// The Thread's title search type
		/// </summary>
		ThreadTitle = 2,
		/// <summary>
		/// The Thread's index search type
		/// </summary>
		ThreadIndex = 1,
		/// <summary>
		/// The Thread's class search type
		/// </summary>
		ThreadClass = 0
	}
}
