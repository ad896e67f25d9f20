namespace Bytescout.PDF
{
	/// <summary>
	/// The page orientation type
	/// </summary>
	public enum PageOrientationType
	{
		/// <summary>
		/// LandScape
		/// </summary>
		LandScape = 1,
		/// <summary>
		/// Portrait
		/// </summary>
		Portrait = 0
	}
}
