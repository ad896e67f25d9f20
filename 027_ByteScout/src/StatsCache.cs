/*
 * Keeps counters per id in memory and mirrors each id's byte total to a small XOR-encoded file
 * under the local application data folder. EnsureEntry must run for an id first, because it adds
 * the entry and loads any saved file. GetHits, GetBytes, AddBytes and ResetBytes all look the
 * entry up and lock it, so an id that was never ensured makes them throw. AddBytes and ResetBytes
 * save after each change. SyncLock guards the dictionary, and each entry's SyncRoot guards that
 * entry's fields.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Security.AccessControl;


// ReSharper disable InconsistentNaming
internal static class StatsCache
// ReSharper restore InconsistentNaming
{

	#region Private

	// ReSharper disable InconsistentNaming
	private class CacheEntry
	// ReSharper restore InconsistentNaming
	{
		// ReSharper disable InconsistentNaming
		private readonly object syncRoot = new object();
		// ReSharper restore InconsistentNaming

		public object SyncRoot
		// ReSharper disable InconsistentNaming
		{
			get { return syncRoot; }
		}
		// ReSharper restore InconsistentNaming

		// ReSharper disable InconsistentNaming
		private long hits;
		// ReSharper restore InconsistentNaming

		public long Hits
		// ReSharper disable InconsistentNaming
		{
			get { return hits; }
			set { hits = value; }
		}
		// ReSharper restore InconsistentNaming

		// ReSharper disable InconsistentNaming
		private long bytes;
		// ReSharper restore InconsistentNaming

		public long Bytes
		// ReSharper disable InconsistentNaming
		{
			get { return bytes; }
			set { bytes = value; }
		}
		// ReSharper restore InconsistentNaming
	}

	private static readonly Object SyncLock = new Object();

	/// <summary>
	/// Entries are never removed once they have been added.
	/// </summary>
	private static readonly Dictionary<Int32, CacheEntry> Entries = new Dictionary<Int32, CacheEntry>();

	#endregion // Private



	public static void EnsureEntry(Int32 id)
	{
		lock (SyncLock)
			if (!Entries.TryGetValue(id, out CacheEntry entry))
			{
				entry = new CacheEntry();

				Entries.Add(id, entry);
			}

		// Called outside SyncLock, because LoadEntry takes the lock again only to fetch the entry.
		LoadEntry(id);
	}



	private static void LoadEntry(Int32 id)
	{
		CacheEntry entry;

		lock (SyncLock)
			Entries.TryGetValue(id, out entry);

		String folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), EmbeddedStringDecoder.DecodeString("", 61161));

		// The file name combines the hash of the assembly's full name with the id, both as
		// formatted text, so each assembly and id pair gets its own file.
		String fileName = String.Format(EmbeddedStringDecoder.DecodeString("", 61278), Assembly.GetExecutingAssembly().FullName.GetHashCode().ToString(EmbeddedStringDecoder.DecodeString("", 59313)).ToUpper(), id.ToString(EmbeddedStringDecoder.DecodeString("", 59313)).ToUpper());

		String filePath = folder + EmbeddedStringDecoder.DecodeString("", 59634) + fileName;

		// With no file, the new entry stays at zero hits and zero bytes.
		if (!File.Exists(filePath))
			return;

		try
		{
			lock (entry.SyncRoot)
			{
				String[] parts = Xor(File.ReadAllText(filePath), EmbeddedStringDecoder.DecodeString("", 58811)).Split(new Char[] { '|' });

				// After decoding, the content must split into exactly two '|'-separated fields or
				// it is ignored. Parse failures are swallowed, so if the first field parses and
				// the second does not, Hits is updated and Bytes keeps its old value.
				if (parts.Length == 2)
					try
					{
						entry.Hits = Int32.Parse(parts[0]);

						// An empty second field, as in "7|", gives 0 bytes.
						entry.Bytes = parts[1].Length > 0 ? Int64.Parse(parts[1]) : 0;
					}
					catch
					{

					}
			}
		}
		catch (System.Security.SecurityException)
		{
			// Security and access errors are turned into a general Exception, and other IO errors
			// propagate unchanged.
			ThrowAccessError();
		}
		catch (System.UnauthorizedAccessException)
		{
			ThrowAccessError();
		}
	}



	private static void SaveEntry(Int32 id)
	{
		CacheEntry entry;

		lock (SyncLock)
			Entries.TryGetValue(id, out entry);

		String folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), EmbeddedStringDecoder.DecodeString("", 59002));

		String fileName = String.Format(EmbeddedStringDecoder.DecodeString("", 61239), Assembly.GetExecutingAssembly().FullName.GetHashCode().ToString(EmbeddedStringDecoder.DecodeString("", 57996)).ToUpper(), id.ToString(EmbeddedStringDecoder.DecodeString("", 57996)).ToUpper());

		String filePath = folder + EmbeddedStringDecoder.DecodeString("", 62438) + fileName;

		if (!Directory.Exists(folder))
			try
			{
				Directory.CreateDirectory(folder);
			}
			catch (System.UnauthorizedAccessException)
			{
				ThrowAccessError();
			}

		try
		{
			// The whole file is replaced with text formatted from the current month and the byte
			// total; the entry's Hits value is not passed to the format.
			String content = Xor(String.Format(EmbeddedStringDecoder.DecodeString("", 58389), DateTime.Now.Month, GetBytes(id)), EmbeddedStringDecoder.DecodeString("", 61140));

			lock (entry.SyncRoot)
				File.WriteAllText(filePath, content);
		}
		catch (System.Security.SecurityException)
		{
			ThrowAccessError();
		}
		catch (System.UnauthorizedAccessException)
		{
			ThrowAccessError();
		}
	}



	internal static Int64 GetHits(Int32 id)
	{
		CacheEntry entry;

		lock (SyncLock)
			Entries.TryGetValue(id, out entry);

		lock (entry.SyncRoot)
			return entry.Hits;
	}



	internal static void AddBytes(Int32 id, Int64 count)
	{
		// Zero or negative counts change nothing and skip the save. For example, Bytes at 100
		// followed by AddBytes(id, 50) gives 150 and rewrites the file.
		if (count <= 0)
			return;

		CacheEntry entry;

		lock (SyncLock)
			Entries.TryGetValue(id, out entry);

		lock (entry.SyncRoot)
			entry.Bytes += count;

		SaveEntry(id);
	}



	internal static Int64 GetBytes(Int32 id)
	{
		CacheEntry entry;

		lock (SyncLock)
			Entries.TryGetValue(id, out entry);

		lock (entry.SyncRoot)
			return entry.Bytes;
	}



	internal static void ResetBytes(Int32 id)
	{
		CacheEntry entry;

		lock (SyncLock)
			Entries.TryGetValue(id, out entry);

		lock (entry.SyncRoot)
			entry.Bytes = 0;

		SaveEntry(id);
	}



	#region Private

	private static void ThrowAccessError()
	{
		throw new Exception(EmbeddedStringDecoder.DecodeString("", 58994));
	}



	/// <summary>
	/// Each character is XORed with the key character at position i modulo the key length. A
	/// 5-character text with a 3-character key uses key positions 0, 1, 2, 0, 1. Applying it again
	/// with the same key gives back the original text.
	/// </summary>
	private static String Xor(String text, String key)
	{
		StringBuilder result = new StringBuilder();

		for (var i = 0; i < text.Length; i++)
			result.Append((Char)(text[i] ^ key[i % key.Length]));

		return result.ToString();
	}

	#endregion // Private
}
