using System.Text;

/// <summary>
/// Converts between bytes and strings one byte per character (PDF names, tags and byte strings).
/// </summary>
internal static class ByteStringConverter
{
	internal static string BytesToString(byte[] data)
	{
		return GetString(data);
	}

	internal static string GetString(byte[] data)
	{
		StringBuilder builder = new StringBuilder(data.Length);
		for (int i = 0; i < data.Length; i++)
			builder.Append((char)data[i]);
		return builder.ToString();
	}

	internal static char ToChar(byte code)
	{
		return (char)code;
	}

	internal static string ToText(byte[] data)
	{
		return GetString(data);
	}
}
