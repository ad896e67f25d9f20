/*
 * Keeps a two-way map between byte sequences. Add writes each pair into a forward and a reverse
 * dictionary, so the indexer and ReverseLookup each need one hash lookup, and Remove deletes the
 * pair from both. Byte arrays are wrapped in ByteKey so that they match by content.
 */
using System.Collections.Generic;
using System.Diagnostics;

class ByteCodeMap
{
	private readonly Dictionary<ByteKey, ByteKey> forward = new Dictionary<ByteKey, ByteKey>();
	private readonly Dictionary<ByteKey, ByteKey> reverse = new Dictionary<ByteKey, ByteKey>();
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int keyLength = 0;

	internal int KeyLength
	{
		get
		{
			return this.keyLength;
		}
		private set
		{
			this.keyLength = value;
		}
	}

	internal void Add(byte[] key, byte[] value)
	{
		this.forward[new ByteKey(key)] = new ByteKey(value);
		// If two keys share a value, this overwrites the reverse entry, so ReverseLookup returns
		// the key added last.
		this.reverse[new ByteKey(value)] = new ByteKey(key);
		if (this.KeyLength == 0)
		{
			this.KeyLength = key.Length;
		}
	}

	internal void Remove(byte[] key)
	{
		ByteKey searchKey = new ByteKey(key);
		ByteKey value;
		if (this.forward.TryGetValue(searchKey, out value))
		{
			this.forward.Remove(searchKey);
			this.reverse.Remove(value);
		}
	}

	internal int EntryCount
	{
		get
		{
			return this.forward.Count;
		}
	}

	internal byte[] this[byte[] key]
	{
		get
		{
			ByteKey value;
			if (!this.forward.TryGetValue(new ByteKey(key), out value))
			{
				return null;
			}
			return value.Bytes;
		}
	}

	internal byte[] ReverseLookup(byte[] value)
	{
		ByteKey key;
		if (!this.reverse.TryGetValue(new ByteKey(value), out key))
		{
			return null;
		}
		return key.Bytes;
	}
}
