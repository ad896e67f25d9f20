using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PDF2HTML.Tests
{
    /// <summary>
    /// Writes small PDF files for the tests: pages of Helvetica text (300 x 200 pt by default), an optional grey image on the
    /// first page, and optional standard encryption (revision 2, 40-bit RC4) with a user password and permissions.
    /// </summary>
    internal static class TestPdf
    {
        private static readonly byte[] Padding =
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };

        /// <summary>
        /// One page per text; each page shows its text at (20, 150) and, on the first page, "Bottom note" at (20, 20).
        /// </summary>
        public static byte[] Build(string[] pageTexts, bool image = false, string userPassword = null, int permissions = -4, string boxes = "/MediaBox[0 0 300 200]",
            string resources = "/Resources<</Font<</F1 3 0 R>>/XObject<</Im1 4 0 R>>>>", string pagesEntries = "")
        {
            var objects = new List<string>();
            var streams = new Dictionary<int, byte[]>();
            objects.Add("<</Type/Catalog/Pages 2 0 R>>");
            objects.Add(null);
            objects.Add("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>");
            objects.Add("<</Type/XObject/Subtype/Image/Width 4/Height 4/ColorSpace/DeviceGray/BitsPerComponent 8/Length 16>>");
            streams[4] = new byte[] { 0, 80, 160, 255, 80, 160, 255, 0, 160, 255, 0, 80, 255, 0, 80, 160 };
            var kids = new List<string>();
            for (int i = 0; i < pageTexts.Length; i++)
            {
                string content = "BT /F1 14 Tf 20 150 Td (" + pageTexts[i] + ") Tj ET";
                if (i == 0)
                    content += " BT /F1 10 Tf 20 20 Td (Bottom note) Tj ET" + (image ? " q 60 0 0 60 200 80 cm /Im1 Do Q" : "");
                objects.Add("<</Length " + content.Length + ">>");
                streams[objects.Count] = Encoding.ASCII.GetBytes(content);
                objects.Add("<</Type/Page/Parent 2 0 R" + boxes + resources + "/Contents " + (objects.Count) + " 0 R>>");
                kids.Add(objects.Count + " 0 R");
            }
            objects[1] = "<</Type/Pages/Kids[" + string.Join(" ", kids) + "]/Count " + kids.Count + pagesEntries + ">>";

            byte[] id = Encoding.ASCII.GetBytes("0123456789abcdef");
            byte[] key = null;
            string encrypt = "";
            if (userPassword != null)
            {
                byte[] o = Rc4(Md5(Pad("owner"), 5), Pad(userPassword));
                byte[] p = BitConverter.GetBytes(permissions);
                key = Md5(Concat(Pad(userPassword), o, p, id), 5);
                objects.Add("<</Filter/Standard/V 1/R 2/O<" + Hex(o) + ">/U<" + Hex(Rc4(key, Padding)) + ">/P " + permissions + ">>");
                encrypt = "/Encrypt " + objects.Count + " 0 R";
            }

            var ms = new MemoryStream();
            Write(ms, "%PDF-1.4\n");
            var offsets = new List<long>();
            for (int n = 1; n <= objects.Count; n++)
            {
                offsets.Add(ms.Length);
                Write(ms, n + " 0 obj\n" + objects[n - 1]);
                if (streams.TryGetValue(n, out byte[] data))
                {
                    if (key != null)
                        data = Rc4(Md5(Concat(key, new byte[] { (byte)n, (byte)(n >> 8), (byte)(n >> 16), 0, 0 }), 10), data);
                    Write(ms, "\nstream\n");
                    ms.Write(data, 0, data.Length);
                    Write(ms, "\nendstream");
                }
                Write(ms, "\nendobj\n");
            }
            long xref = ms.Length;
            var sb = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets)
                sb.Append(offset.ToString("D10")).Append(" 00000 n \n");
            sb.Append("trailer\n<</Size " + (objects.Count + 1) + "/Root 1 0 R/Info<</Title(Test document)>>" + encrypt
                + "/ID[<" + Hex(id) + "><" + Hex(id) + ">]>>\nstartxref\n" + xref + "\n%%EOF\n");
            Write(ms, sb.ToString());
            return ms.ToArray();
        }

        public static string Save(byte[] pdf, string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "pdf2html-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, pdf);
            return path;
        }

        private static byte[] Pad(string password)
        {
            byte[] pw = Encoding.ASCII.GetBytes(password);
            byte[] result = new byte[32];
            Array.Copy(pw, result, Math.Min(32, pw.Length));
            Array.Copy(Padding, 0, result, pw.Length, 32 - Math.Min(32, pw.Length));
            return result;
        }

        private static byte[] Md5(byte[] data, int length)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(data);
                Array.Resize(ref hash, length);
                return hash;
            }
        }

        private static byte[] Rc4(byte[] key, byte[] data)
        {
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++) s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 255;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            byte[] result = new byte[data.Length];
            for (int k = 0, i = 0, j = 0; k < data.Length; k++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                result[k] = (byte)(data[k] ^ s[(s[i] + s[j]) & 255]);
            }
            return result;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            var ms = new MemoryStream();
            foreach (byte[] part in parts)
                ms.Write(part, 0, part.Length);
            return ms.ToArray();
        }

        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }

        private static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.ASCII.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }
}
