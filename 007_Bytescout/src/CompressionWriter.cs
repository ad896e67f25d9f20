using System.IO;
using System.IO.Compression;

/// <summary>
/// Writes zlib-format (RFC 1950) compressed data: a two-byte header, the deflate stream and the
/// Adler-32 checksum of the uncompressed bytes, written by Finish.
/// </summary>
internal class CompressionWriter
{
	private readonly Stream output;

	private readonly DeflateStream deflate;

	private readonly Adler32 adler = new Adler32();

	private long checksum = 1;

	internal CompressionWriter(Stream output, int level)
	{
		this.output = output;
		output.WriteByte(0x78);
		output.WriteByte(0x9C);
		deflate = new DeflateStream(output, level == 0 ? CompressionLevel.NoCompression : CompressionLevel.Optimal, true);
	}

	internal void Write(byte[] buffer, int offset, int count)
	{
		checksum = adler.UpdateChecksum(checksum, buffer, offset, count);
		deflate.Write(buffer, offset, count);
	}

	internal void Finish()
	{
		deflate.Dispose();
		output.WriteByte((byte)(checksum >> 24));
		output.WriteByte((byte)(checksum >> 16));
		output.WriteByte((byte)(checksum >> 8));
		output.WriteByte((byte)checksum);
	}
}
