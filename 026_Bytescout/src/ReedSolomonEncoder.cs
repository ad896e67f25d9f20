/// <summary>
/// Reed-Solomon encoder over GF(2^m) (MaxiCode error correction).
/// </summary>
internal class ReedSolomonEncoder : ReedSolomonEncoder2
{
	public ReedSolomonEncoder(int primitive) : base(primitive)
	{
	}

	public int[] zpd(byte[] data, int eccCount)
	{
		return ComputeRemainder(data, eccCount);
	}
}
