/*
 * Gives each compression tag an explicit number, from Uncompressed 0 through BZip2 3.
 */
namespace Org.BouncyCastle.Bcpg
{
    internal enum CompressionAlgorithmTag
    {
        Uncompressed = 0,
        Zip = 1,
        ZLib = 2,
        BZip2 = 3
    }
}
