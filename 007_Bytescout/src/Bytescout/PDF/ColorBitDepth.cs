namespace Bytescout.PDF
{
	/// <summary>
	/// The color bit depth
	/// </summary>
	public enum ColorBitDepth
	{
		/// <summary>
		/// Each value equals the bits per component; for example, _8bit is 8.
		/// </summary>
		_16bit = 16,
		_8bit = 8,
		_4bit = 4,
		_2bit = 2,
		_1bit = 1
	}
}
