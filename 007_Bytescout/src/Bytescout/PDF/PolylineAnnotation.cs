using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	///     Represents an annotation that displays a set of connected lines on the page.
	///     Use the «Vertices» property to access the list of vertices of the annotation.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PolylineAnnotation : PolygonPolylineAnnotation
	{
		public PolylineAnnotation(PointsArray points) : base(points, null)
		{
			this.dictionary.Set(StringLookup.Get("", 60395), new PdfName2(StringLookup.Get("", 59501)));
		}

		internal PolylineAnnotation(PdfDictionary2 properties, IDocumentAccessor document) : base(properties, document)
		{
		}

		/// <summary>
		///     Gets the type of this annotation.
		/// </summary>
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.PolyLine;
			}
		}

		/// <summary>
		///     Gets or sets the ending style of the first line.
		/// </summary>
		public LineEndingStyle StartLineStyle
		{
			get
			{
				return this.LineEndings.StartLineEnding;
			}
			set
			{
				this.LineEndings.StartLineEnding = value;
				this.RefreshAppearance();
			}
		}

		/// <summary>
		///     Gets or sets the ending style of the last line.
		/// </summary>
		public LineEndingStyle EndLineStyle
		{
			get
			{
				return this.LineEndings.EndLineEnding;
			}
			set
			{
				this.LineEndings.EndLineEnding = value;
				this.RefreshAppearance();
			}
		}

		internal LineEndingPair LineEndings
		{
			get
			{
				bool noLineEndings = this.lineEndings_ == null;
				if (noLineEndings)
				{
					PdfArray pdfArray = this.dictionary[StringLookup.Get("", 61404)] as PdfArray;
					bool noArray = pdfArray == null;
					if (noArray)
					{
						this.lineEndings_ = new LineEndingPair();
						this.dictionary.Set(StringLookup.Get("", 61404), this.lineEndings_.Array);
					}
					else
					{
						this.lineEndings_ = new LineEndingPair(pdfArray);
					}
				}
				return this.lineEndings_;
			}
		}

		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			bool onPage = this.linkedPage != null;
			Annotation result;
			if (onPage)
			{
				PdfDictionary2 pdfDictionary = DictionaryCloner.Clone(this.dictionary);
				AnnotationDictionaryWriter.CopyEntries(this.dictionary, pdfDictionary);
				PolygonPolylineAnnotation.CopyAnnotationData(this.dictionary, pdfDictionary, this.linkedPage, page);
				PolylineAnnotation polylineAnnotation = new PolylineAnnotation(pdfDictionary, document);
				polylineAnnotation.SetPage(this.linkedPage, false);
				polylineAnnotation.SetPage(page, true);
				result = polylineAnnotation;
			}
			else
			{
				PointF[] vertices = this.Vertices.ToArray();
				this.SetDocument(document);
				this.SetPage(page, true);
				this.Vertices.Clear();
				this.Vertices.OwnerPage = page;
				this.Vertices.AddRange(vertices);
				result = this;
			}
			return result;
		}

		internal override void SetDocument(IDocumentAccessor document)
		{
			this.pageTree = document;
		}

		internal override void RefreshAppearance()
		{
			this.dictionary.Remove(StringLookup.Get("", 62334));
		}

		private LineEndingPair lineEndings_;
	}
}
