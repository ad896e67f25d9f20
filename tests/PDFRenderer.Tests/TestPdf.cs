using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PDFRenderer.Tests
{
	/// <summary>
	/// Writes a small uncompressed PDF for the tests: 400 x 200 pt pages, each with the given content
	/// stream, Helvetica as /F1, and a classic cross-reference table.
	/// </summary>
	internal static class TestPdf
	{
		/// <summary>Text near the top left, a red square near the right edge.</summary>
		public const string TextAndSquare = "BT /F1 36 Tf 20 140 Td (HELLO) Tj ET 1 0 0 rg 300 20 80 80 re f";

		public static byte[] Build(params string[] pageContents)
		{
			return Build("", pageContents);
		}

		/// <summary>Pages with more entries in their dictionary (e.g. a /CropBox).</summary>
		public static byte[] Build(string pageEntries, params string[] pageContents)
		{
			var objects = new List<string>();
			objects.Add("<</Type/Catalog/Pages 2 0 R>>");
			var kids = new StringBuilder();
			for (int i = 0; i < pageContents.Length; i++)
				kids.Append(4 + 2 * i).Append(" 0 R ");
			objects.Add("<</Type/Pages/Kids[" + kids + "]/Count " + pageContents.Length + ">>");
			objects.Add("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>");
			for (int i = 0; i < pageContents.Length; i++)
			{
				objects.Add("<</Type/Page/Parent 2 0 R/MediaBox[0 0 400 200]" + pageEntries + "/Resources<</Font<</F1 3 0 R>>>>/Contents " + (5 + 2 * i) + " 0 R>>");
				objects.Add("<</Length " + pageContents[i].Length + ">>\nstream\n" + pageContents[i] + "\nendstream");
			}

			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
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
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}

		public static MemoryStream Stream(params string[] pageContents)
		{
			return new MemoryStream(Build(pageContents));
		}
	}
}
