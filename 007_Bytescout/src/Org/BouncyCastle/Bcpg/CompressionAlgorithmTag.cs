/*
 * Numbers compression algorithms from 0 (Uncompressed) through 3 (BZip2).
 */
namespace Org.BouncyCastle.Bcpg
{
	internal enum CompressionAlgorithmTag
	{
		Uncompressed = 0,
		Zip = 1,
		ZLib = 2,
		BZip2 = 3,
	}
}
