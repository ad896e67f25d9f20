/*
 * Keeps an ordered list of PictureShape objects for one worksheet and turns a requested size or
 * position into cell anchors for each one. Each public overload either loads an image from a file
 * and forwards to its Image twin, or converts its arguments and forwards to one of two anchor
 * calculators. One calculator starts at a given cell. The other starts from an absolute offset
 * measured from the sheet's first row and column. Both walk the parent worksheet's row heights and
 * column widths, stop on the cell where the running sum first reaches the target, and store the
 * remainder as an offset scaled to 0..255 for rows and 0..1023 for columns.
 */
using System;
using System.Collections ;
using System.Runtime.InteropServices;


using Bytescout.Spreadsheet.MSODrawing;
using System.Drawing;

namespace Bytescout.Spreadsheet.Generic
{
	// ***** PICTURES *****

	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Pictures :  IEnumerable ,IPictures
	{
		/// <summary>
		/// Supplies the row heights and column widths that every anchor calculation reads, and is
		/// passed as owner to each new PictureShape.
		/// </summary>
		private Worksheet parent;

		/// <summary>
		/// Holds shapes in insertion order; the indexer casts each entry to PictureShape.
		/// </summary>
		private ArrayList pictures=new ArrayList();
	

		public Pictures(Worksheet worksheet)
		{
			parent=worksheet;
		}		


		public System.Collections.IEnumerator GetEnumerator()
		{
			return pictures.GetEnumerator();
		}

		public PictureShape this[int index] 
		{ 
			get { return ((PictureShape)(pictures[index])); }
		}

		public int Count 
		{ 
			get { return pictures.Count; }
		}

		// add new picture and returns added object
		public PictureShape Add(int topRow, int leftColumn, string ImageFileName)
		{
			Image picture;
			// Image.FromFile throws if the file is missing or not a supported image, so no shape
			// is created in that case.
			picture=Image.FromFile(ImageFileName);
			return Add(topRow,leftColumn,picture);
		}

		[ComVisible(false)]
		public PictureShape Add(int topRow, int leftColumn, Image image)
		{
			// Uses the image's own pixel dimensions as the target width and height.
			return Add(topRow, leftColumn, image, image.Width, image.Height);
		}

		// add new picture and returns added object
		public PictureShape Add(int topRow, int leftColumn, string ImageFileName, int width, int height)
		{
			Image picture;
			picture=Image.FromFile(ImageFileName);
			return Add(topRow,leftColumn,picture,width,height);
		}

		[ComVisible(false)]
		public PictureShape Add(int topRow, int leftColumn, Image image, int width, int height)
		{
			// add new picture
			PictureShape aPicture=new PictureShape(image, parent);

			// ste anchors
			aPicture.TopRow=topRow;
			aPicture.LeftColumn=leftColumn;
			// The bottom anchor starts in the top row, and the loop moves it down one row at a
			// time until the summed heights reach height.
			aPicture.BottomRow=topRow;

			// set new cell size
			// calculate size from image
			uint rowsSizeInTwips=parent.Rows[topRow].Height;

			while(height>rowsSizeInTwips)
			{
				aPicture.BottomRow++;

				rowsSizeInTwips+=parent.Rows[aPicture.BottomRow].Height;


			}

			// The offset is the part of the last row that the picture covers, scaled to 0..255.
			// Example: with rows of 300 and height 450, BottomRow ends one below topRow with a sum
			// of 600, so (300-600+450)/300*255 gives 127.
			aPicture.BottomRowOffset=(ushort)((ushort)(parent.Rows[aPicture.BottomRow].Height - rowsSizeInTwips + height) / (double)parent.Rows[aPicture.BottomRow].Height * 255);


			aPicture.RightColumn=leftColumn;

			uint columnsSizeInTwips=parent.Columns[ leftColumn ].Width;

			while(width>columnsSizeInTwips)
			{
				aPicture.RightColumn++;
				columnsSizeInTwips+=parent.Columns[aPicture.RightColumn].Width;
			}

			// This is the same remainder as for rows, scaled to 0..1023; a width that exactly
			// fills the first column gives 1023.
			aPicture.RightColumnOffset=(ushort)((ushort)(parent.Columns[aPicture.RightColumn].Width - columnsSizeInTwips + width) / (double)parent.Columns[ aPicture.RightColumn ].Width * 1023);


			// add new picture to picture list
			aPicture.Name="Picture "+pictures.Count.ToString();
			// The name uses the count before insertion, so the first picture is named Picture 0.
			pictures.Add(aPicture);

			return aPicture;
		}

		// add new picture and returns added object
		public PictureShape AddAndFitInto(int topRow, int leftColumn, int bottomRow, int rightColumn, string ImageFileName)
		{
			Image picture;
			picture=Image.FromFile(ImageFileName);
			return AddAndFitInto(topRow,leftColumn,bottomRow,rightColumn,picture);
		}

		[ComVisible(false)]
		public PictureShape AddAndFitInto(int topRow, int leftColumn, int bottomRow, int rightColumn, Image image)
		{
			// Validate parameters

			if(topRow>bottomRow)
			{
				// Only the order is checked; equal rows or columns pass.
				throw new System.ArgumentException( "Top row cannot be less than bottom row.");
			}

			if(leftColumn>rightColumn)
			{
				throw new System.ArgumentException( "Left column cannot be less than right column.");
			}

			// add new picture
			PictureShape aPicture=new PictureShape(image, parent);

			// ste anchors
			aPicture.TopRow=topRow;
			aPicture.LeftColumn=leftColumn;

			// calculate size
			aPicture.BottomRow=bottomRow+1;
			// The anchors end in the row and column after the given ones, and no offsets are set
			// here.
			aPicture.RightColumn=rightColumn+1;

			// add new picture to picture list
			aPicture.Name="Picture "+pictures.Count.ToString();
			pictures.Add(aPicture);

			return aPicture;
		}

		// add new picture and returns added object
		public PictureShape Add(string ImageFileName, int left, int top)
		{
			Image picture;
			picture=Image.FromFile(ImageFileName);
			return Add(picture, left, top);
		}

		[ComVisible(false)]
		public PictureShape Add(Image image, int left, int top)
		{
			return Add(image, left, top, image.Width, image.Height);
		}

		// add new picture and returns added object
		public PictureShape Add(string ImageFileName, int left, int top, int width, int height)
		{
			Image picture;
			picture=Image.FromFile(ImageFileName);
			return Add(picture, left, top, width, height);
		}

		[ComVisible(false)]
		public PictureShape Add(Image image, int left, int top, int width, int height)
		{
			// add new picture
			PictureShape aPicture=new PictureShape(image, parent);

			// set top anchor
			// set default 0, then iterate for row index, then set normalized position
			aPicture.TopRow=0;
			// top is measured from the first row, so row heights are summed from row 0 until they
			// reach it.
			uint rowsSizeInTwips=parent.Rows[ aPicture.TopRow ].Height;

			while(top>rowsSizeInTwips)
			{
				aPicture.TopRow++;

				rowsSizeInTwips+=parent.Rows[aPicture.TopRow].Height;


			}

			// This is the offset of the top edge inside TopRow, scaled to 0..255. Example: with
			// rows of 300 and top 450, TopRow is 1 and the sum is 600, so Math.Round(150/300*255)
			// gives 128.
			aPicture.TopRowOffset=(ushort)Math.Round((ushort)(parent.Rows[aPicture.TopRow].Height - rowsSizeInTwips + top) / (double)parent.Rows[aPicture.TopRow].Height * 255);


			aPicture.BottomRow=aPicture.TopRow;
			// The sum restarts with only the part of TopRow below the top edge, so height is
			// counted from the picture's real top. With offset 128 and a 300 row, this is
			// 300-151=149.
			rowsSizeInTwips=(uint)(parent.Rows[aPicture.BottomRow].Height-Math.Round(parent.Rows[aPicture.BottomRow].Height/255.0*aPicture.TopRowOffset));

			while(height>rowsSizeInTwips)
			{
				aPicture.BottomRow++;
				rowsSizeInTwips+=parent.Rows[aPicture.BottomRow].Height;
			}

			// Continuing the example, height 200 exceeds 149, so BottomRow becomes 2 with a sum of
			// 449, and Math.Round(51/300*255) gives an offset of 43.
			aPicture.BottomRowOffset=(ushort)Math.Round((ushort)(parent.Rows[aPicture.BottomRow].Height - rowsSizeInTwips + height) / (double)parent.Rows[aPicture.BottomRow].Height * 255);


			// set left anchor
			// set default 0, then iterate for column index, then set normalized position
			aPicture.LeftColumn=0;
			uint columnsSizeInTwips=parent.Columns[ aPicture.LeftColumn ].Width;

			while(left>columnsSizeInTwips)
			{
				aPicture.LeftColumn++;
				columnsSizeInTwips+=parent.Columns[aPicture.LeftColumn].Width;
			}
			// The left edge is found the same way, summing from column 0, with the offset scaled
			// to 0..1023.
			aPicture.LeftColumnOffset=(ushort)Math.Round((ushort)(parent.Columns[aPicture.LeftColumn].Width - columnsSizeInTwips + left) / (double)parent.Columns[ aPicture.LeftColumn ].Width * 1023);


			aPicture.RightColumn=aPicture.LeftColumn;
			// Only the width of LeftColumn to the right of the left edge counts toward width.
			columnsSizeInTwips=(uint)(parent.Columns[aPicture.RightColumn].Width-Math.Round(parent.Columns[aPicture.RightColumn].Width/1023.0*aPicture.LeftColumnOffset));

			while(width>columnsSizeInTwips)
			{
				aPicture.RightColumn++;
				columnsSizeInTwips+=parent.Columns[aPicture.RightColumn].Width;
			}

			aPicture.RightColumnOffset=(ushort)Math.Round((ushort)(parent.Columns[aPicture.RightColumn].Width - columnsSizeInTwips + width) / (double)parent.Columns[ aPicture.RightColumn ].Width * 1023);


			// add new picture to picture list
			aPicture.Name="Picture "+pictures.Count.ToString();
			pictures.Add(aPicture);

			return aPicture;
		}

		// add new picture and return added object; measure unit is point (1/72 in)
		public PictureShape Add(double left, double top, string ImageFileName)
		{
			Image picture;
			picture=Image.FromFile(ImageFileName);
			return Add(left, top, picture);
		}

		[ComVisible(false)]
		public PictureShape Add(double left, double top, Image image)
		{
			// The point values are multiplied by 20 and divided by the worksheet's character
			// metrics to give the integer left and top that the calculator expects; the image
			// keeps its own size.
			return Add(image, (int)Math.Round(left * 20 / parent.metrics.characterWidth), (int)Math.Round(top * 20 / parent.metrics.characterHeight), image.Width, image.Height);
		}

		// add new picture fitted into the given area and returns added object; measure unit is point (1/72 in)
		public PictureShape AddAndFitInto(string ImageFileName, double top, double left, double bottom, double right)
		{
			Image picture;
			picture=Image.FromFile(ImageFileName);
			return AddAndFitInto(picture, top, left, bottom, right);
		}

		[ComVisible(false)]
		public PictureShape AddAndFitInto(Image image, double top, double left, double bottom, double right)
		{
			if(top>bottom)
			{
				throw new ArgumentException("Top cannot be greater than bottom.");
			}

			if(left>right)
			{
				throw new ArgumentException("Left cannot be greater than right.");
			}

			// Width and height come from right-left and bottom-top, converted like left and top,
			// so the anchors span the given area.
			return Add(image, (int)Math.Round(left * 20 / parent.metrics.characterWidth), (int)Math.Round(top * 20 / parent.metrics.characterHeight), (int)Math.Round((right-left) * 20 / parent.metrics.characterWidth), (int)Math.Round((bottom-top) * 20 / parent.metrics.characterHeight));
		}

		// Add picture to picture array. This method valid only for internal use.
		internal PictureShape add(Image image)
		{
			// The shape gets no anchors and no name here.
			PictureShape newPicture=new PictureShape(image, parent);
			pictures.Add(newPicture);

			return newPicture;
		}
	}
}
