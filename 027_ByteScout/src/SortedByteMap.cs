/*
 * Maps byte-array keys to byte-array values in an ArrayList that is searched by binary search
 * instead of hashing. Add only appends, so SortEntries must run after the last Add and before any
 * lookup, ContainsKey or Remove; otherwise searches may miss entries. Keys are ordered first by
 * length, then byte by byte, so a one-byte key always sorts before any two-byte key. Reverse
 * lookup uses a second list of the same entries sorted by value. It is built on the first
 * FindKeyByValue call and rebuilt only when BuildValueIndex is called again, so it does not see
 * later changes. Duplicate keys or values are kept, and a search returns whichever match it lands
 * on.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

internal class SortedByteMap
{
	/// <summary>
	/// Orders by key length, then by unsigned byte values from the first byte on; for example, 01
	/// FF sorts before 02 00.
	/// </summary>
	private class KeyComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			ByteKeyValue left = (ByteKeyValue)x;
			ByteKeyValue right = (ByteKeyValue)y;
			int lengthDiff = left.Key.Length - right.Key.Length;
			if (lengthDiff > 0)
			{
				return 1;
			}
			if (lengthDiff < 0)
			{
				return -1;
			}
			int i = 0;
			while (i < left.Key.Length)
			{
				int diff = left.Key[i] - right.Key[i];
				if (diff > 0)
				{
					return 1;
				}
				if (diff < 0)
				{
					return -1;
				}
				i++;
			}
			return 0;
		}
	}

	private class ValueComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			ByteKeyValue left = (ByteKeyValue)x;
			ByteKeyValue right = (ByteKeyValue)y;
			int lengthDiff = left.Value.Length - right.Value.Length;
			if (lengthDiff > 0)
			{
				return 1;
			}
			if (lengthDiff < 0)
			{
				return -1;
			}
			int i = 0;
			while (i < left.Value.Length)
			{
				int diff = left.Value[i] - right.Value[i];
				if (diff > 0)
				{
					return 1;
				}
				if (diff < 0)
				{
					return -1;
				}
				i++;
			}
			return 0;
		}
	}

	private ArrayList entries = new ArrayList();

	private KeyComparer keyComparer = new KeyComparer();

	private ValueComparer valueComparer = new ValueComparer();

	private ArrayList entriesByValue;

	public void Add(object key, object value)
	{
		entries.Add(new ByteKeyValue((byte[])key, (byte[])value));
	}

	public void Remove(object key)
	{
		int index = entries.BinarySearch(new ByteKeyValue((byte[])key, null), keyComparer);
		if (index < 0)
		{
			// A missing key throws rather than being ignored.
			throw new ArgumentException("Key does not exist in the collection.", "key");
		}
		entries.RemoveAt(index);
	}

	public byte[] this[byte[] key]
	{
		get
		{
			int index = entries.BinarySearch(new ByteKeyValue(key, null), keyComparer);
			if (index >= 0)
			{
				return ((ByteKeyValue)entries[index]).Value;
			}
			return null;
		}
	}

	public byte[] FindKeyByValue(byte[] value)
	{
		if (entriesByValue == null)
		{
			BuildValueIndex();
		}
		int index = entriesByValue.BinarySearch(new ByteKeyValue(null, value), valueComparer);
		if (index >= 0)
		{
			return ((ByteKeyValue)entriesByValue[index]).Key;
		}
		return null;
	}

	public bool ContainsKey(byte[] key)
	{
		return entries.BinarySearch(new ByteKeyValue(key, null), keyComparer) >= 0;
	}

	public void SortEntries()
	{
		entries.Sort(keyComparer);
	}

	public void BuildValueIndex()
	{
		if (entriesByValue != null)
		{
			entriesByValue.Clear();
			entriesByValue = null;
		}
		entriesByValue = new ArrayList(entries);
		entriesByValue.Sort(valueComparer);
	}
}
