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
			BitConverter.GetBytes((ushort)value).CopyTo(data, offset);
		}
	}

	public byte[] SaltValue
	{
		get
		{
			byte[] array = new byte[16];
			Buffer.BlockCopy(data, offset + 4, array, 0, 16);
			return array;
		}
		set
		{
			Buffer.BlockCopy(value, 0, data, offset + 4, 16);
		}
	}

	public byte[] EncryptedVerifierHash
	{
		get
		{
			byte[] array = new byte[16];
			Buffer.BlockCopy(data, offset + 20, array, 0, 16);
			return array;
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
			int num;
			if (version == SheetKind.RsaFull)
			{
				num = 20;
			}
			else
			{
				num = 32;
			}
			byte[] array = new byte[num];
			Buffer.BlockCopy(data, offset + 40, array, 0, num);
			return array;
		}
		set
		{
			int num;
			if (version == SheetKind.RsaFull)
			{
				num = 20;
			}
			else
			{
				num = 32;
			}
			Buffer.BlockCopy(value, 0, data, offset + 40, num);
		}
	}

	public PasswordKeyEncryptor(byte[] b, int c, SheetKind g)
	{
		data = b;
		offset = c;
		version = g;
	}

	public PasswordKeyEncryptor(SheetKind b)
	{
		version = b;
		int num;
		if (version == SheetKind.RsaFull)
		{
			num = 60;
		}
		else
		{
			num = 72;
		}
		int num2 = num;
		data = new byte[num2];
		offset = 0;
	}

	internal byte[] intermediateKey;

	internal uint spinCount = 50000U;

	private byte[] data;

	private int offset;

	private SheetKind version;
}
