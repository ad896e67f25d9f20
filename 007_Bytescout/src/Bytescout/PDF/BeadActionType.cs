namespace Bytescout.PDF
{
	/// <summary>
	/// The type of the Bead search expression
	/// </summary>
	public enum BeadActionType
	{
		/// <summary>
		/// The Bead's index
		/// </summary>
		BeadIndex = 1,
		/// <summary>
		/// The Bead's class
		/// </summary>
		BeadClass = 0
	}
}
