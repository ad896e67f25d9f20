using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// A line annotation: a straight line between two points of the page, with line endings.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class LineAnnotation : MarkupAnnotation
	{
		private PointF start;

		private PointF end;

		public override AnnotationType Type => AnnotationType.Line;

		public LineAnnotation(float x1, float y1, float x2, float y2)
			: base(System.Math.Min(x1, x2), System.Math.Min(y1, y2), System.Math.Abs(x2 - x1), System.Math.Abs(y2 - y1), null)
		{
			dictionary.Set("Subtype", new PdfName2("Line"));
			start = new PointF(x1, y1);
			end = new PointF(x2, y2);
			Color = new ColorRGB(0, 0, 0);
		}

		internal LineAnnotation(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document)
		{
		}

		public LineEndingStyle StartLineEnding
		{
			get { return GetEnding(0); }
			set { SetEnding(value, EndLineEnding); }
		}

		public LineEndingStyle EndLineEnding
		{
			get { return GetEnding(1); }
			set { SetEnding(StartLineEnding, value); }
		}

		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (linkedPage == null)
			{
				SetDocument(document);
				SetPage(page, true);
				return this;
			}
			PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
			AnnotationDictionaryWriter.CopyEntries(dictionary, copy);
			LineAnnotation annotation = new LineAnnotation(copy, document);
			annotation.SetPage(linkedPage, false);
			annotation.SetPage(page, true);
			return annotation;
		}

		internal override void SetDocument(IDocumentAccessor document)
		{
			pageTree = document;
		}

		internal override void RefreshAppearance()
		{
			if (linkedPage == null || dictionary["L"] != null && start.IsEmpty && end.IsEmpty)
				return;
			float pageTop = linkedPage.PageBox.Bottom;
			PdfArray line = new PdfArray();
			line.Add(new PdfNumber(start.X));
			line.Add(new PdfNumber(pageTop - start.Y));
			line.Add(new PdfNumber(end.X));
			line.Add(new PdfNumber(pageTop - end.Y));
			dictionary.Set("L", line);
			dictionary.Remove("AP");
		}

		private LineEndingStyle GetEnding(int index)
		{
			PdfArray endings = dictionary["LE"] as PdfArray;
			PdfName2 name = endings != null && endings.Count > index ? endings[index] as PdfName2 : null;
			if (name == null)
				return LineEndingStyle.None;
			LineEndingStyle style;
			return System.Enum.TryParse(name.GetValue().TrimStart('/'), out style) ? style : LineEndingStyle.None;
		}

		private void SetEnding(LineEndingStyle startStyle, LineEndingStyle endStyle)
		{
			PdfArray endings = new PdfArray();
			endings.Add(new PdfName2(startStyle.ToString()));
			endings.Add(new PdfName2(endStyle.ToString()));
			dictionary.Set("LE", endings);
		}
	}
}
