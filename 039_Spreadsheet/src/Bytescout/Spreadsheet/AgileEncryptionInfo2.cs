/*
 * Reads and writes encryption-info records in two layouts, chosen by the version pair in the first
 * four bytes. When both halves are 4, the record holds XML text: the stream constructor parses it
 * into a header and a verifier, and Serialize can write matching XML back out. Any other version
 * is read as a binary header and verifier at fixed offsets. The second constructor works the other
 * way, packing given header and verifier objects into a fresh binary byte array. The inherited
 * rawData buffer backs InfoSize and is what Serialize returns whenever it is set.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using Bytescout.MSCompoundFile;
namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Shares the inherited rawData buffer between parsing and writing, so the layout written by
    /// the second constructor must match the offsets the first constructor reads.
    /// </summary>
    internal class AgileEncryptionInfo2 : EncryptionInfo
    {
        private UShortPair version;
        private PackedFlags flags;
        private EncryptionHeader header;
        private EncryptionVerifier verifier;
        /// <summary>
        /// Set true only on the XML path of the stream constructor; the binary path leaves it at
        /// its default false, and the building constructor sets it false explicitly.
        /// </summary>
        private bool isAgile;
        /// <summary>
        /// Expects rawData to hold the record once the base constructor returns: version halves in
        /// bytes 0–3 and packed flags in bytes 4–7.
        /// </summary>
        public AgileEncryptionInfo2(Stream stream, EncryptionContext context, uint position, uint length, uint infoSize) : base(stream, context, position, length)
        {
            version = new UShortPair(rawData, 0); flags = new PackedFlags(BitConverter.ToUInt32(rawData, 4));
            // Any pair other than 4.4 takes the binary path: the header starts at offset 12 and
            // the verifier directly after it, at 12 plus the size stored at offset 8.
            if (version.low != 4 || version.high != 4)
            {
                header = new EncryptionHeader(rawData, 12); verifier = new EncryptionVerifier(rawData, (int)(12 + this.InfoSize), header.ProviderType); return;
            }
            // The XML text starts at offset 8 and runs infoSize − 8 bytes, so an infoSize of 1000
            // decodes 992 ASCII bytes. A null XmlResolver stops the parser from fetching external
            // resources. Two namespace prefixes are registered so the XPath queries can match
            // prefixed elements. A missing node or one with no attributes throws a protection
            // exception. A missing named attribute yields a null from the collection and fails on
            // InnerText, and malformed Base64 or number text throws from the conversion calls.
            header = new EncryptionHeader(StringTable3.Get("", 60128)); verifier = new EncryptionVerifier(ProtectionKind.Aes); isAgile = true; string xml = Encoding.ASCII.GetString(rawData, 8, (int)infoSize - 8); XmlDocument document = new XmlDocument(); document.XmlResolver = null; document.LoadXml(xml); XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable); namespaces.AddNamespace(StringTable3.Get("", 63123), StringTable3.Get("", 59100)); namespaces.AddNamespace(StringTable3.Get("", 58609), StringTable3.Get("", 58497)); XmlNode node = document.DocumentElement.SelectSingleNode(StringTable3.Get("", 62680), namespaces); if (node == null || node.Attributes.Count == 0) throw new SpreadsheetProtectionException(StringTable3.Get("", 63513)); header.KeySalt = Convert.FromBase64String(node.Attributes[StringTable3.Get("", 62083)].InnerText); header.SaltSize = int.Parse(node.Attributes[StringTable3.Get("", 61312)].InnerText); node = document.DocumentElement.SelectSingleNode(StringTable3.Get("", 62978), namespaces); if (node == null || node.Attributes.Count == 0) throw new SpreadsheetProtectionException(StringTable3.Get("", 63513)); XmlAttributeCollection attributes = node.Attributes; header.KeySize = uint.Parse(attributes[StringTable3.Get("", 58685)].InnerText);
            string chaining = attributes[StringTable3.Get("", 60612)].InnerText;
            // Only two chaining strings are accepted, mapping to CBC and CFB; any other value
            // aborts the load.
            if (chaining == StringTable3.Get("", 57790)) header.ChainingMode = CipherMode.CBC;
            else if (chaining == StringTable3.Get("", 61011)) header.ChainingMode = CipherMode.CFB;
            else throw new SpreadsheetProtectionException(StringTable3.Get("", 60093));
            string cipherAlgorithm = attributes[StringTable3.Get("", 61800)].InnerText;
            // Exactly one cipher string is accepted, so the provider type can then be fixed to
            // AES.
            if (cipherAlgorithm != StringTable3.Get("", 58326)) throw new SpreadsheetProtectionException(StringTable3.Get("", 60093));
            header.ProviderType = ProtectionKind.Aes;
            string keyBits = attributes[StringTable3.Get("", 58685)].InnerText;
            // The key-size text must equal one of three table strings, which select AES128, AES192
            // or AES256; anything else throws.
            if (keyBits == StringTable3.Get("", 59328)) header.Algorithm = AlgorithmID.AES128;
            else if (keyBits == StringTable3.Get("", 59551)) header.Algorithm = AlgorithmID.AES192;
            else if (keyBits == StringTable3.Get("", 59848)) header.Algorithm = AlgorithmID.AES256;
            else throw new SpreadsheetProtectionException(StringTable3.Get("", 60093));
            string hashAlgorithm = attributes[StringTable3.Get("", 61355)].InnerText;
            // Three hash names are recognised, mapping to SHA1, SHA256 and SHA512; anything else
            // throws.
            if (hashAlgorithm == StringTable3.Get("", 58858)) header.HashAlgorithm = HashAlgorithmID.SHA1;
            else if (hashAlgorithm == StringTable3.Get("", 57475)) header.HashAlgorithm = HashAlgorithmID.SHA256;
            else if (hashAlgorithm == StringTable3.Get("", 60224)) header.HashAlgorithm = HashAlgorithmID.SHA512;
            else throw new SpreadsheetProtectionException(StringTable3.Get("", 60093));
            // These values come from the second node's attributes, so the verifier's salt size and
            // salt can differ from the header's, which were read from the first node.
            verifier.SaltSize = int.Parse(attributes[StringTable3.Get("", 61312)].InnerText); verifier.SpinCount = uint.Parse(attributes[StringTable3.Get("", 60023)].InnerText); verifier.BlockSize = uint.Parse(attributes[StringTable3.Get("", 61387)].InnerText); verifier.HashSize = uint.Parse(attributes[StringTable3.Get("", 59815)].InnerText); verifier.Salt = Convert.FromBase64String(attributes[StringTable3.Get("", 62083)].InnerText); verifier.EncryptedVerifierHash = Convert.FromBase64String(attributes[StringTable3.Get("", 59849)].InnerText); verifier.EncryptedVerifier = Convert.FromBase64String(attributes[StringTable3.Get("", 58398)].InnerText);
            verifier.EncryptedKeyValue = Convert.FromBase64String(attributes[StringTable3.Get("", 60156)].InnerText);
        }
        /// <summary>
        /// Builds the binary layout: 12 bytes of version, flags and header size, then the header,
        /// then the verifier.
        /// </summary>
        public AgileEncryptionInfo2(UShortPair version, PackedFlags flags, EncryptionHeader header, EncryptionVerifier verifier)
        {
            // The header takes 32 fixed bytes, two bytes per CspName character and two more; the
            // verifier takes 60 bytes for RC4 and 72 otherwise. For example, a 10-character
            // CspName gives 32 + 20 + 2 = 54 header bytes, and with AES the total is 12 + 54 + 72
            // = 138. The header size written at offset 8 is what InfoSize later reports.
            isAgile = false; this.version = version; this.flags = flags; this.header = header; this.verifier = verifier; int headerSize = 32 + this.header.CspName.Length * 2 + 2; int verifierSize = (this.header.ProviderType == ProtectionKind.Rc4) ? 60 : 72; int size = 12 + headerSize + verifierSize; rawData = new byte[size]; BitConverter.GetBytes(this.version.low).CopyTo(this.rawData, 0); BitConverter.GetBytes(this.version.high).CopyTo(this.rawData, 2); BitConverter.GetBytes(this.flags.PackedValue).CopyTo(this.rawData, 4); BitConverter.GetBytes((uint)headerSize).CopyTo(this.rawData, 8); Buffer.BlockCopy(this.header.RawData, this.header.RawOffset, this.rawData, 12, headerSize);
            // Copies the verifier bytes straight after the header, at offset 12 + headerSize, to
            // match where the stream constructor's binary path reads them.
            Buffer.BlockCopy(this.verifier.RawData, this.verifier.RawOffset, this.rawData, 12 + headerSize, verifierSize);
        }
        public bool IsAgile
        {
            get
            {
                return isAgile;
            }
        }
        public UShortPair Version
        {
            get
            {
                return version;
            }
        }
        public PackedFlags Flags
        {
            get
            {
                return flags;
            }
        }
        /// <summary>
        /// Reads offset 8 of rawData on every call rather than caching it; in the binary layout
        /// this is the header size.
        /// </summary>
        public uint InfoSize
        {
            get
            {
                return BitConverter.ToUInt32(rawData, 8);
            }
        }
        public EncryptionHeader PasswordKeyEncryptorInfo
        {
            get
            {
                return header;
            }
        }
        public EncryptionVerifier KeyDataSettings
        {
            get
            {
                return verifier;
            }
        }
        /// <summary>
        /// A 4.4 record returns its existing rawData when set and builds XML only when rawData is
        /// null. Other versions defer to the base serializer.
        /// </summary>
        public override byte[] Serialize()
        {
            if (version.low == 4 && version.high == 4)
            {
                // The first child element carries the header-side values: block size, the header's
                // salt size, key size and hash size, followed by two fixed attribute pairs.
                if (rawData != null) return rawData; StringWriter stringWriter = new StringWriter(); XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter); xmlWriter.WriteStartDocument(true); xmlWriter.WriteStartElement(StringTable3.Get("", 61088)); xmlWriter.WriteAttributeString(StringTable3.Get("", 62195), StringTable3.Get("", 63349)); xmlWriter.WriteAttributeString(StringTable3.Get("", 62195), StringTable3.Get("", 63426), null, StringTable3.Get("", 58783)); xmlWriter.WriteAttributeString(StringTable3.Get("", 62195), StringTable3.Get("", 59030), null, StringTable3.Get("", 62947)); xmlWriter.WriteStartElement(StringTable3.Get("", 62005)); xmlWriter.WriteAttributeString(StringTable3.Get("", 57417), this.verifier.BlockSize.ToString()); xmlWriter.WriteAttributeString(StringTable3.Get("", 58319), this.header.SaltSize.ToString()); xmlWriter.WriteAttributeString(StringTable3.Get("", 62626), this.header.KeySize.ToString()); xmlWriter.WriteAttributeString(StringTable3.Get("", 62585), this.verifier.HashSize.ToString()); xmlWriter.WriteAttributeString(StringTable3.Get("", 63686), StringTable3.Get("", 62675)); xmlWriter.WriteAttributeString(StringTable3.Get("", 63542), StringTable3.Get("", 59683)); switch (this.header.HashAlgorithm)
                {
                    // Only SHA256 and SHA512 have their own names here; SHA1 and any other value
                    // fall to the default string.
                    case HashAlgorithmID.SHA256: xmlWriter.WriteAttributeString(StringTable3.Get("", 60513), StringTable3.Get("", 61743)); break; case HashAlgorithmID.SHA512: xmlWriter.WriteAttributeString(StringTable3.Get("", 60513), StringTable3.Get("", 57729)); break; default: xmlWriter.WriteAttributeString(StringTable3.Get("", 60513), StringTable3.Get("", 58860)); break;
                }
                xmlWriter.WriteAttributeString(StringTable3.Get("", 63679), Convert.ToBase64String(this.header.KeySalt)); xmlWriter.WriteEndElement();
                // Opens three nested elements under the root for the verifier-side values; this
                // time the salt size comes from the verifier, not the header.
                xmlWriter.WriteStartElement(StringTable3.Get("", 60769)); xmlWriter.WriteStartElement(StringTable3.Get("", 63565)); xmlWriter.WriteAttributeString(StringTable3.Get("", 61923), StringTable3.Get("", 58783)); xmlWriter.WriteStartElement(StringTable3.Get("", 58355)); xmlWriter.WriteAttributeString(StringTable3.Get("", 59846), this.verifier.SpinCount.ToString()); xmlWriter.WriteAttributeString(StringTable3.Get("", 57417), this.verifier.BlockSize.ToString()); xmlWriter.WriteAttributeString(StringTable3.Get("", 58319), this.verifier.SaltSize.ToString()); xmlWriter.WriteAttributeString(StringTable3.Get("", 62626), this.header.KeySize.ToString()); xmlWriter.WriteAttributeString(StringTable3.Get("", 63686), StringTable3.Get("", 62675)); xmlWriter.WriteAttributeString(StringTable3.Get("", 63542), StringTable3.Get("", 59683)); switch (this.header.HashAlgorithm)
                {
                    // Uses the same hash-name choice as the first element, so both elements always
                    // name the same algorithm.
                    case HashAlgorithmID.SHA256: xmlWriter.WriteAttributeString(StringTable3.Get("", 60513), StringTable3.Get("", 61743)); break; case HashAlgorithmID.SHA512: xmlWriter.WriteAttributeString(StringTable3.Get("", 60513), StringTable3.Get("", 57729)); break; default: xmlWriter.WriteAttributeString(StringTable3.Get("", 60513), StringTable3.Get("", 58860)); break;
                }
                // The four end calls close the three nested elements and then the root. The
                // finished string is encoded as ASCII, which matches how the stream constructor
                // decodes it.
                xmlWriter.WriteAttributeString(StringTable3.Get("", 63679), Convert.ToBase64String(this.verifier.Salt)); xmlWriter.WriteAttributeString(StringTable3.Get("", 59771), Convert.ToBase64String(this.verifier.EncryptedVerifier)); xmlWriter.WriteAttributeString(StringTable3.Get("", 62742), Convert.ToBase64String(this.verifier.EncryptedVerifierHash)); xmlWriter.WriteAttributeString(StringTable3.Get("", 63520), Convert.ToBase64String(this.verifier.EncryptedKeyValue)); xmlWriter.WriteEndElement(); xmlWriter.WriteEndElement(); xmlWriter.WriteEndElement(); xmlWriter.WriteEndElement(); byte[] bytes = Encoding.ASCII.GetBytes(stringWriter.ToString()); return bytes;
            }
            // Leaves non-4.4 versions to the base class.
            return base.Serialize();
        }
    }
}
