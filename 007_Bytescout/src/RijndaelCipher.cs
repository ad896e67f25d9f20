using System;
using System.Security.Cryptography;
using System.IO;

/// <summary>
/// Represents a AES cryptography implementation
/// </summary>
internal class RijndaelCipher
{
	private bool useInitialFixedVector = false;
	private readonly RijndaelManaged _AesCrypto;

	internal bool UseFixedIv
	{
		get { return useInitialFixedVector; }
		set { useInitialFixedVector = value; }
	}

	/// <summary>
	/// Instantiates a RijndaelCipher object with a specified encryption key
	/// </summary>
	/// <param name="key">Encryption key</param>
	public RijndaelCipher(byte[] key)
	{
		_AesCrypto = new RijndaelManaged();
		_AesCrypto.Key = key;
	}

	/// <summary>
	/// Decrypts a memory array using appropriate AES key
	/// </summary>
	/// <param name="source">The memory array (source) to decrypt</param>
	/// <param name="offset">The starting point within the source</param>
	/// <param name="length">The byte length of the source</param>
	/// <param name="target">Stream object in which to save the decrypted data</param>
	public void DecryptToStream(byte[] source, int offset, int length, Stream target)
	{
		int iBlockSizeInBytes = this._AesCrypto.BlockSize / 8;

		if (length < iBlockSizeInBytes)
			return;

		byte[] iv = new byte[iBlockSizeInBytes];

		Array.Copy(source, offset, iv, 0, iBlockSizeInBytes);
		_AesCrypto.IV = iv;
		ICryptoTransform dec = _AesCrypto.CreateDecryptor();

		int t = length - iBlockSizeInBytes;

		if (t % iBlockSizeInBytes == 0)
			t /= iBlockSizeInBytes;
		else
			t = t / iBlockSizeInBytes + 1;

		byte[] tmpbuf = new byte[iBlockSizeInBytes];

		int start_position = offset + iBlockSizeInBytes;

		try
		{
			for (int i = 0; i < t - 1; i++)
			{
				dec.TransformBlock(source, start_position, iBlockSizeInBytes, tmpbuf, 0);

				start_position += iBlockSizeInBytes;

				if (i != 0)
					target.Write(tmpbuf, 0, iBlockSizeInBytes);
			}

			tmpbuf = dec.TransformFinalBlock(source, start_position, offset + length - start_position);
			target.Write(tmpbuf, 0, tmpbuf.Length);
		}
		catch
		{
		}

		dec.Dispose();
	}

	/// <summary>
	/// Decrypts a memory stream using appropriate AES key. A memory stream is a memory array
	/// that is implemented as a C# Stream object.
	/// </summary>
	/// <param name="source">The memory array (source) to decrypt</param>
	/// <param name="length">The byte length of the source</param>
	/// <param name="target">Stream object in which to save the decrypted data</param>
	public void DecryptStream(Stream source, int length, Stream target)
	{
		int iBlockSizeInBytes = this._AesCrypto.BlockSize / 8;

		if (length < iBlockSizeInBytes)
			return;

		byte[] iv = new byte[iBlockSizeInBytes];

		source.Read(iv, 0, iBlockSizeInBytes);
		_AesCrypto.IV = iv;
		ICryptoTransform dec = _AesCrypto.CreateDecryptor();

		int t = length - iBlockSizeInBytes;

		if (t % iBlockSizeInBytes == 0)
			t /= iBlockSizeInBytes;
		else
			t = t / iBlockSizeInBytes + 1;

		byte[] tmpbuf = new byte[iBlockSizeInBytes];

		try
		{
			for (int i = 0; i < t - 1; i++)
			{
				source.Read(iv, 0, iBlockSizeInBytes);
				dec.TransformBlock(iv, 0, iBlockSizeInBytes, tmpbuf, 0);

				if (i != 0)
					target.Write(tmpbuf, 0, iBlockSizeInBytes);
			}

			int tmpsize = length % iBlockSizeInBytes;

			if (tmpsize == 0)
			{
				tmpsize = iBlockSizeInBytes;
			}

			source.Read(iv, 0, tmpsize);
			tmpbuf = dec.TransformFinalBlock(iv, 0, tmpsize);
			target.Write(tmpbuf, 0, tmpbuf.Length);
		}
		catch
		{
		}

		dec.Dispose();
	}
	/// <summary>
	/// Encrypts a memory array using appropriate AES key
	/// </summary>
	/// <param name="source">The memory array (source) to encrypt</param>
	/// <param name="offset">The starting point within the source</param>
	/// <param name="length">The byte length of the source</param>
	/// <param name="target">Stream object in which to save the encrypted data</param>
	public void EncryptToStream(byte[] source, int offset, int length, Stream target)
	{
		RijndaelManaged rm = _AesCrypto;

		rm.GenerateIV();

		if (useInitialFixedVector)
		{
			var iv = _AesCrypto.IV;

			for (int i = 0; i < iv.Length; i++)
			{
				iv[i] = (byte)(i & 0xff);
			}

			_AesCrypto.IV = iv;
		}

		{
			ICryptoTransform encryptor = _AesCrypto.CreateEncryptor();

			byte[] iv = _AesCrypto.IV;
			int blockSize = iv.Length;
			byte[] res = new byte[blockSize];
			byte[] temp;
			int fullBlockCount = length / blockSize;

			if (length % blockSize == 0)
				fullBlockCount--;

			int index = offset;

			for (int i = 0; i < fullBlockCount; i++)
			{
				encryptor.TransformBlock(source, index, blockSize, res, 0);
				index += blockSize;
				target.Write(iv, 0, blockSize);
				temp = iv; iv = res; res = temp;
			}

			int dataSizeLastBlock = length % blockSize;

			if ((dataSizeLastBlock == 0) && (length != 0))
			{
				dataSizeLastBlock = blockSize;
			}

			res = encryptor.TransformFinalBlock(source, index, dataSizeLastBlock);

			target.Write(iv, 0, blockSize);
			target.Write(res, 0, res.Length);

			encryptor.Dispose();
		}
	}

	/// <summary>
	/// Sets the key used for encryption and decryption
	/// </summary>
	/// <param name="key">Byte array representing the key</param>
	public void SetKey(byte[] key)
	{
		_AesCrypto.Key = key;
	}
}
