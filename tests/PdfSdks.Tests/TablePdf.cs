using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PdfSdks.Tests
{
    /// <summary>
    /// Writes a small text PDF for the tests: each page is a list of rows, each row a list of
    /// cells set in Helvetica at fixed column positions (x = 40 + 150 * column).
    /// </summary>
    internal static class TablePdf
    {
        public static byte[] Make(params string[][][] pages)
        {
            List<string> objects = new List<string> { "<</Type/Catalog/Pages 2 0 R>>", "", "<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>" };
            List<string> kids = new List<string>();
            foreach (string[][] rows in pages)
            {
                StringBuilder content = new StringBuilder("BT /F1 12 Tf\n");
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        content.AppendFormat("1 0 0 1 {0} {1} Tm ({2}) Tj\n", 40 + 150 * c, 750 - 24 * r, rows[r][c]);
                content.Append("ET");
                objects.Add("<</Length " + content.Length + ">>stream\n" + content + "\nendstream");
                objects.Add("<</Type/Page/Parent 2 0 R/MediaBox[0 0 612 792]/Resources<</Font<</F1 3 0 R>>>>/Contents " + objects.Count + " 0 R>>");
                kids.Add(objects.Count + " 0 R");
            }
            objects[1] = "<</Type/Pages/Kids[" + string.Join(" ", kids) + "]/Count " + kids.Count + ">>";

            MemoryStream ms = new MemoryStream();
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            Write(ms, "%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                xref.Append(ms.Length.ToString("D10")).Append(" 00000 n \n");
                Write(ms, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long start = ms.Length;
            Write(ms, xref + "trailer\n<</Size " + (objects.Count + 1) + "/Root 1 0 R>>\nstartxref\n" + start + "\n%%EOF\n");
            return ms.ToArray();
        }

        /// <summary>
        /// An image-only ("scanned") one-page PDF: the bitmap as a JPEG filling a page of its size
        /// at the given resolution.
        /// </summary>
        public static byte[] MakeScanned(System.Drawing.Bitmap bitmap, float dpi)
        {
            MemoryStream jpeg = new MemoryStream();
            bitmap.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
            float w = bitmap.Width * 72f / dpi, h = bitmap.Height * 72f / dpi;
            string content = string.Format(System.Globalization.CultureInfo.InvariantCulture, "q {0} 0 0 {1} 0 0 cm /Im1 Do Q", w, h);
            List<byte[]> objects = new List<byte[]>
            {
                Latin("<</Type/Catalog/Pages 2 0 R>>"),
                Latin("<</Type/Pages/Kids[3 0 R]/Count 1>>"),
                Latin(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<</Type/Page/Parent 2 0 R/MediaBox[0 0 {0} {1}]/Resources<</XObject<</Im1 5 0 R>>>>/Contents 4 0 R>>", w, h)),
                Latin("<</Length " + content.Length + ">>stream\n" + content + "\nendstream"),
                Concat(Latin("<</Type/XObject/Subtype/Image/Width " + bitmap.Width + "/Height " + bitmap.Height + "/ColorSpace/DeviceRGB/BitsPerComponent 8/Filter/DCTDecode/Length " + jpeg.Length + ">>stream\n"), jpeg.ToArray(), Latin("\nendstream")),
            };
            MemoryStream ms = new MemoryStream();
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            Write(ms, "%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                xref.Append(ms.Length.ToString("D10")).Append(" 00000 n \n");
                Write(ms, (i + 1) + " 0 obj\n");
                ms.Write(objects[i], 0, objects[i].Length);
                Write(ms, "\nendobj\n");
            }
            long start = ms.Length;
            Write(ms, xref + "trailer\n<</Size " + (objects.Count + 1) + "/Root 1 0 R>>\nstartxref\n" + start + "\n%%EOF\n");
            return ms.ToArray();
        }

        private static byte[] Latin(string s)
        {
            return Encoding.GetEncoding(28591).GetBytes(s);
        }

        private static byte[] Concat(params byte[][] parts)
        {
            MemoryStream ms = new MemoryStream();
            foreach (byte[] part in parts)
                ms.Write(part, 0, part.Length);
            return ms.ToArray();
        }

        private static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.GetEncoding(28591).GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }
}
