using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	///     Represents an annotation that displays a closed polygon on the page.
	///     Differently from PolylineAnnotation, the polygonss last vertex is connected to the first.
	///     Use the «Vertices» property of the «PolyAnnotation» object to access the PolyAnnotations
	///     list of vertices.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PolygonAnnotation : PolygonPolylineAnnotation
	{
		public PolygonAnnotation(PointsArray points) : base(points, null)
		{
			this.dictionary.Set(StringLookup.Get("", 57618), new PdfName2(StringLookup.Get("", 58076)));
		}

		internal PolygonAnnotation(PdfDictionary2 properties, IDocumentAccessor document) : base(properties, document)
		{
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
				PolygonAnnotation polygonAnnotation = new PolygonAnnotation(pdfDictionary, document);
				polygonAnnotation.SetPage(this.linkedPage, false);
				polygonAnnotation.SetPage(page, true);
				result = polygonAnnotation;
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
			this.dictionary.Remove(StringLookup.Get("", 59506));
		}

		private void InitializeBorderEffect()
		{
			PdfDictionary2 pdfDictionary = this.dictionary[StringLookup.Get("", 61621)] as PdfDictionary2;
			bool noBorderEffect = pdfDictionary == null;
			if (noBorderEffect)
			{
				this.borderEffect_ = new AnnotationBorderEffect();
				this.dictionary.Set(StringLookup.Get("", 61621), this.borderEffect_.GetStore());
			}
			else
			{
				this.borderEffect_ = new AnnotationBorderEffect(pdfDictionary);
			}
			this.borderEffect_.Changed += this.borderEffect__Changed;
		}

		private void borderEffect__Changed(object sender)
		{
			this.RefreshAppearance();
		}

		/// <summary>
		///     Gets the type of this annotation.
		/// </summary>
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.Polygon;
			}
		}

		/// <summary>
		///     Gets the «BorderEffect» object of the annotation.
		/// </summary>
		public AnnotationBorderEffect BorderEffect
		{
			get
			{
				bool noBorderEffect = this.borderEffect_ == null;
				if (noBorderEffect)
				{
					this.InitializeBorderEffect();
				}
				return this.borderEffect_;
			}
		}

		private AnnotationBorderEffect borderEffect_;
	}
}
