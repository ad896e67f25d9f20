namespace Bytescout.PDF
{
	/// <summary>
	/// The horizontal justification type
	/// </summary>
	public enum HorizontalJustificationType
	{
		/// <summary>
		/// Right
		/// </summary>
		Right = 2,
		/// <summary>
		/// Center
		/// </summary>
		Center = 1,
		/// <summary>
		/// Left
		/// </summary>
		Left = 0
	}
}
