/// <summary>
/// CRC-8 table over a generator polynomial (Plessey check bits).
/// </summary>
internal class Crc8Table : Crc8Calculator
{
	public Crc8Table(int polynomial) : base(polynomial)
	{
	}

	public byte ComputeChecksum(byte[] buffer)
	{
		return Compute(buffer);
	}
}
