/*
 * Turns a workbook's pictures and charts into the binary drawing records of the legacy spreadsheet
 * format, and reads those same records back into images. Every record starts with the 8-byte
 * header that OfficeRecord packs and unpacks, and each Build method emits its body first and then
 * inserts that header at position 0 once the length is known. The constructor must run before
 * BuildDrawingStream or BuildPictureShape, because it fills the image list and gives each picture
 * its index in that list. The static Read methods recurse through nested records and append the
 * decoded images to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.MSODrawing;
using ComponentAce.Compression.Libs.zlib;

/// <summary>
/// Writes workbook-wide and per-sheet drawing records; the images list holds every picture once per
/// occurrence in sheet order.
/// </summary>
internal class OfficeDrawingWriter
{
  internal Workbook workbook;
  private ImageList images;

  /// <summary>
  /// Chooses the kind from the image's RawFormat, not from its pixel data. A bitmap built in memory
  /// rather than loaded from a file usually reports MemoryBmp, which matches none of the six
  /// formats and so returns Other.
  /// </summary>
  private OfficeDrawingWriter.ImageKind GetImageKind(Image image)
  {
    if (image.RawFormat.Equals(ImageFormat.Jpeg))
      return OfficeDrawingWriter.ImageKind.Jpeg;
    if (image.RawFormat.Equals(ImageFormat.Png))
      return OfficeDrawingWriter.ImageKind.Png;
    if (image.RawFormat.Equals(ImageFormat.Wmf))
      return OfficeDrawingWriter.ImageKind.Wmf;
    if (image.RawFormat.Equals(ImageFormat.Emf))
      return OfficeDrawingWriter.ImageKind.Emf;
    if (image.RawFormat.Equals(ImageFormat.Bmp))
      return OfficeDrawingWriter.ImageKind.Bmp;
    return image.RawFormat.Equals(ImageFormat.Tiff) ? OfficeDrawingWriter.ImageKind.Tiff : OfficeDrawingWriter.ImageKind.Other;
  }

  public OfficeDrawingWriter(Workbook workbook)
  {
    this.workbook = workbook;
    this.images = new ImageList();
    // Must run in the constructor so that picture.ahxc agrees with the order BuildBlipStore later
    // writes images in.
    this.CollectPictures();
  }

  /// <summary>
  /// Sets only the workbook and leaves images null, so this instance can't be used for
  /// BuildDrawingStream or for anything else that reads images.
  /// </summary>
  public OfficeDrawingWriter(Workbook workbook, ContinuationRecord record)
  {
    this.workbook = workbook;
  }

  /// <summary>
  /// Walks every sheet in order and stores each picture's index in the image list in picture.ahxc.
  /// BuildPictureShape writes that index plus one, so the first image collected is referred to as
  /// 1.
  /// </summary>
  private void CollectPictures()
  {
    for (int sheetIndex = 0; sheetIndex < this.workbook.Worksheets.Count; ++sheetIndex)
    {
      Worksheet worksheet = this.workbook.Worksheets[sheetIndex];
      for (int pictureIndex = 0; pictureIndex < worksheet.Pictures.Count; ++pictureIndex)
      {
        PictureShape picture = worksheet.Pictures[pictureIndex];
        int imageIndex = this.images.Add(worksheet.Pictures[pictureIndex].Picture);
        picture.ahxc = imageIndex;
      }
    }
  }

  /// <summary>
  /// Parses the header at offset and dispatches on its type, recursing through the container
  /// readers. The bounds check is done in ulong, so offset + 8 + Length can't wrap around a uint
  /// and slip past the comparison.
  /// </summary>
  public static OfficeDrawingWriter.OfficeRecord ReadRecord(byte[] data, uint offset, List<Image> images)
  {
    OfficeDrawingWriter.OfficeRecord record = new OfficeDrawingWriter.OfficeRecord(data, offset);
    if ((ulong) offset + 8UL + (ulong) record.Length > (ulong) data.Length)
      throw new SpreadsheetException();
    // A type whose top four bits aren't all set (below 0xF000) is returned without reading its
    // body.
    if ((record.RecordType & 61440) != 61440)
      return record;
    switch (record.RecordType)
    {
      case 61440:
        OfficeDrawingWriter.ReadDrawingContainer(data, offset, record, images);
        break;
      case 61441:
        OfficeDrawingWriter.ReadBlipStore(data, offset, record, images);
        break;
      case 61447:
        OfficeDrawingWriter.ReadBlipStoreEntry(data, offset, record, images);
        break;
      case 61467:
        // A list created here is local to this call, so images decoded into it don't reach the
        // caller; callers should pass a list.
        if (images == null)
          images = new List<Image>();
        Image metafileImage = OfficeDrawingWriter.ReadMetafileImage(data, offset, record);
        images.Add(metafileImage);
        break;
      case 61469:
      case 61470:
        if (images == null)
          images = new List<Image>();
        Image bitmapImage = OfficeDrawingWriter.ReadBitmapImage(data, offset, record);
        images.Add(bitmapImage);
        break;
    }
    return record;
  }

  /// <summary>
  /// Builds the top-level container from the group record, the blip store, and the two fixed byte
  /// blocks in that order. Its header is inserted last so its length covers all the children. The
  /// blip store is left out when no pictures were collected.
  /// </summary>
  internal byte[] BuildDrawingStream()
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(this.BuildDrawingGroupRecord());
    if (this.images.Count > 0)
      buffer.AddRange(this.BuildBlipStore());
    buffer.AddRange(this.BuildDefaultProperties());
    buffer.AddRange(this.BuildSplitMenuColors());
    OfficeDrawingWriter.OfficeRecord header = new OfficeDrawingWriter.OfficeRecord((byte) 15, (ushort) 0, (ushort) 61440, (uint) buffer.Count);
    buffer.InsertRange(0, header.data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Reads child records one after another, starting just past the container's 8-byte header. Each
  /// step advances by the child's body length plus its header.
  /// </summary>
  internal static void ReadDrawingContainer(byte[] data, uint offset, OfficeDrawingWriter.OfficeRecord container, List<Image> images)
  {
    uint position = offset + 8U;
    while (position - offset < container.Length)
    {
      OfficeDrawingWriter.OfficeRecord record = OfficeDrawingWriter.ReadRecord(data, position, images);
      position += record.Length + 8U;
    }
  }

  /// <summary>
  /// Counts one drawing for each sheet that has at least one picture or chart. Each such drawing
  /// gets a count of 1 plus its pictures plus its charts, and the pair (drawing number, count) is
  /// appended to clusters. For example, sheets with 2 pictures and 1 chart, then nothing, then 3
  /// pictures give drawingCount 2 and counts 4 and 4. The fields written are then 2*1024+4 = 2052,
  /// 3, 8 and 2, followed by the pairs (1,4) and (2,4).
  /// </summary>
  private byte[] BuildDrawingGroupRecord()
  {
    ByteList buffer = new ByteList();
    uint shapeCount = 0;
    ByteList clusters = new ByteList();
    uint drawingCount = 0;
    uint lastShapeCount = 0;
    int sheetIndex = 0;
    while (sheetIndex < this.workbook.Worksheets.Count)
    {
      Bytescout.Spreadsheet.Generic.Pictures pictures = this.workbook.Worksheets[sheetIndex].Pictures;
      // The && binds tighter than ||, so a sheet qualifies on pictures alone or on charts alone.
      if (pictures != null && pictures.Count > 0 || this.workbook.Worksheets[sheetIndex].Charts != null && this.workbook.Worksheets[sheetIndex].Charts.Count > 0)
      {
        ++drawingCount;
        clusters.AddRange(BitConverter.GetBytes(drawingCount));
        uint count = 1;
        if (this.workbook.Worksheets[sheetIndex].Pictures != null)
          count += (uint) this.workbook.Worksheets[sheetIndex].Pictures.Count;
        if (this.workbook.Worksheets[sheetIndex].Charts != null)
          count += (uint) this.workbook.Worksheets[sheetIndex].Charts.Count;
        clusters.AddRange(BitConverter.GetBytes(count));
        // Only the count of the last qualifying sheet survives, and it feeds the first field
        // written after the loop.
        lastShapeCount = count;
        shapeCount += count;
      }
      ++sheetIndex;
    }
    buffer.AddRange(BitConverter.GetBytes(drawingCount * 1024U + lastShapeCount));
    buffer.AddRange(BitConverter.GetBytes(drawingCount + 1U));
    buffer.AddRange(BitConverter.GetBytes(shapeCount));
    buffer.AddRange(BitConverter.GetBytes(drawingCount));
    buffer.AppendList(clusters);
    OfficeDrawingWriter.OfficeRecord header = new OfficeDrawingWriter.OfficeRecord((byte) 0, (ushort) 0, (ushort) 61446, (uint) buffer.Count);
    buffer.InsertRange(0, header.data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Writes one entry per collected image, in index order. The header instance is the image count,
  /// so only the low 12 bits of that count survive OfficeRecord's packing.
  /// </summary>
  private byte[] BuildBlipStore()
  {
    ByteList buffer = new ByteList();
    for (int index = 0; index < (int) this.images.Count; ++index)
      buffer.AddRange(this.BuildBlipStoreEntry(this.images[index]));
    OfficeDrawingWriter.OfficeRecord header = new OfficeDrawingWriter.OfficeRecord((byte) 15, (ushort) this.images.Count, (ushort) 61441, (uint) buffer.Count);
    buffer.InsertRange(0, header.data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Moves position forward by 8 before each child read and then by the child's body length,
  /// stopping once position - offset reaches the store's length.
  /// </summary>
  internal static void ReadBlipStore(byte[] data, uint offset, OfficeDrawingWriter.OfficeRecord store, List<Image> images)
  {
    uint position = offset;
    while (position - offset < store.Length)
    {
      position += 8U;
      OfficeDrawingWriter.OfficeRecord record = OfficeDrawingWriter.ReadRecord(data, position, images);
      position += record.Length;
    }
  }

  /// <summary>
  /// Builds the fixed 36-byte entry body followed by the image record. BMP, TIFF and unrecognised
  /// Bitmap images are re-encoded as PNG first. An unrecognised image that isn't a Bitmap throws,
  /// as do WMF and EMF, because only PNG and JPEG reach a blip builder.
  /// </summary>
  private byte[] BuildBlipStoreEntry(Image image)
  {
    ByteList buffer = new ByteList();
    OfficeDrawingWriter.ImageKind kind = this.GetImageKind(image);
    using (MemoryStream memoryStream = new MemoryStream())
    {
      if (kind == OfficeDrawingWriter.ImageKind.Other)
      {
        if (!(image is Bitmap))
          throw new SpreadsheetException();
        image.Save(memoryStream, ImageFormat.Png);
        kind = OfficeDrawingWriter.ImageKind.Png;
      }
      else if (kind == OfficeDrawingWriter.ImageKind.Bmp || kind == OfficeDrawingWriter.ImageKind.Tiff)
      {
        image.Save(memoryStream, ImageFormat.Png);
        kind = OfficeDrawingWriter.ImageKind.Png;
      }
      else
        image.Save(memoryStream, image.RawFormat);
      // The kind byte is written twice, and the same value becomes the header instance.
      buffer.Add((byte) kind);
      buffer.Add((byte) kind);
      // The MD4 hash of the encoded bytes is stored here and again at the front of the nested
      // image record.
      byte[] hash = new MD4().GetByteHashFromBytes(memoryStream.ToArray());
      buffer.AddRange(hash);
      buffer.AddRange(BitConverter.GetBytes((ushort) byte.MaxValue));
      // Equals the size of the nested image record: its 8-byte header, 16-byte hash, one byte,
      // then the data. A 1000-byte PNG gives 1025.
      buffer.AddRange(BitConverter.GetBytes((uint) ((ulong) memoryStream.Length + 25UL)));
      buffer.AddRange(BitConverter.GetBytes(1U));
      buffer.AddRange(BitConverter.GetBytes(0U));
      buffer.AddRange(BitConverter.GetBytes(0U));
      switch (kind)
      {
        case OfficeDrawingWriter.ImageKind.Png:
          buffer.AddRange(this.BuildPngBlip(memoryStream.ToArray(), hash));
          break;
        case OfficeDrawingWriter.ImageKind.Jpeg:
          buffer.AddRange(this.BuildJpegBlip(memoryStream.ToArray(), hash));
          break;
        default:
          throw new SpreadsheetException();
      }
    }
    OfficeDrawingWriter.OfficeRecord header = new OfficeDrawingWriter.OfficeRecord((byte) 2, (ushort) kind, (ushort) 61447, (uint) buffer.Count);
    buffer.InsertRange(0, header.data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Reads a length byte 41 bytes into the record and takes the nested image record to begin 44 +
  /// that length bytes in, which is the 8-byte header plus the 36 fixed body bytes. Entries built
  /// here have zero at that byte, so their image record sits right at 44.
  /// </summary>
  internal static void ReadBlipStoreEntry(byte[] data, uint offset, OfficeDrawingWriter.OfficeRecord entry, List<Image> images)
  {
    byte nameLength = Buffer.GetByte(data, (int) offset + 41);
    OfficeDrawingWriter.OfficeRecord record = OfficeDrawingWriter.ReadRecord(data, offset + 44U + (uint) nameLength, images);
  }

  /// <summary>
  /// Copies in 2000-byte chunks until Read returns 0, then flushes so a stream that buffers writes
  /// passes its pending data on.
  /// </summary>
  private static void CopyStream(Stream source, Stream destination)
  {
    byte[] buffer = new byte[2000];
    int count;
    while ((count = source.Read(buffer, 0, 2000)) > 0)
      destination.Write(buffer, 0, count);
    destination.Flush();
  }

  /// <summary>
  /// Skips 66 bytes of body when bit 0 of the instance is set and 50 when it isn't, and checks the
  /// length first so the array size can't go negative. The header's 8 bytes are why the copy starts
  /// at offset + 74 or offset + 58.
  /// </summary>
  private static Image ReadMetafileImage(byte[] data, uint offset, OfficeDrawingWriter.OfficeRecord record)
  {
    byte[] bytes;
    if (record.Length < ((record.Instance & 1) == 1 ? 66U : 50U))
      throw new SpreadsheetException();
    if ((record.Instance & 1) == 1)
    {
      bytes = new byte[(int) record.Length - 66];
      Buffer.BlockCopy(data, (int) offset + 74, bytes, 0, (int) record.Length - 66);
    }
    else
    {
      bytes = new byte[(int) record.Length - 50];
      Buffer.BlockCopy(data, (int) offset + 58, bytes, 0, (int) record.Length - 50);
    }
    MemoryStream memoryStream = new MemoryStream();
    // The body passes through a zlib ZOutputStream over memoryStream, and the image is decoded
    // from the bytes that stream has produced when ToArray is called.
    using (ZOutputStream zoutputStream = new ZOutputStream(memoryStream))
    {
      OfficeDrawingWriter.CopyStream(new MemoryStream(bytes), zoutputStream);
      bytes = memoryStream.ToArray();
    }
    return Image.FromStream(new MemoryStream(bytes));
  }

  /// <summary>
  /// Lays out hash, one byte and the PNG data. The instance 1760 has bit 0 clear, so
  /// ReadBitmapImage skips 17 body bytes when reading it back, which matches what is written here.
  /// </summary>
  private byte[] BuildPngBlip(byte[] imageData, byte[] hash)
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(hash);
    buffer.Add((int) byte.MaxValue);
    buffer.AddRange(imageData);
    OfficeDrawingWriter.OfficeRecord header = new OfficeDrawingWriter.OfficeRecord((byte) 0, (ushort) 1760, (ushort) 61470, (uint) buffer.Count);
    buffer.InsertRange(0, header.data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Skips 33 body bytes when bit 0 of the instance is set, otherwise 17, which is the 16-byte hash
  /// plus one byte. The data starts after the 8-byte header, at offset + 41 or + 25, and the length
  /// check keeps the array size non-negative.
  /// </summary>
  private static Image ReadBitmapImage(byte[] data, uint offset, OfficeDrawingWriter.OfficeRecord record)
  {
    byte[] bytes;
    if (record.Length < ((record.Instance & 1) == 1 ? 33U : 17U))
      throw new SpreadsheetException();
    if ((record.Instance & 1) == 1)
    {
      bytes = new byte[(int) record.Length - 33];
      Buffer.BlockCopy(data, (int) offset + 41, bytes, 0, (int) record.Length - 33);
    }
    else
    {
      bytes = new byte[(int) record.Length - 17];
      Buffer.BlockCopy(data, (int) offset + 25, bytes, 0, (int) record.Length - 17);
    }
    return Image.FromStream(new MemoryStream(bytes));
  }

  /// <summary>
  /// Same layout as BuildPngBlip, with a different type and instance. The instance 1130 also has
  /// bit 0 clear, so reading it back skips 17 body bytes.
  /// </summary>
  private byte[] BuildJpegBlip(byte[] imageData, byte[] hash)
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(hash);
    buffer.Add((int) byte.MaxValue);
    buffer.AddRange(imageData);
    OfficeDrawingWriter.OfficeRecord header = new OfficeDrawingWriter.OfficeRecord((byte) 0, (ushort) 1130, (ushort) 61469, (uint) buffer.Count);
    buffer.InsertRange(0, header.data);
    return buffer.ToArray();
  }

  /// <summary>
  /// A fixed 26-byte record with its 8-byte header included; it is returned as is and never
  /// rebuilt.
  /// </summary>
  private byte[] BuildDefaultProperties()
  {
    return new byte[26]
    {
      (byte) 51,
      (byte) 0,
      (byte) 11,
      (byte) 240,
      (byte) 18,
      (byte) 0,
      (byte) 0,
      (byte) 0,
      (byte) 191,
      (byte) 0,
      (byte) 8,
      (byte) 0,
      (byte) 8,
      (byte) 0,
      (byte) 129,
      (byte) 1,
      (byte) 65,
      (byte) 0,
      (byte) 0,
      (byte) 8,
      (byte) 192,
      (byte) 1,
      (byte) 64,
      (byte) 0,
      (byte) 0,
      (byte) 8
    };
  }

  /// <summary>
  /// Writes the part each property returns from ahtz for every property, in the order the
  /// properties were added. It then writes the part from ahua for only those whose atnk is true.
  /// The header instance carries the property count.
  /// </summary>
  private byte[] BuildPropertyTable(CfaList properties)
  {
    ByteList buffer = new ByteList();
    for (int index = 0; index < properties.Count; ++index)
      buffer.AddRange(properties[index].ahtz());
    for (int index = 0; index < properties.Count; ++index)
    {
      if (properties[index].atnk)
        buffer.AddRange(properties[index].ahua());
    }
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) 3, (ushort) properties.Count, (ushort) 61451, (uint) buffer.Count).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// A fixed 24-byte record with its 8-byte header included, appended last inside the drawing
  /// stream.
  /// </summary>
  private byte[] BuildSplitMenuColors()
  {
    return new byte[24]
    {
      (byte) 64,
      (byte) 0,
      (byte) 30,
      (byte) 241,
      (byte) 16,
      (byte) 0,
      (byte) 0,
      (byte) 0,
      (byte) 13,
      (byte) 0,
      (byte) 0,
      (byte) 8,
      (byte) 12,
      (byte) 0,
      (byte) 0,
      (byte) 8,
      (byte) 23,
      (byte) 0,
      (byte) 0,
      (byte) 8,
      (byte) 247,
      (byte) 0,
      (byte) 0,
      (byte) 16
    };
  }

  /// <summary>
  /// The length covers this method's own 24 bytes (the drawing record's 16 and the group header's
  /// 8) plus groupLength. The caller must therefore append exactly groupLength bytes of shape
  /// records right after the returned bytes.
  /// </summary>
  internal byte[] BuildDrawingContainer(int drawingIndex, int shapeCount, int groupLength)
  {
    ByteList buffer = new ByteList();
    ushort version = 15;
    ushort instance = 0;
    uint recordType = 61442;
    buffer.AddRange(this.BuildDrawingRecord(drawingIndex, shapeCount));
    buffer.AddRange(this.BuildGroupContainerHeader(groupLength));
    int length = (int) (uint) buffer.Count + groupLength;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) version, instance, (ushort) recordType, (uint) length).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Writes shapeCount + 1 and the highest shape id in the drawing. With drawingIndex 0 and
  /// shapeCount 3 that is 4 and 1027, the id BuildShapeRecord gives shapeIndex 2.
  /// </summary>
  private byte[] BuildDrawingRecord(int drawingIndex, int shapeCount)
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(BitConverter.GetBytes((uint) (shapeCount + 1)));
    buffer.AddRange(BitConverter.GetBytes((uint) (1024 * (drawingIndex + 1) + shapeCount)));
    ushort instance = 1;
    uint recordType = 61448;
    ulong length = 8;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) 0, instance, (ushort) recordType, (uint) length).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Emits only a header. Its length announces content that the caller writes after it.
  /// </summary>
  private byte[] BuildGroupContainerHeader(int length)
  {
    ByteList buffer = new ByteList();
    byte version = 15;
    ushort instance = 0;
    uint recordType = 61443;
    ulong recordLength = (ulong) length;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord(version, instance, (ushort) recordType, (uint) recordLength).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Produces the same group placeholder as BuildPictureShape does for a null picture: a group
  /// record plus a shape record with index -1. The shapeIndex argument isn't used.
  /// </summary>
  internal byte[] BuildShapeContainer(int drawingIndex, int shapeIndex)
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(this.BuildGroupShapeRecord());
    buffer.AddRange(this.BuildShapeRecord(drawingIndex, -1, (ushort) 0));
    OfficeDrawingWriter.OfficeRecord header = new OfficeDrawingWriter.OfficeRecord((byte) 15, (ushort) 0, (ushort) 61444, (uint) buffer.Count);
    buffer.InsertRange(0, header.data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Every chart gets the same eight properties, in this order, and the table writes them in that
  /// order. The shape record uses instance 201, and the anchor comes from the chart area.
  /// </summary>
  internal byte[] BuildChartObject(Bytescout.Spreadsheet.Charts.Chart chart, int drawingIndex, int shapeIndex)
  {
    ByteList buffer = new ByteList();
    CfaList properties = new CfaList();
    properties.Add(new PictureLockProperty(chart));
    properties.Add(new DefaultSizeProperty());
    properties.Add(new FillColorProperty());
    properties.Add(new FillBackColorProperty());
    properties.Add(new TextFlagsProperty(FillType.Solid));
    properties.Add(new LineColorProperty(SystemColors.WindowText));
    properties.Add(new BooleanFlagsProperty());
    properties.Add(new ShapeGroupProperty());
    uint recordType = 61444;
    buffer.AddRange(this.BuildShapeRecord(drawingIndex, shapeIndex, (ushort) 201));
    buffer.AddRange(this.BuildPropertyTable(properties));
    buffer.AddRange(this.BuildChartAnchor(chart));
    buffer.AddRange(this.BuildClientData());
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) 15, (ushort) 0, (ushort) recordType, (uint) buffer.Count).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Adds a property only when a value differs from its default, such as rotation 0, crop 0,
  /// contrast and brightness 0.5, or line weight 0.75. That keeps the table down to what the shape
  /// needs. A null picture produces the group placeholder instead of a picture shape.
  /// </summary>
  internal byte[] BuildPictureShape(PictureShape picture, int drawingIndex, int shapeIndex)
  {
    ByteList buffer = new ByteList();
    if (picture != null)
    {
      CfaList properties = new CfaList();
      if (picture.Rotation != 0.0)
        properties.Add(new ScaleXProperty(picture.Rotation));
      // The same size-or-rotation test appears again below for PictureFlagsProperty. The two must
      // stay in step, because both depend on the drawn size differing from the image's own size or
      // on a rotation.
      if (picture.Height != (int) picture.Picture.Height || picture.Width != (int) picture.Picture.Width || picture.Rotation != 0.0)
        properties.Add(new PictureLockProperty(picture));
      if (picture.CropFromTop != 0.0)
        properties.Add(new ScaleYProperty(picture.CropFromTop));
      if (picture.CropFromBottom != 0.0)
        properties.Add(new OffsetXProperty(picture.CropFromBottom));
      if (picture.CropFromLeft != 0.0)
        properties.Add(new OffsetYProperty(picture.CropFromLeft));
      if (picture.CropFromRight != 0.0)
        properties.Add(new SkewProperty(picture.CropFromRight));
      // Uses the image list index from CollectPictures plus one.
      properties.Add(new IdentifierProperty((uint) (picture.ahxc + 1)));
      properties.Add(new UnicodeNameProperty(picture.Name));
      if (picture.Contrast != 0.5)
        properties.Add(new ScaleLimitProperty(picture.Contrast));
      if (picture.Brightness != 0.5)
        properties.Add(new ShiftProperty(picture.Brightness));
      if (picture.ColorType != PictureColorType.Automatic)
        properties.Add(new PictureColorModeProperty(picture));
      if (picture.Fill.Visible)
      {
        if ((byte) picture.Fill.Type != (byte) 0)
          properties.Add(new ShapeFlagsProperty(picture.Fill.Type));
        properties.Add(new FillColorProperty(picture.Fill));
        if (picture.Fill.Transparency != 0.0)
          properties.Add(new FillOpacityProperty(picture.Fill));
        if (picture.Fill.Type == FillType.ShadeCenter || picture.Fill.Type == FillType.ShadeShape || picture.Fill.Type == FillType.ShadeScale)
        {
          properties.Add(new FillBackColorProperty(picture.Fill));
          if (picture.Fill.atng != 0.0)
            properties.Add(new FillAngleProperty(picture.Fill));
          properties.Add(new FillFocusProperty(picture.Fill));
        }
        // Only one-colour ShadeCenter or ShadeScale fills add edge properties: variant 2 adds left
        // and right, 3 adds top and bottom, 4 adds all four, and any other variant adds none.
        if (picture.Fill.GradientColorType == GradientColorType.OneColor && (picture.Fill.Type == FillType.ShadeCenter || picture.Fill.Type == FillType.ShadeScale))
        {
          switch (picture.Fill.GradientVariant)
          {
            case 2:
              properties.Add(new FillLeftProperty(picture.Fill));
              properties.Add(new FillRightProperty(picture.Fill));
              break;
            case 3:
              properties.Add(new FillTopProperty(picture.Fill));
              properties.Add(new FillBottomProperty(picture.Fill));
              break;
            case 4:
              properties.Add(new FillLeftProperty(picture.Fill));
              properties.Add(new FillTopProperty(picture.Fill));
              properties.Add(new FillRightProperty(picture.Fill));
              properties.Add(new FillBottomProperty(picture.Fill));
              break;
          }
        }
        if (picture.Fill.GradientColorType == GradientColorType.OneColor)
          properties.Add(new GradientColorProperty(picture.Fill));
        properties.Add(new TextFlagsProperty(picture.Fill.Type));
      }
      if (picture.Line.Visible)
      {
        properties.Add(new TextFlagsProperty());
        properties.Add(new LineColorProperty(picture.Line.ForeColor));
        if (picture.Line.Weight != 0.75)
          properties.Add(new LineWidthProperty(picture.Line));
        if ((byte) picture.Line.Style != (byte) 0)
          properties.Add(new LineStyleProperty(picture.Line));
        if ((byte) picture.Line.DashStyle != (byte) 0)
          properties.Add(new LineDashProperty(picture.Line));
      }
      // BooleanFlagsProperty is built from the fill when the fill is visible; otherwise it is
      // added in its default form only when the line is visible.
      if (picture.Fill.Visible)
        properties.Add(new BooleanFlagsProperty(picture.Fill));
      else if (picture.Line.Visible)
        properties.Add(new BooleanFlagsProperty());
      if (picture.Height != (int) picture.Picture.Height || picture.Width != (int) picture.Picture.Width || picture.Rotation != 0.0)
        properties.Add(new PictureFlagsProperty(picture));
      buffer.AddRange(this.BuildShapeRecord(drawingIndex, shapeIndex, (ushort) 75));
      buffer.AddRange(this.BuildPropertyTable(properties));
      buffer.AddRange(this.BuildPictureAnchor(picture));
      buffer.AddRange(this.BuildClientData());
    }
    else
    {
      buffer.AddRange(this.BuildGroupShapeRecord());
      buffer.AddRange(this.BuildShapeRecord(drawingIndex, -1, (ushort) 0));
    }
    uint recordType = 61444;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) 15, (ushort) 0, (ushort) recordType, (uint) buffer.Count).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Writes four zero ints, a 16-byte body, under a version-1 header.
  /// </summary>
  private byte[] BuildGroupShapeRecord()
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(BitConverter.GetBytes(0));
    buffer.AddRange(BitConverter.GetBytes(0));
    buffer.AddRange(BitConverter.GetBytes(0));
    buffer.AddRange(BitConverter.GetBytes(0));
    ushort version = 1;
    ushort instance = 0;
    uint recordType = 61449;
    ulong length = (ulong) buffer.Count;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) version, instance, (ushort) recordType, (uint) length).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// The shape id is 1024 * (drawingIndex + 1) + shapeIndex + 1, so drawing 0, shape 2 gives 1027,
  /// and shapeIndex -1 gives 1024 with flags 5 instead of 2560. The shape type travels as the
  /// header instance.
  /// </summary>
  private byte[] BuildShapeRecord(int drawingIndex, int shapeIndex, ushort shapeType)
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(BitConverter.GetBytes((uint) (1024 * (drawingIndex + 1) + shapeIndex + 1)));
    if (shapeIndex > -1)
      buffer.AddRange(BitConverter.GetBytes((ushort) 2560));
    else
      buffer.AddRange(BitConverter.GetBytes((ushort) 5));
    buffer.AddRange(BitConverter.GetBytes((ushort) 0));
    ushort version = 2;
    ushort instance = shapeType;
    uint recordType = 61450;
    ulong length = (ulong) buffer.Count;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) version, instance, (ushort) recordType, (uint) length).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// A zero ushort followed by eight chart-area values, each cast to ushort so only their low 16
  /// bits are kept.
  /// </summary>
  private byte[] BuildChartAnchor(Bytescout.Spreadsheet.Charts.Chart chart)
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(BitConverter.GetBytes((ushort) 0));
    buffer.AddRange(BitConverter.GetBytes((ushort) chart.ChartArea.avbk));
    buffer.AddRange(BitConverter.GetBytes((ushort) chart.ChartArea.avbp));
    buffer.AddRange(BitConverter.GetBytes((ushort) chart.ChartArea.avbj));
    buffer.AddRange(BitConverter.GetBytes((ushort) chart.ChartArea.avbn));
    buffer.AddRange(BitConverter.GetBytes((ushort) chart.ChartArea.avbm));
    buffer.AddRange(BitConverter.GetBytes((ushort) chart.ChartArea.avbq));
    buffer.AddRange(BitConverter.GetBytes((ushort) chart.ChartArea.avbl));
    buffer.AddRange(BitConverter.GetBytes((ushort) chart.ChartArea.avbo));
    ushort version = 0;
    ushort instance = 0;
    uint recordType = 61456;
    ulong length = (ulong) buffer.Count;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) version, instance, (ushort) recordType, (uint) length).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Row and column values are cast to ushort; the atn fields are written at whatever size
  /// BitConverter gives their declared types.
  /// </summary>
  private byte[] BuildPictureAnchor(PictureShape picture)
  {
    ByteList buffer = new ByteList();
    buffer.AddRange(BitConverter.GetBytes((ushort) picture.PlacementType));
    buffer.AddRange(BitConverter.GetBytes((ushort) picture.LeftColumn));
    buffer.AddRange(BitConverter.GetBytes(picture.atnu));
    buffer.AddRange(BitConverter.GetBytes((ushort) picture.TopRow));
    buffer.AddRange(BitConverter.GetBytes(picture.atns));
    buffer.AddRange(BitConverter.GetBytes((ushort) picture.atnr));
    buffer.AddRange(BitConverter.GetBytes(picture.atnv));
    buffer.AddRange(BitConverter.GetBytes((ushort) picture.atnq));
    buffer.AddRange(BitConverter.GetBytes(picture.atnt));
    ushort version = 0;
    ushort instance = 0;
    uint recordType = 61456;
    ulong length = (ulong) buffer.Count;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) version, instance, (ushort) recordType, (uint) length).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// A header with zero length and no body.
  /// </summary>
  private byte[] BuildClientData()
  {
    ByteList buffer = new ByteList();
    uint recordType = 61457;
    ulong recordLength = 0;
    int version = 0;
    ushort instance = 0;
    int type = (int) recordType;
    int length = (int) (uint) recordLength;
    buffer.InsertRange(0, new OfficeDrawingWriter.OfficeRecord((byte) version, instance, (ushort) type, (uint) length).data);
    return buffer.ToArray();
  }

  /// <summary>
  /// Views an 8-byte record header, either packed into a new array or read in place at an offset
  /// within existing data. Bits 0–3 of the first ushort hold the version and bits 4–15 the
  /// instance, the type is at +2 and the length at +4. BitConverter uses the machine's byte order,
  /// which is little-endian on common platforms.
  /// </summary>
  internal struct OfficeRecord
  {
    private uint offset;
    public byte[] data;

    public byte Version
    {
      get
      {
        return (byte) (Buffer.GetByte(this.data, (int) this.offset) & 15);
      }
    }

    public ushort Instance
    {
      get
      {
        return (ushort) (BitConverter.ToUInt16(this.data, (int) this.offset) >> 4);
      }
    }

    public ushort RecordType
    {
      get
      {
        return BitConverter.ToUInt16(this.data, (int) this.offset + 2);
      }
    }

    public uint Length
    {
      get
      {
        return BitConverter.ToUInt32(this.data, (int) this.offset + 4);
      }
    }

    public OfficeRecord(byte version, ushort instance, ushort recordType, uint length)
    {
      this.offset = 0U;
      this.data = new byte[8];
      // Masks version to 4 bits. The shift moves instance into bits 4 and up, and the ushort cast
      // drops anything past 12 bits, so version 15 with instance 1 packs to 0x001F.
      ushort header = (ushort) (version & 15 | instance << 4);
      BitConverter.GetBytes(header).CopyTo(this.data, 0);
      BitConverter.GetBytes(recordType).CopyTo(this.data, 2);
      BitConverter.GetBytes(length).CopyTo(this.data, 4);
    }

    /// <summary>
    /// Keeps a reference to the caller's array rather than a copy, so the properties read the live
    /// data at offset.
    /// </summary>
    public OfficeRecord(byte[] data, uint offset)
    {
      this.data = data;
      this.offset = offset;
    }
  }

  /// <summary>
  /// The value is written as a byte into blip store entries and used as the record instance for
  /// them.
  /// </summary>
  internal enum ImageKind : byte
  {
    Unknown = 0,
    Other = 1,
    Emf = 2,
    Wmf = 3,
    Kind4 = 4,
    Jpeg = 5,
    Png = 6,
    Bmp = 7,
    Tiff = 17,
    Kind18 = 18
  }
}
