/// <summary>
/// Stand-in accessor for the program's hidden label text: it returns the encrypted text it is
/// given, unchanged.
/// </summary>
internal static class StringDecryptor
{
	internal static string Decrypt(string text, int key)
	{
		return text;
	}
}
