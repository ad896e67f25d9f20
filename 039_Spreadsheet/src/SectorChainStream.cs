using System;
using System.Collections.Generic;
using System.IO;

internal class SectorChainStream : EncryptionContext
{
	private System.IO.Stream m_stream;
	private OffsetList m_DIFAT;
	private int m_iFATCount;
	private int m_iSectorLen;

	/// <summary>
	/// Construct class from stream
	/// </summary>
	/// <param name="str"></param>
	/// <param name="header"></param>
	public SectorChainStream(System.IO.Stream str, FileHeader header)
	{
		m_stream = str;
		lock (m_stream)
		{
			m_iSectorLen = (int)header.atdp;
			if (m_iSectorLen < 512 || m_iSectorLen > m_stream.Length)
				throw new InvalidDataException();

			long sectorCount = m_stream.Length / m_iSectorLen;
			if (header.atdr > sectorCount || header.atdx > sectorCount)
				throw new InvalidDataException();

			m_DIFAT = new OffsetList((int)header.atdr);

			// DIFAT Sector fields
			for (int i = 0; i < header.atdr && i < 109; i++)
			{
				m_DIFAT.Add(header.afnn(i));
			}

			// Get additional DIFAT sectors
			uint nNextDIFATSid;
			if ((nNextDIFATSid = header.atdx) != 0)
			{
				uint nCurDIFATSid = header.atdw;
				byte[] byteBuffer = new byte[m_iSectorLen];

				uint prevSect = 0;
				while (nNextDIFATSid != 0)
				{
					m_DIFAT.auwh += 128;

					// Get next non DIFAT sector (if sectors are not in sequence)
					if (prevSect == 0 || nCurDIFATSid - prevSect != 1)
					{
						m_stream.Seek((nCurDIFATSid + 1) * m_iSectorLen, SeekOrigin.Begin);
					}
					prevSect = nCurDIFATSid;

					m_stream.Read(byteBuffer, 0, m_iSectorLen);

					// Read fields
					int offset = 0;
					uint nNextFATSIndex = BitConverter.ToUInt32(byteBuffer, offset);
					while (offset < 508 && nNextFATSIndex != uint.MaxValue)
					{
						m_DIFAT.Add(nNextFATSIndex);

						offset += 4;

						nNextFATSIndex = BitConverter.ToUInt32(byteBuffer, offset);
					}

					// Averting infinity
					if (nNextFATSIndex == uint.MaxValue)
					{
						break;
					}

					// Set next sector id
					if (nNextDIFATSid-- > 1)
					{
						nCurDIFATSid = nNextFATSIndex;
					}
					else
					{
						m_DIFAT.Add(nNextFATSIndex);
					}
				}
			}

			m_iFATCount = m_DIFAT.auwi;
			if (m_iFATCount > sectorCount)
				throw new InvalidDataException();

			// Create FAT
			uint prevSecID = 0;
			uint sectID_1 = 0;
			byte[] byteFATSectorBuffer = new byte[m_iSectorLen];

			using (MemoryStream tempByte = new MemoryStream(m_iSectorLen * m_iFATCount))
			{
				for (int i = 0; i < m_iFATCount; i++)
				{
					// Next FAT SID
					sectID_1 = m_DIFAT[i];

					if (sectID_1 == 4294967294u)
					{
						str.Seek((prevSecID + 1) * m_iSectorLen, SeekOrigin.Begin);
					}
					else
					{
						// Seek only if sectors are not in sequence
						if (prevSecID == 0 || sectID_1 - prevSecID != 1)
						{
							str.Seek((sectID_1 + 1) * m_iSectorLen, SeekOrigin.Begin);
						}
					}
					prevSecID = sectID_1;

					// Write bytes to FAT stream
					str.Read(byteFATSectorBuffer, 0, m_iSectorLen);

					tempByte.Write(byteFATSectorBuffer, 0, m_iSectorLen);
				}
				tempByte.Seek(0, SeekOrigin.Begin);

				// Write complete FAT to byte array
				BinaryReader sBinRead = new BinaryReader(tempByte);
				afmf = (int)tempByte.Length / 4;
				afme = new OffsetList(afmf);
				for (int i = 0; i < afmf; i++) afme.Add(sBinRead.ReadUInt32());
				sBinRead.Close();
				tempByte.Close();
			}
		}
	}
	internal bool IsModified = false;


	/// <summary>
	/// constructor for new FAT (no data yet)
	/// </summary>
	public SectorChainStream()
	{
		afmf = 0;
		afme = new OffsetList();
	}

	/// <summary>
	///  returns the FAT-entry at the position specified
	/// </summary>
	/// <param name="index">index to query</param>
	/// <returns>FAT-entry</returns>
	public override uint GetNextSector(uint index)
	{
		if (afme.auwi <= index)
			throw new ArgumentOutOfRangeException(StringTable3.GetString("", 58443));

		uint nextItemIndex = afme[(int)index];

		if (nextItemIndex == 4294967293u || nextItemIndex == 4294967292u)
			throw new InvalidOperationException(StringTable3.GetString("", 61309));

		return nextItemIndex;
	}

	/// <summary>
	/// Gets the value of the specified entry.
	/// </summary>
	/// <param name="entry"></param>
	public uint ReadEntry(int entry)
	{
		if (entry >= afme.auwi)
			throw new ArgumentOutOfRangeException(StringTable3.GetString("", 59102));

		return afme[entry];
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

		while (entry >= afme.auwi) afme.Add(uint.MaxValue);

		afme[entry] = value;
		IsModified = true;
	}

	/// <summary>
	/// compiles the byte-stream for the sector chain
	/// </summary>
	public override void Flush()
	{
		afme.aljq();

		if (m_DIFAT != null)
		{
			m_DIFAT.aljq();
		}
	}

	/// <summary>
	/// returns the linked SectorChain count
	/// </summary>
	public int SectorCount
	{
		get { return m_iFATCount; }
	}

	public override int GetCount()
	{
		return afme.auwi;
	}

	public byte[] ToByteArray()
	{
		ByteList data = new ByteList();
		for (int i = 0; i < afme.auwi; data.AddRange(System.BitConverter.GetBytes(afme[i])), i++) ;

		return data.ToArray();
	}

}
