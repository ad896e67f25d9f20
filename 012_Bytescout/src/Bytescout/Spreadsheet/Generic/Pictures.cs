namespace Bytescout.Spreadsheet.Generic
{
	using System;
	using System.Collections;
	using Bytescout.Spreadsheet.MSODrawing;
	
	/// <summary>
	///  Represents collection of imported pictures for a worksheet. 
	/// </summary>
	/// <remarks>Use Worksheet.Pictures to acccess GenericImportedPictures object inside of Bytescout.Spreadsheet.Generic.CSFExportTarget.</remarks>
	/// <see cref="Worksheet.Pictures"/>
	public class Pictures: IEnumerable, IPictures
	{
		private ArrayList _collection = new ArrayList();
		private Worksheet _worksheet;

		/// <summary>
		/// Initializes a new instance of the GenericImportedPicturesCollection class with given worksheet.
		/// </summary>
		/// <param name="worksheet">Worksheet to create object in.</param>
		public Pictures(Worksheet worksheet)
		{
			this._worksheet = worksheet;
		}

		/// <summary>
		/// Required to extend IEnumerable
		/// </summary>
		/// <returns>Enumerator object</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return _collection.GetEnumerator();
		}

		/// <summary>
		/// Gets Picture at specified index.
		/// </summary>
		public PictureShape this[int index]
		{
			get
			{
				return (PictureShape)_collection[index];
			}
		}

		/// <summary>
		/// Gets number of pictures in this collection.
		/// </summary>
		public int Count
		{
			get
			{
				return _collection.Count;
			}
		}

		/// <summary>
		/// Gets the picture that shows the given image, or null.
		/// </summary>
		internal PictureShape FindById(System.Drawing.Image image)
		{
			for (int i = 0; i < _collection.Count; i++)
			{
				if (this[i].Picture == image)
				{
					return this[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Adds new picture on the worksheet using specified image file name with top-left corner place at specified column and row.
		/// </summary>
		/// <param name="topRow">Index of the picture's area top row.</param>
		/// <param name="leftColumn">Index of the picture's area left column.</param>
		/// <param name="ImageFileName">File name of the image what will be set.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		public PictureShape Add(int topRow, int leftColumn, string ImageFileName)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(ImageFileName);

			return this.Add(topRow, leftColumn, image);
		}

		/// <summary>
		/// Adds new picture on the worksheet with top-left corner place at specified column and row.
		/// </summary>
		/// <param name="topRow">Index of the picture's area top row.</param>
		/// <param name="leftColumn">Index of the picture's area left column.</param>
		/// <param name="image">Image object to draw.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		[System.Runtime.InteropServices.ComVisible(false)]
		public PictureShape Add(int topRow, int leftColumn, System.Drawing.Image image)
		{
			return this.Add(topRow, leftColumn, image, image.Width, image.Height);
		}

		/// <summary>
		/// Adds new picture on the worksheet using specified image file name with top-left corner place at specified column and row and scale it to specified size.
		/// </summary>
		/// <param name="topRow">Index of the picture's area top row.</param>
		/// <param name="leftColumn">Index of the picture's area left column.</param>
		/// <param name="ImageFileName">File name of the image what will be set.</param>
		/// <param name="width">Width of the picture on the worksheet in PageUnits.</param>
		/// <param name="height">Height of the picture on the worksheet in PageUnits.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		public PictureShape Add(int topRow, int leftColumn, string ImageFileName, int width, int height)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(ImageFileName);

			return this.Add(topRow, leftColumn, image, width, height);
		}

		/// <summary>
		/// Adds new picture on the worksheet with top-left corner place at specified column and row and scale it to specified size.
		/// </summary>
		/// <param name="topRow">Index of the picture's area top row.</param>
		/// <param name="leftColumn">Index of the picture's area left column.</param>
		/// <param name="image">Image object to draw.</param>
		/// <param name="width">Width of the picture on the worksheet in PageUnits.</param>
		/// <param name="height">Height of the picture on the worksheet in PageUnits.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		[System.Runtime.InteropServices.ComVisible(false)]
		public PictureShape Add(int topRow, int leftColumn, System.Drawing.Image image, int width, int height)
		{
			PictureShape generic_picture = new PictureShape(image, _worksheet);

			generic_picture.TopRow = topRow;
			generic_picture.LeftColumn = leftColumn;
			generic_picture.BottomRow = topRow;

			// set offsets on cells if needed
			{
				uint h = _worksheet.Rows[topRow].Height;
				while (height > h)
				{
					generic_picture.BottomRow += 1;
					h += _worksheet.Rows[generic_picture.BottomRow].Height;
				}

				generic_picture.BottomOffsetUnits = (ushort)(((ushort)(_worksheet.Rows[generic_picture.BottomRow].Height - h + height) / (double)(_worksheet.Rows[generic_picture.BottomRow].Height)) * 255);

				generic_picture.RightColumn = leftColumn;

				uint w = _worksheet.Columns[leftColumn].Width;
				while (width > w)
				{
					generic_picture.RightColumn += 1;
					w += _worksheet.Columns[generic_picture.RightColumn].Width;
				}

				generic_picture.RightOffsetUnits = (ushort)(((ushort)(_worksheet.Columns[generic_picture.RightColumn].Width - w + width) / (double)(_worksheet.Columns[generic_picture.RightColumn].Width)) * 1023);
			}

			generic_picture.Name = "Picture" + _collection.Count.ToString();

			_collection.Add(generic_picture);
			return generic_picture;
		}

		/// <summary>
		///  Adds new picture on the worksheet using specified image file name with top-left corner and bottom-right corner place at specified column and row.
		/// </summary>
		/// <param name="topRow">Index of the picture's area top row.</param>
		/// <param name="leftColumn">Index of the picture's area left column.</param>
		/// <param name="bottomRow">Index of the picture's area bottom row.</param>
		/// <param name="rightColumn">Index of the picture's area right column.</param>
		/// <param name="ImageFileName">File name of the image what will be set.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		public PictureShape AddAndFitInto(int topRow, int leftColumn, int bottomRow, int rightColumn, string ImageFileName)
		{

			System.Drawing.Bitmap image = new System.Drawing.Bitmap(ImageFileName);

			return this.AddAndFitInto(topRow, leftColumn, bottomRow, rightColumn, image);
		}

		/// <summary>
		///  Adds new picture on the worksheet  with top-left corner and bottom-right corner place at specified column and row.
		/// </summary>
		/// <param name="topRow">Index of the picture's area top row.</param>
		/// <param name="leftColumn">Index of the picture's area left column.</param>
		/// <param name="bottomRow">Index of the picture's area bottom row.</param>
		/// <param name="rightColumn">Index of the picture's area right column.</param>
		/// <param name="image">Image object to draw.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		[System.Runtime.InteropServices.ComVisible(false)]
		public PictureShape AddAndFitInto(int topRow, int leftColumn, int bottomRow, int rightColumn, System.Drawing.Image image)
		{

			if (topRow > bottomRow)
				throw new ArgumentException("topRow cannot be greater than bottomRow.");
			if (leftColumn > rightColumn)
				throw new ArgumentException("leftColumn cannot be greater than rightColumn.");

			PictureShape generic_picture = new PictureShape(image, _worksheet);

			generic_picture.TopRow = topRow;
			generic_picture.BottomRow = bottomRow + 1;

			generic_picture.LeftColumn = leftColumn;
			generic_picture.RightColumn = rightColumn + 1;

			generic_picture.Name = "Picture" + _collection.Count.ToString();
			_collection.Add(generic_picture);

			return generic_picture;
		}

		/// <summary>
		/// Adds new picture on the worksheet using specified image file name with top-left corner place at specified screen position.
		/// </summary>
		/// <param name="left">Place on the screen to which left edge of the picture will be moved.</param>
		/// <param name="top">Place on the screen to which top edge of the picture will be moved.</param>
		/// <param name="ImageFileName">File name of the image what will be set.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		public PictureShape Add(string ImageFileName, int left, int top)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(ImageFileName);

			return this.Add(image, left, top);
		}

		/// <summary>
		/// Adds new picture on the worksheet with top-left corner place at specified screen position.
		/// </summary>
		/// <param name="left">Place on the screen to which left edge of the picture will be moved.</param>
		/// <param name="top">Place on the screen to which top edge of the picture will be moved.</param>
		/// <param name="image">Image object to draw.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		[System.Runtime.InteropServices.ComVisible(false)]
		public PictureShape Add(System.Drawing.Image image, int left, int top)
		{
			return this.Add(image, left, top, image.Width, image.Height);
		}

		/// <summary>
		/// Adds new picture on the worksheet using specified image file name with top-left corner place at specified screen position
		/// and scale it to specified size.
		/// </summary>
		/// <param name="left">Place on the screen to which left edge of the picture will be moved.</param>
		/// <param name="top">Place on the screen to which top edge of the picture will be moved.</param>
		/// <param name="width">Width of the picture on the worksheet in PageUnits.</param>
		/// <param name="height">Height of the picture on the worksheet in PageUnits.</param>
		/// <param name="ImageFileName">File name of the image what will be set.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		public PictureShape Add(string ImageFileName, int left, int top, int width, int height)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(ImageFileName);

			return this.Add(image, left, top, width, height);
		}

		/// <summary>
		/// Adds new picture on the worksheet with top-left corner place at specified screen position
		/// and scale it to specified size.
		/// </summary>
		/// <param name="left">Place on the screen to which left edge of the picture will be moved.</param>
		/// <param name="top">Place on the screen to which top edge of the picture will be moved.</param>
		/// <param name="width">Width of the picture on the worksheet in PageUnits.</param>
		/// <param name="height">Height of the picture on the worksheet in PageUnits.</param>
		/// <param name="image">Image object to draw.</param>
		/// <returns>New instance of GenericImportedPicture.</returns>
		[System.Runtime.InteropServices.ComVisible(false)]
		public PictureShape Add(System.Drawing.Image image, int left, int top, int width, int height)
		{
			PictureShape generic_picture = new PictureShape(image, _worksheet);

			generic_picture.TopRow = 0;

			// set offsets on cells if needed
			{
				uint h = _worksheet.Rows[0].Height;
				while (top > h)
				{
					generic_picture.TopRow += 1;
					h += _worksheet.Rows[generic_picture.TopRow].Height;
				}
				generic_picture.TopOffsetUnits = (ushort)System.Math.Round(((ushort)(_worksheet.Rows[generic_picture.TopRow].Height - h + top) / (double)(_worksheet.Rows[generic_picture.TopRow].Height)) * 255);

				generic_picture.BottomRow = generic_picture.TopRow;

				h = _worksheet.Rows[generic_picture.BottomRow].Height - (uint)System.Math.Round(_worksheet.Rows[generic_picture.BottomRow].Height / 255.0 * generic_picture.TopOffsetUnits);
				while (height > h)
				{
					generic_picture.BottomRow += 1;
					h += _worksheet.Rows[generic_picture.BottomRow].Height;
				}

				generic_picture.BottomOffsetUnits = (ushort)System.Math.Round(((ushort)(_worksheet.Rows[generic_picture.BottomRow].Height - h + height) / (double)(_worksheet.Rows[generic_picture.BottomRow].Height)) * 255);

				generic_picture.LeftColumn = 0;

				uint w = _worksheet.Columns[0].Width;
				while (left > w)
				{
					generic_picture.LeftColumn += 1;
					w += _worksheet.Columns[generic_picture.LeftColumn].Width;
				}
				generic_picture.LeftOffsetUnits = (ushort)System.Math.Round(((ushort)(_worksheet.Columns[generic_picture.LeftColumn].Width - w + left) / (double)(_worksheet.Columns[generic_picture.LeftColumn].Width)) * 1023);

				generic_picture.RightColumn = generic_picture.LeftColumn;
				w = _worksheet.Columns[generic_picture.RightColumn].Width - (uint)System.Math.Round(_worksheet.Columns[generic_picture.RightColumn].Width / 1023.0 * generic_picture.LeftOffsetUnits);
				while (width > w)
				{
					generic_picture.RightColumn += 1;
					w += _worksheet.Columns[generic_picture.RightColumn].Width;
				}

				generic_picture.RightOffsetUnits = (ushort)System.Math.Round(((ushort)(_worksheet.Columns[generic_picture.RightColumn].Width - w + width) / (double)(_worksheet.Columns[generic_picture.RightColumn].Width)) * 1023);
			}

			generic_picture.Name = "Picture" + _collection.Count.ToString();


			_collection.Add(generic_picture);
			return generic_picture;
		}

		/// <summary>
		/// Adds new picture on the worksheet using specified image file name and anchors on specified coordinates (inches || cm || points).
		/// </summary>
		/// <param name="left">Distance from the left side of the sheet.</param>
		/// <param name="top">Distance from the top of the sheet.</param>
		/// <param name="ImageFileName">File name of the image what will be set.</param>
		public PictureShape Add(double left, double top, string ImageFileName)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(ImageFileName);

			return this.Add(left, top, image);
		}

		/// <summary>
		/// Adds new picture on the worksheet  and anchors on specified coordinates (inches || cm || points).
		/// </summary>
		/// <param name="left">Distance from the left side of the sheet.</param>
		/// <param name="top">Distance from the top of the sheet.</param>
		/// <param name="image">Image object to draw.</param>
		[System.Runtime.InteropServices.ComVisible(false)]
		public PictureShape Add(double left, double top, System.Drawing.Image image)
		{
			return this.Add(image, (int)System.Math.Round((((double)left) * 20) / _worksheet.parentWorkbook.defaultColumnWidthX), (int)System.Math.Round((((double)top) * 20 / _worksheet.parentWorkbook.defaultColumnWidthY)), image.Width, image.Height);
		}

		public PictureShape AddAndFitInto(string ImageFileName, double top, double left, double bottom, double right)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(ImageFileName);

			return this.AddAndFitInto(image, top, left, bottom, right);
		}

		[System.Runtime.InteropServices.ComVisible(false)]
		public PictureShape AddAndFitInto(System.Drawing.Image image, double top, double left, double bottom, double right)
		{

			if (top > bottom)
				throw new ArgumentException("top cannot be greater than bottom.");
			if (left > right)
				throw new ArgumentException("left cannot be greater than right.");

			return this.Add(image, (int)System.Math.Round((((double)left) * 20) / _worksheet.parentWorkbook.defaultColumnWidthX), (int)System.Math.Round((((double)top) * 20 / _worksheet.parentWorkbook.defaultColumnWidthY)), (int)System.Math.Round((((double)(right - left)) * 20) / _worksheet.parentWorkbook.defaultColumnWidthX), (int)System.Math.Round((((double)(bottom - top)) * 20) / _worksheet.parentWorkbook.defaultColumnWidthY));
		}

		internal PictureShape AddShapeFromImage(System.Drawing.Image image)
		{
			PictureShape new_image = new PictureShape(image, _worksheet);
			_collection.Add(new_image);

			return new_image;
		}
	}
}
