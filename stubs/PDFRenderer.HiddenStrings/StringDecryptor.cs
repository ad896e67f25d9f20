// Stand-in for the hidden-string accessor of the PDF renderer library (its decoder and key are not in the sources).
// Each call returns the encrypted text it is given, unchanged; nothing is decoded.
internal static class StringDecryptor
{
	internal static string DecryptString(string text, int id)
	{
		return text;
	}
}
