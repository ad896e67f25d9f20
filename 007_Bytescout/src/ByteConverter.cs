/*
 * Turns each byte into the char with the same code, 0 to 255, with no encoding table, so the
 * string has the same length as the byte array.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Xml.XPath;

internal static class ByteConverter
{
	public static string BytesToString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length];
		int i;
		for (i = 0; i < bytes.Length; i++)
		{
			chars[i] = (char)bytes[i];
		}
		return new string(chars);
	}

	public static char ByteToChar(byte value)
	{
		return (char)value;
	}
}
