// Stand-in for the hidden-string accessor of the WPF barcode control (its decoder and key are not in the sources).
// Each call returns the encrypted text it is given, unchanged; nothing is decoded.
internal static class ResourceLookup
{
	internal static string GetString(string text, int id)
	{
		return text;
	}
}
