using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PDFViewer.Tests
{
    /// <summary>
    /// Writes a small PDF file: one 400 x 300 pt page per content stream, Helvetica as /F1, and a
    /// classic cross-reference table.
    /// </summary>
    internal static class TestPdf
    {
        public static string Write(string path, params string[] contents)
        {
            List<string> objects = new List<string>();
            objects.Add("<</Type/Catalog/Pages 2 0 R>>");
            objects.Add(null);
            objects.Add("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>");
            List<int> pages = new List<int>();
            foreach (string content in contents)
            {
                objects.Add("<</Length " + content.Length + ">>\nstream\n" + content + "\nendstream");
                objects.Add("<</Type/Page/Parent 2 0 R/MediaBox[0 0 400 300]/Resources<</Font<</F1 3 0 R>>>>/Contents " + objects.Count + " 0 R>>");
                pages.Add(objects.Count);
            }
            objects[1] = "<</Type/Pages/Count " + pages.Count + "/Kids[" + string.Join(" ", pages.ConvertAll(p => p + " 0 R")) + "]>>";

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<</Size ").Append(objects.Count + 1).Append("/Root 1 0 R>>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(pdf.ToString()));
            return path;
        }
    }
}
