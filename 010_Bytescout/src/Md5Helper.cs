/*
 * Hashes a string with MD5 into uppercase hex, keeping one hasher per thread; null or empty input
 * returns an empty string.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

internal static class Md5Helper
{
	// MD5

	[ThreadStatic]
	static MD5 md5;
	public static string ComputeMd5Hex(string s)
	{
		StringBuilder sb = new StringBuilder();

		if (!String.IsNullOrEmpty(s))
		{
			if (md5 == null) md5 = MD5.Create();
			var hash = md5.ComputeHash(Encoding.Default.GetBytes(s));
			// X2 writes each of the 16 hash bytes as two uppercase hex digits, giving 32
			// characters.
			foreach (var b in hash)
				sb.Append(b.ToString("X2"));
		}

		return sb.ToString();
	}

}
