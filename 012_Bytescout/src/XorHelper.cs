/// <summary>
/// XORs each character with the key's low 16 bits; applying it twice restores the input.
/// </summary>
internal sealed class XorHelper
{
	public static string XorString(string text, int key)
	{
		char[] chars = text.ToCharArray();
		for (int i = chars.Length - 1; i >= 0; i--)
		{
			chars[i] = (char)(chars[i] ^ key);
		}
		return new string(chars);
	}
}
