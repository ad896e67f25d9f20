internal partial class BlockHashAlgorithm : HashAlgorithmBase
{
	public BlockHashAlgorithm()
	{
		// Sixteen slots hold one block as 32-bit words, and pou counts how many are filled.
		this.pot = new int[16];
		this.__n216a6bbd2653609466e44d1a();
	}

	public override string AlgorithmName
	{
		get
		{
			return StringResources.vtj(57002);
		}
	}

	/// <summary>
	/// The 32 bytes match the eight 4-byte words that the output method writes.
	/// </summary>
	public override int HashSize()
	{
		return 32;
	}

	/// <summary>
	/// Each call takes only four bytes from offset, not a whole block.
	/// </summary>
	internal override void ProcessBlock(byte[] input, int offset)
	{
		// The four bytes are packed little-endian: bytes 01 02 03 04 give the word 0x04030201.
		this.pot[this.pou++] = (input[offset] & 255) | ((input[offset + 1] & 255) << 8) | ((input[offset + 2] & 255) << 16) | ((input[offset + 3] & 255) << 24);
		// The block is processed only once the 16th word arrives.
		if (this.pou == 16)
		{
			this.__naa52cd823b66ae2f51565341();
		}
	}

	internal override void AppendBitLength(long bitLength)
	{
		// Slots 14 and 15 are kept for the length, so a block with more than 14 words is processed
		// first.
		if (this.pou > 14)
		{
			this.__naa52cd823b66ae2f51565341();
		}
		// The low 32 bits go in slot 14 and the high bits in slot 15, so a bitLength of
		// 0x100000008 stores 8 and 1.
		this.pot[14] = (int)(bitLength & 4294967295L);
		// Shifting as ulong stops the sign bit from spreading into the high word.
		this.pot[15] = (int)((ulong)bitLength >> 32);
	}

	/// <summary>
	/// Writes the word little-endian, so output needs four bytes from offset.
	/// </summary>
	private void UnpackWord(int word, byte[] output, int offset)
	{
		output[offset] = (byte)word;
		output[offset + 1] = (byte)(word >> 8);
		output[offset + 2] = (byte)(word >> 16);
		output[offset + 3] = (byte)(word >> 24);
	}

	/// <summary>
	/// Writes eight words (32 bytes) from offset, then repeats the constructor's call.
	/// </summary>
	public override int __n5af0acca57065538ce20fc86(byte[] output, int offset)
	{
		this.ztd();
		this.UnpackWord(this.pok, output, offset);
		this.UnpackWord(this.pol, output, offset + 4);
		this.UnpackWord(this.pom, output, offset + 8);
		this.UnpackWord(this.pon, output, offset + 12);
		this.UnpackWord(this.poo, output, offset + 16);
		this.UnpackWord(this.pop, output, offset + 20);
		this.UnpackWord(this.poq, output, offset + 24);
		this.UnpackWord(this.por, output, offset + 28);
		this.__n216a6bbd2653609466e44d1a();
		return 32;
	}

	private int RotateLeft(int value, int count)
	{
		// The uint cast gives a logical right shift, so the bits that wrap round carry no sign
		// fill.
		return value << count | (int)((uint)value >> (32 - count));
	}

	private int F1(int x, int y, int z)
	{
		return x ^ y ^ z;
	}

	private int F2(int x, int y, int z)
	{
		// Takes bits of y where x is 1 and bits of z where x is 0.
		return (x & y) | (~x & z);
	}

	private int F3(int x, int y, int z)
	{
		return (x | ~y) ^ z;
	}

	private int F4(int x, int y, int z)
	{
		// Takes bits of x where z is 1 and bits of y where z is 0.
		return (x & z) | (y & ~z);
	}

	private int Round1(int a, int b, int c, int d, int x, int s)
	{
		// The sum wraps modulo 2^32. Round1 and ParallelRound1 add no constant, and the other
		// pairs differ only in the constant added.
		return this.RotateLeft(a + this.F1(b, c, d) + x, s);
	}

	private int Round2(int a, int b, int c, int d, int x, int s)
	{
		return this.RotateLeft(a + this.F2(b, c, d) + x + 1518500249, s);
	}

	private int Round3(int a, int b, int c, int d, int x, int s)
	{
		return this.RotateLeft(a + this.F3(b, c, d) + x + 1859775393, s);
	}

	private int Round4(int a, int b, int c, int d, int x, int s)
	{
		return this.RotateLeft(a + this.F4(b, c, d) + x + -1894007588, s);
	}

	private int ParallelRound1(int a, int b, int c, int d, int x, int s)
	{
		return this.RotateLeft(a + this.F1(b, c, d) + x, s);
	}

	private int ParallelRound2(int a, int b, int c, int d, int x, int s)
	{
		return this.RotateLeft(a + this.F2(b, c, d) + x + 1836072691, s);
	}

	private int ParallelRound3(int a, int b, int c, int d, int x, int s)
	{
		return this.RotateLeft(a + this.F3(b, c, d) + x + 1548603684, s);
	}

	private int ParallelRound4(int a, int b, int c, int d, int x, int s)
	{
		return this.RotateLeft(a + this.F4(b, c, d) + x + 1352829926, s);
	}
}
