namespace Bytescout.PDF
{
	/// <summary>
	/// The security key length
	/// </summary>
	public enum SecurityKeyLength
	{
		/// <summary>
		/// 128 Bit AES
		/// </summary>
		_128BitAES = 2,
		/// <summary>
		/// 128 Bit
		/// </summary>
		_128Bit = 1,
		/// <summary>
		/// 40 Bit
		/// </summary>
		_40Bit = 0
	}
}
