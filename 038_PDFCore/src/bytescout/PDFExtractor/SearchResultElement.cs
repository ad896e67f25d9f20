using System;
using System.Drawing;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Text search result element.
	/// </summary>
	internal partial class SearchResultElement : ISearchResultElement
	{
		/// <summary>
		/// Immutable value holder. Every field is set once in the constructor and exposed through
		/// read-only properties.
		/// </summary>
		private double left = 0;
		private double top = 0;
		private double width = 0;
		private double height = 0;
		private double angle = 0;
		private string text = "";
		private bool isnewline = false;
		private bool fontisbold = false;
		private bool fontisitalic = false;
		private string fontname = "";
		/// <summary>
		/// A value of -1 marks a size or index that was never set. The constructor always
		/// overwrites it.
		/// </summary>
		private int fontsize = -1;
		private System.Drawing.Color fontcolor = System.Drawing.Color.Black;
		private int index = -1;

		internal SearchResultElement(
			int index,
			double left, double top,
			double width, double height,
			double angle,
			string text,
			bool isNewLine,
			bool isFontBold, bool isFontItalic,
			string fontName, int fontSize,
			System.Drawing.Color fontColor)
		{
			this.left = left;
			this.top = top;
			this.width = width;
			this.height = height;
			this.angle = angle;
			this.text = text;
			this.isnewline = isNewLine;
			this.fontisbold = isFontBold;
			this.fontisitalic = isFontItalic;
			this.fontname = fontName;
			this.fontsize = fontSize;
			this.fontcolor = fontColor;

			// The index is the element's position within its parent result, numbered from 0 in the
			// order the core returned the elements.
			this.index = index;
		}

		/// <summary>
		/// Index of element.
		/// </summary>
		public int Index
		{
			get { return this.index; }
		}

		/// <summary>
		/// Left border of the bounding rectangle around text element.
		/// </summary>
		public double Left
		{
			get { return this.left; }
		}
		/// <summary>
		/// Top border of the bounding rectangle around text element.
		/// </summary>
		public double Top
		{
			get { return this.top; }
		}
		/// <summary>
		/// Width of the bounding rectangle around text element.
		/// </summary>
		public double Width
		{
			get { return this.width; }
		}
		/// <summary>
		/// Height of the bounding rectangle around text element.
		/// </summary>
		public double Height
		{
			get { return this.height; }
		}
		/// <summary>
		/// Rotation angle of text.
		/// </summary>
		public double Angle
		{
			get { return this.angle; }
		}
		/// <summary>
		/// Text of element.
		/// </summary>
		public string Text
		{
			get { return this.text; }
		}

		/// <summary>
		/// Whether this element is first element of a new line.
		/// </summary>
		public bool IsNewLine
		{
			get { return this.isnewline; }
		}

		/// <summary>
		/// Whether this element has bold font.
		/// </summary>
		public bool FontIsBold
		{
			get { return this.fontisbold; }
		}

		/// <summary>
		/// Whether this element has italic font.
		/// </summary>
		public bool FontIsItalic
		{
			get { return this.fontisitalic; }
		}

		/// <summary>
		/// Name of font.
		/// </summary>
		public string FontName
		{
			get { return this.fontname; }
		}

		/// <summary>
		/// Size of font.
		/// </summary>
		public int FontSize
		{
			get { return this.fontsize; }
		}

		/// <summary>
		/// Color of font.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)]
		public System.Drawing.Color FontColor
		{
			get { return this.fontcolor; }
		}

		/// <summary>
		/// Color of font.
		/// </summary>
		public int FontColorAsOleColor
		{
			// Gives the OLE/Win32 integer form of the color for COM callers. The ComVisible(false)
			// Color property cannot reach those callers.
			get { return System.Drawing.ColorTranslator.ToOle(this.fontcolor); }
		}

		/// <summary>
		/// Bounds.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)]
		public RectangleF Bounds
		{
			get
			{
				// Narrowing to float can lose precision on large or very fine coordinates. The
				// double properties keep the exact values.
				RectangleF rect = new RectangleF
									(
										(float)this.left, (float)this.top,
										(float)this.width, (float)this.height
									);
				return rect;
			}
		}
	}
}
