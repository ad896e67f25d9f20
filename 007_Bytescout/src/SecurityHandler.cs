/*
 * Implements a password-based security handler for PDF encryption dictionaries: it reads the
 * entries, checks passwords, derives a file key, then derives per-object keys used to encrypt or
 * decrypt stream and string data. Revisions below 5 use MD5 and RC4 over a padded password.
 * Revisions 5 and 6 use SHA hashes with salts stored in bytes 32 to 47 of the user and owner
 * values, plus AES-wrapped copies of a random 32-byte key. The call order is: construct or set
 * properties, then TryAuthenticate, then ComputeFileKey or GenerateKeys, then ComputeObjectKey for
 * each object, and only then the Encrypt and Decrypt methods.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Math;

internal class SecurityHandler {
    /// <summary>
    /// A fixed 32-byte table, used to fill short passwords, as the input when the password is
    /// empty, and as the tail of revision 3 and 4 user values.
    /// </summary>
    private static readonly byte[] passwordPadding;
    /// <summary>
    /// The first document identifier string, at least 16 bytes in practice; when the identifier is
    /// absent, this holds 16 zero bytes and documentIdMissing is set.
    /// </summary>
    private byte[] documentId;
    /// <summary>
    /// When true, ComputeKeyFromPassword and ComputeUserValue leave documentId out of their MD5
    /// input.
    /// </summary>
    private bool documentIdMissing;
    private int permissions;
    private byte[] ownerHash;
    private byte[] userHash;
    /// <summary>
    /// The document-wide key: 5 or keyLength/8 bytes for revisions below 5, and 32 random or
    /// unwrapped bytes for revisions 5 and 6.
    /// </summary>
    private byte[] fileKey;
    /// <summary>
    /// The key for the current object. EncryptToStream, DecryptStream and EncryptStreamForObject
    /// read it, so ComputeObjectKey must run first.
    /// </summary>
    private byte[] objectKey;
    private byte[] userEncryptedKey;
    private byte[] ownerEncryptedKey;
    private byte[] perms;
    /// <summary>
    /// A cipher instance that GetRc4 and GetAes reuse across objects and rekey on each call, so
    /// these two fields are shared state between calls.
    /// </summary>
    private Rc4Cipher rc4;
    private RijndaelCipher aes;
    public string UserPassword {
        get {
            return this.userPassword;
        }
        set {
            this.userPassword = value;
        }
    }

    public string OwnerPassword {
        get {
            return this.ownerPassword;
        }
        set {
            this.ownerPassword = value;
        }
    }

    public int Permissions {
        get {
            return this.permissions;
        }
        set {
            this.permissions = value;
        }
    }

    public int Revision {
        get {
            return this.revision;
        }
        set {
            this.revision = value;
        }
    }

    public int KeyLength {
        get {
            return this.keyLength;
        }
        set {
            this.keyLength = value;
        }
    }

    public int Version {
        get {
            return this.version;
        }
        set {
            this.version = value;
        }
    }

    public bool EncryptMetadata {
        get {
            return this.encryptMetadata;
        }
        set {
            this.encryptMetadata = value;
        }
    }

    public bool DeterministicIds {
        get {
            return this.deterministicIds;
        }
        set {
            this.deterministicIds = value;
        }
    }

    private int version = 0;
    private int keyLength = 0;
    private int revision = 0;
    private bool encryptMetadata = true;
    /// <summary>
    /// The crypt mode for streams. It stays RC4 for revisions below 4 because ReadCryptFilters runs
    /// only from revision 4 up.
    /// </summary>
    private ReadMode streamMode = ReadMode.RC4;
    private ReadMode stringMode = ReadMode.RC4;
    private string userPassword = "";
    private string ownerPassword = "";
    /// <summary>
    /// The object number of the last key derived. ComputeObjectKey recomputes only when the number
    /// differs, so a repeat call with the same number but a different generation or state reuses
    /// the cached key.
    /// </summary>
    private int lastObjectNumber = -1;
    /// <summary>
    /// When true, the random salts, file key and Perms filler come from a Random seeded with 0, and
    /// AES uses a fixed IV, so output repeats from run to run.
    /// </summary>
    private bool deterministicIds = false;

    static SecurityHandler() {
        SecurityHandler.passwordPadding = new byte[] { 40, 191, 78, 94, 78, 117, 138, 65, 100, 0, 78, 86, 255, 250, 1, 8, 46, 46, 0, 182, 208, 104, 62, 128, 47, 12, 169, 254, 100, 83, 105, 122 };
    }

    public SecurityHandler() {
    }

    /// <summary>
    /// Parses an encryption dictionary in dependency order. Revision must be known before
    /// ReadLength, which accepts 256 only for revisions 5 and 6, and before ReadHashString, which
    /// expects 32 or 48 bytes. The crypt filters and the 256-bit entries are read only for the
    /// revisions that define them.
    /// </summary>
    public SecurityHandler(PdfDictionary2 dictionary, PdfArray ids) {
        if (dictionary == null) throw new Bytescout.PDF.PDFException();
        this.ReadFilter(dictionary);
        this.ReadVersion(dictionary);
        this.ReadRevision(dictionary);
        this.ReadLength(dictionary);
        this.ReadOwnerHash(dictionary);
        this.ReadUserHash(dictionary);
        this.ReadPermissions(dictionary);
        if (this.revision >= 4) {
            this.ReadEncryptMetadata(dictionary);
            this.ReadCryptFilters(dictionary);
        }
        if (this.revision >= 5) {
            this.ReadOwnerEncryptedKey(dictionary);
            this.ReadUserEncryptedKey(dictionary);
            this.ReadPerms(dictionary);
        }
        this.ReadDocumentId(ids);
    }

    /// <summary>
    /// Copies the first 16 bytes of key into documentId, so a key shorter than 16 bytes makes
    /// Array.Copy throw, and it clears documentIdMissing.
    /// </summary>
    public void SetEncryptionKey(byte[] key) {
        this.documentId = new byte[16];
        System.Array.Copy(key, this.documentId, this.documentId.Length);
        this.documentIdMissing = false;
    }

    public byte[] GetEncryptionKey() {
        return this.documentId;
    }

    /// <summary>
    /// The checks run in order, so version 1 or a 40-bit length wins over everything else. Version
    /// 4 reports AES_128bit only when a crypt filter was read as AESV2. Any other case, such as V2
    /// with 128 bits, falls through to RC4_128bit.
    /// </summary>
    public Bytescout.PDF.EncryptionAlgorithm GetAlgorithm() {
        if (this.version == 1 || this.keyLength == 40) return Bytescout.PDF.EncryptionAlgorithm.RC4_40bit;
        if (this.version == 4 && (this.streamMode == ReadMode.AESV2 || this.stringMode == ReadMode.AESV2)) return Bytescout.PDF.EncryptionAlgorithm.AES_128bit;
        if (this.version == 5) return Bytescout.PDF.EncryptionAlgorithm.AES_256bit;
        return Bytescout.PDF.EncryptionAlgorithm.RC4_128bit;
    }

    public byte[] GetUserHash() {
        return this.userHash;
    }

    public byte[] GetOwnerHash() {
        return this.ownerHash;
    }

    public byte[] GetUserEncryptedKey() {
        return this.userEncryptedKey;
    }

    public byte[] GetOwnerEncryptedKey() {
        return this.ownerEncryptedKey;
    }

    public byte[] GetPerms() {
        return this.perms;
    }

    /// <summary>
    /// The owner check runs first, so a password that matches both values is treated as the
    /// owner's. For revisions below 5, the user password is rebuilt from the owner value; for
    /// revisions 5 and 6 it is left as it was. A user match clears the owner password.
    /// </summary>
    public bool TryAuthenticate(string password) {
        if (this.IsOwnerPassword(password)) {
            this.ownerPassword = password;
            if (this.revision < 5) this.userPassword = this.RecoverUserPassword(password);
            return true;
        }
        if (this.IsUserPassword(password)) {
            this.ownerPassword = "";
            this.userPassword = password;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the mode from state: On means streamMode, any other state means stringMode. It uses
    /// the cached cipher rekeyed with objectKey. An unknown mode returns without writing anything.
    /// </summary>
    public void EncryptToStream(byte[] data, int offset, int count, Stream output, ToggleState state) {
        switch (this.GetMode(state)) {
            case ReadMode.None:
                output.Write(data, offset, count);
                break;

            case ReadMode.RC4:
                Rc4Cipher rc4Cipher = this.GetRc4(this.objectKey, this.objectKey.Length);
                rc4Cipher.ProcessToStream(data, offset, count, output);
                break;

            case ReadMode.AESV2:
            case ReadMode.AESV3:
                RijndaelCipher aesCipher = this.GetAes(this.objectKey);
                aesCipher.DecryptToStream(data, offset, count, output);
                break;

            default:
                return;
        }
    }

    /// <summary>
    /// Reads exactly length bytes from input and writes the result to output. In None mode it
    /// copies the bytes one at a time.
    /// </summary>
    public void DecryptStream(Stream input, int length, Stream output, ToggleState state) {
        switch (this.GetMode(state)) {
            case ReadMode.None:
                for (int index = 0; index < length; index++) {
                    byte value = (byte)input.ReadByte();
                    output.WriteByte(value);
                }
                break;

            case ReadMode.RC4:
                Rc4Cipher rc4Cipher = this.GetRc4(this.objectKey, this.objectKey.Length);
                rc4Cipher.ProcessStream(input, length, output);
                break;

            case ReadMode.AESV2:
            case ReadMode.AESV3:
                RijndaelCipher aesCipher = this.GetAes(this.objectKey);
                aesCipher.DecryptStream(input, length, output);
                break;

            default:
                return;
        }
    }

    /// <summary>
    /// Works like EncryptToStream, except that the AES path uses EncryptToStream and first sets
    /// UseFixedIv from deterministicIds, because the IV choice must follow the reproducible-output
    /// setting.
    /// </summary>
    public void EncryptStreamForObject(byte[] data, int offset, int count, Stream output, ToggleState state) {
        switch (this.GetMode(state)) {
            case ReadMode.None:
                output.Write(data, offset, count);
                break;

            case ReadMode.RC4:
                Rc4Cipher rc4Cipher = this.GetRc4(this.objectKey, this.objectKey.Length);
                rc4Cipher.ProcessToStream(data, offset, count, output);
                break;

            case ReadMode.AESV2:
            case ReadMode.AESV3:
                RijndaelCipher aesCipher = this.GetAes(this.objectKey);
                aesCipher.UseFixedIv = this.deterministicIds;
                aesCipher.EncryptToStream(data, offset, count, output);
                break;

            default:
                return;
        }
    }

    /// <summary>
    /// Derives fileKey from passwords already set, usually by TryAuthenticate. Revisions below 5
    /// use the user password only. Revision 6 uses ComputeFileKeyR6, and any other revision of 5 or
    /// more uses ComputeFileKeyR5.
    /// </summary>
    public void ComputeFileKey() {
        if (this.revision < 5) {
            this.fileKey = this.ComputeKeyFromPassword(this.userPassword, this.keyLength);
            return;
        }
        if (this.revision == 6) {
            this.fileKey = this.ComputeFileKeyR6(this.ownerPassword, this.userPassword);
            return;
        }
        this.fileKey = this.ComputeFileKeyR5(this.ownerPassword, this.userPassword);
    }

    /// <summary>
    /// Builds all values for a new document. For revisions below 5, the owner value must exist
    /// before ComputeKeyFromPassword, which hashes ownerHash. For revision 5 and up, the user value
    /// comes first because the owner value and the owner wrap hash all 48 of its bytes. The file
    /// key must exist before the wraps and before CreatePerms encrypts with it.
    /// </summary>
    public void GenerateKeys() {
        if (this.revision < 5) {
            this.ownerHash = this.ComputeOwnerValue(this.ownerPassword, this.userPassword, false);
            this.userHash = this.ComputeUserValue(this.userPassword);
            this.fileKey = this.ComputeKeyFromPassword(this.userPassword, this.keyLength);
            if (this.revision == 4) {
                this.streamMode = ReadMode.AESV2;
                this.stringMode = ReadMode.AESV2;
            }
        }
        else {
            this.userHash = this.CreateUserValue256(this.userPassword);
            this.ownerHash = this.CreateOwnerValue256(this.ownerPassword, this.userHash);
            this.fileKey = new byte[32];
            Random random = null;
            if (this.deterministicIds) random = new Random(0);
            SecurityHandler.FillRandom(random, this.fileKey);
            // ownerEncryptedKey receives the wrap made with the user password and key salt, and
            // userEncryptedKey receives the owner one. ComputeFileKeyR5 and ComputeFileKeyR6 read
            // them back in the same pairing.
            this.ownerEncryptedKey = this.EncryptKeyWithUserPassword(this.fileKey, this.userPassword);
            this.userEncryptedKey = this.EncryptKeyWithOwnerPassword(this.fileKey, this.ownerPassword, this.userHash);
            this.perms = this.CreatePerms();
            this.streamMode = ReadMode.AESV3;
            this.stringMode = ReadMode.AESV3;
        }
    }

    /// <summary>
    /// For revisions below 5, hashes fileKey followed by the low 3 bytes of objectNumber and the
    /// low 2 bytes of generation, least significant first, then truncates the MD5 result to
    /// objectKey's length. For revisions 5 and 6, every object shares fileKey.
    /// </summary>
    public void ComputeObjectKey(int objectNumber, int generation, ToggleState state) {
        if (this.revision < 5) {
            if (this.lastObjectNumber != objectNumber) {
                this.lastObjectNumber = objectNumber;
                // The length is fixed on the first call as min(fileKey.Length + 5, 16). For
                // example, a 5-byte key gives 10 bytes and a 16-byte key gives 16.
                if (this.objectKey == null) this.objectKey = new byte[Math.Min(this.fileKey.Length + 5, 16)];
                int keyLengthInBytes = this.fileKey.Length;
                byte[] input = new byte[keyLengthInBytes + 5];
                Array.Copy(this.fileKey, 0, input, 0, keyLengthInBytes);
                input[keyLengthInBytes] = (byte)(objectNumber & 255);
                input[keyLengthInBytes + 1] = (byte)((objectNumber >> 8) & 255);
                input[keyLengthInBytes + 2] = (byte)((objectNumber >> 16) & 255);
                input[keyLengthInBytes + 3] = (byte)(generation & 255);
                input[keyLengthInBytes + 4] = (byte)((generation >> 8) & 255);
                ReadMode mode;
                if (state == ToggleState.On) mode = this.streamMode; else mode = this.stringMode;
                // In AESV2 mode, four fixed bytes are appended to the hash input, so RC4 and AES
                // objects get different keys from the same numbers.
                if (mode == ReadMode.AESV2) {
                    int length = input.Length;
                    byte[] salted = new byte[input.Length + 4];
                    Array.Copy(input, salted, input.Length);
                    salted[length] = 0x73;
                    salted[length + 1] = 0x41;
                    salted[length + 2] = 0x6c;
                    salted[length + 3] = 0x54;
                    input = salted;
                }
                MD5 md5 = MD5.Create();
                md5.TransformFinalBlock(input, 0, input.Length);
                byte[] hash = md5.Hash;
                Array.Copy(hash, 0, this.objectKey, 0, this.objectKey.Length);
            }
        }
        else {
            this.objectKey = this.fileKey;
        }
    }

    private bool IsOwnerPassword(string password) {
        if (this.revision < 5) return this.CheckOwnerPasswordLegacy(password);
        if (this.revision == 6) return this.CheckOwnerPasswordR6(password);
        return this.CheckOwnerPasswordR5(password);
    }

    private bool IsUserPassword(string password) {
        if (this.revision < 5) return this.CheckUserPasswordLegacy(password);
        if (this.revision == 6) return this.CheckUserPasswordR6(password);
        return this.CheckUserPasswordR5(password);
    }

    /// <summary>
    /// Returns 32 bytes: up to 32 encoded bytes of the password, followed by the start of the
    /// padding table. A null or empty password gives a clone, so callers cannot alter the static
    /// table.
    /// </summary>
    private byte[] PadPassword(string password) {
        byte[] padded;
        if (!string.IsNullOrEmpty(password)) {
            padded = new byte[32];
            // The count comes from the character count, not the encoded byte count.
            int length = Math.Min(password.Length, 32);
            byte[] bytes = System.Text.Encoding.Default.GetBytes(password);
            Array.Copy(bytes, padded, length);
            Array.Copy(SecurityHandler.passwordPadding, 0, padded, length, 32 - length);
        }
        else {
            padded = (byte[])SecurityHandler.passwordPadding.Clone();
        }
        return padded;
    }

    /// <summary>
    /// UTF-8 bytes for revision 5 and 6 hashing. An input of 128 bytes or more is cut to its first
    /// 127.
    /// </summary>
    private byte[] GetPasswordBytes(string password) {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(password);
        if (bytes.Length >= 128) {
            byte[] truncated = new byte[127];
            Array.Copy(bytes, truncated, truncated.Length);
            return truncated;
        }
        return bytes;
    }

    /// <summary>
    /// Builds an MD5 over the padded password, ownerHash, the permissions as 4 little-endian bytes,
    /// the document ID unless it is missing, and 4 bytes of 0xFF when revision is 4 or more and
    /// metadata is not encrypted. The branches below make whichever piece comes last the
    /// TransformFinalBlock call, because Hash is only valid after exactly one final call.
    /// </summary>
    private byte[] ComputeKeyFromPassword(string password, int length) {
        byte[] hash = this.PadPassword(password);
        byte[] output = new byte[32];
        MD5 md5 = MD5.Create();
        md5.TransformBlock(hash, 0, hash.Length, output, 0);
        md5.TransformBlock(this.ownerHash, 0, this.ownerHash.Length, output, 0);
        byte[] block = new byte[4];
        block[0] = (byte)this.permissions;
        block[1] = (byte)(this.permissions >> 8);
        block[2] = (byte)(this.permissions >> 16);
        block[3] = (byte)(this.permissions >> 24);
        if (this.documentIdMissing && (this.revision < 4 || this.encryptMetadata))
            md5.TransformFinalBlock(block, 0, 4);
        else
            md5.TransformBlock(block, 0, 4, output, 0);
        if (!this.documentIdMissing) {
            if (this.revision >= 4 && !this.encryptMetadata)
                md5.TransformBlock(this.documentId, 0, this.documentId.Length, output, 0);
            else
                md5.TransformFinalBlock(this.documentId, 0, this.documentId.Length);
        }
        if (this.revision >= 4 && !this.encryptMetadata) {
            block[0] = block[1] = block[2] = block[3] = 0xff;
            md5.TransformFinalBlock(block, 0, block.Length);
        }
        hash = (byte[])md5.Hash.Clone();
        md5 = MD5.Create();
        // From revision 3, rehashes 50 times over only the first keyLength/8 bytes of the previous
        // digest. For example, keyLength 128 hashes all 16 bytes each round.
        if (this.revision >= 3) {
            for (int round = 0; round < 50; round++)
                hash = md5.ComputeHash(hash, 0, this.keyLength / 8);
        }
        byte[] key = null;
        int keySize = 5;
        // Revision 2 keeps 5 bytes, and revision 3 or more keeps keyLength/8 bytes. The length
        // parameter is not read; the field is used instead.
        if (this.revision == 2) {
            key = new byte[keySize];
        }
        else if (this.revision >= 3) {
            keySize = this.keyLength / 8;
            key = new byte[keySize];
        }
        Array.Copy(hash, 0, key, 0, keySize);
        return key;
    }

    /// <summary>
    /// If ownerPassword verifies, it hashes that password, the 8-byte owner key salt at offset 40
    /// and the 48-byte user value with SHA-256, then uses the hash as an AES-256 key with a zero IV
    /// to decrypt userEncryptedKey. Otherwise it does the same with the user password, the user key
    /// salt and ownerEncryptedKey. Padding is None because the 32-byte wraps are exactly two
    /// blocks.
    /// </summary>
    private byte[] ComputeFileKeyR5(string ownerPassword, string userPassword) {
        if (this.CheckOwnerPasswordR5(ownerPassword)) {
            byte[] passwordBytes = this.GetPasswordBytes(ownerPassword);
            byte[] input = new byte[passwordBytes.Length + 56];
            Array.Copy(passwordBytes, input, passwordBytes.Length);
            Array.Copy(this.ownerHash, 40, input, passwordBytes.Length, 8);
            Array.Copy(this.userHash, 0, input, passwordBytes.Length + 8, this.userHash.Length);
            SHA256 sha = SHA256.Create();
            sha.TransformFinalBlock(input, 0, input.Length);
            byte[] hash = sha.Hash;
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.Key = hash;
            cipher.IV = new byte[16];
            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.None;
            ICryptoTransform decryptor = cipher.CreateDecryptor();
            byte[] key = decryptor.TransformFinalBlock(this.userEncryptedKey, 0, this.userEncryptedKey.Length);
            return key;
        }
        else {
            byte[] passwordBytes = this.GetPasswordBytes(userPassword);
            byte[] input = new byte[passwordBytes.Length + 8];
            Array.Copy(passwordBytes, input, passwordBytes.Length);
            Array.Copy(this.userHash, 40, input, passwordBytes.Length, 8);
            SHA256 sha = SHA256.Create();
            sha.TransformFinalBlock(input, 0, input.Length);
            byte[] hash = sha.Hash;
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.Key = hash;
            cipher.IV = new byte[16];
            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.None;
            ICryptoTransform decryptor = cipher.CreateDecryptor();
            byte[] key = decryptor.TransformFinalBlock(this.ownerEncryptedKey, 0, this.ownerEncryptedKey.Length);
            return key;
        }
    }

    /// <summary>
    /// An empty owner password falls back to the user password. The RC4 key is the MD5 of the
    /// padded owner password, rehashed 50 times from revision 3. With keyOnly the key itself is
    /// returned for RecoverUserPassword. Otherwise the padded user password is RC4-encrypted with
    /// it.
    /// </summary>
    private byte[] ComputeOwnerValue(string ownerPassword, string userPassword, bool keyOnly) {
        if ("".Equals(ownerPassword) && !"".Equals(userPassword))
            ownerPassword = userPassword;
        byte[] hash = this.PadPassword(ownerPassword);
        MD5 md5 = MD5.Create();
        hash = md5.ComputeHash(hash);
        if (this.revision >= 3) {
            for (int round = 0; round < 50; round++)
                hash = md5.ComputeHash(hash, 0, this.keyLength / 8);
        }
        int keySize = 5;
        if (this.revision >= 3) keySize = this.keyLength / 8;
        byte[] key = new byte[keySize];
        Array.Copy(hash, key, keySize);
        if (keyOnly) return key;
        byte[] paddedUser = this.PadPassword(userPassword);
        Rc4Cipher cipher = new Rc4Cipher(key, keySize);
        byte[] result = cipher.ProcessBytes(paddedUser, 0, paddedUser.Length);
        // Applies 19 more RC4 passes, each with every key byte XORed with the round number 1 to
        // 19. RecoverUserPassword undoes these passes in reverse.
        if (this.revision >= 3) {
            byte[] roundKey = new byte[key.Length];
            for (int round = 1; round <= 19; round++) {
                for (int index = 0; index < key.Length; index++)
                    roundKey[index] = (byte)(key[index] ^ round);
                cipher = new Rc4Cipher(roundKey, roundKey.Length);
                result = cipher.ProcessBytes(result, 0, result.Length);
            }
        }
        return result;
    }

    /// <summary>
    /// Revision 2 RC4-encrypts the padding table with the file key. Later revisions encrypt the MD5
    /// of the padding table and the document ID, run the 19 XOR-key passes, and keep 16 bytes of
    /// result followed by 16 bytes of the table.
    /// </summary>
    private byte[] ComputeUserValue(string password) {
        byte[] key = this.ComputeKeyFromPassword(password, this.keyLength);
        if (this.revision == 2) {
            byte[] padding = (byte[])SecurityHandler.passwordPadding.Clone();
            byte[] result = null;
            Rc4Cipher cipher = new Rc4Cipher(key, key.Length);
            result = cipher.ProcessBytes(padding, 0, padding.Length);
            return result;
        }
        else {
            byte[] output = new byte[32];
            byte[] padding = (byte[])SecurityHandler.passwordPadding.Clone();
            MD5 md5 = MD5.Create();
            // With no document ID, the padding block is the final MD5 input. Otherwise the ID
            // finishes the hash.
            if (this.documentIdMissing) md5.TransformFinalBlock(padding, 0, padding.Length);
            else md5.TransformBlock(padding, 0, padding.Length, output, 0);
            if (!this.documentIdMissing) md5.TransformFinalBlock(this.documentId, 0, this.documentId.Length);
            byte[] hash = (byte[])md5.Hash.Clone();
            Rc4Cipher cipher = new Rc4Cipher(key, key.Length);
            hash = cipher.ProcessBytes(hash, 0, hash.Length);
            byte[] roundKey = new byte[key.Length];
            for (int round = 1; round <= 19; round++) {
                for (int index = 0; index < key.Length; index++)
                    roundKey[index] = (byte)(key[index] ^ round);
                cipher = new Rc4Cipher(roundKey, roundKey.Length);
                hash = cipher.ProcessBytes(hash, 0, hash.Length);
            }
            byte[] result = new byte[32];
            Array.Copy(hash, result, 16);
            Array.Copy(SecurityHandler.passwordPadding, 0, result, 16, 16);
            return result;
        }
    }

    /// <summary>
    /// Revision 2 compares all 32 bytes. Later revisions compare only the first 16, since the
    /// remaining 16 are the fixed table tail. The comparison stops at the first difference.
    /// </summary>
    private bool CheckUserPasswordLegacy(string password) {
        byte[] computed = this.ComputeUserValue(password);
        byte[] compared;
        if (this.revision == 2) {
            compared = new byte[32];
            Array.Copy(computed, compared, 32);
        }
        else {
            compared = new byte[16];
            Array.Copy(computed, compared, 16);
        }
        for (int index = 0; index < compared.Length; index++) {
            if (compared[index] != this.userHash[index]) return false;
        }
        return true;
    }

    /// <summary>
    /// A candidate owner password is valid when the user password decrypted from ownerHash with it
    /// passes the user check.
    /// </summary>
    private bool CheckOwnerPasswordLegacy(string password) {
        return this.CheckUserPasswordLegacy(this.RecoverUserPassword(password));
    }

    /// <summary>
    /// Undoes ComputeOwnerValue. Revision 2 uses a single RC4 pass. Later revisions run rounds 19
    /// down to 0, where round 0 XORs with zero and so uses the base key. The padding is then
    /// stripped and the bytes are decoded with Encoding.Default.
    /// </summary>
    private string RecoverUserPassword(string ownerPassword) {
        byte[] key = this.ComputeOwnerValue(ownerPassword, "", true);
        byte[] decrypted = null;
        if (this.revision == 2) {
            Rc4Cipher cipher = new Rc4Cipher(key, key.Length);
            decrypted = cipher.ProcessBytes(this.ownerHash, 0, this.ownerHash.Length);
        }
        else {
            byte[] roundKey = new byte[key.Length];
            decrypted = (byte[])this.ownerHash.Clone();
            for (int round = 19; round >= 0; round--) {
                for (int index = 0; index < roundKey.Length; index++)
                    roundKey[index] = (byte)(key[index] ^ round);
                Rc4Cipher cipher = new Rc4Cipher(roundKey, roundKey.Length);
                decrypted = cipher.ProcessBytes(decrypted, 0, decrypted.Length);
            }
        }
        int length = this.GetPasswordLength(decrypted);
        string password = System.Text.Encoding.Default.GetString(decrypted, 0, length);
        return password;
    }

    /// <summary>
    /// Returns a 48-byte value: SHA-256 of the password and validation salt in bytes 0 to 31, the
    /// validation salt in bytes 32 to 39, and the key salt in bytes 40 to 47. CheckUserPasswordR5
    /// reads the salt from offset 32, and the key wrap reads it from offset 40.
    /// </summary>
    private byte[] CreateUserValue256(string password) {
        Random random = null;
        if (this.deterministicIds) random = new Random(0);
        byte[] validationSalt = new byte[8];
        SecurityHandler.FillRandom(random, validationSalt);
        byte[] keySalt = new byte[8];
        SecurityHandler.FillRandom(random, keySalt);
        byte[] passwordBytes = this.GetPasswordBytes(password);
        byte[] input = new byte[passwordBytes.Length + 8];
        Array.Copy(passwordBytes, input, passwordBytes.Length);
        Array.Copy(validationSalt, 0, input, passwordBytes.Length, validationSalt.Length);
        SHA256 sha = SHA256.Create();
        sha.TransformFinalBlock(input, 0, input.Length);
        byte[] hash = sha.Hash;
        byte[] result = new byte[48];
        Array.Copy(hash, result, hash.Length);
        Array.Copy(validationSalt, 0, result, hash.Length, validationSalt.Length);
        Array.Copy(keySalt, 0, result, hash.Length + validationSalt.Length, keySalt.Length);
        return result;
    }

    /// <summary>
    /// The AES-256 key is the SHA-256 of the password and the user key salt at offset 40. CBC with
    /// a zero IV and no padding needs key to be a multiple of 16 bytes, such as the 32-byte file
    /// key.
    /// </summary>
    private byte[] EncryptKeyWithUserPassword(byte[] key, string password) {
        byte[] passwordBytes = this.GetPasswordBytes(password);
        byte[] input = new byte[passwordBytes.Length + 8];
        Array.Copy(passwordBytes, input, passwordBytes.Length);
        Array.Copy(this.userHash, 40, input, passwordBytes.Length, 8);
        SHA256 sha = SHA256.Create();
        sha.TransformFinalBlock(input, 0, input.Length);
        byte[] hash = sha.Hash;
        RijndaelManaged cipher = new RijndaelManaged();
        cipher.Key = hash;
        cipher.IV = new byte[16];
        cipher.Mode = CipherMode.CBC;
        cipher.Padding = PaddingMode.None;
        ICryptoTransform encryptor = cipher.CreateEncryptor();
        return encryptor.TransformFinalBlock(key, 0, key.Length);
    }

    /// <summary>
    /// Has the same 48-byte layout as CreateUserValue256, but the hash also covers the full user
    /// value, so the user value must be built first.
    /// </summary>
    private byte[] CreateOwnerValue256(string password, byte[] userValue) {
        Random random = null;
        if (this.deterministicIds) random = new Random(0);
        byte[] validationSalt = new byte[8];
        SecurityHandler.FillRandom(random, validationSalt);
        byte[] keySalt = new byte[8];
        SecurityHandler.FillRandom(random, keySalt);
        byte[] passwordBytes = this.GetPasswordBytes(password);
        byte[] input = new byte[passwordBytes.Length + 8 + userValue.Length];
        Array.Copy(passwordBytes, input, passwordBytes.Length);
        Array.Copy(validationSalt, 0, input, passwordBytes.Length, validationSalt.Length);
        Array.Copy(userValue, 0, input, passwordBytes.Length + 8, userValue.Length);
        SHA256 sha = SHA256.Create();
        sha.TransformFinalBlock(input, 0, input.Length);
        byte[] hash = sha.Hash;
        byte[] result = new byte[48];
        Array.Copy(hash, result, hash.Length);
        Array.Copy(validationSalt, 0, result, hash.Length, validationSalt.Length);
        Array.Copy(keySalt, 0, result, hash.Length + validationSalt.Length, keySalt.Length);
        return result;
    }

    private byte[] EncryptKeyWithOwnerPassword(byte[] key, string password, byte[] userValue) {
        byte[] passwordBytes = this.GetPasswordBytes(password);
        byte[] input = new byte[passwordBytes.Length + 8 + userValue.Length];
        Array.Copy(passwordBytes, input, passwordBytes.Length);
        Array.Copy(this.ownerHash, 40, input, passwordBytes.Length, 8);
        Array.Copy(userValue, 0, input, passwordBytes.Length + 8, userValue.Length);
        SHA256 sha = SHA256.Create();
        sha.TransformFinalBlock(input, 0, input.Length);
        byte[] hash = sha.Hash;
        RijndaelManaged cipher = new RijndaelManaged();
        cipher.Key = hash;
        cipher.IV = new byte[16];
        cipher.Mode = CipherMode.CBC;
        cipher.Padding = PaddingMode.None;
        ICryptoTransform encryptor = cipher.CreateEncryptor();
        return encryptor.TransformFinalBlock(key, 0, key.Length);
    }

    /// <summary>
    /// Builds the 16-byte block that GenerateKeys stores as perms and encrypts it with AES-ECB
    /// under fileKey.
    /// </summary>
    private byte[] CreatePerms() {
        byte[] block = new byte[16];
        int permissionValue = this.permissions;
        uint value = (uint)permissionValue;
        int divisor = 16777216;
        // Writes permissions least significant byte first. For example, -4 becomes 0xFFFFFFFC,
        // giving bytes FC FF FF FF.
        for (int index = 3; index >= 0; index--) {
            block[index] = (byte)(value / divisor);
            value -= (uint)(block[index] * divisor);
            divisor /= 256;
        }
        block[4] = 1;
        block[5] = 1;
        block[6] = 1;
        block[7] = 1;
        if (this.encryptMetadata) block[8] = (byte)'T'; else block[8] = (byte)'F';
        block[9] = (byte)'a';
        block[10] = (byte)'d';
        block[11] = (byte)'b';
        Random random = new Random();
        if (this.deterministicIds) random = new Random(0);
        // Next(255) yields 0 to 254 for each of the last 4 bytes.
        for (int index = 12; index < 16; index++)
            block[index] = (byte)random.Next(255);

        RijndaelManaged cipher = new RijndaelManaged();
        cipher.Key = this.fileKey;
        cipher.IV = new byte[16];
        cipher.Mode = CipherMode.ECB;
        cipher.Padding = PaddingMode.None;
        ICryptoTransform encryptor = cipher.CreateEncryptor();
        return encryptor.TransformFinalBlock(block, 0, block.Length);
    }

    /// <summary>
    /// Compares SHA-256 of the password and validation salt, taken from bytes 32 to 39, with the
    /// first 32 bytes of the user value.
    /// </summary>
    private bool CheckUserPasswordR5(string password) {
        byte[] passwordBytes = this.GetPasswordBytes(password);
        byte[] input = new byte[passwordBytes.Length + 8];
        Array.Copy(passwordBytes, input, passwordBytes.Length);
        Array.Copy(this.userHash, 32, input, passwordBytes.Length, 8);
        SHA256 sha = SHA256.Create();
        sha.TransformFinalBlock(input, 0, input.Length);
        byte[] hash = sha.Hash;
        for (int index = 0; index < hash.Length; index++) {
            if (hash[index] != this.userHash[index]) return false;
        }
        return true;
    }

    /// <summary>
    /// The owner hash covers the password, the owner validation salt and the entire 48-byte user
    /// value, and it is compared with the first 32 bytes of ownerHash.
    /// </summary>
    private bool CheckOwnerPasswordR5(string password) {
        byte[] passwordBytes = this.GetPasswordBytes(password);
        byte[] input = new byte[passwordBytes.Length + 56];
        Array.Copy(passwordBytes, input, passwordBytes.Length);
        Array.Copy(this.ownerHash, 32, input, passwordBytes.Length, 8);
        Array.Copy(this.userHash, 0, input, passwordBytes.Length + 8, this.userHash.Length);
        SHA256 sha = SHA256.Create();
        sha.TransformFinalBlock(input, 0, input.Length);
        byte[] hash = sha.Hash;
        for (int index = 0; index < hash.Length; index++) {
            if (hash[index] != this.ownerHash[index]) return false;
        }
        return true;
    }

    /// <summary>
    /// Follows the same pattern as ComputeFileKeyR5, but it derives the AES key with ComputeHashR6
    /// and picks the owner branch when ownerPassword is non-empty, without verifying it first.
    /// </summary>
    private byte[] ComputeFileKeyR6(string ownerPassword, string userPassword) {
        byte[] key;
        if (ownerPassword != null && ownerPassword != "") {
            byte[] passwordBytes = this.GetPasswordBytes(ownerPassword);
            byte[] input = new byte[passwordBytes.Length + 56];
            Array.Copy(passwordBytes, input, passwordBytes.Length);
            Array.Copy(this.ownerHash, 40, input, passwordBytes.Length, 8);
            Array.Copy(this.userHash, 0, input, passwordBytes.Length + 8, this.userHash.Length);
            byte[] hash = this.ComputeHashR6(input, passwordBytes, this.userHash);
            byte[] intermediateKey = new byte[32];
            Array.Copy(hash, 0, intermediateKey, 0, 32);
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.Key = intermediateKey;
            cipher.IV = new byte[16];
            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.None;
            ICryptoTransform decryptor = cipher.CreateDecryptor();
            key = decryptor.TransformFinalBlock(this.userEncryptedKey, 0, this.userEncryptedKey.Length);
        }
        else {
            byte[] passwordBytes = this.GetPasswordBytes(userPassword);
            byte[] input = new byte[passwordBytes.Length + 8];
            Array.Copy(passwordBytes, input, passwordBytes.Length);
            Array.Copy(this.userHash, 40, input, passwordBytes.Length, 8);
            byte[] hash = this.ComputeHashR6(input, passwordBytes, null);
            byte[] intermediateKey = new byte[32];
            Array.Copy(hash, 0, intermediateKey, 0, 32);
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.Key = intermediateKey;
            cipher.IV = new byte[16];
            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.None;
            ICryptoTransform decryptor = cipher.CreateDecryptor();
            key = decryptor.TransformFinalBlock(this.ownerEncryptedKey, 0, this.ownerEncryptedKey.Length);
        }
        return key;
    }

    /// <summary>
    /// Starts from the SHA-256 of input. Each round encrypts 64 copies of password, hash and, when
    /// given, 48 bytes of userValue, using AES-128-CBC with the key in hash bytes 0 to 15 and the
    /// IV in bytes 16 to 31. The first 16 output bytes, read as an unsigned number mod 3, choose
    /// SHA-256, SHA-384 or SHA-512 for the next hash. A 64-multiple of the block length keeps the
    /// data aligned to 16 bytes, as PaddingMode.None requires.
    /// </summary>
    private byte[] ComputeHashR6(byte[] input, byte[] password, byte[] userValue) {
        string[] names = new string[] { "SHA-256", "SHA-384", "SHA-512" };
        SHA256 sha = SHA256.Create();
        byte[] firstHash = sha.ComputeHash(input);
        byte[] hash = firstHash;
        byte[] encrypted = null;
        // At least 64 rounds run, and the short-circuit keeps encrypted from being read while it
        // is still null. After that, the loop continues while the last encrypted byte exceeds
        // round minus 32. For example, at round 64 a last byte of 40 continues and 30 stops.
        for (int round = 0; round < 64 || (encrypted[encrypted.Length - 1] & 0xff) > (round - 32); round++) {
            byte[] repeated;
            if (userValue != null && userValue.Length >= 48) repeated = new byte[64 * (password.Length + hash.Length + 48)];
            else repeated = new byte[64 * (password.Length + hash.Length)];
            int position = 0;
            for (int copy = 0; copy < 64; copy++) {
                Array.Copy(password, 0, repeated, position, password.Length);
                position += password.Length;
                Array.Copy(hash, 0, repeated, position, hash.Length);
                position += hash.Length;
                if (userValue != null && userValue.Length >= 48) {
                    Array.Copy(userValue, 0, repeated, position, 48);
                    position += 48;
                }
            }
            byte[] key = new byte[16];
            byte[] iv = new byte[16];
            Array.Copy(hash, 0, key, 0, 16);
            Array.Copy(hash, 16, iv, 0, 16);
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.Key = key;
            cipher.IV = iv;
            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.None;
            ICryptoTransform encryptor = cipher.CreateEncryptor();
            encrypted = encryptor.TransformFinalBlock(repeated, 0, repeated.Length);
            byte[] head = new byte[16];
            Array.Copy(encrypted, 0, head, 0, 16);
            BigInteger number = new BigInteger(1, head);
            int index = number.Mod(new BigInteger("3")).IntValue;
            HashAlgorithm nextHash = HashAlgorithm.Create(names[index]);
            hash = nextHash.ComputeHash(encrypted);
        }
        // A SHA-384 or SHA-512 result is cut to its first 32 bytes.
        if (hash.Length > 32) {
            byte[] result = new byte[32];
            Array.Copy(hash, 0, result, 0, 32);
            return result;
        }
        else
            return hash;
    }

    /// <summary>
    /// Checks against the first 32 bytes of the user value, with the salt from bytes 32 to 39 and
    /// no user value mixed into the rounds.
    /// </summary>
    private bool CheckUserPasswordR6(string password) {
        byte[] passwordBytes = this.GetPasswordBytes(password);
        byte[] input = new byte[passwordBytes.Length + 8];
        Array.Copy(passwordBytes, input, passwordBytes.Length);
        Array.Copy(this.userHash, 32, input, passwordBytes.Length, 8);
        byte[] hash = this.ComputeHashR6(input, passwordBytes, null);
        for (int index = 0; index < hash.Length; index++) {
            if (hash[index] != this.userHash[index]) return false;
        }
        return true;
    }

    /// <summary>
    /// Mixes the full user value into both the input and every round of ComputeHashR6.
    /// </summary>
    private bool CheckOwnerPasswordR6(string password) {
        byte[] passwordBytes = this.GetPasswordBytes(password);
        byte[] input = new byte[passwordBytes.Length + 56];
        Array.Copy(passwordBytes, input, passwordBytes.Length);
        Array.Copy(this.ownerHash, 32, input, passwordBytes.Length, 8);
        Array.Copy(this.userHash, 0, input, passwordBytes.Length + 8, this.userHash.Length);
        byte[] hash = this.ComputeHashR6(input, passwordBytes, this.userHash);
        for (int index = 0; index < hash.Length; index++) {
            if (hash[index] != this.ownerHash[index]) return false;
        }
        return true;
    }

    /// <summary>
    /// Tries the longest padding suffix first: it finds the largest length whose last length bytes
    /// equal the first length bytes of the table, then returns 32 minus that length. For example, a
    /// 5-byte password followed by 27 table bytes returns 5. It returns 0 when no suffix matches.
    /// </summary>
    private int GetPasswordLength(byte[] padded) {
        int length = 32;
        while (length > 0) {
            byte[] tail = new byte[length];
            Array.Copy(padded, 32 - length, tail, 0, tail.Length);
            byte[] padding = new byte[length];
            Array.Copy(SecurityHandler.passwordPadding, 0, padding, 0, padding.Length);
            if (this.BytesEqual(tail, padding)) return 32 - length;
            length--;
        }
        return 0;
    }

    private bool BytesEqual(byte[] first, byte[] second) {
        if (first.Length != second.Length) return false;
        for (int index = 0; index < first.Length; index++) {
            if (first[index] != second[index]) return false;
        }
        return true;
    }

    /// <summary>
    /// A null random uses the system cryptographic generator. A non-null one, such as the seeded
    /// instance used for deterministic output, fills the buffer from its own sequence.
    /// </summary>
    private static void FillRandom(Random random, byte[] buffer) {
        if (random != null) {
            random.NextBytes(buffer);
            return;
        }
        using (RandomNumberGenerator generator = RandomNumberGenerator.Create()) {
            generator.GetBytes(buffer);
        }
    }

    /// <summary>
    /// Only the Standard filter is accepted. A missing Filter and an unsupported name throw
    /// different exceptions.
    /// </summary>
    private void ReadFilter(PdfDictionary2 dictionary) {
        PdfName2 filter = dictionary["Filter"] as PdfName2;
        if (filter == null) throw new Bytescout.PDF.PDFUndefinedEncryptorFilterException();
        if (filter.GetValue() != "Standard") throw new Bytescout.PDF.PDFUnsupportEncryptorException();
    }

    private void ReadVersion(PdfDictionary2 dictionary) {
        PdfNumber number = dictionary["V"] as PdfNumber;
        if (number != null) {
            int value = (int)number.GetValue();
            // Accepts V from 0 to 5 and throws for other values.
            if (value >= 0 && value <= 5) this.version = value;
            else throw new Bytescout.PDF.PDFUnsupportEncryptorException();
        }
        else this.revision = 0;
    }

    private void ReadLength(PdfDictionary2 dictionary) {
        PdfNumber number = dictionary["Length"] as PdfNumber;
        if (number != null) {
            int value = (int)number.GetValue();
            // Accepts 40 to 128 bits in steps of 8, or 256 for revisions 5 and 6, so ReadRevision
            // must run first. When Length is absent, it defaults to 40.
            if (value >= 40 && value <= 128 && value % 8 == 0 || value == 256 && (this.revision == 5 || this.revision == 6)) this.keyLength = value;
            else throw new Bytescout.PDF.PDFInvalidDocumentException();
        }
        else this.keyLength = 40;
    }

    private void ReadRevision(PdfDictionary2 dictionary) {
        PdfNumber number = dictionary["R"] as PdfNumber;
        if (number != null) {
            int value = (int)number.GetValue();
            // Accepts R from 2 to 6. A missing R throws.
            if (value >= 2 && value <= 6) this.revision = value;
            if (this.revision > 6) throw new Bytescout.PDF.PDFUnsupportEncryptorException();
        }
        else throw new Bytescout.PDF.PDFException();
    }

    private void ReadOwnerHash(PdfDictionary2 dictionary) {
        this.ownerHash = this.ReadHashString("O", dictionary);
    }

    private void ReadUserHash(PdfDictionary2 dictionary) {
        this.userHash = this.ReadHashString("U", dictionary);
    }

    /// <summary>
    /// Revisions below 5 require exactly 32 bytes. Later revisions require at least 48 and keep
    /// only the first 48, which hold the hash and the two salts.
    /// </summary>
    private byte[] ReadHashString(string key, PdfDictionary2 dictionary) {
        PdfString entry = dictionary[key] as PdfString;
        if (entry == null) throw new Bytescout.PDF.PDFException();
        byte[] value = entry.GetBytes();
        if (this.revision < 5) {
            if (value.Length != 32) throw new Bytescout.PDF.PDFException();
        }
        else {
            if (value.Length < 48) throw new Bytescout.PDF.PDFException();
            if (value.Length > 48) {
                byte[] trimmed = new byte[48];
                Array.Copy(value, 0, trimmed, 0, trimmed.Length);
                return trimmed;
            }
        }
        return value;
    }

    private void ReadPermissions(PdfDictionary2 dictionary) {
        PdfNumber number = dictionary["P"] as PdfNumber;
        if (number == null) throw new Bytescout.PDF.PDFException();
        // The value is kept as a signed int, and its bits are serialized little-endian by
        // ComputeKeyFromPassword and CreatePerms.
        this.permissions = (int)number.GetValue();
    }

    private void ReadEncryptMetadata(PdfDictionary2 dictionary) {
        PdfBoolean flag = dictionary["EncryptMetadata"] as PdfBoolean;
        // An absent EncryptMetadata defaults to true.
        if (flag == null) this.encryptMetadata = true;
        else this.encryptMetadata = flag.GetValue();
    }

    /// <summary>
    /// A missing StmF or StrF means that kind of data is left unencrypted. Each named filter is
    /// looked up in the CF dictionary.
    /// </summary>
    private void ReadCryptFilters(PdfDictionary2 dictionary) {
        PdfName2 streamFilter = dictionary["StmF"] as PdfName2;
        PdfName2 stringFilter = dictionary["StrF"] as PdfName2;
        if (streamFilter != null) this.ReadCryptFilterMethod(dictionary["CF"] as PdfDictionary2, streamFilter.GetValue(), out this.streamMode);
        else this.streamMode = ReadMode.None;
        if (stringFilter == null) this.stringMode = ReadMode.None;
        else this.ReadCryptFilterMethod(dictionary["CF"] as PdfDictionary2, stringFilter.GetValue(), out this.stringMode);
    }

    /// <summary>
    /// Maps CFM V2 to RC4, and AESV2 and AESV3 to their AES modes. A missing CF dictionary, filter
    /// entry or CFM name, or any other name, gives None.
    /// </summary>
    private void ReadCryptFilterMethod(PdfDictionary2 filters, string name, out ReadMode mode) {
        mode = ReadMode.None;
        if (filters != null) {
            PdfDictionary2 filter = filters[name] as PdfDictionary2;
            if (filter == null) return;
            PdfName2 method = filter["CFM"] as PdfName2;
            if (method == null) return;
            string methodName = method.GetValue();
            if (methodName == "V2")
                mode = ReadMode.RC4;
            else if (methodName == "AESV2")
                mode = ReadMode.AESV2;
            else if (methodName == "AESV3")
                mode = ReadMode.AESV3;
            else mode = ReadMode.None;
        }
    }

    /// <summary>
    /// Uses only the first element of the ID array. A missing array or a non-string first element
    /// counts as a missing ID.
    /// </summary>
    private void ReadDocumentId(PdfArray ids) {
        if (ids != null) {
            PdfString first = ids[0] as PdfString;
            if (first == null) {
                this.documentId = new byte[16];
                this.documentIdMissing = true;
            }
            else {
                this.documentId = first.GetBytes();
                this.documentIdMissing = false;
            }
        }
        else {
            this.documentId = new byte[16];
            this.documentIdMissing = true;
        }
    }

    /// <summary>
    /// The length argument is used only when the cipher is first created. SetKey rekeys the
    /// existing instance afterwards.
    /// </summary>
    private Rc4Cipher GetRc4(byte[] key, int length) {
        if (this.rc4 == null) this.rc4 = new Rc4Cipher(key, length);
        else this.rc4.SetKey(key);
        return this.rc4;
    }

    private RijndaelCipher GetAes(byte[] key) {
        if (this.aes == null) this.aes = new RijndaelCipher(key);
        else this.aes.SetKey(key);
        return this.aes;
    }

    /// <summary>
    /// ToggleState.On selects the stream mode, and every other state selects the string mode.
    /// </summary>
    private ReadMode GetMode(ToggleState state) {
        if (state == ToggleState.On)
            return this.streamMode;
        else
            return this.stringMode;
    }

    /// <summary>
    /// The wrapped keys must be exactly 32 bytes, which is two AES blocks, because they are
    /// decrypted with no padding.
    /// </summary>
    private void ReadUserEncryptedKey(PdfDictionary2 dictionary) {
        PdfString entry = dictionary["UE"] as PdfString;
        if (entry == null || entry.GetBytes().Length != 32) throw new Bytescout.PDF.PDFException();
        this.userEncryptedKey = entry.GetBytes();
    }

    private void ReadOwnerEncryptedKey(PdfDictionary2 dictionary) {
        PdfString entry = dictionary["OE"] as PdfString;
        if (entry == null || entry.GetBytes().Length != 32) throw new Bytescout.PDF.PDFException();
        this.ownerEncryptedKey = entry.GetBytes();
    }

    /// <summary>
    /// Perms must be exactly 16 bytes, which is one AES block.
    /// </summary>
    private void ReadPerms(PdfDictionary2 dictionary) {
        PdfString entry = dictionary["Perms"] as PdfString;
        if (entry == null || entry.GetBytes().Length != 16) throw new Bytescout.PDF.PDFException();
        this.perms = entry.GetBytes();
    }
}
