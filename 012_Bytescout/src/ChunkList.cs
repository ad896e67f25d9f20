/*
 * Keeps an ordered list of byte-array chunks; the indexer casts back to byte[], and the arrays are
 * stored by reference, not copied.
 */
using System.Collections;

internal class ChunkList
{
    ArrayList chunks;

	public ChunkList()
	{
        chunks = new ArrayList();
    }

    public ChunkList(int capacity)
	{
        chunks = new ArrayList(capacity);
    }

    public byte[] this[int index]
	{
		get
		{
            return (byte[])chunks[index];
		}
		set
		{
            chunks[index] = value;
		}
    }	

	public int Count
	{
		get
		{
            return chunks.Count;
        }
    }

	public void Add(byte[] chunk)
    {
        chunks.Add(chunk);
	}

	public void Clear()
    {
        chunks.Clear();
	}	
}
