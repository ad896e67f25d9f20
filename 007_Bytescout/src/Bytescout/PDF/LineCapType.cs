namespace Bytescout.PDF
{
	/// <summary>
	/// The line cap type
	/// </summary>
	public enum LineCapType
	{
		/// <summary>
		/// ProjectingSquare
		/// </summary>
		ProjectingSquare = 2,
		/// <summary>
		/// Round
		/// </summary>
		Round = 1,
		/// <summary>
		/// ButtEnd
		/// </summary>
		ButtEnd = 0
	}
}
