/*
 * Holds a cipher's block size, key size, name and mode string, and builds a configured Rijndael
 * instance from them; Clone gives a memberwise copy.
 */
using System;
using System.Security.Cryptography;
using System.IO;

internal class CipherSettings
{
    public int BlockSize { get; set; }
    public int KeySize { get; set; }
    public String Name { get; set; }
    public String Mode { get; set; }

    public CipherSettings()
    {
    }

    public CipherSettings Clone()
    {
        return this.MemberwiseClone() as CipherSettings;
    }

    public SymmetricAlgorithm CreateCipher()
    {
        var result = Rijndael.Create();
        result.BlockSize = BlockSize;
        result.KeySize = KeySize;
        // With no padding, data given to the cipher must already fill whole blocks.
        result.Padding = PaddingMode.None;

        // Mode matching is case-sensitive: only "cbc" and "cfb" are accepted, and any other value
        // throws.
        if (Mode == "cbc")
        {
            result.Mode = CipherMode.CBC;
        }
        else if (Mode == "cfb")
        {
            result.Mode = CipherMode.CFB;
        }
        else
        {
            throw new InvalidDataException(StringTable3.GetString("", 60874));
        }

        return result;
    }
}
