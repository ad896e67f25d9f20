/*
 * Inflates zlib-wrapped streams into memory, undoing PNG-style prediction when the parameters ask
 * for it, and copies streams through a compressing writer. DecompressToMemory pulls from a
 * TolerantDeflateStream until it returns zero, and that stream turns any decoding exception into
 * end of data. Adler32 keeps the zlib running checksum.
 */
using System.IO;
using System.IO.Compression;

internal class StreamHelper
{
  public static void CopyStream(Stream source, Stream destination)
  {
    CompressionWriter writer = new CompressionWriter(destination, -1);
    byte[] buffer = new byte[4096];
    int count;
    while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
      writer.Write(buffer, 0, count);
    writer.Finish();
  }

  public static MemoryStream DecompressToMemory(Stream source, PdfDictionary2 parameters)
  {
    MemoryStream memoryStream = new MemoryStream();
    TolerantDeflateStream inflater = new TolerantDeflateStream(source, new PredictorParameters(parameters));
    byte[] buffer = new byte[4096];
    int count;
    while ((count = inflater.Read(buffer, 0, buffer.Length)) > 0)
      memoryStream.Write(buffer, 0, count);
    // Writing leaves the position at the end, so callers must rewind before reading.
    return memoryStream;
  }
}

internal class TolerantDeflateStream : BaseStreamFilter
{
  private readonly Stream inner;
  private bool failed;

  internal TolerantDeflateStream(Stream source, PredictorParameters parameters)
  {
    // The two-byte zlib header is skipped because DeflateStream expects raw deflate data.
    source.ReadByte();
    source.ReadByte();
    this.inner = new DeflateStream(source, CompressionMode.Decompress, true);
    // Predictor 1 means no prediction, and any other value adds the predictor stage.
    int usesPredictor = parameters.Predictor == 1 ? 0 : 1;
    if (usesPredictor != 0)
      this.inner = new PngPredictorStream(this.inner, parameters);
    this.failed = false;
  }

  public override int Read(byte[] buffer, int offset, int count)
  {
    if (this.failed)
      return 0;
    try
    {
      return this.inner.Read(buffer, offset, count);
    }
    catch
    {
      // Bytes already returned stay valid, and later calls report end of data without touching the
      // inner stream.
      this.failed = true;
      return 0;
    }
  }

  public override int ReadByte()
  {
    if (this.failed)
      return -1;
    try
    {
      return this.inner.ReadByte();
    }
    catch
    {
      this.failed = true;
      return -1;
    }
  }
}

internal sealed class Adler32
{
  private const int Base = 65521;
  private const int MaxBlock = 5552;

  internal long UpdateChecksum(long adler, byte[] buffer, int offset, int length)
  {
    if (buffer == null)
      return 1;
    // The low 16 bits hold sum1 and the high bits hold sum2. Starting from 1 and adding byte 5
    // gives sum1 6 and sum2 6, so the result is 393222.
    long sum1 = adler & ushort.MaxValue;
    long sum2 = adler >> 16 & ushort.MaxValue;
    while (length > 0)
    {
      int block = length < MaxBlock ? length : MaxBlock;
      length -= block;
      while (block >= 16)
      {
        for (int j = 0; j < 16; j++)
        {
          sum1 += buffer[offset++] & byte.MaxValue;
          sum2 += sum1;
        }
        block -= 16;
      }
      while (block != 0)
      {
        sum1 += buffer[offset++] & byte.MaxValue;
        sum2 += sum1;
        block--;
      }
      // Reducing after each block of at most MaxBlock bytes keeps the sums bounded.
      sum1 %= Base;
      sum2 %= Base;
    }
    return sum2 << 16 | sum1;
  }
}
