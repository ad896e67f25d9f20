// Stand-in for the hidden-string accessor of the barcode library (its decoder and key are not in the sources).
// Each call returns the encrypted text it is given, unchanged, or a placeholder made from the id; nothing is decoded.
internal static class ResourceStrings
{
	internal static string akef(string text, int id)
	{
		return text;
	}

	internal static string GetString(string text, int id)
	{
		return text;
	}

	internal static string GetString(string name)
	{
		return "#" + name;
	}

	internal static string Decode(string text, int id)
	{
		return text;
	}
}

// Second accessor name used by the image utilities; same stand-in behaviour.
internal static class StringDecoder
{
	internal static string DecodeString(string text, int id)
	{
		return text;
	}
}
