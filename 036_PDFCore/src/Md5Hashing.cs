/*
 * Returns a string's MD5 digest as 32 uppercase hex characters, or an empty string for null or
 * empty input.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

static class Md5Hashing
{
    /// <summary>
    /// Each thread creates its own hasher on first use, so concurrent calls never share one
    /// instance.
    /// </summary>
    [ThreadStatic]
    static MD5 hasher;
    public static string ComputeHexHash(string s)
    {
        var ret = new StringBuilder();

        if(!string.IsNullOrEmpty(s))
        {
            if(hasher == null)
                hasher = MD5.Create();
            var hash = hasher.ComputeHash(Encoding.Default.GetBytes(s));
            foreach(var b in hash)
                ret.Append(b.ToString("X2"));
        }
        return ret.ToString();
    }
}
