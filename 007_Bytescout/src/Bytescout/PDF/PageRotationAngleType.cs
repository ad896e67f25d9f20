namespace Bytescout.PDF
{
	/// <summary>
	/// The page rotation angle type
	/// </summary>
	public enum PageRotationAngleType
	{
		/// <summary>
		/// _270deg
		/// </summary>
		_270deg = 3,
		/// <summary>
		/// _180deg
		/// </summary>
		_180deg = 2,
		/// <summary>
		/// _90deg
		/// </summary>
		_90deg = 1,
		/// <summary>
		/// _0deg
		/// </summary>
		_0deg = 0
	}
}
