/*
 * Computes an uppercase hexadecimal MD5 digest of a string, keeping one hasher per thread that is
 * created on first use.
 */
using System.Security.Cryptography;
using System.Text;
//
//
// Some utility functions to help with MD5 hashing
//
//
internal static class Md5Hasher
{
    /// <summary>
    /// ThreadStatic gives each thread its own MD5 instance, so concurrent callers never share one
    /// hasher object.
    /// </summary>
    [System.ThreadStatic]
    static MD5 _md5;

    public static string ComputeMd5Hex(string md5)
    {
        StringBuilder hashString = new StringBuilder();
        // Null or empty input returns an empty string rather than the digest of zero bytes.
        if (!string.IsNullOrEmpty(md5))
        {
            if (_md5 == null)
                _md5 = MD5.Create();
            byte[] hash = _md5.ComputeHash(Encoding.Default.GetBytes(md5));
            // The "X2" format pads each byte to two uppercase digits, so 0x0A becomes "0A" and the
            // 16-byte digest becomes 32 characters.
            for (int i = 0; i < hash.Length; i++)
                hashString.Append(hash[i].ToString(@"X2"));
        }
        return hashString.ToString();
    }
}
