/*
 * Squiggly text-markup annotation. Its constructors describe the marked area as a rotating
 * rectangle whose angle defaults to 0, and they record the Squiggly subtype. Clone either adopts
 * this instance onto a page or copies its dictionary for another page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Bytescout.PDF
{
	internal class SquigglyAnnotation : TextMarkupAnnotation
	{
		public override AnnotationType Type
		{
			get { return AnnotationType.Squiggly; }
		}

		public SquigglyAnnotation(float left, float top, float width, float height, float angle)
			: base(new RotatingRectangle(left, top, width, height, angle), null)
		{
			// The base constructor has already written QuadPoints and the default colour, so only
			// the subtype is added here.
			Dictionary.AddItem("Subtype", new PDFName("Squiggly"));
		}

		public SquigglyAnnotation(float left, float top, float width, float height)
			: this(left, top, width, height, 0)
		{

		}

		public SquigglyAnnotation(RectangleF boundingBox, float angle)
			: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, angle)
		{

		}

		public SquigglyAnnotation(RectangleF boundingBox)
			: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, 0)
		{

		}

		internal SquigglyAnnotation(PDFDictionary dict, IDocumentEssential owner)
			: base(dict, owner)
		{

		}

		internal override Annotation Clone(IDocumentEssential owner, Page page)
		{
			// An annotation that is not yet on any page is adopted, not copied: the same instance
			// gets the owner and page and is returned.
			if (this.Page == null)
			{
				this.ApplyOwner(owner);
				this.SetPage(page, true);
				float left = this.Left;
				float top = this.Top;
				float width = this.Width;
				float height = this.Height;
				float angle = this.RotationAngle;

				// Clearing the cache makes the Rectangle getter rebuild it from the QuadPoints
				// array against the page that was just set. The captured values are then written
				// back to it directly, so the CreateApperance hook is not called for each one.
				this.Rectangle = null;
				this.Rectangle.Left = left;
				this.Rectangle.Top = top;
				this.Rectangle.Width = width;
				this.Rectangle.Height = height;
				this.Rectangle.Angle = angle;

				return this;
			}

			// If the annotation is already on a page, its dictionary is copied instead, and
			// QuadPoints are mapped from the old page's rectangle to the new page's rectangle.
			PDFDictionary dict = AnnotationBase.Copy(this.Dictionary);
			MarkupAnnotationBase.CopyTo(this.Dictionary, dict);
			TextMarkupAnnotation.CopyTo(this.Dictionary, dict, this.Page, page);

			SquigglyAnnotation annotation = new SquigglyAnnotation(dict, owner);
			annotation.SetPage(page, true);

			return annotation;
		}

		internal override void ApplyOwner(IDocumentEssential owner)
		{
			this.Owner = owner;
		}

		internal override void CreateApperance()
		{
			// This type keeps no generated appearance, so any stored AP entry is removed whenever
			// the geometry changes.
			Dictionary.RemoveItem("AP");
		}
	}
}
