using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Bytescout.Spreadsheet.COM;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// The <c>Column</c> class represents the column in the spreadsheet worksheet.
	/// <para>It allow you to access and set formatting for all cells in the column.</para>
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Column : IColumn, IExtFormat, IFontFormat
	{
		int index;
		Worksheet parentSheet;

		internal ushort col;
		internal ushort xfIndex;
		internal ushort grbit;
		// font width = cch * font.Size * 0.75 + 2.40
		// cell width = font width + 2 pixel
		internal uint widthInOneHundredthsOfCharZeroFont;
		internal SpreadsheetFont font;
		internal ExtendedFormat cellFormat;
		internal VirtualArray docAndSI;
		
		internal Column(Worksheet parent, int index)
		{
			xfIndex = 15;
			parentSheet = parent;
			font = parent.workbook.fonts[0];
			cellFormat = parent.workbook.extFormats[0];
			widthInOneHundredthsOfCharZeroFont = parent.defaultColumnWidth;
			this.index = index;
		}

		internal int ColumnIndex
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}

		void CheckPermissions1()
		{
			if (parentSheet.sheetProtection == 1 &&
				(parentSheet.sheetProtectionOptions & Constants.SheetProtectionOptions.FormatCells) !=
				Constants.SheetProtectionOptions.FormatCells)
			{
				throw new SpreadsheetProtectionException(TranslationTable.SheetIsProtected);
			}
		}

		void CheckPermissions2()
		{
			if (parentSheet.sheetProtection == 1 &&
				(parentSheet.sheetProtectionOptions & Constants.SheetProtectionOptions.FormatColumns) !=
				Constants.SheetProtectionOptions.FormatColumns)
			{
				throw new SpreadsheetProtectionException(TranslationTable.SheetIsProtected);
			}
		}

		internal double WidthEnlargedByBytescout
		{
			get
			{
				double ww = (widthInOneHundredthsOfCharZeroFont +
					Math.Ceiling(128 /
					(double)parentSheet.workbook.maxDigitWidth)) /
					256.0 * parentSheet.workbook.maxDigitWidth;

				// pixels to characters
				return ww * parentSheet.workbook.defaultFont.Font.Size / 20.0;
			}
		}

		/// <summary>
		/// Gets or sets the width of the column.
		/// The value is set in the width of characters of "0" in the default font of the document.
		/// </summary>
		public uint Width
		{
			get
			{
				double ww = (widthInOneHundredthsOfCharZeroFont +
					Math.Ceiling(128 /
					(double)parentSheet.workbook.maxDigitWidth)) /
					256.0 * parentSheet.workbook.maxDigitWidth;
				
				return (uint)Math.Ceiling(ww);
			}
			set
			{
				CheckPermissions2();
				// INFO: 
				// Column width is set to a value equal to (256*{width of character "0" in pixels}), 
				// plus an extra amount of pixels equal to 8*{width of character "0"}/{maximum 
				//  digit width}, rounded down to the nearest integer.

				int widthInPixels = 0;
				if (value >= this.Width)
				{
					widthInPixels = (int)(value - this.Width);
				}
				else
				{
					widthInPixels = (int)(this.Width - value) * -1;
				}

				this.widthInOneHundredthsOfCharZeroFont =
					(uint)(Math.Ceiling(value / parentSheet.workbook.maxDigitWidth * 100.0 + 0.5) / 100.0 * 256);

				if (this.widthInOneHundredthsOfCharZeroFont != parentSheet.DefaultColumnWidth)
				{
					this.grbit |= 0x02;
				}
				else
				{
					this.grbit &= 0xFFFF - 0x02;
				}

				// pictures on shifted columns
				for (int p = 0; p < parentSheet.Pictures.Count; p++)
				{
					if (this.col < parentSheet.Pictures[p].LeftColumn &&
						parentSheet.Pictures[p].PlacementType == MSODrawing.Placement.FreeFloating)
					{
						parentSheet.Pictures[p].Left = parentSheet.Pictures[p].Left - widthInPixels;
					}
					else if (this.col >= parentSheet.Pictures[p].RightColumn)
					{
					}
					else if (parentSheet.Pictures[p].PlacementType == MSODrawing.Placement.MoveAndSize)
					{
						// ok
					}
					else
					{
						parentSheet.Pictures[p].Width = parentSheet.Pictures[p].Width - widthInPixels;
					}
				}
			}
		}

		/// <summary>
		/// Obtains cell object for this column with the given row index.
		/// </summary>
		/// <param name="Index">Row index of the cell.</param>
		public Cell this[int Index]
		{
			get
			{
				if (Index < parentSheet.Rows.Count)
				{
					return parentSheet.Rows[Index][col];
				}

				while (Index > parentSheet.Rows.Count - 1)
				{
					parentSheet.Rows.AddRows(1);
				}

				if (Index < parentSheet.firstRowIndex || parentSheet.firstRowIndex == -1)
				{
					parentSheet.firstRowIndex = Index;
				}

				if (Index > parentSheet.lastRowIndex)
				{
					parentSheet.lastRowIndex = Index;
				}

				return parentSheet.Rows[Index][col];
			}
		}

		/// <summary>
		/// Auto update the width of the column to fit all cells in the current column.
		/// </summary>
		public void AutoFit()
		{
			CheckPermissions2();
			uint w = FitToContent();
			if (w != this.Width)
			{
				this.Width = w;
				if (this.widthInOneHundredthsOfCharZeroFont != parentSheet.defaultColumnWidth)
				{
					this.grbit |= 0x02;
				}
			}
		}

		uint FitToContent()
		{
			// INFO:
			// For each row {
			// 1. Calculate the normalized width of the cell = cch  * font.Size /  {width of character "0" in pixels}
			// 2. Calculate the minimum column width * {width of character "0"} = cch * font.Size * dpi / Resolution +  pad(=12)
			//    where dpi is defined as 96.08 for standard Excel 1.04, 96 for Excel 3.0
			// 3. width of column = MAX{datacellwidth,column width}
			// }
			double requiredWidth = Width;

			bool first = true;

			if(parentSheet.isGraphicsMode)
			{
				// reentrance
				parentSheet.InitGraphicsParameters();
			}

			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.PageUnit = GraphicsUnit.Pixel;

				for (int r = parentSheet.firstRowIndex; r <= parentSheet.lastRowIndex; r++)
				{
					if (parentSheet[r, col].Wrap == false && parentSheet[r, col].Value != null)
					{
						if (first)
						{
							first = false;
							requiredWidth = 0;
						}

						double dataCellWidth = 0;

						if (parentSheet[r, col].texValue != null && parentSheet[r, col].texValue != "")
						{
							StringCollection texts;
							FormatRunCollection cellRuns;

							TexToFormatRuns.ConvertTexWithoutMath(parentSheet[r, col].texValue, parentSheet.workbook.DefaultFont,
								out texts, out cellRuns);

							for (int f = 0; f < texts.Count; f++)
							{
								dataCellWidth += Math.Floor(
									graphics.MeasureString(texts[f], cellRuns[f].Font).Width);
							}
						}
						else
						{
							dataCellWidth = Math.Floor(
								graphics.MeasureString(parentSheet[r, col].ValueAsExcelDisplays,
								parentSheet[r, col].Font).Width);
						}

						if (dataCellWidth > requiredWidth)
						{
							requiredWidth = dataCellWidth;
						}
					}
				}
			}

			return (uint)Math.Round(requiredWidth);
		}

		/// <summary>
		/// Gets a value indicates whether formatted.
		/// </summary>
		public bool IsFormatted
		{
			get
			{
				// newly created column has a reference to default font
				if (this.font != parentSheet.workbook.defaultFont)
				{
					return true;
				}

				if (cellFormat != parentSheet.workbook.extFormats[0])
				{
					return true;
				}

				return false;
			}
		}

        public bool IsNotEmptyCells
        {
            get
            {
                // check in columns
                if (ColumnIndex < parentSheet.NotEmptyColumnMin)
                {
                    return false;
                }
                if (ColumnIndex > parentSheet.NotEmptyColumnMax)
                {
                    return false;
                }

                // check in rows
                for (int r = parentSheet.NotEmptyRowMin; r <= parentSheet.NotEmptyRowMax; ++r)
                {
                    if (parentSheet.Rows[r].ColumnMin <= ColumnIndex &&
                        parentSheet.Rows[r].ColumnMax >= ColumnIndex)
                    {
                        Row row = parentSheet.Rows[r];
                        if (row[ColumnIndex].Value != null ||
                            row[ColumnIndex].font != parentSheet.workbook.defaultFont ||
                            row[ColumnIndex].cellXF != parentSheet.workbook.extFormats[0])
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
	  
		/// <summary>
		/// Gets or sets the font of all cells in the column.
		/// <para>When accessing this property, it returns this column's parent
		/// worksheet's default font because this particular column is of default type.</para>
		/// </summary>
		public System.Drawing.Font Font
		{
			get
			{
				return font.Font;
			}
			set
			{
				CheckPermissions1();

				this.font = parentSheet.workbook.fonts.MiddleGet(new SpreadsheetFont(value, this.font));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					if (parentSheet.Rows[i].cells.Count > col)
					{
						parentSheet.Rows[i][col].Font = value;
					}
				}
			}
		}

		/// <summary>
		/// Change appearance of the font used to draw the text in each cell in the column.
		/// </summary>
		/// <param name="FontName">Font family name.</param>
		/// <param name="IsBold">true to use bold character.</param>
		/// <param name="IsItalic">true to use italic character.</param>
		/// <param name="IsUnderline">true to use single underlined character.</param>
		/// <param name="Size">Point size.</param>
		/// <param name="R">The value of the red component (0..255).</param>
		/// <param name="G">The value of the green component (0..255).</param>
		/// <param name="B">The value of the blue component (0..255).</param>
		public void SetFontProperties(
			string FontName,
			bool IsBold,
			bool IsItalic,
			bool IsUnderline,
			float Size,
			int R,
			int G,
			int B)
		{
			CheckPermissions1();

			System.Drawing.Color fontColor;
			System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;

			fontColor = System.Drawing.Color.FromArgb(R, G, B);
			if (IsBold)
			{
				fontStyle |= System.Drawing.FontStyle.Bold;
			}
			if (IsItalic)
			{
				fontStyle |= System.Drawing.FontStyle.Italic;
			}

			Bytescout.Spreadsheet.Constants.FontUnderlineStyle underlineStyle = Bytescout.Spreadsheet.Constants.FontUnderlineStyle.None;
			if (IsUnderline)
			{
				fontStyle |= System.Drawing.FontStyle.Underline;
				underlineStyle = Bytescout.Spreadsheet.Constants.FontUnderlineStyle.Single;
			}
			
			this.font = parentSheet.workbook.fonts.MiddleGet(
				new SpreadsheetFont(
				FontName,
				Size,
				fontStyle,
				fontColor,
				Constants.FontEscapementType.None,
				underlineStyle,
				0));

			for (int i = 0; i < parentSheet.Rows.Count; i++)
			{
				if (parentSheet.Rows[i].cells.Count > col)
				{
					parentSheet.Rows[i][col].font = this.font;
				}
			}
		}

		/// <summary>
		/// Gets or sets the font color of all cells in the column.
		/// </summary>
		public System.Drawing.Color FontColor
		{
			get
			{
				return font.FontColor;
			}
			set
			{
				CheckPermissions1();

				this.font = parentSheet.workbook.fonts.MiddleGet(new SpreadsheetFont(this.font, value));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].FontColor = value;
				}
			}
		}

		/// <summary>
		/// Sets the font color of all cells in the row by RGB color.
		/// </summary>
		/// <param name="r">Red</param>
		/// <param name="g">Green</param>
		/// <param name="b">Blue</param>
		public void SetFontColorRGB(int r, int g, int b)
		{
			this.FontColor = System.Drawing.Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Gets or sets the font color using indexed color
		/// of all cells in the row.
		/// </summary>
		public ushort FontColorIndex
		{
			get
			{
				return font.GetColorIndex(parentSheet.workbook.Colors);
			}
			set
			{
				CheckPermissions1();
				this.font = parentSheet.workbook.fonts.MiddleGet(new SpreadsheetFont(this.font, value));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].FontColorIndex = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the text sub/superscript status of all cells in the column.
		/// </summary>
		public Constants.FontEscapementType FontEscapement
		{
			get
			{
				return font.Escapement;
			}
			set
			{
				CheckPermissions1();
				this.font = parentSheet.workbook.fonts.MiddleGet(new SpreadsheetFont(this.font, value));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].FontEscapement = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the underlined status of the font of all cells in the row.
		/// </summary>
		public Constants.FontUnderlineStyle FontUnderline
		{
			get
			{
				return font.Underline;
			}
			set
			{
				CheckPermissions1();
				this.font = parentSheet.workbook.fonts.MiddleGet(new SpreadsheetFont(this.font, value));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].FontUnderline = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the cell format of all cells in the column.
		/// All settings of cell are acquired through <see cref="ExtendedFormat"/> object.
		/// </summary>
		public ExtendedFormat CellFormat
		{
			get
			{
				return cellFormat;
			}
			set
			{
				CheckPermissions1();
				cellFormat = parentSheet.workbook.extFormats.MiddleGet(value);
			}
		}
	  
		/// <summary>
		/// Gets or sets the content of all cells in the column is locked or not.
		/// </summary>
		public bool Locked
		{
			get
			{
				return cellFormat.IsLocked;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, value, cellFormat.IsHiddenFormula)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].Locked = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the formula of all cells in the column is hidden or not.
		/// </summary>
		public bool HiddenFormula
		{
			get
			{
				return cellFormat.IsHiddenFormula;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.IsLocked, value)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].HiddenFormula = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of the content of cells in the column.
		/// </summary>
		public Constants.AlignmentHorizontal AlignmentHorizontal
		{
			get
			{
				return cellFormat.HorizontalAlignment;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet(new ExtendedFormat(cellFormat, value));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].AlignmentHorizontal = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment of the content of cells in the column.
		/// </summary>
		public Constants.AlignmentVertical AlignmentVertical
		{
			get
			{
				return cellFormat.VerticalAlignment;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet(new ExtendedFormat(cellFormat, value));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].AlignmentVertical = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the return-characters-in-text is interpreted as new-line characters or not
		/// in all cells of the column.
		/// </summary>
		public bool Wrap
		{
			get
			{
				return cellFormat.WrapText;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, value, cellFormat.ShrinkToFit, cellFormat.WrapTextAtRight)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].Wrap = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the shrink-to-fit is turned on or not for the content of cells of the column.
		/// When it is turned on, the characters of the text may be nested to the limit of width of cells.
		/// </summary>
		public bool ShrinkToFit
		{
			get
			{
				return cellFormat.ShrinkToFit;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.WrapText, value, cellFormat.WrapTextAtRight)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].ShrinkToFit = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the rotate number by degree of the string in cells of the column.
		/// </summary>
		public byte Rotation
		{
			get
			{
				return cellFormat.Rotation;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, value, cellFormat.Indent)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].Rotation = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the indented number of the string in cells of the row.
		/// </summary>
		public byte Indent
		{
			get
			{
				return cellFormat.Indent;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.Rotation, value)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].Indent = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the reading order of the string in cells of the row.
		/// </summary>
		public Constants.ReadingOrder TextDirection
		{
			get
			{
				return cellFormat.TextDirection;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet(new ExtendedFormat(cellFormat, value));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].TextDirection = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line style of the left side
		/// of each cell of current row.
		/// </summary>
		public Constants.LineStyle LeftBorderStyle
		{
			get
			{
				return cellFormat.LineStyleLeft;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, value, cellFormat.LineStyleRight,
						cellFormat.LineStyleTop, cellFormat.LineStyleBottom)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].LeftBorderStyle = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line style of the right side
		/// of each cell of current row.
		/// </summary>
		public Constants.LineStyle RightBorderStyle
		{
			get
			{
				return cellFormat.LineStyleRight;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.LineStyleLeft, value,
						cellFormat.LineStyleTop, cellFormat.LineStyleBottom)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].RightBorderStyle = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line style of the top side
		/// of each cell of current row.
		/// </summary>
		public Constants.LineStyle TopBorderStyle
		{
			get
			{
				return cellFormat.LineStyleTop;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.LineStyleLeft, cellFormat.LineStyleRight,
						value, cellFormat.LineStyleBottom)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].TopBorderStyle = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line style of the bottom side
		/// of each cell of current row.
		/// </summary>
		public Constants.LineStyle BottomBorderStyle
		{
			get
			{
				return cellFormat.LineStyleBottom;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.LineStyleLeft, cellFormat.LineStyleRight,
						cellFormat.LineStyleTop, value)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].BottomBorderStyle = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line style of the diagonal line
		/// of each cell of current row.
		/// </summary>
		public Constants.LineStyle DiagonalBorderStyle
		{
			get
			{
				return cellFormat.LineStyleDiagonal;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.DiagonalDownLine, cellFormat.DiagonalUpLine,
						value, cellFormat.DiagonalColor)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].DiagonalBorderStyle = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line color of the left line
		/// of each cell of current row.
		/// </summary>
		public Color LeftBorderColor
		{
			get
			{
				return cellFormat.LeftColor;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, value, cellFormat.RightColor,
						cellFormat.TopColor, cellFormat.BottomColor)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].LeftBorderColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line color of the right line
		/// of each cell of current row.
		/// </summary>
		public Color RightBorderColor
		{
			get
			{
				return cellFormat.RightColor;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.LeftColor, value,
						cellFormat.TopColor, cellFormat.BottomColor)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].RightBorderColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line color of the upper line
		/// of each cell of current row.
		/// </summary>
		public Color TopBorderColor
		{
			get
			{
				return cellFormat.TopColor;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.LeftColor, cellFormat.RightColor,
						value, cellFormat.BottomColor)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].TopBorderColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the border line color of the bottom line
		/// of each cell of current row.
		/// </summary>
		public Color BottomBorderColor
		{
			get
			{
				return cellFormat.BottomColor;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.LeftColor, cellFormat.RightColor,
						cellFormat.TopColor, value)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].BottomBorderColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the diagonal line color of current row.
		/// </summary>
		public Color DiagonalBorderColor
		{
			get
			{
				return cellFormat.DiagonalColor;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.DiagonalDownLine, cellFormat.DiagonalUpLine,
						cellFormat.LineStyleDiagonal, value)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].DiagonalBorderColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the line of diagonal between bottom left to upper right is drawn or not.
		/// </summary>
		public bool IsDiagonalDownLine
		{
			get
			{
				return cellFormat.DiagonalDownLine;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, value, cellFormat.DiagonalUpLine,
						cellFormat.LineStyleDiagonal, cellFormat.DiagonalColor)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].IsDiagonalDownLine = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the line of diagonal between upper left to bottom right is drawn or not.
		/// </summary>
		public bool IsDiagonalUpLine
		{
			get
			{
				return cellFormat.DiagonalUpLine;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.DiagonalDownLine, value,
						cellFormat.LineStyleDiagonal, cellFormat.DiagonalColor)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].IsDiagonalUpLine = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the pattern of background color of cells in current column.
		/// <para>Use <see cref="FillPatternBackColor"/> property to specify the color.</para>
		/// </summary>
		public Constants.PatternStyle FillPattern
		{
			get
			{
				return cellFormat.PatternStyle;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet(new ExtendedFormat(cellFormat, value));
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].FillPattern = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the background color of pattern of cells in current column.
		/// </summary>
		public Color FillPatternBackColor
		{
			get
			{
				return cellFormat.PatternBgColor;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, value, cellFormat.PatternFgColor)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].FillPatternBackColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of pattern of cells in current column.
		/// </summary>
		public Color FillPatternForeColor
		{
			get
			{
				return cellFormat.PatternFgColor;
			}
			set
			{
				CheckPermissions1();
				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.PatternBgColor, value)
					);
				for (int i = 0; i < parentSheet.Rows.Count; i++)
				{
					parentSheet.Rows[i][col].FillPatternForeColor = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the number format of the cells in the column.
		/// </summary>
		public string NumberFormat
		{
			get
			{
				return parentSheet.workbook.filterFormats.GetElement(cellFormat.FormatIndex);
			}
			set
			{
				CheckPermissions1();
				
				ushort fi = parentSheet.workbook.filterFormats.Search(value);

				this.cellFormat = parentSheet.workbook.extFormats.MiddleGet
					(
						new ExtendedFormat(cellFormat, cellFormat.FontIndex, fi)
					);
			}
		}/* NumberFormat */

		/// <summary>
		/// Gets or sets the column hidden or not.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return ((this.grbit & 0x01) == 0x01);
			}
			set
			{
				CheckPermissions2();
				if (value)
				{
					this.grbit |= 0x0001 | 0x0002;
				}
				else
				{
					if (widthInOneHundredthsOfCharZeroFont != parentSheet.DefaultColumnWidth)
					{
						// keep the custom width flag, otherwise the column
						// displays at 0.04 characters wide when reopened
						this.grbit &= 0xFFFF - 0x0001;
					}
					else
					{
						this.grbit &= 0xFFFF - 0x0003;
					}
				}
			}
		}
	  
		internal Column Clone(Worksheet worksheet)
		{
			Column c = (Column)this.MemberwiseClone();
			c.parentSheet = worksheet;
			return c;
		}
	  
		/// <summary>
		/// Gets a string including column's range in the worksheet.
		/// </summary>
		/// <returns>column index info.</returns>
		public override string ToString()
		{
			for (int i = 0; i < parentSheet.Columns.Count; i++)
			{
				Column col = this;
				if (col == parentSheet.Columns[i])
				{
					return parentSheet.Name + "!C" + i.ToString();
				}
			}

			return parentSheet.Name + "!C???";
		}
	}/* Column */
}
