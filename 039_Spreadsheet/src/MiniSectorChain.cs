using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Sector allocation table for the mini stream.
/// </summary>
internal class MiniSectorChain : EncryptionContext
{
	/// <summary>
	/// constructor for new FAT (no data yet)
	/// </summary>
	public MiniSectorChain()
	{
		afmf = 0;
		afme = new OffsetList();
	}


	/// <summary>
	/// Constructs the class from binary data
	/// </summary>
	/// <param name="buffer"></param>
	public MiniSectorChain(EncryptionInfo buffer)
	{
		// Setup FAT length
		using (MemoryStream sIStream = new MemoryStream(buffer.afqz()))
		{
			BinaryReader sBinRead = new BinaryReader(sIStream);
			afmf = (int)sIStream.Length / 4;
			afme = new OffsetList(afmf);
			for (int i = 0; i < afmf; i++) afme.Add(sBinRead.ReadUInt32());
			sBinRead.Close();
		}
	}

	/// <summary>
	///  returns the FAT-entry at the position specified
	/// </summary>
	/// <param name="index">index to query</param>
	/// <returns>FAT-entry</returns>
	public override uint GetNextSector(uint index)
	{
		if (afme.auwi <= index)
			throw new ArgumentOutOfRangeException(StringTable3.GetString("", 60566));

		uint nextItemIndex = afme[(int)index];

		if (nextItemIndex == 4294967293u || nextItemIndex == 4294967292u)
			throw new InvalidOperationException(StringTable3.GetString("", 60708));

		return nextItemIndex;
	}

	/// <summary>
	/// this method helps us to expand a stream
	/// adds sector id to the FAT, and creates entry for the stream
	/// </summary>
	/// <param name="index"></param>
	public override void AddSector(uint index)
	{
		afme.Add(index);
	}

	public override void SetSector(int entry, uint value)
	{
		if (entry < afme.auwi)
		{
			afme[entry] = value;
			return;
		}

		while (entry >= afme.auwi)
		{
			afme.Add(uint.MaxValue);
		}

		afme[entry] = value;
	}

	/// <summary>
	/// compiles the byte-stream for the sector chain
	/// </summary>
	public override void Flush()
	{
		afme.aljq();
	}

	public override int GetCount()
	{
		return afme.auwi;
	}

	#region Methods

	/// <summary>
	/// Gets the actual FAT table
	/// </summary>
	public byte[] ToByteArray()
	{
		ByteList data = new ByteList();
		for (int i = 0; i < afme.auwi; data.AddRange(System.BitConverter.GetBytes(afme[i])), i++) ;

		return data.ToArray();
	}

	#endregion
}
