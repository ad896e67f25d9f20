/// <summary>
/// Groups cipher, hash and key-derivation settings with an iteration count.
/// </summary>
internal class EncryptionOptions
{
    public CipherSettings Cipher { get; set; }
    public HashSettings Hash { get; set; }
    public KeyDerivationSettings KeyDerivation { get; set; }
    public int Iterations { get; set; }
}
