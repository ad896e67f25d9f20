/*
 * Reads or builds a small stream laid out as a property-stream header and a 32-bit verifier cell,
 * followed, when read from a stream, by a UTF-8 name preceded by its byte count.
 */
using System;
using System.IO;
using System.Text;

internal class StandardEncryptionInfo : BlockChainStream
{
	public StandardEncryptionInfo(Stream stream, IAllocationTable provider, uint blockSize, uint startBlock) : base(stream, provider, blockSize, startBlock)
	{
		header = new PropertyStreamHeader(cachedData);
		int verifierStart = (int)header.TotalSize;
		verifier = new UInt32Cell(cachedData, verifierStart);
		uint count = BitConverter.ToUInt32(cachedData, verifierStart + 4);
		// The name length comes from the 4 bytes after the verifier cell, so a count running past
		// the cached data throws.
		providerName = Encoding.UTF8.GetString(cachedData, verifierStart + 8, (int)count);
	}

	public StandardEncryptionInfo()
	{
		// The built form holds only the truncated header and the verifier, and ProviderName stays
		// null.
		header = new PropertyStreamHeader();
		verifier = new UInt32Cell();
		ByteWriter byteWriter = new ByteWriter();
		byte[] headerBytes = header.GetTruncatedBytes();
		byteWriter.AddRange(headerBytes);
		byteWriter.AddRange(verifier.CopyValueBytes());
		cachedData = byteWriter.ToArray();
	}

	public PropertyStreamHeader Header
	{
		get
		{
			return header;
		}
	}

	public UInt32Cell Verifier
	{
		get
		{
			return verifier;
		}
	}

	public string ProviderName
	{
		get
		{
			return providerName;
		}
	}

	private PropertyStreamHeader header;

	private UInt32Cell verifier;

	private string providerName;
}
