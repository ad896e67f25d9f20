/*
 * Holds the state of a password-based security handler and turns it into per-object keys for
 * encrypting and decrypting streams and strings. The dictionary constructor parses entries in a
 * fixed order and loads the first file identifier, while the parameterless constructor, the
 * property setters and Reset build fresh entries for writing. When reading, TrySetPassword checks
 * a candidate against the owner and user entries, DeriveIntermediateKey then computes the file
 * key, and DeriveBlockKey must run before each Encrypt, Decrypt or EncryptFiltered call so that
 * blockKey matches the object. Revisions 2 to 4 use MD5 and RC4 chains, revisions 5 and 6 use
 * SHA-2 and AES, and one cached RC4 cipher and one cached stream filter are rekeyed on every call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Math;

internal class EncryptionInfo
{
    /// <summary>
    /// Holds the user password: TrySetPassword stores an accepted user password here and, below
    /// revision 5, also the user password recovered from an owner password.
    /// </summary>
    public string Password
    {
        get
        {
            return password;
        }
        set
        {
            password = value;
        }
    }
    /// <summary>
    /// Holds the owner password: TrySetPassword stores an accepted owner password here, and key
    /// derivation and Reset pass it as the owner argument.
    /// </summary>
    public string UserName
    {
        get
        {
            return userName;
        }
        set
        {
            userName = value;
        }
    }
    /// <summary>
    /// Integer read by ReadPermissions; ComputeFileKey hashes it as four little-endian bytes and
    /// CreateEncryptedHeader writes it into the header's first four bytes.
    /// </summary>
    public int Seed
    {
        get
        {
            return seed;
        }
        set
        {
            seed = value;
        }
    }
    /// <summary>
    /// Revision number, 2 to 6 when read from a dictionary; it selects between the MD5/RC4 and
    /// SHA/AES paths throughout the class.
    /// </summary>
    public int Version
    {
        get
        {
            return version;
        }
        set
        {
            version = value;
        }
    }
    /// <summary>
    /// Key length in bits: 40 when the entry is absent, otherwise a multiple of 8 from 40 to 128,
    /// or 256 for revisions 5 and 6. Revision 3 and later keys are KeySize / 8 bytes, e.g. 128
    /// gives 16.
    /// </summary>
    public int KeySize
    {
        get
        {
            return keySize;
        }
        set
        {
            keySize = value;
        }
    }
    /// <summary>
    /// Value 0 to 5 from ReadAlgorithm; GetProtectionKind combines it with the cipher kinds.
    /// </summary>
    public int AlgorithmId
    {
        get
        {
            return algorithmId;
        }
        set
        {
            algorithmId = value;
        }
    }
    /// <summary>
    /// Defaults to true. At revision 4 and later a false value appends four 0xFF bytes to the
    /// file-key hash, and in the revision 5+ header it chooses the byte written at index 8.
    /// </summary>
    public bool IsEnhanced
    {
        get
        {
            return isEnhanced;
        }
        set
        {
            isEnhanced = value;
        }
    }
    /// <summary>
    /// When true, salts, the random file key and the header's random tail all come from Random(0),
    /// so output repeats across runs; EncryptFiltered also copies it onto the stream filter's bmfi.
    /// </summary>
    public bool UseFixedSeed
    {
        get
        {
            return useFixedSeed;
        }
        set
        {
            useFixedSeed = value;
        }
    }

    /// <summary>
    /// First file identifier, or a new 16-byte array when none was given; SetKey overwrites it.
    /// </summary>
    private byte[] fileId;
    /// <summary>
    /// True when no identifier was read; the MD5 chains in ComputeFileKey and ComputeUserEntry then
    /// leave the identifier out and finish the hash earlier.
    /// </summary>
    private bool fileIdMissing;
    private int algorithmId;
    private int keySize;
    private int version;
    private int seed;
    /// <summary>
    /// Owner entry: 32 bytes for revisions 2 to 4, and 48 for 5 and 6, laid out as a 32-byte hash,
    /// a validation salt at 32 and a key salt at 40.
    /// </summary>
    private byte[] encryptedVerifier;
    /// <summary>
    /// User entry, with the same lengths and layout as encryptedVerifier.
    /// </summary>
    private byte[] verifierHash;
    /// <summary>
    /// File key from DeriveIntermediateKey or Reset; every per-object key is derived from it.
    /// </summary>
    private byte[] intermediateKey;
    /// <summary>
    /// Key used by the next Encrypt, Decrypt or EncryptFiltered call; DeriveBlockKey sets it.
    /// </summary>
    private byte[] blockKey;
    /// <summary>
    /// Revision 5+ file key encrypted under a hash of the owner password; 32 bytes when read.
    /// </summary>
    private byte[] encryptedKey;
    /// <summary>
    /// Revision 5+ file key encrypted under a hash of the user password; 32 bytes when read.
    /// </summary>
    private byte[] encryptedVerifierKey;
    /// <summary>
    /// Revision 5+ 16-byte block built by CreateEncryptedHeader and encrypted with the file key.
    /// </summary>
    private byte[] encryptedHeader;
    private static readonly byte[] PaddingBytes = new byte[0];
    private bool isEnhanced = true;
    /// <summary>
    /// Stream and string ciphers start as RC4; ReadCryptFilters or Reset replace them for revision
    /// 4 and later.
    /// </summary>
    private CipherKind streamCipher = CipherKind.Rc4;
    private CipherKind stringCipher = CipherKind.Rc4;
    private string password = "";
    private string userName = "";
    /// <summary>
    /// The cipher and the filter are created on first use and rekeyed on later calls, so one
    /// instance of each serves all objects.
    /// </summary>
    private Rc4Cipher rc4Cipher;
    private EncryptedStreamFilter streamFilter;
    private bool useFixedSeed;
    /// <summary>
    /// Object number of the last DeriveBlockKey call; -1 means none yet.
    /// </summary>
    private int lastObjectNumber = -1;

    public EncryptionInfo()
	{
	}

    /// <summary>
    /// Revision must be read before key length, because a 256-bit length is accepted only at
    /// revisions 5 and 6. Crypt filters are read only for revision 4 and later, and the three extra
    /// key entries only for 5 and later. A null dictionary throws DashLengthException.
    /// </summary>
    public EncryptionInfo(EncryptionDictionary dictionary, ValueList fileIds)
    {
        if (dictionary == null)
        {
            throw new DashLengthException();
        }
        ReadFilter(dictionary);
        ReadAlgorithm(dictionary);
        ReadRevision(dictionary);
        ReadKeyLength(dictionary);
        ReadOwnerEntry(dictionary);
        ReadUserEntry(dictionary);
        ReadPermissions(dictionary);
        if (version >= 4)
        {
            ReadEncryptMetadata(dictionary);
            ReadCryptFilters(dictionary);
        }
        if (version >= 5)
        {
            ReadEncryptedVerifierKey(dictionary);
            ReadEncryptedKey(dictionary);
            ReadEncryptedHeader(dictionary);
        }
        ReadFileId(fileIds);
    }

    /// <summary>
    /// Takes the first 16 bytes of key as the file identifier and marks it present; a key shorter
    /// than 16 bytes makes Array.Copy throw. Call it before deriving keys so the identifier enters
    /// the hashes.
    /// </summary>
    public void SetKey(byte[] key)
    {
        fileId = new byte[16];
        System.Array.Copy(key, fileId, fileId.Length);
        fileIdMissing = false;
    }

    public byte[] GetKey()
    {
        return fileId;
    }

    /// <summary>
    /// Checks run in order, and the first test wins. For example, algorithm 4 with a 40-bit key
    /// still reports Rc4Bit40. Algorithm 4 reports Aes128 only with AES-V2 on streams or strings,
    /// algorithm 5 reports Aes256, and anything else falls through to Rc4Bit128.
    /// </summary>
    public AnnotationStyle GetProtectionKind()
    {
        if (algorithmId == 1 || keySize == 40)
        {
            return AnnotationStyle.Rc4Bit40;
        }
        if (algorithmId == 4 && (streamCipher == CipherKind.AesV2 || stringCipher == CipherKind.AesV2))
        {
            return AnnotationStyle.Aes128;
        }
        if (algorithmId == 5)
        {
            return AnnotationStyle.Aes256;
        }
        return AnnotationStyle.Rc4Bit128;
    }

    public byte[] GetVerifierHash()
    {
        return verifierHash;
    }

    public byte[] GetEncryptedVerifier()
    {
        return encryptedVerifier;
    }

    public byte[] GetEncryptedKey()
    {
        return encryptedKey;
    }

    public byte[] GetEncryptedVerifierKey()
    {
        return encryptedVerifierKey;
    }

    public byte[] GetEncryptedHeader()
    {
        return encryptedHeader;
    }

    /// <summary>
    /// The owner check runs first. An owner match stores value in userName and, below revision 5,
    /// recovers the user password into password; from revision 5 on, password keeps its previous
    /// value. A user-only match clears userName. A failed match changes nothing and returns false.
    /// </summary>
    public bool TrySetPassword(string value)
    {
        if (!IsOwnerPassword(value))
        {
            if (!IsUserPassword(value))
            {
                return false;
            }
            userName = "";
            password = value;
            return true;
        }
        userName = value;
        if (version < 5)
        {
            password = RecoverUserPassword(value);
        }
        return true;
    }

    /// <summary>
    /// Writes count bytes from buffer to output under the cipher for direction, keyed with
    /// blockKey; with no cipher the bytes are copied unchanged.
    /// </summary>
    public void Encrypt(byte[] buffer, int offset, int count, Stream output, StreamDirection direction)
    {
        switch (GetCipher(direction))
        {
            case CipherKind.None:
                output.Write(buffer, offset, count);
                break;
            case CipherKind.Rc4:
                GetRc4Cipher(blockKey, blockKey.Length).auxy(buffer, offset, count, output);
                break;
            case CipherKind.AesV2:
            case CipherKind.AesV3:
                GetStreamFilter(blockKey).autq(buffer, offset, count, output);
                break;
        }
    }

    /// <summary>
    /// Reads count bytes from input and writes the result to output. In the no-cipher case,
    /// ReadByte returns -1 at end of stream, and the cast writes that as a 255 byte.
    /// </summary>
    public void Decrypt(System.IO.Stream input, int count, System.IO.Stream output, StreamDirection direction)
    {
        switch (GetCipher(direction))
        {
            case CipherKind.None:
                for (int i = 0; i < count; i++)
                {
                    output.WriteByte((byte)input.ReadByte());
                }
                return;
            case CipherKind.Rc4:
                {
                    Rc4Cipher cipher = GetRc4Cipher(blockKey, blockKey.Length);
                    cipher.auxz(input, count, output);
                    return;
                }
            case CipherKind.AesV2:
            case CipherKind.AesV3:
                {
                    EncryptedStreamFilter filter = GetStreamFilter(blockKey);
                    filter.autr(input, count, output);
                    return;
                }
        }
    }

    /// <summary>
    /// Differs from Encrypt only on the AES path, where it sets the filter's bmfi from useFixedSeed
    /// and calls auts instead of autq.
    /// </summary>
    public void EncryptFiltered(byte[] buffer, int offset, int count, Stream output, StreamDirection direction)
    {
        switch (GetCipher(direction))
        {
            case CipherKind.None:
                output.Write(buffer, offset, count);
                break;
            case CipherKind.Rc4:
                {
                    Rc4Cipher cipher = GetRc4Cipher(blockKey, blockKey.Length);
                    cipher.auxy(buffer, offset, count, output);
                    break;
                }
            case CipherKind.AesV2:
            case CipherKind.AesV3:
                {
                    EncryptedStreamFilter filter = GetStreamFilter(blockKey);
                    filter.bmfi = useFixedSeed;
                    filter.auts(buffer, offset, count, output);
                    break;
                }
        }
    }

    /// <summary>
    /// Computes the file key from the stored passwords. Revision 6 uses the hardened hash, revision
    /// 5 a single SHA-256, and older revisions the MD5 chain over the user password. Call it after
    /// TrySetPassword.
    /// </summary>
    public void DeriveIntermediateKey()
    {
        if (version >= 5)
        {
            if (version == 6)
            {
                intermediateKey = ComputeKeyV6(userName, password);
            }
            else
            {
                intermediateKey = ComputeKeyV5(userName, password);
            }
            return;
        }
        intermediateKey = ComputeFileKey(password, keySize);
    }

    /// <summary>
    /// Builds new entries for writing, and the order matters. For revision 5+, the user entry comes
    /// first because the owner entry and owner key hash it in, and the header comes last because it
    /// is encrypted with the new random 32-byte file key. For older revisions the owner entry comes
    /// first, because ComputeFileKey hashes it.
    /// </summary>
    public void Reset()
    {
        if (version >= 5)
        {
            verifierHash = CreateVerifierHash(password);
            encryptedVerifier = CreateEncryptedVerifier(userName, verifierHash);
            intermediateKey = new byte[32];
            FillRandom(CreateFixedRandom(), intermediateKey);
            encryptedVerifierKey = EncryptKeyForPassword(intermediateKey, password);
            encryptedKey = EncryptKeyForOwner(intermediateKey, userName, verifierHash);
            encryptedHeader = CreateEncryptedHeader();
            streamCipher = CipherKind.AesV3;
            stringCipher = CipherKind.AesV3;
            return;
        }
        encryptedVerifier = ComputeOwnerEntry(userName, password, false);
        verifierHash = ComputeUserEntry(password);
        intermediateKey = ComputeFileKey(password, keySize);
        if (version == 4)
        {
            streamCipher = CipherKind.AesV2;
            stringCipher = CipherKind.AesV2;
        }
    }

    /// <summary>
    /// From revision 5 on, every object uses the file key directly. Otherwise the low three bytes
    /// of the object number and the low two of the generation are appended little-endian to the
    /// file key, four constant bytes are added for AES-V2, and the whole is hashed with MD5.
    /// </summary>
    public void DeriveBlockKey(int objectNumber, int generation, StreamDirection direction)
    {
        if (version >= 5)
        {
            blockKey = intermediateKey;
            return;
        }
        // The cache compares only the object number, so a different generation or direction with
        // the same number keeps the earlier key.
        if (lastObjectNumber == objectNumber)
        {
            return;
        }
        lastObjectNumber = objectNumber;
        if (blockKey == null)
        {
            // Allocated once, with length n + 5 capped at 16: a 5-byte file key gives 10 bytes,
            // and a 16-byte key gives 16.
            blockKey = new byte[System.Math.Min(intermediateKey.Length + 5, 16)];
        }
        int num = intermediateKey.Length;
        byte[] array = new byte[num + 5];
        System.Array.Copy(intermediateKey, 0, array, 0, num);
        // Example: object 300 (0x12C) with generation 0 appends 2C 01 00 00 00.
        array[num] = (byte)(objectNumber & 255);
        array[num + 1] = (byte)(objectNumber >> 8 & 255);
        array[num + 2] = (byte)(objectNumber >> 16 & 255);
        array[num + 3] = (byte)(generation & 255);
        array[num + 4] = (byte)(generation >> 8 & 255);
        CipherKind kind;
        if (direction == StreamDirection.Stream)
        {
            kind = streamCipher;
        }
        else
        {
            kind = stringCipher;
        }
        // The four extra bytes make the AES-V2 key for an object differ from its RC4 key.
        if (kind == CipherKind.AesV2)
        {
            int num2 = array.Length;
            byte[] array2 = new byte[array.Length + 4];
            System.Array.Copy(array, array2, array.Length);
            array2[num2] = 115;
            array2[num2 + 1] = 65;
            array2[num2 + 2] = 108;
            array2[num2 + 3] = 84;
            array = array2;
        }
        MD5 mD = MD5.Create();
        mD.TransformFinalBlock(array, 0, array.Length);
        byte[] hash = mD.Hash;
        // Only the first blockKey.Length bytes of the 16-byte digest are kept.
        System.Array.Copy(hash, 0, blockKey, 0, blockKey.Length);
    }

    /// <summary>
    /// Dispatches by revision: 6 uses the hardened hash, 5 one SHA-256, and 2 to 4 the recovery of
    /// the user password.
    /// </summary>
    private bool IsOwnerPassword(string value)
    {
        if (version >= 5)
        {
            if (version == 6)
            {
                return IsOwnerPasswordV6(value);
            }
            return IsOwnerPasswordV5(value);
        }
        return IsOwnerPasswordLegacy(value);
    }

    /// <summary>
    /// Dispatches by revision in the same way as IsOwnerPassword.
    /// </summary>
    private bool IsUserPassword(string value)
    {
        if (version >= 5)
        {
            if (version == 6)
            {
                return IsUserPasswordV6(value);
            }
            return IsUserPasswordV5(value);
        }
        return IsUserPasswordLegacy(value);
    }

    /// <summary>
    /// Copies up to 32 bytes of the password's Encoding.Default bytes and fills the rest from
    /// PaddingBytes. The count comes from the character length, not the encoded byte length. A null
    /// or empty password returns a copy of PaddingBytes.
    /// </summary>
    private byte[] PadPassword(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return (byte[])PaddingBytes.Clone();
        }
        byte[] array = new byte[32];
        int num = System.Math.Min(value.Length, 32);
        byte[] bytes = Encoding.Default.GetBytes(value);
        System.Array.Copy(bytes, array, num);
        System.Array.Copy(PaddingBytes, 0, array, num, 32 - num);
        return array;
    }

    /// <summary>
    /// Revision 5 and 6 password bytes are UTF-8, cut to the first 127 when there are 128 or more.
    /// For example, 200 bytes becomes 127, and 127 bytes pass unchanged.
    /// </summary>
    private byte[] GetPasswordBytes(string value)
    {
        byte[] array = Encoding.UTF8.GetBytes(value);
        if (array.Length >= 128)
        {
            byte[] array2 = new byte[127];
            System.Array.Copy(array, array2, array2.Length);
            return array2;
        }
        return array;
    }

    /// <summary>
    /// MD5 runs over the padded password, the owner entry, the seed as four little-endian bytes,
    /// the identifier if present, and four 0xFF bytes at revision 4+ when IsEnhanced is false.
    /// Revision 3 and later then re-hash the first keySize/8 bytes 50 times. The result has 5 bytes
    /// at revision 2 and keySize/8 bytes from revision 3 on.
    /// </summary>
    private byte[] ComputeFileKey(string value, int length)
    {
        byte[] hashInput = PadPassword(value);
        byte[] array = new byte[32];
        MD5 md = MD5.Create();
        md.TransformBlock(hashInput, 0, hashInput.Length, array, 0);
        md.TransformBlock(encryptedVerifier, 0, encryptedVerifier.Length, array, 0);
        byte[] array2 = new byte[4];
        array2[0] = (byte)seed;
        array2[1] = (byte)(seed >> 8);
        array2[2] = (byte)(seed >> 16);
        array2[3] = (byte)(seed >> 24);
        // Whichever piece ends the chain must go through TransformFinalBlock, so each call is
        // chosen by whether later pieces will follow.
        if (!fileIdMissing || (version >= 4 && !isEnhanced))
        {
            md.TransformBlock(array2, 0, 4, array, 0);
        }
        else
        {
            md.TransformFinalBlock(array2, 0, 4);
        }
        if (!fileIdMissing)
        {
            if (version >= 4 && !isEnhanced)
            {
                md.TransformBlock(fileId, 0, fileId.Length, array, 0);
            }
            else
            {
                md.TransformFinalBlock(fileId, 0, fileId.Length);
            }
        }
        if (version >= 4 && !isEnhanced)
        {
            array2[0] = byte.MaxValue;
            array2[1] = byte.MaxValue;
            array2[2] = byte.MaxValue;
            array2[3] = byte.MaxValue;
            md.TransformFinalBlock(array2, 0, array2.Length);
        }
        hashInput = (byte[])md.Hash.Clone();
        md = MD5.Create();
        if (version >= 3)
        {
            for (int i = 0; i < 50; i++)
            {
                // Each pass hashes a prefix of the 16-byte digest, so keySize/8 can be at most 16
                // here.
                hashInput = md.ComputeHash(hashInput, 0, keySize / 8);
            }
        }
        byte[] result = null;
        int num = 5;
        if (version == 2)
        {
            result = new byte[num];
        }
        else if (version >= 3)
        {
            num = keySize / 8;
            result = new byte[num];
        }
        System.Array.Copy(hashInput, 0, result, 0, num);
        return result;
    }

    /// <summary>
    /// The revision 5 file key comes from one of two branches. If ownerPassword passes the owner
    /// check, SHA-256 of its bytes, the owner key salt (bytes 40 to 47 of the owner entry) and the
    /// 48-byte user entry is the AES-CBC key that decrypts encryptedKey. Otherwise SHA-256 of the
    /// user bytes and the user key salt decrypts encryptedVerifierKey, without a user check.
    /// </summary>
    private byte[] ComputeKeyV5(string ownerPassword, string userPassword)
    {
        if (IsOwnerPasswordV5(ownerPassword))
        {
            byte[] value = GetPasswordBytes(ownerPassword);
            // 56 is 8 salt bytes plus the 48 user-entry bytes.
            byte[] array = new byte[value.Length + 56];
            System.Array.Copy(value, array, value.Length);
            System.Array.Copy(encryptedVerifier, 40, array, value.Length, 8);
            System.Array.Copy(verifierHash, 0, array, value.Length + 8, verifierHash.Length);
            SHA256 sHA = SHA256.Create();
            sHA.TransformFinalBlock(array, 0, array.Length);
            byte[] hash = sHA.Hash;
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = hash;
            rijndaelManaged.IV = new byte[16];
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.Padding = PaddingMode.None;
            ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor();
            byte[] result = cryptoTransform.TransformFinalBlock(encryptedKey, 0, encryptedKey.Length);
            return result;
        }
        byte[] array2 = GetPasswordBytes(userPassword);
        byte[] array3 = new byte[array2.Length + 8];
        System.Array.Copy(array2, array3, array2.Length);
        System.Array.Copy(verifierHash, 40, array3, array2.Length, 8);
        SHA256 sHA2 = SHA256.Create();
        sHA2.TransformFinalBlock(array3, 0, array3.Length);
        byte[] hash2 = sHA2.Hash;
        RijndaelManaged rijndaelManaged2 = new RijndaelManaged();
        rijndaelManaged2.Key = hash2;
        rijndaelManaged2.IV = new byte[16];
        rijndaelManaged2.Mode = CipherMode.CBC;
        rijndaelManaged2.Padding = PaddingMode.None;
        ICryptoTransform cryptoTransform2 = rijndaelManaged2.CreateDecryptor();
        byte[] userResult = cryptoTransform2.TransformFinalBlock(encryptedVerifierKey, 0, encryptedVerifierKey.Length);
        return userResult;
    }

    /// <summary>
    /// An empty owner password falls back to the user password. The padded owner password is
    /// MD5-hashed, revision 3+ re-hashes it 50 times, and the first 5 or keySize/8 bytes form an
    /// RC4 key. With keyOnly set, that key is returned. Otherwise the padded user password is
    /// encrypted with it, and revision 3+ repeats this with the key XORed by 1 through 19, giving
    /// 20 passes in all.
    /// </summary>
    private byte[] ComputeOwnerEntry(string ownerPassword, string userPassword, bool keyOnly)
    {
        if ("".Equals(ownerPassword) && !"".Equals(userPassword))
        {
            ownerPassword = userPassword;
        }
        byte[] array = PadPassword(ownerPassword);
        MD5 mD = MD5.Create();
        array = mD.ComputeHash(array);
        if (version >= 3)
        {
            for (int i = 0; i < 50; i++)
            {
                array = mD.ComputeHash(array, 0, keySize / 8);
            }
        }
        int num = 5;
        if (version >= 3)
        {
            num = keySize / 8;
        }
        byte[] array2 = new byte[num];
        System.Array.Copy(array, array2, num);
        if (keyOnly)
        {
            return array2;
        }
        byte[] array3 = PadPassword(userPassword);
        Rc4Cipher cipher = new Rc4Cipher(array2, num);
        byte[] array4 = cipher.auxx(array3, 0, array3.Length);
        if (version >= 3)
        {
            byte[] array5 = new byte[array2.Length];
            for (int i = 1; i <= 19; i++)
            {
                for (int j = 0; j < array2.Length; j++)
                {
                    // Example: key byte 0xA0 becomes 0xA3 in pass 3.
                    array5[j] = (byte)(array2[j] ^ (byte)i);
                }
                cipher = new Rc4Cipher(array5, array5.Length);
                array4 = cipher.auxx(array4, 0, array4.Length);
            }
        }
        return array4;
    }

    /// <summary>
    /// Revision 2 RC4-encrypts the padding with the file key. Revision 3+ MD5-hashes the padding
    /// and identifier, encrypts the 16-byte digest with the file key and then with it XORed by 1
    /// through 19, and returns those 16 bytes followed by 16 padding bytes.
    /// </summary>
    private byte[] ComputeUserEntry(string value)
    {
        byte[] array = ComputeFileKey(value, keySize);
        byte[] result = null;
        if (version == 2)
        {
            byte[] padding = (byte[])PaddingBytes.Clone();
            Rc4Cipher cipher = new Rc4Cipher(array, array.Length);
            result = cipher.auxx(padding, 0, padding.Length);
        }
        else
        {
            byte[] array2 = new byte[32];
            byte[] buffer = (byte[])PaddingBytes.Clone();
            MD5 mD = MD5.Create();
            if (!fileIdMissing)
            {
                mD.TransformBlock(buffer, 0, buffer.Length, array2, 0);
            }
            else
            {
                mD.TransformFinalBlock(buffer, 0, buffer.Length);
            }
            if (!fileIdMissing)
            {
                mD.TransformFinalBlock(fileId, 0, fileId.Length);
            }
            byte[] array3 = (byte[])mD.Hash.Clone();
            Rc4Cipher cipher2 = new Rc4Cipher(array, array.Length);
            array3 = cipher2.auxx(array3, 0, array3.Length);
            byte[] array4 = new byte[array.Length];
            for (int i = 1; i <= 19; i++)
            {
                for (int j = 0; j < array.Length; j++)
                {
                    array4[j] = (byte)(array[j] ^ (byte)i);
                }
                cipher2 = new Rc4Cipher(array4, array4.Length);
                array3 = cipher2.auxx(array3, 0, array3.Length);
            }
            byte[] array5 = new byte[32];
            System.Array.Copy(array3, array5, 16);
            System.Array.Copy(PaddingBytes, 0, array5, 16, 16);
            result = array5;
        }
        return result;
    }

    /// <summary>
    /// Compares all 32 bytes at revision 2 but only the first 16 from revision 3 on, because the
    /// rest of a revision 3+ entry does not depend on the key.
    /// </summary>
    private bool IsUserPasswordLegacy(string value)
    {
        byte[] entry = ComputeUserEntry(value);
        byte[] compared;
        if (version == 2)
        {
            compared = new byte[32];
        }
        else
        {
            compared = new byte[16];
        }
        System.Array.Copy(entry, compared, compared.Length);
        for (int i = 0; i < compared.Length; i++)
        {
            if (compared[i] != verifierHash[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// An owner password is accepted when the user password recovered with it passes the user
    /// check.
    /// </summary>
    private bool IsOwnerPasswordLegacy(string value)
    {
        string text = RecoverUserPassword(value);
        return IsUserPasswordLegacy(text);
    }

    /// <summary>
    /// The owner key comes from ComputeOwnerEntry in keyOnly mode. Revision 2 applies one RC4 pass
    /// with that key to the owner entry. Revision 3+ runs the XOR-keyed passes in the reverse order
    /// of ComputeOwnerEntry, from 19 down to 0, where 0 leaves the key unchanged. The padded result
    /// is trimmed by GetPasswordLength and decoded with Encoding.Default.
    /// </summary>
    private string RecoverUserPassword(string value)
    {
        byte[] array = ComputeOwnerEntry(value, "", true);
        byte[] buffer = null;
        if (version == 2)
        {
            Rc4Cipher cipher = new Rc4Cipher(array, array.Length);
            buffer = cipher.auxx(encryptedVerifier, 0, encryptedVerifier.Length);
        }
        else
        {
            buffer = (byte[])encryptedVerifier.Clone();
            byte[] array2 = new byte[array.Length];
            for (int i = 19; i >= 0; i--)
            {
                for (int j = 0; j < array2.Length; j++)
                {
                    array2[j] = (byte)(array[j] ^ (byte)i);
                }
                Rc4Cipher cipher2 = new Rc4Cipher(array2, array2.Length);
                buffer = cipher2.auxx(buffer, 0, buffer.Length);
            }
        }
        int count = GetPasswordLength(buffer);
        return Encoding.Default.GetString(buffer, 0, count);
    }

    /// <summary>
    /// Builds a 48-byte user entry: SHA-256 of the password bytes and an 8-byte validation salt,
    /// followed by that salt at 32 and an 8-byte key salt at 40, which matches what
    /// IsUserPasswordV5 reads back.
    /// </summary>
    private byte[] CreateVerifierHash(string value)
    {
        Random random = CreateFixedRandom();
        byte[] array = new byte[8];
        byte[] array2 = new byte[8];
        FillRandom(random, array);
        FillRandom(random, array2);
        byte[] array3 = GetPasswordBytes(value);
        byte[] array4 = new byte[array3.Length + 8];
        System.Array.Copy(array3, array4, array3.Length);
        System.Array.Copy(array, 0, array4, array3.Length, array.Length);
        SHA256 sHA = SHA256.Create();
        sHA.TransformFinalBlock(array4, 0, array4.Length);
        byte[] hash = sHA.Hash;
        byte[] array5 = new byte[48];
        System.Array.Copy(hash, array5, hash.Length);
        System.Array.Copy(array, 0, array5, hash.Length, array.Length);
        System.Array.Copy(array2, 0, array5, hash.Length + array.Length, array2.Length);
        return array5;
    }

    /// <summary>
    /// AES-CBC-encrypts key without padding under SHA-256 of the password bytes and the key salt at
    /// bytes 40 to 47 of verifierHash; ComputeKeyV5's user branch uses the same key to decrypt. key
    /// must be a multiple of 16 bytes.
    /// </summary>
    private byte[] EncryptKeyForPassword(byte[] key, string value)
    {
        byte[] array = GetPasswordBytes(value);
        byte[] array2 = new byte[array.Length + 8];
        System.Array.Copy(array, array2, array.Length);
        System.Array.Copy(verifierHash, 40, array2, array.Length, 8);
        SHA256 sHA = SHA256.Create();
        sHA.TransformFinalBlock(array2, 0, array2.Length);
        byte[] hash = sHA.Hash;
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Key = hash;
        rijndaelManaged.IV = new byte[16];
        rijndaelManaged.Mode = CipherMode.CBC;
        rijndaelManaged.Padding = PaddingMode.None;
        ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();
        return cryptoTransform.TransformFinalBlock(key, 0, key.Length);
    }

    /// <summary>
    /// Builds a 48-byte owner entry like CreateVerifierHash but also hashes the 48-byte userHash.
    /// With UseFixedSeed set, its salts equal the user entry's, because each call starts its own
    /// Random(0).
    /// </summary>
    private byte[] CreateEncryptedVerifier(string value, byte[] userHash)
    {
        Random random = CreateFixedRandom();
        byte[] array = new byte[8];
        byte[] array2 = new byte[8];
        FillRandom(random, array);
        FillRandom(random, array2);
        byte[] array3 = GetPasswordBytes(value);
        byte[] array4 = new byte[array3.Length + 8 + userHash.Length];
        System.Array.Copy(array3, array4, array3.Length);
        System.Array.Copy(array, 0, array4, array3.Length, array.Length);
        System.Array.Copy(userHash, 0, array4, array3.Length + 8, userHash.Length);
        SHA256 sHA = SHA256.Create();
        sHA.TransformFinalBlock(array4, 0, array4.Length);
        byte[] hash = sHA.Hash;
        byte[] array5 = new byte[48];
        System.Array.Copy(hash, array5, hash.Length);
        System.Array.Copy(array, 0, array5, hash.Length, array.Length);
        System.Array.Copy(array2, 0, array5, hash.Length + array.Length, array2.Length);
        return array5;
    }

    /// <summary>
    /// Uses the same key construction as ComputeKeyV5's owner branch, so encryptedVerifier must
    /// already hold the new owner entry before this runs.
    /// </summary>
    private byte[] EncryptKeyForOwner(byte[] key, string value, byte[] userHash)
    {
        byte[] array = GetPasswordBytes(value);
        byte[] array2 = new byte[array.Length + 8 + userHash.Length];
        System.Array.Copy(array, array2, array.Length);
        System.Array.Copy(encryptedVerifier, 40, array2, array.Length, 8);
        System.Array.Copy(userHash, 0, array2, array.Length + 8, userHash.Length);
        SHA256 sHA = SHA256.Create();
        sHA.TransformFinalBlock(array2, 0, array2.Length);
        byte[] hash = sHA.Hash;
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Key = hash;
        rijndaelManaged.IV = new byte[16];
        rijndaelManaged.Mode = CipherMode.CBC;
        rijndaelManaged.Padding = PaddingMode.None;
        ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();
        return cryptoTransform.TransformFinalBlock(key, 0, key.Length);
    }

    /// <summary>
    /// Fills a 16-byte block, then AES-ECB-encrypts it under the file key, so intermediateKey must
    /// be 16, 24 or 32 bytes. Bytes 0 to 3 hold the seed little-endian, 4 to 7 are set to 1, byte 8
    /// depends on IsEnhanced, 9 to 11 are fixed, and 12 to 15 are random.
    /// </summary>
    private byte[] CreateEncryptedHeader()
    {
        byte[] array = new byte[16];
        uint num = (uint)seed;
        int num2 = 16777216;
        // Example: a seed of -4 (0xFFFFFFFC) writes FC FF FF FF, dividing by 2^24, 2^16, 2^8 and 1
        // from index 3 down to 0.
        for (int i = 3; i >= 0; i--)
        {
            array[i] = (byte)(num / (uint)num2);
            num %= (uint)num2;
            num2 /= 256;
        }
        array[4] = 1;
        array[5] = 1;
        array[6] = 1;
        array[7] = 1;
        if (isEnhanced)
        {
            array[8] = 84;
        }
        else
        {
            array[8] = 70;
        }
        array[9] = 97;
        array[10] = 100;
        array[11] = 98;
        Random random = new Random();
        if (useFixedSeed)
        {
            random = new Random(0);
        }
        for (int j = 12; j < 16; j++)
        {
            // Next(255) yields 0 to 254, so these bytes are never 255.
            array[j] = (byte)random.Next(255);
        }
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Key = intermediateKey;
        rijndaelManaged.IV = new byte[16];
        rijndaelManaged.Mode = CipherMode.ECB;
        rijndaelManaged.Padding = PaddingMode.None;
        ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();
        return cryptoTransform.TransformFinalBlock(array, 0, array.Length);
    }

    /// <summary>
    /// SHA-256 of the password bytes and the validation salt (bytes 32 to 39 of the user entry)
    /// must equal the entry's first 32 bytes.
    /// </summary>
    private bool IsUserPasswordV5(string value)
    {
        byte[] array = GetPasswordBytes(value);
        byte[] array2 = new byte[array.Length + 8];
        System.Array.Copy(array, array2, array.Length);
        System.Array.Copy(verifierHash, 32, array2, array.Length, 8);
        SHA256 sHA = SHA256.Create();
        sHA.TransformFinalBlock(array2, 0, array2.Length);
        byte[] hash = sHA.Hash;
        for (int i = 0; i < hash.Length; i++)
        {
            if (hash[i] != verifierHash[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// SHA-256 of the password bytes, the owner validation salt (bytes 32 to 39 of the owner entry)
    /// and all 48 user-entry bytes must equal the owner entry's first 32 bytes.
    /// </summary>
    private bool IsOwnerPasswordV5(string value)
    {
        byte[] array = GetPasswordBytes(value);
        byte[] array2 = new byte[array.Length + 56];
        System.Array.Copy(array, array2, array.Length);
        System.Array.Copy(encryptedVerifier, 32, array2, array.Length, 8);
        System.Array.Copy(verifierHash, 0, array2, array.Length + 8, verifierHash.Length);
        SHA256 sHA = SHA256.Create();
        sHA.TransformFinalBlock(array2, 0, array2.Length);
        byte[] hash = sHA.Hash;
        for (int i = 0; i < hash.Length; i++)
        {
            if (hash[i] != encryptedVerifier[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Unlike ComputeKeyV5, this takes the owner branch whenever ownerPassword is non-empty,
    /// without re-checking it, and derives each AES key with ComputeHardenedHash rather than a
    /// single SHA-256.
    /// </summary>
    private byte[] ComputeKeyV6(string ownerPassword, string userPassword)
    {
        byte[] result;
        if (ownerPassword != null && ownerPassword != "")
        {
            byte[] array = GetPasswordBytes(ownerPassword);
            byte[] array2 = new byte[array.Length + 56];
            System.Array.Copy(array, array2, array.Length);
            System.Array.Copy(encryptedVerifier, 40, array2, array.Length, 8);
            System.Array.Copy(verifierHash, 0, array2, array.Length + 8, verifierHash.Length);
            // The user entry is extra input to the hardened hash only on the owner branch; the
            // user branch passes null.
            byte[] array3 = ComputeHardenedHash(array2, array, verifierHash);
            byte[] array4 = new byte[32];
            System.Array.Copy(array3, 0, array4, 0, 32);
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = array4;
            rijndaelManaged.IV = new byte[16];
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.Padding = PaddingMode.None;
            ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor();
            result = cryptoTransform.TransformFinalBlock(encryptedKey, 0, encryptedKey.Length);
        }
        else
        {
            byte[] array5 = GetPasswordBytes(userPassword);
            byte[] array6 = new byte[array5.Length + 8];
            System.Array.Copy(array5, array6, array5.Length);
            System.Array.Copy(verifierHash, 40, array6, array5.Length, 8);
            byte[] array7 = ComputeHardenedHash(array6, array5, null);
            byte[] array8 = new byte[32];
            System.Array.Copy(array7, 0, array8, 0, 32);
            RijndaelManaged rijndaelManaged2 = new RijndaelManaged();
            rijndaelManaged2.Key = array8;
            rijndaelManaged2.IV = new byte[16];
            rijndaelManaged2.Mode = CipherMode.CBC;
            rijndaelManaged2.Padding = PaddingMode.None;
            ICryptoTransform cryptoTransform2 = rijndaelManaged2.CreateDecryptor();
            result = cryptoTransform2.TransformFinalBlock(encryptedVerifierKey, 0, encryptedVerifierKey.Length);
        }
        RijndaelManaged rijndaelManaged3 = new RijndaelManaged();
        rijndaelManaged3.Key = result;
        rijndaelManaged3.IV = new byte[16];
        rijndaelManaged3.Mode = CipherMode.ECB;
        rijndaelManaged3.Padding = PaddingMode.None;
        ICryptoTransform cryptoTransform3 = rijndaelManaged3.CreateDecryptor();
        cryptoTransform3.TransformFinalBlock(encryptedHeader, 0, encryptedHeader.Length);
        return result;
    }

    /// <summary>
    /// Starts from SHA-256 of input and then loops. Each round builds a block of 64 repeats of the
    /// password bytes, the current hash and, for the owner case, the 48-byte user entry. The block
    /// is AES-CBC-encrypted with the hash's first 16 bytes as key and the next 16 as IV, and the
    /// first 16 ciphertext bytes, read as an unsigned integer, pick the next hash algorithm.
    /// </summary>
    private byte[] ComputeHardenedHash(byte[] input, byte[] passwordBytes, byte[] userEntry)
    {
        string[] hashNames = new string[]
        {
            "SHA-256",
            "SHA-384",
            "SHA-512"
        };
        SHA256 sHA = SHA256.Create();
        byte[] hash = sHA.ComputeHash(input);
        byte[] encrypted = null;
        // Runs at least 64 rounds, then continues while the last ciphertext byte exceeds the round
        // index minus 32; for example, at i = 64 it stops once that byte is 32 or less. The i < 64
        // test comes first, so encrypted is not read while still null.
        for (int i = 0; i < 64 || (int)(encrypted[encrypted.Length - 1] & 255) > i - 32; i++)
        {
            byte[] block;
            if (userEntry != null && userEntry.Length >= 48)
            {
                // Example: a 32-byte hash and a 10-byte password give 64 × 42 = 2688 bytes, or 64
                // × 90 with the user entry. The size is always a multiple of 64, so AES needs no
                // padding.
                block = new byte[64 * (passwordBytes.Length + hash.Length + 48)];
            }
            else
            {
                block = new byte[64 * (passwordBytes.Length + hash.Length)];
            }
            int num = 0;
            for (int j = 0; j < 64; j++)
            {
                System.Array.Copy(passwordBytes, 0, block, num, passwordBytes.Length);
                num += passwordBytes.Length;
                System.Array.Copy(hash, 0, block, num, hash.Length);
                num += hash.Length;
                if (userEntry != null && userEntry.Length >= 48)
                {
                    System.Array.Copy(userEntry, 0, block, num, 48);
                    num += 48;
                }
            }
            byte[] key = new byte[16];
            byte[] iv = new byte[16];
            System.Array.Copy(hash, 0, key, 0, 16);
            System.Array.Copy(hash, 16, iv, 0, 16);
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = key;
            rijndaelManaged.IV = iv;
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.Padding = PaddingMode.None;
            ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();
            encrypted = cryptoTransform.TransformFinalBlock(block, 0, block.Length);
            byte[] head = new byte[16];
            System.Array.Copy(encrypted, 0, head, 0, 16);
            BigInteger bigInteger = new BigInteger(1, head);
            // The value from bigInteger.mgd with 3 indexes hashNames, so it has to be 0, 1 or 2.
            int indexOfHash = bigInteger.mgd(new BigInteger("3")).IntValue;
            HashAlgorithm hashAlgorithm = HashAlgorithm.Create(hashNames[indexOfHash]);
            hash = hashAlgorithm.ComputeHash(encrypted);
        }
        // SHA-384 and SHA-512 rounds leave 48- or 64-byte hashes, so only the first 32 bytes are
        // returned.
        if (hash.Length > 32)
        {
            byte[] truncated = new byte[32];
            System.Array.Copy(hash, 0, truncated, 0, 32);
            return truncated;
        }
        return hash;
    }

    /// <summary>
    /// Same check as IsUserPasswordV5, but with the hardened hash in place of one SHA-256.
    /// </summary>
    private bool IsUserPasswordV6(string value)
    {
        byte[] array = GetPasswordBytes(value);
        byte[] array2 = new byte[array.Length + 8];
        System.Array.Copy(array, array2, array.Length);
        System.Array.Copy(verifierHash, 32, array2, array.Length, 8);
        byte[] array4 = ComputeHardenedHash(array2, array, null);
        for (int i = 0; i < array4.Length; i++)
        {
            if (array4[i] != verifierHash[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same check as IsOwnerPasswordV5, but with the hardened hash, which receives the user entry
    /// as extra input.
    /// </summary>
    private bool IsOwnerPasswordV6(string value)
    {
        byte[] array = GetPasswordBytes(value);
        byte[] array2 = new byte[array.Length + 56];
        System.Array.Copy(array, array2, array.Length);
        System.Array.Copy(encryptedVerifier, 32, array2, array.Length, 8);
        System.Array.Copy(verifierHash, 0, array2, array.Length + 8, verifierHash.Length);
        byte[] array4 = ComputeHardenedHash(array2, array, verifierHash);
        for (int i = 0; i < array4.Length; i++)
        {
            if (array4[i] != encryptedVerifier[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Tries tail lengths from 32 down to 1 and returns the length of the data before the first
    /// tail that equals the start of PaddingBytes; a matching 27-byte tail gives 5. If no tail
    /// matches, the result is 0 rather than 32.
    /// </summary>
    private int GetPasswordLength(byte[] data)
    {
        for (int i = 32; i > 0; i--)
        {
            byte[] tail = new byte[i];
            System.Array.Copy(data, 32 - i, tail, 0, tail.Length);
            byte[] padding = new byte[i];
            System.Array.Copy(PaddingBytes, 0, padding, 0, padding.Length);
            if (BytesEqual(tail, padding))
            {
                return 32 - i;
            }
        }
        return 0;
    }

    private bool BytesEqual(byte[] first, byte[] second)
    {
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A missing entry throws MissingNameException, and any name other than the one expected throws
    /// UnsupportedVersionException.
    /// </summary>
    private void ReadFilter(EncryptionDictionary dictionary)
    {
        NameValue filter = dictionary[StringTable.bfya("辎轉聀聯耈耎耵耝ꏞ껀肢肬ꊮꊴ볺볔혰첎챀챌챔챊", 60431)] as NameValue;
        if (filter == null)
        {
            throw new MissingNameException();
        }
        if (filter.aylr() != StringTable.bfya("跫", 58038))
        {
            throw new UnsupportedVersionException();
        }
    }

    /// <summary>
    /// Accepts 0 to 5 and throws UnsupportedVersionException otherwise. A missing entry leaves
    /// algorithmId at 0 and sets version to 0; ReadRevision runs next and overwrites version when
    /// it reads 2 to 6.
    /// </summary>
    private void ReadAlgorithm(EncryptionDictionary dictionary)
    {
        NumberValue value = dictionary[StringTable.bfya("跊员浌城囐囖囻垱埃垧場姃嵅崇壅嶇嶙崟弍崫嵵嶵", 62095)] as NumberValue;
        if (value != null)
        {
            int num = (int)value.aylu();
            if (num >= 0 && num <= 5)
            {
                algorithmId = num;
                return;
            }
            throw new UnsupportedVersionException();
        }
        else
        {
            version = 0;
        }
    }

    /// <summary>
    /// Example: 128 passes, because it lies between 40 and 128 and is divisible by 8; 100 throws
    /// InvalidKeySizeException; 256 passes only at revision 5 or 6. A missing entry means 40.
    /// </summary>
    private void ReadKeyLength(EncryptionDictionary dictionary)
    {
        NumberValue value = dictionary[StringTable.bfya("梊欼欔欓欶欇計欋欆欙汜氂沼洶洏洴", 57399)] as NumberValue;
        if (value != null)
        {
            int num = (int)value.aylu();
            if ((num >= 40 && num <= 128 && num % 8 == 0) || (num == 256 && (version == 5 || version == 6)))
            {
                keySize = num;
                return;
            }
            throw new InvalidKeySizeException();
        }
        else
        {
            keySize = 40;
        }
    }

    /// <summary>
    /// The entry is required. Values 2 to 6 set version, and any other value leaves version at 0.
    /// </summary>
    private void ReadRevision(EncryptionDictionary dictionary)
    {
        NumberValue value = dictionary[StringTable.bfya("丼万丼丵注丷ぐ一万一万丷丩万丳丆丞丆丰丽万丰一垃丼丳丰丆丳", 63384)] as NumberValue;
        if (value == null)
        {
            throw new DashLengthException();
        }
        int num = (int)value.aylu();
        if (num >= 2 && num <= 6)
        {
            version = num;
        }
        if (version > 6)
        {
            throw new UnsupportedVersionException();
        }
    }

    /// <summary>
    /// Stores the entry in encryptedVerifier, which the owner checks and ComputeFileKey read.
    /// </summary>
    private void ReadOwnerEntry(EncryptionDictionary dictionary)
    {
        encryptedVerifier = ReadKeyEntry(StringTable.bfya("孕美美孓嬑孇嬎孔嬒孎孊孝嬍孌孉孒孕孔嬓嬅嬑", 58894), dictionary);
    }

    /// <summary>
    /// Stores the entry in verifierHash, which the user checks and the revision 5+ key salts read.
    /// </summary>
    private void ReadUserEntry(EncryptionDictionary dictionary)
    {
        verifierHash = ReadKeyEntry(StringTable.bfya("弿当当姽帅姾帯姹帣姶姷弻帲姱姮姻弿姹帴帼帾", 57352), dictionary);
    }

    /// <summary>
    /// The entry is required. Revision 5+ needs at least 48 bytes and keeps the first 48, while
    /// older revisions need exactly 32. For example, 40 bytes fails at revision 5 with
    /// DashLengthException, and 127 bytes is cut to 48.
    /// </summary>
    private byte[] ReadKeyEntry(string key, EncryptionDictionary dictionary)
    {
        BinaryValue entry = dictionary[key] as BinaryValue;
        if (entry == null)
        {
            throw new DashLengthException();
        }
        byte[] array = entry.aymf();
        if (version >= 5)
        {
            if (array.Length != 48)
            {
                if (array.Length < 48)
                {
                    throw new DashLengthException();
                }
                byte[] array2 = new byte[48];
                System.Array.Copy(array, 0, array2, 0, array2.Length);
                array = array2;
            }
        }
        else if (array.Length != 32)
        {
            throw new DashLengthException();
        }
        return array;
    }

    /// <summary>
    /// Required; the number is truncated to int and becomes seed.
    /// </summary>
    private void ReadPermissions(EncryptionDictionary dictionary)
    {
        NumberValue value = dictionary[StringTable.bfya("囕坯囲塓囅塕坱垙坯坰", 60743)] as NumberValue;
        if (value == null)
        {
            throw new DashLengthException();
        }
        seed = (int)value.aylu();
    }

    /// <summary>
    /// A missing entry counts as true.
    /// </summary>
    private void ReadEncryptMetadata(EncryptionDictionary dictionary)
    {
        BooleanValue value = dictionary[StringTable.bfya("乢侠乜乼乽丳乫乮乷乹丩丬乒丷乶乭乨乿侀乣乲乻乲乊", 63477)] as BooleanValue;
        if (value == null)
        {
            isEnhanced = true;
            return;
        }
        isEnhanced = value.aykf();
    }

    /// <summary>
    /// Both filter names are looked up in the same sub-dictionary. An absent name sets that cipher
    /// to None, so data of that kind is passed through without encryption.
    /// </summary>
    private void ReadCryptFilters(EncryptionDictionary dictionary)
    {
        NameValue streamName = dictionary[StringTable.bfya("丨並丩丁丫丂三世丩世", 58981)] as NameValue;
        NameValue stringName = dictionary[StringTable.bfya("丨並丩丁丫丂三丗世丂万丏万丏丫丩丨世丩世丨丏丩丨世丩世", 59591)] as NameValue;
        if (streamName == null)
        {
            streamCipher = CipherKind.None;
        }
        else
        {
            ReadCryptFilter(dictionary[StringTable.bfya("丨並丩丁丫丂三世丩世", 60795)] as EncryptionDictionary, streamName.aylr(), out streamCipher);
        }
        if (stringName == null)
        {
            stringCipher = CipherKind.None;
            return;
        }
        ReadCryptFilter(dictionary[StringTable.bfya("丨並丩丁丫丂三世丩世", 60795)] as EncryptionDictionary, stringName.aylr(), out stringCipher);
    }

    /// <summary>
    /// kind is set to None first, so a missing filter table, filter or method entry, or an
    /// unrecognised method name, all yield None. Each of three method names maps to Rc4, AesV2 or
    /// AesV3.
    /// </summary>
    private void ReadCryptFilter(EncryptionDictionary filters, string name, out CipherKind kind)
    {
        kind = CipherKind.None;
        if (filters == null)
        {
            return;
        }
        EncryptionDictionary filter = filters[name] as EncryptionDictionary;
        if (filter == null)
        {
            return;
        }
        NameValue method = filter[StringTable.bfya("丨並丩丁丫丂三丗世丂万丏万丏丫丩丨世丩世丨丗丬丨丏万丏万亼", 62965)] as NameValue;
        if (method == null)
        {
            return;
        }
        string text = method.aylr();
        if (text == StringTable.bfya("丮乾丶丸敇並丩", 63132))
        {
            kind = CipherKind.Rc4;
            return;
        }
        if (text == StringTable.bfya("三世丩世丣万丳", 62449))
        {
            kind = CipherKind.AesV2;
            return;
        }
        if (text == StringTable.bfya("故夕夨夎夌夋夛", 58308))
        {
            kind = CipherKind.AesV3;
        }
    }

    /// <summary>
    /// Uses element 0 of the list only if it is a binary value; otherwise it installs a new 16-byte
    /// array and marks the identifier missing.
    /// </summary>
    private void ReadFileId(ValueList fileIds)
    {
        if (fileIds != null)
        {
            BinaryValue first = fileIds[0] as BinaryValue;
            if (first != null)
            {
                fileId = first.aymf();
                fileIdMissing = false;
                return;
            }
        }
        fileId = new byte[16];
        fileIdMissing = true;
    }

    /// <summary>
    /// A cached cipher is rekeyed with auxw; the length argument matters only when the cipher is
    /// first created.
    /// </summary>
    private Rc4Cipher GetRc4Cipher(byte[] key, int length)
    {
        if (rc4Cipher == null)
        {
            rc4Cipher = new Rc4Cipher(key, length);
        }
        else
        {
            rc4Cipher.auxw(key);
        }
        return rc4Cipher;
    }

    /// <summary>
    /// A cached filter is rekeyed with autt rather than being recreated.
    /// </summary>
    private EncryptedStreamFilter GetStreamFilter(byte[] key)
    {
        if (streamFilter == null)
        {
            streamFilter = new EncryptedStreamFilter(key);
        }
        else
        {
            streamFilter.autt(key);
        }
        return streamFilter;
    }

    /// <summary>
    /// StreamDirection.Stream selects the stream cipher, and any other direction selects the string
    /// cipher.
    /// </summary>
    private CipherKind GetCipher(StreamDirection direction)
    {
        if (direction == StreamDirection.Stream)
        {
            return streamCipher;
        }
        return stringCipher;
    }

    /// <summary>
    /// Required from revision 5 on and must be exactly 32 bytes, or DashLengthException is thrown.
    /// </summary>
    private void ReadEncryptedKey(EncryptionDictionary dictionary)
    {
        BinaryValue value = dictionary[StringTable.bfya("千币嫌屆儠仮儽儮儩囫固囫困壗縄纋肕肟肞肦肜肚考聤聺複", 62629)] as BinaryValue;
        if (value == null || value.aymf().Length != 32)
        {
            throw new DashLengthException();
        }
        encryptedKey = value.aymf();
    }

    /// <summary>
    /// Required from revision 5 on and must be exactly 32 bytes.
    /// </summary>
    private void ReadEncryptedVerifierKey(EncryptionDictionary dictionary)
    {
        BinaryValue value = dictionary[StringTable.bfya("帟帬帡帠帏帡帪帩帲客儙屼屼屘戛睴瞄瞈睗睙瞃縚", 61896)] as BinaryValue;
        if (value == null || value.aymf().Length != 32)
        {
            throw new DashLengthException();
        }
        encryptedVerifierKey = value.aymf();
    }

    /// <summary>
    /// Required from revision 5 on and must be exactly 16 bytes, one AES block.
    /// </summary>
    private void ReadEncryptedHeader(EncryptionDictionary dictionary)
    {
        BinaryValue value = dictionary[StringTable.bfya("主屻屪屧屈屧屸屯屰屻尌儘儞儔傺垀壓塈垰垺垺垜喞", 57830)] as BinaryValue;
        if (value == null || value.aymf().Length != 16)
        {
            throw new DashLengthException();
        }
        encryptedHeader = value.aymf();
    }

    /// <summary>
    /// Returns a new Random(0) on every call when UseFixedSeed is set, so separate callers get
    /// identical sequences; otherwise it returns null.
    /// </summary>
    private Random CreateFixedRandom()
    {
        if (useFixedSeed)
        {
            return new Random(0);
        }
        return null;
    }

    /// <summary>
    /// A null random makes this fill the buffer from RandomNumberGenerator instead.
    /// </summary>
    private static void FillRandom(Random random, byte[] buffer)
    {
        if (random != null)
        {
            random.NextBytes(buffer);
            return;
        }
        using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
        {
            generator.GetBytes(buffer);
        }
    }
}
