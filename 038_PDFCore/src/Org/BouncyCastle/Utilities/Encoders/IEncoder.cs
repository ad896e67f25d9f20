/*
 * Declares encoding and decoding of a byte range or a string, writing to a Stream and returning an
 * int.
 */
using System.IO;

namespace Org.BouncyCastle.Utilities.Encoders
{
    interface IEncoder
    {
        int Encode(byte[] data, int off, int length, Stream outStream);

        int Decode(byte[] data, int off, int length, Stream outStream);

        int DecodeString(string data, Stream outStream);
    }
}
