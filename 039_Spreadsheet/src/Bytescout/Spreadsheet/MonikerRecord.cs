/*
 * Reads and writes a record made of a 4-byte size, UTF-16 text ending in a two-byte zero, an
 * optional 16-byte class GUID with a 4-byte checksum, and a 4-byte signature placed right after
 * the span that the size covers. The size counts its own 4 bytes. ToBytes always writes the GUID
 * form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Bytescout.Spreadsheet
{
	internal class MonikerRecord
	{
		
		internal uint Size;
		
		internal string Text;
		
		internal System.Guid ClassGuid;
		
		internal uint Checksum;
		
		internal uint Signature;
		
		internal MonikerRecord(byte[] data, int offset)
		{
			this.Size = System.BitConverter.ToUInt32(data, offset);
			ByteList bytes = new ByteList();
			int position = (offset + 4);
			// The scan stops at a zero 16-bit unit at an even distance from offset, which is a
			// character boundary because the text starts at offset+4. It also stops at the Size+3
			// bound.
			while ((position < (offset + (long)this.Size + 3))
						&& (!(((position - offset) % 2) == 0)
							|| (data[position] != 0)
							|| (data[(position + 1)] != 0)))
			{
				int added = bytes.Add(data[position]);
				position++;
			}
			this.Text = System.Text.Encoding.Unicode.GetString(bytes.ToArray(), 0, bytes.Count);
			// A difference of 26 means a 4-byte size, a 2-byte terminator, a GUID and a checksum.
			// For example, with "ab" the size is 30, the GUID is at +10, the checksum at +26 and
			// the signature at +30.
			if (((this.Size - bytes.Count) == 26))
			{
				byte[] guidBytes = new byte[16];
				System.Array.Copy(data, (int)(offset + (long)this.Size - 20), guidBytes, 0, 16);
				this.ClassGuid = new System.Guid(guidBytes);
				this.Checksum = System.BitConverter.ToUInt32(data, (int)(offset + (long)this.Size - 4));
			}
			this.Signature = System.BitConverter.ToUInt32(data, (int)(offset + (long)this.Size));
		}
		
		internal MonikerRecord(string text)
		{
			this.Text = text;
			// These GUID, checksum and signature values are what ToBytes writes after the text.
			this.ClassGuid = new System.Guid("{0003030C-0000-0000-C000-000000000046}");
			this.Checksum = 0;
			this.Signature = 43941;
		}
		
		internal byte[] ToBytes()
		{
			ByteList bytes = new ByteList();
			bytes.AddRange(System.Text.Encoding.Unicode.GetBytes(this.Text));
			bytes.AddRange(System.BitConverter.GetBytes((ushort)0));
			bytes.AddRange(this.ClassGuid.ToByteArray());
			bytes.AddRange(System.BitConverter.GetBytes(this.Checksum));
			bytes.AddRange(System.BitConverter.GetBytes(this.Signature));
			// This uses the same text-bytes-plus-26 rule that the parser checks.
			int size = ((this.Text.Length * 2) + 26);
			bytes.InsertRange(0, System.BitConverter.GetBytes((uint)size));
			return bytes.ToArray();
		}
	}
}
