/*
 * Reads and writes the XML description of an agile-encryption header. The XML is preceded by two
 * values from the stream that must both be 4 and by a third value. Reading fills a fresh
 * EncryptionOptions with cipher, hash and salt settings. It also fills a fresh AgileEncryptionInfo
 * with the salt, the HMAC key material and the password key encryptor, using small callback
 * objects that CryptoHelpers.aadd invokes with each attribute token. Writing emits the same prefix
 * and writes the settings back, converting block and hash sizes from bits to bytes, and both
 * directions hand the nested key encryptor to EncryptedKeyEncryptor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

/// <summary>
/// Holds the decoded salt, integrity key material and key encryptor; the properties are plain
/// pass-throughs with no validation, so null is accepted here and only surfaces later when the
/// arrays are Base64-encoded.
/// </summary>
internal class AgileEncryptionInfo
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] saltValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private KeyMaterial dataIntegrity;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EncryptedKeyEncryptor keyEncryptor;

    /// <summary>
    /// Namespace for every element read or written at this level, resolved once from the string
    /// table when the type initializes.
    /// </summary>
    private static string xmlNamespace = StringTable3.GetString("", 58709);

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

    public KeyMaterial DataIntegrity
    {
        get
        {
            return this.dataIntegrity;
        }
        set
        {
            this.dataIntegrity = value;
        }
    }

    public EncryptedKeyEncryptor KeyEncryptor
    {
        get
        {
            return this.keyEncryptor;
        }
        set
        {
            this.keyEncryptor = value;
        }
    }
    /// <summary>
    /// Same as ReadWithOptionalIntegrity with readIntegrity set to true, so an integrity element is
    /// expected after the key-data settings.
    /// </summary>
    public static AgileEncryptionInfo Read(Stream stream, out EncryptionOptions options)
    {
        return AgileEncryptionInfo.ReadWithOptionalIntegrity(stream, true, out options);
    }
    /// <summary>
    /// Validates the binary prefix before the rest of the stream reaches the XML parser;
    /// readIntegrity decides whether ReadXml consumes an integrity element.
    /// </summary>
    public static AgileEncryptionInfo ReadWithOptionalIntegrity(Stream stream, bool readIntegrity, out EncryptionOptions options)
    {
        int version = CryptoHelpers.aaci(stream);
        // Both leading values must be 4; anything else aborts with InvalidOperationException
        // before any XML is parsed.
        if (version != 4)
        {
            throw new InvalidOperationException("Unsupported format");
        }
        version = CryptoHelpers.aaci(stream);
        if (version != 4)
        {
            throw new InvalidOperationException("Unsupported format");
        }
        // The result is discarded; Write emits a matching value at this position with aacm.
        CryptoHelpers.aacj(stream);
        XmlTextReader reader = new XmlTextReader(stream);
        // A null resolver stops the parser from fetching DTDs or external entities that the
        // document references.
        reader.XmlResolver = null;
        try
        {
            return AgileEncryptionInfo.ReadXml(reader, readIntegrity, out options);
        }
        finally
        {
            // The reader is disposed even when parsing throws.
            if (reader != null)
            {
                reader.Dispose();
            }
        }
    }
    /// <summary>
    /// Parses in a fixed sequence: root, key-data settings, optional integrity element, then the
    /// list of key encryptors; reordering these calls changes which element each step expects.
    /// </summary>
    private static AgileEncryptionInfo ReadXml(XmlTextReader reader, bool readIntegrity, out EncryptionOptions options)
    {
        // The context owns the objects being filled so the attribute callbacks can write into
        // them; the nested Cipher, Hash and DataIntegrity objects are created up front because the
        // callbacks assign their fields directly.
        ReadContext context = new ReadContext();
        context.KeyData = new EncryptionOptions();
        context.KeyData.Cipher = new CipherSettings();
        context.KeyData.Hash = new HashSettings();
        context.EncryptionInfo = new AgileEncryptionInfo();
        context.EncryptionInfo.DataIntegrity = new KeyMaterial();
        CryptoHelpers.aadb(reader, xmlNamespace, "encryption");
        // The root's attributes go to a handler that claims none of them; its delegate is created
        // on first use and cached in a static field for later reads.
        CryptoHelpers.aadd(reader, 0, NullHandlers.NullAttributeHandler ?? (NullHandlers.NullAttributeHandler = new CryptoHelpers.TokenHandler(NullHandlers.Instance.IgnoreAttribute)));
        CryptoHelpers.aadb(reader, xmlNamespace, StringTable3.GetString("", 62035));
        // The count 8 equals the number of tokens ReadKeyDataAttribute accepts.
        CryptoHelpers.aadd(reader, 8, new CryptoHelpers.TokenHandler(context.ReadKeyDataAttribute));
        // The saltSize attribute is stored in Iterations, and the decoded salt must have exactly
        // that many bytes; for example, saltSize 16 requires a 16-byte salt, and any mismatch
        // raises InvalidDataException.
        if (context.KeyData.Iterations != context.EncryptionInfo.SaltValue.Length)
        {
            throw new InvalidDataException(StringTable3.GetString("", 63465));
        }
        CryptoHelpers.aadc(reader);
        // When false, no integrity element is consumed and DataIntegrity stays an empty
        // KeyMaterial rather than null, so WriteXml will still emit the integrity element for it.
        if (readIntegrity)
        {
            CryptoHelpers.aadb(reader, xmlNamespace, StringTable3.GetString("", 61211));
            // Two tokens are accepted, the HMAC key and the HMAC value, both Base64 text.
            CryptoHelpers.aadd(reader, 2, new CryptoHelpers.TokenHandler(context.ReadDataIntegrityAttribute));
            CryptoHelpers.aadc(reader);
        }
        CryptoHelpers.aadb(reader, xmlNamespace, "keyData");
        // Attributes on keyData are ignored through the cached handler that accepts none.
        CryptoHelpers.aadd(reader, 0, NullHandlers.NullElementHandler ?? (NullHandlers.NullElementHandler = new CryptoHelpers.TokenHandler(NullHandlers.Instance.IgnoreElement)));
        CryptoHelpers.aadb(reader, xmlNamespace, "dataIntegrity");
        // Each pass handles one child: its uri attribute picks the parser, and the loop ends when
        // the reader lands on an end element after the child.
        while (true)
        {
            UriCapture uriData = new UriCapture();
            uriData.Uri = string.Empty;
            CryptoHelpers.aadd(reader, 1, new CryptoHelpers.TokenHandler(uriData.CaptureUri));
            // A child without a uri attribute keeps the empty string set above and is rejected.
            if (uriData.Uri.Length == 0)
            {
                throw new InvalidDataException("uri");
            }
            // Only the password encryptor is parsed; if several children carry this URI, the last
            // one overwrites KeyEncryptor and KeyDerivation.
            if (uriData.Uri == EncryptedKeyEncryptor.PasswordKeyEncryptorUri)
            {
                KeyDerivationSettings settings;
                context.EncryptionInfo.KeyEncryptor = EncryptedKeyEncryptor.ReadKeyEncryptor(reader, out settings);
                context.KeyData.KeyDerivation = settings;
            }
            else
            {
                // Unknown encryptors are skipped by advancing until an end tag named dataIntegrity
                // in the namespace the reader reports at this point.
                string namespaceURI = reader.NamespaceURI;
                do
                {
                    CryptoHelpers.aada(reader);
                }
                while ((reader.NodeType != XmlNodeType.EndElement) || (reader.Name != "dataIntegrity") || (reader.NamespaceURI != namespaceURI));
            }
            CryptoHelpers.aada(reader);
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                break;
            }
        }
        // Moves past the end element that stopped the loop before the results are returned.
        CryptoHelpers.aada(reader);
        options = context.KeyData;
        return context.EncryptionInfo;
    }
    /// <summary>
    /// Writes the prefix that ReadWithOptionalIntegrity checks, two values of 4 followed by 0x40,
    /// then the XML body as UTF-8.
    /// </summary>
    public static void Write(Stream stream, EncryptionOptions options, AgileEncryptionInfo info)
    {
        CryptoHelpers.aacl(stream, 4);
        CryptoHelpers.aacl(stream, 4);
        CryptoHelpers.aacm(stream, 0x40);
        XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
        try
        {
            AgileEncryptionInfo.WriteXml(writer, options, info);
        }
        finally
        {
            if (writer != null)
            {
                writer.Dispose();
            }
        }
    }
    /// <summary>
    /// Emits the settings element, an optional integrity element and the key-data wrapper holding
    /// one password key encryptor. Sizes held in bits are written in bytes, so a 128-bit block
    /// becomes blockSize 16 and a 160-bit hash becomes hashSize 20, while keyBits stays in bits.
    /// </summary>
    public static void WriteXml(XmlTextWriter writer, EncryptionOptions options, AgileEncryptionInfo info)
    {
        writer.WriteStartDocument();
        writer.WriteStartElement("encryption", xmlNamespace);
        writer.WriteStartElement("keyEncryptor", xmlNamespace);
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.blockSize.ToString(), (options.Cipher.BlockSize / 8).ToString());
        // saltSize carries Iterations, the same field ReadKeyDataAttribute stores it in, so a
        // round trip preserves the value.
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.saltSize.ToString(), options.Iterations.ToString());
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.keyBits.ToString(), options.Cipher.KeySize.ToString());
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.hashSize.ToString(), (options.Hash.HashSize / 8).ToString());
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.cipherAlgorithm.ToString(), options.Cipher.Name);
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.cipherChaining.ToString(), options.Cipher.Mode);
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.hashAlgorithm.ToString(), options.Hash.Name);
        // Convert.ToBase64String throws ArgumentNullException if SaltValue is null.
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.saltValue.ToString(), Convert.ToBase64String(info.SaltValue));
        writer.WriteEndElement();
        // A null DataIntegrity omits the element; ReadXml always creates one, so info returned by
        // a read always writes it.
        if (info.DataIntegrity != null)
        {
            writer.WriteStartElement("encryptedHmacKey", xmlNamespace);
            writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.encryptedHmacKey.ToString(), Convert.ToBase64String(info.DataIntegrity.Key));
            writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.encryptedHmacValue.ToString(), Convert.ToBase64String(info.DataIntegrity.Iv));
            writer.WriteEndElement();
        }
        writer.WriteStartElement("keyData", xmlNamespace);
        writer.WriteStartElement("dataIntegrity", xmlNamespace);
        // Only the password encryptor URI is written, so exactly one encryptor entry is produced.
        writer.WriteAttributeString(Microsoft.Office.Crypto.Agile.NameToken.uri.ToString(), EncryptedKeyEncryptor.PasswordKeyEncryptorUri);
        EncryptedKeyEncryptor.WriteKeyEncryptor(writer, options.KeyDerivation, info.KeyEncryptor);
        // Closes dataIntegrity, keyData and encryption, innermost first.
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndDocument();
        // Flushing pushes buffered XML into the stream before the caller disposes the writer.
        writer.Flush();
    }

    /// <summary>
    /// Gives the attribute callbacks access to the objects ReadXml is building; each handler
    /// returns true for a token it consumed and false otherwise.
    /// </summary>
    private sealed class ReadContext
    {
        public EncryptionOptions KeyData;
        public AgileEncryptionInfo EncryptionInfo;

        /// <summary>
        /// Sizes arrive in bytes and are stored in bits, so blockSize 16 becomes 128. int.Parse and
        /// Convert.FromBase64String throw FormatException on malformed text.
        /// </summary>
        internal bool ReadKeyDataAttribute(Microsoft.Office.Crypto.Agile.NameToken token, string value)
        {
            switch (token)
            {
                case Microsoft.Office.Crypto.Agile.NameToken.blockSize:
                    this.KeyData.Cipher.BlockSize = int.Parse(value) * 8;
                    return true;
                case Microsoft.Office.Crypto.Agile.NameToken.keyBits:
                    this.KeyData.Cipher.KeySize = int.Parse(value);
                    return true;
                case Microsoft.Office.Crypto.Agile.NameToken.hashSize:
                    this.KeyData.Hash.HashSize = int.Parse(value) * 8;
                    return true;
                case Microsoft.Office.Crypto.Agile.NameToken.cipherAlgorithm:
                    this.KeyData.Cipher.Name = value;
                    return true;
                case Microsoft.Office.Crypto.Agile.NameToken.cipherChaining:
                    this.KeyData.Cipher.Mode = value;
                    return true;
                case Microsoft.Office.Crypto.Agile.NameToken.hashAlgorithm:
                    this.KeyData.Hash.Name = value;
                    return true;
                case Microsoft.Office.Crypto.Agile.NameToken.saltSize:
                    this.KeyData.Iterations = int.Parse(value);
                    return true;
                case Microsoft.Office.Crypto.Agile.NameToken.saltValue:
                    this.EncryptionInfo.SaltValue = Convert.FromBase64String(value);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Both values are Base64 and land in the KeyMaterial that ReadXml created before parsing.
        /// </summary>
        internal bool ReadDataIntegrityAttribute(Microsoft.Office.Crypto.Agile.NameToken token, string value)
        {
            switch (token)
            {
                case Microsoft.Office.Crypto.Agile.NameToken.encryptedHmacKey:
                    this.EncryptionInfo.DataIntegrity.Key = Convert.FromBase64String(value);
                    return true;
                case Microsoft.Office.Crypto.Agile.NameToken.encryptedHmacValue:
                    this.EncryptionInfo.DataIntegrity.Iv = Convert.FromBase64String(value);
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Collects the uri attribute of one encryptor child so ReadXml can choose how to parse it;
    /// every other token is refused.
    /// </summary>
    private sealed class UriCapture
    {
        public string Uri;

        internal bool CaptureUri(Microsoft.Office.Crypto.Agile.NameToken token, string value)
        {
            if (token == Microsoft.Office.Crypto.Agile.NameToken.uri)
            {
                this.Uri = value;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Cached do-nothing handlers shared by all reads; both methods refuse every token they are
    /// given.
    /// </summary>
    [Serializable]
    private sealed class NullHandlers
    {
        public static CryptoHelpers.TokenHandler NullAttributeHandler;
        public static CryptoHelpers.TokenHandler NullElementHandler;
        public static readonly NullHandlers Instance = new NullHandlers();

        internal bool IgnoreAttribute(Microsoft.Office.Crypto.Agile.NameToken token, string value)
        {
            return false;
        }

        internal bool IgnoreElement(Microsoft.Office.Crypto.Agile.NameToken token, string value)
        {
            return false;
        }
    }
}
