using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.COM;

namespace Bytescout.Spreadsheet
{
	/// <summary>
    /// Represents a row of cells.
	/// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    public class Row : IExtFormat, IFontFormat, IRow
    {
        /// <summary>
        /// Zero-based index of row in the <see cref="Worksheet"/>.
        /// </summary>
        int rowIndex;

        /// <summary>
        /// The Row's parent <see cref="Worksheet"/>.
        /// </summary>
        Worksheet sheet;

        /// <summary>
        /// Row number in the worksheet.
        /// </summary>
        internal ushort rowKey;

        /// <summary>
        /// Index of the first non-empty column.
        /// </summary>
        protected int min = -1;

        /// <summary>
        /// Index of the last non-empty column.
        /// </summary>
        protected int max = -1;

        /// <summary>
        /// Specifies that the max and min overrides are invalid.
        /// </summary>
        protected bool recalcMinMax = true;

        /// <summary>
        /// Row option flags.
        /// </summary>
        internal ushort flags = 256;

        /// <summary>
        /// Default row height.
        /// </summary>
        internal ushort xfIndex = 15;

        /// <summary>
        /// The font used for the blank rows.
        /// </summary>
        internal SpreadsheetFont rowFont;

        /// <summary>
        /// Extended format information for the blank rows.
        /// </summary>
        internal ExtendedFormat rowFormat;
        
#region Cells

        /// <summary>
        /// Actual cell tree.
        /// </summary>
        internal CellCollection cells = new CellCollection();

        /// <summary>
        /// String cell values list.
        /// </summary>
        internal CellCollection cellBuffer;

#endregion

        /// <summary>
        /// Height of the row in twips (1/20 of a point).
        /// </summary>
        internal uint heightTwips;

        /// <summary>
        /// Create a new row on a specific sheet.
        /// </summary>
        internal Row(Worksheet Sheet, int Index)
        {
            sheet = Sheet;
            rowFont = Sheet.parentWorkbook.fonts[0];
            rowFormat = Sheet.parentWorkbook.formats[0];
            heightTwips = Sheet.defaultRowHeight;
            rowIndex = Index;
        }

        /// <summary>
        /// Current row index of the row in the spreadsheet.
        /// </summary>
        internal int RowIndex
        {
            get
            {
                return rowIndex;
            }

            set
            {
                rowIndex = value;
            }
        }

        /// <summary>
        /// Check if the sheet protected for formatting cells
        /// </summary>
        private void CheckCellFormatProtection()
        {
            if (sheet.protectionFlag == (ushort)1 && (ushort)((ushort)sheet.protectionOptions & 4) != 4)
            {
                throw new SpreadsheetProtectionException(ErrorMessages.jqx);
            }
        }

        /// <summary>
        /// Check if the sheet protected for formatting rows
        /// </summary>
        private void CheckRowFormatProtection()
        {
            if (sheet.protectionFlag == (ushort)1 && (ushort)((ushort)sheet.protectionOptions & 16) != 16)
            {
                throw new SpreadsheetProtectionException(ErrorMessages.jqx);
            }
        }

        /// <summary>
        /// Check if the sheet protected
        /// </summary>
        private void CheckProtection()
        {
            if (sheet.protectionFlag == (ushort)1)
            {
                throw new SpreadsheetProtectionException(ErrorMessages.jqx);
            }
        }

        /// <summary>
        /// Gets ot sets the row height in points.
        /// </summary>
        public uint Height
        {
            get
            {
                return (uint)(Math.Ceiling(heightTwips / (double)sheet.parentWorkbook.defaultColumnWidthY));
            }
            set
            {
                CheckRowFormatProtection();

                uint r;
                int diff;

                r = value - Height;
                diff = (int)r;
                heightTwips = (uint)(value * sheet.parentWorkbook.defaultColumnWidthY);
                flags |= 64;
                for (int i = 0; i < sheet.Pictures.Count; i++)
                {
                    
                    if ((this.rowKey < sheet.Pictures[i].TopRow) && (sheet.Pictures[i].PlacementType == Placement.FreeFloating))
                    {
                        sheet.Pictures[i].Top -= diff;
                    }
                    else if (this.rowKey < sheet.Pictures[i].aroy)
                    {
                        if (sheet.Pictures[i].PlacementType != Placement.MoveAndSize)
                        {
                            sheet.Pictures[i].Height -= diff;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns the height of the row in points.
        /// </summary>
        internal double HeightInPoints
        {
            get
            {
                return heightTwips / (double)20;
            }
        }

        /// <summary>
        /// Gets a flag that specifies whether the <see cref="Height"/> is the
        /// row's standard height or has been set.
        /// </summary>
        public bool UseStandardHeight
        {
            get
            {
                return heightTwips == sheet.defaultRowHeight;
            }
            set
            {
                CheckRowFormatProtection();

                if (value)
                {
                    Height = (uint)(Math.Ceiling(sheet.defaultRowHeight / (double)sheet.parentWorkbook.defaultColumnWidthY));
                    flags &= 65471;
                }
            }
        }

        /// <summary>
        /// Returns a flag that specifies whether the cell's font or extended
        /// format properties have been set.
        /// </summary>
        internal bool HasNonDefaultFormat
        {
            get
            {
                return (rowFont != sheet.parentWorkbook.fonts[0] || rowFormat != sheet.parentWorkbook.formats[0]);
            }
        }
        
        /// <summary>
        /// Gets or sets a flag that specifies whether or not this row is hidden in the spreadsheet.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return (flags & 32) == 32;
            }
            set
            {
                CheckRowFormatProtection();

                if (value)
                {
                    flags |= (ushort)32 ;
                }
                else
                {
                    flags &= 65503;
                }
            }
        }

        /// <summary>
        /// AutoFit Row Height
        /// </summary>
        public void AutoFit()
        {
            CheckRowFormatProtection();

            uint r = CalculateHeight();

            if (r <= sheet.defaultRowHeight)
            {
                heightTwips = sheet.defaultRowHeight;
            }
            else
            {
                heightTwips = r;
            }
            flags &= 65471;
        }

        /// <summary>
        /// Calculate row height
        /// </summary>
        private uint CalculateHeight()
        {
            double rez = 0;
            Size ret;

            using (Bitmap b = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.PageUnit = GraphicsUnit.Pixel;

                    if (this.ColumnMax > -1)
                    {

                        for (int i = this.ColumnMin; i <= this.ColumnMax; i++)
                        {

                            int widht = (int)sheet.Columns[i].Width + 5;
                            string s, part = "";
                            int j = 0, k = 1, p = 0;
                            double h = 0;

                            if (sheet[this.rowKey, i].htmlText != null && sheet[this.rowKey, i].htmlText != "")
                            {
                                StringList CellRichText;
                                FontTable CellFormats;

                                RichTextEncoder.ParseRuns(sheet[this.rowKey, i].htmlText, sheet.parentWorkbook.DefaultFont, out CellRichText, out CellFormats);

                                if (this.cells[i].Wrap)
                                {
                                    int tmpWidhtforMultiRich = widht;
                                    double tmph = 0;
                                    int tmpj = 0;
                                    int tmpw = -1;
                                    int tmpt = -1;
                                    int t = 0;

                                    while (t < CellRichText.Count2)
                                    {
                                        if (tmpj + k > CellRichText[t].Length)
                                        {
                                            if (t == CellRichText.Count2 - 1)
                                            {
                                                h += tmph + 1;
                                                break;
                                            }
                                            else
                                            {
                                                t++;
                                                tmpj = 0;
                                                k = 1;
                                                tmpWidhtforMultiRich -= p;
                                            }
                                        }
                                        if (CellRichText[t][tmpj + k - 1] == ' ' || CellRichText[t][tmpj + k - 1] == '-')
                                        {
                                            tmpw = k - 1;
                                            tmpt = t;
                                        }
                                        s = CellRichText[t].Substring(tmpj, k);
                                        SizeF temCellSize = g.MeasureString(s, CellFormats[t].Font);
                                        p = (int)temCellSize.Width;
                                        if (tmph < temCellSize.Height)
                                        {
                                            tmph = temCellSize.Height;
                                        }
                                        if (p > tmpWidhtforMultiRich)
                                        {
                                            if (tmpw > -1)
                                            {
                                                h += tmph + 1;
                                                tmpj = tmpw + 1;
                                                k = 1;
                                                t = tmpt;
                                                tmpWidhtforMultiRich = widht;
                                                p = 0;
                                                tmph = 0;
                                                tmpw = -1;
                                                tmpt = -1;
                                            }
                                            else
                                            {
                                                h += tmph + 1;
                                                tmpj += k - 1;
                                                k = 1;
                                                tmpWidhtforMultiRich = widht;
                                                p = 0;
                                                tmph = 0;
                                            }
                                        }
                                        else
                                        {
                                            k++;
                                        }
                                    }

                                    if (rez < h)
                                    {
                                        rez = (int)h;
                                    }
                                }
                                else
                                {
                                    for (int w = 0; w < CellFormats.Count; w++)
                                    {
                                        SizeF tmpHR = g.MeasureString(CellRichText[w], CellFormats[w].Font);

                                        if (h < tmpHR.Height)
                                        {
                                            h = tmpHR.Height;
                                        }
                                    }

                                    SizeF tmpSize = new SizeF(widht, (float)(h + 1));
                                    if (rez < tmpSize.Height)
                                    {
                                        rez = (int)(tmpSize.Height);
                                    }
                                }
                            }
                            else
                            {
                                s = this.cells[i].ValueAsExcelDisplays;
                                int l = 0;
                                SizeF cszie = g.MeasureString(s, this.cells[i].Font);

                                if (cszie.Width > widht && this.cells[i].Wrap)
                                {
                                    while (s.Length > 0)
                                    {
                                        if (k > s.Length)
                                        {
                                            l++;
                                            break;
                                        }

                                        part = s.Substring(0, k);
                                        p = (int)g.MeasureString(part, this.cells[i].Font).Width;

                                        if (p > widht)
                                        {
                                            j = part.LastIndexOf(" ");
                                            if (j > 0)
                                            {
                                                s = s.Substring(j + 1, s.Length - (j + 1));
                                                l++;
                                                k = 0;
                                            }
                                            else
                                            {
                                                s = s.Substring(k, s.Length - k);
                                                l++;
                                                k = 0;
                                            }
                                        }
                                        k++;
                                    }
                                }
                                else
                                {
                                    l++;
                                }

                                h = l * (cszie.Height + 1f);

                                if (rez < h)
                                {
                                    rez = (int)h;
                                }
                            }
                        }
                    }

                    rez++;
                }
            }

            return (uint)rez * (uint)sheet.parentWorkbook.defaultColumnWidthY;
        }

        /// <summary>
        /// Gets the Cell with the specified index. The Cell object will be
        /// created if required.
        /// </summary>
        /// <param name="Index"></param>
        public Cell this[int Index]
        {
            get
            {
                if (Index < 0 || Index > cells.Count - 1)
                {
                    while (Index > cells.Count - 1)
                    {
                        AddBlankCell();
                    }
                    recalcMinMax = true;
                    sheet.usedRangeStale = true;
                }
                return cells[Index];
            }
        }

        /// <summary>
        /// Set cell
        /// </summary>
        /// <param name="Index"></param>
        /// <param name="cell"></param>
        internal void SetCell(int Index, Cell cell)
        {
            if (Index < 0 || Index > cells.Count - 1)
            {
                while (Index > cells.Count)
                {
                    AddBlankCell();
                }
                cells.Add(cell);
                recalcMinMax = true;
                sheet.usedRangeStale = true;
            }
            else
            {
                cells[Index] = cell;
                recalcMinMax = true;
                sheet.usedRangeStale = true;
            }
        }

        /// <summary>
        /// Create additional blank cells with row and column formatting information
        /// when required
        /// </summary>
        private void AddBlankCell()
        {
            cells.Add(new Cell(sheet, rowIndex, cells.Count));

            // Check the column formatting
            if (sheet.Columns.columnList.Count >= cells.Count)
            {
                if (sheet.Columns[cells.Count - 1].FontFormat != sheet.parentWorkbook.fonts[0]) cells[cells.Count - 1].cellFont = sheet.Columns[cells.Count - 1].FontFormat;
                if (sheet.Columns[cells.Count - 1].ExtFormat != sheet.parentWorkbook.formats[0]) cells[cells.Count - 1].extFormat = sheet.Columns[cells.Count - 1].ExtFormat;
            }
            cells[cells.Count - 1].cellFont = rowFont;
            cells[cells.Count - 1].extFormat = rowFormat;
        }

        /// <summary>
        /// Calculate min and max.
        /// </summary>
        private void CalculateMinMax()
        {
            max = -1;
            min = -1;

            for (int i = 0; i < cells.Count; i++)
            {

                if ((cells[i].Value != null) || (cells[i].cellFont != sheet.parentWorkbook.DefaultFont) || (cells[i].extFormat != sheet.parentWorkbook.formats[0]))
                {
                    if (min > i || min == -1)
                    {
                        min = i;
                    }
                    if (max < i)
                    {
                        max = i;
                    }
                }
            }

            recalcMinMax = false;
        }

        /// <summary>
        /// Returns the column index of the first non-empty cell in this row.
        /// </summary>
        public int ColumnMin
        {
            get
            {
                if (recalcMinMax)
                {
                    CalculateMinMax();
                }
                return min;
            }
        }

        /// <summary>
        /// Returns the column index of the last non-empty cell in this row.
        /// </summary>
        public int ColumnMax
        {
            get
            {
                if (recalcMinMax)
                {
                    CalculateMinMax();
                }
                return max;
            }
        }

        /// <summary>
        /// Returns true if the row has extended formatting or a font other
        /// than the standard font.
        /// </summary>
        public bool IsFormatted
        {
            get
            {
                if ((rowFont != sheet.parentWorkbook.DefaultFont) || (rowFormat != sheet.parentWorkbook.formats[0]))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true if any of the cells in this row are populated with text,
        /// a number, a formula, string or a bool/error.
        /// </summary>
        public bool IsNotEmptyCells
        {
            get
            {
                if (recalcMinMax)
                {
                    CalculateMinMax();
                }
                if (min == -1)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Adds a number of cells to the Row at a specific location. The
        /// additional column references added to the Row cell will be empty.
        /// </summary>
        /// <param name="Index">The 0-based index of the cell location in the Row.</param>
        /// <param name="CellCount">The number of blank cells to be added.</param>
        public void InsertCell(int Index, int CellCount)
        {
            CheckProtection();
            // Add column's cell reference formatting information
            for (int i = Index; i < sheet.Columns.columnList.Count; i++)
            {
                if (sheet.Columns[i].FontFormat != sheet.parentWorkbook.fonts[0])
                {
                    cells[(int)i].cellFont = sheet.Columns[i].FontFormat;
                }
                if (sheet.Columns[i].ExtFormat != sheet.parentWorkbook.formats[0])
                {
                    cells[(int)i].extFormat = sheet.Columns[i].ExtFormat;
                }
            }
            //Add new cells
            for (int i = 0; i < CellCount; i++)
            {
                cells.Insert(Index + i, new Cell(sheet, rowIndex, Index + i));
            }
            //Correct the index in other cells
            for (int i = Index + CellCount; i < cells.Count; i++)
            {
                cells[(int)i].ColumnIndex += CellCount;
            }
            recalcMinMax = true;
            sheet.usedRangeStale = true;
        }

        /// <summary>
        /// Delete a number of cells from the row, starting at a specific cell
        /// location.
        /// </summary>
        /// <param name="First">The index of the first cell to be deleted</param>
        /// <param name="Last">The index of the last cell to be deleted.</param>
        /// <remarks>
        /// For example: <c>Row.DeleteCell(0, 2)</c> will delete the first three
        /// cells from the available list in the Row
        /// </remarks>
        public void DeleteCell(int First, int Last)
        {
            CheckProtection();
            // Remove the specified cell records
            for (int i = Last; i >= First; i--)
            {
                cells.RemoveAt(i);
            }
            //Correct the index in other cells
            int dif = Last - First + 1;
            for (int i = First; i < cells.Count; i++)
            {
                cells[(int)i].ColumnIndex -= dif;
            }
            recalcMinMax = true;
            sheet.usedRangeStale = true;
        }

        /// <summary>
        /// The Font used when printing the row. It is used INSTEAD of the
        /// cell's own <see cref="Font"/> property.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Use this to apply bold/italic or underlined fonts to an entire row without
        /// the need to specify the font of every available cell.
        /// </para>
        /// <para>
        /// For example: 
        /// <code>
        /// // Display the first row in bold
        /// Row.Font = new Font("Arial", 8, FontStyle.Bold);
        /// </code>
        /// </para>
        /// </remarks>
        public System.Drawing.Font Font
        {
            get
            {
                return rowFont.Font;
            }
            set
            {
                CheckCellFormatProtection();
                rowFont = sheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(value,rowFont));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].Font = value;
                }
            }
        }

        /// <summary>
        /// Sets the row font with the specified properties.
        /// </summary>
        public void SetFontProperties(string FontName, bool IsBold, bool IsItalic, bool IsUnderline, float Size, int R, int G, int B)
        {
            CheckCellFormatProtection();
            FontStyle fs = 0;
            Color c = Color.FromArgb((int)R, (int)G, (int)B);
            if (IsBold == true)
            {
                fs |= FontStyle.Bold;
            }
            if (IsItalic == true)
            {
                fs |= FontStyle.Italic;
            }
            FontUnderlineStyle fus = FontUnderlineStyle.None;
            if (IsUnderline == true)
            {
                fs |= FontStyle.Underline;
                fus = FontUnderlineStyle.Single;
            }
            rowFont = sheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(FontName, Size, fs, c, FontEscapementType.None, fus, (byte)0));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[(int)i].cellFont = rowFont;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Font"/> <see cref="Color"/> of this row of cells.
        /// </summary>
        /// <remarks>
        /// Use this to change the font color of an entire row without
        /// the need to specify the font of every available cell.
        /// </remarks>
        public System.Drawing.Color FontColor
        {
            get
            {
                return rowFont.FontColor;
            }
            set
            {
                CheckCellFormatProtection();
                rowFont = sheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(rowFont, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].FontColor = value;
                }
            }
        }

        /// <summary>
        /// Sets the <see cref="Font"/> color of the entire row.
        /// </summary>
        /// <param name="r">The red component</param>
        /// <param name="g">The green component.</param>
        /// <param name="b">The blue component.</param>
        /// <remarks>
        /// Use this to change the font color of an entire row without
        /// the need to specify the font of every available cell.
        /// </remarks>
        public void SetFontColorRGB(int r, int g, int b)
        {
            this.FontColor = Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Gets or sets the <see cref="Font"/> color of the row by palette color index.
        /// </summary>
        public ushort FontColorIndex
        {
            get
            {
                return rowFont.GetColorIndex(sheet.parentWorkbook.Colors);
            }
            set
            {
                CheckCellFormatProtection();
                rowFont = sheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(rowFont, (float)value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].FontColorIndex = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Font"/> escapement effect.
        /// </summary>
        public FontEscapementType FontEscapement
        {
            get
            {
                return rowFont.Escapement;
            }
            set
            {
                CheckCellFormatProtection();
                rowFont = sheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(rowFont, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].FontEscapement = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Font"/> underline style.
        /// </summary>
        public FontUnderlineStyle FontUnderline
        {
            get
            {
                return rowFont.Underline;
            }
            set
            {
                CheckCellFormatProtection();
                rowFont = sheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(rowFont, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].FontUnderline = value;
                }
            }
        }

        #region Regular cell formats

        /// <summary>
        /// Returns a <see cref="ExtendedFormat"/> formatting object that is applied to the
        /// entire row. Any extended format properties can be set using the ExtendedFormat's 
        /// properties. Set this property to change the extended format properties applied to the row.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If individual cells need to be  formatted use the method 
        /// outlined in the example below.
        /// </para>
        /// <para>
        /// Corresponds directly to a cell's <see cref="Cell.CellFormat"/> property
        /// but the format is applied to the entire row.
        /// </para>
        /// </remarks>
        /// 
        /// <example>
        /// This example outlines how to change the extended format properies of an entire row.
        /// The example requires the ".NET Data Provider for Bytescout Spreadsheet"
        /// <para>
        /// //Change the extended format of the first row.
        /// ExtendedFormat xf = Worksheet.Rows[0].CellFormat;
        /// //Change the font
        /// xf.Font = new Font("Arial", 8, FontStyle.Underline);
        /// //Change the bottom border color.
        /// xf.BottomBorderColor = Color.White;
        /// //Set the extended format of the row.
        /// Worksheet.Rows[0].CellFormat = xf;
        /// </para>
        /// </example>
        /// 
        public ExtendedFormat CellFormat
        {
            get
            {
                return rowFormat;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Worksheet.Protect"/>
        /// property was set to <see langword="true"/> and the current cell 
        /// was protected from changes.
        /// </summary>
        /// <remarks>
        /// <para><see langword="true"/> means the row can't be changed, 
        /// throws an exception if the worksheet is protected 
        /// and row isn't protected from changes; 
        /// <see langword="false"/> means the row can be changed even 
        /// when the worksheet's protection is set.</para>
        /// <para>By default, this property value is set to 
        /// <see langword="true"/>, but it doesn't affect anything while 
        /// <see cref="Worksheet.Protect"/> is <see langword="false"/>.
        /// </para>
        /// </remarks>
        public bool Locked
        {
            get
            {
                return rowFormat.IsLocked;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value, rowFormat.IsHidden));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].Locked = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Worksheet.Protect"/>
        /// property was set to <see langword="true"/> and the hide formula attribute was
        /// set to <see langword="true"/> in the cell format.
        /// </summary>
        /// <remarks>The hide formula attribute can be set for a locked cell.</remarks>
        public bool HiddenFormula
        {
            get
            {
                return rowFormat.IsHidden;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.IsLocked, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].HiddenFormula = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment attribute of the row.
        /// </summary>
        public AlignmentHorizontal AlignmentHorizontal
        {
            get
            {
                return rowFormat.HorizontalAlignment;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].AlignmentHorizontal = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment attribute of the row.
        /// </summary>
        public AlignmentVertical AlignmentVertical
        {
            get
            {
                return rowFormat.VerticalAlignment;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].AlignmentVertical = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text in the row is wrapped.
        /// </summary>
        public bool Wrap
        {
            get
            {
                return rowFormat.WrapText;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value, rowFormat.ShrinkToFit, rowFormat.MergeCells));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].Wrap = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text in the row is shrink ot fit.
        /// </summary>
        public bool ShrinkToFit
        {
            get
            {
                return rowFormat.ShrinkToFit;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.WrapText, value, rowFormat.MergeCells));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].ShrinkToFit = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the rotation attribute of the row. The valid values are from 0 to 180.
        /// </summary>
        public byte Rotation
        {
            get
            {
                return rowFormat.IndentLevel;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value, rowFormat.TextRotation));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].Rotation = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the indent attribute of the row contents.
        /// </summary>
        public byte Indent
        {
            get
            {
                return rowFormat.TextRotation;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.IndentLevel, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].Indent = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the reading order of the text in the row.
        /// </summary>
        public ReadingOrder TextDirection
        {
            get
            {
                return rowFormat.ReadingOrder;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].TextDirection = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="LineStyle"/> of the left border of the row.
        /// </summary>
        public LineStyle LeftBorderStyle
        {
            get
            {
                return rowFormat.LeftBorderStyle;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value, rowFormat.RightBorderStyle, rowFormat.TopBorderStyle, rowFormat.BottomBorderStyle));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].LeftBorderStyle = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="LineStyle"/> of the right border of the row.
        /// </summary>
        public LineStyle RightBorderStyle
        {
            get
            {
                return rowFormat.RightBorderStyle;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.LeftBorderStyle, value, rowFormat.TopBorderStyle, rowFormat.BottomBorderStyle));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].RightBorderStyle = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="LineStyle"/> of the top border of the row.
        /// </summary>
        public LineStyle TopBorderStyle
        {
            get
            {
                return rowFormat.TopBorderStyle;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.LeftBorderStyle, rowFormat.RightBorderStyle, value, rowFormat.BottomBorderStyle));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].TopBorderStyle = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="LineStyle"/> of the bottom border of the row.
        /// </summary>
        public LineStyle BottomBorderStyle
        {
            get
            {
                return rowFormat.BottomBorderStyle;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.LeftBorderStyle, rowFormat.RightBorderStyle, rowFormat.TopBorderStyle, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].BottomBorderStyle = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the <see cref="LineStyle"/> of the diagonal border of the row.
        /// </summary>
        public LineStyle DiagonalBorderStyle
        {
            get
            {
                return rowFormat.DiagonalBorderStyle;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.DiagonalDown, rowFormat.DiagonalUp, value, rowFormat.DiagonalBorderColor));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].DiagonalBorderStyle = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Color"/> of  the left border of the row.
        /// </summary>
        public Color LeftBorderColor
        {
            get
            {
                return rowFormat.LeftBorderColor;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value, rowFormat.RightBorderColor, rowFormat.TopBorderColor, rowFormat.BottomBorderColor));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].LeftBorderColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Color"/> of the right border of the row.
        /// </summary>
        public Color RightBorderColor
        {
            get
            {
                return rowFormat.RightBorderColor;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.LeftBorderColor, value, rowFormat.TopBorderColor, rowFormat.BottomBorderColor));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].RightBorderColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Color"/> of the top border of the row.
        /// </summary>
        public Color TopBorderColor
        {
            get
            {
                return rowFormat.TopBorderColor;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.LeftBorderColor, rowFormat.RightBorderColor, value, rowFormat.BottomBorderColor));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].TopBorderColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Color"/> of the bottom border of the row.
        /// </summary>
        public Color BottomBorderColor
        {
            get
            {
                return rowFormat.BottomBorderColor;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.LeftBorderColor, rowFormat.RightBorderColor, rowFormat.TopBorderColor, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].BottomBorderColor = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the <see cref="Color"/> of the diagonal border of the row.
        /// </summary>
        public Color DiagonalBorderColor
        {
            get
            {
                return rowFormat.DiagonalBorderColor;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.DiagonalDown, rowFormat.DiagonalUp, rowFormat.DiagonalBorderStyle, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].DiagonalBorderColor = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the bottom right to top left line of the row.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the row contains the bottom right to top left line; 
        /// otherwise, <see langword="false"/>.
        /// </value>
        public bool IsDiagonalDownLine
        {
            get
            {
                return rowFormat.DiagonalDown;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value, rowFormat.DiagonalUp, rowFormat.DiagonalBorderStyle, rowFormat.DiagonalBorderColor));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].IsDiagonalDownLine = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the top right to bottom left line of the row.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the row contains the top right to bottom left line; 
        /// otherwise, <see langword="false"/>.
        /// </value>
        public bool IsDiagonalUpLine
        {
            get
            {
                return rowFormat.DiagonalUp;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.DiagonalDown, value, rowFormat.DiagonalBorderStyle, rowFormat.DiagonalBorderColor));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].IsDiagonalUpLine = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PatternStyle"/> of the background of the row.
        /// </summary>
        public PatternStyle FillPattern
        {
            get
            {
                return rowFormat.PatternStyle;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].FillPattern = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the background <see cref="Color"/> of the row.
        /// </summary>
        public Color FillPatternBackColor
        {
            get
            {
                return rowFormat.PatternBackColor;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, value, rowFormat.PatternForeColor));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].FillPatternBackColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground <see cref="Color"/> of the row.
        /// </summary>
        public Color FillPatternForeColor
        {
            get
            {
                return rowFormat.PatternForeColor;
            }
            set
            {
                CheckCellFormatProtection();
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.PatternBackColor, value));
                for (int i = 0; i < cells.Count; i++)
                {
                    cells[(int)i].FillPatternForeColor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Cell"/> <see cref="T:System.String"/> 
        /// format using  numeric number formats. 
        /// </summary>
        public string NumberFormat
        {
            get
            {
                return sheet.parentWorkbook.objectTable.GetLocaleFormat(rowFormat.FormatIndex);
            }
            set
            {
                CheckCellFormatProtection();
                ushort formatIndex = sheet.parentWorkbook.objectTable.AddCustomLocale(value);
                rowFormat = sheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(rowFormat, rowFormat.FontIndex, formatIndex));
            }
        }

        #endregion

        /// <summary>
        /// Creates a copy of this row object associated with a new worksheet.
        /// </summary>
        /// <param name="Sheet">The worksheet that the copy of this row object
        /// will be associated with.</param>
        /// <returns>The new copy of the Row object.</returns>
        internal Row CloneForSheet(Worksheet Sheet)
        {
            Row r = (Row)this.MemberwiseClone();
            r.sheet = Sheet;
            // Copy the cell records
            CellCollection crClone = new CellCollection();
            for (int i = 0; i < cells.Count; i++)
            {
                Cell cr = cells[(int)i].CloneForSheet(Sheet);
                crClone.Add(cr);
            }
            r.cells = crClone;
            return r;
        }

        /// <summary>
        /// Changes the state of the cells to unallocated.
        /// </summary>
        internal void ClearCells()
        {
            cells.Clear();
        }

        public override string ToString()
        {
            for(int i=0;i<sheet.Rows.rowStore.Count;i++)
                if (this == sheet.Rows[i])
                    return sheet.Name + ":" + i.ToString();
            return sheet.Name + ":unknown";
        }
    }
}
