/*
 * Returns the MD5 hash of a string as uppercase hexadecimal, keeping one hasher per thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

static class Md5Hasher
{
    /// <summary>
    /// Each thread gets its own instance, created on first use there.
    /// </summary>
    [ThreadStatic]
    static MD5 hasher;

    public static string HashToHex(string text)
    {
        StringBuilder builder = new StringBuilder();
        // Null or empty text yields an empty string.
        if (!string.IsNullOrEmpty(text))
        {
            if (hasher == null)
                hasher = MD5.Create();

            byte[] hash = hasher.ComputeHash(Encoding.Default.GetBytes(text));

            for (int index = 0; index < hash.Length; index++)
            {
                byte value = hash[index];
                builder.Append(value.ToString("X2"));
            }
        }           
        return builder.ToString();
    }
}
