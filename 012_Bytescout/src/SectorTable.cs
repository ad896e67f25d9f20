using System;
using System.IO;

internal class SectorTable : IAllocationTable
{
	public SectorTable(Stream b, CompoundFileHeader c)
	{
		stream = b;
		lock (stream)
		{
			if (c.ijb == 0U || c.ijb > (uint)int.MaxValue)
			{
				throw new FormatException("Invalid sector size.");
			}
			sectorSize = (int)c.ijb;
			long fileSectors = stream.Length / sectorSize;
			if ((long)c.ijd > fileSectors || (long)c.ijj > fileSectors)
			{
				throw new FormatException("Invalid sector count.");
			}
			masterTable = new IntList((int)c.ijd);
			int i = 0;
			while ((long)i < (long)((ulong)c.ijd))
			{
				if (i >= 109)
				{
					break;
				}
				masterTable.dji(c.dnd(i));
				i++;
			}
			uint extraSectors = c.ijj;
			if (extraSectors != 0U)
			{
				if (sectorSize < 512)
				{
					throw new FormatException("Invalid sector size.");
				}
				uint num = c.iji;
				byte[] array = new byte[sectorSize];
				uint num2 = 0U;
				while (extraSectors > 0U)
				{
					masterTable.iia += 128;
					if (num2 == 0U || num - num2 != 1U)
					{
						stream.Seek((long)((ulong)(num + 1U)) * (long)sectorSize, SeekOrigin.Begin);
					}
					num2 = num;
					stream.Read(array, 0, sectorSize);
					int num3 = 0;
					uint num4 = BitConverter.ToUInt32(array, num3);
					while (num3 < 508 && num4 != uint.MaxValue)
					{
						masterTable.dji(num4);
						num3 += 4;
						num4 = BitConverter.ToUInt32(array, num3);
					}
					if (num4 == uint.MaxValue)
					{
						break;
					}
					if (extraSectors > 1U)
					{
						num = num4;
					}
					else
					{
						masterTable.dji(num4);
					}
					extraSectors -= 1U;
				}
			}
			sectorCount = masterTable.iib;
			if (sectorCount < 0 || (long)sectorSize * (long)sectorCount > stream.Length)
			{
				throw new FormatException("Invalid sector count.");
			}
			uint num5 = 0U;
			uint num6 = 0U;
			byte[] array2 = new byte[sectorSize];
			using (MemoryStream memoryStream = new MemoryStream(sectorSize * sectorCount))
			{
				for (int j = 0; j < sectorCount; j++)
				{
					num5 = masterTable[j];
					if (num5 == 4294967294U)
					{
						stream.Seek((long)((ulong)(num6 + 1U)) * (long)sectorSize, SeekOrigin.Begin);
					}
					else if (num6 == 0U || num5 - num6 != 1U)
					{
						stream.Seek((long)((ulong)(num5 + 1U)) * (long)sectorSize, SeekOrigin.Begin);
					}
					num6 = num5;
					stream.Read(array2, 0, sectorSize);
					memoryStream.Write(array2, 0, sectorSize);
				}
				memoryStream.Seek(0L, SeekOrigin.Begin);
				BinaryReader binaryReader = new BinaryReader(memoryStream);
				dma = (int)memoryStream.Length / 4;
				dlz = new IntList(dma);
				for (int k = 0; k < dma; k++)
				{
					dlz.dji(binaryReader.ReadUInt32());
				}
				binaryReader.Close();
				memoryStream.Close();
			}
		}
	}

	public SectorTable()
	{
		dma = 0;
		dlz = new IntList();
	}

	public override uint GetNextSector(uint b)
	{
		if (dlz.iib <= (long)((ulong)b))
		{
			throw new ArgumentOutOfRangeException("iSecID");
		}
		uint num = dlz[(int)b];
		if (num == 4294967293U || num == 4294967292U)
		{
			throw new InvalidOperationException("The sector is free or end of chain.");
		}
		return num;
	}

	public uint ReadSector(int b)
	{
		if (b >= dlz.iib)
		{
			throw new ArgumentOutOfRangeException("iSecID");
		}
		return dlz[b];
	}

	public override void Add(uint b)
	{
		dlz.dji(b);
	}

	public override void Set(int b, uint c)
	{
		int num = b;
		while (num >= dlz.iib)
		{
			dlz.dji(uint.MaxValue);
			if (b < dlz.iib)
			{
				break;
			}
		}
		dlz[b] = c;
		isModified = true;
	}

	public override void Flush()
	{
		dlz.djj();
		if (masterTable != null)
		{
			masterTable.djj();
		}
	}

	public int SectorCount
	{
		get
		{
			return sectorCount;
		}
	}

	public override int Count()
	{
		return dlz.iib;
	}

	public byte[] ToByteArray()
	{
		ByteWriter byteWriter = new ByteWriter();
		for (int i = 0; i < dlz.iib; i++)
		{
			byteWriter.dar(BitConverter.GetBytes(dlz[i]));
		}
		return byteWriter.daw();
	}

	private Stream stream;

	private IntList masterTable;

	private int sectorCount;

	private int sectorSize;

	internal bool isModified;
}
