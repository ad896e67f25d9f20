namespace Bytescout.PDF
{
	/// <summary>
	/// The image compression type
	/// </summary>
	public enum ImageCompressionType
	{
		/// <summary>
		/// CCITT4
		/// </summary>
		CCITT42D = 3,
		/// <summary>
		/// JBIG2
		/// </summary>
		JBIG2 = 2,
		/// <summary>
		/// JPEG
		/// </summary>
		JPEG = 1,
		/// <summary>
		/// Flate
		/// </summary>
		Flate = 0
	}
}
