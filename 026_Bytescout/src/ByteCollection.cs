/*
 * Growable list of bytes kept in an ArrayList, with indexed access, appending, removal and export
 * to a byte array or a string.
 */
using System.Collections;
using System.Runtime.CompilerServices;

internal class ByteCollection
{
	[IndexerName("ByteCollection_Indexer")]
	public byte this[int index]
	{
		get{return (byte) bytes[index];}
		set{bytes[index] = value;}
	}

	public int Count
	{get{return bytes.Count;}}

	public void Add(byte item)
	{
		bytes.Add(item);
	}

	public void AddRange(byte[] array)
	{
		bytes.AddRange(array);
	}

	public void RemoveAt(int index)
	{
		bytes.RemoveAt(index);
	}

	public void Clear()
	{
		bytes.Clear();
	}

	/// <summary>
	/// Maps each byte to the character with the same code, so values 0 to 255 become U+0000 to
	/// U+00FF.
	/// </summary>
	public override string ToString()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (object o in bytes)
		{
			sb.Append((char)(byte)o);
		}
		return sb.ToString();
	}

	ArrayList bytes = new ArrayList();

	public byte[] ToByteArray()
	{
		return (byte[])bytes.ToArray(typeof(byte));
	}
}
