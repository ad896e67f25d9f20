using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using PDFCore;
using PDFCore.Utils;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Where a content-stream operation stands: the stream object (<see cref="Row"/>), its first
	/// byte (<see cref="Column"/>) and the byte after its last plus one (<see cref="Span"/>; the
	/// remover blanks the bytes from Column up to Span - 1 with NULs, which PDF reads as blanks).
	/// </summary>
	internal class CellPlacement
	{
		internal int Row = -1;
		internal int Column;
		internal int Span;
		/// <summary>Bounds in PDF user space (y up).</summary>
		internal RectangleF Frame;
		/// <summary>Bounds in page points from the page box's top-left corner (the extractor's coordinates).</summary>
		internal RectangleF Bounds;
		/// <summary>'T' text, 'V' vector path, 'I' image.</summary>
		internal char Kind;
		/// <summary>The XObject name of an image drawn by Do.</summary>
		internal string Name;

		internal CellPlacement CellValue { get { return this; } }
	}

	/// <summary>
	/// The vector paths of a page that lie in an area, grouped as the remover reads them.
	/// </summary>
	internal class PageGraphics
	{
		internal readonly List<GraphicsGroup> Groups = new List<GraphicsGroup>();
	}

	internal class GraphicsGroup
	{
		internal readonly List<CellPlacement> Items = new List<CellPlacement>();
	}

	/// <summary>
	/// Reads a page's content streams and lists the operations that show text, paint paths and
	/// draw images, with their byte ranges and bounds (text bounds are estimated from the font
	/// size: half an em per glyph).
	/// </summary>
	internal class PageContentScanner
	{
		private readonly PDFDocument doc;
		private readonly List<CellPlacement> operations = new List<CellPlacement>();
		private PDFDictionary xobjects;
		private RectangleF box;

		private double[] ctm = Identity();
		private readonly Stack<double[]> saved = new Stack<double[]>();
		private double[] tm = Identity(), tlm = Identity();
		private double fontSize = 1, leading, scale = 100;
		private readonly List<PointF> path = new List<PointF>();
		private int pathStart = -1;

		private PageContentScanner(PDFDocument doc)
		{
			this.doc = doc;
		}

		/// <summary>
		/// The operations of a page, in content order.
		/// </summary>
		internal static List<CellPlacement> Scan(PDFDocument doc, int pageIndex)
		{
			PageContentScanner scanner = new PageContentScanner(doc);
			PDFDictionary page = doc.Pages[pageIndex].Dictionary;
			scanner.box = PageBox(doc, page);
			string resources = Inherited(doc, page, "/Resources");
			PDFDictionary res = resources == null ? null : doc.getDictionaryFromString(resources);
			scanner.xobjects = res == null || res["/XObject"] == null ? null : doc.getDictionaryFromString(res["/XObject"]);
			foreach (int id in ContentIds(doc, page))
			{
				byte[] data = PDFObjectDecoder.ByteDecoder(doc.getObjectFromID(id), doc);
				if (data != null)
					scanner.Run(id, data);
			}
			return scanner.operations;
		}

		/// <summary>
		/// The object numbers of the page's content streams.
		/// </summary>
		internal static List<int> ContentIds(PDFDocument doc, PDFDictionary page)
		{
			List<int> ids = new List<int>();
			string contents = page["/Contents"];
			if (contents == null)
				return ids;
			string value = contents.Trim();
			if (!value.StartsWith("["))
			{
				string resolved = doc.getObjectAsStringFromString(value);
				if (resolved != null && resolved.Trim().StartsWith("["))
					value = resolved.Trim();
			}
			if (value.StartsWith("["))
			{
				string[] parts = value.Trim('[', ']').Split(new[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i + 2 < parts.Length; i += 3)
					ids.Add(int.Parse(parts[i], CultureInfo.InvariantCulture));
			}
			else
				ids.Add(PDFUtils.getObjectID(value));
			return ids;
		}

		internal static string Inherited(PDFDocument doc, PDFDictionary page, string key)
		{
			for (int depth = 0; page != null && depth < 32; depth++)
			{
				if (page[key] != null)
					return page[key];
				page = doc.getDictionaryFromString(page["/Parent"]);
			}
			return null;
		}

		/// <summary>
		/// The visible page box (CropBox, else MediaBox) in PDF coordinates.
		/// </summary>
		internal static RectangleF PageBox(PDFDocument doc, PDFDictionary page)
		{
			string value = Inherited(doc, page, "/CropBox") ?? Inherited(doc, page, "/MediaBox") ?? "[0 0 612 792]";
			string[] v = PDFUtils.PDFArrayToStringArray(doc.getObjectAsStringFromString(value));
			float x0 = PDFUtils.FloatParse(v[0]), y0 = PDFUtils.FloatParse(v[1]), x1 = PDFUtils.FloatParse(v[2]), y1 = PDFUtils.FloatParse(v[3]);
			return RectangleF.FromLTRB(Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1), Math.Max(y0, y1));
		}

		private void Run(int id, byte[] data)
		{
			List<object> operands = new List<object>();
			int operandStart = -1;
			int pos = 0;
			while (true)
			{
				SkipBlanks(data, ref pos);
				if (pos >= data.Length)
					break;
				int start = pos;
				object token = ReadToken(data, ref pos);
				if (token is Operator)
				{
					string op = ((Operator)token).Name;
					int first = operandStart < 0 ? start : operandStart;
					if (op == "BI")
					{
						SkipInlineImage(data, ref pos);
						Add(id, first, pos, UnitSquare(), 'I', null);
					}
					else
						Execute(id, op, operands, first, pos);
					operands.Clear();
					operandStart = -1;
				}
				else
				{
					if (operandStart < 0)
						operandStart = start;
					operands.Add(token);
				}
			}
		}

		private void Execute(int id, string op, List<object> a, int start, int end)
		{
			switch (op)
			{
				case "q": saved.Push(ctm); break;
				case "Q": if (saved.Count > 0) ctm = saved.Pop(); break;
				case "cm": if (a.Count >= 6) ctm = Multiply(Matrix(a, 0), ctm); break;
				case "BT": tm = Identity(); tlm = Identity(); break;
				case "Tf": if (a.Count >= 2) fontSize = Number(a[1]); break;
				case "TL": if (a.Count >= 1) leading = Number(a[0]); break;
				case "Tz": if (a.Count >= 1) scale = Number(a[0]); break;
				case "Td": if (a.Count >= 2) MoveText(Number(a[0]), Number(a[1])); break;
				case "TD": if (a.Count >= 2) { leading = -Number(a[1]); MoveText(Number(a[0]), Number(a[1])); } break;
				case "Tm": if (a.Count >= 6) { tm = Matrix(a, 0); tlm = (double[])tm.Clone(); } break;
				case "T*": MoveText(0, -leading); break;
				case "Tj": ShowText(id, start, end, a); break;
				case "TJ": ShowText(id, start, end, a); break;
				case "'": MoveText(0, -leading); ShowText(id, start, end, a); break;
				case "\"": MoveText(0, -leading); ShowText(id, start, end, a); break;
				case "m":
				case "l":
				case "c":
				case "v":
				case "y":
				case "re":
				case "h":
					if (pathStart < 0)
						pathStart = start;
					if (op == "re" && a.Count >= 4)
					{
						path.Add(Transform(Number(a[0]), Number(a[1]), ctm));
						path.Add(Transform(Number(a[0]) + Number(a[2]), Number(a[1]) + Number(a[3]), ctm));
					}
					else
						for (int i = 0; i + 1 < a.Count; i += 2)
							path.Add(Transform(Number(a[i]), Number(a[i + 1]), ctm));
					break;
				case "S": case "s": case "f": case "F": case "f*": case "B": case "B*": case "b": case "b*": case "n":
					if (pathStart >= 0 && op != "n" && path.Count > 0)
						Add(id, pathStart, end, Bounds(path), 'V', null);
					path.Clear();
					pathStart = -1;
					break;
				case "Do":
					if (a.Count >= 1 && IsImage(a[0] as string))
						Add(id, start, end, UnitSquare(), 'I', ((string)a[0]).TrimStart('/'));
					break;
			}
		}

		private bool IsImage(string name)
		{
			if (name == null || xobjects == null || xobjects[name] == null)
				return false;
			PDFDictionary x = doc.getDictionaryFromString(xobjects[name]);
			return x != null && x["/Subtype"] != null && x["/Subtype"].Trim() == "/Image";
		}

		private void MoveText(double tx, double ty)
		{
			tlm = Multiply(new double[] { 1, 0, 0, 1, tx, ty }, tlm);
			tm = (double[])tlm.Clone();
		}

		private void ShowText(int id, int start, int end, List<object> a)
		{
			double width = 0;
			foreach (object operand in a)
			{
				if (operand is byte[])
					width += ((byte[])operand).Length * 0.5 * fontSize;
				else if (operand is List<object>)
					foreach (object item in (List<object>)operand)
						width += item is byte[] ? ((byte[])item).Length * 0.5 * fontSize : -Number(item) / 1000 * fontSize;
			}
			width *= scale / 100;
			double[] m = Multiply(tm, ctm);
			List<PointF> corners = new List<PointF>
			{
				Transform(0, -0.2 * fontSize, m), Transform(width, -0.2 * fontSize, m),
				Transform(0, 0.8 * fontSize, m), Transform(width, 0.8 * fontSize, m)
			};
			Add(id, start, end, Bounds(corners), 'T', null);
			tm = Multiply(new double[] { 1, 0, 0, 1, width, 0 }, tm);
		}

		private RectangleF UnitSquare()
		{
			return Bounds(new List<PointF> { Transform(0, 0, ctm), Transform(1, 0, ctm), Transform(0, 1, ctm), Transform(1, 1, ctm) });
		}

		private void Add(int id, int start, int end, RectangleF frame, char kind, string name)
		{
			operations.Add(new CellPlacement
			{
				Row = id,
				Column = start,
				Span = end + 1,
				Frame = frame,
				Bounds = new RectangleF(frame.Left - box.Left, box.Bottom - frame.Bottom, frame.Width, frame.Height),
				Kind = kind,
				Name = name
			});
		}

		private static RectangleF Bounds(List<PointF> points)
		{
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (PointF p in points)
			{
				x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y);
				x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y);
			}
			return RectangleF.FromLTRB(x0, y0, x1, y1);
		}

		private static double[] Identity()
		{
			return new double[] { 1, 0, 0, 1, 0, 0 };
		}

		private static double[] Matrix(List<object> a, int at)
		{
			double[] m = new double[6];
			for (int i = 0; i < 6; i++)
				m[i] = Number(a[at + i]);
			return m;
		}

		private static double[] Multiply(double[] l, double[] r)
		{
			return new double[]
			{
				l[0] * r[0] + l[1] * r[2], l[0] * r[1] + l[1] * r[3],
				l[2] * r[0] + l[3] * r[2], l[2] * r[1] + l[3] * r[3],
				l[4] * r[0] + l[5] * r[2] + r[4], l[4] * r[1] + l[5] * r[3] + r[5]
			};
		}

		private static PointF Transform(double x, double y, double[] m)
		{
			return new PointF((float)(x * m[0] + y * m[2] + m[4]), (float)(x * m[1] + y * m[3] + m[5]));
		}

		private static double Number(object token)
		{
			return token is double ? (double)token : 0;
		}

		private class Operator
		{
			internal string Name;
		}

		private static bool IsBlank(byte b)
		{
			return b == 0 || b == 9 || b == 10 || b == 12 || b == 13 || b == 32;
		}

		private static bool IsDelimiter(byte b)
		{
			return b == '(' || b == ')' || b == '<' || b == '>' || b == '[' || b == ']' || b == '{' || b == '}' || b == '/' || b == '%';
		}

		private static void SkipBlanks(byte[] data, ref int pos)
		{
			while (pos < data.Length)
			{
				if (IsBlank(data[pos]))
					pos++;
				else if (data[pos] == '%')
					while (pos < data.Length && data[pos] != '\n' && data[pos] != '\r')
						pos++;
				else
					break;
			}
		}

		/// <summary>
		/// A number (double), name (string), string (byte[]), array (List), dictionary (Dictionary) or operator.
		/// </summary>
		private static object ReadToken(byte[] data, ref int pos)
		{
			byte b = data[pos];
			if (b == '(')
				return ReadLiteral(data, ref pos);
			if (b == '<' && pos + 1 < data.Length && data[pos + 1] == '<')
			{
				pos += 2;
				Dictionary<string, object> dict = new Dictionary<string, object>();
				while (true)
				{
					SkipBlanks(data, ref pos);
					if (pos >= data.Length)
						return dict;
					if (data[pos] == '>' && pos + 1 < data.Length && data[pos + 1] == '>')
					{
						pos += 2;
						return dict;
					}
					object key = ReadToken(data, ref pos);
					SkipBlanks(data, ref pos);
					if (pos < data.Length && key is string)
						dict[(string)key] = ReadToken(data, ref pos);
				}
			}
			if (b == '<')
			{
				int end = Array.IndexOf(data, (byte)'>', pos);
				if (end < 0)
					end = data.Length - 1;
				int digits = 0;
				for (int i = pos + 1; i < end; i++)
					if (Uri.IsHexDigit((char)data[i]))
						digits++;
				pos = end + 1;
				return new byte[(digits + 1) / 2];
			}
			if (b == '[')
			{
				pos++;
				List<object> items = new List<object>();
				while (true)
				{
					SkipBlanks(data, ref pos);
					if (pos >= data.Length)
						return items;
					if (data[pos] == ']')
					{
						pos++;
						return items;
					}
					items.Add(ReadToken(data, ref pos));
				}
			}
			if (b == ']' || b == '>' || b == ')' || b == '{' || b == '}')
			{
				pos++;
				return new Operator { Name = "" };
			}
			int from = pos;
			pos++;
			while (pos < data.Length && !IsBlank(data[pos]) && !IsDelimiter(data[pos]))
				pos++;
			string word = Encoding.GetEncoding(28591).GetString(data, from, pos - from);
			if (b == '/')
				return word;
			double number;
			if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return number;
			return new Operator { Name = word };
		}

		private static byte[] ReadLiteral(byte[] data, ref int pos)
		{
			List<byte> bytes = new List<byte>();
			int depth = 0;
			pos++;
			while (pos < data.Length)
			{
				byte b = data[pos++];
				if (b == '\\' && pos < data.Length)
				{
					byte next = data[pos++];
					if (next >= '0' && next <= '7')
					{
						int digits = 1;
						while (digits < 3 && pos < data.Length && data[pos] >= '0' && data[pos] <= '7')
						{
							pos++;
							digits++;
						}
						bytes.Add(0);
					}
					else if (next != '\r' && next != '\n')
						bytes.Add(next);
					continue;
				}
				if (b == '(')
					depth++;
				else if (b == ')' && depth-- == 0)
					break;
				bytes.Add(b);
			}
			return bytes.ToArray();
		}

		/// <summary>
		/// Moves past an inline image's dictionary, its data and the closing EI.
		/// </summary>
		private static void SkipInlineImage(byte[] data, ref int pos)
		{
			for (; pos + 2 < data.Length; pos++)
				if (data[pos] == 'I' && data[pos + 1] == 'D' && IsBlank(data[pos + 2]) && (pos == 0 || IsBlank(data[pos - 1])))
				{
					pos += 3;
					break;
				}
			for (; pos + 1 < data.Length; pos++)
				if (data[pos] == 'E' && data[pos + 1] == 'I' && IsBlank(data[pos - 1]) && (pos + 2 >= data.Length || IsBlank(data[pos + 2])))
				{
					pos += 2;
					return;
				}
			pos = data.Length;
		}
	}
}
