/*
 * A byte buffer backed by a sector chain or by memory. The four-argument constructor follows the
 * chain from firstSector through fat.GetNextSector and keeps the bytes in data. The parameterless
 * constructor wraps an empty MemoryStream that WriteBytes appends to. Size and GetContents use
 * data when present and otherwise fall back to the stream, and SetContents replaces data.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal class EncryptionInfo
{
    protected Stream baseStream;
    protected EncryptionContext fat;
    protected int sectorSize;
    protected uint firstSector;
    protected byte[] data;

    public EncryptionInfo(Stream baseStream, EncryptionContext fat, uint sectorSize, uint firstSector)
    {
        this.baseStream = baseStream;
        this.fat = fat;
        this.sectorSize = (int)sectorSize;
        this.firstSector = firstSector;

        data = ReadSectorChain();
    }

    public EncryptionInfo()
    {
        baseStream = new MemoryStream();
        firstSector = 0;
    }

    public uint FirstSector
    {
        get { return firstSector; }
    }

    public uint SectorSize
    {
        get { return (uint)sectorSize; }
    }

    /// <summary>
    /// Generates raw sector chain array by virtual sector chain.
    /// </summary>
    public byte[] ReadSectorChain()
    {
        uint oldSecIdx = 0, secIdx = firstSector;
        byte[] buf = new byte[sectorSize];
        // Regular sectors are shifted by one sector-sized block and mini sectors are not. With
        // 512-byte sectors, regular sector 3 is read from byte 2048.
        int offset = fat is MiniSectorChain ? 0 : 1;
        HashSet<uint> visited = new HashSet<uint>();
        using (MemoryStream ms = new MemoryStream(sectorSize * 8))
        {
            lock (baseStream)
            {
                do
                {
                    // A sector seen twice throws instead of looping forever; otherwise the chain
                    // runs until the 0xFFFFFFFE end marker.
                    if (!visited.Add(secIdx))
                        throw new Exception("Sector chain contains a loop");
                    // Seeks only when the chain jumps, so consecutive sectors are read in place.
                    // An oldSecIdx of 0 forces a seek, which covers the first read.
                    if (oldSecIdx == 0 || secIdx - oldSecIdx != 1)
                        baseStream.Seek((secIdx + offset) * sectorSize, SeekOrigin.Begin);
                    oldSecIdx = secIdx;
                    baseStream.Read(buf, 0, sectorSize);
                    ms.Write(buf, 0, sectorSize);

                    secIdx = fat.GetNextSector(secIdx);
                } while (secIdx != 0xFFFFFFFE);
            }
            byte[] r_s = ms.ToArray();
            ms.Close();

            return r_s;
        }
    }

    public void WriteBytes(byte[] buf)
    {
        baseStream.Write(buf, 0, buf.Length);
    }


    public int Size
    {
        get
        {
            if (data != null)
                return data.Length;
            else
                return (int)baseStream.Length;
        }
    }

    public virtual byte[] GetContents()
    {
        if (data != null)
            return data;
        else
        {
            byte[] result = new byte[baseStream.Length];
            baseStream.Seek(0, SeekOrigin.Begin);
            baseStream.Read(result, 0, (int)baseStream.Length);
            return result;
        }
    }

    public void SetContents(byte[] strCont)
    {
        data = strCont;
    }
}
