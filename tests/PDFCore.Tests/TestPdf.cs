using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PDFCore.CompressionCodecs.Zlib;

namespace PDFCore.Tests
{
    /// <summary>
    /// Writes small PDF files byte by byte for the tests: numbered objects, then a classic
    /// cross-reference table, or (compressed) an object stream with a cross-reference stream.
    /// </summary>
    internal class TestPdf
    {
        private readonly List<string> objects = new List<string>();
        private readonly Dictionary<int, byte[]> streams = new Dictionary<int, byte[]>();

        /// <summary>
        /// Adds an object (its text without "obj"/"endobj") and returns its number.
        /// </summary>
        public int Add(string body)
        {
            objects.Add(body);
            return objects.Count;
        }

        /// <summary>
        /// Adds a stream object; /Length is added to the dictionary text.
        /// </summary>
        public int AddStream(string dictionary, byte[] data)
        {
            int n = Add(dictionary.Substring(0, dictionary.LastIndexOf(">>")) + "/Length " + data.Length + ">>");
            streams[n] = data;
            return n;
        }

        public static byte[] Flate(byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            ZDeflaterOutputStream z = new ZDeflaterOutputStream(ms, 6);
            z.Write(data, 0, data.Length);
            z.Finish();
            return ms.ToArray();
        }

        public static byte[] Latin(string s)
        {
            return Encoding.GetEncoding(28591).GetBytes(s);
        }

        /// <summary>
        /// A one-page (or more) document: a catalog and page tree over the given content streams,
        /// with Helvetica as /F1.
        /// </summary>
        public static TestPdf WithPages(bool flate, params string[] contents)
        {
            TestPdf pdf = new TestPdf();
            int catalog = pdf.Add("<</Type/Catalog/Pages 2 0 R>>");
            int pages = pdf.Add("");
            int font = pdf.Add("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>");
            List<string> kids = new List<string>();
            foreach (string content in contents)
            {
                byte[] data = Latin(content);
                int stream = flate ? pdf.AddStream("<</Filter/FlateDecode>>", Flate(data)) : pdf.AddStream("<<>>", data);
                int page = pdf.Add("<</Type/Page/Parent 2 0 R/MediaBox[0 0 300 200]/Resources<</Font<</F1 " + font + " 0 R>>>>/Contents " + stream + " 0 R>>");
                kids.Add(page + " 0 R");
            }
            pdf.objects[pages - 1] = "<</Type/Pages/Kids[" + string.Join(" ", kids) + "]/Count " + kids.Count + ">>";
            return pdf;
        }

        /// <summary>
        /// Replaces the /Resources of the page-th page made by WithPages.
        /// </summary>
        public void SetPageResources(int page, string resources)
        {
            int found = -1;
            for (int i = 0; i < objects.Count; i++)
                if (objects[i].StartsWith("<</Type/Page/") && ++found == page)
                {
                    int start = objects[i].IndexOf("/Resources");
                    int end = objects[i].IndexOf("/Contents");
                    objects[i] = objects[i].Substring(0, start) + "/Resources" + resources + objects[i].Substring(end);
                }
        }

        public byte[] Build(string trailerExtra = "")
        {
            MemoryStream ms = new MemoryStream();
            Write(ms, "%PDF-1.4\n%\xE2\xE3\xCF\xD3\n");
            int[] offsets = new int[objects.Count + 1];
            for (int i = 1; i <= objects.Count; i++)
            {
                offsets[i] = (int)ms.Length;
                WriteObject(ms, i);
            }
            int xref = (int)ms.Length;
            StringBuilder sb = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            for (int i = 1; i <= objects.Count; i++)
                sb.Append(offsets[i].ToString("D10")).Append(" 00000 n \n");
            sb.Append("trailer\n<</Size " + (objects.Count + 1) + "/Root 1 0 R" + trailerExtra + ">>\nstartxref\n" + xref + "\n%%EOF\n");
            Write(ms, sb.ToString());
            return ms.ToArray();
        }

        /// <summary>
        /// PDF 1.5 layout: dictionaries without streams go into one compressed object stream; a
        /// compressed cross-reference stream (W [1 4 2]) indexes everything.
        /// </summary>
        public byte[] BuildCompressed()
        {
            MemoryStream ms = new MemoryStream();
            Write(ms, "%PDF-1.5\n");
            int count = objects.Count;
            int objStm = count + 1, xrefNo = count + 2;
            List<int> packed = new List<int>();
            StringBuilder index = new StringBuilder(), body = new StringBuilder();
            for (int i = 1; i <= count; i++)
            {
                if (streams.ContainsKey(i))
                    continue;
                index.Append(i).Append(' ').Append(body.Length).Append(' ');
                body.Append(objects[i - 1]).Append('\n');
                packed.Add(i);
            }
            string head = index.ToString();
            byte[] stmData = Flate(Latin(head + body));
            long[] type = new long[xrefNo + 1], field2 = new long[xrefNo + 1], field3 = new long[xrefNo + 1];
            for (int i = 1; i <= count; i++)
            {
                if (!streams.ContainsKey(i))
                {
                    type[i] = 2; field2[i] = objStm; field3[i] = packed.IndexOf(i);
                    continue;
                }
                type[i] = 1; field2[i] = ms.Length;
                WriteObject(ms, i);
            }
            type[objStm] = 1; field2[objStm] = ms.Length;
            Write(ms, objStm + " 0 obj\n<</Type/ObjStm/N " + packed.Count + "/First " + head.Length + "/Filter/FlateDecode/Length " + stmData.Length + ">>\nstream\n");
            ms.Write(stmData, 0, stmData.Length);
            Write(ms, "\nendstream\nendobj\n");
            type[xrefNo] = 1; field2[xrefNo] = ms.Length;
            MemoryStream rows = new MemoryStream();
            for (int i = 0; i <= xrefNo; i++)
            {
                rows.WriteByte((byte)(i == 0 ? 0 : type[i]));
                for (int b = 3; b >= 0; b--) rows.WriteByte((byte)(field2[i] >> (8 * b)));
                long f3 = i == 0 ? 65535 : field3[i];
                rows.WriteByte((byte)(f3 >> 8)); rows.WriteByte((byte)f3);
            }
            byte[] xrefData = Flate(rows.ToArray());
            int xrefOffset = (int)ms.Length;
            Write(ms, xrefNo + " 0 obj\n<</Type/XRef/Size " + (xrefNo + 1) + "/W[1 4 2]/Root 1 0 R/Filter/FlateDecode/Length " + xrefData.Length + ">>\nstream\n");
            ms.Write(xrefData, 0, xrefData.Length);
            Write(ms, "\nendstream\nendobj\nstartxref\n" + xrefOffset + "\n%%EOF\n");
            return ms.ToArray();
        }

        private void WriteObject(MemoryStream ms, int i)
        {
            Write(ms, i + " 0 obj\n" + objects[i - 1]);
            byte[] data;
            if (streams.TryGetValue(i, out data))
            {
                Write(ms, "\nstream\n");
                ms.Write(data, 0, data.Length);
                Write(ms, "\nendstream");
            }
            Write(ms, "\nendobj\n");
        }

        private static void Write(MemoryStream ms, string s)
        {
            byte[] b = Latin(s);
            ms.Write(b, 0, b.Length);
        }

        public static PDFDocument Open(byte[] pdf)
        {
            return new PDFDocument(new MemoryStream(pdf));
        }
    }
}
