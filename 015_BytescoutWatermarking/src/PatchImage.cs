using System;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Copies a locked bitmap into a managed buffer. Edits reach the bitmap only when Dispose copies
/// the buffer back and unlocks it, and the bitmap stays locked until then.
/// </summary>
abstract class PixelBuffer: IDisposable
{
    bool isDisposed;
    protected Bitmap bitmap;
    protected int width;		// get image width
    protected int height;		// get image height
    protected BitmapData bitmapData;	// bitmap raw data
    protected IntPtr scan0;
    protected int stride;
    protected int byteCount;		// size
    protected byte[] buffer;

    /// <summary>
    /// Size of the pixel buffer in bytes
    /// </summary>
    public int ByteCount
    {
        get { return byteCount; }
    }

    /// <summary>
    /// Constructor from Bitmap
    /// </summary>
    /// <param name="src">Source bitmap</param>
    public PixelBuffer(Bitmap src)
    {
        bitmap = src;
        width = src.Width;
        height = src.Height;
    }

    /// <summary>
    /// Unlock bitmap data
    /// </summary>
    private void UnlockBitmap(bool disposing)
    {
        // if object is already disposed, do nothing
        if (isDisposed)
            return;

        // On the finalizer path the bitmap is not touched, because it may already be finalized.
        // Changes in the buffer are lost, but the object is still marked disposed.
        if (disposing)
        {
            // write the buffer back and unlock the bitmap
            System.Runtime.InteropServices.Marshal.Copy(buffer, 0, scan0, byteCount);
            bitmap.UnlockBits(bitmapData);
        }

        // object is disposed
        isDisposed = true;
    }

    #region IDisposable Members

    /// <summary>
    /// A second Dispose returns at once, because isDisposed is already set.
    /// </summary>
    public void Dispose()
    {
        // clean up
        UnlockBitmap(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    ~PixelBuffer()
    {
        // clean up
        UnlockBitmap(false);
    }
}

/// <summary>
/// Image 32 pixel format
/// </summary>
class Argb32Buffer : PixelBuffer
{

    public Argb32Buffer(Bitmap src) : base(src)
    {  
        bitmapData = src.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        scan0 = bitmapData.Scan0;
        // Stride is negative for bottom-up images, hence Abs. byteCount includes the row padding,
        // so the whole locked block is copied both ways.
        stride = System.Math.Abs(bitmapData.Stride);
        byteCount = stride * height;
        buffer = new byte[byteCount];
        System.Runtime.InteropServices.Marshal.Copy(scan0, buffer, 0, byteCount);
    }

    // access by X/Y and color index
    public byte this[int x, int y, Slot rgb]
    {
        // In memory each pixel is B, G, R, A, and (int)rgb is added as the byte offset inside the
        // pixel.
        get { return buffer[stride * y + x * 4 + (int)rgb]; }
        set { buffer[stride * y + x * 4 + (int)rgb] = value; }
    }
    // access by the byte index
    public byte this[int index]
    {
        get { return buffer[index]; }
        set { buffer[index] = value; }
    }
    // calculate index of red component
    public int RedOffset(int x, int y) { return (stride * y) + (x * 4) + 2; }
    // calculate index of alpha component
    public int AlphaOffset(int x, int y) { return (stride * y + x * 4 + 3); }
    /// <summary>
    /// calculate indexes of color components
    /// </summary>
    /// <param name="x">x</param>
    /// <param name="y">y</param>
    public void MoveTo(int x, int y)
    {
        // With a stride of 40, MoveTo(3, 2) gives pos 92: blue 92, green 93, red 94, alpha 95.
        int pos = stride * y + x * 4;
        m_indexB = pos++;
        m_indexG = pos++;
        m_indexR = pos++;
        m_indexA = pos;
    }

    /// <summary>
    /// Blue byte in current position
    /// </summary>
    public byte Blue
    {
        get { return buffer[m_indexB]; }
        set { buffer[m_indexB] = value; }
    }
    /// <summary>
    /// Green byte in current position
    /// </summary>
    public byte Green
    {
        get { return buffer[m_indexG]; }
        set { buffer[m_indexG] = value; }
    }
    /// <summary>
    /// Red byte in current position
    /// </summary>
    public byte Red
    {
        get { return buffer[m_indexR]; }
        set { buffer[m_indexR] = value; }
    }
    /// <summary>
    /// Transparency byte in current position
    /// </summary>
    public byte Alpha
    {
        get { return buffer[m_indexA]; }
        set { buffer[m_indexA] = value; }
    }

    int m_indexR, m_indexG, m_indexB, m_indexA;
}


/// <summary>
/// Image 24 pixel format
/// </summary>
class Rgb24Buffer : PixelBuffer
{
    public Rgb24Buffer(Bitmap src)
        : base(src)
    {
        bitmapData = src.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        scan0 = bitmapData.Scan0;
        // Rows of 3-byte pixels are padded to a multiple of 4, so a width of 5 uses 15 bytes and
        // has a stride of 16.
        stride = System.Math.Abs(bitmapData.Stride);
        byteCount = stride * height;
        buffer = new byte[byteCount];
        System.Runtime.InteropServices.Marshal.Copy(scan0, buffer, 0, byteCount);
    }


    // access by X/Y and color index
    public byte this[int x, int y, Slot rgb]
    {
        get { return buffer[stride * y + x * 3 + (int)rgb]; }
        set { buffer[stride * y + x * 3 + (int)rgb] = value; }
    }
    // access by the byte index
    public byte this[int index]
    {
        get { return buffer[index]; }
        set { buffer[index] = value; }
    }
    /// <summary>
    /// red byte from position
    /// </summary>
    /// <param name="x">x coordinate</param>
    /// <param name="y">y coordinate</param>
    /// <returns>index of red byte</returns>
    public int RedOffset(int x, int y) { return stride * y + x * 3 + 2; }
    /// <summary>
    /// calculate indexes of color components
    /// </summary>
    /// <param name="x">x</param>
    /// <param name="y">y</param>
    public void MoveTo(int x, int y)
    {
        // There is no alpha byte here. With a stride of 16, MoveTo(2, 1) gives blue 22, green 23,
        // red 24.
        int pos = stride * y + x * 3;
        m_indexB = pos++;
        m_indexG = pos++;
        m_indexR = pos;
    }

    /// <summary>
    /// Blue byte in current position
    /// </summary>
    public byte Blue
    {
        get { return buffer[m_indexB]; }
        set { buffer[m_indexB] = value; }
    }
    /// <summary>
    /// Green byte in current position
    /// </summary>
    public byte Green
    {
        get { return buffer[m_indexG]; }
        set { buffer[m_indexG] = value; }
    }
    /// <summary>
    /// Red byte in current position
    /// </summary>
    public byte Red
    {
        get { return buffer[m_indexR]; }
        set { buffer[m_indexR] = value; }
    }
    int m_indexR, m_indexG, m_indexB;
}


/// <summary>
/// Image 8 pixel format
/// </summary>
class Indexed8Buffer : PixelBuffer
{
    public Indexed8Buffer(Bitmap src)
        : base(src)
    {
        bitmapData = src.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
        scan0 = bitmapData.Scan0;
        stride = System.Math.Abs(bitmapData.Stride);
        byteCount = stride * height;
        buffer = new byte[byteCount];
        System.Runtime.InteropServices.Marshal.Copy(scan0, buffer, 0, byteCount);
    }


    // access by X/Y and color index
    public byte this[int x, int y]
    {
        // The byte is a palette index, not a color; its meaning depends on the bitmap's palette.
        get { return buffer[stride * y + x]; }
        set { buffer[stride * y + x] = value; }
    }
    // access by the byte index
    public byte this[int index]
    {
        get { return buffer[index]; }
        set { buffer[index] = value; }
    }

    // calculate index of monochrome byte in full image
    public int PixelOffset(int x, int y) { return stride * y + x; }
}


/// <summary>
/// black-and-white image (1 bit per pixel)
/// </summary>
class Bit1Buffer : PixelBuffer
{
    public Bit1Buffer(Bitmap src)
        : base(src)
    {
        bitmapData = src.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
        scan0 = bitmapData.Scan0;
        stride = System.Math.Abs(bitmapData.Stride);
        byteCount = stride * height;
        buffer = new byte[byteCount];
        System.Runtime.InteropServices.Marshal.Copy(scan0, buffer, 0, byteCount);
    }


    public bool this[int x, int y]
    {
        get
        {
            // Bit 7 of each byte is the leftmost pixel. x = 10 reads byte 1, bit 5 (mask 0x20).
            m_byte = buffer[stride * y + x / 8];
            return (((m_byte >> (7 - (x % 8))) & 1) == 1);
        }

        set
        {
            // Only this pixel's bit changes; the other seven pixels in the byte keep their bits.
            byte b = buffer[stride * y + x / 8];
            m_byte = b;
            if (value)
            {
                buffer[stride * y + x / 8] = (byte)(m_byte | (1 << (7 - (x % 8))));
                return;
            }
            buffer[stride * y + x / 8] = (byte)(m_byte & ~(1 << (7 - (x % 8))));
        }

    }

    byte m_byte;
}
