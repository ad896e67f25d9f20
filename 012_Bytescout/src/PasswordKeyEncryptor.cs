/*
 * Gives typed access to a password verifier held in a byte array at an offset: key bits at +0, a
 * 16-byte salt at +4, a 16-byte encrypted verifier at +20, the hash size at +36, and the encrypted
 * hash from +40. That hash is 20 bytes for RsaFull and 32 otherwise, so the own-buffer constructor
 * allocates 40 + 20 = 60 or 40 + 32 = 72 bytes.
 */
using System;

internal class PasswordKeyEncryptor
{
	internal byte[] Data
	{
		get
		{
			return data;
		}
	}

	internal int Offset
	{
		get
		{
			return offset;
		}
	}

	public uint KeyBits
	{
		get
		{
			return BitConverter.ToUInt32(data, offset);
		}
		set
		{
			// Only two bytes are written while the getter reads four, so bytes +2 and +3 keep
			// their earlier contents.
			BitConverter.GetBytes((ushort)value).CopyTo(data, offset);
		}
	}

	public byte[] SaltValue
	{
		get
		{
			byte[] salt = new byte[16];
			Buffer.BlockCopy(data, offset + 4, salt, 0, 16);
			return salt;
		}
		set
		{
			// Copies exactly 16 bytes: a shorter value makes Buffer.BlockCopy throw, and extra
			// bytes are ignored.
			Buffer.BlockCopy(value, 0, data, offset + 4, 16);
		}
	}

	public byte[] EncryptedVerifierHash
	{
		get
		{
			byte[] hash = new byte[16];
			Buffer.BlockCopy(data, offset + 20, hash, 0, 16);
			return hash;
		}
		set
		{
			Buffer.BlockCopy(value, 0, data, offset + 20, 16);
		}
	}

	public uint VerifierHashSize
	{
		get
		{
			return BitConverter.ToUInt32(data, offset + 36);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(data, offset + 36);
		}
	}

	public byte[] EncryptedVerifierHashValue
	{
		get
		{
			int hashSize;
			if (version == SheetKind.RsaFull)
			{
				hashSize = 20;
			}
			else
			{
				hashSize = 32;
			}
			byte[] hash = new byte[hashSize];
			Buffer.BlockCopy(data, offset + 40, hash, 0, hashSize);
			return hash;
		}
		set
		{
			int hashSize;
			if (version == SheetKind.RsaFull)
			{
				hashSize = 20;
			}
			else
			{
				hashSize = 32;
			}
			Buffer.BlockCopy(value, 0, data, offset + 40, hashSize);
		}
	}

	public PasswordKeyEncryptor(byte[] buffer, int start, SheetKind keyVersion)
	{
		data = buffer;
		offset = start;
		version = keyVersion;
	}

	public PasswordKeyEncryptor(SheetKind keyVersion)
	{
		version = keyVersion;
		int size;
		if (version == SheetKind.RsaFull)
		{
			size = 60;
		}
		else
		{
			size = 72;
		}
		int bufferLength = size;
		data = new byte[bufferLength];
		offset = 0;
	}

	internal byte[] intermediateKey;

	internal uint spinCount = 50000U;

	private byte[] data;

	private int offset;

	private SheetKind version;
}
