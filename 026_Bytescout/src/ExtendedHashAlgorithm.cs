/// <summary>
/// Names itself from the string table, reports a 48-byte digest size, and copies through the base
/// constructor.
/// </summary>
internal class ExtendedHashAlgorithm : ExtendedHashAlgorithmBase
{
	public ExtendedHashAlgorithm()
	{
	}

	public ExtendedHashAlgorithm(ExtendedHashAlgorithm source) : base(source)
	{
	}

	public override string AlgorithmName
	{
		get
		{
			return StringResources.vtj(57397);
		}
	}

	public override int HashSize()
	{
		return 48;
	}
}
