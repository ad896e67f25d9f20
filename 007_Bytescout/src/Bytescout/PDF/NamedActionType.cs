namespace Bytescout.PDF
{
	/// <summary>
	/// The named action type
	/// </summary>
	public enum NamedActionType
	{
		/// <summary>
		/// LastPage
		/// </summary>
		LastPage = 3,
		/// <summary>
		/// FirstPage
		/// </summary>
		FirstPage = 2,
		/// <summary>
		/// PreviousPage
		/// </summary>
		PreviousPage = 1,
		/// <summary>
		/// NextPage
		/// </summary>
		NextPage = 0
	}
}
