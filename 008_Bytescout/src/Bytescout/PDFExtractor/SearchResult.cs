using System;
using System.Collections.Generic;
using System.Drawing;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Text search result: the found text, its bounds and one element per text piece.
	/// </summary>
	internal class SearchResult : ISearchResult, IDisposable
	{
		private readonly List<ISearchResultElement> _elements = new List<ISearchResultElement>();

		internal SearchResult(string text, double left, double top, double width, double height)
		{
			Text = text;
			Left = left;
			Top = top;
			Width = width;
			Height = height;
		}

		public string Text { get; private set; }
		public double Left { get; private set; }
		public double Top { get; private set; }
		public double Width { get; private set; }
		public double Height { get; private set; }
		public int PageIndex { get; internal set; }

		public int ElementCount
		{
			get { return _elements.Count; }
		}

		public List<ISearchResultElement> Elements
		{
			get { return _elements; }
		}

		public ISearchResultElement GetElement(int index)
		{
			return _elements[index];
		}

		public RectangleF Bounds
		{
			get { return new RectangleF((float)Left, (float)Top, (float)Width, (float)Height); }
		}

		/// <summary>
		/// A result holds no resources: one that a caller keeps (the removers' lists) keeps its elements.
		/// </summary>
		public void Dispose()
		{
		}
	}

	internal partial class SearchResultElement
	{
		public string FontColorAsHtmlColor
		{
			get { return ColorTranslator.ToHtml(FontColor); }
		}
	}
}
