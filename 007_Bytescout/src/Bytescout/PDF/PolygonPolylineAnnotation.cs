using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	///     Represents the base class of annotations that display polygons and polylines on the page.
	///     Use the «Vertices» property to access the list of vertices of the annotation.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class PolygonPolylineAnnotation : MarkupAnnotation
	{
		internal PolygonPolylineAnnotation(PointsArray points, IDocumentAccessor document) : base(null)
		{
			bool noPoints = points == null;
			if (noPoints)
			{
				throw new ArgumentNullException("points");
			}
			bool pointsOnPage = points.OwnerPage != null;
			if (pointsOnPage)
			{
				this.vertices_ = new PointsArray();
				this.vertices_.AddRange(points.ToArray());
			}
			else
			{
				this.vertices_ = points;
			}
			this.vertices_.PointsChanged += this.vertices__Changed;
			this.dictionary.Set(StringLookup.Get("", 62506), this.vertices_.Coordinates);
			this.Color = new ColorRGB(0, 0, 0);
		}

		internal PolygonPolylineAnnotation(PdfDictionary2 properties, IDocumentAccessor document) : base(properties, document)
		{
		}

		internal static void CopyAnnotationData(PdfDictionary2 src, PdfDictionary2 dst, Page srcPage, Page dstPage)
		{
			string[] array = new string[]
			{
				StringLookup.Get("", 57801),
				StringLookup.Get("", 60170),
				StringLookup.Get("", 58497),
				StringLookup.Get("", 59006)
			};
			foreach (string text in array)
			{
				IChainNode chainNode = src[text];
				bool hasEntry = chainNode != null;
				if (hasEntry)
				{
					dst.Set(text, chainNode.Clone());
				}
			}
			PdfDictionary2 pdfDictionary = src[StringLookup.Get("", 63178)] as PdfDictionary2;
			bool hasBorderStyle = pdfDictionary != null;
			if (hasBorderStyle)
			{
				dst.Set(StringLookup.Get("", 63178), AnnotationBorderStyle.CloneKeys(pdfDictionary));
			}
			PdfArray pdfArray = src[StringLookup.Get("", 63212)] as PdfArray;
			bool hasPoints = pdfArray != null;
			if (hasPoints)
			{
				RectangleF srcBounds = (srcPage == null) ? default(RectangleF) : srcPage.PageBox;
				dst.Set(StringLookup.Get("", 63212), PathLayout.LayoutPoints(pdfArray, srcBounds, dstPage.PageBox, srcPage == null));
			}
			PdfDictionary2 pdfDictionary2 = src[StringLookup.Get("", 59629)] as PdfDictionary2;
			bool noDictionary = pdfDictionary2 == null;
			if (!noDictionary)
			{
				dst.Set(StringLookup.Get("", 59629), NestedCopier.CopyDictionary(pdfDictionary2));
			}
		}

		private void InitializeBorderStyle()
		{
			PdfDictionary2 pdfDictionary = this.dictionary[StringLookup.Get("", 58422)] as PdfDictionary2;
			bool noBorderStyle = pdfDictionary == null;
			if (noBorderStyle)
			{
				this.borderStyle_ = new AnnotationBorderStyle();
				this.dictionary.Set(StringLookup.Get("", 58422), this.borderStyle_.GetStore());
			}
			else
			{
				this.borderStyle_ = new AnnotationBorderStyle(pdfDictionary);
			}
			this.borderStyle_.Changed += this.borderStyle__Changed;
		}

		private void borderStyle__Changed(object sender)
		{
			this.RefreshAppearance();
		}

		private void vertices__Changed(object sender)
		{
			this.RefreshAppearance();
		}

		/// <summary>
		///     Gets the BorderStyle object of the annotation.
		/// </summary>
		public AnnotationBorderStyle BorderStyle
		{
			get
			{
				bool noBorderStyle = this.borderStyle_ == null;
				if (noBorderStyle)
				{
					this.InitializeBorderStyle();
				}
				return this.borderStyle_;
			}
		}

		/// <summary>
		///     Represents values of the vertices of the annotation.
		///     Use the methods of this object to set vertex values see PointsArray for more info about this property.
		/// </summary>
		public PointsArray Vertices
		{
			get
			{
				bool noVertices = this.vertices_ == null;
				if (noVertices)
				{
					PdfArray pdfArray = this.dictionary[StringLookup.Get("", 61832)] as PdfArray;
					bool noArray = pdfArray == null;
					if (noArray)
					{
						pdfArray = new PdfArray();
						this.dictionary.Set(StringLookup.Get("", 61832), pdfArray);
					}
					this.vertices_ = new PointsArray(pdfArray, this.linkedPage);
					this.vertices_.PointsChanged += this.vertices__Changed;
				}
				return this.vertices_;
			}
		}

		/// <summary>
		///     Background Color of the annotation - array of four elements, where [0] = 0, and
		///     [1]—[3],  is the color
		///     of the annotation's background.
		///     Use or DeviceColor.Parse methods to read and write values of this property.
		/// </summary>
		public DeviceColor BackgroundColor
		{
			get
			{
				bool noColor = this.dictionary[StringLookup.Get("", 59605)] == null;
				if (noColor)
				{
					return null;
				}
				return PdfEnumMapper.PdfArrayToDeviceColor(this.dictionary[StringLookup.Get("", 59605)] as PdfArray);
			}
			set
			{
				bool noColor = value == null;
				if (noColor)
				{
					this.dictionary.Remove(StringLookup.Get("", 60620));
				}
				else
				{
					this.dictionary.Set(StringLookup.Get("", 60620), PdfEnumMapper.DeviceColorToPdfArray(value));
				}
				this.RefreshAppearance();
			}
		}

		private PointsArray vertices_;

		private AnnotationBorderStyle borderStyle_;
	}
}
