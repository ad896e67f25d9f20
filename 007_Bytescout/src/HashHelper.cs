/*
 * Returns the MD5 of a string as lowercase hex, or an empty string for null or empty input.
 */
using System;
using System.Text;
using System.Security.Cryptography;

internal static class HashHelper
{
	/// <summary>
	/// Each thread gets its own lazily created instance.
	/// </summary>
	[ThreadStatic]
	private static System.Security.Cryptography.MD5 _md5;

	public static string ComputeHexHash(string s)
	{
		StringBuilder sb = new StringBuilder();
		if (!string.IsNullOrEmpty(s))
		{
			if (_md5 == null)
				_md5 = System.Security.Cryptography.MD5.Create();
			var bytes = _md5.ComputeHash(Encoding.Default.GetBytes(s));
			foreach (var b in bytes)
				sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}
}
