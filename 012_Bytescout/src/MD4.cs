using System;

/// <summary>
/// MD4 message digest (RFC 1320); the drawing records identify a picture by the MD4 hash of
/// its bytes.
/// </summary>
internal class MD4
{
	public byte[] GetByteHashFromBytes(byte[] input)
	{
		uint a = 0x67452301, b = 0xefcdab89, c = 0x98badcfe, d = 0x10325476;
		long bitLength = (long)input.Length * 8;
		int paddedLength = ((input.Length + 8) / 64 + 1) * 64;
		byte[] message = new byte[paddedLength];
		Array.Copy(input, message, input.Length);
		message[input.Length] = 0x80;
		BitConverter.GetBytes(bitLength).CopyTo(message, paddedLength - 8);
		uint[] x = new uint[16];
		for (int block = 0; block < paddedLength; block += 64)
		{
			for (int i = 0; i < 16; i++)
				x[i] = BitConverter.ToUInt32(message, block + i * 4);
			uint aa = a, bb = b, cc = c, dd = d;
			int[] s1 = { 3, 7, 11, 19 };
			for (int i = 0; i < 16; i++)
			{
				uint f = (b & c) | (~b & d);
				uint t = Rotate(a + f + x[i], s1[i % 4]);
				a = d; d = c; c = b; b = t;
			}
			int[] s2 = { 3, 5, 9, 13 };
			for (int i = 0; i < 16; i++)
			{
				int k = (i % 4) * 4 + i / 4;
				uint g = (b & c) | (b & d) | (c & d);
				uint t = Rotate(a + g + x[k] + 0x5a827999, s2[i % 4]);
				a = d; d = c; c = b; b = t;
			}
			int[] s3 = { 3, 9, 11, 15 };
			int[] order = { 0, 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15 };
			for (int i = 0; i < 16; i++)
			{
				uint h = b ^ c ^ d;
				uint t = Rotate(a + h + x[order[i]] + 0x6ed9eba1, s3[i % 4]);
				a = d; d = c; c = b; b = t;
			}
			a += aa; b += bb; c += cc; d += dd;
		}
		byte[] hash = new byte[16];
		BitConverter.GetBytes(a).CopyTo(hash, 0);
		BitConverter.GetBytes(b).CopyTo(hash, 4);
		BitConverter.GetBytes(c).CopyTo(hash, 8);
		BitConverter.GetBytes(d).CopyTo(hash, 12);
		return hash;
	}

	private static uint Rotate(uint value, int bits)
	{
		return (value << bits) | (value >> (32 - bits));
	}
}
