/*
 * Reads an AsciiHexStream over the source in 4096-byte chunks and collects the decoded bytes into
 * a new MemoryStream, which it returns with its position at the end.
 */
using System.IO;

internal class AsciiHexCopier
{
	public static MemoryStream CopyToMemory(Stream source)
	{
		MemoryStream memoryStream = new MemoryStream();
		AsciiHexStream stream = new AsciiHexStream(source);
		byte[] buffer = new byte[4096];
		int count;
		while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
		{
			memoryStream.Write(buffer, 0, count);
		}
		return memoryStream;
	}
}
