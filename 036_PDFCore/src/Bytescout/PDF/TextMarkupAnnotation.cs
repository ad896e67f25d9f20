/*
 * Base for text-markup annotations, which keeps their geometry as a RotatingRectangle cached from
 * the dictionary's QuadPoints array. Each public geometry setter writes to that rectangle and then
 * calls the subclass's CreateApperance hook. The static CopyTo maps QuadPoints between pages for
 * cloning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Bytescout.PDF
{
	internal abstract class TextMarkupAnnotation : MarkupAnnotation
	{
		RotatingRectangle _quadPoints;

		#region public members

		public float Left
		{
			get
			{
				return this.Rectangle.Left;
			}
			set
			{
				this.Rectangle.Left = value;
				CreateApperance();
			}
		}

		public float Top
		{
			get
			{
				return this.Rectangle.Top;
			}
			set
			{
				this.Rectangle.Top = value;
				CreateApperance();
			}
		}

		public float Width
		{
			get
			{
				return this.Rectangle.Width;
			}
			set
			{
				this.Rectangle.Width = value;
				CreateApperance();
			}
		}

		public float Height
		{
			get
			{
				return this.Rectangle.Height;
			}
			set
			{
				this.Rectangle.Height = value;
				CreateApperance();
			}
		}

		public float RotationAngle
		{
			get
			{
				return this.Rectangle.Angle;
			}
			set
			{
				this.Rectangle.Angle = value;
				CreateApperance();
			}
		}
		#endregion public members

		#region internal members

		internal RotatingRectangle Rectangle
		{
			get
			{
				// The rectangle is built only once. If QuadPoints is missing, a 1x1 unrotated
				// rectangle at the origin is created and its array is added to the dictionary.
				if (_quadPoints == null)
				{
					PDFArray ps = Dictionary["QuadPoints"] as PDFArray;

					if (ps == null)
					{
						_quadPoints = new RotatingRectangle(0, 0, 1, 1, 0);
						Dictionary.AddItem("QuadPoints", _quadPoints.Array);
					}
					else
					{
						_quadPoints = new RotatingRectangle(ps, this.Page);
					}
				}
				return _quadPoints;
			}
			set
			{
				// Assigning null discards the cache, so the next read rebuilds the rectangle from
				// the dictionary.
				_quadPoints = value;
			}
		}

		internal static void CopyTo(PDFDictionary sourceDict, PDFDictionary destinationDict, Page oldPage, Page newPage)
		{
			PDFArray quadPoints = sourceDict["QuadPoints"] as PDFArray;
			if (quadPoints != null)
			{
				// With no old page, an empty rectangle is passed as the source and the last
				// argument is true. Only the new page's rectangle is then used as a real
				// reference.
				destinationDict.AddItem("QuadPoints", CloneUtility.CopyArrayCoordinates(quadPoints, oldPage == null ? new RectangleF() : oldPage.PageRect, newPage.PageRect, oldPage == null));
			}
		}
		#endregion internal members

		#region ctors

		internal TextMarkupAnnotation(RotatingRectangle quadPoints, IDocumentEssential owner)
			: base(null)
		{
			// A null rectangle falls back to the same 1x1 default that the Rectangle getter uses.
			if (quadPoints == null)
			{
				_quadPoints = new RotatingRectangle(0, 0, 1, 1, 0);
			}
			else
			{
				_quadPoints = quadPoints;
			}

			Dictionary.AddItem("QuadPoints", _quadPoints.Array);

			// Newly created markup annotations default to red (255, 0, 0).
			this.Color = new ColorRGB(255, 0, 0);
		}

		internal TextMarkupAnnotation(PDFDictionary dict, IDocumentEssential owner)
			: base(dict, owner)
		{

		}
		#endregion ctors
	}
}
