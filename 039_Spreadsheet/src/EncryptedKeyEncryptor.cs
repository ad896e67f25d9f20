/*
 * Reads and writes the password key encryptor element, which sits inside the key-data list handled
 * by AgileEncryptionInfo and uses the password encryptor URI as its XML namespace.
 * ReadKeyEncryptor fills a fresh KeyDerivationSettings and EncryptedKeyEncryptor through the
 * EncryptedValuesReader callback, checks the salt length and moves the reader past the element.
 * WriteKeyEncryptor emits the same attributes. Both sides use the same pairing of fields and
 * attributes, so values that are written are read back unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

/// <summary>
/// Carries the decoded verifier input, verifier hash, encrypted key and salt as raw bytes; the
/// properties store the arrays by reference with no checks.
/// </summary>
internal class EncryptedKeyEncryptor
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] encryptedVerifierHashInput;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] encryptedVerifierHashValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] encryptedKeyValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] saltValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] extraData;

    /// <summary>
    /// Serves both as the uri value AgileEncryptionInfo matches to choose this parser and as the
    /// XML namespace of the encryptedKey element.
    /// </summary>
    private static string passwordKeyEncryptorUri = StringTable3.GetString("", 61083);

    public static string PasswordKeyEncryptorUri
    {
        get
        {
            return EncryptedKeyEncryptor.passwordKeyEncryptorUri;
        }
    }
    public byte[] EncryptedVerifierHashInput
    {
        get
        {
            return this.encryptedVerifierHashInput;
        }
        set
        {
            this.encryptedVerifierHashInput = value;
        }
    }
    public byte[] EncryptedVerifierHashValue
    {
        get
        {
            return this.encryptedVerifierHashValue;
        }
        set
        {
            this.encryptedVerifierHashValue = value;
        }
    }
    public byte[] EncryptedKeyValue
    {
        get
        {
            return this.encryptedKeyValue;
        }
        set
        {
            this.encryptedKeyValue = value;
        }
    }
    public byte[] SaltValue
    {
        get
        {
            return this.saltValue;
        }
        set
        {
            this.saltValue = value;
        }
    }
    public byte[] ExtraData
    {
        get
        {
            return this.extraData;
        }
        set
        {
            this.extraData = value;
        }
    }
    /// <summary>
    /// Expects the reader at the start of the encryptedKey element; the caller's loop resumes after
    /// this returns. Cipher and Hash are created before parsing because the callback assigns into
    /// them.
    /// </summary>
    internal static EncryptedKeyEncryptor ReadKeyEncryptor(XmlTextReader reader, out KeyDerivationSettings settings)
    {
        EncryptedValuesReader values = new EncryptedValuesReader();
        values.EncryptedValues = new EncryptedKeyEncryptor();
        values.PasswordSettings = new KeyDerivationSettings();
        values.PasswordSettings.Cipher = new CipherSettings();
        values.PasswordSettings.Hash = new HashSettings();
        CryptoHelpers.aadb(reader, EncryptedKeyEncryptor.passwordKeyEncryptorUri, "encryptedKey");
        // The count 12 equals the number of tokens ReadPasswordAttribute accepts.
        CryptoHelpers.aadd(reader, 12, new CryptoHelpers.TokenHandler(values.ReadPasswordAttribute));
        // saltSize, stored in Iterations, must equal the decoded salt's byte count; for example,
        // saltSize 16 needs a 16-byte salt, and any mismatch raises InvalidDataException.
        if (values.PasswordSettings.Iterations != values.EncryptedValues.SaltValue.Length)
        {
            throw new InvalidDataException(StringTable3.GetString("", 62266));
        }
        // A start tag with content gets one more advance than a self-closing one, so in both forms
        // the reader ends past the element.
        if (!reader.IsEmptyElement)
        {
            CryptoHelpers.aada(reader);
        }
        CryptoHelpers.aada(reader);
        settings = values.PasswordSettings;
        return values.EncryptedValues;
    }
    /// <summary>
    /// Writes every attribute, including four Base64 byte arrays; Convert.ToBase64String throws
    /// ArgumentNullException when any of them is null. Block and hash sizes are written in bytes,
    /// so a 512-bit hash becomes hashSize 64, while keyBits stays in bits.
    /// </summary>
    public static void WriteKeyEncryptor(XmlTextWriter writer, KeyDerivationSettings settings, EncryptedKeyEncryptor encryptor)
    {
        writer.WriteStartElement("encryptedKey", EncryptedKeyEncryptor.passwordKeyEncryptorUri);
        // spinCount is taken from SaltLength and saltSize from Iterations, the same pairing
        // ReadPasswordAttribute uses when reading them back.
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.spinCount.ToString(), settings.SaltLength.ToString());
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.saltSize.ToString(), settings.Iterations.ToString());
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.blockSize.ToString(), (settings.Cipher.BlockSize / 8).ToString());
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.keyBits.ToString(), settings.Cipher.KeySize.ToString());
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.cipherAlgorithm.ToString(), settings.Cipher.Name);
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.cipherChaining.ToString(), settings.Cipher.Mode);
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.hashAlgorithm.ToString(), settings.Hash.Name);
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.hashSize.ToString(), (settings.Hash.HashSize / 8).ToString());
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.saltValue.ToString(), Convert.ToBase64String(encryptor.SaltValue));
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.encryptedVerifierHashInput.ToString(), Convert.ToBase64String(encryptor.EncryptedVerifierHashInput));
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.encryptedVerifierHashValue.ToString(), Convert.ToBase64String(encryptor.EncryptedVerifierHashValue));
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.encryptedKeyValue.ToString(), Convert.ToBase64String(encryptor.EncryptedKeyValue));
        writer.WriteEndElement();
    }

    /// <summary>
    /// Callback target for ReadKeyEncryptor; it splits attributes between the derivation settings
    /// and the encrypted values.
    /// </summary>
    private sealed class EncryptedValuesReader
    {
        public KeyDerivationSettings PasswordSettings;
        public EncryptedKeyEncryptor EncryptedValues;

        /// <summary>
        /// Returns true for each of the twelve recognized tokens and false for any other. Numbers
        /// go through int.Parse and byte arrays through Convert.FromBase64String, both of which
        /// throw FormatException on malformed text. blockSize and hashSize are multiplied by 8, so
        /// blockSize 16 is stored as 128 bits.
        /// </summary>
        internal bool ReadPasswordAttribute(Microsoft.Office.Crypto.Agile.NameToken token, string value)
        {
            switch (token)
            {
                case Microsoft.Office.Crypto.Agile.NameToken.spinCount:
                    this.PasswordSettings.SaltLength = int.Parse(value);
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.saltSize:
                    this.PasswordSettings.Iterations = int.Parse(value);
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.blockSize:
                    this.PasswordSettings.Cipher.BlockSize = int.Parse(value) * 8;
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.keyBits:
                    this.PasswordSettings.Cipher.KeySize = int.Parse(value);
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.hashSize:
                    this.PasswordSettings.Hash.HashSize = int.Parse(value) * 8;
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.cipherAlgorithm:
                    this.PasswordSettings.Cipher.Name = value;
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.cipherChaining:
                    this.PasswordSettings.Cipher.Mode = value;
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.hashAlgorithm:
                    this.PasswordSettings.Hash.Name = value;
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.saltValue:
                    this.EncryptedValues.SaltValue = Convert.FromBase64String(value);
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.encryptedVerifierHashInput:
                    this.EncryptedValues.EncryptedVerifierHashInput = Convert.FromBase64String(value);
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.encryptedVerifierHashValue:
                    this.EncryptedValues.EncryptedVerifierHashValue = Convert.FromBase64String(value);
                    break;

                case Microsoft.Office.Crypto.Agile.NameToken.encryptedKeyValue:
                    this.EncryptedValues.EncryptedKeyValue = Convert.FromBase64String(value);
                    break;

                default:
                    {
                        return false;
                    }
            }
            return true;
        }
    }
}
