namespace Bytescout.PDF
{
	/// <summary>
	/// The page box type
	/// </summary>
	public enum PageBoxType
	{
		/// <summary>
		/// Values run from Media at 0 up to Art at 4.
		/// </summary>
		Art = 4,
		Trim = 3,
		Bleed = 2,
		Crop = 1,
		Media = 0
	}
}
