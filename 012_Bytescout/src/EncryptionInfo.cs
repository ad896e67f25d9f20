/*
 * Parses an encryption header record. Its 16- and 32-bit fields are read from the record bytes
 * each time they are asked for, while the key data and password verifier blocks are parsed once,
 * in the constructor. That parse runs only when MajorVersion is above zero and
 * EncryptionVersion.Minor is above 1; otherwise Header and Verifier stay null. Salt and the two
 * verifier getters each return a fresh 16-byte copy.
 */
using System;
using System.Runtime.CompilerServices;
using Bytescout.Spreadsheet.Structures;

internal class EncryptionInfo : BiffRecord2
{
	private AgileKeyData keyData;

	private PasswordKeyEncryptor keyEncryptor;

	internal EncryptionInfo(byte[] data) : this(data, 0u)
	{
	}

	internal EncryptionInfo(byte[] data, uint offset) : base(data, offset)
	{
		if (this.MajorVersion > 0 && this.EncryptionVersion.Minor > 1)
		{
			this.keyData = new AgileKeyData(this.Bytes, this.DataOffset + 14);
			// The verifier block follows the key data: it starts HeaderSize bytes after data
			// offset 14, which is just past the 32-bit HeaderSize field at 10. For example, with
			// HeaderSize 32 it starts at DataOffset + 46.
			this.keyEncryptor = new PasswordKeyEncryptor(this.Bytes, (int)(this.DataOffset + 14 + HeaderSize), this.keyData.Version);
		}
	}

	public ushort MajorVersion
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort MinorVersion
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public ushort Padding
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public UShortPair EncryptionVersion
	{
		get
		{
			return new UShortPair(this.Bytes, this.DataOffset + 2);
		}
	}

	public FlagSet EncryptionFlags
	{
		get
		{
			return new FlagSet(this.ReadUInt32(6));
		}
	}

	public uint HeaderSize
	{
		get
		{
			return this.ReadUInt32(10);
		}
	}

	public AgileKeyData Header
	{
		get
		{
			return this.keyData;
		}
	}

	public PasswordKeyEncryptor Verifier
	{
		get
		{
			return this.keyEncryptor;
		}
	}

	public byte[] Salt
	{
		get
		{
			byte[] array = new byte[16];
			Buffer.BlockCopy(this.Bytes, this.DataOffset + 6, array, 0, array.Length);
			return array;
		}
	}

	public byte[] EncryptedVerifier
	{
		get
		{
			byte[] array = new byte[16];
			Buffer.BlockCopy(this.Bytes, this.DataOffset + 22, array, 0, array.Length);
			return array;
		}
	}

	public byte[] EncryptedVerifierHash
	{
		get
		{
			byte[] array = new byte[16];
			Buffer.BlockCopy(this.Bytes, this.DataOffset + 6 + 16 + 16, array, 0, array.Length);
			return array;
		}
	}
}
