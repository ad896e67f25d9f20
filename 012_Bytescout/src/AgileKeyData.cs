/*
 * Gives typed access to a key header held in a byte array at an offset: flags at +0, cipher id at
 * +8, hash id at +12, a size at +16, provider type at +20, and a NUL-terminated UTF-16 name from
 * +32. Setters write into that array, so a view over a shared buffer edits its owner's bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Bytescout.MSCompoundFile;

internal class AgileKeyData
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

	public FlagSet Header
	{
		get
		{
			return header;
		}
		set
		{
			header = value;
			// Writing the bits back keeps Data in step with the cached FlagSet.
			BitConverter.GetBytes(value.Bits).CopyTo(data, offset);
		}
	}

	public AgileKeyData(byte[] buffer, int start)
	{
		data = buffer;
		offset = start;
		header = new FlagSet(BitConverter.ToUInt32(buffer, start));
	}

	/// <summary>
	/// Allocates its own buffer of 32 header bytes followed by the name, so "" gives 34 bytes. The
	/// header field keeps its default here.
	/// </summary>
	public AgileKeyData(string cspName)
	{
		byte[] bytes = Encoding.Unicode.GetBytes(cspName + "\0");
		data = new byte[32 + bytes.Length];
		Buffer.BlockCopy(bytes, 0, data, 32, bytes.Length);
		offset = 0;
	}

	public AlgorithmID CipherAlgorithm
	{
		get
		{
			return (AlgorithmID)BitConverter.ToInt32(data, offset + 8);
		}
		set
		{
			BitConverter.GetBytes((int)value).CopyTo(data, offset + 8);
		}
	}

	public HashAlgorithmID HashAlgorithm
	{
		get
		{
			return (HashAlgorithmID)BitConverter.ToInt32(data, offset + 12);
		}
		set
		{
			BitConverter.GetBytes((int)value).CopyTo(data, offset + 12);
		}
	}

	public uint BlockSize
	{
		get
		{
			return BitConverter.ToUInt32(data, offset + 16);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(data, offset + 16);
		}
	}

	public SheetKind Version
	{
		get
		{
			// Provider type 1 maps to RsaFull and 24 to RsaAes; any other value reads as None.
			uint providerType = BitConverter.ToUInt32(data, offset + 20);
			if (providerType == 1U)
			{
				return SheetKind.RsaFull;
			}
			if (providerType == 24U)
			{
				return SheetKind.RsaAes;
			}
			return SheetKind.None;
		}
		set
		{
			BitConverter.GetBytes((uint)value).CopyTo(data, offset + 20);
		}
	}

	public string CspName
	{
		get
		{
			int nameStart = offset + 32;
			StringBuilder stringBuilder = new StringBuilder();
			char[] chars = Encoding.Unicode.GetChars(data, nameStart, 2);
			int position = 2;
			// Reads one UTF-16 code unit at a time and stops at the first NUL, or when the next
			// pair would reach the buffer's end.
			while (chars[0] != '\0' && nameStart + position < data.Length - 1)
			{
				stringBuilder.Append(chars[0]);
				chars = Encoding.Unicode.GetChars(data, nameStart + position, 2);
				position += 2;
			}
			return stringBuilder.ToString();
		}
	}

	private byte[] data;

	private int offset;

	private FlagSet header;

	internal byte[] saltValue;

	internal CipherMode cipherMode = CipherMode.CBC;
}
