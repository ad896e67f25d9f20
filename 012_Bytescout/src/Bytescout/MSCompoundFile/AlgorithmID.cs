namespace Bytescout.MSCompoundFile
{
	public enum AlgorithmID : int
	{
		/// <summary>
		/// Numeric cipher identifiers: RC4, three AES key sizes, or ByFlags as zero.
		/// </summary>
		ByFlags = 0,
		RC4 = 26625,
		AES128 = 26126,
		AES192 = 26127,
		AES256 = 26128,
	}
}
