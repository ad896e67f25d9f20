using System.Collections.Generic;
using System.IO;

/// <summary>
/// The MQ arithmetic decoder of JPEG 2000 code-blocks (ITU-T T.800 Annex C): Initialize reads a
/// code-block's first segment, Append adds further segments, Start begins decoding and
/// DecodeBit decodes one decision in a context.
/// </summary>
internal class ArithmeticDecoder
{
	private static readonly uint[] Qe =
	{
		0x5601, 0x3401, 0x1801, 0x0AC1, 0x0521, 0x0221, 0x5601, 0x5401, 0x4801, 0x3801, 0x3001, 0x2401,
		0x1C01, 0x1601, 0x5601, 0x5401, 0x5101, 0x4801, 0x3801, 0x3401, 0x3001, 0x2801, 0x2401, 0x2201,
		0x1C01, 0x1801, 0x1601, 0x1401, 0x1201, 0x1101, 0x0AC1, 0x09C1, 0x08A1, 0x0521, 0x0441, 0x02A1,
		0x0221, 0x0141, 0x0111, 0x0085, 0x0049, 0x0025, 0x0015, 0x0009, 0x0005, 0x0001, 0x5601
	};

	private static readonly int[] NextMps =
	{
		1, 2, 3, 4, 5, 38, 7, 8, 9, 10, 11, 12, 13, 29, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24,
		25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 45, 46
	};

	private static readonly int[] NextLps =
	{
		1, 6, 9, 12, 29, 33, 6, 14, 14, 14, 17, 18, 20, 21, 14, 14, 15, 16, 17, 18, 19, 19, 20, 21,
		22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 46
	};

	private static readonly bool[] Switch =
	{
		true, false, false, false, false, false, true, false, false, false, false, false, false, false, true
	};

	private readonly List<byte> data = new List<byte>();

	private Stream source;

	private int position;

	private uint c;

	private uint a;

	private int ct;

	internal void Initialize(Stream stream, int length)
	{
		source = stream;
		data.Clear();
		Append(length);
	}

	internal void Append(int length)
	{
		byte[] buffer = new byte[length];
		int read = 0;
		while (read < length)
		{
			int count = source.Read(buffer, read, length - read);
			if (count <= 0)
				break;
			read += count;
		}
		for (int i = 0; i < read; i++)
			data.Add(buffer[i]);
	}

	internal void Start()
	{
		position = 0;
		c = (uint)Byte(0) << 16;
		ByteIn();
		c <<= 7;
		ct -= 7;
		a = 0x8000;
	}

	internal void Finish()
	{
	}

	internal int DecodeBit(uint context, ContextStates states)
	{
		int index = states.Index[context];
		int mps = states.Mps[context];
		uint qe = Qe[index];
		int decision;
		a -= qe;
		if ((c >> 16) < qe)
		{
			// The less probable sub-interval is the lower one (conditional exchange).
			if (a < qe)
			{
				decision = mps;
				states.Index[context] = NextMps[index];
			}
			else
			{
				decision = 1 - mps;
				if (index < Switch.Length && Switch[index])
					states.Mps[context] = 1 - mps;
				states.Index[context] = NextLps[index];
			}
			a = qe;
		}
		else
		{
			c -= qe << 16;
			if ((a & 0x8000) != 0)
				return mps;
			if (a < qe)
			{
				decision = 1 - mps;
				if (index < Switch.Length && Switch[index])
					states.Mps[context] = 1 - mps;
				states.Index[context] = NextLps[index];
			}
			else
			{
				decision = mps;
				states.Index[context] = NextMps[index];
			}
		}
		do
		{
			if (ct == 0)
				ByteIn();
			a <<= 1;
			c <<= 1;
			ct--;
		}
		while ((a & 0x8000) == 0);
		return decision;
	}

	private int Byte(int index)
	{
		return index < data.Count ? data[index] : 0xFF;
	}

	private void ByteIn()
	{
		if (Byte(position) == 0xFF)
		{
			if (Byte(position + 1) > 0x8F)
			{
				c += 0xFF00;
				ct = 8;
			}
			else
			{
				position++;
				c += (uint)Byte(position) << 9;
				ct = 7;
			}
		}
		else
		{
			position++;
			c += (uint)Byte(position) << 8;
			ct = 8;
		}
	}
}
