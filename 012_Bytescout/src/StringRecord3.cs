/*
 * Reads a text record whose character count sits at offset 6 and, when IsEnabled, a width flag
 * byte at 8; the text, a run count and a run table follow, and the getters derive each position
 * from CharCount and that flag.
 */
using System.Runtime.CompilerServices;
using System.Text;

internal class StringRecord3 : WordTripleRecord
{
	internal StringRecord3(byte[] data) : this(data, 0u)
	{
	}

	private Encoding textEncoding = Encoding.Default;

	internal StringRecord3(byte[] data, uint offset) : base(data, offset)
	{
	}

	public Encoding TextEncoding
	{
		get
		{
			return this.textEncoding;
		}
		set
		{
			this.textEncoding = value;
		}
	}

	public ushort CharCount
	{
		get
		{
			return this.ReadUInt16(6);
		}
	}

	public string Text
	{
		get
		{
			if (this.IsEnabled)
			{
				return StringCodec.ReadShortString(this.Data, this.Offset + 6);
			}
			return StringCodec.ReadShortAnsiString(this.Data, this.Offset + 6);
		}
	}

	public ushort RunCount
	{
		get
		{
			if (this.IsEnabled)
			{
				// With the flag bit set each character takes 2 bytes: CharCount 5 gives 8 + 10 + 1
				// = 19.
				return this.ReadByte(8 + this.CharCount * (((this.ReadByte(8) & 1) == 1) ? 2 : 1) + 1);
			}
			return this.ReadByte(8 + this.CharCount);
		}
	}

	public WordPair[] FormatRuns
	{
		get
		{
			PairListBuilder builder = new PairListBuilder();
			bool flag = this.IsEnabled;
			if (flag)
			{
				// Runs start two bytes past the run count, 21 in the example above, and take 4
				// bytes each.
				uint runsOffset = (uint)(8 + this.CharCount * (((this.ReadByte(8) & 1) == 1) ? 2 : 1) + 3);
				for (int i = 0; i < RunCount; i++)
				{
					ushort celRow;
					ushort celCol;
					if (this.IsEnabled)
					{
						celRow = this.ReadUInt16((int)runsOffset + i * 4);
						celCol = this.ReadUInt16((int)runsOffset + i * 4 + 2);
					}
					else
					{
						celRow = this.ReadByte((int)runsOffset + i * 2);
						celCol = this.ReadByte((int)runsOffset + i * 2 + 1);
						if (celCol > 4)
						{
							celCol -= 1;
						}
					}
					builder.Add(new WordPair(celRow, celCol));
				}
			}
			else
			{
				// Here characters take one byte each and runs follow the run count directly, 2
				// bytes per run; a second byte above 4 is lowered by 1, so 6 becomes 5.
				uint runsOffset = (uint)(8 + this.CharCount + 1);
				for (int j = 0; j < RunCount; j++)
				{
					bool wide = this.IsEnabled;
					ushort celRow2;
					ushort celCol2;
					if (wide)
					{
						celRow2 = this.ReadUInt16((int)runsOffset + j * 4);
						celCol2 = this.ReadUInt16((int)runsOffset + j * 4 + 2);
					}
					else
					{
						celRow2 = this.ReadByte((int)runsOffset + j * 2);
						celCol2 = this.ReadByte((int)runsOffset + j * 2 + 1);
						if (celCol2 > 4)
						{
							celCol2 -= 1;
						}
					}
					builder.Add(new WordPair(celRow2, celCol2));
				}
			}
			return builder.ToArray();
		}
	}
}
