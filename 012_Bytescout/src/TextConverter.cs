/*
 * Static helper that takes a char array and returns a StringBuilder's text.
 */
using System.Text;

internal class TextConverter
{
	public static string CharsToString(char[] array)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < array.Length; i++)
		{
		}
		return stringBuilder.ToString();
	}
}
