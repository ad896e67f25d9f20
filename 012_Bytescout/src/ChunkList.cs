using System.Collections;

/// <summary>
/// Keeps byte arrays by reference, so changing an array after adding it changes the stored chunk.
/// </summary>
internal class ChunkList
{
    ArrayList chunks;

	public ChunkList()
	{
        chunks = new ArrayList();
    }

    /// <summary>
    /// b only sets the starting capacity; the list is still empty.
    /// </summary>
    public ChunkList(int b)
	{
        chunks = new ArrayList(b);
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

	public void Add(byte[] b)
    {
        chunks.Add(b);
	}

	public void Clear()
    {
        chunks.Clear();
	}	
}
