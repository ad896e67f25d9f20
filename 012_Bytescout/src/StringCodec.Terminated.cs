using System.Text;

internal partial class StringCodec
{
	/// <summary>Reads a NUL-terminated 8-bit string starting at the offset.</summary>
	public static string TrimNulls(byte[] data, int offset)
	{
		int end = offset;
		while (end < data.Length && data[end] != 0)
			end++;
		return Encoding.Default.GetString(data, offset, end - offset);
	}

	/// <summary>Reads a NUL-terminated UTF-16 string starting at the offset.</summary>
	public static string TrimNulls_Unicode(byte[] data, int offset)
	{
		int end = offset;
		while (end + 1 < data.Length && (data[end] != 0 || data[end + 1] != 0))
			end += 2;
		return Encoding.Unicode.GetString(data, offset, end - offset);
	}
}
