/*
 * Decodes a JP2 file into one buffer of interleaved 8-bit samples. The constructor runs every
 * stage in a fixed order. It checks the signature and file-type boxes, walks the remaining boxes
 * up to the codestream box, and parses the codestream main header and each tile-part. Code blocks
 * are decoded with the arithmetic decoder as their packets arrive. Each tile then gets
 * dequantisation, the inverse wavelet, the component transform and the level shift before all
 * samples are copied into a MemoryStream. All parsed state lives in one shared CodestreamInfo
 * whose tiles, components, resolutions, subbands and code blocks must be set up before packets are
 * read.
 */
using System;
using System.IO;

/// <summary>
/// An instance decodes its whole stream inside the constructor, so once it exists only
/// DecodedOutput is left to use.
/// </summary>
class Jp2Decoder
{
  /// <summary>
  /// The stages must run in this order: imDecInfoLogger is created only after the box signature
  /// check, and every later stage reads or fills it. A false result from any stage throws
  /// NotImplementedException instead of leaving partial output.
  /// </summary>
  public Jp2Decoder(Stream stream)
  {

    // Read header

    if(!ReadStreamHeader(stream))
      throw new NotImplementedException();

    // Must exist before ReadMainHeader, because the colour box reader and all marker segment
    // readers store their results in it.
    imDecInfoLogger = new CodestreamInfo();

    // Read main header

    if(!ReadMainHeader(stream))
      throw new NotImplementedException();


    // Read all tiles
    if(!DecompressTiles())
      throw new NotImplementedException();

    // Generate MemoryStream from the decoded tiles.
    decompressedStream = GenerateMemoryStream();

  }
  /// <summary>
  /// Returns the stream built in the constructor; MemoryStream.Write leaves the position at the
  /// end, so a reader has to rewind it first.
  /// </summary>
  internal MemoryStream DecodedOutput
  {
    get
    {
      return decompressedStream;
    }
  }

  /// <summary>
  /// The output is row-major with components interleaved per pixel, so for three components it
  /// holds c0,c1,c2 of pixel (0,0), then of pixel (1,0), and so on. Each tile writes only its own
  /// rectangle of the reference grid, so the buffer is fully written only where tiles cover the
  /// image area.
  /// </summary>
  private MemoryStream GenerateMemoryStream()
  {
    MemoryStream decompressedFormattedImageData = new MemoryStream();

    // Width and Height from SIZ are the far edges of the reference grid, so the image size
    // subtracts the image offset; Width 640 with OffsetX 40 gives 600 columns.
    int imageWidth = imDecInfoLogger.Width - imDecInfoLogger.OffsetX;
    int imageHeight = imDecInfoLogger.Height - imDecInfoLogger.OffsetY;
    int componentCount = imDecInfoLogger.ComponentCount;
    byte[] image = new byte[imageWidth * imageHeight * componentCount];
    foreach(Tile tile in imDecInfoLogger.Tiles)
    {
      for(int y = tile.Y0; y < tile.Y1; y++)
      {
        for(int x = tile.X0; x < tile.X1; x++)
        {
          for(int component = 0; component < componentCount; component++)
          {
            TileComponent tileComponent = tile.Components[component];
            // Maps a reference grid column to a column of a subsampled component, clamped into the
            // component's bounds and made relative to its origin. With SubsamplingX 2 and
            // component X0 0, x 7 gives 3, so two neighbouring pixels share one sample. Division
            // here floors while component bounds were made with a ceiling division, and the clamp
            // keeps the index inside the sample array.
            int sampleX = Math.Min(Math.Max(x / tileComponent.SubsamplingX, tileComponent.X0), tileComponent.X1 - 1) - tileComponent.X0;
            int sampleY = Math.Min(Math.Max(y / tileComponent.SubsamplingY, tileComponent.Y0), tileComponent.Y1 - 1) - tileComponent.Y0;
            // Pixel index relative to the image origin, not the grid origin, matching the buffer
            // size computed above.
            int pixel = (y - imDecInfoLogger.OffsetY) * imageWidth + (x - imDecInfoLogger.OffsetX);
            // The byte cast keeps only the low 8 bits, so components with a precision above 8 wrap
            // instead of being scaled down.
            image[pixel * componentCount + component] = (byte)tileComponent.Samples[sampleY * (tileComponent.X1 - tileComponent.X0) + sampleX];
          }
        }
      }
    }
    decompressedFormattedImageData.Write(image, 0, image.Length);

    return decompressedFormattedImageData;
  }

  /// <summary>
  /// Only the types of the first two boxes are checked; their contents are not validated. A false
  /// result makes the constructor throw.
  /// </summary>
  private bool ReadStreamHeader(Stream stream)
  {
    // One reader is reused for both boxes, so each ReadBoxHeader call moves on to the next box in
    // the stream.
    BoxReader mBox = new BoxReader();
    // The first box in JPEG2000part1 must be the signature (JP) box
    mBox.ReadBoxHeader(stream);

    if(mBox.Type != BoxType.JP2_JP)
      return false;

    // We do not really care about the signature box because it does not
    // hold any data except a signature, that is always there :),
    // so we go on to the next box.
    mBox.ReadBoxHeader(stream);

    // The second box must be a ftyp (file type) box. It specifies
    // the features of the codestream
    if(mBox.Type != BoxType.JP2_FTYP)
      return false;

    return true;
  }
  /// <summary>
  /// Dispatches each box by type until the codestream box has been handled. Box types with empty
  /// cases and types not listed are passed over without parsing here. If ReadBoxHeader stops
  /// returning true before a codestream box appears, the loop ends and the method still returns
  /// true.
  /// </summary>
  private bool ReadMainHeader(Stream stream)
  {
    // Reads the remaining boxes and sets up the decoder/codestream info
    // structure until the codestream has been read
    BoxReader mBox = new BoxReader();
    bool codestreamDone = false;
    while(mBox.ReadBoxHeader(stream))
    {
      switch(mBox.Type)
      {
        // The codestream is parsed straight from the outer stream rather than from box Content,
        // since it carries all the tile data.
        case BoxType.JP2_CODESTREAM:
          if(!ReadCodestream(stream))
            return false;
          codestreamDone = true;
          break;
        case BoxType.JP2_IHDR:
          if(!ReadImageHeaderBox(mBox))
            return false;
          break;
        // The bits-per-component, palette, channel definition and component mapping boxes are
        // recognised but not parsed.
        case BoxType.JP2_BPCC:
          break;
        case BoxType.JP2_COLR:
          if(!ReadColourBox(mBox))
            return false;
          break;
        case BoxType.JP2_PCLR:
          break;
        case BoxType.JP2_CDEF:
          break;
        case BoxType.JP2_CMAP:
          break;
        case BoxType.JP2_RESD:
          // The resolution box result is not checked, so nothing read here can stop decoding.
          ReadResolutionBox(mBox);
          break;
      }

      if(codestreamDone)
        break;
    }

    return true;
  }
  /// <summary>
  /// Reads four 16-bit fields in the order vertical numerator, vertical denominator, horizontal
  /// numerator, horizontal denominator, then two 8-bit exponents, all from the box content.
  /// </summary>
  private void ReadResolutionBox(BoxReader box)
  {
    int verticalNumerator = 0;
    int verticalDenominator = 0;
    int horizontalNumerator = 0;
    int horizontalDenominator = 0;
    int verticalExponent = 0;
    int horizontalExponent = 0;
    StreamReader.ReadUInt16(box.Content, ref verticalNumerator);
    StreamReader.ReadUInt16(box.Content, ref verticalDenominator);
    StreamReader.ReadUInt16(box.Content, ref horizontalNumerator);
    StreamReader.ReadUInt16(box.Content, ref horizontalDenominator);
    StreamReader.ReadUInt8(box.Content, ref verticalExponent);
    StreamReader.ReadUInt8(box.Content, ref horizontalExponent);

    // conversions
    int divd = (int)(verticalNumerator / verticalDenominator * Math.Pow(10, verticalExponent));
    int divdy = (int)(horizontalNumerator / horizontalDenominator * Math.Pow(10, horizontalExponent));
  }
  /// <summary>
  /// Reads the header fields in box order, height before width, followed by component count, bits
  /// per component, compression type and two flags. The geometry used for decoding comes from the
  /// SIZ marker segment, not from this box, and the method returns true whatever the reads report.
  /// </summary>
  private bool ReadImageHeaderBox(BoxReader box)
  {
    int height = 0;
    int width = 0;
    int componentCount = 0;
    int bitsPerComponent = 0;
    int compression = 0;
    int colourspaceUnknown = 0;
    int intellectualProperty = 0;
    StreamReader.ReadUInt32(box.Content, ref height);
    StreamReader.ReadUInt32(box.Content, ref width);
    StreamReader.ReadUInt16(box.Content, ref componentCount);
    StreamReader.ReadUInt8(box.Content, ref bitsPerComponent);
    StreamReader.ReadUInt8(box.Content, ref compression);
    StreamReader.ReadUInt8(box.Content, ref colourspaceUnknown);
    StreamReader.ReadUInt8(box.Content, ref intellectualProperty);
    return true;
  }
  /// <summary>
  /// Reads the three leading bytes and stores the method and precedence in ImageHeader. Only method
  /// 1 goes on to read an enumerated colour space; other method values read nothing further from
  /// the box.
  /// </summary>
  private bool ReadColourBox(BoxReader box)
  {
    int method = 0;
    int precedence = 0;
    int approximation = 0;
    if(!StreamReader.ReadUInt8(box.Content, ref method) || !StreamReader.ReadUInt8(box.Content, ref precedence) || !StreamReader.ReadUInt8(box.Content, ref approximation))
      return false;
    imDecInfoLogger.ImageHeader.Method = method;
    imDecInfoLogger.ImageHeader.Precedence = precedence;

    // Only the enumerated colour space method carries further data
    if(imDecInfoLogger.ImageHeader.Method == 1 && !ReadEnumeratedColourSpace(box))
      return false;
    return true;
  }
  /// <summary>
  /// Reads a 32-bit colour space code into ImageHeader.ColourSpec and accepts only the codes listed
  /// below. For CIELab, a content length of 35 is 3 method bytes, 4 code bytes and seven 32-bit
  /// parameters. A length of exactly 7 means the code alone, so default parameters are filled in.
  /// Any other length fails.
  /// </summary>
  private bool ReadEnumeratedColourSpace(BoxReader box)
  {
    int colourSpace = 0;
    if(!StreamReader.ReadUInt32(box.Content, ref colourSpace))
      return false;
    imDecInfoLogger.ImageHeader.ColourSpec.Type = (ColourSpecType)colourSpace;

    switch(imDecInfoLogger.ImageHeader.ColourSpec.Type)
    {
      case ColourSpecType.CIELab:
        if(box.ContentLength == 35)
        {
          // Parameters are read in the order range and offset for L, then A, then B, then the
          // illuminant, straight into the shared colour spec.
          if(!StreamReader.ReadUInt32(box.Content, ref imDecInfoLogger.ImageHeader.ColourSpec.Parameters.RangeL)
            || !StreamReader.ReadUInt32(box.Content, ref imDecInfoLogger.ImageHeader.ColourSpec.Parameters.OffsetL)
            || !StreamReader.ReadUInt32(box.Content, ref imDecInfoLogger.ImageHeader.ColourSpec.Parameters.RangeA)
            || !StreamReader.ReadUInt32(box.Content, ref imDecInfoLogger.ImageHeader.ColourSpec.Parameters.OffsetA)
            || !StreamReader.ReadUInt32(box.Content, ref imDecInfoLogger.ImageHeader.ColourSpec.Parameters.RangeB)
            || !StreamReader.ReadUInt32(box.Content, ref imDecInfoLogger.ImageHeader.ColourSpec.Parameters.OffsetB)
            || !StreamReader.ReadUInt32(box.Content, ref imDecInfoLogger.ImageHeader.ColourSpec.Parameters.Illuminant))
            return false;
          return true;
        }
        if(box.ContentLength != 7)
          return false;

        // Default parameters
        imDecInfoLogger.ImageHeader.ColourSpec.Parameters.RangeL = 100;
        imDecInfoLogger.ImageHeader.ColourSpec.Parameters.OffsetL = 0;
        imDecInfoLogger.ImageHeader.ColourSpec.Parameters.RangeA = 255;
        imDecInfoLogger.ImageHeader.ColourSpec.Parameters.OffsetA = 128;
        imDecInfoLogger.ImageHeader.ColourSpec.Parameters.RangeB = 255;
        imDecInfoLogger.ImageHeader.ColourSpec.Parameters.OffsetB = 96;
        imDecInfoLogger.ImageHeader.ColourSpec.Parameters.Illuminant = 0x443530; // "D50"
        return true;
      // These colour spaces carry no parameters, so storing the code is all that is needed.
      case ColourSpecType.Bilevel:
      case ColourSpecType.YCbCr1:
      case ColourSpecType.YCbCr2:
      case ColourSpecType.YCbCr3:
      case ColourSpecType.PhotoYCC:
      case ColourSpecType.CMY:
      case ColourSpecType.CMYK:
      case ColourSpecType.YCCK:
      case ColourSpecType.sRGB:
      case ColourSpecType.Greyscale:
      case ColourSpecType.sYCC:
      case ColourSpecType.esRGB:
      case ColourSpecType.ROMMRGB:
      case ColourSpecType.YPbPr112560:
      case ColourSpecType.YPbPr125050:
      case ColourSpecType.esYCC:
        return true;
      // An unlisted code fails the colour box and, through ReadMainHeader, the whole decode.
      default:
        return false;
    }
  }
  /// <summary>
  /// Works in two phases. In the main header, markers and their segments are read until SOT, and
  /// SIZ, COD and QCD must all have been seen. SIZ has to come before COD, COC, QCD and QCC,
  /// because it creates the tiles they write into. COC must follow COD to take effect, since COD
  /// rewrites every component. Tile-parts are then read back to back; the method succeeds only if
  /// the marker after the last one is EOC.
  /// </summary>
  private bool ReadCodestream(Stream stream)
  {
    int marker = 0;
    int length = 0;
    bool sotReached = false;
    bool sizRead = false;
    bool codRead = false;
    bool qcdRead = false;

    // Main header: read marker segments until the first tile-part starts
    do
    {
      // ReadMarker also reads the segment length, including the length's own two bytes, for every
      // marker that has one.
      if(!ReadMarker(stream, ref marker, ref length))
        return false;
      switch(marker)
      {
        case MarkerSot:
          sotReached = true;
          break;
        case MarkerSiz:
          sizRead = true;
          break;
        case MarkerCod:
          codRead = true;
          break;
        case MarkerQcd:
          qcdRead = true;
          break;
      }
      // For SOT the segment reader consumes nothing, so the stream is left at the SOT fields that
      // ReadTilePart reads first.
      if(!ReadMarkerSegment(stream, marker, length))
        return false;
    } while(!sotReached);

    if(!codRead || !qcdRead || !sizRead || !sotReached)
      return false;

    // Tile-parts follow each other until the end of codestream marker
    do
    {
      // ReadTilePart reads through the tile-part's packet data, so the next marker read finds
      // either the next SOT or EOC.
      if(!ReadTilePart(stream))
        return false;
      if(!ReadMarker(stream, ref marker, ref length))
        return false;
    } while(marker == MarkerSot);

    return marker == MarkerEoc;
  }
  /// <summary>
  /// Reads the remaining SOT fields, rejects a tile index outside the tile grid, and then reads the
  /// tile-part's own marker segments up to SOD, subtracting each from the tile-part length. For
  /// example, a tile-part length of 1000 leaves 988 after the SOT header. A following COD segment
  /// of length 12 costs 14, and SOD costs 2, leaving 972 bytes of packet data for DecodeTile.
  /// </summary>
  private bool ReadTilePart(Stream stream)
  {
    int tileIndex = 0;
    int tilePartLength = 0;
    int tilePartIndex = 0;
    int tilePartCount = 0;
    if(!StreamReader.ReadUInt16(stream, ref tileIndex) || !StreamReader.ReadUInt32(stream, ref tilePartLength) || !StreamReader.ReadUInt8(stream, ref tilePartIndex) || !StreamReader.ReadUInt8(stream, ref tilePartCount))
      return false;
    // A tile index equal to or beyond TilesAcross times TilesDown fails the tile-part.
    if(tileIndex >= imDecInfoLogger.TilesAcross * imDecInfoLogger.TilesDown)
      return false;

    // The length counts from the start of the SOT marker segment
    tilePartLength -= 12;
    int marker = 0;
    int length = 0;
    bool sodReached = false;
    do
    {
      if(!ReadMarker(stream, ref marker, ref length))
        return false;
      // Each segment costs its length plus the two marker bytes; SOD has length 0 and costs 2.
      tilePartLength -= length + 2;
      if(marker == MarkerSod)
        sodReached = true;
      if(!ReadMarkerSegment(stream, marker, length))
        return false;
    } while(!sodReached);

    // Only the first tile-part of a tile sets up its geometry and buffers; later tile-parts
    // continue with the progression counters and code block state left by earlier ones.
    if(tilePartIndex == 0)
      InitializeTile(stream, tileIndex);

    return DecodeTile(stream, tileIndex, tilePartLength);
  }
  /// <summary>
  /// For each tile, components are dequantised and inverse-wavelet transformed first, then the
  /// component transform combines them, and the level shift comes last. The level shift also drops
  /// the 16 fractional bits of the irreversible path, so it has to run after the colour transform
  /// has used them.
  /// </summary>
  private bool DecompressTiles()
  {
    foreach(Tile tile in imDecInfoLogger.Tiles)
    {
      foreach(TileComponent component in tile.Components)
        ReconstructComponent(component);

      if(!ApplyComponentTransform(tile))
        return false;

      foreach(TileComponent component in tile.Components)
        ApplyLevelShift(component);
    }
    return true;
  }
  /// <summary>
  /// Runs only when the tile's COD asked for a component transform; otherwise samples are left as
  /// they are. At least three components with matching subsampling are required. Their dimensions
  /// are all taken from component 0, and the irreversible or reversible formula is chosen by
  /// component 0's Transform value.
  /// </summary>
  private bool ApplyComponentTransform(Tile tile)
  {
    if(tile.ComponentTransform != 1)
      return true;
    if(imDecInfoLogger.ComponentCount < 3)
      return false;

    TileComponent[] components = tile.Components;
    if(components[0].SubsamplingX != components[1].SubsamplingX || components[0].SubsamplingY != components[1].SubsamplingY
      || components[2].SubsamplingX != components[1].SubsamplingX || components[2].SubsamplingY != components[1].SubsamplingY)
      return false;

    int width = components[0].X1 - components[0].X0;
    int height = components[0].Y1 - components[0].Y0;
    int index = 0;
    if(components[0].Transform == 0)
    {
      // Irreversible colour transform
      for(int y = 0; y < height; y++)
      {
        for(int x = 0; x < width; x++, index++)
        {
          int luma = components[0].Samples[index];
          int cb = components[1].Samples[index];
          int cr = components[2].Samples[index];
          // Adding 0.5 before the truncating cast rounds non-negative results to nearest; negative
          // results are truncated toward zero after the shift.
          components[0].Samples[index] = (int)(luma + 1.402 * cr + 0.5);
          components[1].Samples[index] = (int)(luma - 0.34413 * cb - 0.71414 * cr + 0.5);
          components[2].Samples[index] = (int)(luma + 1.772 * cb + 0.5);
        }
      }
    }
    else
    {
      // Reversible colour transform
      for(int y = 0; y < height; y++)
      {
        for(int x = 0; x < width; x++, index++)
        {
          int luma = components[0].Samples[index];
          int cb = components[1].Samples[index];
          int cr = components[2].Samples[index];
          // Reversible transform with an arithmetic shift: Y 100, Cb 10, Cr -6 gives green 100 -
          // (4 >> 2) = 99, blue 10 + 99 = 109, red -6 + 99 = 93. The three inputs are held in
          // locals before any sample is overwritten.
          int green = luma - ((cr + cb) >> 2);
          components[1].Samples[index] = green;
          components[2].Samples[index] = cb + green;
          components[0].Samples[index] = cr + green;
        }
      }
    }
    return true;
  }
  /// <summary>
  /// Irreversible-path samples first lose their 16 fractional bits. Signed components are then
  /// clamped to their signed range: precision 8 gives -128 to 127. Unsigned components get half
  /// their range added and are clamped to 0..2^P-1, so with precision 8 a value of -3 becomes 125.
  /// </summary>
  private void ApplyLevelShift(TileComponent component)
  {
    int width = component.X1 - component.X0;
    int height = component.Y1 - component.Y0;
    int index = 0;
    if(component.Signed)
    {
      int min = -(1 << (component.Precision - 1));
      int max = -min - 1;
      for(int y = 0; y < height; y++)
      {
        for(int x = 0; x < width; x++)
        {
          int value = component.Samples[index];
          if(component.Transform == 0)
            value >>= 16;
          value = Math.Max(value, min);
          value = Math.Min(value, max);
          component.Samples[index++] = value;
        }
      }
      return;
    }

    int maxValue = (1 << component.Precision) - 1;
    int shift = 1 << (component.Precision - 1);
    for(int y = 0; y < height; y++)
    {
      for(int x = 0; x < width; x++)
      {
        int value = component.Samples[index];
        if(component.Transform == 0)
          value >>= 16;
        value += shift;
        value = Math.Max(value, 0);
        value = Math.Min(value, maxValue);
        component.Samples[index++] = value;
      }
    }
  }
  /// <summary>
  /// Only the single band of resolution 0 is dequantised here; the detail bands of every later
  /// level are copied in by InverseWavelet through CopyHighBands. The result of bits is the number
  /// of magnitude bit planes the band can have.
  /// </summary>
  private void ReconstructComponent(TileComponent component)
  {
    Subband lowBand = component.Resolutions[0].SubbandSet.Subbands[0];
    // The quantisation byte keeps the style in its low 5 bits and the guard bits in bits 5 to 7,
    // so 0x42 means style 2 with 2 guard bits.
    int style = component.QuantizationStyle & 31;
    int guardBits = component.QuantizationStyle >> 5 & 7;
    int bits;
    double stepSize = 0;
    if(style == 0)
    {
      // Without quantisation each step entry is one byte with the exponent in its upper 5 bits:
      // 0x48 gives exponent 9, so with 2 guard bits the band has 10 bit planes.
      int exponent = component.StepSizes[0] >> 3 & 31;
      bits = guardBits + exponent - 1;
    }
    else
    {
      bits = guardBits - 1 + component.Precision;
      // Only the low 11 mantissa bits are used, giving a factor of 1 + mantissa/2048; a mantissa
      // of 1024 scales by 1.5.
      stepSize = (2048 + (component.StepSizes[0] & 2047)) / 2048d;
    }
    // On the irreversible path samples carry 16 fractional bits, so every value is built 16 bits
    // further left.
    if(component.Transform == 0)
      bits += 16;

    CopyLowBand(component, lowBand, lowBand.CodeBlocks, bits, style, stepSize);
    InverseWavelet(component);
  }
  /// <summary>
  /// Writes each code block's dequantised coefficients into the component buffer relative to the
  /// subband origin. The full component width is used as the row stride, so the low band sits
  /// compact at the top-left until the inverse wavelet spreads it out. Block samples are stored
  /// with a row stride of 2^BlockWidthExponent even when an edge block is narrower.
  /// </summary>
  private void CopyLowBand(TileComponent component, Subband subband, CodeBlock[] blocks, int bits, int style, double stepSize)
  {
    int blockIndex = 0;
    int stride = (int)Math.Pow(2, component.BlockWidthExponent);
    int width = component.X1 - component.X0;
    for(int row = 0; row < subband.BlocksDown; row++)
    {
      for(int column = 0; column < subband.BlocksAcross; column++, blockIndex++)
      {
        CodeBlock block = blocks[blockIndex];
        int rowStart = 0;
        for(int y = block.Y0; y < block.Y1; y++, rowStart += stride)
        {
          // Start of this block row inside the component buffer; blocks are visited row-major in
          // the same order CreateCodeBlocks built them.
          int target = (y - subband.Y0) * width + (block.X0 - subband.X0);
          int sample = rowStart;
          for(int x = block.X0; x < block.X1; x++, sample++)
          {
            int value = block.Samples[sample].Magnitude;
            if(value != 0)
            {
              // The decoded bits are moved up to their bit plane, and half of the first undecoded
              // step is added as a midpoint. For example, bits 10, 2 zero planes, 5 decoded planes
              // and magnitude 22 give shift 3 and value 22 << 3 + 4 = 180. A negative shift drops
              // the excess low bits instead.
              int shift = bits - (block.ZeroBitPlanes + block.Samples[sample].BitPlanes);
              if(shift > 0)
                value = (value << shift) + (1 << (shift - 1));
              else
                value >>= -shift;
              if(style == 0)
              {
                if(component.Transform == 0)
                  value &= -65536;
              }
              else
              {
                // The scaled value is truncated toward zero by the cast.
                value = (int)(value * stepSize);
              }
              // The sign is applied last, so the shift and scaling above work on a non-negative
              // magnitude.
              if((block.Samples[sample].Flags & NegativeFlag) != 0)
                value = -value;
            }
            // A zero magnitude skips the reconstruction and is stored as 0.
            component.Samples[target++] = value;
          }
        }
      }
    }
  }
  /// <summary>
  /// Works from level 1 up to Levels, each level doubling the resolution in place in the component
  /// buffer. A level's output area is the next resolution's bounds, or the whole component for the
  /// last level. With Levels 0 nothing runs, and the copied low band is the final result.
  /// </summary>
  private void InverseWavelet(TileComponent component)
  {
    for(int level = 1; level <= component.Levels; level++)
    {
      Resolution resolution = component.Resolutions[level];
      int x0, y0, x1, y1;
      if(level == component.Levels)
      {
        x0 = component.X0;
        x1 = component.X1;
        y0 = component.Y0;
        y1 = component.Y1;
      }
      else
      {
        x0 = component.Resolutions[level + 1].X0;
        x1 = component.Resolutions[level + 1].X1;
        y0 = component.Resolutions[level + 1].Y0;
        y1 = component.Resolutions[level + 1].Y1;
      }
      InverseTransformLevel(component, level, resolution, x0, y0, x1, y1);
    }
  }
  /// <summary>
  /// The low band of this level lies compact at the top-left, relative to the resolution origin. It
  /// is moved to the even positions (2x - x0, 2y - y0) of the output area. Walking backwards reads
  /// each source before it is overwritten, because target offsets grow at least as fast as source
  /// offsets. The detail bands then fill the odd positions, and a 1-D inverse runs over every row
  /// and then every column of the output area.
  /// </summary>
  private void InverseTransformLevel(TileComponent component, int level, Resolution resolution, int x0, int y0, int x1, int y1)
  {
    int width = component.X1 - component.X0;

    // Spread the low band over the even positions, starting at the end
    for(int y = resolution.Y1 - 1; y >= resolution.Y0; y--)
    {
      for(int x = resolution.X1 - 1; x >= resolution.X0; x--)
        component.Samples[(2 * y - y0) * width + (2 * x - x0)] = component.Samples[(y - resolution.Y0) * width + (x - resolution.X0)];
    }

    // Must run after the low band has been spread, since it writes into the gaps between the
    // spread samples.
    CopyHighBands(component, resolution, level, x0, y0, x1, y1);

    int start = 0;
    for(int row = 0; row < y1 - y0; row++)
    {
      // Rows are processed first, with step 1 and coordinates x0..x1 so the filter knows each
      // sample's parity.
      InverseTransform1D(component, start, 1, x0, x1);
      start += width;
    }
    start = 0;
    for(int column = 0; column < x1 - x0; column++)
    {
      // Columns follow, with a step of one full row through the buffer.
      InverseTransform1D(component, start, width, y0, y1);
      start++;
    }
  }
  /// <summary>
  /// Copies one line of samples into LineBuffer, extends it symmetrically at both ends, applies the
  /// inverse lifting steps in place and copies the results back. A line of one sample needs no
  /// filtering: an odd-coordinate sample is a high-pass value and is halved, and an even one stays
  /// as it is.
  /// </summary>
  private void InverseTransform1D(TileComponent component, int start, int step, int i0, int i1)
  {
    int count = i1 - i0;
    if(count == 1)
    {
      if((i0 & 1) != 0)
        component.Samples[start] >>= 1;
      return;
    }

    int[] buffer = component.LineBuffer;
    // Offset 3 for an even start and 4 for an odd start makes buffer index and coordinate always
    // differ in parity. Odd buffer slots therefore hold low-pass samples (even coordinates), and
    // even slots hold high-pass samples.
    int offset = 3 + (i0 & 1);
    int end = offset + count;
    for(int i = 0; i < count; i++)
      buffer[offset + i] = component.Samples[start + i * step];
    // The first slot past the line mirrors the sample before the last one, symmetric about the
    // last sample. ExtendRight must fill the next slots before ExtendLeft, because on short lines
    // the left mirror reads slots that lie past the end.
    buffer[end] = buffer[end - 2];
    ExtendRight(component, i0, i1, offset, end);
    ExtendLeft(component, offset);

    // The irreversible branch first scales low-pass slots by LowpassScale and high-pass slots by
    // HighpassScale. It then runs four lifting steps, alternating odd and even slots. Each step's
    // range is one slot narrower on each side, because the outermost values of the step before are
    // no longer needed.
    if(component.Transform == 0)
    {
      // 9-7 irreversible filter
      for(int i = 1; i <= end + 2; i += 2)
        buffer[i] = (int)(Jpeg2000Constants.LowpassScale * buffer[i]);
      for(int i = 0; i <= end + 3; i += 2)
        buffer[i] = (int)(Jpeg2000Constants.HighpassScale * buffer[i]);
      for(int i = 1; i <= end + 2; i += 2)
        buffer[i] = (int)(buffer[i] - Jpeg2000Constants.LiftingDelta * (buffer[i - 1] + buffer[i + 1]));
      for(int i = 2; i <= end + 1; i += 2)
        buffer[i] = (int)(buffer[i] - Jpeg2000Constants.LiftingGamma * (buffer[i - 1] + buffer[i + 1]));
      for(int i = 3; i <= end; i += 2)
        buffer[i] = (int)(buffer[i] - Jpeg2000Constants.LiftingBeta * (buffer[i - 1] + buffer[i + 1]));
      for(int i = 4; i <= end - 1; i += 2)
        buffer[i] = (int)(buffer[i] - Jpeg2000Constants.LiftingAlpha * (buffer[i - 1] + buffer[i + 1]));
    }
    else
    {
      // 5-3 reversible filter
      for(int i = 3; i <= end; i += 2)
        buffer[i] -= (buffer[i - 1] + buffer[i + 1] + 2) >> 2;
      // Second 5-3 step: each high-pass slot adds the floor of half the sum of its updated
      // neighbours. In the first step, a low-pass 10 between high-pass 4 and 6 became 10 - ((4 + 6
      // + 2) >> 2) = 7.
      for(int i = 4; i <= end; i += 2)
        buffer[i] += (buffer[i - 1] + buffer[i + 1]) >> 1;
    }

    for(int i = 0; i < count; i++)
      component.Samples[start + i * step] = buffer[offset + i];
  }
  /// <summary>
  /// Fills the three slots after the first mirrored slot, symmetric about the last sample,
  /// reflecting again at the start when the line is short. For two samples a b the line continues a
  /// b a b; for three samples a b c it continues b a b c; for four samples a b c d it continues c b
  /// a b; longer lines mirror end-3, end-4 and end-5.
  /// </summary>
  private void ExtendRight(TileComponent component, int i0, int i1, int offset, int end)
  {
    int[] buffer = component.LineBuffer;
    int count = i1 - i0;
    if(count == 2)
    {
      buffer[end + 1] = buffer[offset + 1];
      buffer[end + 2] = buffer[offset];
      buffer[end + 3] = buffer[offset + 1];
      return;
    }
    buffer[end + 1] = buffer[end - 3];
    if(count == 3)
    {
      buffer[end + 2] = buffer[offset + 1];
      buffer[end + 3] = buffer[offset + 2];
      return;
    }
    buffer[end + 2] = buffer[end - 4];
    buffer[end + 3] = count != 4 ? buffer[end - 5] : buffer[offset + 1];
  }
  /// <summary>
  /// Mirrors the start about the first sample into the three slots before it. When the line starts
  /// at an odd coordinate (offset 4), slot 0 is filled too, so the 9-7 steps find a value there.
  /// </summary>
  private void ExtendLeft(TileComponent component, int offset)
  {
    int[] buffer = component.LineBuffer;
    buffer[offset - 1] = buffer[offset + 1];
    buffer[offset - 2] = buffer[offset + 2];
    buffer[offset - 3] = buffer[offset + 3];
    if(offset == 4)
      buffer[0] = buffer[offset + 4];
  }
  /// <summary>
  /// Dequantises the three detail bands of one level into the odd positions of the output area.
  /// Without quantisation each band has its own exponent at StepSizes[3 * level - 2 + band], so
  /// level 1 uses entries 1 to 3 and entry 0 belongs to the low band. Style 1 always takes the
  /// mantissa from entry 0, and style 2 takes the band's own entry.
  /// </summary>
  private void CopyHighBands(TileComponent component, Resolution resolution, int level, int x0, int y0, int x1, int y1)
  {
    int style = component.QuantizationStyle & 31;
    int guardBits = component.QuantizationStyle >> 5 & 7;
    SubbandSet subbands = resolution.SubbandSet;
    for(int band = 0; band < 3; band++)
    {
      int bits;
      double stepSize;
      if(style == 0)
      {
        int exponent = component.StepSizes[3 * level - 2 + band] >> 3 & 31;
        bits = guardBits + exponent - 1;
        stepSize = 0;
      }
      else
      {
        // The bit count is one more than the low band's guard - 1 + precision, and band 2 (odd x,
        // odd y) gets one more again; this matches filter gains of 0, 1 and 2 bits.
        bits = guardBits + component.Precision;
        if(band == 2)
          bits++;
        int mantissa = component.StepSizes[style == 1 ? 0 : 3 * level - 2 + band];
        stepSize = (2048 + (mantissa & 2047)) / 2048d;
      }
      if(component.Transform == 0)
        bits += 16;
      CopyBand(component, subbands, band, bits, style, stepSize, x0, y0, x1, y1);
    }
  }
  /// <summary>
  /// Works like CopyLowBand, but writes every coefficient to an interleaved position two columns
  /// apart. Band 0 lands at odd columns of even rows, band 1 at even columns of odd rows, and band
  /// 2 at odd columns of odd rows. For example, band 0 sample (5, 3) with x0 = y0 = 0 goes to row
  /// 6, column 11.
  /// </summary>
  private void CopyBand(TileComponent component, SubbandSet subbands, int band, int bits, int style, double stepSize, int x0, int y0, int x1, int y1)
  {
    int offsetX = (band & 1) != 0 ? 0 : 1;
    int offsetY = band > 0 ? 1 : 0;
    Subband subband = subbands.Subbands[band];
    CodeBlock[] blocks = subband.CodeBlocks;
    int blockIndex = 0;
    int stride = (int)Math.Pow(2, component.BlockWidthExponent);
    int width = component.X1 - component.X0;
    for(int row = 0; row < subband.BlocksDown; row++)
    {
      for(int column = 0; column < subband.BlocksAcross; column++, blockIndex++)
      {
        CodeBlock block = blocks[blockIndex];
        int rowStart = 0;
        for(int y = block.Y0; y < block.Y1; y++, rowStart += stride)
        {
          int target = (2 * y + offsetY - y0) * width + (2 * block.X0 + offsetX - x0);
          int sample = rowStart;
          for(int x = block.X0; x < block.X1; x++, sample++)
          {
            int value = block.Samples[sample].Magnitude;
            if(value != 0)
            {
              int shift = bits - (block.ZeroBitPlanes + block.Samples[sample].BitPlanes);
              if(shift > 0)
                value = (value << shift) + (1 << (shift - 1));
              else
                value >>= -shift;
              if(style == 0)
              {
                if(component.Transform == 0)
                  value &= -65536;
              }
              else
              {
                value = (int)(value * stepSize);
              }
              if((block.Samples[sample].Flags & NegativeFlag) != 0)
                value = -value;
            }
            component.Samples[target] = value;
            target += 2;
          }
        }
      }
    }
  }
  /// <summary>
  /// Reads packets until the tile-part's byte count is used up. Each packet belongs to the
  /// component and resolution named by the tile's progression counters, and it covers every code
  /// block of that resolution's subbands, since no position is tracked. The header is read through
  /// PacketBitReader, bounded by the remaining length, then the code block data, and then the
  /// counters move on.
  /// </summary>
  private bool DecodeTile(Stream stream, int index, int length)
  {
    Tile tile = imDecInfoLogger.Tiles[index];

    while(length > 0)
    {
      TileComponent component = tile.Components[tile.ComponentIndex];
      Resolution resolution = component.Resolutions[tile.ResolutionIndex];
      SubbandSet subbands = resolution.SubbandSet;

      PacketBitReader.Begin(length);
      if(!ReadPacketHeader(stream, tile, subbands))
        return false;

      // number of bytes that are left
      length = PacketBitReader.End(stream);

      // ReadCodeBlocks lowers length by each included block's data length; its result is not
      // checked.
      ReadCodeBlocks(stream, component, resolution, subbands, tile.ResolutionIndex, ref length);
      AdvanceProgression(tile);
    }
    return true;
  }
  /// <summary>
  /// Steps the tile's counters, innermost first, according to the COD progression order. Position
  /// is not counted, so the loops are over layers, resolutions (MaxLevels + 1 of them) and
  /// components. For LRCP with 3 components, after component 2 of resolution 0 comes component 0 of
  /// resolution 1. When the outermost counter wraps, every counter is back at zero.
  /// </summary>
  private void AdvanceProgression(Tile tile)
  {
    int order = tile.ProgressionOrder;
    if(order == 0)
    {
      // Layer-resolution-component-position
      if(++tile.ComponentIndex != imDecInfoLogger.ComponentCount)
        return;
      tile.ComponentIndex = 0;
      if(++tile.ResolutionIndex != tile.MaxLevels + 1)
        return;
      tile.ResolutionIndex = 0;
      if(++tile.LayerIndex != tile.LayerCount)
        return;
      tile.LayerIndex = 0;
    }
    else if(order == 1)
    {
      // Resolution-layer-component-position
      if(++tile.ComponentIndex != imDecInfoLogger.ComponentCount)
        return;
      tile.ComponentIndex = 0;
      if(++tile.LayerIndex != tile.LayerCount)
        return;
      tile.LayerIndex = 0;
      if(++tile.ResolutionIndex == tile.MaxLevels + 1)
        tile.ResolutionIndex = 0;
    }
    else if(order == 2)
    {
      // Resolution-position-component-layer
      if(++tile.LayerIndex != tile.LayerCount)
        return;
      tile.LayerIndex = 0;
      if(++tile.ComponentIndex != imDecInfoLogger.ComponentCount)
        return;
      tile.ComponentIndex = 0;
      if(++tile.ResolutionIndex == tile.MaxLevels + 1)
        tile.ResolutionIndex = 0;
    }
    else if(order == 3 || order == 4)
    {
      // Position-component-resolution-layer and component-position-resolution-layer
      if(++tile.LayerIndex != tile.LayerCount)
        return;
      tile.LayerIndex = 0;
      if(++tile.ResolutionIndex != tile.MaxLevels + 1)
        return;
      tile.ResolutionIndex = 0;
      if(++tile.ComponentIndex == imDecInfoLogger.ComponentCount)
        tile.ComponentIndex = 0;
    }
  }
  /// <summary>
  /// Visits bands, rows and columns in the same order ReadCodeBlockHeaders did, so block data is
  /// read in the order its lengths were signalled. Resolution 0 has one band and every other
  /// resolution has three. A block marked Included then uses the one-bit inclusion code in later
  /// packets. The method returns true in every case.
  /// </summary>
  private bool ReadCodeBlocks(Stream stream, TileComponent component, Resolution resolution, SubbandSet subbands, int resolutionIndex, ref int length)
  {
    for(int band = 0; band < (resolutionIndex == 0 ? 1 : 3); band++)
    {
      Subband subband = subbands.Subbands[band];
      for(int row = 0; row < subband.BlocksDown; row++)
      {
        for(int column = 0; column < subband.BlocksAcross; column++)
        {
          CodeBlock block = subband.CodeBlocks[row * subband.BlocksAcross + column];
          if(block.InPacket > 0)
          {
            DecodeCodeBlock(stream, block, component, band, resolutionIndex);
            length = length - block.DataLength;
            block.Included = true;
          }
        }
      }
    }
    return true;
  }
  /// <summary>
  /// The loop variable only counts passes; each call dispatches on block.PassType, which DecodePass
  /// moves through cleanup, significance and refinement in turn.
  /// </summary>
  private void DecodeCodeBlock(Stream stream, CodeBlock block, TileComponent component, int band, int resolutionIndex)
  {
    PrepareDecoder(stream, block);
    for(int pass = 0; pass < block.PassCount; pass++)
      DecodePass(stream, block, block.PassType, component, band, resolutionIndex);
    block.Decoder.Finish();
  }
  /// <summary>
  /// A block's first contribution creates its decoder, loads DataLength bytes and sets up 19
  /// contexts, giving special starting states to context 0 and to contexts 17 and 18, which
  /// CleanupPass uses for run-length and position bits. Later contributions append their bytes to
  /// the same decoder, so decoding continues across layers without a reset.
  /// </summary>
  private void PrepareDecoder(Stream stream, CodeBlock block)
  {
    if(block.Decoder == null)
    {
      block.Decoder = new ArithmeticDecoder();
      block.Decoder.Load(stream, block.DataLength);
      block.Decoder.Start();
      block.Contexts = new ContextModel(19);
      block.Contexts.SetState(0, 4, 0);
      block.Contexts.SetState(17, 3, 0);
      block.Contexts.SetState(18, 46, 0);
    }
    else
    {
      block.Decoder.Append(block.DataLength);
    }
  }
  /// <summary>
  /// Incrementing the pass type relies on the enum order significance, refinement, cleanup. Cleanup
  /// goes back to significance, and blocks start at cleanup, so a block's first pass is a cleanup
  /// pass. The method returns true in every case.
  /// </summary>
  private bool DecodePass(Stream stream, CodeBlock block, SegmentMode pass, TileComponent component, int band, int resolutionIndex)
  {
    switch(pass)
    {
      case SegmentMode.SignificancePropagation:
        SignificancePass(block, component, band, resolutionIndex);
        block.PassType++;
        break;
      case SegmentMode.MagnitudeRefinement:
        RefinementPass(block, component, band, resolutionIndex);
        block.PassType++;
        break;
      case SegmentMode.Cleanup:
        CleanupPass(block, component, band, resolutionIndex);
        block.PassType = SegmentMode.SignificancePropagation;
        break;
    }
    return true;
  }
  /// <summary>
  /// Scans the block in stripes of four rows, and each stripe column by column, top to bottom.
  /// Samples that are already significant are skipped. A sample whose zero-coding context is 0 has
  /// no significant neighbour and is left for the cleanup pass. The others get a significance bit
  /// and, if that bit is 1, a sign bit. They are marked Visited so the refinement and cleanup
  /// passes of this bit plane leave them alone.
  /// </summary>
  private void SignificancePass(CodeBlock block, TileComponent component, int band, int resolutionIndex)
  {
    CodeBlockSample[] samples = block.Samples;
    int stride = (int)Math.Pow(2, component.BlockWidthExponent);
    int stripeStart = 0;
    // One stripe is four rows of 2^BlockWidthExponent samples each.
    for(int y = block.Y0; y < block.Y1; y += 4, stripeStart += 4 << component.BlockWidthExponent)
    {
      int column = stripeStart;
      for(int x = block.X0; x < block.X1; x++, column++)
      {
        int index = column;
        for(int k = 0; k < 4 && y + k < block.Y1; k++, index += stride)
        {
          if((samples[index].Flags & SignificantFlag) != 0)
            continue;

          int horizontal = 0;
          int vertical = 0;
          int diagonal = 0;
          // Sign sums start at 2 and move by -1 or +1 for each significant neighbour, so they stay
          // in 0..4 as indexes into SignContexts.
          int horizontalSign = 2;
          int verticalSign = 2;
          if(x > block.X0)
          {
            if((samples[index - 1].Flags & SignificantFlag) != 0)
            {
              horizontal++;
              horizontalSign += (samples[index - 1].Flags & NegativeFlag) != 0 ? -1 : 1;
            }
            // Adding the masked flag counts a neighbour, because SignificantFlag is 1.
            if(y + k > block.Y0)
              diagonal += samples[index - stride - 1].Flags & SignificantFlag;
            if(y + k < block.Y1 - 1)
              diagonal += samples[index + stride - 1].Flags & SignificantFlag;
          }
          if(x < block.X1 - 1)
          {
            if((samples[index + 1].Flags & SignificantFlag) != 0)
            {
              horizontal++;
              horizontalSign += (samples[index + 1].Flags & NegativeFlag) != 0 ? -1 : 1;
            }
            if(y + k > block.Y0)
              diagonal += samples[index - stride + 1].Flags & SignificantFlag;
            if(y + k < block.Y1 - 1)
              diagonal += samples[index + stride + 1].Flags & SignificantFlag;
          }
          if(y + k > block.Y0 && (samples[index - stride].Flags & SignificantFlag) != 0)
          {
            vertical++;
            verticalSign += (samples[index - stride].Flags & NegativeFlag) != 0 ? -1 : 1;
          }
          if(y + k < block.Y1 - 1 && (samples[index + stride].Flags & SignificantFlag) != 0)
          {
            vertical++;
            verticalSign += (samples[index + stride].Flags & NegativeFlag) != 0 ? -1 : 1;
          }

          // The band of resolution 0 is looked up with index 1.
          int context = Jpeg2000Constants.ZeroCodingContexts[horizontal, vertical, diagonal, resolutionIndex == 0 ? 1 : band];
          if(context != 0)
          {
            if(block.Decoder.DecodeBit((uint)context, block.Contexts) != 0)
            {
              // A newly significant sample gets a 1 appended to its magnitude and is marked for
              // its first refinement.
              samples[index].Flags |= SignificantFlag | FirstRefinementFlag;
              samples[index].Magnitude = samples[index].Magnitude << 1 | 1;
              context = Jpeg2000Constants.SignContexts[horizontalSign, verticalSign, 0];
              int signXor = Jpeg2000Constants.SignContexts[horizontalSign, verticalSign, 1];
              // The sign bit is XORed with the second SignContexts entry before it sets the
              // negative flag.
              if((block.Decoder.DecodeBit((uint)context, block.Contexts) ^ signXor) != 0)
                samples[index].Flags |= NegativeFlag;
            }
            // Every sample coded here counts the bit plane, so a zero magnitude still tracks how
            // many planes have passed.
            samples[index].BitPlanes++;
            samples[index].Flags |= VisitedFlag;
          }
        }
      }
    }
  }
  /// <summary>
  /// Refines only samples that are significant and were not made significant in this bit plane's
  /// significance pass. The first refinement of a sample uses context 15 if any of its eight
  /// neighbours is significant and 14 otherwise; every later refinement uses 16. The decoded bit is
  /// appended to the magnitude, and the sample is marked Visited so the cleanup pass skips it.
  /// </summary>
  private void RefinementPass(CodeBlock block, TileComponent component, int band, int resolutionIndex)
  {
    CodeBlockSample[] samples = block.Samples;
    int stride = (int)Math.Pow(2, component.BlockWidthExponent);
    int stripeStart = 0;
    for(int y = block.Y0; y < block.Y1; y += 4, stripeStart += 4 << component.BlockWidthExponent)
    {
      int column = stripeStart;
      for(int x = block.X0; x < block.X1; x++, column++)
      {
        int index = column;
        for(int k = 0; k < 4 && y + k < block.Y1; k++, index += stride)
        {
          if((samples[index].Flags & SignificantFlag) == 0 || (samples[index].Flags & VisitedFlag) != 0)
            continue;

          int context;
          if((samples[index].Flags & FirstRefinementFlag) != 0)
          {
            int neighbours = 0;
            if(x > block.X0)
            {
              neighbours += samples[index - 1].Flags & SignificantFlag;
              if(y + k > block.Y0)
                neighbours += samples[index - stride - 1].Flags & SignificantFlag;
              if(y + k < block.Y1 - 1)
                neighbours += samples[index + stride - 1].Flags & SignificantFlag;
            }
            if(x < block.X1 - 1)
            {
              neighbours += samples[index + 1].Flags & SignificantFlag;
              if(y + k > block.Y0)
                neighbours += samples[index - stride + 1].Flags & SignificantFlag;
              if(y + k < block.Y1 - 1)
                neighbours += samples[index + stride + 1].Flags & SignificantFlag;
            }
            if(y + k > block.Y0)
              neighbours += samples[index - stride].Flags & SignificantFlag;
            if(y + k < block.Y1 - 1)
              neighbours += samples[index + stride].Flags & SignificantFlag;
            context = neighbours != 0 ? 15 : 14;
          }
          else
          {
            context = 16;
          }
          samples[index].Magnitude = samples[index].Magnitude << 1 | block.Decoder.DecodeBit((uint)context, block.Contexts);
          samples[index].BitPlanes++;
          samples[index].Flags |= VisitedFlag;
          samples[index].Flags &= ~FirstRefinementFlag;
        }
      }
    }
  }
  /// <summary>
  /// Codes every sample in this bit plane that the other two passes did not visit, and clears
  /// Visited on the ones they did, so the next plane starts clean. A full column of four unvisited
  /// samples with no significant neighbour is first coded in run-length mode.
  /// </summary>
  private void CleanupPass(CodeBlock block, TileComponent component, int band, int resolutionIndex)
  {
    CodeBlockSample[] samples = block.Samples;
    int stride = (int)Math.Pow(2, component.BlockWidthExponent);
    int stripeStart = 0;
    for(int y = block.Y0; y < block.Y1; y += 4, stripeStart += 4 << component.BlockWidthExponent)
    {
      int column = stripeStart;
      for(int x = block.X0; x < block.X1; x++, column++)
      {
        // k counts samples at the top of this stripe column already handled by run-length
        // decoding; the loop below starts after them.
        int k = 0;
        int index;
        int context;
        int signXor;

        // Run-length mode for a whole column of four untouched samples without significant neighbours
        if(y + 3 < block.Y1
          && (samples[column].Flags & VisitedFlag) == 0
          && (samples[column + stride].Flags & VisitedFlag) == 0
          && (samples[column + 2 * stride].Flags & VisitedFlag) == 0
          && (samples[column + 3 * stride].Flags & VisitedFlag) == 0
          && (x == block.X0 || y == block.Y0 || (samples[column - stride - 1].Flags & SignificantFlag) == 0)
          && (y == block.Y0 || (samples[column - stride].Flags & SignificantFlag) == 0)
          && (x == block.X1 - 1 || y == block.Y0 || (samples[column - stride + 1].Flags & SignificantFlag) == 0)
          && (x == block.X0 || (samples[column - 1].Flags & SignificantFlag) == 0
            && (samples[column + stride - 1].Flags & SignificantFlag) == 0
            && (samples[column + 2 * stride - 1].Flags & SignificantFlag) == 0
            && (samples[column + 3 * stride - 1].Flags & SignificantFlag) == 0)
          && (x == block.X1 - 1 || (samples[column + 1].Flags & SignificantFlag) == 0
            && (samples[column + stride + 1].Flags & SignificantFlag) == 0
            && (samples[column + 2 * stride + 1].Flags & SignificantFlag) == 0
            && (samples[column + 3 * stride + 1].Flags & SignificantFlag) == 0)
          && (x == block.X0 || y + 4 == block.Y1 || (samples[column + 4 * stride - 1].Flags & SignificantFlag) == 0)
          && (y + 4 == block.Y1 || (samples[column + 4 * stride].Flags & SignificantFlag) == 0)
          && (x == block.X1 - 1 || y + 4 == block.Y1 || (samples[column + 4 * stride + 1].Flags & SignificantFlag) == 0))
        {
          // A 0 bit in the run-length context means all four samples stay insignificant in this
          // plane.
          if(block.Decoder.DecodeBit(17u, block.Contexts) != 0)
          {
            // Two bits in the uniform context give the position of the first significant sample,
            // most significant bit first: bits 1, 0 give position 2.
            k = block.Decoder.DecodeBit(18u, block.Contexts);
            k = k << 1 | block.Decoder.DecodeBit(18u, block.Contexts);
            index = column;
            for(int skipped = 0; skipped < k; skipped++, index += stride)
              samples[index].BitPlanes++;
            // The samples above it stay zero with their plane counted, and this one becomes
            // significant with a 1 appended to its magnitude.
            samples[index].Flags |= SignificantFlag | FirstRefinementFlag;
            samples[index].Magnitude = samples[index].Magnitude << 1 | 1;
            samples[index].BitPlanes++;
            // The sign uses the neutral context [2, 2], because run-length mode requires that no
            // neighbour is significant.
            context = Jpeg2000Constants.SignContexts[2, 2, 0];
            signXor = Jpeg2000Constants.SignContexts[2, 2, 1];
            if((block.Decoder.DecodeBit((uint)context, block.Contexts) ^ signXor) != 0)
              samples[index].Flags |= NegativeFlag;
            // Moves past the sample just decoded, so normal coding resumes at the next one.
            k++;
          }
          else
          {
            index = column;
            for(k = 0; k < 4; k++, index += stride)
              samples[index].BitPlanes++;
            // All four samples are done, so the loop below does not run for this column.
            k = 4;
          }
        }

        // k shifted by the width exponent equals k rows of stride.
        for(index = column + (k << component.BlockWidthExponent); k < 4 && y + k < block.Y1; k++, index += stride)
        {
          if((samples[index].Flags & VisitedFlag) != 0)
          {
            samples[index].Flags &= ~VisitedFlag;
            continue;
          }

          int horizontal = 0;
          int vertical = 0;
          int diagonal = 0;
          int horizontalSign = 2;
          int verticalSign = 2;
          if(x > block.X0)
          {
            if((samples[index - 1].Flags & SignificantFlag) != 0)
            {
              horizontal++;
              horizontalSign += (samples[index - 1].Flags & NegativeFlag) != 0 ? -1 : 1;
            }
            if(y + k > block.Y0)
              diagonal += samples[index - stride - 1].Flags & SignificantFlag;
            if(y + k < block.Y1 - 1)
              diagonal += samples[index + stride - 1].Flags & SignificantFlag;
          }
          if(x < block.X1 - 1)
          {
            if((samples[index + 1].Flags & SignificantFlag) != 0)
            {
              horizontal++;
              horizontalSign += (samples[index + 1].Flags & NegativeFlag) != 0 ? -1 : 1;
            }
            if(y + k > block.Y0)
              diagonal += samples[index - stride + 1].Flags & SignificantFlag;
            if(y + k < block.Y1 - 1)
              diagonal += samples[index + stride + 1].Flags & SignificantFlag;
          }
          if(y + k > block.Y0 && (samples[index - stride].Flags & SignificantFlag) != 0)
          {
            vertical++;
            verticalSign += (samples[index - stride].Flags & NegativeFlag) != 0 ? -1 : 1;
          }
          if(y + k < block.Y1 - 1 && (samples[index + stride].Flags & SignificantFlag) != 0)
          {
            vertical++;
            verticalSign += (samples[index + stride].Flags & NegativeFlag) != 0 ? -1 : 1;
          }

          // Unlike the significance pass, context 0 is decoded here too, since these samples have
          // had no other chance in this plane.
          context = Jpeg2000Constants.ZeroCodingContexts[horizontal, vertical, diagonal, resolutionIndex == 0 ? 1 : band];
          if(block.Decoder.DecodeBit((uint)context, block.Contexts) != 0)
          {
            samples[index].Flags |= SignificantFlag | FirstRefinementFlag;
            samples[index].Magnitude = samples[index].Magnitude << 1 | 1;
            context = Jpeg2000Constants.SignContexts[horizontalSign, verticalSign, 0];
            signXor = Jpeg2000Constants.SignContexts[horizontalSign, verticalSign, 1];
            if((block.Decoder.DecodeBit((uint)context, block.Contexts) ^ signXor) != 0)
              samples[index].Flags |= NegativeFlag;
          }
          samples[index].BitPlanes++;
        }
      }
    }
  }
  /// <summary>
  /// The first header bit says whether the packet has any content.
  /// </summary>
  private bool ReadPacketHeader(Stream stream, Tile tile, SubbandSet subbands)
  {
    int present = 0;
    if(!PacketBitReader.ReadBits(stream, 1, ref present))
      return false;
    if(present == 0)
    {
      // empty package
      ClearPacket(tile, subbands);
      return true;
    }
    return ReadCodeBlockHeaders(stream, tile, subbands);
  }
  /// <summary>
  /// Marks every block of the packet's bands as absent, so ReadCodeBlocks reads no data for them.
  /// </summary>
  private void ClearPacket(Tile tile, SubbandSet subbands)
  {
    for(int band = 0; band < (tile.ResolutionIndex == 0 ? 1 : 3); band++)
    {
      Subband subband = subbands.Subbands[band];
      for(int row = 0; row < subband.BlocksDown; row++)
      {
        for(int column = 0; column < subband.BlocksAcross; column++)
          subband.CodeBlocks[row * subband.BlocksAcross + column].InPacket = 0;
      }
    }
  }
  /// <summary>
  /// Reads, block by block in band, row and column order, whether each block contributes to this
  /// packet, and if so its header fields. Blocks with zero area are marked absent without reading
  /// any bits.
  /// </summary>
  private bool ReadCodeBlockHeaders(Stream stream, Tile tile, SubbandSet subbands)
  {
    for(int band = 0; band < (tile.ResolutionIndex == 0 ? 1 : 3); band++)
    {
      Subband subband = subbands.Subbands[band];
      for(int row = 0; row < subband.BlocksDown; row++)
      {
        for(int column = 0; column < subband.BlocksAcross; column++)
        {
          CodeBlock block = subband.CodeBlocks[row * subband.BlocksAcross + column];
          if(block.X0 < block.X1 && block.Y0 < block.Y1)
          {
            if(!ReadInclusion(stream, tile, subband, block, column, row))
              return false;
            if(block.InPacket > 0 && !ReadCodeBlockInfo(stream, tile, subband, block, column, row))
              return false;
          }
          else
          {
            block.InPacket = 0;
          }
        }
      }
    }
    return true;
  }
  /// <summary>
  /// A block that has already contributed needs only one bit. Otherwise the inclusion tag tree is
  /// walked from its root (level TreeLevels) down to the block's leaf. The nodes of each level are
  /// stored after those of the level above, so offset adds up the node counts of the levels already
  /// passed. The block is included only if every node on the path resolves to a value no greater
  /// than the current layer.
  /// </summary>
  private bool ReadInclusion(Stream stream, Tile tile, Subband subband, CodeBlock block, int column, int row)
  {
    int bit = 0;
    if(block.Included)
    {
      if(!PacketBitReader.ReadBits(stream, 1, ref bit))
        return false;
      block.InPacket = bit;
      return true;
    }

    // First inclusion is coded with the inclusion tag tree
    int value = 0;
    int offset = 0;
    int level;
    for(level = subband.TreeLevels; level >= 0; level--)
    {
      // Node counts per level are the block counts divided by 2^level and rounded up; for 5 by 3
      // blocks, level 1 has 3 by 2 nodes.
      int width = StreamReader.CeilDivPow2(subband.BlocksAcross, level);
      int height = StreamReader.CeilDivPow2(subband.BlocksDown, level);
      int node = offset + (row >> level) * width + (column >> level);
      // An undecided node still at zero takes the lower bound carried down from its parent;
      // otherwise its stored bound is carried further down.
      if(!subband.InclusionTree[node].Known && subband.InclusionTree[node].Value == 0)
        subband.InclusionTree[node].Value = value;
      else
        value = subband.InclusionTree[node].Value;
      // Bits are read only while the node is undecided and its bound does not pass the current
      // layer. A later packet can therefore resume the tree from the stored values.
      while(!subband.InclusionTree[node].Known && value <= tile.LayerIndex)
      {
        if(!PacketBitReader.ReadBits(stream, 1, ref bit))
          return false;
        if(bit == 1)
          subband.InclusionTree[node].Known = true;
        else
          value++;
      }
      subband.InclusionTree[node].Value = value;
      if(value > tile.LayerIndex)
        break;
      offset += width * height;
    }
    // Level reaches -1 only when the loop ran down through the leaf without breaking, which means
    // the block first appears in this layer.
    block.InPacket = level < 0 ? 1 : 0;
    return true;
  }
  /// <summary>
  /// On a block's first inclusion, the zero bit-plane tag tree is decoded all the way to its leaf
  /// with no layer limit, giving the number of missing leading bit planes. Next come the pass count
  /// and the length-bit increments, then the data length. The length uses LengthBits plus
  /// floor(log2(passes)) bits: with LengthBits 3 and 5 passes it is read from 5 bits.
  /// </summary>
  private bool ReadCodeBlockInfo(Stream stream, Tile tile, Subband subband, CodeBlock block, int column, int row)
  {
    int bit = 0;
    if(!block.Included)
    {
      // Number of missing bit planes from the zero bit plane tag tree
      int value = 0;
      int offset = 0;
      for(int level = subband.TreeLevels; level >= 0; level--)
      {
        int width = StreamReader.CeilDivPow2(subband.BlocksAcross, level);
        int height = StreamReader.CeilDivPow2(subband.BlocksDown, level);
        int node = offset + (row >> level) * width + (column >> level);
        if(!subband.ZeroBitPlaneTree[node].Known && subband.ZeroBitPlaneTree[node].Value == 0)
          subband.ZeroBitPlaneTree[node].Value = value;
        else
          value = subband.ZeroBitPlaneTree[node].Value;
        while(!subband.ZeroBitPlaneTree[node].Known)
        {
          if(!PacketBitReader.ReadBits(stream, 1, ref bit))
            return false;
          if(bit == 1)
            subband.ZeroBitPlaneTree[node].Known = true;
          else
            value++;
        }
        subband.ZeroBitPlaneTree[node].Value = value;
        offset += width * height;
      }
      // Only the first inclusion sets this; later packets keep the value.
      block.ZeroBitPlanes = value;
    }

    int passes = 0;
    if(!ReadPassCount(stream, ref passes))
      return false;
    block.PassCount = passes;

    while(true)
    {
      if(!PacketBitReader.ReadBits(stream, 1, ref bit))
        return false;
      if(bit == 0)
        break;
      // Each 1 bit permanently widens the block's length field, since LengthBits is kept across
      // packets and starts at 3.
      block.LengthBits++;
    }

    int bits = block.LengthBits;
    // Adds one bit per halving of the pass count: 1 pass adds 0, 2 or 3 add 1, 4 to 7 add 2.
    for(int count = block.PassCount >> 1; count != 0; count >>= 1)
      bits++;

    int length = 0;
    if(!PacketBitReader.ReadBits(stream, bits, ref length))
      return false;
    block.DataLength = length;
    return true;
  }
  /// <summary>
  /// Reads a variable-length code: 0 means 1 pass and 10 means 2. After 11, two bits below 3 give 3
  /// to 5 passes. Two bits equal to 3 lead to five bits below 31, giving 6 to 36 passes. Otherwise
  /// seven more bits give 37 to 164. For example 1111 followed by 00100 gives 10 passes.
  /// </summary>
  private bool ReadPassCount(Stream stream, ref int passes)
  {
    int bits = 0;
    if(!PacketBitReader.ReadBits(stream, 1, ref bits))
      return false;
    if(bits == 0)
    {
      passes = 1;
      return true;
    }
    if(!PacketBitReader.ReadBits(stream, 1, ref bits))
      return false;
    if(bits == 0)
    {
      passes = 2;
      return true;
    }
    if(!PacketBitReader.ReadBits(stream, 2, ref bits))
      return false;
    if(bits < 3)
    {
      passes = 3 + bits;
      return true;
    }
    if(!PacketBitReader.ReadBits(stream, 5, ref bits))
      return false;
    if(bits < 31)
    {
      passes = 6 + bits;
      return true;
    }
    if(!PacketBitReader.ReadBits(stream, 7, ref bits))
      return false;
    passes = 37 + bits;
    return true;
  }
  /// <summary>
  /// Derives the tile's row and column from its index and clips its rectangle to the image area.
  /// With TileWidth 256, TileOffsetX 0, Width 600 and column 2, the tile spans 512 to 600.
  /// MaxLevels is rebuilt from all components, and every component gets its buffers, resolutions
  /// and code blocks. The method returns true in every case.
  /// </summary>
  private bool InitializeTile(Stream stream, int index)
  {
    Tile tile = imDecInfoLogger.Tiles[index];
    int row = index / imDecInfoLogger.TilesAcross;
    int column = index % imDecInfoLogger.TilesAcross;
    tile.X0 = Math.Max(imDecInfoLogger.TileOffsetX + column * imDecInfoLogger.TileWidth, imDecInfoLogger.OffsetX);
    tile.Y0 = Math.Max(imDecInfoLogger.TileOffsetY + row * imDecInfoLogger.TileHeight, imDecInfoLogger.OffsetY);
    tile.X1 = Math.Min(imDecInfoLogger.TileOffsetX + (column + 1) * imDecInfoLogger.TileWidth, imDecInfoLogger.Width);
    tile.Y1 = Math.Min(imDecInfoLogger.TileOffsetY + (row + 1) * imDecInfoLogger.TileHeight, imDecInfoLogger.Height);
    tile.MaxLevels = 0;
    for(int component = 0; component < imDecInfoLogger.ComponentCount; component++)
      InitializeTileComponent(tile, component);
    return true;
  }
  /// <summary>
  /// Component bounds are the tile bounds divided by the subsampling and rounded up, so tile
  /// columns 512..600 with subsampling 2 become 256..300. Samples holds the whole component and is
  /// reused in place by dequantisation, the wavelet and the final transforms.
  /// </summary>
  private void InitializeTileComponent(Tile tile, int index)
  {
    TileComponent component = tile.Components[index];
    tile.MaxLevels = Math.Max(tile.MaxLevels, component.Levels);
    component.X0 = StreamReader.CeilDiv(tile.X0, component.SubsamplingX);
    component.X1 = StreamReader.CeilDiv(tile.X1, component.SubsamplingX);
    component.Y0 = StreamReader.CeilDiv(tile.Y0, component.SubsamplingY);
    component.Y1 = StreamReader.CeilDiv(tile.Y1, component.SubsamplingY);
    component.Samples = new int[(component.X1 - component.X0) * (component.Y1 - component.Y0)];
    // Eight extra slots hold up to four leading mirror slots and the slots past the end filled by
    // ExtendRight: with an offset of at most 4, the highest index used is count + 7.
    component.LineBuffer = new int[Math.Max(component.X1 - component.X0, component.Y1 - component.Y0) + 8];
    for(int resolution = 0; resolution <= component.Levels; resolution++)
      InitializeResolution(component, resolution);
  }
  /// <summary>
  /// Resolution 0 is the component divided by 2^Levels. Resolution r ≥ 1 uses 2^(Levels - r + 1),
  /// the size of the low band that level r builds from, and also describes its three detail bands.
  /// Each detail band is shifted by half a step before the division: band 0 in x, band 1 in y, band
  /// 2 in both. For example, component x 10..300 at one level gives 5..150 unshifted, and the
  /// shifted band also spans 5..150.
  /// </summary>
  private void InitializeResolution(TileComponent component, int index)
  {
    Resolution resolution = component.Resolutions[index];
    int levels = index == 0 ? component.Levels : component.Levels - index + 1;
    resolution.X0 = StreamReader.CeilDivPow2(component.X0, levels);
    resolution.X1 = StreamReader.CeilDivPow2(component.X1, levels);
    resolution.Y0 = StreamReader.CeilDivPow2(component.Y0, levels);
    resolution.Y1 = StreamReader.CeilDivPow2(component.Y1, levels);
    if(index == 0)
    {
      resolution.BandX0[0] = resolution.X0;
      resolution.BandX1[0] = resolution.X1;
      resolution.BandY0[0] = resolution.Y0;
      resolution.BandY1[0] = resolution.Y1;
    }
    else
    {
      int half = (int)Math.Pow(2, levels - 1);
      resolution.BandX0[0] = resolution.BandX0[2] = StreamReader.CeilDivPow2(component.X0 - half, levels);
      resolution.BandX1[0] = resolution.BandX1[2] = StreamReader.CeilDivPow2(component.X1 - half, levels);
      resolution.BandY0[0] = resolution.Y0;
      resolution.BandY1[0] = resolution.Y1;
      resolution.BandX0[1] = resolution.X0;
      resolution.BandX1[1] = resolution.X1;
      resolution.BandY0[1] = resolution.BandY0[2] = StreamReader.CeilDivPow2(component.Y0 - half, levels);
      resolution.BandY1[1] = resolution.BandY1[2] = StreamReader.CeilDivPow2(component.Y1 - half, levels);
    }
    resolution.SubbandSet = new SubbandSet();
    resolution.SubbandSet.X0 = resolution.X0;
    resolution.SubbandSet.X1 = resolution.X1;
    resolution.SubbandSet.Y0 = resolution.Y0;
    resolution.SubbandSet.Y1 = resolution.Y1;
    CreateSubbands(component, resolution, index);
  }
  /// <summary>
  /// Block counts come from a grid anchored at zero. A band spanning 5..150 with width exponent 6
  /// touches ceil(150/64) - floor(5/64) = 3 block columns. TreeLevels is the number of bits in the
  /// larger count minus one, so a band of one block has a tree that is only a leaf.
  /// </summary>
  private void CreateSubbands(TileComponent component, Resolution resolution, int index)
  {
    int count = index == 0 ? 1 : 3;
    resolution.SubbandSet.Subbands = new Subband[count];
    for(int i = 0; i < count; i++)
    {
      Subband subband = resolution.SubbandSet.Subbands[i] = new Subband();
      subband.X0 = resolution.BandX0[i];
      subband.X1 = resolution.BandX1[i];
      subband.Y0 = resolution.BandY0[i];
      subband.Y1 = resolution.BandY1[i];
      subband.BlocksAcross = StreamReader.CeilDivPow2(subband.X1, component.BlockWidthExponent) - StreamReader.FloorDivPow2(subband.X0, component.BlockWidthExponent);
      subband.BlocksDown = StreamReader.CeilDivPow2(subband.Y1, component.BlockHeightExponent) - StreamReader.FloorDivPow2(subband.Y0, component.BlockHeightExponent);
      int size = Math.Max(subband.BlocksAcross, subband.BlocksDown);
      subband.TreeLevels = 0;
      for(size--; size > 0; size >>= 1)
        subband.TreeLevels++;
      CreateTagTrees(subband);
      CreateCodeBlocks(component, subband);
    }
  }
  /// <summary>
  /// Both tag trees share one shape: 5 by 3 blocks with 3 tree levels need 1 + 2 + 6 + 15 = 24
  /// nodes.
  /// </summary>
  private void CreateTagTrees(Subband subband)
  {
    int count = 0;
    for(int level = subband.TreeLevels; level >= 0; level--)
      count += StreamReader.CeilDivPow2(subband.BlocksAcross, level) * StreamReader.CeilDivPow2(subband.BlocksDown, level);
    subband.InclusionTree = new TagTreeNode[count];
    subband.ZeroBitPlaneTree = new TagTreeNode[count];
    for(int i = 0; i < count; i++)
    {
      subband.InclusionTree[i].Known = subband.ZeroBitPlaneTree[i].Known = false;
      subband.InclusionTree[i].Value = subband.ZeroBitPlaneTree[i].Value = 0;
    }
  }
  /// <summary>
  /// Blocks are laid on a grid aligned to multiples of the block size and clipped to the subband,
  /// so edge blocks can be smaller. Each block's samples are still allocated at full nominal size,
  /// matching the fixed stride the coding passes and copy methods use.
  /// </summary>
  private void CreateCodeBlocks(TileComponent component, Subband subband)
  {
    subband.CodeBlocks = new CodeBlock[subband.BlocksAcross * subband.BlocksDown];
    for(int i = 0; i < subband.BlocksAcross * subband.BlocksDown; i++)
      subband.CodeBlocks[i] = new CodeBlock();

    int startX = StreamReader.FloorDivPow2(subband.X0, component.BlockWidthExponent);
    int startY = StreamReader.FloorDivPow2(subband.Y0, component.BlockHeightExponent);
    CodeBlock[] blocks = subband.CodeBlocks;
    int blockWidth = (int)Math.Pow(2, component.BlockWidthExponent);
    int blockHeight = (int)Math.Pow(2, component.BlockHeightExponent);
    int index = 0;
    for(int row = 0; row < subband.BlocksDown; row++)
    {
      for(int column = 0; column < subband.BlocksAcross; column++)
      {
        blocks[index].X0 = Math.Max(subband.X0, (startX + column) << component.BlockWidthExponent);
        blocks[index].X1 = Math.Min(subband.X1, blocks[index].X0 + blockWidth);
        blocks[index].Y0 = Math.Max(subband.Y0, (startY + row) << component.BlockHeightExponent);
        blocks[index].Y1 = Math.Min(subband.Y1, blocks[index].Y0 + blockHeight);
        blocks[index].Included = false;
        // Starting value of the length-bit count that packet headers increase.
        blocks[index].LengthBits = 3;
        // Starting at cleanup makes the first pass of every block a cleanup pass.
        blocks[index].PassType = SegmentMode.Cleanup;
        blocks[index].ZeroBitPlanes = 0;
        CreateSamples(blocks[index], blockWidth * blockHeight);
        index++;
      }
    }
  }
  private void CreateSamples(CodeBlock block, int count)
  {
    block.Samples = new CodeBlockSample[count];
    for(int i = 0; i < count; i++)
    {
      block.Samples[i].Flags = 0;
      block.Samples[i].BitPlanes = 0;
      block.Samples[i].Magnitude = 0;
    }
  }
  /// <summary>
  /// Parses SIZ, COD, COC, QCD and QCC, and skips comment, pointer, region and progression change
  /// segments by their length. Delimiting markers, SOT, SOP, EPH and SOD are accepted without
  /// reading anything further. Any other marker fails the codestream.
  /// </summary>
  private bool ReadMarkerSegment(Stream stream, int marker, int length)
  {
    switch(marker)
    {
      case MarkerSiz:
        return ReadSiz(stream);
      case MarkerCod:
        return ReadCod(stream);
      case MarkerCoc:
        return ReadCoc(stream);
      case MarkerQcd:
        return ReadQcd(stream, length);
      case MarkerQcc:
        return ReadQcc(stream, length);
      case MarkerCom:
      case 0xFF55: // TLM
      case 0xFF57: // PLM
      case 0xFF58: // PLT
      case 0xFF5E: // RGN
      case 0xFF5F: // POC
      case 0xFF60: // PPM
      case 0xFF61: // PPT
        SkipSegment(stream, length);
        return true;
      case MarkerSoc:
      case MarkerSot:
      case MarkerSop:
      case MarkerEph:
      case MarkerSod:
      case MarkerEoc:
        return true;
      default:
        return false;
    }
  }
  /// <summary>
  /// Reads the SIZ fields in stream order: capabilities, grid size, image offset, tile size, tile
  /// offset and component count. It hands them to the info object, then reads the per-component
  /// sizes, which also creates the tiles that every later segment writes into.
  /// </summary>
  private bool ReadSiz(Stream stream)
  {
    int capabilities = 0;
    int width = 0;
    int height = 0;
    int offsetX = 0;
    int offsetY = 0;
    int tileWidth = 0;
    int tileHeight = 0;
    int tileOffsetX = 0;
    int tileOffsetY = 0;
    int componentCount = 0;
    if(!StreamReader.ReadUInt16(stream, ref capabilities)
      || !StreamReader.ReadUInt32(stream, ref width)
      || !StreamReader.ReadUInt32(stream, ref height)
      || !StreamReader.ReadUInt32(stream, ref offsetX)
      || !StreamReader.ReadUInt32(stream, ref offsetY)
      || !StreamReader.ReadUInt32(stream, ref tileWidth)
      || !StreamReader.ReadUInt32(stream, ref tileHeight)
      || !StreamReader.ReadUInt32(stream, ref tileOffsetX)
      || !StreamReader.ReadUInt32(stream, ref tileOffsetY)
      || !StreamReader.ReadUInt16(stream, ref componentCount))
      return false;
    imDecInfoLogger.SetImageSize(width, height, offsetX, offsetY, tileWidth, tileHeight, tileOffsetX, tileOffsetY, componentCount);
    return ReadComponentSizes(stream);
  }
  /// <summary>
  /// Tile 0's component is filled from the stream and cloned into every other tile, so each tile
  /// owns its own component objects. The precision byte keeps the sign in its top bit and the depth
  /// minus one in the other seven: 0x07 is unsigned 8-bit, 0x8F is signed 16-bit.
  /// </summary>
  private bool ReadComponentSizes(Stream stream)
  {
    imDecInfoLogger.CreateTiles(imDecInfoLogger.TilesAcross * imDecInfoLogger.TilesDown);
    int precision = 0;
    int subsamplingX = 0;
    int subsamplingY = 0;
    for(int i = 0; i < imDecInfoLogger.ComponentCount; i++)
    {
      if(!StreamReader.ReadUInt8(stream, ref precision) || !StreamReader.ReadUInt8(stream, ref subsamplingX) || !StreamReader.ReadUInt8(stream, ref subsamplingY))
        return false;
      TileComponent component = imDecInfoLogger.Tiles[0].Components[i];
      component.Precision = precision;
      component.SubsamplingX = subsamplingX;
      component.SubsamplingY = subsamplingY;
      component.Signed = (component.Precision & 0x80) != 0;
      component.Precision = (component.Precision & 0x7f) + 1;

      // make clone in tile
      for(int tile = 1; tile < imDecInfoLogger.TilesAcross * imDecInfoLogger.TilesDown; tile++)
        imDecInfoLogger.Tiles[tile].Components[i] = (TileComponent)component.Clone();
    }
    return true;
  }
  /// <summary>
  /// The length includes its own two bytes, which ReadMarker has already consumed.
  /// </summary>
  private void SkipSegment(Stream stream, int length)
  {
    for(int i = 0; i < length - 2; i++)
      stream.ReadByte();
  }
  /// <summary>
  /// Reads the COD fields in order: coding style, progression order, layer count, component
  /// transform, decomposition levels, block width and height exponents stored minus 2, block style
  /// and wavelet transform. Transform 0 selects the irreversible 9-7 path wherever it is checked.
  /// The values go to every component of every tile, each with its own clone of the precinct
  /// resolutions.
  /// </summary>
  private bool ReadCod(Stream stream)
  {
    int codingStyle = 0;
    int progressionOrder = 0;
    int layerCount = 0;
    int componentTransform = 0;
    int levels = 0;
    int blockWidth = 0;
    int blockHeight = 0;
    int blockStyle = 0;
    int transform = 0;
    if(!StreamReader.ReadUInt8(stream, ref codingStyle)
      || !StreamReader.ReadUInt8(stream, ref progressionOrder)
      || !StreamReader.ReadUInt16(stream, ref layerCount)
      || !StreamReader.ReadUInt8(stream, ref componentTransform)
      || !StreamReader.ReadUInt8(stream, ref levels)
      || !StreamReader.ReadUInt8(stream, ref blockWidth)
      || !StreamReader.ReadUInt8(stream, ref blockHeight)
      || !StreamReader.ReadUInt8(stream, ref blockStyle)
      || !StreamReader.ReadUInt8(stream, ref transform))
      return false;
    // The stored exponents may sum to at most 8, so after adding 2 each a code block holds at most
    // 2^12 samples; bytes 4 and 4 give 64 by 64.
    if(blockWidth > 8 || blockHeight > 8 || blockWidth + blockHeight > 8)
      return false;
    blockWidth += 2;
    blockHeight += 2;
    Resolution[] resolutions = ReadPrecincts(stream, codingStyle, levels);
    for(int t = 0; t < imDecInfoLogger.TilesAcross * imDecInfoLogger.TilesDown; t++)
    {
      Tile tile = imDecInfoLogger.Tiles[t];
      tile.ProgressionOrder = progressionOrder;
      tile.LayerCount = layerCount;
      tile.ComponentTransform = componentTransform;
      for(int c = 0; c < imDecInfoLogger.ComponentCount; c++)
      {
        TileComponent component = tile.Components[c];
        component.CodingStyle = codingStyle;
        component.Levels = levels;
        component.BlockWidthExponent = blockWidth;
        component.BlockHeightExponent = blockHeight;
        component.BlockStyle = blockStyle;
        component.Transform = transform;
        component.Resolutions = new Resolution[levels + 1];
        for(int r = 0; r < levels + 1; r++)
          component.Resolutions[r] = (Resolution)resolutions[r].Clone();
      }
    }
    return true;
  }
  /// <summary>
  /// With coding style bit 0 set, one byte per resolution gives the precinct width exponent in its
  /// low nibble and the height exponent in its high nibble. Without it both are 15.
  /// </summary>
  private Resolution[] ReadPrecincts(Stream stream, int codingStyle, int levels)
  {
    Resolution[] resolutions = new Resolution[levels + 1];
    for(int i = 0; i < resolutions.Length; i++)
      resolutions[i] = new Resolution();
    for(int i = 0; i < resolutions.Length; i++)
    {
      if((codingStyle & 1) != 0)
      {
        int size = 0;
        StreamReader.ReadUInt8(stream, ref size);
        resolutions[i].PrecinctWidthExponent = size & 15;
        resolutions[i].PrecinctHeightExponent = size >> 4 & 15;
      }
      else
      {
        resolutions[i].PrecinctWidthExponent = resolutions[i].PrecinctHeightExponent = 15;
      }
    }
    return resolutions;
  }
  /// <summary>
  /// The component index is one byte, or two when there are more than 256 components. The remaining
  /// fields match COD without progression, layers and component transform, and they replace the
  /// settings of that one component in every tile.
  /// </summary>
  private bool ReadCoc(Stream stream)
  {
    int index = 0;
    int codingStyle = 0;
    int levels = 0;
    int blockWidth = 0;
    int blockHeight = 0;
    int blockStyle = 0;
    int transform = 0;
    if(imDecInfoLogger.ComponentCount > 256)
    {
      if(!StreamReader.ReadUInt16(stream, ref index))
        return false;
    }
    else if(!StreamReader.ReadUInt8(stream, ref index))
    {
      return false;
    }
    if(index >= imDecInfoLogger.ComponentCount)
      return false;
    if(!StreamReader.ReadUInt8(stream, ref codingStyle)
      || !StreamReader.ReadUInt8(stream, ref levels)
      || !StreamReader.ReadUInt8(stream, ref blockWidth)
      || !StreamReader.ReadUInt8(stream, ref blockHeight)
      || !StreamReader.ReadUInt8(stream, ref blockStyle)
      || !StreamReader.ReadUInt8(stream, ref transform))
      return false;
    if(blockWidth > 8 || blockHeight > 8 || blockWidth + blockHeight > 8)
      return false;
    blockWidth += 2;
    blockHeight += 2;
    // Only bit 0 of the coding style, the precinct flag, comes from COC; the other bits are kept
    // from the component's current style.
    codingStyle = (imDecInfoLogger.Tiles[0].Components[index].CodingStyle & ~1) | (codingStyle & 1);
    Resolution[] resolutions = ReadPrecincts(stream, codingStyle, levels);
    for(int t = 0; t < imDecInfoLogger.TilesAcross * imDecInfoLogger.TilesDown; t++)
    {
      TileComponent component = imDecInfoLogger.Tiles[t].Components[index];
      component.CodingStyle = codingStyle;
      component.Levels = levels;
      component.BlockWidthExponent = blockWidth;
      component.BlockHeightExponent = blockHeight;
      component.BlockStyle = blockStyle;
      component.Transform = transform;
      component.Resolutions = new Resolution[levels + 1];
      for(int r = 0; r < levels + 1; r++)
        component.Resolutions[r] = (Resolution)resolutions[r].Clone();
    }
    return true;
  }
  /// <summary>
  /// The style byte is read first and counts toward the length, together with the two length bytes.
  /// Style 0 has one byte per band, style 1 a single 16-bit value, and style 2 one 16-bit value per
  /// band. A length of 19 with style 0 gives 16 entries, one low band plus three per level for 5
  /// levels. Every component of every tile refers to the same array.
  /// </summary>
  private bool ReadQcd(Stream stream, int length)
  {
    int style = 0;
    StreamReader.ReadUInt8(stream, ref style);
    if(length < 3)
      return false;
    int[] steps;
    switch(style & 31)
    {
      case 0:
        steps = new int[length - 3];
        for(int i = 0; i < steps.Length; i++)
          StreamReader.ReadUInt8(stream, ref steps[i]);
        break;
      case 1:
        steps = new int[1];
        StreamReader.ReadUInt16(stream, ref steps[0]);
        break;
      case 2:
        steps = new int[(length - 3) / 2];
        for(int i = 0; i < steps.Length; i++)
          StreamReader.ReadUInt16(stream, ref steps[i]);
        break;
      default:
        return false;
    }
    for(int t = 0; t < imDecInfoLogger.TilesAcross * imDecInfoLogger.TilesDown; t++)
    {
      for(int c = 0; c < imDecInfoLogger.ComponentCount; c++)
      {
        imDecInfoLogger.Tiles[t].Components[c].StepSizes = steps;
        imDecInfoLogger.Tiles[t].Components[c].QuantizationStyle = style;
      }
    }
    return true;
  }
  /// <summary>
  /// The header before the step sizes is 4 or 5 bytes: two length bytes, a one- or two-byte
  /// component index and the style byte. With three components, a length of 20 and style 0 give 16
  /// entries. Only the named component in each tile is changed, replacing whatever QCD set for it.
  /// </summary>
  private bool ReadQcc(Stream stream, int length)
  {
    int index = 0;
    if(imDecInfoLogger.ComponentCount > 256)
    {
      if(!StreamReader.ReadUInt16(stream, ref index))
        return false;
    }
    else if(!StreamReader.ReadUInt8(stream, ref index))
    {
      return false;
    }
    if(index >= imDecInfoLogger.ComponentCount)
      return false;

    int style = 0;
    StreamReader.ReadUInt8(stream, ref style);
    int headerLength = imDecInfoLogger.ComponentCount > 256 ? 5 : 4;
    if(length < headerLength)
      return false;
    int[] steps;
    switch(style & 31)
    {
      case 0:
        steps = new int[length - headerLength];
        for(int i = 0; i < steps.Length; i++)
          StreamReader.ReadUInt8(stream, ref steps[i]);
        break;
      case 1:
        steps = new int[1];
        StreamReader.ReadUInt16(stream, ref steps[0]);
        break;
      case 2:
        steps = new int[(length - headerLength) / 2];
        for(int i = 0; i < steps.Length; i++)
          StreamReader.ReadUInt16(stream, ref steps[i]);
        break;
      default:
        return false;
    }
    for(int t = 0; t < imDecInfoLogger.TilesAcross * imDecInfoLogger.TilesDown; t++)
    {
      imDecInfoLogger.Tiles[t].Components[index].StepSizes = steps;
      imDecInfoLogger.Tiles[t].Components[index].QuantizationStyle = style;
    }
    return true;
  }
  /// <summary>
  /// The length read here includes its own two bytes, as SkipSegment and ReadTilePart expect.
  /// </summary>
  private bool ReadMarker(Stream stream, ref int marker, ref int length)
  {
    StreamReader.ReadUInt16(stream, ref marker);

    // Markers that are not followed by a marker segment have no length
    if((marker >= 0xFF30 && marker <= 0xFF3F) || marker == MarkerSoc || marker == MarkerEph || marker == MarkerSod || marker == MarkerEoc)
    {
      length = 0;
      return true;
    }
    return StreamReader.ReadUInt16(stream, ref length);
  }

  // Codestream markers
  private const int MarkerSoc = 0xFF4F;
  private const int MarkerSiz = 0xFF51;
  private const int MarkerCod = 0xFF52;
  private const int MarkerCoc = 0xFF53;
  private const int MarkerQcd = 0xFF5C;
  private const int MarkerQcc = 0xFF5D;
  private const int MarkerCom = 0xFF64;
  /// <summary>
  /// SOT both ends the main header loop and keeps the tile-part loop in ReadCodestream going.
  /// </summary>
  private const int MarkerSot = 0xFF90;
  private const int MarkerSop = 0xFF91;
  private const int MarkerEph = 0xFF92;
  private const int MarkerSod = 0xFF93;
  private const int MarkerEoc = 0xFFD9;

  // Code block sample flags
  private const int SignificantFlag = 1;
  /// <summary>
  /// Set on samples coded by the significance or refinement pass of the current bit plane; the
  /// cleanup pass clears it.
  /// </summary>
  private const int VisitedFlag = 2;
  /// <summary>
  /// Set when a sample becomes significant and cleared after its first refinement, which chooses
  /// between refinement contexts 14/15 and 16.
  /// </summary>
  private const int FirstRefinementFlag = 4;
  /// <summary>
  /// Shares the flags field with the other bits and marks a significant sample whose reconstructed
  /// value is negated.
  /// </summary>
  private const int NegativeFlag = 128;

  // Holds the decoded image data
  private MemoryStream decompressedStream;

  /// <summary>
  /// Shared decode state, created in the constructor after the box check and filled by the box
  /// readers, the marker segment readers and tile initialisation.
  /// </summary>
  private CodestreamInfo imDecInfoLogger;
}
