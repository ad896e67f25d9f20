/*
 * Wraps one 128-byte compound-file directory entry and reads or writes its fields in place, at
 * fixed little-endian offsets inside a byte array that is either a caller's buffer or a private
 * one. Properties decode and encode the raw fields: name, type, color, sibling and child ids,
 * class id, state bits, times, start sector and size. Alongside the raw ids it holds object
 * references to linked entries, each settable only once, so the tree can be linked after all
 * entries are read. Data passed to AppendData goes to an EncryptionInfo created on first use.
 */
using Bytescout.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

internal class DirectoryEntry2
{
	#region Data

	/// <summary>
	/// Backing buffer. When built from an existing array it is the caller's array itself, not a
	/// copy, so every setter writes into that array.
	/// </summary>
	private byte[] m_byteData;
	/// <summary>
	/// Offset of this entry within m_byteData; every field offset below is relative to it.
	/// </summary>
	private int m_startIndex;
	internal EncryptionInfo writer;
	internal int tag;
	public const int EntrySize = 128;
	private DirectoryEntry2 m_leftSibling = null;
	private DirectoryEntry2 m_rightSibling = null;
	private DirectoryEntry2 m_child = null;

	/// <summary>
	/// Constructor from binary data
	/// </summary>
	/// <param name="byteArray"></param>
	/// <param name="startIndex"></param>
	public DirectoryEntry2(byte[] byteArray, int startIndex)
	{
		// At least 128 bytes must remain after startIndex, otherwise the entry cannot be read and
		// the constructor throws.
		if (byteArray.Length - startIndex >= EntrySize)
		{
			m_byteData = byteArray;
			m_startIndex = startIndex;

			return;
		}

		throw new XLSInvalidDataException(StringTable3.GetString("", 63368));
	}

	/// <summary>
	/// Constructor without data
	/// </summary>
	public DirectoryEntry2()
	{
		m_byteData = new byte[EntrySize];
		m_startIndex = 0;

		// Links use uint.MaxValue, the compound-file value for no linked entry, rather than zero,
		// which would point at entry 0; the start sector gets the same value.
		LeftSiblingId = uint.MaxValue;
		RightSiblingId = uint.MaxValue;
		ChildId = uint.MaxValue;
		StartSector = uint.MaxValue;
	}

	public string Name
	{
		get
		{
			// Reads NameLength bytes, which include the terminator, and trims trailing NULs; a
			// stored length of 22 reads 20 name bytes plus two zeros, giving ten characters.
			return Encoding.Unicode.GetString(m_byteData, m_startIndex, NameLength).TrimEnd('\0');
		}

		// Writes the UTF-16 bytes from offset 0 and stores the byte count plus two for the
		// terminator at offset 64; for "Root Entry" that is 20 bytes and a stored length of 22.
		set
		{
			// Set name bytes in dir entry buffer
			byte[] cltNameArr = Encoding.Unicode.GetBytes(value);
			cltNameArr.CopyTo(m_byteData, m_startIndex + 0);

			// Set padding
			int len = value.Length * 2;
			// Zeros the rest of the 64-byte name field, bytes 20 to 63 in the example above, so a
			// shorter name leaves no bytes of a previous one.
			while (len < 64)
			{
				m_byteData[m_startIndex + len + 0] = 0;

				len++;
			}

			// Set name length
			BitConverter.GetBytes((ushort)(value.Length * 2 + 2)).CopyTo(m_byteData, m_startIndex + 64);
		}
	}

	public ushort NameLength
	{
		get
		{
			return BitConverter.ToUInt16(m_byteData, m_startIndex + 64);
		}
	}

	public ObjectKind ObjectType
	{
		get
		{
			return (ObjectKind)m_byteData[m_startIndex + 66];
		}

		set
		{
			m_byteData[m_startIndex + 66] = (byte)value;
		}
	}

	public ColorKind ColorFlag
	{
		get
		{
			return (ColorKind)Buffer.GetByte(m_byteData, m_startIndex + 67);
		}

		set
		{
			// Set dir entry color
			m_byteData[m_startIndex + 67] = (byte)value;
		}
	}

	public uint LeftSiblingId
	{
		get
		{
			return BitConverter.ToUInt32(m_byteData, m_startIndex + 68);
		}

		set
		{
			// Set dir entry left sibling id
			BitConverter.GetBytes(value).CopyTo(m_byteData, m_startIndex + 68);
		}
	}

	public DirectoryEntry2 LeftSibling
	{
		get
		{
			return m_leftSibling;
		}

		set
		{
			// Only the first non-null assignment sticks; later sets are ignored while a sibling is
			// linked, and the raw LeftSiblingId is not changed. RightSibling and Child follow the
			// same rule.
			if (m_leftSibling == null)
			{
				m_leftSibling = value;
			}
		}
	}

	public uint RightSiblingId
	{
		get
		{
			return BitConverter.ToUInt32(m_byteData, m_startIndex + 72);
		}

		set
		{
			// Set dir entry right sibling id
			BitConverter.GetBytes(value).CopyTo(m_byteData, m_startIndex + 72);
		}
	}

	public DirectoryEntry2 RightSibling
	{
		get
		{
			return m_rightSibling;
		}

		set
		{
			if (m_rightSibling == null)
			{
				m_rightSibling = value;
			}
		}
	}

	public uint ChildId
	{
		get
		{
			return BitConverter.ToUInt32(m_byteData, m_startIndex + 76);
		}

		set
		{
			// Set dir entry child id
			BitConverter.GetBytes(value).CopyTo(m_byteData, m_startIndex + 76);
		}
	}

	public DirectoryEntry2 Child
	{
		get
		{
			return m_child;
		}

		set
		{
			if (m_child == null)
			{
				m_child = value;
			}
		}
	}

	public Guid ClassId
	{
		get
		{
			byte[] guidBytes = new byte[16];
			// The 16 bytes at offset 80 go straight to the Guid constructor, which reads its first
			// three fields little-endian.
			Buffer.BlockCopy(m_byteData, m_startIndex + 80, guidBytes, 0, 16);

			return new Guid(guidBytes);
		}
	}

	public uint StateBits
	{
		get
		{
			return BitConverter.ToUInt32(m_byteData, m_startIndex + 96);
		}

		set
		{
			// Set dir entry user flags
			BitConverter.GetBytes(value).CopyTo(m_byteData, m_startIndex + 96);
		}
	}

	public DateTime CreationTime
	{
		get
		{
			// The 64-bit FILETIME at offset 100 is converted to local time; the setter converts
			// back with ToFileTime.
			return DateTime.FromFileTime(BitConverter.ToInt64(m_byteData, m_startIndex + 100));
		}

		set
		{
			// Set creation time
			BitConverter.GetBytes(value.ToFileTime()).CopyTo(m_byteData, m_startIndex + 100);
		}
	}

	public DateTime ModifiedTime
	{
		get
		{
			return DateTime.FromFileTime(BitConverter.ToInt64(m_byteData, m_startIndex + 108));
		}

		set
		{
			// Set modification time
			BitConverter.GetBytes(value.ToFileTime()).CopyTo(m_byteData, m_startIndex + 108);
		}
	}

	public uint StartSector
	{
		get
		{
			return BitConverter.ToUInt32(m_byteData, m_startIndex + 116);
		}

		set
		{
			// Set first sector
			BitConverter.GetBytes(value).CopyTo(m_byteData, m_startIndex + 116);
		}
	}

	public uint StreamSize
	{
		get
		{
			return BitConverter.ToUInt32(m_byteData, m_startIndex + 120);
		}

		set
		{
			// Set dir entry stream size
			BitConverter.GetBytes(value).CopyTo(m_byteData, m_startIndex + 120);
		}
	}

	public uint StreamSizeHigh
	{
		get
		{
			// High 32 bits of the size at offset 124; together with StreamSize it forms a 64-bit
			// size, but only StreamSize has a setter.
			return BitConverter.ToUInt32(m_byteData, m_startIndex + 124);
		}
	}

	#endregion

	#region Methods

	public byte[] ToBytes()
	{
		byte[] retData = new byte[EntrySize];

		// Returns a copy, so changes to the result don't reach the backing buffer.
		Buffer.BlockCopy(m_byteData, m_startIndex, retData, 0, EntrySize);

		return retData;
	}

	public void AppendData(byte[] data)
	{
		// Created on the first call and kept, so every call passes its data to the same object.
		if (writer == null)
		{
			writer = new EncryptionInfo();
		}

		writer.afrc(data);
	}

	#endregion
}
