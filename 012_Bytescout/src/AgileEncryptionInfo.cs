/*
 * Parses and builds the encryption-info stream of a password-protected package. The stream
 * constructor reads bytes that the base block-chain stream has cached. It either maps a binary key
 * header and verifier onto those bytes in place or, for version 4.4, parses an XML descriptor and
 * copies its values into fresh AgileKeyData and PasswordKeyEncryptor buffers. The second
 * constructor works the other way: it serializes a given header and encryptor into cachedData so
 * the object can be written out as a stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Bytescout.MSCompoundFile;
using Bytescout.Spreadsheet;

internal class AgileEncryptionInfo : BlockChainStream
{
	public AgileEncryptionInfo(Stream stream, IAllocationTable provider, uint blockSize, uint startBlock, uint streamSize) : base(stream, provider, blockSize, startBlock)
	{
		version = new UShortPair(cachedData, 0);
		flags = new FlagSet(BitConverter.ToUInt32(cachedData, 4));
		// Version 4.4 selects the XML layout. Any other version is read as binary, with the key
		// header at byte 12, after version (bytes 0-3), flags (4-7) and header size (8-11).
		if (version.Major != 4 || version.Minor != 4)
		{
			// In this branch keyData and keyEncryptor wrap cachedData itself, so their setters
			// write straight into this stream's bytes. The encryptor starts after the header: a
			// header size of 34 puts it at byte 46.
			keyData = new AgileKeyData(cachedData, 12);
			keyEncryptor = new PasswordKeyEncryptor(cachedData, 12 + (int)HeaderSize, keyData.Version);
			return;
		}
		// Here neither view touches cachedData. The empty name gives a 34-byte header buffer and
		// RsaAes gives a 72-byte encryptor buffer, and the descriptor below fills both.
		keyData = new AgileKeyData("");
		keyEncryptor = new PasswordKeyEncryptor(SheetKind.RsaAes);
		isAgile = true;
		// The descriptor text starts after the 4-byte version and 4-byte flags, so streamSize must
		// include those 8 bytes. For this layout HeaderSize therefore returns descriptor bytes,
		// not a size.
		string text = Encoding.ASCII.GetString(cachedData, 8, (int)streamSize - 8);
		XmlDocument xmlDocument = new XmlDocument();
		// A null resolver stops the parser from fetching any external resource the descriptor
		// refers to.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(text);
		XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDocument.NameTable);
		nsMgr.AddNamespace("e", "http://schemas.microsoft.com/office/2006/encryption");
		nsMgr.AddNamespace("p", "http://schemas.microsoft.com/office/2006/keyEncryptor/password");
		// Only the first keyData child of the root is read, and its salt goes into a separate
		// field, not into the header bytes.
		XmlNode xmlNode = xmlDocument.DocumentElement.SelectSingleNode("./e:keyData", nsMgr);
		if (xmlNode == null || xmlNode.Attributes.Count == 0)
		{
			throw new SpreadsheetProtectionException("Invalid encryption descriptor!");
		}
		keyData.saltValue = Convert.FromBase64String(xmlNode.Attributes["saltValue"].InnerText);
		// All remaining settings come from the first password encryptedKey element; if it is
		// missing or has no attributes, the descriptor is rejected.
		xmlNode = xmlDocument.DocumentElement.SelectSingleNode("./e:keyEncryptors/e:keyEncryptor/p:encryptedKey", nsMgr);
		if (xmlNode == null || xmlNode.Attributes.Count == 0)
		{
			throw new SpreadsheetProtectionException("Invalid encryption descriptor!");
		}
		XmlAttributeCollection attributes = xmlNode.Attributes;
		keyData.BlockSize = uint.Parse(attributes["keyBits"].InnerText);
		string innerText = attributes["cipherAlgorithm"].InnerText;
		// Only "AES" and "3DES" are accepted. The cipher mode kept here is a separate field, not
		// part of the header bytes.
		if (innerText == "AES")
		{
			keyData.cipherMode = CipherMode.CBC;
		}
		else if (innerText == "3DES")
		{
			keyData.cipherMode = CipherMode.CFB;
		}
		else
		{
			throw new SpreadsheetProtectionException("Invalid encryption descriptor!");
		}
		string innerText2 = attributes["cipherChaining"].InnerText;
		if (innerText2 == null)
		{
			throw new SpreadsheetProtectionException("Invalid encryption descriptor!");
		}
		// The chaining-name table is built once and cached in LookupTables for later instances.
		// Only the name mapped to 0 passes; any other listed name or an unlisted one throws.
		if (LookupTables.LookupTable10 == null)
		{
			Dictionary<string, int> algorithms = new Dictionary<string, int>(7);
			algorithms.Add(StringDecoder.Decode(XorHelper.XorString("", 57610), 61986), 0);
			algorithms.Add(StringDecoder.Decode(XorHelper.XorString("", 57603), 62061), 1);
			algorithms.Add(StringDecoder.Decode(XorHelper.XorString("", 59911), 62567), 2);
			algorithms.Add(StringDecoder.Decode(XorHelper.XorString("", 63601), 57455), 3);
			algorithms.Add(StringDecoder.Decode(XorHelper.XorString("", 61474), 61518), 4);
			algorithms.Add(StringDecoder.Decode(XorHelper.XorString("", 62667), 62083), 5);
			algorithms.Add(StringDecoder.Decode(XorHelper.XorString("", 59956), 60091), 6);
			LookupTables.LookupTable10 = algorithms;
		}
		int algorithmIndex;
		if (!LookupTables.LookupTable10.TryGetValue(innerText2, out algorithmIndex) || algorithmIndex != 0)
		{
			throw new SpreadsheetProtectionException("Invalid encryption descriptor!");
		}
		// Stored through the Version setter at byte 20 of the header buffer.
		keyData.Version = SheetKind.RsaAes;
		string innerText3 = attributes["keyBits"].InnerText;
		// keyBits is read again to pick the AES variant: "256" selects AES256, and any value other
		// than 128, 192 or 256 throws.
		if (innerText3 == "128")
		{
			keyData.CipherAlgorithm = AlgorithmID.AES128;
		}
		else if (innerText3 == "192")
		{
			keyData.CipherAlgorithm = AlgorithmID.AES192;
		}
		else if (innerText3 == "256")
		{
			keyData.CipherAlgorithm = AlgorithmID.AES256;
		}
		else
		{
			throw new SpreadsheetProtectionException("Invalid encryption descriptor!");
		}
		string innerText4 = attributes["hashAlgorithm"].InnerText;
		if (innerText4 == null)
		{
			throw new SpreadsheetProtectionException("Invalid encryption descriptor!");
		}
		// Same pattern as the chaining table: built once and cached. Only the hash name mapped to
		// 0 is allowed, and it is then recorded as SHA1.
		if (LookupTables.LookupTable11 == null)
		{
			Dictionary<string, int> hashes = new Dictionary<string, int>(10);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 62312), 58759), 0);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 61876), 62036), 1);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 61606), 63600), 2);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 59344), 59437), 3);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 61256), 58726), 4);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 63374), 63298), 5);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 61402), 58592), 6);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 61872), 58362), 7);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 62653), 58579), 8);
			hashes.Add(StringDecoder.Decode(XorHelper.XorString("", 63462), 57485), 9);
			LookupTables.LookupTable11 = hashes;
		}
		int hashIndex;
		if (!LookupTables.LookupTable11.TryGetValue(innerText4, out hashIndex) || hashIndex != 0)
		{
			throw new SpreadsheetProtectionException("Invalid encryption descriptor!");
		}
		keyData.HashAlgorithm = HashAlgorithmID.SHA1;
		// Attribute names below are looked up through StringDecoder. Numbers go through uint.Parse
		// and byte values through Base64, so a malformed value throws the parse or Base64
		// exception rather than SpreadsheetProtectionException.
		keyEncryptor.spinCount = uint.Parse(attributes[StringDecoder.Decode(XorHelper.XorString("", 59756), 58989)].InnerText);
		keyEncryptor.KeyBits = uint.Parse(attributes[StringDecoder.Decode(XorHelper.XorString("", 57480), 62319)].InnerText);
		keyEncryptor.VerifierHashSize = uint.Parse(attributes[StringDecoder.Decode(XorHelper.XorString("", 59235), 62266)].InnerText);
		// The salt setter copies exactly 16 bytes, so a shorter decoded salt makes
		// Buffer.BlockCopy throw.
		keyEncryptor.SaltValue = Convert.FromBase64String(attributes["saltValue"].InnerText);
		keyEncryptor.EncryptedVerifierHashValue = Convert.FromBase64String(attributes[StringDecoder.Decode(XorHelper.XorString("", 59167), 62728)].InnerText);
		keyEncryptor.EncryptedVerifierHash = Convert.FromBase64String(attributes[StringDecoder.Decode(XorHelper.XorString("", 61057), 58735)].InnerText);
		// The intermediate key is kept outside the 72-byte buffer, at whatever length it decodes
		// to.
		keyEncryptor.intermediateKey = Convert.FromBase64String(attributes[StringDecoder.Decode(XorHelper.XorString("", 63736), 58234)].InnerText);
	}

	/// <summary>
	/// Builds the binary layout: a 12-byte prefix, then the key header (32 fixed bytes plus the
	/// UTF-16 name and its 2-byte terminator), then the verifier, which is 60 bytes for RsaFull and
	/// 72 otherwise.
	/// </summary>
	public AgileEncryptionInfo(UShortPair versionInfo, FlagSet flagSet, AgileKeyData keyHeader, PasswordKeyEncryptor encryptor)
	{
		isAgile = false;
		version = versionInfo;
		flags = flagSet;
		keyData = keyHeader;
		keyEncryptor = encryptor;
		// For the name "AB", the header is 32 + 4 + 2 = 38 bytes; with RsaAes the total is 12 + 38
		// + 72 = 122.
		int headerSize = 32 + keyData.CspName.Length * 2 + 2;
		int verifierSize = (keyData.Version == SheetKind.RsaFull) ? 60 : 72;
		int totalSize = 12 + headerSize + verifierSize;
		cachedData = new byte[totalSize];
		BitConverter.GetBytes(version.Major).CopyTo(cachedData, 0);
		BitConverter.GetBytes(version.Minor).CopyTo(cachedData, 2);
		BitConverter.GetBytes(flags.Bits).CopyTo(cachedData, 4);
		BitConverter.GetBytes((uint)headerSize).CopyTo(cachedData, 8);
		// Both source buffers must hold at least these many bytes from their offsets, or BlockCopy
		// throws.
		Buffer.BlockCopy(keyData.Data, keyData.Offset, cachedData, 12, headerSize);
		Buffer.BlockCopy(keyEncryptor.Data, keyEncryptor.Offset, cachedData, 12 + headerSize, verifierSize);
	}

	public bool IsAgile
	{
		get
		{
			return isAgile;
		}
	}

	public UShortPair VersionInfo
	{
		get
		{
			return version;
		}
	}

	public FlagSet EncryptionFlags
	{
		get
		{
			return flags;
		}
	}

	/// <summary>
	/// Read from bytes 8-11 on every call, so it reflects cachedData rather than a stored field.
	/// </summary>
	public uint HeaderSize
	{
		get
		{
			return BitConverter.ToUInt32(cachedData, 8);
		}
	}

	public AgileKeyData KeyData
	{
		get
		{
			return keyData;
		}
	}

	public PasswordKeyEncryptor PasswordKeyEncryptor
	{
		get
		{
			return keyEncryptor;
		}
	}

	private UShortPair version;

	private FlagSet flags;

	private AgileKeyData keyData;

	private PasswordKeyEncryptor keyEncryptor;

	/// <summary>
	/// True only after the XML descriptor was parsed; the binary path and the building constructor
	/// leave it false.
	/// </summary>
	private bool isAgile;
}
