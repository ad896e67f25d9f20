using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using BitMiracle.LibTiff.Classic;
using ZXing;
using ZXing.Common;

namespace BarCodeReader.Tests
{
    // Test images drawn with the ZXing writer.
    internal static class TestImages
    {
        internal static Bitmap Barcode(BarcodeFormat format, string value, int width, int height)
        {
            BarcodeWriter writer = new BarcodeWriter { Format = format, Options = new EncodingOptions { Width = width, Height = height, Margin = 10 } };
            return writer.Write(value);
        }

        // A page with QR, Code 128, EAN-13, DataMatrix and PDF417 symbols.
        internal static Bitmap SeveralTypes()
        {
            Bitmap page = new Bitmap(1000, 700);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.DrawImage(Barcode(BarcodeFormat.QR_CODE, "Hello QR", 200, 200), 50, 50);
                g.DrawImage(Barcode(BarcodeFormat.CODE_128, "CODE128-42", 350, 120), 550, 50);
                g.DrawImage(Barcode(BarcodeFormat.EAN_13, "590123412345", 300, 120), 50, 400);
                g.DrawImage(Barcode(BarcodeFormat.DATA_MATRIX, "DM text", 150, 150), 550, 400);
                g.DrawImage(Barcode(BarcodeFormat.PDF_417, "PDF417 data", 300, 120), 650, 560);
            }
            return page;
        }

        // Turned a quarter clockwise (drawn, as RotateFlip crashes libgdiplus on these bitmaps).
        internal static Bitmap Rotated90(Bitmap source)
        {
            Bitmap result = new Bitmap(source.Height, source.Width);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.TranslateTransform(source.Height, 0);
                g.RotateTransform(90);
                g.DrawImage(source, 0, 0, source.Width, source.Height);
            }
            return result;
        }

        // The image in the top left corner of an 800 x 600 white page.
        internal static Bitmap OnPage(Bitmap image)
        {
            Bitmap page = new Bitmap(800, 600);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.DrawImage(image, 20, 20, image.Width, image.Height);
            }
            return page;
        }

        internal static Bitmap Filled(int width, int height, Color background, Rectangle rect, Color fill)
        {
            Bitmap image = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(background);
                using (Brush brush = new SolidBrush(fill))
                    g.FillRectangle(brush, rect);
            }
            return image;
        }

        internal static string Save(Image image, string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "bcr-tests-" + name);
            image.Save(path, ImageFormat.Png);
            return path;
        }
    
        // A multi-page greyscale TIFF, one page per image (GDI+ under Mono can not write one).
        internal static void SaveTiff(string path, params Bitmap[] pages)
        {
            using (Tiff tiff = Tiff.Open(path, "w"))
            {
                for (int p = 0; p < pages.Length; p++)
                {
                    Bitmap page = pages[p];
                    tiff.SetField(TiffTag.IMAGEWIDTH, page.Width);
                    tiff.SetField(TiffTag.IMAGELENGTH, page.Height);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, page.Height);
                    tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    tiff.SetField(TiffTag.PAGENUMBER, p, pages.Length);
                    byte[] row = new byte[page.Width];
                    for (int y = 0; y < page.Height; y++)
                    {
                        for (int x = 0; x < page.Width; x++)
                            row[x] = page.GetPixel(x, y).R;
                        tiff.WriteScanline(row, y);
                    }
                    tiff.WriteDirectory();
                }
            }
        }
    
        // A PDF document with one page per image, each page holding the image as a JPEG.
        internal static void SavePdf(string path, params Bitmap[] pages)
        {
            List<byte[]> objects = new List<byte[]>();
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages.Length; p++)
                kids.AppendFormat("{0} 0 R ", 3 + 3 * p);
            objects.Add(Ascii("<< /Type /Catalog /Pages 2 0 R >>"));
            objects.Add(Ascii("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Length + " >>"));
            for (int p = 0; p < pages.Length; p++)
            {
                byte[] jpeg;
                using (MemoryStream ms = new MemoryStream())
                {
                    pages[p].Save(ms, ImageFormat.Jpeg);
                    jpeg = ms.ToArray();
                }
                int w = pages[p].Width, h = pages[p].Height;
                string content = "q " + w + " 0 0 " + h + " 0 0 cm /Im0 Do Q";
                objects.Add(Ascii("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + w + " " + h + "] /Resources << /XObject << /Im0 " + (5 + 3 * p) + " 0 R >> >> /Contents " + (4 + 3 * p) + " 0 R >>"));
                objects.Add(Ascii("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"));
                byte[] head = Ascii("<< /Type /XObject /Subtype /Image /Width " + w + " /Height " + h + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + jpeg.Length + " >>\nstream\n");
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(head, 0, head.Length);
                    ms.Write(jpeg, 0, jpeg.Length);
                    byte[] tail = Ascii("\nendstream");
                    ms.Write(tail, 0, tail.Length);
                    objects.Add(ms.ToArray());
                }
            }
            using (FileStream file = File.Create(path))
            {
                List<long> offsets = new List<long>();
                Write(file, Ascii("%PDF-1.4\n"));
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(file.Position);
                    Write(file, Ascii((i + 1) + " 0 obj\n"));
                    Write(file, objects[i]);
                    Write(file, Ascii("\nendobj\n"));
                }
                long xref = file.Position;
                StringBuilder sb = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                    sb.Append(offset.ToString("D10") + " 00000 n \n");
                sb.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                Write(file, Ascii(sb.ToString()));
            }
        }

        private static byte[] Ascii(string s)
        {
            return Encoding.ASCII.GetBytes(s);
        }

        private static void Write(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }
    }
}
