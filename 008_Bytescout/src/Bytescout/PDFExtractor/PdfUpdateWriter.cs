using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using PDFCore;
using PDFCore.Utils;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Writes a changed copy of a PDF as the source file plus an appended update: new and
	/// replaced objects, their cross-reference section and a trailer pointing back to the
	/// source's own (used by the splitter and the searchable-PDF maker).
	/// </summary>
	internal class PdfUpdateWriter
	{
		private readonly byte[] source;
		private readonly PDFDocument doc;
		private readonly SortedDictionary<int, string> objects = new SortedDictionary<int, string>();
		private int nextId;

		internal PdfUpdateWriter(byte[] source, PDFDocument doc)
		{
			this.source = source;
			this.doc = doc;
			nextId = doc.ObjectCount;
		}

		internal int RootId
		{
			get { return PDFUtils.getObjectID(doc.Trailer["/Root"]); }
		}

		/// <summary>
		/// Adds an object (its text between "obj" and "endobj") and returns its number.
		/// </summary>
		internal int Add(string body)
		{
			objects[nextId] = body;
			return nextId++;
		}

		internal int AddStream(string content)
		{
			return Add("<</Length " + content.Length + ">>stream\n" + content + "\nendstream");
		}

		internal void Replace(int id, string body)
		{
			objects[id] = body;
		}

		/// <summary>
		/// The value of a page attribute, from the page or the nearest page-tree node above it.
		/// </summary>
		internal string Inherited(PDFDictionary page, string key)
		{
			for (PDFDictionary node = page; node != null; node = doc.getDictionaryFromString(node["/Parent"]))
				if (node[key] != null)
					return node[key];
			return null;
		}

		internal byte[] Write()
		{
			MemoryStream output = new MemoryStream();
			output.Write(source, 0, source.Length);
			Write(output, "\n");
			StringBuilder xref = new StringBuilder("xref\n");
			foreach (KeyValuePair<int, string> entry in objects)
			{
				xref.Append(entry.Key).Append(" 1\n").Append(output.Length.ToString("D10")).Append(" 00000 n \n");
				Write(output, entry.Key + " 0 obj\n" + entry.Value + "\nendobj\n");
			}
			long start = output.Length;
			string info = doc.Trailer["/Info"] != null ? "/Info " + doc.Trailer["/Info"] : "";
			Write(output, xref + "trailer\n<</Size " + nextId + "/Root " + RootId + " 0 R" + info + "/Prev " + LastStartXref() + ">>\nstartxref\n" + start + "\n%%EOF\n");
			return output.ToArray();
		}

		private long LastStartXref()
		{
			string tail = Encoding.GetEncoding(28591).GetString(source, Math.Max(0, source.Length - 1024), Math.Min(1024, source.Length));
			int at = tail.LastIndexOf("startxref", StringComparison.Ordinal);
			string number = tail.Substring(at + 9).Trim().Split('\r', '\n', ' ')[0];
			return long.Parse(number, CultureInfo.InvariantCulture);
		}

		private static void Write(MemoryStream stream, string text)
		{
			byte[] bytes = Encoding.GetEncoding(28591).GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
