using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

/// <summary>
/// Represents a GIF image that is being inserted in pdf file.
/// </summary>
internal class GifImageReader:PdfStream
{
    /// <summary>
    /// Width of image.
    /// </summary>
    private int width;
    /// <summary>
    /// Height of image
    /// </summary>
    private int height;

    /// <summary>
    /// Gets Width of image.
    /// </summary>
    public int Width
    {
        get
        {
            return width;
        }
    }

    /// <summary>
    /// Gets height of image.
    /// </summary>
    public int Height
    {
        get
        {
            return height;
        }
    }

    /// <summary>
    /// Create new image.
    /// </summary>
    /// <param name="b">stream with .gif image.</param>
    public GifImageReader(FileStream b):base()
    {
        //setting initial values
        Dictionary.Set("Image", new PdfName2("DCTDecode"));
        Dictionary.Set("ColorSpace", new PdfName2("DeviceRGB"));

        ReadImage(b);
    }

    /// <summary>
    /// Reads .gif image from the stream and makes all needed conversions.
    /// Sets all instance variables.
    /// </summary>
    private void ReadImage(FileStream b)
    {
        byte[] sizeBuffer = new byte[2];

        b.Position = 6;

        // размеры картинки
        b.Read(sizeBuffer, 0, sizeBuffer.Length);
        width = BitConverter.ToUInt16(sizeBuffer, 0);

        b.Read(sizeBuffer, 0, sizeBuffer.Length);
        height = BitConverter.ToUInt16(sizeBuffer, 0);

        Int32 Bpp = ((Byte)b.ReadByte() & 7) + 1;

        Dictionary.Set("BitsPerComponent", new PdfNumber(8d));
        Dictionary.Set("Width", new PdfNumber(width));
        Dictionary.Set("Height", new PdfNumber(height));

        b.Position += 2;

        byte[] data;

        data = new byte[(1 << Bpp) * 3];
        b.Read(data, 0, data.Length);
        PdfArray colorSpace;

        colorSpace = new PdfArray();
        colorSpace.Add(new PdfName2("ColorSpace")); // имя атрибута
        colorSpace.Add(new PdfName2("Indexed")); // формат
        colorSpace.Add(new PdfNumber((1 << Bpp) - 1));
        colorSpace.Add(new PdfString(data, true));
        // установки атрибута-массива данных о цветах
        Dictionary.Set("ColorSpace", colorSpace);


        Byte marker = (Byte)b.ReadByte();


        if (ByteStringConverter.GetString(new Byte[] { marker }) == "GIF89a")
        {
            for (; ByteStringConverter.GetString(new Byte[] { marker }) != "!"; marker = (Byte)b.ReadByte())
                ;
        }

        data = new Byte[2];

        // читаем заголовок график контрола
        b.Read(data, 0, data.Length);
        int left = BitConverter.ToInt16(data, 0);

        b.Read(data, 0, data.Length);
        int top = BitConverter.ToInt16(data, 0);

        b.Read(data, 0, data.Length);
        int frameWidth = BitConverter.ToInt16(data, 0);

        b.Read(data, 0, data.Length);
        int frameHeight = BitConverter.ToInt16(data, 0);

        marker = (Byte)b.ReadByte();

        if ((marker & 128) > 0)
        {
            Bpp = (marker & 7) + 1;

            data = new byte[(1 << Bpp) * 3];
            b.Read(data, 0, data.Length);

            colorSpace = new PdfArray();
            colorSpace.Add(new PdfName2("ColorSpace")); // имя атрибут
            colorSpace.Add(new PdfName2("Indexed")); // формат
            colorSpace.Add(new PdfNumber((1 << Bpp) - 1));
            colorSpace.Add(new PdfString(data, true));
            // установки атрибута-массива данных о цветах
            Dictionary.Set("ColorSpace", colorSpace);
        }

        MemoryStream stream = new MemoryStream();
        PdfStream DecodeParim = new PdfStream(new PdfDictionary2(), stream);

        SetDecodeParameters(DecodeParim);

        Dictionary.Set("DecodeParms", DecodeParim);
        Dictionary.Set("ColorSpace", new PdfName2("DeviceRGB"));
        Bitmap bitmap = new Bitmap(b);
        BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Math.Min(width, bitmap.Width), Math.Min(height, bitmap.Height)), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        data = new byte[bitmapData.Stride * bitmapData.Height];
        System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, data, 0, data.Length);

        for (int index = 0; index + 3 < data.Length; index += 4)
        {
            byte[] pixel = { data[index + 2], data[index + 1], data[index] };
            GetStream().Write(pixel, 0, 3);

            stream.Write(new byte[] { data[index + 3] }, 0, 1);
        }
    }
    /// <summary>
    /// Sets all needed decode parameters of the image.
    /// </summary>
    /// <param name="b">reference variable for all setted values</param>
    private void SetDecodeParameters(PdfStream b)
    {
        b.Dictionary.Set("Predictor", new PdfName2("PNG"));

        //setting initial values
        b.Dictionary.Set("Colors", new PdfName2("RGB"));
        b.Dictionary.Set("Columns", new PdfNumber(width));
        b.Dictionary.Set("Rows", new PdfNumber(height));

        b.Dictionary.Set("BitsPerComponent", new PdfNumber(8d));
        b.Dictionary.Set("Crypt", new PdfName2("Crypt"));
    }
}
