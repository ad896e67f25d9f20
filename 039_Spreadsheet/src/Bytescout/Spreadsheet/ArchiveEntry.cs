/*
 * Reads and writes one binary entry: a name in the platform default encoding, followed by fixed
 * header fields and an optional UTF-16 path block. The byte-array constructor parses an entry at a
 * given offset and leaves in TotalSize the number of bytes it used, so a caller can step to the
 * next entry. The string constructor stores the name, and also keeps the full path when the
 * default encoding cannot round-trip it. ToBytes writes the same layout that the parser reads.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Bytescout.Spreadsheet
{
	internal class ArchiveEntry
	{
		
		/// <summary>
		/// Bytes used by this entry from its offset. This is 34 plus the name bytes, plus 6 and the
		/// path bytes when ExtraSize is nonzero.
		/// </summary>
		internal uint TotalSize;
		
		internal ushort Kind;
		
		internal uint NameByteCount;
		
		internal string Name;
		
		internal ushort Attributes;
		
		internal ushort Revision;
		
		internal uint ExtraSize;
		
		internal uint ExtraLength;
		
		internal ushort ExtraTag;
		
		internal string FullPath;
		
		internal ArchiveEntry(byte[] data, int offset)
		{
			ushort kind = System.BitConverter.ToUInt16(data, offset);
			this.Kind = kind;
			this.NameByteCount = System.BitConverter.ToUInt32(data, (offset + 2));
			ByteList bytes = new ByteList();
			int index;
			// NameByteCount includes a trailing terminator byte, which the decode below drops by
			// reading Count - 1 bytes.
			for (index = (offset + 6); (index < (offset + 6 + (long)this.NameByteCount)); index++)
			{
				bytes.Add(data[index]);
			}
			this.Name = System.Text.Encoding.Default.GetString(bytes.ToArray(), 0, (bytes.Count - 1));
			this.Attributes = System.BitConverter.ToUInt16(data, (int)(offset + 6 + (long)this.NameByteCount));
			this.Revision = System.BitConverter.ToUInt16(data, (int)(offset + 8 + (long)this.NameByteCount));
			// The fixed part ends 34 bytes past the name. For example, a one-letter name gives
			// NameByteCount 2, ExtraSize at offset 32, and TotalSize 36.
			this.ExtraSize = System.BitConverter.ToUInt32(data, (int)(offset + (long)this.NameByteCount + 30));
			this.TotalSize = (this.NameByteCount + 34);
			if (this.ExtraSize != 0)
			{
				// The extra block is a 4-byte byte length, a 2-byte tag, then that many bytes of
				// UTF-16 path.
				this.ExtraLength = System.BitConverter.ToUInt32(data, (int)(offset + this.TotalSize));
				this.TotalSize = (this.TotalSize + 4);
				this.ExtraTag = System.BitConverter.ToUInt16(data, (int)(offset + this.TotalSize));
				this.TotalSize = (this.TotalSize + 2);
				bytes = new ByteList();
				int position;
				for (position = (int)(offset + this.TotalSize); (position < (offset + this.TotalSize + this.ExtraLength)); position++)
				{
					bytes.Add(data[position]);
				}
				this.FullPath = System.Text.Encoding.Unicode.GetString(bytes.ToArray(), 0, bytes.Count);
				this.TotalSize = (this.TotalSize + this.ExtraLength);
			}
		}
		
		internal ArchiveEntry(string path)
		{
			System.Text.Encoding encoding = System.Text.Encoding.Default;
			byte[] encoded = encoding.GetBytes(path);
			this.Name = encoding.GetString(encoded, 0, encoded.Length);
			// If the name survives encoding unchanged, FullPath stays null and ToBytes writes a
			// zero extra size.
			if (this.Name == path)
			{
				return;
			}
			this.FullPath = path;
		}
		
		internal byte[] ToBytes()
		{
			ByteList bytes = new ByteList();
			bytes.AddRange(System.BitConverter.GetBytes((ushort)0));
			bytes.AddRange(System.BitConverter.GetBytes((uint)(this.Name.Length + 1)));
			bytes.AddRange(System.Text.Encoding.Default.GetBytes(this.Name));
			bytes.Add(0);
			// The constant fields and the 20 zero bytes that follow place the extra-size field at
			// name end + 24, matching the offset the parser reads.
			bytes.AddRange(System.BitConverter.GetBytes((ushort)0xffff));
			bytes.AddRange(System.BitConverter.GetBytes((ushort)0xdead));
			bytes.AddRange(System.BitConverter.GetBytes((ulong)0));
			bytes.AddRange(System.BitConverter.GetBytes((ulong)0));
			bytes.AddRange(System.BitConverter.GetBytes((uint)0));
			if (((this.FullPath != null) & (this.FullPath != string.Empty)))
			{
				// The extra size counts the 4-byte length and 2-byte tag as well as the path
				// bytes.
				bytes.AddRange(System.BitConverter.GetBytes((uint)((this.FullPath.Length * 2) + 6)));
				bytes.AddRange(System.BitConverter.GetBytes((uint)(this.FullPath.Length * 2)));
				bytes.AddRange(System.BitConverter.GetBytes((ushort)3));
				bytes.AddRange(System.Text.Encoding.Unicode.GetBytes(this.FullPath));
			}
			else
			{
				bytes.AddRange(System.BitConverter.GetBytes((uint)0));
			}
			return bytes.ToArray();
		}
	}
}
