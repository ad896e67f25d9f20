/*
 * Groups the hash, cipher, iteration count and salt length used for key derivation.
 */
using System.Security.Cryptography;

internal class KeyDerivationSettings
{
    public HashSettings Hash { get; set; }
    public CipherSettings Cipher { get; set; }
    public int Iterations { get; set; }
    public int SaltLength { get; set; }
}
