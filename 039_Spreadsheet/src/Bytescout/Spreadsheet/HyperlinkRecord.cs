/*
 * Reads and writes a hyperlink blob. It starts with a 4-byte value that must be 2, a 16-bit option
 * word and two unread bytes, followed by optional parts whose presence each option bit marks. The
 * byte-array constructor walks those parts in a fixed order with a position relative to Offset,
 * then stores the total in Length so ToBytes can copy exactly that span. The HyperLink constructor
 * classifies the address, sets bits through the flag properties, builds the body, and prepends the
 * header last. Non-URL targets are encoded by LinkMoniker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Bytescout.Spreadsheet
{
	internal class HyperlinkRecord
	{
		
		/// <summary>
		/// Data can be a larger shared buffer. Offset and Length mark this record's span inside it.
		/// </summary>
		protected byte[] Data;
		
		protected int Offset;
		
		protected int Length;
		
		private ushort options;
		
		private string displayText;
		
		private string targetFrame;
		
		private string url;
		
		private LinkMoniker moniker;
		
		private string subAddress;
		
		private System.Guid guid;
		
		
		internal HyperlinkRecord(byte[] data, int offset)
		{
			this.Data = data;
			this.Offset = offset;
			uint signature = System.BitConverter.ToUInt32(this.Data, this.Offset);
			if (signature != 2u)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetException("Invalid HyperLink object");
			}
			this.options = System.BitConverter.ToUInt16(this.Data, this.Offset + 4);
			// Starts at 8 to skip the 4-byte value, the options and two bytes that are not read.
			int position = 8;
			// Parts must be read in this order, because each read advances the same position.
			if (this.HasTextField)
			{
				this.displayText = this.ReadString(ref position);
			}
			if (this.HasTargetFrame)
			{
				this.targetFrame = this.ReadString(ref position);
			}
			if (this.HasTarget & this.IsUrl)
			{
				this.url = this.ReadString(ref position);
			}
			// A target that is not a URL is stored as a moniker. Its ahsf value gives the number
			// of bytes to skip.
			if (this.HasTarget & !this.IsUrl)
			{
				this.moniker = new LinkMoniker(this.Data, this.Offset + position);
				position += (int)this.moniker.ahsf;
			}
			if (this.HasSubAddress)
			{
				this.subAddress = this.ReadString(ref position);
			}
			if (this.HasGuid)
			{
				byte[] guidBytes = new byte[16];
				System.Array.Copy(data, this.Offset + position, guidBytes, 0, 16);
				this.guid = new System.Guid(guidBytes);
				position += 16;
			}
			// The tail is 16 bytes that are skipped without being stored.
			if (this.HasTail)
			{
				position += 16;
			}
			this.Length = position;
		}
		
		internal HyperlinkRecord(Bytescout.Spreadsheet.HyperLink link)
		{
			ByteList bytes = new ByteList();
			if ((link.Address != null) && (link.Address != string.Empty))
			{
				// An address starting with a colon, two backslashes or a slash is built with ahsi
				// and flagged as a file.
				if ((link.Address.IndexOf(":") == 0) || (link.Address.IndexOf("\\\\") == 0) || (link.Address.IndexOf("/") == 0))
				{
					this.moniker = LinkMoniker.ahsi(link);
					this.HasTarget = true;
					this.IsUrl = false;
					this.IsFile = true;
				}
				else if (link.Address.IndexOf("mailto:") == 0)
				{
					this.moniker = LinkMoniker.ahsj(link);
					this.HasTarget = true;
					this.IsUrl = false;
				}
				else if (link.Address.StartsWith("file://"))
				{
					this.url = link.Address;
					this.HasTarget = true;
					this.IsUrl = true;
				}
				else
				{
					this.HasTarget = true;
					this.IsUrl = false;
					// An absolute path keeps its form in FullName, so it takes the ahsj branch. A
					// relative one like "b.xls" resolves against the current directory, differs,
					// and goes to ahsi.
					System.IO.FileInfo file=new FileInfo(link.Address);
					if (file.FullName == link.Address)
					{
						this.IsFile = true;
						this.moniker = LinkMoniker.ahsj(link);
					}
					else
					{
						this.moniker = LinkMoniker.ahsi(link);
					}
				}
			}
			if ((link.TextToDisplay != null) && (link.TextToDisplay != string.Empty))
			{
				// Both bits are set, but the reader uses only HasTextField to decide whether text
				// follows.
				this.HasDisplayText = true;				
				this.HasTextField = true;
				this.displayText = link.TextToDisplay;
				bytes.AddRange(this.EncodeString(link.TextToDisplay));
			}
			if (this.HasTarget)
			{
				if (this.IsUrl)
				{
					bytes.AddRange(this.EncodeString(this.url));
				}
				else
				{
					bytes.AddRange(this.moniker.ahsk());
				}
			}
			if ((link.SubAddress != null) && (link.SubAddress != string.Empty))
			{
				this.HasSubAddress = true;
				this.subAddress = link.SubAddress;
				bytes.AddRange(this.EncodeString(link.SubAddress));
			}
			
			// Each insert goes in front of the previous one, so the final order is 2, options,
			// then two zero bytes. The options must be complete before this point.
			bytes.InsertRange(0, System.BitConverter.GetBytes((ushort)0));
			bytes.InsertRange(0, System.BitConverter.GetBytes(this.options));
			bytes.InsertRange(0, System.BitConverter.GetBytes((uint)2));
			this.Data = bytes.ToArray();
			this.Offset = 0;
			this.Length = this.Data.Length;
		}
		
		/// <summary>
		/// Writes a 4-byte count of characters plus one, the UTF-16 text, and a 2-byte terminator.
		/// For example, "ab" gives count 3 and 10 bytes in total.
		/// </summary>
		private byte[] EncodeString(string text)
		{
			ByteList bytes = new ByteList();
			bytes.AddRange(System.BitConverter.GetBytes((uint)(text.Length + 1)));
			bytes.AddRange(System.Text.Encoding.Unicode.GetBytes(text));
			bytes.AddRange(System.BitConverter.GetBytes((ushort)0));
			return bytes.ToArray();
		}
		
		/// <summary>
		/// Uses the low 16 bits of the 4-byte count. It decodes count*2-2 bytes, dropping the
		/// terminator, and advances count*2+4. With count 3 it decodes 4 bytes and moves 10, which
		/// matches EncodeString.
		/// </summary>
		private string ReadString(ref int position)
		{
			ushort count = System.BitConverter.ToUInt16(this.Data, this.Offset + position);
			int length = (int)count;
			string text;
			text = System.Text.Encoding.Unicode.GetString(this.Data, this.Offset + position + 4, (length * 2) - 2);
			position = (position + ((length * 2) + 4));
			return text;
		}
		
		/// <summary>
		/// Copies only this record's bytes, even when Data holds more.
		/// </summary>
		internal byte[] ToBytes()
		{
			byte[] result = new byte[this.Length];
			System.Buffer.BlockCopy(this.Data, this.Offset, result, 0, this.Length);
			return result;
		}
		
		/// <summary>
		/// Each flag property maps to one bit of options. The setter clears its bit by ANDing with
		/// a mask that keeps every other bit, for example 65534 for bit 1.
		/// </summary>
		public bool HasTarget
		{
			get
			{
				return ((this.options & 1) == 1);
			}
			set
			{
				if (value)
				{
					this.options |= 1;
				}
				else
				{
					this.options &= 65534;
				}
			}
		}
		
		public bool IsFile
		{
			get
			{
				return ((this.options & 2) == 2);
			}
			set
			{
				if (value)
				{
					this.options |= 2;
				}
				else
				{
					this.options &= 65533;
				}
			}
		}
		
		public bool HasDisplayText
		{
			get
			{
				return ((this.options & 4) == 4);
			}
			set
			{
				if (value)
				{
					this.options |= 4;
				}
				else
				{
					this.options &= 65531;
				}
			}
		}
		
		public bool HasSubAddress
		{
			get
			{
				return ((this.options & 8) == 8);
			}
			set
			{
				if (value)
				{
					this.options |= 8;
				}
				else
				{
					this.options &= 65527;
				}
			}
		}
		
		public bool HasTextField
		{
			get
			{
				return ((this.options & 16) == 16);
			}
			set
			{
				if (value)
				{
					this.options |= 16;
				}
				else
				{
					this.options &= 65519;
				}
			}
		}
		
		public bool HasGuid
		{
			get
			{
				return ((this.options & 32) == 32);
			}
			set
			{
				if (value)
				{
					this.options |= 32;
				}
				else
				{
					this.options &= 65503;
				}
			}
		}
		
		public bool HasTail
		{
			get
			{
				return ((this.options & 64) == 64);
			}
			set
			{
				if (value)
				{
					this.options |= 64;
				}
				else
				{
					this.options &= 65471;
				}
			}
		}
		
		public bool HasTargetFrame
		{
			get
			{
				return ((this.options & 128) == 128);
			}
			set
			{
				if (value)
				{
					this.options |= 128;
				}
				else
				{
					this.options &= 65407;
				}
			}
		}
		
		public bool IsUrl
		{
			get
			{
				return ((this.options & 256) == 256);
			}
			set
			{
				if (value)
				{
					this.options |= 256;
				}
				else
				{
					this.options &= 65279;
				}
			}
		}
		
		public bool HasReserved
		{
			get
			{
				return ((this.options & 512) == 512);
			}
			set
			{
				if (value)
				{
					this.options |= 512;
				}
				else
				{
					this.options &= 65023;
				}
			}
		}
		
		public string DisplayText
		{
			get
			{
				return this.displayText;
			}
		}
		
		public string SubAddress
		{
			get
			{
				return this.subAddress;
			}
		}
		
		public string TargetFrame
		{
			get
			{
				return this.targetFrame;
			}
		}
		
		public string Url
		{
			get
			{
				return this.url;
			}
		}
		
		public LinkMoniker Moniker
		{
			get
			{
				return this.moniker;
			}
		}
	}
}
