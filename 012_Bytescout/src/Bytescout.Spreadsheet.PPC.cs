/*
 * Derives RC4 keys from passwords, checks them against stored verifiers, encrypts data in blocks,
 * and builds a 16-byte key from text to scramble byte buffers in place. HashHelper wraps MD5 and
 * SHA-1 over joined byte arrays, text encoded as UTF-16, and 4-byte counters written by
 * BitConverter. KeyDerivation uses those hashes to make one 16-byte key per block index. It checks
 * a password by decrypting an EncryptionInfo verifier and its hash, or encrypts data in 1024-byte
 * blocks where block n is keyed with counter n. TextCipherTables turns up to 15 characters of text
 * into a 16-bit key word and a 16-byte key block, then rotates and XORs buffers with that block,
 * cycling through it from a chosen offset.
 */
using System;
using System.Text;
using System.Security.Cryptography;

internal class HashHelper
{
    public HashHelper()
    {
    }

    /// <summary>
    /// Encoding.Unicode gives two bytes per UTF-16 code unit, so "ab" is hashed as four bytes.
    /// </summary>
    static public byte[] Md5OfText(string text)
    {
        byte[] bytes = Encoding.Unicode.GetBytes(text);
        return Md5Hash(bytes);
    }

    /// <summary>
    /// The counter's four bytes follow the data; a 5-byte seed plus counter hashes 9 bytes.
    /// </summary>
    static public byte[] Md5WithCounter(byte[] data, int counter)
    {
        byte[] buffer = new byte[data.Length + 4];
        Array.Copy(data, buffer, data.Length);
        Array.Copy(BitConverter.GetBytes(counter), 0, buffer, data.Length, 4);
        return Md5Hash(buffer);
    }

    static public byte[] Md5Hash(byte[] data)
    {
        // Each call creates a new MD5 instance, so calls share no hasher state.
        var md5 = MD5.Create();
        return md5.ComputeHash(data);
    }

    static private byte[] ConcatWithText(byte[] data, string text)
    {
        byte[] textBytes = Encoding.Unicode.GetBytes(text);
        byte[] buffer = new byte[data.Length + textBytes.Length];
        Array.Copy(data, buffer, data.Length);
        Array.Copy(textBytes, 0, buffer, data.Length, textBytes.Length);
        return buffer;
    }

    static public byte[] Sha1OfBytesAndText(byte[] data, string text)
    {
        return Sha1Hash(ConcatWithText(data, text));
    }

    /// <summary>
    /// The buffer is fixed at 24 bytes: the 4-byte prefix, then data. Data longer than 20 bytes
    /// makes Array.Copy throw, and shorter data leaves trailing zeros that are hashed too.
    /// </summary>
    static public byte[] Sha1OfIntPrefixed(int prefix, byte[] data)
    {
        byte[] buffer = new byte[24];
        Array.Copy(BitConverter.GetBytes(prefix), buffer, 4);
        Array.Copy(data, 0, buffer, 4, data.Length);
        return Sha1Hash(buffer);
    }

    static public byte[] Sha1OfBytes(byte[] first, byte[] second)
    {
        byte[] buffer = new byte[first.Length + second.Length];
        Array.Copy(first, buffer, first.Length);
        Array.Copy(second, 0, buffer, first.Length, second.Length);
        return Sha1Hash(buffer);
    }

    /// <summary>
    /// The 24 bytes fit a 20-byte SHA-1 digest followed by the 4-byte counter exactly. Shorter data
    /// puts the counter earlier and leaves zeros after it.
    /// </summary>
    static public byte[] Sha1WithCounter(byte[] data, int counter)
    {
        byte[] buffer = new byte[24];
        Array.Copy(data, buffer, data.Length);
        Array.Copy(BitConverter.GetBytes(counter), 0, buffer, data.Length, 4);
        return Sha1Hash(buffer);
    }

    static public byte[] Sha1Hash(byte[] data)
    {
        var sha1 = SHA1.Create();
        return sha1.ComputeHash(data);
    }
}

internal class KeyDerivation
{
    public KeyDerivation()
    {
    }

    /// <summary>
    /// Computed once, when the class's static fields are first initialized.
    /// </summary>
    static internal string DefaultKeyText = StringDecoder.Decode(XorHelper.XorString("", 60712), 62576);

    /// <summary>
    /// Gives the key for block 0.
    /// </summary>
    static internal byte[] DeriveKey(ushort version, uint keyBits, byte[] salt, string password)
    {
        return DeriveKeyBytes(version, keyBits, salt, password, 0);
    }

    /// <summary>
    /// Version 1 or lower: MD5 of the password, its first 5 bytes plus 16 salt bytes repeated 16
    /// times, MD5 again, then the first 5 bytes hashed with the block counter give all 16 key
    /// bytes. Other versions: SHA-1 of salt (at most 16 bytes) plus password, then SHA-1 with the
    /// counter, keeping keyBits/8 bytes. For example, keyBits 40 fills 5 bytes and leaves 11 zeros.
    /// keyBits above 128 overruns the 16-byte key and throws.
    /// </summary>
    static internal byte[] DeriveKeyBytes(ushort version, uint keyBits, byte[] salt, string password, int blockIndex)
    {
        byte[] hash;
        byte[] blockHash;
        byte[] key;
        if (version <= 1)
        {
            hash = HashHelper.Md5OfText(password);
            byte[] seed = new byte[21];
            Array.Copy(hash, seed, 5);
            Array.Copy(salt, 0, seed, 5, 16);
            // 16 copies × 21 bytes = 336.
            byte[] repeated = new byte[336];
            for (int index = 0; index < 16; index++)
            {
                Array.Copy(seed, 0, repeated, index * 21, 21);
            }
            hash = HashHelper.Md5Hash(repeated);
            seed = new byte[5];
            Array.Copy(hash, seed, 5);
            blockHash = HashHelper.Md5WithCounter(seed, blockIndex);
            key = new byte[16];
            Array.Copy(blockHash, key, 16);
            return key;
        }

        byte[] saltPart;
        // Only the first 16 salt bytes feed the hash; a shorter salt is used whole.
        if (salt.Length <= 16)
        {
            saltPart = salt;
        }
        else
        {
            saltPart = new byte[16];
            Array.Copy(salt, saltPart, 16);
        }
        hash = HashHelper.Sha1OfBytesAndText(saltPart, password);
        blockHash = HashHelper.Sha1WithCounter(hash, blockIndex);
        key = new byte[16];
        Array.Copy(blockHash, key, (int)(keyBits / 8));
        return key;
    }

    /// <summary>
    /// Versions 0 and below fail at once. EncryptionVersion.Major then picks the SHA-1 or MD5
    /// check. In each branch the same cipher instance decrypts the verifier and then its hash, in
    /// that order.
    /// </summary>
    static internal bool VerifyCredentials(EncryptionInfo info, string password)
    {
        if (info.MajorVersion <= 0)
        {
            return false;
        }

        byte[] key;
        Rc4Cipher cipher;
        byte[] verifier;
        byte[] verifierHash;
        byte[] buffer;
        byte[] expected;

        if (info.EncryptionVersion.Major > 1)
        {
            // Header.BlockSize is passed as the key bit count.
            key = DeriveKey(info.EncryptionVersion.Major, info.Header.BlockSize, info.Verifier.SaltValue, password);
            cipher = new Rc4Cipher();
            cipher.SetKey(key);
            verifier = cipher.Apply(info.Verifier.EncryptedVerifierHash);
            buffer = new byte[16];
            Array.Copy(verifier, buffer, buffer.Length);
            verifier = buffer;
            verifierHash = cipher.Apply(info.Verifier.EncryptedVerifierHashValue);
            buffer = new byte[20];
            Array.Copy(verifierHash, buffer, buffer.Length);
            verifierHash = buffer;
            // The first 20 decrypted hash bytes must equal SHA-1 of the 16-byte verifier. The
            // first differing byte returns false.
            expected = HashHelper.Sha1Hash(verifier);
            for (int index = 0; index < verifierHash.Length; index++)
            {
                if (verifierHash[index] != expected[index])
                {
                    return false;
                }
            }
            return true;
        }

        // This branch always asks for 128 key bits and reads the salt and verifier fields straight
        // from info.
        key = DeriveKey(info.EncryptionVersion.Major, 128u, info.Salt, password);
        cipher = new Rc4Cipher();
        cipher.SetKey(key);
        verifier = cipher.Apply(info.EncryptedVerifier);
        buffer = new byte[16];
        Array.Copy(verifier, buffer, buffer.Length);
        verifier = buffer;
        verifierHash = cipher.Apply(info.EncryptedVerifierHash);
        buffer = new byte[16];
        Array.Copy(verifierHash, buffer, buffer.Length);
        verifierHash = buffer;
        // Here the digest is MD5, so 16 bytes are compared.
        expected = HashHelper.Md5Hash(verifier);
        for (int index = 0; index < verifierHash.Length; index++)
        {
            if (verifierHash[index] != expected[index])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Output is rounded up to whole 1024-byte blocks. For 2500 bytes, blockCount is 3 and the
    /// output 3072 bytes: the last block holds 452 data bytes and 572 zero bytes before encryption.
    /// Empty data gives no blocks and an empty array. Each block's key comes from its own index, so
    /// a block can be decrypted on its own.
    /// </summary>
    static internal byte[] EncryptChunks(ushort version, uint keyBits, byte[] salt, string password, byte[] data)
    {
        int blockSize = 1024;
        // The division is done in double so Math.Ceiling sees the fraction.
        int blockCount = (int)Math.Ceiling(data.Length / (double)blockSize);
        byte[] output = new byte[blockSize * blockCount];
        byte[] hash;
        byte[] blockHash;
        byte[] key;
        byte[] chunk;

        if (version <= 1)
        {
            hash = HashHelper.Md5OfText(password);
            byte[] seed = new byte[21];
            Array.Copy(hash, seed, 5);
            Array.Copy(salt, 0, seed, 5, 16);
            byte[] repeated = new byte[336];
            for (int index = 0; index < 16; index++)
            {
                Array.Copy(seed, 0, repeated, index * 21, 21);
            }
            hash = HashHelper.Md5Hash(repeated);
            seed = new byte[5];
            Array.Copy(hash, seed, 5);
            for (int block = 0; block < blockCount; block++)
            {
                blockHash = HashHelper.Md5WithCounter(seed, block);
                key = new byte[16];
                Array.Copy(blockHash, key, 16);
                chunk = new byte[blockSize];
                // Only the last block may be partial, so it copies just the bytes that remain.
                if (block < blockCount - 1)
                {
                    Array.Copy(data, block * blockSize, chunk, 0, blockSize);
                }
                else
                {
                    Array.Copy(data, block * blockSize, chunk, 0, data.Length - block * blockSize);
                }
                chunk = Rc4Cipher.Encrypt(key, chunk);
                Array.Copy(chunk, 0, output, block * blockSize, blockSize);
            }
            return output;
        }

        byte[] saltPart;
        if (salt.Length <= 16)
        {
            saltPart = salt;
        }
        else
        {
            saltPart = new byte[16];
            Array.Copy(salt, saltPart, 16);
        }
        hash = HashHelper.Sha1OfBytesAndText(saltPart, password);
        for (int block = 0; block < blockCount; block++)
        {
            blockHash = HashHelper.Sha1WithCounter(hash, block);
            key = new byte[16];
            Array.Copy(blockHash, key, (int)(keyBits / 8));
            chunk = new byte[blockSize];
            if (block < blockCount - 1)
            {
                Array.Copy(data, block * blockSize, chunk, 0, blockSize);
            }
            else
            {
                Array.Copy(data, block * blockSize, chunk, 0, data.Length - block * blockSize);
            }
            chunk = Rc4Cipher.Encrypt(key, chunk);
            Array.Copy(chunk, 0, output, block * blockSize, blockSize);
        }
        return output;
    }

    /// <summary>
    /// Returns 16 bytes from the cryptographic generator, the same length as the salt the
    /// derivation reads.
    /// </summary>
    static internal byte[] CreateRandomBytes()
    {
        RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider();
        byte[] result = new byte[16];
        generator.GetBytes(result);
        return result;
    }
}

internal class TextCipherTables
{
    static private byte[] padBytes;
    static private ushort[] initialCodes;
    static private ushort[] xorMatrix;

    public TextCipherTables()
    {
    }

    /// <summary>
    /// Runs once before any static member is used. padBytes and initialCodes have 15 entries each,
    /// one per text length from 1 to 15. xorMatrix has 105 = 15 × 7 entries, seven per character.
    /// </summary>
    static TextCipherTables()
    {
        padBytes = new byte[] { 187, 255, 255, 186, 255, 255, 185, 128, 0, 190, 15, 0, 191, 15, 0 };
        initialCodes = new ushort[] { 57840, 7439, 52380, 33984, 4364, 3600, 61902, 12606, 6258, 57657, 54287, 34041, 10252, 43370, 20163 };
        xorMatrix = new ushort[] { 44796, 19929, 39858, 10053, 20106, 40212, 10761, 31585, 63170, 64933, 60267, 50935, 40399, 11199, 17763, 35526, 1453, 2906, 5812, 11624, 23248, 885, 1770, 3540, 7080, 14160, 28320, 56640, 55369, 41139, 20807, 41614, 21821, 43642, 17621, 28485, 56970, 44341, 19019, 38038, 14605, 29210, 60195, 50791, 40175, 10751, 21502, 43004, 24537, 18387, 36774, 3949, 7898, 15796, 31592, 63184, 47201, 24803, 49606, 37805, 14203, 28406, 56812, 17824, 35648, 1697, 3394, 6788, 13576, 27152, 43601, 17539, 35078, 557, 1114, 2228, 4456, 30388, 60776, 51953, 34243, 7079, 14158, 28316, 14128, 28256, 56512, 43425, 17251, 34502, 7597, 13105, 26210, 52420, 35241, 883, 1766, 3532, 4129, 8258, 16516, 33032, 4657, 9314, 18628 };
    }

    /// <summary>
    /// Walks the bytes from last to first. Each byte is XORed in, then the value is rotated left
    /// within 15 bits: bit 14 moves to bit 0 and bit 15 is cleared. For the single byte 1: 1,
    /// rotated to 2, and 2 ^ 1 ^ 52811 = 52808. Encoding.Default makes the bytes depend on the
    /// platform code page.
    /// </summary>
    public static ushort ComputeChecksum(string text)
    {
        byte[] bytes = Encoding.Default.GetBytes(text);
        int checksum = 0;
        for (int index = bytes.Length - 1; index > -1; index--)
        {
            checksum = checksum ^ bytes[index];
            checksum = checksum >> 14 & 1 | checksum << 1 & 32767;
        }
        return (ushort)(checksum ^ bytes.Length ^ 52811);
    }

    /// <summary>
    /// The starting code is chosen by length, so empty text indexes -1 and throws. The matrix index
    /// starts at 104 and drops by seven per character. The last character always uses the highest
    /// rows, and 15 characters use every row down to 0.
    /// </summary>
    public static ushort ComputeKeyWord(string text)
    {
        int length = text.Length;
        if (length > 15)
        {
            length = 15;
        }
        byte[] bytes = Encoding.Default.GetBytes(text.Substring(0, length));
        ushort keyWord = initialCodes[length - 1];
        uint matrixIndex = 104;
        for (int position = length - 1; position > -1; position--)
        {
            for (int bit = 0; bit < 7; bit++)
            {
                // Bit 6 is tested and then the byte is doubled, so bits 6 down to 0 are checked in
                // turn; bit 7 never is.
                if ((bytes[position] & 64) != 0)
                {
                    keyWord ^= xorMatrix[matrixIndex];
                }
                bytes[position] = (byte)(bytes[position] * 2);
                matrixIndex--;
            }
        }
        return keyWord;
    }

    /// <summary>
    /// Text bytes fill slots 0 to length-1: even slots are mixed with the key word's low byte and
    /// odd slots with its high byte. padBytes fills the remaining slots up to 15.
    /// </summary>
    public static byte[] BuildKeyBlock(string text)
    {
        int length = text.Length;
        if (length > 15)
        {
            length = 15;
        }
        byte[] bytes = Encoding.Default.GetBytes(text.Substring(0, length));
        ushort keyWord = ComputeKeyWord(text);
        int position = length;
        byte[] block = new byte[16];
        byte high = BitConverter.GetBytes(keyWord)[1];
        byte low = BitConverter.GetBytes(keyWord)[0];
        // For an odd length, slot 'length' takes padBytes[0] with the high byte. This leaves the
        // text's last byte in an even slot with the low byte, so the loop below can work in pairs.
        if (position % 2 == 1)
        {
            block[position] = CombineByte(padBytes[0], high);
            position--;
            byte last = bytes[length - 1];
            block[position] = CombineByte(last, low);
        }
        while (position > 0)
        {
            position--;
            block[position] = CombineByte(bytes[position], high);
            position--;
            block[position] = CombineByte(bytes[position], low);
        }
        // Padding fills downward from slot 15, starting at padBytes[15 - length]. For length 4,
        // slots 15 to 4 take padBytes[11] down to [0]; for length 15 nothing is left to fill.
        position = 15;
        int padIndex = 15 - length;
        while (padIndex > 0)
        {
            block[position] = CombineByte(padBytes[padIndex], high);
            position--;
            padIndex--;
            block[position] = CombineByte(padBytes[padIndex], low);
            position--;
            padIndex--;
        }
        return block;
    }

    public static void ApplyKeyStream(string text, byte[] data, int offset, int count, uint keyOffset)
    {
        RotateXorBuffer(BuildKeyBlock(text), data, offset, count, keyOffset);
    }

    /// <summary>
    /// Works in place. Each byte is rotated left 5 bits, then XORed with key[keyOffset], and the
    /// offset wraps at 16. A keyOffset of 20 starts at key[4], so a caller can continue a stream
    /// position.
    /// </summary>
    public static void RotateXorBuffer(byte[] key, byte[] data, int offset, int count, uint keyOffset)
    {
        keyOffset %= 16;
        for (int position = offset; position < offset + count; position++)
        {
            byte value = data[position];
            value = RotateLeft(value, 5);
            value = (byte)(value ^ key[keyOffset]);
            data[position] = value;
            keyOffset++;
            keyOffset %= 16;
        }
    }

    public static void ApplyKeyStreamInverse(string text, byte[] data, int offset, int count, uint keyOffset)
    {
        RotateUnxorBuffer(BuildKeyBlock(text), data, offset, count, keyOffset);
    }

    /// <summary>
    /// Undoes RotateXorBuffer for the same key and keyOffset: it XORs first, then rotates right 5
    /// bits.
    /// </summary>
    public static void RotateUnxorBuffer(byte[] key, byte[] data, int offset, int count, uint keyOffset)
    {
        keyOffset %= 16;
        for (int position = offset; position < offset + count; position++)
        {
            byte value = data[position];
            value = (byte)(value ^ key[keyOffset]);
            value = RotateRight(value, 5);
            data[position] = value;
            keyOffset++;
            keyOffset %= 16;
        }
    }

    /// <summary>
    /// The byte is XORed, then rotated right 1 bit.
    /// </summary>
    static private byte CombineByte(byte value, byte mask)
    {
        return RotateRight((byte)(value ^ mask), 1);
    }

    static private byte RotateRight(byte value, int shift)
    {
        // The shifts run in int; the byte cast drops bits pushed above bit 7, which gives the
        // rotation.
        return (byte)(value >> shift | value << 8 - shift);
    }

    static private byte RotateLeft(byte value, int shift)
    {
        return (byte)(value << shift | value >> 8 - shift);
    }
}
