namespace Bytescout.MSCompoundFile
{
	public enum HashAlgorithmID : int
	{
		/// <summary>
		/// Hash algorithm identifiers, where zero means ByFlags and SHA1 has its own code.
		/// </summary>
		ByFlags = 0,
		SHA1 = 32772,
	}
}
