using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace PDFCore.CompressionCodecs.Zlib
{
    /// <summary>
    /// zlib (RFC 1950) compressing stream of the FlateDecode filter, on SharpZipLib.
    /// </summary>
    internal class ZDeflaterOutputStream : DeflaterOutputStream
    {
        public ZDeflaterOutputStream(Stream output, int level)
            : base(output, new Deflater(level))
        {
            IsStreamOwner = false;
        }
    }

    /// <summary>
    /// zlib (RFC 1950) decompressing stream of the FlateDecode filter, on SharpZipLib.
    /// </summary>
    internal class ZInflaterInputStream : InflaterInputStream
    {
        public ZInflaterInputStream(Stream input)
            : base(input)
        {
        }
    }
}
