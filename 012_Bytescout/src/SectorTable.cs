using System;
using System.IO;

internal class SectorTable : IAllocationTable
{
	public SectorTable(Stream b, CompoundFileHeader c)
	{
		stream = b;
		lock (stream)
		{
			if (c.SectorSize == 0U || c.SectorSize > int.MaxValue)
			{
				throw new FormatException("Invalid sector size.");
			}
			sectorSize = (int)c.SectorSize;
			long fileSectors = stream.Length / sectorSize;
			if (c.FatSectorCount > fileSectors || c.DifatSectorCount > fileSectors)
			{
				throw new FormatException("Invalid sector count.");
			}
			masterTable = new IntList((int)c.FatSectorCount);
			int i = 0;
			while (i < (long)((ulong)c.FatSectorCount))
			{
				if (i >= 109)
				{
					break;
				}
				masterTable.Add(c.GetDifat(i));
				i++;
			}
			uint extraSectors = c.DifatSectorCount;
			if (extraSectors != 0U)
			{
				if (sectorSize < 512)
				{
					throw new FormatException("Invalid sector size.");
				}
				uint difatSector = c.FirstDifatSector;
				byte[] array = new byte[sectorSize];
				uint lastDifatSector = 0U;
				while (extraSectors > 0U)
				{
					masterTable.Capacity += 128;
					if (lastDifatSector == 0U || difatSector - lastDifatSector != 1U)
					{
						stream.Seek((long)((ulong)(difatSector + 1U)) * sectorSize, SeekOrigin.Begin);
					}
					lastDifatSector = difatSector;
					stream.Read(array, 0, sectorSize);
					int offset = 0;
					uint entry = BitConverter.ToUInt32(array, offset);
					while (offset < 508 && entry != uint.MaxValue)
					{
						masterTable.Add(entry);
						offset += 4;
						entry = BitConverter.ToUInt32(array, offset);
					}
					if (entry == uint.MaxValue)
					{
						break;
					}
					if (extraSectors > 1U)
					{
						difatSector = entry;
					}
					else
					{
						masterTable.Add(entry);
					}
					extraSectors -= 1U;
				}
			}
			sectorCount = masterTable.Count;
			if (sectorCount < 0 || sectorSize * (long)sectorCount > stream.Length)
			{
				throw new FormatException("Invalid sector count.");
			}
			uint sector = 0U;
			uint lastSector = 0U;
			byte[] array2 = new byte[sectorSize];
			using (MemoryStream memoryStream = new MemoryStream(sectorSize * sectorCount))
			{
				for (int j = 0; j < sectorCount; j++)
				{
					sector = masterTable[j];
					if (sector == 4294967294U)
					{
						stream.Seek((long)((ulong)(lastSector + 1U)) * sectorSize, SeekOrigin.Begin);
					}
					else if (lastSector == 0U || sector - lastSector != 1U)
					{
						stream.Seek((long)((ulong)(sector + 1U)) * sectorSize, SeekOrigin.Begin);
					}
					lastSector = sector;
					stream.Read(array2, 0, sectorSize);
					memoryStream.Write(array2, 0, sectorSize);
				}
				memoryStream.Seek(0L, SeekOrigin.Begin);
				BinaryReader binaryReader = new BinaryReader(memoryStream);
				size = (int)memoryStream.Length / 4;
				table = new IntList(size);
				for (int k = 0; k < size; k++)
				{
					table.Add(binaryReader.ReadUInt32());
				}
				binaryReader.Close();
				memoryStream.Close();
			}
		}
	}

	public SectorTable()
	{
		size = 0;
		table = new IntList();
	}

	public override uint ReadSector(uint b)
	{
		if (table.Count <= (long)((ulong)b))
		{
			throw new ArgumentOutOfRangeException("iSecID");
		}
		uint next = table[(int)b];
		if (next == 4294967293U || next == 4294967292U)
		{
			throw new InvalidOperationException("The sector is free or end of chain.");
		}
		return next;
	}

	public uint ReadSector(int b)
	{
		if (b >= table.Count)
		{
			throw new ArgumentOutOfRangeException("iSecID");
		}
		return table[b];
	}

	public override void WriteSector(uint b) => Add(b);

	public override void WriteSector(int b, uint c) => Set(b, c);

	public override int GetSectorCount() => Count();

	public void Add(uint b)
	{
		table.Add(b);
	}

	public void Set(int b, uint c)
	{
		int num = b;
		while (num >= table.Count)
		{
			table.Add(uint.MaxValue);
			if (b < table.Count)
			{
				break;
			}
		}
		table[b] = c;
		isModified = true;
	}

	public override void Flush()
	{
		table.Clear();
		if (masterTable != null)
		{
			masterTable.Clear();
		}
	}

	public int SectorCount
	{
		get
		{
			return sectorCount;
		}
	}

	public int Count()
	{
		return table.Count;
	}

	public byte[] ToByteArray()
	{
		ByteWriter byteWriter = new ByteWriter();
		for (int i = 0; i < table.Count; i++)
		{
			byteWriter.AddRange(BitConverter.GetBytes(table[i]));
		}
		return byteWriter.ToArray();
	}

	private Stream stream;

	private IntList masterTable;

	private int sectorCount;

	private int sectorSize;

	internal bool isModified;
}
