/*
 * Holds a hash algorithm name and expected size and creates a matching, initialized HashAlgorithm;
 * Clone gives a memberwise copy.
 */
using System;
using System.Security.Cryptography;
using System.IO;

internal class HashSettings
{
    public int HashSize { get; set; }
    public String Name { get; set; }

    public HashSettings()
    {
    }
    public HashSettings Clone()
    {
        return this.MemberwiseClone() as HashSettings;
    }
    public HashAlgorithm CreateHash()
    {
        HashAlgorithm result;
        switch (Name)
        {
            case "SHA256": result = new SHA256Managed(); break;
            case "SHA384": result = new SHA384Managed(); break;
            case "SHA512": result = new SHA512Managed(); break;
            // Any name other than the three SHA-2 names goes to HashAlgorithm.Create for lookup.
            default: result = HashAlgorithm.Create(Name); break;
        }

        // HashSize is in bits, so a SHA256 setting needs 256; a mismatch throws.
        if (result.HashSize != HashSize)
        {
            throw new InvalidDataException(StringTable3.GetString("", 60217));
        }

        result.Initialize();
        return result;
    }
}
