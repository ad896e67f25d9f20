/*
 * Builds a PDF image XObject stream from a bitmap file. The constructor sets Type and Subtype,
 * decodes the bitmap and hands it to LoadBitmap. LoadBitmap records the size and picks a writer by
 * pixel format. Each writer sets the colour-space keys and appends pixel rows to this stream with
 * the row padding removed. The 32-bit writer also fills a second stream with one byte per pixel
 * and attaches it as SMask. 64-bit ARGB and any format not listed throw PDFUnsupportImageFormat.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Bytescout.PDF;

class BitmapCanvas : PdfStream
{
    int width; int height;
    public int Width
    {
        get { return width; }
    }
    public int Height
    {
        get { return height; }
    }

    public BitmapCanvas(FileStream fs)
    {
        Dictionary.Set("Type", new PdfName2("XObject"));
        Dictionary.Set("Subtype", new PdfName2("Image"));
        var img = new Bitmap(fs);
        LoadBitmap(img);
    }

    void LoadBitmap(Bitmap bmp)
    {
        width = bmp.Width;
        height = bmp.Height;
        Dictionary.Set("Width", new PdfNumber(width));
        Dictionary.Set("Height", new PdfNumber(height));
        switch (bmp.PixelFormat)
        {
            case PixelFormat.Format32bppRgb:
                WriteRgbWithAlpha(bmp);
                break;
            case PixelFormat.Format64bppArgb:
                WriteUnsupported(bmp);
                break;
            case PixelFormat.Format1bppIndexed:
            case PixelFormat.Format4bppIndexed:
            case PixelFormat.Format8bppIndexed:
                WriteIndexed(bmp);
                break;
            case PixelFormat.Format24bppRgb:
                WriteRgb(bmp);
                break;
            default:
                throw new PDFUnsupportImageFormat();
        }    
    }
    void WriteIndexed(Bitmap bmp)
    {
        // i ends up as the number of pixels packed into one 32-bit word: 32 at 1 bit per pixel, 8
        // at 4 bits and 4 at 8 bits.
        int i = 32;
        PixelFormat f = bmp.PixelFormat;
        switch (f)
        {
            case PixelFormat.Format1bppIndexed:
                i /= 1;
                Dictionary.Set("BitsPerComponent", new PdfNumber(1));
                break;
            case PixelFormat.Format4bppIndexed:
                i /= 4;
                Dictionary.Set("BitsPerComponent", new PdfNumber(4));
                break;
            case PixelFormat.Format8bppIndexed:
                i /= 8;
                Dictionary.Set("BitsPerComponent", new PdfNumber(8));
                break;
        }

        // The palette becomes an Indexed colour space over DeviceRGB: three bytes per entry, with
        // the highest valid index, count - 1, as the second operand.
        System.Drawing.Color[] pal = bmp.Palette.Entries;
        byte[] palette = new byte[pal.Length * 3];
        for (int j = 0; j < pal.Length; j++)
        {
            palette[j * 3] = pal[j].R;
            palette[j * 3 + 1] = pal[j].G;
            palette[j * 3 + 2] = pal[j].B;
        }
        PdfArray indexed = new PdfArray();
        indexed.Add(new PdfName2("Indexed"));
        indexed.Add(new PdfName2("DeviceRGB"));
        indexed.Add(new PdfNumber(pal.Length - 1));
        indexed.Add(new PdfString(palette, true));
        Dictionary.Set("ColorSpace", indexed);

        var data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, bmp.PixelFormat);
        var ptr = data.Scan0;
        // The palette array is reused as the buffer for the locked pixel rows, stride bytes per
        // row.
        palette = new byte[data.Stride * data.Height];
        Marshal.Copy(ptr, palette, 0, palette.Length);

        // These two lines compute the bytes that hold real pixels in one row: whole 32-bit words
        // plus the partial last word rounded up to whole bytes, with i/4 pixels per byte. Example:
        // 4 bits per pixel and width 10 give i=8, 2 words, 2 pixels in the last word and 1 byte in
        // it, so 4+1=5 bytes.
        int wordsPerRow = (width - width % i) / i + 1; if ((width % i) == 0) wordsPerRow--;
        int pixelsInLastWord = width - (wordsPerRow - 1) * i;
        int bytesInLastWord = (pixelsInLastWord - pixelsInLastWord % (i / 4)) / (i / 4) + 1; if ((pixelsInLastWord % (i / 4)) == 0) bytesInLastWord--;
        for (int h = 0; h < this.height; h++)
        {
            // Only the pixel bytes of each row are written, so the stride padding is dropped.
            this.GetStream().Write(palette, h * data.Stride, (wordsPerRow - 1) * 4 + bytesInLastWord);
        }

        bmp.UnlockBits(data);
    }

    void WriteRgb(Bitmap bmp)
    {
        Dictionary.Set(StringLookup.agku("", 60379), new PdfName2(StringLookup.agku("", 57522)));
        Dictionary.Set("BitsPerComponent", new PdfNumber(8));
        {
            var data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            var ptr = data.Scan0;
            var data_bytes = new Byte[data.Stride * data.Height];
            // GDI+ keeps 24-bit pixels as B,G,R, so the loop below swaps the first and third bytes
            // of each pixel to get R,G,B.
            Marshal.Copy(ptr, data_bytes, 0, data_bytes.Length); //BGR->RGB + remove padding

            // Each locked row holds width*3 pixel bytes followed by this many padding bytes up to
            // the stride.
            int padding_size_bytes = data.Stride - width * 3;
            int counter = 1;
            for (int h = 0; h < data_bytes.Length - padding_size_bytes; h+=3)
            {
                var t = data_bytes[h];
                data_bytes[h] = data_bytes[h + 2];
                data_bytes[h + 2] = t;
                // counter is the 1-based row number; when the last pixel of a row has been
                // swapped, h skips that row's padding. Example: width 3 and stride 12 give padding
                // 3; at h=6 the test is 3>=3, h becomes 9, and the loop step moves it to 12, the
                // start of row 2.
                if (((h - padding_size_bytes * (counter - 1)) / 3 + 1) >= width * counter)
                {
                    h += padding_size_bytes;
                    counter++;
                }
            }
            // Rows start at i*stride and only width*3 bytes are copied, so the padding is not
            // written.
            for (int i = 0; i < this.height; i++)
            this.GetStream().Write(data_bytes, i * data.Stride, width * 3);
            bmp.UnlockBits(data);
        }
    }

    void WriteRgbWithAlpha(Bitmap bmp)
    {
        MemoryStream mem = new MemoryStream();
        PdfStream dict = new PdfStream(new PdfDictionary2(), mem);
        dict.Dictionary.Set("Type",new PdfName2("XObject"));
        dict.Dictionary.Set(StringLookup.agku("", 60728), new PdfName2(StringLookup.agku("", 59130)));
        {
            dict.Dictionary.Set("Width", new PdfNumber(width));
            dict.Dictionary.Set("Height", new PdfNumber(height));
            dict.Dictionary.Set("ColorSpace", new PdfName2("DeviceRGB"));
            dict.Dictionary.Set("BitsPerComponent", new PdfNumber(8));
            Dictionary.Set("SMask", dict);
            Dictionary.Set("ColorSpace", new PdfName2("DeviceRGB"));
            Dictionary.Set("BitsPerComponent", new PdfNumber(8));

            {
                var data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
                var ptr = data.Scan0;
                var data_bytes = new Byte[data.Stride * data.Height];
                Marshal.Copy(ptr, data_bytes, 0, data_bytes.Length); //BGR->RGB

                // Each 32-bit pixel occupies 4 bytes. The first three go to this stream as R,G,B
                // after the swap, and the fourth goes to the mask stream, one byte per pixel in
                // the same order.
                for (int i = 0; i < data_bytes.Length; i += 4)
                {
                    var t = data_bytes[i];
                    data_bytes[i] = data_bytes[i + 2];
                    data_bytes[i + 2] = t;
                    this.GetStream().Write(data_bytes, i, 3);
                    mem.WriteByte(data_bytes[i + 3]);
                }
                    
                bmp.UnlockBits(data);
            }
        }
    }
    void WriteUnsupported(Bitmap bmp)
    {
        throw new PDFUnsupportImageFormat();
    }
}
