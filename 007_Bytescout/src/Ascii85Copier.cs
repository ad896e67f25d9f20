/*
 * Reads an Ascii85Stream decoder over the source in 4096-byte chunks and returns all the decoded
 * bytes in a new MemoryStream, with its position left at the end.
 */
using System.IO;

internal class Ascii85Copier
{
	public static MemoryStream CopyToMemory(Stream source)
	{
		MemoryStream result = new MemoryStream();
		Ascii85Stream stream = new Ascii85Stream(source);
		byte[] buffer = new byte[4096];
		int count;
		while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
		{
			result.Write(buffer, 0, count);
		}
		return result;
	}
}
