/*
 * Converts an image from a file path, web URL, stream or Image into a PdfStream whose dictionary
 * describes the pixels and whose MemoryStream holds them. It can also wrap an existing PdfStream
 * and write its uncompressed pixels back out as an image file. Every loading constructor goes
 * through LoadBitmap, which records the size, sets base dictionary entries and lets WritePixels
 * pick a writer by embedded property and pixel format. Several writers turn GDI+'s blue-green-red
 * memory order into red-green-blue. The compression overloads run that path first, then set Format
 * and hand a freshly loaded copy of the image to an encoder along with the container's stream.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

internal class ImageSaver
{
  /// <summary>
  /// Pixel size of the image. LoadBitmap sets it before WritePixels runs, and SetupSoftMask and the
  /// indexed row-length math read it.
  /// </summary>
  private int width;

  private int height;

  /// <summary>
  /// Container whose Dictionary and amuv() MemoryStream receive the image description and pixel
  /// bytes; created by LoadBitmap, by the Format setter when still null, or passed to the internal
  /// constructor.
  /// </summary>
  private PdfStream imageStream;

  /// <summary>
  /// Becomes true only in WriteArgb, when a separate alpha stream is attached, or in the internal
  /// constructor when the third entry it checks is present.
  /// </summary>
  private bool hasAlpha;

  private CompressionType format;

  /// <summary>
  /// Exposed as float although stored as whole pixels.
  /// </summary>
  public float Width => this.width;

  public float Height => this.height;

  internal bool HasAlpha => this.hasAlpha;

  public ImageSaver(
    string path)
  {
    Bitmap bitmap = (Bitmap) null;
    try
    {
      Uri uriResult;
      // Only absolute http and https URIs are downloaded; any other string, including relative
      // paths and file URIs, is opened as a local file by the Bitmap constructor.
      bool flag = Uri.TryCreate(path, UriKind.Absolute, out uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
      if (flag)
      {
        using (WebClient webClient = new WebClient())
        {
          byte[] buffer = webClient.DownloadData(uriResult);
          MemoryStream memoryStream = new MemoryStream(buffer);
          // GDI+ needs the source stream to stay open for as long as the image made from it, so
          // the MemoryStream is kept alive by parking it in Tag rather than disposing it here.
          bitmap = (Bitmap) Image.FromStream((Stream) memoryStream, false, false);
          // The finally block reads this Tag back to dispose the stream after the bitmap.
          bitmap.Tag = (object) memoryStream;
        }
      }
      else
        bitmap = new Bitmap(path);
      this.hasAlpha = false;
      // LoadBitmap copies everything it needs into imageStream, so the bitmap can be disposed as
      // soon as it returns.
      this.LoadBitmap(bitmap);
    }
    finally
    {
      if (bitmap != null)
      {
        // Read before disposal, because the Tag is no longer reachable once the bitmap is gone;
        // for local files Tag is unset, the cast yields null and only the bitmap is disposed.
        Stream tag = ((Image) bitmap).Tag as Stream;
        ((Image) bitmap).Dispose();
        tag?.Dispose();
      }
    }
  }

  /// <summary>
  /// Uses a default quality of 75.
  /// </summary>
  public ImageSaver(
    string path,
    CompressionType compression)
    : this(path, compression, 75)
  {
  }

  /// <summary>
  /// The chained constructor has already filled the container with raw pixel data before Format and
  /// the encoder run. The file is opened a second time so the encoder gets its own Image, which is
  /// disposed afterwards.
  /// </summary>
  public ImageSaver(
    string path,
    CompressionType compression,
    int quality)
    : this(path)
  {
    this.Format = compression;
    if (compression == CompressionType.Jpeg)
    {
      Image image = Image.FromFile(path);
      JpegEncoder.ajoq(image, this.imageStream.amuv(), quality);
      image.Dispose();
    }
    else if (compression == CompressionType.Lzw)
    {
      Image image = Image.FromFile(path);
      LzwEncoder.ajml(image, this.imageStream.amuv());
      image.Dispose();
    }
  }

  /// <summary>
  /// The caller keeps ownership of the stream; only the decoded bitmap is disposed here.
  /// </summary>
  public ImageSaver(Stream stream)
  {
    Bitmap bitmap = (Bitmap) null;
    try
    {
      bitmap = (Bitmap) Image.FromStream(stream, false, false);
      this.hasAlpha = false;
      this.LoadBitmap(bitmap);
    }
    finally
    {
      bitmap?.Dispose();
    }
  }

  public ImageSaver(Stream stream, CompressionType compression)
    : this(stream, compression, 75)
  {
  }

  public ImageSaver(Stream stream, CompressionType compression, int quality)
    : this(stream)
  {
    this.Format = compression;
    if (compression == CompressionType.Jpeg)
    {
      // The chained constructor has already read the stream, so it is rewound before decoding
      // again; the stream must therefore be seekable.
      stream.Position = 0L;
      Image image = Image.FromStream(stream);
      JpegEncoder.ajoq(image, this.imageStream.amuv(), quality);
      image.Dispose();
    }
    else if (compression == CompressionType.Lzw)
    {
      stream.Position = 0L;
      Image image = Image.FromStream(stream);
      LzwEncoder.ajml(image, this.imageStream.amuv());
      image.Dispose();
    }
  }

  /// <summary>
  /// Works on a clone so disposing it in finally leaves the caller's image untouched. The cast
  /// requires the clone to be a Bitmap.
  /// </summary>
  public ImageSaver(Image image)
  {
    Bitmap bitmap = (Bitmap) null;
    try
    {
      bitmap = (Bitmap) image.Clone();
      this.hasAlpha = false;
      this.LoadBitmap(bitmap);
    }
    finally
    {
      bitmap?.Dispose();
    }
  }

  public ImageSaver(Image image, CompressionType compression)
    : this(image, compression, 75)
  {
  }

  /// <summary>
  /// The caller's own image, not the clone, goes to the encoder, and it is not disposed here.
  /// </summary>
  public ImageSaver(Image image, CompressionType compression, int quality)
    : this(image)
  {
    this.Format = compression;
    if (compression == CompressionType.Jpeg)
    {
      JpegEncoder.ajoq(image, this.imageStream.amuv(), quality);
    }
    else if (compression == CompressionType.Lzw)
    {
      LzwEncoder.ajml(image, this.imageStream.amuv());
    }
  }

  /// <summary>
  /// Wraps a container read from elsewhere instead of building one. Width and height come from two
  /// numeric dictionary entries, truncated to int.
  /// </summary>
  internal ImageSaver(
    PdfStream stream)
  {
    if (stream == null)
      throw new UnsupportedFormatException();
    this.imageStream = stream;
    this.width = (int) (stream.Dictionary[StringDecryptor.DecryptString("", 63250)] as PdfNumber).GetValue();
    this.height = (int) (stream.Dictionary[StringDecryptor.DecryptString("", 58280)] as PdfNumber).GetValue();
    // Only the presence of this entry is tested, not its value.
    this.hasAlpha = stream.Dictionary[StringDecryptor.DecryptString("", 63379)] != null;
  }

  /// <summary>
  /// Calls amuu() on the container first, then dispatches on the name returned by GetFilterName. A
  /// name that matches none of the five compared strings throws UnsupportedFormatException.
  /// </summary>
  internal void Save2(
    string path,
    ImageFormat imageFormat)
  {
    this.imageStream.amuu();
    string filter = this.GetFilterName();
    if (filter == StringDecryptor.DecryptString("", 58902))
    {
      this.SaveUncompressed(path, imageFormat);
      return;
    }
    if (filter == StringDecryptor.DecryptString("", 62010))
    {
      this.SaveFilter2(path, imageFormat);
      return;
    }
    if (filter == StringDecryptor.DecryptString("", 58167))
    {
      this.SaveFilter3(path, imageFormat);
      return;
    }
    if (filter == StringDecryptor.DecryptString("", 61206))
    {
      this.SaveFilter4(path, imageFormat);
      return;
    }
    if (filter == StringDecryptor.DecryptString("", 58169))
    {
      this.SaveFilter5(path, imageFormat);
      return;
    }
    throw new UnsupportedFormatException();
  }

  internal PdfStream GetContainer() => this.imageStream;

  /// <summary>
  /// Setting Format on an object with no container creates an empty one first, so the dictionary
  /// write below always has a target.
  /// </summary>
  internal CompressionType Format
  {
    get
    {
      return this.format;
    }
    set
    {
      if (this.imageStream == null)
        this.imageStream = new PdfStream(new PdfDictionary(), new MemoryStream());
      this.format = value;
      // Only Jpeg adds a dictionary entry; other values just record the choice.
      if (value == CompressionType.Jpeg)
        this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 58126), new PdfName(StringDecryptor.DecryptString("", 60552)));
    }
  }

  /// <summary>
  /// Does nothing when no container exists. Otherwise manager.AddObject registers the container as
  /// an XObject resource and returns a name, and a NamedMetadataWriter for that name writes its
  /// operation into output.
  /// </summary>
  internal void WriteMetadata(
    MemoryStream output,
    AcroFormManager manager)
  {
    if (this.imageStream == null)
      return;
    string name = manager.AddObject(ResourceKind.XObject, this.imageStream);
    ContentOperation operation = new NamedMetadataWriter(name);
    operation.__nc5fac057f999ea320baaf605(output);
  }

  /// <summary>
  /// Rebuilds a 24-bit bitmap from the container's stream, reading three values per pixel with the
  /// bit size taken from the dictionary. The casts to byte keep only the low eight bits of each
  /// value.
  /// </summary>
  private void SaveUncompressed(string path, ImageFormat imageFormat)
  {
    Bitmap bitmap = new Bitmap(this.width, this.height, PixelFormat.Format24bppRgb);
    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, ((Image) bitmap).Width, ((Image) bitmap).Height), ImageLockMode.ReadWrite, ((Image) bitmap).PixelFormat);
    byte[] array = new byte[bits.Stride * bits.Height];
    int bitsPerComponent = (int) (this.imageStream.Dictionary[StringDecryptor.DecryptString("", 60516)] as PdfNumber).GetValue();
    // The stream is rewound because writing left its position at the end.
    this.imageStream.amuv().Position = 0L;
    ByteStreamReader reader = new ByteStreamReader(this.imageStream.amuv());
    for (int y = 0; y < this.height; ++y)
    {
      for (int x = 0; x < this.width; ++x)
      {
        // The first value read lands at offset +2 and the third at +0, turning the stream's
        // component order into GDI+'s blue-green-red memory layout.
        array[y * bits.Stride + x * 3 + 2] = (byte) reader.aipl(bitsPerComponent);
        array[y * bits.Stride + x * 3 + 1] = (byte) reader.aipl(bitsPerComponent);
        array[y * bits.Stride + x * 3] = (byte) reader.aipl(bitsPerComponent);
      }
    }
    // The whole buffer is copied, row padding included; the padding bytes stay zero because only
    // pixel positions were filled.
    Marshal.Copy(array, 0, bits.Scan0, array.Length);
    bitmap.UnlockBits(bits);
    ((Image) bitmap).Save(path, imageFormat);
    ((Image) bitmap).Dispose();
  }

  private void SaveFilter2(string path, ImageFormat imageFormat)
  {
    throw new UnsupportedFormatException();
  }

  private void SaveFilter4(string path, ImageFormat imageFormat)
  {
    throw new UnsupportedFormatException();
  }

  private void SaveFilter5(string path, ImageFormat imageFormat)
  {
    throw new UnsupportedFormatException();
  }

  private void SaveFilter3(string path, ImageFormat imageFormat)
  {
    throw new UnsupportedFormatException();
  }

  /// <summary>
  /// Throws when the entry is missing or is not a PdfName, so Save2 never compares a null name.
  /// </summary>
  private string GetFilterName()
  {
    PdfName filter = this.imageStream.Dictionary[StringDecryptor.DecryptString("", 63654)] as PdfName;
    if (filter != null)
      return filter.amve();
    throw new UnsupportedFormatException();
  }

  /// <summary>
  /// Sets two name entries and the width and height before writing pixels, since the pixel writers
  /// and SetupSoftMask rely on width and height already being stored.
  /// </summary>
  private void LoadBitmap(Bitmap bitmap)
  {
    this.width = ((Image) bitmap).Width;
    this.height = ((Image) bitmap).Height;
    this.imageStream = new PdfStream(new PdfDictionary(), new MemoryStream());
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 60619), new PdfName(StringDecryptor.DecryptString("", 59226)));
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 60874), new PdfName(StringDecryptor.DecryptString("", 60923)));
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 58485), new PdfNumber(((Image) bitmap).Width));
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 59774), new PdfNumber(((Image) bitmap).Height));
    this.WritePixels(bitmap);
  }

  private void WritePixels(Bitmap bitmap)
  {
    // When the bitmap carries property 34675, a PropertyItemInfo is built from its bytes. Any aszc
    // value other than 1 sends the bitmap down the profile path instead of the plain pixel-format
    // switch.
    if (Array.IndexOf<int>(((Image) bitmap).PropertyIdList, 34675) != -1)
    {
      int index = Array.IndexOf<int>(((Image) bitmap).PropertyIdList, 34675);
      if (index == -1)
        throw new MissingPropertyException();
      PropertyItemInfo profile = new PropertyItemInfo(((Image) bitmap).PropertyItems[index].Value);
      if (profile.aszc != 1)
      {
        this.WriteWithColorProfile(bitmap);
        return;
      }
    }
    switch (((Image) bitmap).PixelFormat)
    {
      case PixelFormat.Format24bppRgb:
        this.WriteRgb24(bitmap);
        return;
      case PixelFormat.Format32bppArgb:
        this.WriteArgb(bitmap);
        return;
      case PixelFormat.Format32bppRgb:
      case PixelFormat.Format32bppPArgb:
        this.WriteRgb32(bitmap);
        return;
      case PixelFormat.Indexed:
      case PixelFormat.Format1bppIndexed:
      case PixelFormat.Format4bppIndexed:
      case PixelFormat.Format8bppIndexed:
        this.WriteIndexed(bitmap);
        return;
      // These formats return without setting any further entries or writing pixel bytes, so the
      // container keeps only what LoadBitmap set.
      case PixelFormat.Format16bppArgb1555:
      case PixelFormat.Format16bppGrayScale:
      case PixelFormat.Format16bppRgb555:
      case PixelFormat.Format16bppRgb565:
      case PixelFormat.Format48bppRgb:
      case PixelFormat.Format64bppArgb:
      case PixelFormat.Format64bppPArgb:
      case PixelFormat.Gdi:
      case PixelFormat.Undefined:
      case PixelFormat.Max:
      case PixelFormat.PAlpha:
      case PixelFormat.Alpha:
      case PixelFormat.Canonical:
      case PixelFormat.Extended:
        return;
    }
    // Any pixel format value not listed above is copied as raw memory, row padding and GDI+ byte
    // order included, with eight bits per component.
    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, ((Image) bitmap).Width, ((Image) bitmap).Height), ImageLockMode.ReadOnly, ((Image) bitmap).PixelFormat);
    byte[] numArray = new byte[bits.Stride * bits.Height];
    Marshal.Copy(bits.Scan0, numArray, 0, numArray.Length);
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 63503), new PdfNumber(8d));
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 62942), new PdfName(StringDecryptor.DecryptString("", 59456)));
    this.imageStream.amuv().Write(numArray, 0, numArray.Length);
    bitmap.UnlockBits(bits);
  }

  /// <summary>
  /// Each 32-bit pixel is stored in memory as blue, green, red, alpha. The three color bytes go to
  /// the main stream in red-green-blue order, and the alpha byte goes to a separate mask stream
  /// linked from the image dictionary. For example, bytes 10,20,30,40 become 30,20,10 in the image
  /// and 40 in the mask.
  /// </summary>
  private void WriteArgb(Bitmap bitmap)
  {
    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, ((Image) bitmap).Width, ((Image) bitmap).Height), ImageLockMode.ReadOnly, ((Image) bitmap).PixelFormat);
    byte[] array = new byte[bits.Stride * bits.Height];
    Marshal.Copy(bits.Scan0, array, 0, array.Length);
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 59668), new PdfNumber(8d));
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 61328), new PdfName(StringDecryptor.DecryptString("", 59459)));
    PdfStream mask = new PdfStream(new PdfDictionary(), new MemoryStream());
    // The mask takes this.width and this.height, which LoadBitmap has already stored.
    this.SetupSoftMask(mask);
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 57471), mask);
    this.hasAlpha = true;
    MemoryStream memoryStream1 = this.imageStream.amuv();
    memoryStream1.SetLength((long) array.Length);
    MemoryStream maskData = mask.amuv();
    int index = 0;
    while (index < array.Length)
    {
      memoryStream1.WriteByte(array[index + 2]);
      memoryStream1.WriteByte(array[index + 1]);
      memoryStream1.WriteByte(array[index]);
      maskData.WriteByte(array[index + 3]);
      index += 4;
    }
    bitmap.UnlockBits(bits);
  }

  /// <summary>
  /// Same layout as WriteArgb, but the fourth byte of every pixel is dropped and no mask is
  /// created.
  /// </summary>
  private void WriteRgb32(Bitmap bitmap)
  {
    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, ((Image) bitmap).Width, ((Image) bitmap).Height), ImageLockMode.ReadOnly, ((Image) bitmap).PixelFormat);
    byte[] array = new byte[bits.Stride * bits.Height];
    Marshal.Copy(bits.Scan0, array, 0, array.Length);
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 63109), new PdfNumber(8d));
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 63144), new PdfName(StringDecryptor.DecryptString("", 63002)));
    MemoryStream memoryStream = this.imageStream.amuv();
    memoryStream.SetLength((long) array.Length);
    int index1 = 0;
    while (index1 < array.Length)
    {
      memoryStream.WriteByte(array[index1 + 2]);
      memoryStream.WriteByte(array[index1 + 1]);
      memoryStream.WriteByte(array[index1]);
      index1 += 4;
    }
    bitmap.UnlockBits(bits);
  }

  /// <summary>
  /// Loops per pixel so row padding is skipped. For a width of 5, each row has 15 pixel bytes but a
  /// stride of 16, and the spare byte is never written.
  /// </summary>
  private void WriteRgb24(Bitmap bitmap)
  {
    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, ((Image) bitmap).Width, ((Image) bitmap).Height), ImageLockMode.ReadOnly, ((Image) bitmap).PixelFormat);
    byte[] array = new byte[bits.Stride * bits.Height];
    Marshal.Copy(bits.Scan0, array, 0, array.Length);
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 60523), new PdfNumber(8d));
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 58605), new PdfName(StringDecryptor.DecryptString("", 62333)));
    MemoryStream output = this.imageStream.amuv();
    output.SetLength((long) array.Length);
    int index1 = 0;
    while (index1 < ((Image) bitmap).Height)
    {
      for (int index2 = 0; index2 < ((Image) bitmap).Width; ++index2)
      {
        output.WriteByte(array[index1 * bits.Stride + index2 * 3 + 2]);
        output.WriteByte(array[index1 * bits.Stride + index2 * 3 + 1]);
        output.WriteByte(array[index1 * bits.Stride + index2 * 3]);
      }
      ++index1;
    }
    bitmap.UnlockBits(bits);
  }

  /// <summary>
  /// pixelsPerWord counts how many pixels fit in one 32-bit word at the bitmap's bit depth: 32 at 1
  /// bit, 8 at 4 bits, 4 at 8 bits.
  /// </summary>
  private void WriteIndexed(Bitmap bitmap)
  {
    int pixelsPerWord = 32;
    switch (((Image) bitmap).PixelFormat)
    {
      case PixelFormat.Format1bppIndexed:
        pixelsPerWord /= 1;
        this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 60841), new PdfNumber(1d));
        break;
      case PixelFormat.Format4bppIndexed:
        pixelsPerWord /= 4;
        this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 60841), new PdfNumber(4d));
        break;
      case PixelFormat.Indexed:
      case PixelFormat.Format8bppIndexed:
        pixelsPerWord /= 8;
        this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 60841), new PdfNumber(8d));
        break;
    }
    PdfArray colorSpace = new PdfArray();
    colorSpace.Add(new PdfName(StringDecryptor.DecryptString("", 63326)));
    // For 1-bit images only, the palette becomes two single bytes in the order of the source
    // palette: first entry black gives 0,255, anything else gives 255,0. The colour-space array
    // then holds a name, a maximum index of 1 and those two bytes.
    if (((Image) bitmap).PixelFormat == PixelFormat.Format1bppIndexed)
    {
      Color[] entries = ((Image) bitmap).Palette.Entries;
      bool flag = entries[0].ToArgb() == Color.Black.ToArgb();
      byte[] palette = new byte[2]
      {
        (byte) (flag ? 0 : byte.MaxValue),
        (byte) (flag ? byte.MaxValue : 0)
      };
      colorSpace.Add(new PdfName(StringDecryptor.DecryptString("", 63364)));
      colorSpace.Add(new PdfNumber(1d));
      colorSpace.Add(new PdfString(palette, true));
    }
    else
    {
      // Other indexed formats get three bytes per palette entry, in red-green-blue order. The
      // maximum index is one less than the entry count, so 256 entries give 255 and 768 bytes.
      Color[] entries = ((Image) bitmap).Palette.Entries;
      byte[] palette = new byte[entries.Length * 3];
      for (int index = 0; index < entries.Length; ++index)
      {
        palette[index * 3] = entries[index].R;
        palette[index * 3 + 1] = entries[index].G;
        palette[index * 3 + 2] = entries[index].B;
      }
      colorSpace.Add(new PdfName(StringDecryptor.DecryptString("", 63599)));
      colorSpace.Add(new PdfNumber(entries.Length - 1));
      colorSpace.Add(new PdfString(palette, true));
    }
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 58427), colorSpace);
    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, ((Image) bitmap).Width, ((Image) bitmap).Height), ImageLockMode.ReadOnly, ((Image) bitmap).PixelFormat);
    byte[] array = new byte[bits.Stride * bits.Height];
    Marshal.Copy(bits.Scan0, array, 0, array.Length);
    // The next lines work out how many bytes of each row hold pixels, so stride padding is left
    // out. For 1 bit and width 10: one word, 10 pixels in it, 8 pixels per byte, giving 2 bytes.
    // For 4 bits and width 40: five words, the last holding 8 pixels, giving 4*4+4 = 20 bytes.
    int wordsPerRow = (this.width - this.width % pixelsPerWord) / pixelsPerWord + 1;
    if (this.width % pixelsPerWord == 0)
      --wordsPerRow;
    int pixelsInLastWord = this.width - (wordsPerRow - 1) * pixelsPerWord;
    int bytesInLastWord = (pixelsInLastWord - pixelsInLastWord % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
    if (pixelsInLastWord % (pixelsPerWord / 4) == 0)
      --bytesInLastWord;
    MemoryStream output = this.imageStream.amuv();
    // Each row is copied from its stride offset, and only the computed pixel bytes are written.
    for (int index = 0; index < this.height; ++index)
      output.Write(array, index * bits.Stride, (wordsPerRow - 1) * 4 + bytesInLastWord);
    bitmap.UnlockBits(bits);
  }

  /// <summary>
  /// Fills the alpha stream's dictionary with two names, the image size, a component depth of 8 and
  /// one more name. It reads the size fields, so it must run after LoadBitmap has set them.
  /// </summary>
  private void SetupSoftMask(PdfStream mask)
  {
    mask.Dictionary.Set(StringDecryptor.DecryptString("", 58709), new PdfName(StringDecryptor.DecryptString("", 57794)));
    mask.Dictionary.Set(StringDecryptor.DecryptString("", 63081), new PdfName(StringDecryptor.DecryptString("", 59830)));
    mask.Dictionary.Set(StringDecryptor.DecryptString("", 63259), new PdfNumber(this.width));
    mask.Dictionary.Set(StringDecryptor.DecryptString("", 60121), new PdfNumber(this.height));
    mask.Dictionary.Set(StringDecryptor.DecryptString("", 57592), new PdfNumber(8d));
    mask.Dictionary.Set(StringDecryptor.DecryptString("", 63175), new PdfName(StringDecryptor.DecryptString("", 60769)));
  }

  /// <summary>
  /// Looks the profile property up again, then sends indexed formats to WriteProfileIndexed and
  /// every other format to WriteProfilePixels.
  /// </summary>
  private void WriteWithColorProfile(Bitmap bitmap)
  {
    int index = Array.IndexOf<int>(((Image) bitmap).PropertyIdList, 34675);
    if (index == -1)
      throw new MissingPropertyException();
    PropertyItemInfo profile = new PropertyItemInfo(((Image) bitmap).PropertyItems[index].Value);
    switch (((Image) bitmap).PixelFormat)
    {
      case PixelFormat.Indexed:
      case PixelFormat.Format1bppIndexed:
      case PixelFormat.Format4bppIndexed:
      case PixelFormat.Format8bppIndexed:
        this.WriteProfileIndexed(bitmap, profile);
        return;
      default:
        this.WriteProfilePixels(bitmap, profile);
        return;
    }
  }

  /// <summary>
  /// aszc selects the layout GDI+ converts the pixels into during LockBits. For 3, a 32-bit ARGB
  /// source goes to WriteArgb instead, so its alpha still ends up in a mask.
  /// </summary>
  private void WriteProfilePixels(Bitmap bitmap, PropertyItemInfo profile)
  {
    PixelFormat lockFormat;
    switch (profile.aszc)
    {
      case 1:
        lockFormat = PixelFormat.Format1bppIndexed;
        break;
      case 3:
        if (((Image) bitmap).PixelFormat == PixelFormat.Format32bppArgb)
        {
          this.WriteArgb(bitmap);
          return;
        }
        lockFormat = PixelFormat.Format24bppRgb;
        break;
      default:
        lockFormat = PixelFormat.Format32bppArgb;
        break;
    }
    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, ((Image) bitmap).Width, ((Image) bitmap).Height), ImageLockMode.ReadOnly, lockFormat);
    byte[] numArray = new byte[bits.Stride * bits.Height];
    Marshal.Copy(bits.Scan0, numArray, 0, numArray.Length);
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 59468), new PdfNumber(8d));
    // The PropertyItemInfo itself is stored as a dictionary value.
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 60262), profile);
    MemoryStream output = this.imageStream.amuv();
    // For 4 the converted buffer is written unchanged, in GDI+'s blue-green-red-alpha memory
    // order. For 3 the bytes are reordered per pixel and padding is skipped, as in WriteRgb24.
    if (profile.aszc == 4)
    {
      output.Write(numArray, 0, numArray.Length);
    }
    else if (profile.aszc == 3)
    {
      for (int index1 = 0; index1 < ((Image) bitmap).Height; ++index1)
      {
        for (int index2 = 0; index2 < ((Image) bitmap).Width; ++index2)
        {
          output.WriteByte(numArray[index1 * bits.Stride + index2 * 3 + 2]);
          output.WriteByte(numArray[index1 * bits.Stride + index2 * 3 + 1]);
          output.WriteByte(numArray[index1 * bits.Stride + index2 * 3]);
        }
      }
    }
    else if (profile.aszc == 1)
    {
      // Each packed byte expands to eight output bytes of 0 or 255, taken from bit 0 upward, over
      // the full stride. A stride of 4 therefore yields 32 bytes per row whatever the width.
      if (bits.PixelFormat == PixelFormat.Format1bppIndexed)
      {
        for (int index3 = 0; index3 < ((Image) bitmap).Height; ++index3)
        {
          for (int index4 = 0; index4 < bits.Stride; ++index4)
          {
            byte num1 = numArray[index3 * bits.Stride + index4];
            for (int index5 = 0; index5 < 8; ++index5)
            {
              byte num2 = (byte) (((int) num1 >> index5) & 1);
              if ((int) num2 == 1)
                output.WriteByte(byte.MaxValue);
              else
                output.WriteByte((byte) 0);
            }
          }
        }
      }
      else
      {
        for (int index6 = 0; index6 < ((Image) bitmap).Height; ++index6)
        {
          for (int index7 = 0; index7 < ((Image) bitmap).Width; ++index7)
            output.WriteByte(numArray[index6 * bits.Stride + index7]);
        }
      }
    }
    bitmap.UnlockBits(bits);
  }

  /// <summary>
  /// Builds the same row-trimmed indexed data as WriteIndexed. The colour-space array here holds a
  /// name, the profile object, the maximum index and a palette.
  /// </summary>
  private void WriteProfileIndexed(Bitmap bitmap, PropertyItemInfo profile)
  {
    int pixelsPerWord = 32;
    switch (((Image) bitmap).PixelFormat)
    {
      case PixelFormat.Format1bppIndexed:
        pixelsPerWord /= 1;
        this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 57754), new PdfNumber(1d));
        break;
      case PixelFormat.Format4bppIndexed:
        pixelsPerWord /= 4;
        this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 57754), new PdfNumber(4d));
        break;
      case PixelFormat.Indexed:
      case PixelFormat.Format8bppIndexed:
        pixelsPerWord /= 8;
        this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 57754), new PdfNumber(8d));
        break;
    }
    Color[] entries = ((Image) bitmap).Palette.Entries;
    byte[] palette;
    // When aszc is 4 each palette entry takes four bytes in alpha, red, green, blue order;
    // otherwise three in red, green, blue order.
    if (profile.aszc == 4)
    {
      palette = new byte[entries.Length * 4];
      for (int index = 0; index < entries.Length; ++index)
      {
        palette[index * 4] = entries[index].A;
        palette[index * 4 + 1] = entries[index].R;
        palette[index * 4 + 2] = entries[index].G;
        palette[index * 4 + 3] = entries[index].B;
      }
    }
    else
    {
      palette = new byte[entries.Length * 3];
      for (int index = 0; index < entries.Length; ++index)
      {
        palette[index * 3] = entries[index].R;
        palette[index * 3 + 1] = entries[index].G;
        palette[index * 3 + 2] = entries[index].B;
      }
    }
    PdfArray colorSpace = new PdfArray();
    colorSpace.Add(new PdfName(StringDecryptor.DecryptString("", 61965)));
    colorSpace.Add(profile);
    colorSpace.Add(new PdfNumber(entries.Length - 1));
    colorSpace.Add(new PdfString(palette, true));
    this.imageStream.Dictionary.Set(StringDecryptor.DecryptString("", 63580), colorSpace);
    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, ((Image) bitmap).Width, ((Image) bitmap).Height), ImageLockMode.ReadOnly, ((Image) bitmap).PixelFormat);
    byte[] pixels = new byte[bits.Stride * bits.Height];
    Marshal.Copy(bits.Scan0, pixels, 0, pixels.Length);
    // Same row-length calculation as in WriteIndexed. For 8 bits and width 5: two words, one pixel
    // in the last, giving 4+1 = 5 bytes per row.
    int wordsPerRow = (this.width - this.width % pixelsPerWord) / pixelsPerWord + 1;
    if (this.width % pixelsPerWord == 0)
      --wordsPerRow;
    int pixelsInLastWord = this.width - (wordsPerRow - 1) * pixelsPerWord;
    int bytesInLastWord = (pixelsInLastWord - pixelsInLastWord % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
    if (pixelsInLastWord % (pixelsPerWord / 4) == 0)
      --bytesInLastWord;
    MemoryStream output = this.imageStream.amuv();
    for (int index = 0; index < this.height; ++index)
      output.Write(pixels, index * bits.Stride, (wordsPerRow - 1) * 4 + bytesInLastWord);
    bitmap.UnlockBits(bits);
  }
}
