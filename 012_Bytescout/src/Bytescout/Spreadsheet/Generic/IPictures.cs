using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bytescout.Spreadsheet.MSODrawing;

namespace Bytescout.Spreadsheet.Generic
{
	/// <summary>
	/// Collection of Pictures
	/// </summary>
	public interface IPictures : IEnumerable
	{
		/// <summary>
		/// Gets picture by specified index
		/// </summary>
		/// <param name="index">Index of picture to get.</param>
		/// <returns>Instance of Picture class.</returns>
		PictureShape this[int index]
		{
			// Index base and out-of-range behaviour are set by the implementation, not by this
			// interface.
			get;
		}

		/// <summary>
		/// Gets number of pictures in the collection.
		/// </summary>
		int Count
		{
			// Count is taken to be the number of items the enumerator yields.
			get;
		}

		/// <summary>
		/// Adds a picture to the end of the collection
		/// </summary>
		/// <param name="topRow">The top row of cell in which upper left corner of picture placed.</param>
		/// <param name="leftColumn">The left column of cell in which upper left corner of picture placed.</param>
		/// <param name="imageFileName">Path to image file.</param>
		PictureShape Add(int topRow, int leftColumn, string ImageFileName);

		/// <summary>
		/// Adds a picture to the end of the collection
		/// </summary>
		/// <param name="topRow">The top row of cell in which upper left corner of picture placed.</param>
		/// <param name="leftColumn">The left column of cell in which upper left corner of picture placed.</param>
		/// <param name="imageFileName">Path to image file.</param>
		/// <param name="width">Width of picture in pixels.</param>
		/// <param name="height">Height of picture in pixels.</param>
		PictureShape Add(int topRow, int leftColumn, string ImageFileName, int width, int height);

		/// <summary>
		/// Adds a picture into are reach from top row to bottom row and from left column to right column.
		/// </summary>
		/// <param name="topRow">Top row</param>
		/// <param name="leftColumn">Left column</param>
		/// <param name="bottomRow">Bottom row</param>
		/// <param name="rightColumn">Right column</param>
		/// <param name="ImageFileName">Path to picture file</param>
		PictureShape AddAndFitInto(int topRow, int leftColumn, int bottomRow, int rightColumn, string ImageFileName);

		/// <summary>
		/// Adds a picture to the end of the collection
		/// </summary>
		/// <param name="imageFileName">Path to image file.</param>
		/// <param name="left">Left pixel position in the worksheet.</param>
		/// <param name="top">Top pixel position in the worksheet.</param>
		PictureShape Add(string ImageFileName, int left, int top);

		/// <summary>
		/// Adds a picture to the end of the collection
		/// </summary>
		/// <param name="imageFileName">Path to image file.</param>
		/// <param name="left">Left pixel position in the worksheet.</param>
		/// <param name="top">Top pixel position in the worksheet.</param>
		/// <param name="width">Width of picture in pixels.</param>
		/// <param name="height">Height of picture in pixels.</param>
		PictureShape Add(string ImageFileName, int left, int top, int width, int height);

		/// <summary>
		/// Adds a picture to the end of the collection
		/// </summary>
		/// <param name="top">Top position in inches.</param>
		/// <param name="left">Left position in inches.</param>
		/// <param name="imageFileName">Path to image file.</param>
		PictureShape Add(double left, double top, string ImageFileName);

		/// <summary>
		/// Adds a picture into are reach from top row to bottom row and from left column to right column.
		/// </summary>
		/// <param name="ImageFileName">Path to picture file</param>
		/// <param name="Top">Top inches</param>
		/// <param name="Left">Left inches</param>
		/// <param name="Bottom">Bottom inches</param>
		/// <param name="Right">Right inches</param>
		PictureShape AddAndFitInto(string ImageFileName, double top, double left, double bottom, double right);
	}
}
