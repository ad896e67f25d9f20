/*
 * Compresses byte input into a deflate stream, optionally wrapped in a gzip header and trailer.
 * The caller passes data to SetInput, calls Deflate with an output buffer until NeedsInput is true
 * (refilling input as needed), then calls Finish once. DeflateEncoder copies input into LzWindow,
 * which turns buffered bytes into literal and match tokens using hash chains and one-step lazy
 * matching; BitWriter packs each token's codes from DeflateTables into the caller's buffer. The
 * bit accumulator is not reset between calls, so leftover bits carry into the next output buffer.
 */
using System;

internal class DeflateEncoder
{
  private bool headerWritten;
  private bool gzipHeaderWritten;
  private bool gzip;
  /// <summary>
  /// Running CRC-32 of every byte fed to the window, written in the gzip trailer by Finish.
  /// </summary>
  private uint crc;
  private uint totalLength;
  private LzWindow window;
  private InputBuffer input;
  private DeflateEncoder.BitWriter output;
  private Token token;
  /// <summary>
  /// Set by Deflate; Finish writes nothing unless Deflate has run at least once.
  /// </summary>
  private bool deflated;

  public DeflateEncoder(bool gzip)
  {
    this.gzip = gzip;
    this.window = new LzWindow();
    this.input = new InputBuffer();
    this.output = new DeflateEncoder.BitWriter();
    this.token = new Token();
  }

  public void SetInput(byte[] data, int offset, int count)
  {
    this.input.Data = data;
    this.input.Available = count;
    this.input.Offset = offset;
  }

  public bool NeedsInput()
  {
    // True only when the caller's data is used up and the window holds no unencoded bytes.
    return this.input.Available == 0 && this.window.Pending == 0;
  }

  public int Deflate(byte[] buffer)
  {
    // Each call writes from index 0 of the given buffer, so the return value counts only this
    // call's bytes.
    this.output.SetOutput(buffer);
    if (this.gzip && !this.gzipHeaderWritten)
    {
      // The level passed is 3, so WriteGzipHeader always takes its non-10 branch here.
      this.output.WriteGzipHeader(3);
      this.gzipHeaderWritten = true;
    }
    if (!this.headerWritten)
    {
      this.headerWritten = true;
      this.output.WriteHeader();
    }
    do
    {
      // Copies only what fits in the window: with 10000 bytes available and an empty window (Free
      // 8192), 8192 are copied now and 1808 stay for a later pass of the loop.
      int length = this.input.Available < this.window.Free ? this.input.Available : this.window.Free;
      if (length > 0)
      {
        this.window.AddInput(this.input.Data, this.input.Offset, length);
        if (this.gzip)
        {
          this.crc = Crc32.Update(this.crc, this.input.Data, this.input.Offset, length);
          uint num = this.totalLength + (uint) length;
          // An unsigned sum smaller than the old total means it wrapped past uint's range, which
          // the trailer's length field cannot hold.
          if (num < this.totalLength)
          {
            throw new CompressionException(StringTable3.Get("\xE5l\0ᥬ⑩\xE84慦湤⁥睯牦桳\ud928楽灎獵⁐浯牥⡨⁍畭獴⁙敢整湧硩ⵥ⨩汁牬", 60343));
          }
          this.totalLength = num;
        }
        this.input.Consume(length);
      }
      // HasSpace is checked once per token, not per bit write, so its margin must cover a whole
      // token's codes.
      while (this.window.Pending > 0 && this.output.HasSpace())
      {
        this.window.NextToken(this.token);
        switch (this.token.Kind)
        {
          case TokenKind.Literal:
            this.output.WriteLiteral(this.token.Literal);
            continue;
          case TokenKind.Match:
            this.output.WriteMatch(this.token.Length, this.token.Distance);
            continue;
          default:
            this.output.WriteLiteral(this.token.Literal);
            this.output.WriteMatch(this.token.Length, this.token.Distance);
            continue;
        }
      }
    }
    while (this.output.HasSpace() && !this.NeedsInput());
    this.deflated = true;
    return this.output.Written;
  }

  public int Finish(byte[] buffer)
  {
    this.output.SetOutput(buffer);
    if (this.deflated)
    {
      // Symbol 256 ends the block; entries keep the code length in the low 5 bits and the code
      // above them.
      uint num = DeflateTables.LiteralLengthCodes[256];
      int bitCount = (int) num & 31;
      this.output.WriteBits(bitCount, num >> 5);
      this.output.FlushBits();
      if (this.gzip)
        this.output.WriteTrailer(this.crc, this.totalLength);
    }
    return this.output.Written;
  }

  internal class BitWriter
  {
    private byte[] buffer;
    private int position;
    private uint bitBuffer;
    private int bitCount;
    /// <summary>
    /// Maps a distance (gap minus one) to its distance code: entries 0–255 are indexed directly,
    /// entries from 256 on by distance &gt;&gt; 7.
    /// </summary>
    private static byte[] distanceCodes;

    static BitWriter()
    {
      DeflateEncoder.BitWriter.distanceCodes = new byte[512];
      DeflateEncoder.BitWriter.InitTables();
    }

    internal static void InitTables()
    {
      int index1 = 0;
      int code = 0;
      for (; code < 16; ++code)
      {
        for (int index3 = 0; index3 < 1 << DeflateTables.DistanceExtraBits[code]; ++index3)
          DeflateEncoder.BitWriter.distanceCodes[index1++] = (byte) code;
      }
      // Turns the count of entries filled so far into units of 128, matching the distance >> 7
      // indexing used for larger distances.
      index1 >>= 7;
      for (; code < 30; ++code)
      {
        for (int index3 = 0; index3 < 1 << DeflateTables.DistanceExtraBits[code] - 7; ++index3)
          DeflateEncoder.BitWriter.distanceCodes[256 + index1++] = (byte) code;
      }
    }

    internal void SetOutput(byte[] output)
    {
      this.buffer = output;
      this.position = 0;
    }

    internal bool HasSpace()
    {
      // Requires strictly more than 16 free bytes.
      return this.buffer.Length - this.position > 16;
    }

    internal int Written
    {
      get
      {
        return this.position;
      }
    }

    internal int Remaining
    {
      get
      {
        return this.buffer.Length - this.position;
      }
    }

    internal void WriteHeader()
    {
      Array.Copy(DeflateTables.HeaderBytes, 0, this.buffer, this.position, DeflateTables.HeaderBytes.Length);
      this.position += DeflateTables.HeaderBytes.Length;
      // Leaves 9 bits pending after the header bytes, so the first token's codes are packed right
      // after them.
      this.bitCount = 9;
      this.bitBuffer = 34U;
    }

    internal void WriteMatch(int length, int distance)
    {
      // Match length 3 lands on entry 257, the first length symbol after the end-of-block symbol
      // 256.
      uint code = DeflateTables.LiteralLengthCodes[254 + length];
      int codeLength = (int) code & 31;
      // Longer codes are written in two parts, so one WriteBits call never adds more than 16 bits
      // to at most 15 pending bits, which keeps the accumulator within 32 bits.
      if (codeLength <= 16)
      {
        this.WriteBits(codeLength, code >> 5);
      }
      else
      {
        this.WriteBits(16, code >> 5 & 65535U);
        this.WriteBits(codeLength - 16, code >> 21);
      }
      // DistanceCodes entries keep the code length in bits 0–3, the extra-bit count in bits 4–7,
      // and the code from bit 8 up.
      code = DeflateTables.DistanceCodes[this.GetDistanceCode(distance)];
      this.WriteBits((int) code & 15, code >> 8);
      int extraBits = (int) (code >> 4) & 15;
      if (extraBits == 0)
        return;
      // The extra bits are the low bits of the distance, selected by the mask for that bit count.
      this.WriteBits(extraBits, (uint) distance & DeflateTables.ExtraBitMasks[extraBits]);
    }

    internal void WriteTrailer(uint crc, uint length)
    {
      // The CRC and then the length, each least significant byte first, as the gzip trailer
      // requires.
      this.buffer[this.position++] = (byte) (crc & 255U);
      this.buffer[this.position++] = (byte) (crc >> 8 & 255U);
      this.buffer[this.position++] = (byte) (crc >> 16 & 255U);
      this.buffer[this.position++] = (byte) (crc >> 24 & 255U);
      this.buffer[this.position++] = (byte) (length & 255U);
      this.buffer[this.position++] = (byte) (length >> 8 & 255U);
      this.buffer[this.position++] = (byte) (length >> 16 & 255U);
      this.buffer[this.position++] = (byte) (length >> 24 & 255U);
    }

    internal void WriteGzipHeader(int level)
    {
      // gzip ID bytes and compression method 8 (deflate), followed by zero flags and a zero
      // modification time.
      this.buffer[this.position++] = (byte) 31;
      this.buffer[this.position++] = (byte) 139;
      this.buffer[this.position++] = (byte) 8;
      this.buffer[this.position++] = (byte) 0;
      this.buffer[this.position++] = (byte) 0;
      this.buffer[this.position++] = (byte) 0;
      this.buffer[this.position++] = (byte) 0;
      this.buffer[this.position++] = (byte) 0;
      // The extra-flags byte; the byte written after it is the operating-system field.
      if (level == 10)
        this.buffer[this.position++] = (byte) 2;
      else
        this.buffer[this.position++] = (byte) 4;
      this.buffer[this.position++] = (byte) 0;
    }

    internal void WriteLiteral(byte value)
    {
      uint num = DeflateTables.LiteralLengthCodes[value];
      this.WriteBits((int) num & 31, num >> 5);
    }

    internal void WriteBits(int count, uint bits)
    {
      // Bits are packed least significant first. Callers rely on fewer than 16 bits being pending
      // on entry, since at most two bytes leave per call.
      this.bitBuffer |= bits << this.bitCount;
      this.bitCount += count;
      if (this.bitCount < 16)
        return;
      this.buffer[this.position++] = (byte) this.bitBuffer;
      this.buffer[this.position++] = (byte) (this.bitBuffer >> 8);
      this.bitCount -= 16;
      this.bitBuffer >>= 16;
    }

    internal int GetDistanceCode(int distance)
    {
      // For example, distance 1000 reads entry 256 + 7 = 263.
      return DeflateEncoder.BitWriter.distanceCodes[distance < 256 ? distance : 256 + (distance >> 7)];
    }

    internal void FlushBits()
    {
      // Emits whole bytes first, then pads any remaining 1–7 bits out to a final byte.
      while (this.bitCount >= 8)
      {
        this.buffer[this.position++] = (byte) this.bitBuffer;
        this.bitCount -= 8;
        this.bitBuffer >>= 8;
      }
      if (this.bitCount <= 0)
        return;
      this.buffer[this.position++] = (byte) this.bitBuffer;
      this.bitCount = 0;
    }
  }
}

internal class InputBuffer
{
  private byte[] data;
  private int available;
  private int offset;

  internal byte[] Data
  {
    get
    {
      return this.data;
    }
    set
    {
      this.data = value;
    }
  }

  internal int Available
  {
    get
    {
      return this.available;
    }
    set
    {
      this.available = value;
    }
  }

  internal int Offset
  {
    get
    {
      return this.offset;
    }
    set
    {
      this.offset = value;
    }
  }

  /// <summary>
  /// Nothing is bounds-checked; Deflate limits count to Available.
  /// </summary>
  internal void Consume(int count)
  {
    this.offset += count;
    this.available -= count;
  }
}

/// <summary>
/// Deflate reuses one instance, so fields a token kind does not set keep values from earlier
/// tokens.
/// </summary>
internal class Token
{
  private TokenKind kind;
  private int distance;
  private int length;
  private byte literal;

  internal TokenKind Kind
  {
    get
    {
      return this.kind;
    }
    set
    {
      this.kind = value;
    }
  }

  internal int Distance
  {
    get
    {
      return this.distance;
    }
    set
    {
      this.distance = value;
    }
  }

  internal int Length
  {
    get
    {
      return this.length;
    }
    set
    {
      this.length = value;
    }
  }

  internal byte Literal
  {
    get
    {
      return this.literal;
    }
    set
    {
      this.literal = value;
    }
  }
}

internal class LzWindow
{
  /// <summary>
  /// Bytes from 0 to 8191 hold history after a slide, and new input fills 8192 to 16383. The extra
  /// room past 16384 lets match comparisons read up to 258 bytes beyond the current position
  /// without going out of range.
  /// </summary>
  private byte[] buffer;
  private int position;
  private int end;
  private const int HashShift = 4;
  private const int HashSize = 2048;
  private const int HashMask = 2047;
  private const int WindowSize = 8192;
  private const int WindowMask = 8191;
  private const int BufferSize = 16384;
  internal const int MaxMatchLength = 258;
  internal const int MinMatchLength = 3;
  private const int MaxChainLength = 32;
  private const int GoodLength = 4;
  private const int NiceLength = 32;
  private const int MaxLazyLength = 6;
  /// <summary>
  /// head gives the latest position for each hash bucket, and chain, indexed by position &amp;
  /// 8191, gives the previous position in the same bucket; 0 marks an empty link.
  /// </summary>
  private ushort[] chain;
  private ushort[] head;

  public LzWindow()
  {
    this.buffer = new byte[16646];
    this.chain = new ushort[8450];
    this.head = new ushort[2048];
    this.position = 8192;
    this.end = this.position;
  }

  public int Pending
  {
    get
    {
      return this.end - this.position;
    }
  }

  public int Free
  {
    get
    {
      return 16384 - this.end;
    }
  }

  public void AddInput(byte[] data, int offset, int count)
  {
    Array.Copy(data, offset, this.buffer, this.end, count);
    this.end += count;
  }

  public void SlideWindow()
  {
    Array.Copy(this.buffer, this.position - 8192, this.buffer, 0, 8192);
    for (int index = 0; index < 2048; ++index)
    {
      // Entries that would drop to 8192 or less fall out of the kept history and become the empty
      // marker 0.
      int num = this.head[index] - 8192;
      if (num > 0)
        this.head[index] = (ushort) num;
      else
        this.head[index] = (ushort) 0;
    }
    for (int index = 0; index < 8192; ++index)
    {
      long num = this.chain[index] - 8192L;
      if (num > 0L)
        this.chain[index] = (ushort) num;
      else
        this.chain[index] = (ushort) 0;
    }
    this.position = 8192;
    this.end = this.position;
  }

  private uint UpdateHash(uint hash, byte value)
  {
    // After three updates, bytes a, b and c give ((a << 8) ^ (b << 4) ^ c); the & 2047 mask at
    // each use keeps only 11 bits.
    return hash << 4 ^ value;
  }

  private uint InsertString(ref uint hash)
  {
    // On entry the hash covers the bytes at position and position+1; this adds position+2 and
    // links position into that bucket's chain.
    hash = this.UpdateHash(hash, this.buffer[this.position + 2]);
    uint previous = this.head[(int) hash & 2047];
    this.head[(int) hash & 2047] = (ushort) this.position;
    this.chain[this.position & 8191] = (ushort) previous;
    return previous;
  }

  private void SkipMatched(ref uint hash, int length)
  {
    // Near the end of the buffered data, positions are skipped without hashing, because hashing
    // reads two bytes ahead.
    if (this.end - this.position <= length)
    {
      this.position += length - 1;
      return;
    }
    while (--length > 0)
    {
      this.InsertString(ref hash);
      ++this.position;
    }
  }

  internal bool NextToken(Token token)
  {
    uint hash = this.UpdateHash(0U, this.buffer[this.position]);
    hash = this.UpdateHash(hash, this.buffer[this.position + 1]);
    int matchLength;
    int matchDistance = 0;
    // With three or fewer bytes pending, no hash is inserted and no match is searched, so the byte
    // goes out as a literal.
    if (this.end - this.position <= 3)
    {
      matchLength = 0;
    }
    else
    {
      int index = (int) this.InsertString(ref hash);
      if (index != 0)
      {
        matchLength = this.FindLongestMatch(index, out matchDistance, 32, 32);
        // A match may run into stale bytes past end, so it is clipped to the pending data.
        if (this.position + matchLength > this.end)
          matchLength = this.end - this.position;
      }
      else
        matchLength = 0;
    }
    if (matchLength < 3)
    {
      token.Kind = TokenKind.Literal;
      token.Literal = this.buffer[this.position];
      ++this.position;
    }
    else
    {
      ++this.position;
      // Matches longer than 6 bytes are taken at once; shorter ones are checked against a match
      // starting one byte later.
      if (matchLength > 6)
      {
        token.Kind = TokenKind.Match;
        token.Distance = matchDistance;
        token.Length = matchLength;
        this.SkipMatched(ref hash, matchLength);
      }
      else
      {
        int nextDistance = 0;
        int nextLength;
        int index = (int) this.InsertString(ref hash);
        if (index != 0)
        {
          // A first match of 4 or more bytes shortens the chain walk from 32 to 8 links.
          nextLength = this.FindLongestMatch(index, out nextDistance, matchLength < 4 ? 32 : 8, 32);
          if (this.position + nextLength > this.end)
            nextLength = this.end - this.position;
        }
        else
          nextLength = 0;
        // The later match is longer, so the skipped byte goes out as a literal inside the same
        // LiteralMatch token.
        if (nextLength > matchLength)
        {
          token.Kind = TokenKind.LiteralMatch;
          token.Literal = this.buffer[this.position - 1];
          token.Distance = nextDistance;
          token.Length = nextLength;
          ++this.position;
          matchLength = nextLength;
          this.SkipMatched(ref hash, matchLength);
        }
        else
        {
          token.Kind = TokenKind.Match;
          token.Distance = matchDistance;
          token.Length = matchLength;
          // One fewer position is left to skip, because the second position was already hashed
          // during the lazy search.
          --matchLength;
          ++this.position;
          this.SkipMatched(ref hash, matchLength);
        }
      }
    }
    // Position can reach 16384 only when end is also 16384, so nothing is pending when the window
    // slides.
    if (this.position == 16384)
      this.SlideWindow();
    return true;
  }

  private int FindLongestMatch(int candidate, out int distance, int maxChain, int niceLength)
  {
    int bestLength = 0;
    int bestPosition = 0;
    // Only candidates within 8192 bytes behind the current position are used.
    int limit = this.position - 8192;
    byte next = this.buffer[this.position];
    while (candidate > limit)
    {
      // Cheap rejection: a candidate can only beat bestLength if it matches the byte at offset
      // bestLength.
      if (this.buffer[candidate + bestLength] == next)
      {
        int index = 0;
        while (index < 258 && this.buffer[this.position + index] == this.buffer[candidate + index])
          ++index;
        if (index > bestLength)
        {
          bestLength = index;
          bestPosition = candidate;
          // A match longer than 32 bytes ends the chain walk.
          if (index > 32)
            break;
          next = this.buffer[this.position + index];
        }
      }
      if (--maxChain == 0)
        break;
      candidate = this.chain[candidate & 8191];
    }
    // Stored as the gap minus one: a candidate 100 bytes back gives 99.
    distance = this.position - bestPosition - 1;
    return bestLength == 3 && distance >= 16384 ? 0 : bestLength;
  }
}
