namespace Bytescout.PDF
{
	/// <summary>
	///  The line join type
	/// </summary>
	public enum LineJoinType
	{
		/// <summary>
		/// SetBevelSize is the name given to value 0.
		/// </summary>
		Bevel = 2,
		Round = 1,
		SetBevelSize = 0
	}
}
