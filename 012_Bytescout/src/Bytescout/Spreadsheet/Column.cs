using System;
using System.Drawing;

using Bytescout.Spreadsheet.MSODrawing;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// A helper class for working with <c>Worksheet</c> columns and its formatting.
    /// </summary>
    public class Column : Bytescout.Spreadsheet.COM.IColumn, Bytescout.Spreadsheet.COM.IExtFormat, Bytescout.Spreadsheet.COM.IFontFormat
    {
        private int columnindex;
        private Worksheet document;
        internal ushort CellIndex;
        internal ushort ColumnFlags;
        internal ushort XfIndex;
        internal SpreadsheetFont FontFormat;
        internal ExtendedFormat ExtFormat;
        internal CellCollection StyleRecord;
        internal uint RawWidth;

        internal Column(Worksheet worksheet, int index)
        {
            XfIndex = 15;
            document = worksheet;
            FontFormat = worksheet.parentWorkbook.fonts[0];
            ExtFormat = worksheet.parentWorkbook.formats[0];
            RawWidth = worksheet.columnWidthDefault;
            columnindex = index;
        }

        internal Column CloneForWorksheet(Worksheet newWorksheet)
        {
            var clonedColumn = (Column)this.MemberwiseClone();
            clonedColumn.document = newWorksheet;
            return clonedColumn;
        }

        internal int Index
        {
            get { return this.columnindex; }
            set { this.columnindex = value; }
        }

        #region Document protection helpers

        private void DocumentPreventEditing()
        {
            if (document.protectionFlag == 1 && ((ushort)document.protectionOptions & 4) != 4)
                throw new SpreadsheetProtectionException(ErrorMessages.SheetIsProtected);
        }

        private void DocumentPreventDeleting()
        {
            if (document.protectionFlag == 1 && ((ushort)document.protectionOptions & 8) != 8)
                throw new SpreadsheetProtectionException(ErrorMessages.SheetIsProtected);
        }
        #endregion

        #region Column Properties

        internal double WidthInPoints
        {
            get
            {
                return ((RawWidth + MathHelper.Truncate(128d / document.parentWorkbook.defaultColumnWidth)) / 256d *
                    document.parentWorkbook.defaultColumnWidth) * document.parentWorkbook.defaultColumnWidthX / 20d;
            }
        }

        /// <summary>
        /// Get or set the width of this column.
        /// </summary>
        public uint Width
        {
            get { return (uint)MathHelper.Truncate((RawWidth + MathHelper.Truncate(128d / document.parentWorkbook.defaultColumnWidth)) / 256d *
                document.parentWorkbook.defaultColumnWidth); }
            set
            {
                this.WidthInChars = (uint)(MathHelper.Truncate(
                    value / document.parentWorkbook.defaultColumnWidth * 100d + 0.5) / 100d * 256d);
            }
        }

        /// <summary>
        /// Get or set the raw column width in units of 1/256 of a character.
        /// </summary>
        protected uint WidthInChars
        {
            get { return this.RawWidth; }
            set
            {
                DocumentPreventDeleting();

                if (document.Pictures != null)
                {
                    // Pictures spanning this column keep their width; pictures to the right keep their position and width.
                    IndexList affectedpics = new IndexList();
                    IndexList affectedpicnewwidth = new IndexList();
                    IndexList chgleftpic = new IndexList();
                    IndexList chgleftpicleft = new IndexList();
                    IndexList chgleftpicwidth = new IndexList();

                    for (int i = 0; i < document.Pictures.Count; ++i)
                    {
                        if (document.Pictures[i].LeftColumn > columnindex)
                        {
                            if (document.Pictures[i].PlacementType == Placement.MoveAndSize)
                            {
                                chgleftpic.Add(i);
                                chgleftpicleft.Add(document.Pictures[i].Left);
                                chgleftpicwidth.Add(document.Pictures[i].Width);
                            }
                        }

                        if (document.Pictures[i].LeftColumn <= columnindex && document.Pictures[i].RightColumn >= columnindex)
                        {
                            if (document.Pictures[i].PlacementType == Placement.Move
                                || document.Pictures[i].PlacementType == Placement.FreeFloating)
                            {
                                affectedpics.Add(i);
                                affectedpicnewwidth.Add(document.Pictures[i].Width);
                            }
                        }
                    }

                    RawWidth = value;

                    for (int i = 0; i < affectedpics.Count; ++i)
                    {
                        document.Pictures[affectedpics[i]].Width = affectedpicnewwidth[i];
                    }

                    for (int i = 0; i < chgleftpic.Count; ++i)
                    {
                        document.Pictures[chgleftpic[i]].Left = chgleftpicleft[i];
                        document.Pictures[chgleftpic[i]].Width = chgleftpicwidth[i];
                    }

                }
                else
                {
                    RawWidth = value;
                }

                if (RawWidth == document.DefaultColumnWidth) // reset to default width and just unset this attribute
                {
                    ColumnFlags &= unchecked((ushort)~2);
                }
                else
                {
                    ColumnFlags |= 2;
                }
            }
        }

        /// <summary>
        /// Gets the cell of this column in the given row. Rows are added to the worksheet as needed.
        /// </summary>
        public Cell this[int Index]
        {
            get
            {
                if (Index < document.Rows.rowStore.Count)
                    return document.Rows[Index][CellIndex];

                while (Index > document.Rows.rowStore.Count - 1)
                    document.Rows.AppendRows(1);

                if (Index < document.usedRowMin || document.usedRowMin == -1)
                    document.usedRowMin = Index;
                if (Index > document.usedRowMax)
                    document.usedRowMax = Index;

                return document.Rows[Index][CellIndex];
            }
        }

        /// <summary>
        /// Sets the column width to fit the widest non-wrapped cell text in the column.
        /// </summary>
        public void AutoFit()
        {
            DocumentPreventDeleting();
            uint temp1 = GetAutoFitWidth();
            if (temp1 == Width)
                return;
            Width = temp1;
            if (RawWidth != document.columnWidthDefault)
                ColumnFlags |= 2;
        }
        
        private uint GetAutoFitWidth()
        {
            double tempcolwidth = this.Width;
            bool isempty = true;

            if (document.usedRangeStale)
            {
                document.RecalculateUsedRange();
            }

            using (Bitmap fakebitmap = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(fakebitmap))
                {
                    for (int i = document.usedRowMin; i <= document.usedRowMax; ++i)
                    {
                        if (document[i, CellIndex].Wrap == false && document[i, CellIndex].Value != null)
                        {
                            if (isempty)
                            {
                                isempty = false;
                                tempcolwidth = 0;
                            }

                            double temp1 = 0;
                            if (document[i, CellIndex].htmlText != null && document[i, CellIndex].htmlText != "")
                            {
                                StringList runtextlist;
                                FontTable runfonts;
                                RichTextEncoder.ParseRuns(document[i, CellIndex].htmlText, document.parentWorkbook.DefaultFont, out runtextlist, out runfonts);
                                for (int k = 0; k < runtextlist.Count2; ++k)
                                    temp1 += Math.Floor(g.MeasureString(runtextlist[k], runfonts[k].Font).Width);
                            }
                            else
                            {
                                temp1 = Math.Floor(g.MeasureString(document[i, CellIndex].ValueAsExcelDisplays, document[i, CellIndex].Font).Width);
                            }

                            if (temp1 > tempcolwidth) tempcolwidth = temp1;
                        }
                    }
                }
            }

            return (uint)Math.Round(tempcolwidth);
        }
        
        /// <summary>
        /// Gets whether this column has some kind of formatting.
        /// </summary>
        public bool IsFormatted
        {
            get
            {
                if ((FontFormat != document.parentWorkbook.DefaultFont)
                    || (ExtFormat != document.parentWorkbook.formats[0])) return true;
                else return false;
            }
        }
        
        /// <summary>
        /// Gets whether this column has any cells with a value or with formatting within its <c>Worksheet</c>.
        /// </summary>
        public bool IsNotEmptyCells
        {
            get
            {
                if (Index < document.NotEmptyColumnMin || Index > document.NotEmptyColumnMax)
                    return false;

                for (int j = document.NotEmptyRowMin; j <= document.NotEmptyRowMax; ++j)
                {
                    Row row = document.Rows[j];
                    if (Index < row.ColumnMin || Index > row.ColumnMax)
                        continue;

                    if (row[Index].Value != null)
                        return true;

                    if (row[Index].cellFont != document.parentWorkbook.DefaultFont || row[Index].extFormat != document.parentWorkbook.formats[0])
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        #endregion

        #region Font and Number formatting properties

        /// <summary>
        /// Get or set the default font for this column.
        /// </summary>
        /// <remarks>The font is also applied to each existing cell of the column.</remarks>
        public System.Drawing.Font Font
        {
            get { return this.FontFormat.Font; }
            set
            {
                DocumentPreventEditing();

                var tempspreadsheetfont = document.parentWorkbook.fonts.InternFont(new SpreadsheetFont(value,
                    this.FontFormat));
                this.FontFormat = tempspreadsheetfont;

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    if (document.Rows[i].cells.Count > CellIndex)
                        document.Rows[i][CellIndex].Font = value;
                }
            }
        }

        /// <summary>
        /// Sets the default font properties for this column. The last three integer values are red, green and blue color values respectively.
        /// </summary>
        /// <param name="FontName">Font name; must be valid</param>
        /// <param name="IsBold">Indicates if font is bold.</param>
        /// <param name="IsItalic">Indicates if font is italic.</param>
        /// <param name="IsUnderline">Indicates if font is underlined. Underline is a single type of underline, not double.</param>
        /// <param name="Size">Font size in points.</param>
        /// <param name="R">Red color value</param>
        /// <param name="G">Green color value</param>
        /// <param name="B">Blue color value</param>
        public void SetFontProperties(string FontName, bool IsBold, bool IsItalic, bool IsUnderline, float Size, int R, int G, int B)
        {
                DocumentPreventEditing();

                Color tempcolor = Color.FromArgb(R, G, B);
                FontStyle tempfontstyle = FontStyle.Regular;
                if (IsBold)
                {
                    tempfontstyle |= FontStyle.Bold;
                }
                if (IsItalic)
                {
                    tempfontstyle |= FontStyle.Italic;
                }
                Constants.FontUnderlineStyle tempfontunderlinestyle = Constants.FontUnderlineStyle.None;
                if (IsUnderline)
                {
                    tempfontstyle |= FontStyle.Underline;
                    tempfontunderlinestyle = Constants.FontUnderlineStyle.Single;
                }
                this.FontFormat = document.parentWorkbook.fonts.InternFont(new SpreadsheetFont(FontName, Size,
                    tempfontstyle, tempcolor, Constants.FontEscapementType.None, tempfontunderlinestyle, 0));

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    if (document.Rows[i].cells.Count > CellIndex)
                        document.Rows[i][CellIndex].cellFont = this.FontFormat;
                }

        }

        /// <summary>
        /// Get or set the font color for this column.
        /// </summary>
        public System.Drawing.Color FontColor
        {
            get { return this.FontFormat.FontColor; }
            set
            {
                DocumentPreventEditing();

                var tempspreadsheetfont = document.parentWorkbook.fonts.InternFont(new SpreadsheetFont(FontFormat, value));
                this.FontFormat = tempspreadsheetfont;

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].FontColor = value;
                }

            }
        }

        /// <summary>
        /// Sets the font color of this column. Use this method when you don't want to use the .NET Framework Color class.
        /// </summary>
        /// <param name="r">Red color value.</param>
        /// <param name="g">Green color value.</param>
        /// <param name="b">Blue color value.</param>
        public void SetFontColorRGB(int r, int g, int b)
        {
            FontColor = Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Get or set the font color of this column as an index into the workbook palette.
        /// </summary>
        public ushort FontColorIndex
        {
            get { return this.FontFormat.GetColorIndex(document.parentWorkbook.Colors); }
            set
            {
                DocumentPreventEditing();

                this.FontFormat = document.parentWorkbook.fonts.InternFont(new SpreadsheetFont(FontFormat, value));

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].FontColorIndex = value;
                }

            }
        }

        /// <summary>
        /// Get or set the font escapement (superscript / subscript) type for this column.
        /// </summary>
        public Constants.FontEscapementType FontEscapement
        {
            get { return this.FontFormat.Escapement; }
            set
            {
                DocumentPreventEditing();

                this.FontFormat = document.parentWorkbook.fonts.InternFont(new SpreadsheetFont(FontFormat, value));
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].FontEscapement = value;
                }

            }
        }

        /// <summary>
        /// Get or set the font's underline style for this column.
        /// </summary>
        public Constants.FontUnderlineStyle FontUnderline
        {
            get { return this.FontFormat.Underline; }
            set
            {
                DocumentPreventEditing();

                this.FontFormat = document.parentWorkbook.fonts.InternFont(new SpreadsheetFont(FontFormat, value));
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].FontUnderline = value;
                }
            }
        }

        /// <summary>
        /// Get or set the cell format for this column.
        /// </summary>
        public ExtendedFormat CellFormat
        {
            get { return this.ExtFormat; }
            set
            {
                DocumentPreventEditing();

                this.ExtFormat = document.parentWorkbook.formats.GetOrAdd(value);
            }
        }

        /// <summary>
        /// Get or set whether cells this column are locked.
        /// </summary>
        public bool Locked
        {
            get { return ExtFormat.IsLocked; }
            set
            {
                DocumentPreventEditing();
                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat, value, ExtFormat.IsHidden));
                ExtFormat = tempxf;

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].Locked = value;
                }

            }
        }

        /// <summary>
        /// Get or set whether the cell contents (formulas) of this column are hidden.
        /// </summary>
        public bool HiddenFormula
        {
            get { return ExtFormat.IsHidden; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat, ExtFormat.IsLocked, value));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].HiddenFormula = value;
                }
            }
        }

        /// <summary>
        /// Get or set the horizontal alignment of the cell contents for this column.
        /// </summary>
        public Constants.AlignmentHorizontal AlignmentHorizontal
        {
            get { return ExtFormat.HorizontalAlignment; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].AlignmentHorizontal = value;
                }
            }
        }

        /// <summary>
        /// Get or set the vertical alignment of the cell contents for this column.
        /// </summary>
        public Constants.AlignmentVertical AlignmentVertical
        {
            get { return ExtFormat.VerticalAlignment; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].AlignmentVertical = value;
                }
            }
        }

        /// <summary>
        /// Get or set whether cell contents are wrapped for this column.
        /// </summary>
        public bool Wrap
        {
            get { return ExtFormat.WrapText; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value, ExtFormat.ShrinkToFit, ExtFormat.MergeCells));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].Wrap = value;
                }

            }
        }

        /// <summary>
        /// Get or set whether cell contents are shrunk to fit within the cell for this column.
        /// </summary>
        public bool ShrinkToFit
        {
            get { return ExtFormat.ShrinkToFit; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.WrapText, value, ExtFormat.MergeCells));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].ShrinkToFit = value;
                }

            }
        }

        /// <summary>
        /// Get or set the rotation of cell contents for this column.
        /// </summary>
        public byte Rotation
        {
            get { return ExtFormat.IndentLevel; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value, ExtFormat.TextRotation));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].Rotation = value;
                }

            }
        }

        /// <summary>
        /// Get or set the indent of cell contents for this column.
        /// </summary>
        public byte Indent
        {
            get { return ExtFormat.TextRotation; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.IndentLevel, value));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].Indent = value;
                }

            }
        }

        /// <summary>
        /// Get or set the reading order from left to right or right to left of a cell for this column.
        /// </summary>
        public Constants.ReadingOrder TextDirection
        {
            get { return ExtFormat.ReadingOrder; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].TextDirection = value;
                }

            }
        }

        /// <summary>
        /// Get or set the left border style for this column.
        /// </summary>
        public Constants.LineStyle LeftBorderStyle
        {
            get { return ExtFormat.LeftBorderStyle; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value, ExtFormat.RightBorderStyle, ExtFormat.TopBorderStyle, ExtFormat.BottomBorderStyle));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].LeftBorderStyle = value;
                }

            }
        }

        /// <summary>
        /// Get or set the right border style for this column.
        /// </summary>
        public Constants.LineStyle RightBorderStyle
        {
            get { return ExtFormat.RightBorderStyle; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.LeftBorderStyle, value, ExtFormat.TopBorderStyle, ExtFormat.BottomBorderStyle));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].RightBorderStyle = value;
                }

            }
        }

        /// <summary>
        /// Get or set the top border style for this column.
        /// </summary>
        public Constants.LineStyle TopBorderStyle
        {
            get { return ExtFormat.TopBorderStyle; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.LeftBorderStyle, ExtFormat.RightBorderStyle, value, ExtFormat.BottomBorderStyle));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].TopBorderStyle = value;
                }

            }
        }

        /// <summary>
        /// Get or set the bottom border style for this column.
        /// </summary>
        public Constants.LineStyle BottomBorderStyle
        {
            get { return ExtFormat.BottomBorderStyle; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat, ExtFormat.LeftBorderStyle,
                    ExtFormat.RightBorderStyle, ExtFormat.TopBorderStyle, value));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].BottomBorderStyle = value;
                }

            }
        }

        /// <summary>
        /// Get or set the diagonal border style for this column.
        /// </summary>
        public Constants.LineStyle DiagonalBorderStyle
        {
            get { return ExtFormat.DiagonalBorderStyle; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.DiagonalDown, ExtFormat.DiagonalUp, value, ExtFormat.DiagonalBorderColor));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].DiagonalBorderStyle = value;
                }

            }
        }

        /// <summary>
        /// Get or set the left border color for this column.
        /// </summary>
        public System.Drawing.Color LeftBorderColor
        {
            get { return ExtFormat.LeftBorderColor; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value, ExtFormat.RightBorderColor, ExtFormat.TopBorderColor, ExtFormat.BottomBorderColor));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].LeftBorderColor = value;
                }

            }
        }

        /// <summary>
        /// Get or set the right border color for this column.
        /// </summary>
        public System.Drawing.Color RightBorderColor
        {
            get { return ExtFormat.RightBorderColor; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.LeftBorderColor, value, ExtFormat.TopBorderColor, ExtFormat.BottomBorderColor));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].RightBorderColor = value;
                }

            }
        }

        /// <summary>
        /// Get or set the top border color for this column.
        /// </summary>
        public System.Drawing.Color TopBorderColor
        {
            get { return ExtFormat.TopBorderColor; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.LeftBorderColor, ExtFormat.RightBorderColor, value, ExtFormat.BottomBorderColor));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].TopBorderColor = value;
                }

            }
        }

        /// <summary>
        /// Get or set the bottom border color for this column.
        /// </summary>
        public System.Drawing.Color BottomBorderColor
        {
            get { return ExtFormat.BottomBorderColor; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.LeftBorderColor, ExtFormat.RightBorderColor, ExtFormat.TopBorderColor, value));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].BottomBorderColor = value;
                }

            }
        }

        /// <summary>
        /// Get or set the diagonal border color for this column.
        /// </summary>
        public System.Drawing.Color DiagonalBorderColor
        {
            get { return ExtFormat.DiagonalBorderColor; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.DiagonalDown, ExtFormat.DiagonalUp, ExtFormat.DiagonalBorderStyle, value));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].DiagonalBorderColor = value;
                }

            }
        }

        /// <summary>
        /// Get or set whether there is a diagonal border in the down direction for this column.
        /// </summary>
        public bool IsDiagonalDownLine
        {
            get { return ExtFormat.DiagonalDown; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value, ExtFormat.DiagonalUp, ExtFormat.DiagonalBorderStyle, ExtFormat.DiagonalBorderColor));
                ExtFormat = tempxf;
                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].IsDiagonalDownLine = value;
                }

            }
        }

        /// <summary>
        /// Get or set whether there is a diagonal border in the up direction for this column.
        /// </summary>
        public bool IsDiagonalUpLine
        {
            get { return ExtFormat.DiagonalUp; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.DiagonalDown, value, ExtFormat.DiagonalBorderStyle, ExtFormat.DiagonalBorderColor));
                ExtFormat = tempxf;

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].IsDiagonalUpLine = value;
                }

            }
        }

        /// <summary>
        /// Get or set the fill pattern type for this column.
        /// </summary>
        public Constants.PatternStyle FillPattern
        {
            get { return ExtFormat.PatternStyle; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value));
                ExtFormat = tempxf;

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].FillPattern = value;
                }

            }
        }

        /// <summary>
        /// Get or set the fill background pattern color for this column.
        /// </summary>
        public System.Drawing.Color FillPatternBackColor
        {
            get { return ExtFormat.PatternBackColor; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    value, ExtFormat.PatternForeColor));
                ExtFormat = tempxf;

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].FillPatternBackColor = value;
                }

            }
        }

        /// <summary>
        /// Get or set the fill foreground pattern color for this column.
        /// </summary>
        public System.Drawing.Color FillPatternForeColor
        {
            get { return ExtFormat.PatternForeColor; }
            set
            {
                DocumentPreventEditing();

                var tempxf = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.PatternBackColor, value));
                ExtFormat = tempxf;

                for (int i = 0; i < document.Rows.rowStore.Count; ++i)
                {
                    document.Rows[i][CellIndex].FillPatternForeColor = value;
                }

            }
        }

        /// <summary>
        /// Get or set the number format for this column.
        /// </summary>
        public string NumberFormat
        {
            get { return document.parentWorkbook.objectTable.GetLocaleFormat(ExtFormat.FormatIndex); }
            set
            {
                DocumentPreventEditing();

                ushort tempnumid = document.parentWorkbook.objectTable.AddCustomLocale(value);

                ExtFormat = document.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(ExtFormat,
                    ExtFormat.FontIndex, tempnumid));
            }
        }
        #endregion

        #region Miscellaneous Properties

        /// <summary>
        /// Get or set whether this column is hidden.
        /// </summary>
        public bool Hidden
        {
            get { return (ColumnFlags & 1) == 1; }
            set
            {
                DocumentPreventDeleting();

                if (value == true)
                {
                    ColumnFlags |= 3;
                }
                else
                {
                    if (RawWidth == document.DefaultColumnWidth)
                        ColumnFlags &= unchecked((ushort)~3);
                    else
                        ColumnFlags &= unchecked((ushort)~1);
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the worksheet name followed by the position of this column in the worksheet.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            for (int i = 0; i < document.Columns.columnList.Count; ++i)
            {
                Column tempcol = document.Columns[i];
                if (this == tempcol)
                    return document.Name + "!" + i.ToString();
            }
            return document.Name + "!" + "?";
        }
    }
}
