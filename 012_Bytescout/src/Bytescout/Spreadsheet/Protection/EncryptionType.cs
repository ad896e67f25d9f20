namespace Bytescout.Spreadsheet.Protection
{
	/// <summary>
	/// Workbook encryption type.
	/// </summary>
	public enum EncryptionType
	{
		/// <summary>
		/// XOR obfuscation method.
		/// </summary>
		XOR,
		/// <summary>
		/// RC4 &amp; RC4 \ RC4 CryptoAPI. Not compatible with Open Office.
		/// </summary>
		RC4,
		/// <summary>
		/// RC4 Compatible obfuscation. Compatible with Open Office and Excel.
		/// </summary>
		RC4Compatible
	}
}
