/*
 * Three independent helpers: one that deduplicates formats into stable list positions, one that
 * does the same for extended-format records, and one that reads a chained sequence of fixed-size
 * blocks from a stream. Both tables pair an ArrayList holding items in insertion order with a
 * Hashtable that maps each distinct key to the position of its first occurrence. The block reader
 * follows next-block numbers from an allocation provider until the end marker, and keeps the
 * joined bytes for later reads.
 */
using System.Collections;
using System.IO;
using Bytescout.Spreadsheet;

internal class FormatRegistry
{
    protected ArrayList formats = new ArrayList();
    protected Hashtable formatIndices = new Hashtable();

    public FormatRegistry()
    {
    }

    public ExtendedFormat this[int index]
    {
        get
        {
            return (ExtendedFormat)formats[index];
        }
    }

    public int Count
    {
        get
        {
            return formats.Count;
        }
    }

    /// <summary>
    /// Equality is decided by the Hashtable's key comparison, so two formats that compare equal
    /// share one index and the second is not stored.
    /// </summary>
    public int GetOrAddIndex(ExtendedFormat format)
    {
        if (formatIndices.ContainsKey(format))
        {
            return (int)formatIndices[format];
        }
        int index = formats.Add(format);
        formatIndices.Add(format, index);
        return index;
    }

    /// <summary>
    /// Returns -1 when the format was never added.
    /// </summary>
    public virtual int IndexOf(ExtendedFormat format)
    {
        int index = -1;
        if (formatIndices.ContainsKey(format))
        {
            index = (int)formatIndices[format];
        }
        return index;
    }

    public void Clear()
    {
        formats.Clear();
        formatIndices.Clear();
    }
}

internal class XfRecordTable
{
    protected ArrayList records = new ArrayList();
    protected Hashtable recordKeys = new Hashtable();

    public XfRecordTable()
    {
    }

    public ExtendedFormatRecord this[int index]
    {
        get
        {
            return (ExtendedFormatRecord)records[index];
        }
    }

    public int Count
    {
        get
        {
            return records.Count;
        }
    }

    /// <summary>
    /// The record is always appended, but only the first record with a given key is indexed, so
    /// later duplicates are never returned by lookups.
    /// </summary>
    public void AddRecord(ExtendedFormatRecord record)
    {
        records.Add(record);
        // The key joins the record's byte text with the parent style number, so identical bytes
        // under different parent styles get separate entries.
        string key = record.ByteText + record.ParentStyle.ToString();
        if (!recordKeys.ContainsKey(key))
        {
            recordKeys.Add(key, records.Count - 1);
        }
    }

    private int FindIndex(string key)
    {
        if (recordKeys.ContainsKey(key))
        {
            return (int)recordKeys[key];
        }
        return -1;
    }

    /// <summary>
    /// A candidate record is built on every call and kept only if its key is new. The result is
    /// cast to ushort, so it always lies in 0–65535.
    /// </summary>
    public int GetOrAddIndex(ExtendedFormat format, ushort parentStyle, PaletteContext palette)
    {
        ExtendedFormatRecord record = new ExtendedFormatRecord(format, parentStyle, palette);
        int index = FindIndex(record.ByteText + parentStyle.ToString());
        if (index == -1)
        {
            AddRecord(record);
            index = (ushort)(records.Count - 1);
        }
        return (ushort)index;
    }
}

internal class BlockChainStream
{
    protected Stream stream;
    protected IAllocationTable provider;
    protected int blockSize;
    protected uint startBlock;
    protected byte[] cachedData;

    public BlockChainStream(Stream stream, IAllocationTable provider, uint blockSize, uint startBlock)
    {
        this.stream = stream;
        this.provider = provider;
        this.blockSize = (int)blockSize;
        this.startBlock = startBlock;
        cachedData = ReadBlockChain();
    }

    /// <summary>
    /// Leaves provider, block size and cached data unset, so Length and ReadAllData work directly
    /// on the in-memory stream.
    /// </summary>
    public BlockChainStream()
    {
        stream = new MemoryStream();
        startBlock = 0u;
    }

    public uint StartBlock
    {
        get
        {
            return startBlock;
        }
    }

    public uint BlockSize
    {
        get
        {
            return (uint)blockSize;
        }
    }

    public byte[] ReadBlockChain()
    {
        uint block = startBlock;
        uint previous = 0u;
        byte[] buffer = new byte[blockSize];
        // Providers other than FatTable skip one leading block, for example block 3 with 512-byte
        // blocks is read at offset (3+1)*512 = 2048.
        int headerOffset = provider is FatTable ? 0 : 1;

        if (blockSize <= 0)
        {
            throw new IOException("Invalid block size.");
        }

        using (MemoryStream output = new MemoryStream(blockSize * 8))
        {
            lock (stream)
            {
                // Caps the number of blocks read at what the stream could hold, for example 4096
                // bytes in 512-byte blocks allows 9, which stops a looping chain.
                long maxBlocks = stream.Length / blockSize + 1;
                long blockCount = 0;
                uint next;
                do
                {
                    if (++blockCount > maxBlocks)
                    {
                        throw new IOException("Block chain is longer than the underlying stream.");
                    }
                    // Seeks only when the chain jumps; a block directly after the previous one is
                    // already at the stream's current position.
                    if (previous == 0u || block - previous != 1u)
                    {
                        stream.Seek((block + headerOffset) * blockSize, SeekOrigin.Begin);
                    }
                    previous = block;
                    stream.Read(buffer, 0, blockSize);
                    output.Write(buffer, 0, blockSize);
                    next = provider.ReadSector(block);
                    block = next;
                }
                while (next != 0xFFFFFFFEu);
            }
            return output.ToArray();
        }
    }

    public void WriteData(byte[] data)
    {
        // Writes at the stream's current position.
        stream.Write(data, 0, data.Length);
    }

    public int Length
    {
        get
        {
            if (cachedData != null)
            {
                return cachedData.Length;
            }
            return (int)stream.Length;
        }
    }

    public byte[] ReadAllData()
    {
        if (cachedData != null)
        {
            return cachedData;
        }
        // Seeks to the start first so the whole stream is returned, whatever its current position.
        byte[] data = new byte[stream.Length];
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Read(data, 0, (int)stream.Length);
        return data;
    }

    public void SetCachedData(byte[] data)
    {
        cachedData = data;
    }
}
