using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using TiffCompression = BitMiracle.LibTiff.Classic.Compression;
using TiffPhotometric = BitMiracle.LibTiff.Classic.Photometric;
using TiffPlanarConfig = BitMiracle.LibTiff.Classic.PlanarConfig;
using TiffSubFileType = BitMiracle.LibTiff.Classic.FileType;
using TiffJpegColorMode = BitMiracle.LibTiff.Classic.JpegColorMode;
using TiffJpegTablesMode = BitMiracle.LibTiff.Classic.JpegTablesMode;
using BitMiracle.LibTiff.Classic;
using Bytescout.BarCode;

internal class ByteList
{
    #region Private fields

    private ArrayList _bytes = new ArrayList();

    #endregion

    #region Public methods

    #region Public indexer

    public byte this[int index]
    {
        get { return (byte) _bytes[index]; }
        set { _bytes[index] = value; }
    }

    #endregion

    #region Public properties

    public int Count { get { return _bytes.Count; } }

    #endregion

    #region Public methods

    /// <summary>
    /// Adds an item to the list
    /// </summary>
    /// <param name="item"></param>
    public void Add(byte item)
    {
        _bytes.Add(item);
    }

    /// <summary>
    /// Adds array to the list
    /// </summary>
    /// <param name="b"></param>
    public void AddRange(byte[] b)
    {
        _bytes.AddRange(b);
    }

    /// <summary>
    /// Removes byte at the specified index
    /// </summary>
    /// <param name="index"></param>
    public void RemoveAt(int index)
    {
        _bytes.RemoveAt(index);
    }

    /// <summary>
    /// Removes all array items
    /// </summary>
    public void Clear()
    {
        _bytes.Clear();
    }

    public override string ToString()
    {
        StringBuilder res = new StringBuilder();
        foreach (byte b in _bytes)
            res.Append((char) b);
        return res.ToString();
    }

    /// <summary>
    /// Generates array of bytes
    /// </summary>
    /// <returns></returns>
    public byte[] ToArray()
    {
        return (byte[]) _bytes.ToArray(typeof(byte));
    }

    #endregion
    #endregion
}

internal class Crc8Table
{
    #region Private fields

    private byte[] _expTable;

    #endregion

    #region Constructor

    /// <summary>
    /// Creates new checksum calculator
    /// </summary>
    /// <param name="prim_gen"></param>
    public Crc8Table(int prim_gen)
    {
        _expTable = BuildExpTable(prim_gen);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Builds lookup table
    /// </summary>
    /// <param name="prim_gen"></param>
    /// <returns></returns>
    private byte[] BuildExpTable(int prim_gen)
    {
        byte[] res = new byte[256];

        for (int i = 0; i < 256; i++)
        {
            int x = i;

            for (int j = 0; j < 8; j++)
            {
                int b = (x & 0x80);

                // shift our value by one
                if (b != 0)
                    x = (x << 1) ^ prim_gen;
                else
                    x <<= 1;
            }

            res[i] = (byte) x;
        }
        return res;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Compute the number that should be appended to the message, to create full code word
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public byte ComputeChecksum(byte[] buffer)
    {
        if (buffer == null)
            throw new BarcodeException(StringDecoder.DecodeString("", 61364));

        byte result = 0;
        for(int i = 0; i < buffer.Length; i++)
            result = _expTable[result ^ buffer[i]];

        return result;
    }

    #endregion
}

#region Bitmap utils


internal class ImageSaver : IDisposable
{
    #region Constructors

    public void Dispose()
    {
    }

    #endregion

    #region Public methods

    #region Saving to TIFF image

    /// <summary>
    /// Draws image on top of the source image and saves the result
    /// </summary>
    /// <param name="inputStream"></param>
    /// <param name="image"></param>
    /// <param name="ipage"></param>
    /// <param name="left"></param>
    /// <param name="top"></param>
    /// <param name="outputStream"></param>
    public void Save(Stream inputStream, Image image, 
                                int ipage, int left, int top,
                                Stream outputStream)
    {
        Bitmap bitmap = (Bitmap) Image.FromStream(inputStream);

        ImageFormat rawFormat = bitmap.RawFormat;
        PixelFormat pixelFormat = bitmap.PixelFormat;

        if (rawFormat.Guid == ImageFormat.Tiff.Guid)
        {
            bitmap.Dispose();
            inputStream.Seek(0, System.IO.SeekOrigin.Begin);

            using (Tiff tif = Tiff.ClientOpen("in-memory", "r", inputStream, new TiffStream()))
            {
                // find number of pages in multipage TIFF
                int pages = tif.NumberOfDirectories();

                // extract some tags that we will need to copy to new TIFF
                int width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                double resX = tif.GetField(TiffTag.XRESOLUTION)[0].ToDouble();
                double resY = tif.GetField(TiffTag.YRESOLUTION)[0].ToDouble();
                int bpp = tif.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt();
                int nspp = tif.GetField(TiffTag.SAMPLESPERPIXEL)[0].ToInt();
                int rps = tif.GetField(TiffTag.ROWSPERSTRIP)[0].ToInt();
                TiffCompression compr = (TiffCompression) tif.GetField(TiffTag.COMPRESSION)[0].ToInt();
                TiffPhotometric pmtr = (TiffPhotometric) tif.GetField(TiffTag.PHOTOMETRIC)[0].ToInt();
                TiffPlanarConfig plcfg = (TiffPlanarConfig) tif.GetField(TiffTag.PLANARCONFIG)[0].ToInt();

                using (Tiff tifOut = Tiff.ClientOpen("in-memory", "w", outputStream, new TiffStream()))
                {
                    // process each page
                    for (int ip = 0; ip < pages; ip++)
                    {
                        // open page in source image
                        tif.SetDirectory((short) ip);

                        // create page in dest image
                        tifOut.SetDirectory((short) ip);

                        // copy tags from source image
                        tifOut.SetField(TiffTag.IMAGEWIDTH, width);
                        tifOut.SetField(TiffTag.IMAGELENGTH, height);
                        tifOut.SetField(TiffTag.XRESOLUTION, resX);
                        tifOut.SetField(TiffTag.YRESOLUTION, resY);
                        tifOut.SetField(TiffTag.BITSPERSAMPLE, bpp);
                        tifOut.SetField(TiffTag.SAMPLESPERPIXEL, nspp);
                        tifOut.SetField(TiffTag.ROWSPERSTRIP, rps);
                        tifOut.SetField(TiffTag.COMPRESSION, compr);
                        tifOut.SetField(TiffTag.PHOTOMETRIC, pmtr);
                        tifOut.SetField(TiffTag.PLANARCONFIG, plcfg);

                        if (compr == TiffCompression.JPEG)
                        {
                            tifOut.SetField(TiffTag.JPEGCOLORMODE, TiffJpegColorMode.RGB);
                            tifOut.SetField(TiffTag.JPEGTABLESMODE, TiffJpegTablesMode.NONE);
                            tifOut.SetField(TiffTag.JPEGQUALITY, 85);
                        }

                        // add information about page number
                        if (pages > 1)
                        {
                            tifOut.SetField(TiffTag.SUBFILETYPE, TiffSubFileType.PAGE);
                            tifOut.SetField(TiffTag.PAGENUMBER, ip, pages);
                        }

                        // draw on every page if ipage is -1, otherwise only on the specified page
                        if (ipage == -1 || ipage == ip)
                        {
                            // convert image into array of integers
                            int[] raster = new int[height * width];
                            tif.ReadRGBAImage(width, height, raster);

                            Bitmap monochromeBitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);

                            try
                            {
                                // convert array of integers into array of bytes as required by GDI+
                                BitmapData bitmapData = monochromeBitmap.LockBits(
                                    new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

                                byte[] bits = new byte[bitmapData.Stride * bitmapData.Height];

                                for (int y = 0; y < monochromeBitmap.Height; ++y)
                                {
                                    int rasterOffset = y * monochromeBitmap.Width;
                                    int bitsOffset = (monochromeBitmap.Height - y - 1) * bitmapData.Stride;
                    
                                    for (int x = 0; x < monochromeBitmap.Width; ++x)
                                    {
                                        int rgba = raster[rasterOffset++];
                                        bits[bitsOffset++] = (byte)((rgba >> 16) & 0xff);
                                        bits[bitsOffset++] = (byte)((rgba >> 8) & 0xff);
                                        bits[bitsOffset++] = (byte)(rgba & 0xff);
                                    }
                                }

                                System.Runtime.InteropServices.Marshal.Copy(bits, 0, bitmapData.Scan0, bits.Length);
                                monochromeBitmap.UnlockBits(bitmapData);

                                // draw source image on top of loaded image
                                using (Graphics gr = Graphics.FromImage(monochromeBitmap))
                                {
                                    gr.DrawImage(image, left, top, image.Width, image.Height);
                                }

                                if (bpp == 1)
                                {
                                    // check for monochrome images
                                    ConvertToMonochrome(ref monochromeBitmap);

                                    // write monochrome image to output
                                    byte[] monochromeBits = GetRawBits(monochromeBitmap, PixelFormat.Format1bppIndexed);

                                    int scanLength = monochromeBits.Length / monochromeBitmap.Height;
                                    for (int y = 0, offset = 0; y < monochromeBitmap.Height; ++y, offset += scanLength)
                                    {
                                        if (!tifOut.WriteScanline(monochromeBits, offset, y, 0))
                                            break;
                                    }
                                }
                                else
                                {
                                    // non-monochrome images
                                    byte[] rasterBits = GetRawBits(monochromeBitmap, PixelFormat.Format24bppRgb);
                                    ReverseBGR(rasterBits, width, height);
                                    UnpackBits(rasterBits, width, height);
                                    tifOut.WriteRawStrip(0, rasterBits, width * height * 3);
                                }
                            }
                            finally
                            {
                                monochromeBitmap.Dispose();
                            }
                        }
                        else
                        {
                            // copy page without changes
                            int scanlineSize = tif.ScanlineSize();
                            byte[][] scanlines = new byte[height][];
                            for (int row = 0; row < height; row++)
                            {
                                scanlines[row] = new byte[scanlineSize];
                                tif.ReadScanline(scanlines[row], row);
                                tifOut.WriteScanline(scanlines[row], row);
                            }
                        }

                        tifOut.WriteDirectory();
                    }


                    return;
                }
            }
        }
        else
        {
            if (rawFormat.Guid == ImageFormat.Bmp.Guid || rawFormat.Guid == ImageFormat.Jpeg.Guid || rawFormat.Guid == ImageFormat.Png.Guid)
            {
                float resX = bitmap.HorizontalResolution;
                float resY = bitmap.VerticalResolution;

                switch (pixelFormat)
                {
                    case PixelFormat.Format32bppArgb:
                    case PixelFormat.Format24bppRgb:
                    case PixelFormat.Format32bppPArgb:
                    case PixelFormat.Format32bppRgb:
                        break;

                    default:
                        Bitmap clone = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                                    PixelFormat.Format32bppArgb);
                        bitmap.Dispose();
                        bitmap = clone;
                        break;
                }

                // draw source image on top of loaded image
                using (Graphics gr = Graphics.FromImage(bitmap))
                {
                    gr.DrawImage(image, left, top, image.Width, image.Height);
                }

                bitmap.SetResolution(resX, resY);

                if (rawFormat.Guid == ImageFormat.Jpeg.Guid)
                {
                    // save with JPEG encoder and explicit quality
                    ImageCodecInfo info = FindEncoder("image/jpeg");

                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 85L);
                    bitmap.Save(outputStream, info, parameters);
                }
                else
                {
                    bitmap.Save(outputStream, rawFormat);
                }

                outputStream.Flush();
                return;
            }
        }

        throw new BarcodeException("Unsupported image type for output");
    }

    private void ConvertToMonochrome(ref Bitmap bitmap)
    {
        int scanLength;
        byte[] rawBits = GetRawBits(bitmap, out scanLength);

        Bitmap monochromeImage = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format1bppIndexed);
        Bitmap newBitmap = monochromeImage;

        float oldHorzRes = bitmap.HorizontalResolution;
        float oldVertRes = bitmap.VerticalResolution;
        newBitmap.SetResolution(oldHorzRes, oldVertRes);
        
        BitmapData data = monochromeImage.LockBits(
            new Rectangle(0, 0, monochromeImage.Width, monochromeImage.Height), 
            ImageLockMode.WriteOnly, 
            PixelFormat.Format1bppIndexed);


        int totalSize = data.Stride * data.Height;
        byte[] newBits = new byte[totalSize];
        int height = monochromeImage.Height;
        int width = monochromeImage.Width;

        for (int y = 0; y < height; y++)
        {
            int offsetRaw = y * scanLength;
            int offsetResult = y * data.Stride;
            byte result = 0;

            byte testByte = 0x80;
            for (int x = 0; x < width; x++)
            {
                if (rawBits[offsetRaw + 1] + rawBits[offsetRaw + 2] + rawBits[offsetRaw + 3] < 500)
                    result += testByte;

                if (testByte == 1)
                {
                    newBits[offsetResult++] = result;
                    result = 0;
                    testByte = 0x80;
                }
                else
                {
                    testByte >>= 1;
                }


                offsetRaw += 4;
            }

            if (testByte != 0x80)
                newBits[offsetResult] = result;
        }

        System.Runtime.InteropServices.Marshal.Copy(newBits, 0, data.Scan0, totalSize);
        monochromeImage.UnlockBits(data);
        bitmap.Dispose();
        
        bitmap = newBitmap;
    }

    private static byte[] GetRawBits(Bitmap bitmap, out int scanLength)
    {
        Bitmap temp = null;

        try
        {
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                temp = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
                temp.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);

                using (Graphics g = Graphics.FromImage(temp))
                    g.DrawImageUnscaled(bitmap, 0, 0);
            }
            else
            {
                temp = bitmap;
            }

            BitmapData bitmapData = temp.LockBits(new Rectangle(0, 0, temp.Width, temp.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int totalSize = bitmapData.Stride * bitmapData.Height;
            byte[] rawBits = new byte[totalSize];
            System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, rawBits, 0, totalSize);

            temp.UnlockBits(bitmapData);
            scanLength = bitmapData.Stride;

            return rawBits;
        }
        finally
        {
            if (temp != bitmap)
                temp.Dispose();
        }
    }

    internal static ImageCodecInfo FindEncoder(string mimeType)
    {
        ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
        for (int i = 0; i < encoders.Length; ++i)
        {
            if (encoders[i].MimeType == mimeType)
                return encoders[i];
        }

        return null;
    }

    #endregion

    #region Loading of Image and Bitmap data from stream

    public Image SelectFrame(Bitmap source, int ipage)
    {
        Image image = null;

        while (source != null)
        {
            if (source.GetFrameCount(FrameDimension.Page) > 1)
            {
                try
                {
                    // process multi-page images
                    for (int i = 0; i < source.FrameDimensionsList.Length; ++i)
                    {
                        FrameDimension fd = new FrameDimension(source.FrameDimensionsList[i]);
                        if (fd.Guid == FrameDimension.Page.Guid || fd.Guid == FrameDimension.Time.Guid)
                        {
                            source.SelectActiveFrame(fd, ipage);
                            break;
                        }
                    }

                    // clone image to keep the selected frame
                    image = (Image)source.Clone();
                }
                catch (Exception ex)
                {
                    throw new BarcodeException("Error loading image frame. Unsupported image type", ex);
                }
                break;
            }
            
            // use original image
            image = source;
            break;
        }

        return image;
    }

    /// <summary>
    /// Returns the contents of a Bitmap as an array of bytes
    /// </summary>
    /// <param name="bitmap"></param>
    /// <param name="pf"></param>
    /// <returns></returns>
    private static byte[] GetRawBits(Bitmap bitmap, PixelFormat pf)
    {
        Rectangle lockBounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

        byte[] bits = null;
        try
        {
            BitmapData bmData = bitmap.LockBits(lockBounds, ImageLockMode.ReadWrite, pf);
            bits = new byte[bmData.Stride * bmData.Height];
            System.Runtime.InteropServices.Marshal.Copy(bmData.Scan0, bits, 0, bits.Length);
            bitmap.UnlockBits(bmData);

            return bits;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Swaps R and B bytes in raw colors array
    /// </summary>
    /// <param name="raster"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    private static void ReverseBGR(byte[] raster, int width, int height)
    {
        int rasterWidth = raster.Length / height;

        for (int yOffset = 0; yOffset < height; ++yOffset)
        {
            int offset = yOffset * rasterWidth;
            int oldOffset = offset;
            
            // offset in raster stores current offset
            while (offset < (oldOffset + width * 3))
            {
                byte temp = raster[offset + 2];
                raster[offset + 2] = raster[offset];
                raster[offset] = temp;

                offset += 3;
            }
        }
    }

    /// <summary>
    /// Packs raw bits array and removed padding bytes
    /// </summary>
    /// <param name="raster"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    private static void UnpackBits(byte[] raster, int width, int height)
    {
        int rasterWidth = raster.Length / height;

        for (int yOffset = 1; yOffset < height; ++yOffset)
        {
            int scanLength = width * 3;
            int sourceOffset = yOffset * rasterWidth;
            int destOffset = yOffset * scanLength;

            // copy data
            Buffer.BlockCopy(raster, sourceOffset, raster, destOffset, scanLength);
        }
    }

    #endregion

    #endregion
}

internal class IntList
{
    #region Private fields

    private ArrayList _ints = new ArrayList();

    #endregion

    #region Public methods

    #region Public indexer

    public int this[int index]
    {
        get { return (int)_ints[index]; }
        set { _ints[index] = value; }
    }

    #endregion

    #region Public properties

    public int Count { get { return _ints.Count; } }

    #endregion

    #region Public methods

    /// <summary>
    /// Adds an item to the list
    /// </summary>
    /// <param name="item"></param>
    public void Add(int item)
    {
        _ints.Add(item);
    }

    /// <summary>
    /// Removes item at the specified index
    /// </summary>
    /// <param name="index"></param>
    public void RemoveAt(int index)
    {
        _ints.RemoveAt(index);
    }

    /// <summary>
    /// Inserts integer into the array
    /// </summary>
    /// <param name="index"></param>
    /// <param name="item"></param>
    public void Insert(int index, int item)
    {
        _ints.Insert(index, item);
    }

    #endregion
    #endregion
}
#endregion    

/// <summary>
/// Provides information about the operating system.
/// </summary>
internal static class WindowsVersion
{
    #region Enums

    /// <summary>
    /// Contains results of the platform detection.
    /// </summary>
    public enum PlatformKind
    {
        /// <summary>
        /// Platform could not be determined.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The system root directory exists.
        /// </summary>
        DirectoryFound = 1,
        /// <summary>
        /// The checked file starts with the expected text.
        /// </summary>
        ReleaseFileMatched = 2,
        /// <summary>
        /// The process command line file exists.
        /// </summary>
        FileFound = 3
    }

    #endregion

    #region Public static methods

    [DllImport("Kernel32.dll")]
    internal static extern bool GetProductInfo(
        int osMajorVersion,
        int osMinorVersion,
        int spMajorVersion,
        int spMinorVersion,
        out int edition);


    [DllImport("Kernel32.dll")]
    private static extern bool GetVersionEx(ref OsVersionInfo osVersionInfo);

    /// <summary>
    /// Determines the hosting platform.
    /// </summary>
    /// <returns><b>PlatformKind</b> enumeration.</returns>
    public static PlatformKind DetectPlatform()
    {
        string iisExe = Environment.GetEnvironmentVariable("SystemRoot");

        if (!string.IsNullOrEmpty(iisExe) && iisExe.Contains("\\"))
        {
            if (System.IO.Directory.Exists(iisExe))
            {
                return PlatformKind.DirectoryFound;
            }
        }

        if (System.IO.File.Exists("/etc/passwd"))
        {
            if (System.IO.File.ReadAllText("/etc/passwd").StartsWith("root:", StringComparison.OrdinalIgnoreCase))
                return PlatformKind.ReleaseFileMatched;
            return PlatformKind.Unknown;
        }

        if (System.IO.File.Exists("/proc/self/cmdline"))
        {
            return PlatformKind.FileFound;
        }

        return PlatformKind.Unknown;
    }

    /// <summary>
    /// Checks if the operating system is a server one.
    /// </summary>
    /// <returns>True if yes, false otherwise.</returns>
    public static bool IsServer
    {
        get
        {
            PlatformKind host = WindowsVersion.DetectPlatform();

            if (host == PlatformKind.ReleaseFileMatched)
            {
                return true;
            }

            if (host == PlatformKind.FileFound)
            {
                return false;
            }

            OsVersionInfo osVersion = new OsVersionInfo();
            osVersion.OsVersionInfoSize = System.Runtime.InteropServices.Marshal.SizeOf(
            typeof(OsVersionInfo));

            if (GetVersionEx(ref osVersion))
            {
                if (osVersion.ProductType == 3) // server
                {
                    return true;
                }
                return (osVersion.ProductType == 2); // domain controller
            }

            return true;
        }
    }

    /// <summary>
    /// Gets the name of the installed service pack.
    /// </summary>
    public static string ServicePackName
    {
        get
        {
            string result = string.Empty;

            OsVersionInfo osVersion = new OsVersionInfo();
            osVersion.OsVersionInfoSize = System.Runtime.InteropServices.Marshal.SizeOf(
            typeof(OsVersionInfo));

            if (GetVersionEx(ref osVersion))
            {
                result = osVersion.CsdVersion;
            }
            return result;
        }
    }

    /// <summary>
    /// Gets the build number of the operating system.
    /// </summary>
    public static int Build
    {
        get
        {
            return Environment.OSVersion.Version.Build;
        }
    }

    /// <summary>
    /// Gets the full version of the operating system as a string.
    /// </summary>
    public static string VersionString
    {
        get
        {
            return Environment.OSVersion.Version.ToString();
        }
    }

    /// <summary>
    /// Gets the full version of the operating system.
    /// </summary>
    public static Version Version
    {
        get
        {
            return Environment.OSVersion.Version;
        }
    }


    /// <summary>
    /// Gets the major version of the operating system.
    /// </summary>
    public static int MajorVersion
    {
        get
        {
            return Environment.OSVersion.Version.Major;
        }
    }

    /// <summary>
    /// Gets the minor version of the operating system.
    /// </summary>
    public static int MinorVersion
    {
        get
        {
            return Environment.OSVersion.Version.Minor;
        }
    }

    /// <summary>
    /// Gets the revision of the operating system version.
    /// </summary>
    public static int Revision
    {
        get
        {
            return Environment.OSVersion.Version.Revision;
        }
    }

    #endregion

    #region Private types

    private struct OsVersionInfo
    {
        #region Public fields
        /// <summary>
        /// Gets or sets the structure size.
        /// </summary>
        public int OsVersionInfoSize;
        /// <summary>
        /// Gets or sets the major version.
        /// </summary>
        public int MajorVersion;
        /// <summary>
        /// Gets or sets the minor version.
        /// </summary>
        public int MinorVersion;
        /// <summary>
        /// Gets or sets the build number.
        /// </summary>
        public int BuildNumber;
        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        public int PlatformId;
        /// <summary>
        /// Gets or sets the service pack name.
        /// </summary>
        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        public string CsdVersion;
        /// <summary>
        /// Gets or sets the service pack major version.
        /// </summary>
        public Int16 ServicePackMajor;
        /// <summary>
        /// Gets or sets the service pack minor version.
        /// </summary>
        public Int16 ServicePackMinor;
        /// <summary>
        /// Gets or sets an int built from a combination of flags.
        /// </summary>
        public Int16 SuiteMask;
        /// <summary>
        /// Gets or sets the product type.
        /// </summary>
        public byte ProductType;
        /// <summary>
        /// Gets or sets the reserved place in structure.
        /// </summary>
        public byte Reserved;
        #endregion
    }

    #endregion
}
