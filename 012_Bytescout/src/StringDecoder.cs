/// <summary>
/// Turns XOR-encoded text back into strings through one shared XorDecryptor instance, and interns
/// the result so equal strings share a single object.
/// </summary>
internal sealed class StringDecoder
{
	public static string Decode(string text, int key)
	{
		return string.Intern(StringDecoder.XorDecryptor.Instance.Decrypt(text, key));
	}

	public static string DefaultText
	{
		get
		{
			return XorHelper.XorString("", 63703);
		}
	}

	private sealed class XorDecryptor
	{
		private XorDecryptor() : base()
		{
		}

		public static readonly StringDecoder.XorDecryptor Instance = new StringDecoder.XorDecryptor();

		public string Decrypt(string text, int key)
		{
			char[] chars = text.ToCharArray();
			for (int i = chars.Length - 1; i >= 0; i--)
			{
				// Char XOR int yields an int, and the cast keeps the low 16 bits; 'A' (65) with
				// key 1 gives '@' (64).
				chars[i] = (char)(chars[i] ^ key);
			}
			return string.Intern(new string(chars));
		}
	}
}
