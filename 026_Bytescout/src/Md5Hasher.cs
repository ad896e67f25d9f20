/*
 * Hashes a string's bytes, taken in the system default encoding, with MD5. Each hash byte is
 * appended as text in a decoded format.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal static class Md5Hasher
{
	/// <summary>
	/// Each thread lazily creates its own instance, because one HashAlgorithm instance must not
	/// compute hashes on several threads at once.
	/// </summary>
	[ThreadStatic]
	private static MD5 md5;

	public static string ComputeMd5Hex(string text)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// Null or empty input returns an empty string without hashing.
		if (string.IsNullOrEmpty(text))
		{
			return stringBuilder.ToString();
		}
		if (md5 == null)
		{
			md5 = MD5.Create();
		}
		byte[] array = md5.ComputeHash(Encoding.Default.GetBytes(text));
		for (int num = 0; num < array.Length; num++)
		{
			byte b = array[num];
			stringBuilder.Append(b.ToString(ResourceStrings.Decode("4jI", 59692)));
		}
		return stringBuilder.ToString();
	}
}
