/*
 * Encrypts and decrypts a spreadsheet package with a password using AES. DecryptPackage rejects
 * the RC4 flag and then takes one of two paths. Agile-flagged info goes to DecryptStandard.
 * Otherwise a key comes from a fixed 50000-round SHA-1 chain, is checked against the stored
 * verifier, and decrypts the whole package in ECB mode. DecryptStandard instead runs the file's
 * spin count, checks block-keyed verifiers, unwraps an intermediate key and decrypts 4096-byte
 * segments. EncryptPackage runs the fixed-round path in reverse and returns the encryption info
 * and a length-prefixed package.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using Bytescout.Spreadsheet;
using Bytescout.MSCompoundFile;

class OfficeCrypto
{
	/// <summary>
	/// Block keys that CreateKey mixes into the password hash: this one for the verifier input, the
	/// next for the verifier hash value, and the third for unwrapping the intermediate key in
	/// DecryptStandard.
	/// </summary>
	private static readonly byte[] verifierHashInputBlockKey = new byte[] { 0xfe, 0xa7, 0xd2, 0x76,
																			0x3b, 0x4b, 0x9e, 0x79 };
	private static readonly byte[] verifierHashValueBlockKey = new byte[] { 0xd7, 0xaa, 0x0f, 0x6d,
																			0x30, 0x61, 0x34, 0x4e };
	private static readonly byte[] encryptedKeyValueBlockKey = new byte[] { 0x14, 0x6e, 0x0b, 0xe7,
																			0xab, 0xac, 0xd0, 0xd6 };
	// Largest spin count allowed by the Office file encryption format
	private const int MaxSpinCount = 10000000;

	// Perform decryption using a password
	internal static byte[] DecryptPackage(string password, AgileEncryptionInfo encryptionInfo,
												  SizedBlock encryptedPackage)
	{
		int keySize;
		if (encryptionInfo.EncryptionFlags.HasBit16)
		{
			throw new SpreadsheetProtectionException(StringDecoder.Decode(
				XorHelper.XorString("RC4 decryption algorithm isn't supported", 57598), 58948));
		}
		if (encryptionInfo.IsAgile)
		{
			return DecryptStandard(password, encryptionInfo, encryptedPackage);
		}
		keySize = (int)encryptionInfo.KeyData.BlockSize;
		CheckKeySize(keySize);
		byte[] salt = encryptionInfo.PasswordKeyEncryptor.SaltValue;
		byte[] encryptedVerifier = encryptionInfo.PasswordKeyEncryptor.EncryptedVerifierHash;
		int verifierHashSize = (int)encryptionInfo.PasswordKeyEncryptor.VerifierHashSize;
		byte[] encryptedVerifierHashInput = encryptionInfo.PasswordKeyEncryptor.EncryptedVerifierHashValue;
		byte[] key = DeriveKey(password, salt, keySize, verifierHashSize);
		if (key == null)
		{
			return null;
		}
		// A wrong password yields a key under which the decrypted verifier does not hash to the
		// decrypted verifier hash; this is the only password check before the package is
		// decrypted.
		bool correct = CheckVerifier(key, keySize, encryptedVerifier, encryptedVerifierHashInput);
		if (!correct)
		{
			throw new InvalidPasswordException(StringDecoder.Decode(
				XorHelper.XorString("Invalid password", 61584), 62430));
		}
		byte[] decryptedPackage = DecryptAes(encryptedPackage.Content, keySize, key);
		byte[] result;
		// Decrypted content covers whole cipher blocks, so it is cut back to DataLength; for
		// example, 112 decrypted bytes with a DataLength of 100 return the first 100.
		if ((ulong)decryptedPackage.Length > encryptedPackage.DataLength)
		{
			result = new byte[encryptedPackage.DataLength];
			Array.Copy(decryptedPackage, result, result.Length);
		}
		else { result = decryptedPackage; }
		return result;
	}

	// Encrypt file with a password
	internal static void EncryptPackage(byte[] record, string password,
		out AgileEncryptionInfo encryptionInfo, out SizedBlock encryptedPackage)
	{
		PasswordKeyEncryptor professional = new PasswordKeyEncryptor(SheetKind.RsaAes);
		RijndaelManaged rm = new RijndaelManaged();

		professional.KeyBits = 16;
		// Generate random Salt
		byte[] salt = HashHelper.Sha1Hash(rm.IV);
		professional.SaltValue = salt;
		// The salt is a 20-byte SHA-1 of a random IV, and the verifier hash size is set to that
		// same 20, which DeriveKey then compares with the 16-byte key length.
		professional.VerifierHashSize = (uint)salt.Length;
		// Derive key
		byte[] key = DeriveKey(password, professional.SaltValue, 128, (int)professional.VerifierHashSize);
		CreateVerifier(128, key, professional);
		int unencryptedPackageSize = record.Length;
		// With PaddingMode.None the data must fill whole 16-byte blocks, so it is zero-extended; a
		// 100-byte record has remainder 4 and grows to 112 bytes.
		int remainder = record.Length % 16;
		if (remainder != 0)
		{
			byte[] recordTemp = new byte[record.Length + 16 - remainder];
			Array.Copy(record, recordTemp, record.Length);
			record = recordTemp;
		}
		byte[] encryptedPackageBytes = EncryptAes(record, 128, key);
		byte[] packageTemp = new byte[encryptedPackageBytes.Length + 8];
		// The first 8 bytes hold the unpadded size, which lets the zero fill added above be told
		// apart from the data.
		Array.Copy(BitConverter.GetBytes((long)unencryptedPackageSize), packageTemp, 8);
		Array.Copy(encryptedPackageBytes, 0, packageTemp, 8, encryptedPackageBytes.Length);
		encryptedPackage = new SizedBlock(packageTemp);
		AgileKeyData encryptionHeader = new AgileKeyData(StringDecoder.Decode(XorHelper.XorString("", 60190), 60662));
		encryptionHeader.Header = new FlagSet(36);
		encryptionHeader.CipherAlgorithm = AlgorithmID.AES128;
		encryptionHeader.HashAlgorithm = HashAlgorithmID.SHA1;
		encryptionHeader.BlockSize = 128;
		encryptionHeader.Version = SheetKind.RsaAes;
		encryptionInfo = new AgileEncryptionInfo(new UShortPair(4, 2), encryptionHeader.Header, encryptionHeader, professional);
	}

	/// <summary>
	/// Hashes salt with password, chains 50000 rounds each prefixed with the round number, hashes
	/// once more with counter 0, expands through BuildKeyBuffer and keeps the first keySize/8
	/// bytes. With keySize 128 and hashSize 20 the key is the first 16 of 20 bytes; with 256 it is
	/// the first 32 of 40.
	/// </summary>
	private static byte[] DeriveKey(string password, byte[] salt, int keySize, int hashSize)
	{
		byte[] hash = HashHelper.Sha1OfBytesAndText(salt, password);
		for (int i = 0; i < 50000; i++)
		{
			hash = HashHelper.Sha1OfIntPrefixed(i, hash);
		}
		hash = HashHelper.Sha1WithCounter(hash, 0);
		byte[] derived = BuildKeyBuffer(hash, keySize, hashSize);
		byte[] key = new byte[keySize / 8];
		Array.Copy(derived, key, key.Length);
		return key;
	}

	/// <summary>
	/// Encrypts a random 16-byte IV as the verifier, then its SHA-1 zero-extended from 20 to 32
	/// bytes so it fills two whole AES blocks under PaddingMode.None.
	/// </summary>
	private static void CreateVerifier(int keySize, byte[] key, PasswordKeyEncryptor verifier)
	{
		RijndaelManaged rm = new RijndaelManaged();
		// Create random Verifier
		byte[] verifierBytes = rm.IV;
		// Save encrypted verifier
		verifier.EncryptedVerifierHash = EncryptAes(verifierBytes, keySize, key);
		// Create Hash of Verifier and save
		byte[] verifierHash = HashHelper.Sha1Hash(verifierBytes);
		byte[] paddedHash = new byte[32];
		Array.Copy(verifierHash, paddedHash, verifierHash.Length);
		verifierHash = paddedHash;
		verifier.EncryptedVerifierHashValue = EncryptAes(verifierHash, keySize, key);
	}

	/// <summary>
	/// Decrypts the verifier, keeps its first 16 bytes, hashes them and compares the result with
	/// the first 20 bytes of the decrypted hash, which must therefore be at least 20 bytes long.
	/// </summary>
	private static bool CheckVerifier(byte[] key, int keySize, byte[] encryptedVerifier,
		byte[] encryptedVerifierHash)
	{
		byte[] decryptedVerifier = DecryptAes(encryptedVerifier, keySize, key);
		byte[] verifier = new byte[16];
		Array.Copy(decryptedVerifier, verifier, verifier.Length);
		decryptedVerifier = verifier;
		byte[] decryptedHash = DecryptAes(encryptedVerifierHash, keySize, key);
		byte[] calculatedHash = HashHelper.Sha1Hash(decryptedVerifier);
		for (int i = 0; i < calculatedHash.Length; i++)
		{
			if (decryptedHash[i] != calculatedHash[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Hashes two 64-byte buffers: the hash XORed into a 0x36 fill, then into a 0x5c fill. When
	/// hashSize exceeds the key length in bytes, the first hash alone is returned. Otherwise both
	/// are joined into 40 bytes, enough for a 32-byte key.
	/// </summary>
	private static byte[] BuildKeyBuffer(byte[] hash, int keySize, int hashSize)
	{
		byte[] buffer = new byte[64];
		for (int i = 0; i < buffer.Length; i++)
		{
			buffer[i] = (byte)(i < hash.Length ? 0x36 ^ hash[i] : 0x36);
		}
		byte[] firstHash = HashHelper.Sha1Hash(buffer);
		if (hashSize > keySize / 8)
		{
			return firstHash;
		}
		for (int i = 0; i < buffer.Length; i++)
		{
			buffer[i] = (byte)(i < hash.Length ? 0x5c ^ hash[i] : 0x5c);
		}
		byte[] secondHash = HashHelper.Sha1Hash(buffer);
		byte[] result = new byte[firstHash.Length + secondHash.Length];
		Array.Copy(firstHash, 0, result, 0, firstHash.Length);
		Array.Copy(secondHash, 0, result, firstHash.Length, secondHash.Length);
		return result;
	}

	/// <summary>
	/// ECB mode with no padding and no IV, so the input length must be a multiple of 16 bytes and
	/// the output is as long as the input.
	/// </summary>
	internal static byte[] DecryptAes(byte[] input, int keySize, byte[] key)
	{
		byte[] result = null;
		RijndaelManaged rm = new RijndaelManaged();
		rm.Mode = CipherMode.ECB;
		rm.Padding = PaddingMode.None;
		rm.KeySize = keySize;
		ICryptoTransform decryptor = rm.CreateDecryptor(key, null);
		using (MemoryStream stream = new MemoryStream(input))
		{
			using (CryptoStream cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
			{
				result = new byte[input.Length];
				cryptoStream.Read(result, 0, result.Length);
				return result;
			}
		}
	}

	private static byte[] EncryptAes(byte[] input, int keySize, byte[] key)
	{
		byte[] result = null;
		RijndaelManaged rm = new RijndaelManaged();
		rm.Mode = CipherMode.ECB;
		rm.Padding = PaddingMode.None;
		rm.KeySize = keySize;
		ICryptoTransform encryptor = rm.CreateEncryptor(key, null);
		using (MemoryStream stream = new MemoryStream())
		{
			using (CryptoStream cryptoStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
			{
				cryptoStream.Write(input, 0, input.Length);
				cryptoStream.FlushFinalBlock();
			}
			result = stream.ToArray();
			return result;
		}
	}

	/// <summary>
	/// Unlike DecryptPackage, the password hash here comes from HashPassword with the file's spin
	/// count. The package key is unwrapped from intermediateKey with a key built from
	/// encryptedKeyValueBlockKey.
	/// </summary>
	internal static byte[] DecryptStandard(string password, AgileEncryptionInfo encryptionInfo,
												   SizedBlock encryptedPackage)
	{
		if (encryptionInfo.EncryptionFlags.HasBit16)
		{
			throw new SpreadsheetProtectionException(StringDecoder.Decode(
				XorHelper.XorString("RC4 decryption algorithm isn't supported", 57598), 58948));
		}
		AlgorithmID cipherAlgorithm = encryptionInfo.KeyData.CipherAlgorithm;
		int keySize = (int)encryptionInfo.KeyData.BlockSize;
		CheckKeySize(keySize);
		PasswordKeyEncryptor verifier = encryptionInfo.PasswordKeyEncryptor;
		byte[] hash = HashPassword(password, verifier);
		byte[] iv = CreateIv(cipherAlgorithm, verifier.SaltValue, null);
		if (!VerifyPassword(hash, iv, encryptionInfo))
		{
			throw new InvalidPasswordException(StringDecoder.Decode(
				XorHelper.XorString("Invalid password", 61584), 62430));
		}
		RijndaelManaged aes = new RijndaelManaged();
		aes.Mode = encryptionInfo.KeyData.cipherMode;
		aes.Padding = PaddingMode.None;
		ICryptoTransform decryptor = aes.CreateDecryptor(CreateKey(hash, encryptedKeyValueBlockKey, cipherAlgorithm), iv);
		byte[] decryptedKey = decryptor.TransformFinalBlock(verifier.intermediateKey, 0,
															verifier.intermediateKey.Length);
		// The unwrapped key can be longer than keySize bits, so only its first keySize/8 bytes are
		// used.
		byte[] key = new byte[keySize / 8];
		Array.Copy(decryptedKey, key, key.Length);
		byte[] decryptedPackage = DecryptSegments(encryptedPackage.Content, encryptionInfo, keySize, key);
		byte[] result = decryptedPackage;
		if ((ulong)decryptedPackage.Length > encryptedPackage.DataLength)
		{
			result = new byte[encryptedPackage.DataLength];
			Array.Copy(decryptedPackage, result, result.Length);
		}
		return result;
	}

	/// <summary>
	/// Each verifier part is decrypted with its own key (the password hash joined with a block key)
	/// under the salt-based IV. The verifier input is cut to the salt length before hashing, and
	/// its SHA-1 must match the first 20 decrypted hash-value bytes.
	/// </summary>
	internal static bool VerifyPassword(byte[] key, byte[] iv, AgileEncryptionInfo encryptionInfo)
	{
		PasswordKeyEncryptor verifier = encryptionInfo.PasswordKeyEncryptor;
		AlgorithmID cipherAlgorithm = encryptionInfo.KeyData.CipherAlgorithm;
		RijndaelManaged rm = new RijndaelManaged();
		rm.Mode = encryptionInfo.KeyData.cipherMode;
		rm.Padding = PaddingMode.None;
		ICryptoTransform transform = rm.CreateDecryptor(CreateKey(key, verifierHashInputBlockKey,
			cipherAlgorithm), iv);
		byte[] decryptedVerifier = transform.TransformFinalBlock(verifier.EncryptedVerifierHash, 0,
			verifier.EncryptedVerifierHash.Length);
		byte[] verifierInput = new byte[verifier.SaltValue.Length];
		Array.Copy(decryptedVerifier, verifierInput, verifierInput.Length);
		byte[] csrssHash = HashHelper.Sha1Hash(verifierInput);
		transform = rm.CreateDecryptor(CreateKey(key, verifierHashValueBlockKey, cipherAlgorithm), iv);
		byte[] decryptedHash = transform.TransformFinalBlock(verifier.EncryptedVerifierHashValue, 0,
			verifier.EncryptedVerifierHashValue.Length);
		byte[] calculatedHash = new byte[csrssHash.Length];
		Array.Copy(decryptedHash, calculatedHash, calculatedHash.Length);
		for (int i = 0; i < csrssHash.Length; i++)
		{
			if (csrssHash[i] != calculatedHash[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Same chain as the start of DeriveKey, but the round count comes from spinCount and the
	/// 20-byte result is returned unexpanded; the limit stops a file from asking for an unbounded
	/// number of rounds.
	/// </summary>
	private static byte[] HashPassword(string password, PasswordKeyEncryptor verifier)
	{
		byte[] hash = null;
		if (verifier.spinCount > MaxSpinCount)
		{
			throw new SpreadsheetProtectionException("Unsupported spin count");
		}
		hash = HashHelper.Sha1OfBytesAndText(verifier.SaltValue, password);
		for (int i = 0; i < verifier.spinCount; i++)
		{
			hash = HashHelper.Sha1OfIntPrefixed(i, hash);
		}
		return hash;
	}

	/// <summary>
	/// Decrypts each 4096-byte segment separately, with an IV made from the key data salt hashed
	/// with the segment index. For 10000 input bytes, segments 0, 1 and 2 start at 0, 4096 and 8192
	/// with lengths 4096, 4096 and 1808, each a multiple of 16 since padding is off.
	/// </summary>
	internal static byte[] DecryptSegments(byte[] input, AgileEncryptionInfo encryptionInfo, int keySize, byte[] key)
	{
		byte[] result = new byte[input.Length];
		RijndaelManaged rm = new RijndaelManaged();
		rm.Mode = encryptionInfo.KeyData.cipherMode;
		rm.Padding = PaddingMode.None;
		rm.KeySize = keySize;
		byte[] block = new byte[4];
		for (int i = 0; i < input.Length; i += 4096)
		{
			byte[] dimgh;
			dimgh = new byte[Math.Min(4096, input.Length - i)];
			// BitConverter.GetBytes() returns the value in little endian
			BitConverter.GetBytes((i / 4096)).CopyTo(block, 0);
			byte[] iv = CreateIv(encryptionInfo.KeyData.CipherAlgorithm, encryptionInfo.KeyData.saltValue, block);

			ICryptoTransform dec_ck = rm.CreateDecryptor(key, iv);
			dimgh = dec_ck.TransformFinalBlock(input, i, dimgh.Length);
			Array.Copy(dimgh, 0, result, i, dimgh.Length);
		}
		return result;
	}

	// Use this method to create Crypto keys
	private static byte[] CreateKey(byte[] key, byte[] blockKey, AlgorithmID algId)
	{
		byte[] hash = HashHelper.Sha1OfBytes(key, blockKey);
		return FitToKeySize(algId, hash);
	}

	/// <summary>
	/// With no block key the salt itself is fitted to size; otherwise the salt is first hashed with
	/// the block key, as DecryptSegments does with each segment index.
	/// </summary>
	private static byte[] CreateIv(AlgorithmID algId, byte[] salt, byte[] blockKey)
	{
		if (blockKey == null)
		{
			return FitToKeySize(algId, salt);
		}
		return FitToKeySize(algId, HashHelper.Sha1OfBytes(salt, blockKey));
	}

	/// <summary>
	/// Returns a new buffer of the algorithm's key size: extra input bytes are dropped and missing
	/// ones set to 0x36, so for AES256 a 20-byte hash ends with twelve 0x36 bytes.
	/// </summary>
	private static byte[] FitToKeySize(AlgorithmID algId, byte[] buffer)
	{
		byte[] result = new byte[GetKeySize(algId)];
		byte[] hFinal = buffer;
		byte[] hPart;
		hPart = result;
		Array.Copy(hFinal, hPart, Math.Min(hPart.Length, buffer.Length));
		if (buffer.Length < hPart.Length)
		{
			for (int i = buffer.Length; i < hPart.Length; i++)
			{
				hPart[i] = 0x36;
			}
		}
		return hPart;
	}

	private static void CheckKeySize(int keySize)
	{
		if (keySize != 128 && keySize != 192 && keySize != 256)
		{
			throw new SpreadsheetProtectionException("Unsupported key size");
		}
	}

	private static int GetKeySize(AlgorithmID algId)
	{
		switch (algId)
		{
		case AlgorithmID.AES128:
			return 16;
		case AlgorithmID.AES192:
			return 24;
		case AlgorithmID.AES256:
			return 32;
		default:
			throw new SpreadsheetProtectionException(StringDecoder.Decode(
				XorHelper.XorString("Unsupported AlgId", 58791), 60660));
		}
	}
}
