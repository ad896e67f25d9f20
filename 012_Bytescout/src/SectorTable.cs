/*
 * Builds a compound file's sector allocation table from a stream. The constructor first gathers
 * the numbers of the table's own sectors, from the header and then from any chain of extra list
 * sectors. It reads those sectors in order into memory and splits the bytes into 32-bit entries.
 * Other members look up, append, overwrite or serialize entries.
 */
using System;
using System.IO;

internal class SectorTable : IAllocationTable
{
	public SectorTable(Stream baseStream, CompoundFileHeader header)
	{
		stream = baseStream;
		// Locking the stream keeps other code that locks it from moving its position during these
		// reads.
		lock (stream)
		{
			if (header.SectorSize == 0U || header.SectorSize > int.MaxValue)
			{
				throw new FormatException("Invalid sector size.");
			}
			sectorSize = (int)header.SectorSize;
			long fileSectors = stream.Length / sectorSize;
			if (header.FatSectorCount > fileSectors || header.DifatSectorCount > fileSectors)
			{
				throw new FormatException("Invalid sector count.");
			}
			masterTable = new IntList((int)header.FatSectorCount);
			int i = 0;
			// The header holds at most 109 table sector numbers; any further ones come from the
			// extra sectors read below.
			while (i < (long)((ulong)header.FatSectorCount))
			{
				if (i >= 109)
				{
					break;
				}
				masterTable.Add(header.GetDifat(i));
				i++;
			}
			uint extraSectors = header.DifatSectorCount;
			if (extraSectors != 0U)
			{
				if (sectorSize < 512)
				{
					throw new FormatException("Invalid sector size.");
				}
				uint difatSector = header.FirstDifatSector;
				byte[] difatBuffer = new byte[sectorSize];
				uint lastDifatSector = 0U;
				while (extraSectors > 0U)
				{
					masterTable.Capacity += 128;
					// Seeks only when this sector doesn't directly follow the last one read.
					// Sector n starts at (n + 1) * sectorSize because the header occupies the
					// first sector-sized block.
					if (lastDifatSector == 0U || difatSector - lastDifatSector != 1U)
					{
						stream.Seek((long)((ulong)(difatSector + 1U)) * sectorSize, SeekOrigin.Begin);
					}
					lastDifatSector = difatSector;
					stream.Read(difatBuffer, 0, sectorSize);
					int offset = 0;
					uint entry = BitConverter.ToUInt32(difatBuffer, offset);
					// Each extra sector holds up to 127 numbers in bytes 0-507. The value at 508
					// links to the next extra sector, or on the last one counts as one more table
					// sector. For example, 200 table sectors take 109 from the header and 91 from
					// one extra sector.
					while (offset < 508 && entry != uint.MaxValue)
					{
						masterTable.Add(entry);
						offset += 4;
						entry = BitConverter.ToUInt32(difatBuffer, offset);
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
			byte[] sectorBuffer = new byte[sectorSize];
			using (MemoryStream memoryStream = new MemoryStream(sectorSize * sectorCount))
			{
				for (int j = 0; j < sectorCount; j++)
				{
					sector = masterTable[j];
					// For this marker value, the sector after the previously read one is read
					// instead.
					if (sector == 4294967294U)
					{
						stream.Seek((long)((ulong)(lastSector + 1U)) * sectorSize, SeekOrigin.Begin);
					}
					else if (lastSector == 0U || sector - lastSector != 1U)
					{
						stream.Seek((long)((ulong)(sector + 1U)) * sectorSize, SeekOrigin.Begin);
					}
					lastSector = sector;
					stream.Read(sectorBuffer, 0, sectorSize);
					memoryStream.Write(sectorBuffer, 0, sectorSize);
				}
				memoryStream.Seek(0L, SeekOrigin.Begin);
				BinaryReader binaryReader = new BinaryReader(memoryStream);
				// Every 4 bytes become one entry, so two 512-byte sectors give 256 entries.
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

	public override uint ReadSector(uint sector)
	{
		// Indices past the end and two reserved marker values throw; any other stored value,
		// including uint.MaxValue padding, is returned.
		if (table.Count <= (long)((ulong)sector))
		{
			throw new ArgumentOutOfRangeException("iSecID");
		}
		uint next = table[(int)sector];
		if (next == 4294967293U || next == 4294967292U)
		{
			throw new InvalidOperationException("The sector is free or end of chain.");
		}
		return next;
	}

	public uint ReadSector(int index)
	{
		if (index >= table.Count)
		{
			throw new ArgumentOutOfRangeException("iSecID");
		}
		return table[index];
	}

	public override void WriteSector(uint sector) => Add(sector);

	public override void WriteSector(int index, uint sector) => Set(index, sector);

	public override int GetSectorCount() => Count();

	public void Add(uint sector)
	{
		table.Add(sector);
	}

	public void Set(int index, uint sector)
	{
		// Pads with uint.MaxValue until the index exists: with 3 entries, Set(5, x) appends
		// indices 3, 4 and 5, then overwrites 5.
		int lastIndex = index;
		while (lastIndex >= table.Count)
		{
			table.Add(uint.MaxValue);
			if (index < table.Count)
			{
				break;
			}
		}
		table[index] = sector;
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

	/// <summary>
	/// Each entry is written as 4 bytes in BitConverter's machine byte order.
	/// </summary>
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
