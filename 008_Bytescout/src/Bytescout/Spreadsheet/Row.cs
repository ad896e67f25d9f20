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
        internal ushort dxc;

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
        internal ushort dxd = 256;

        /// <summary>
        /// Default row height.
        /// </summary>
        internal ushort dxe = 15;

        /// <summary>
        /// The font used for the blank rows.
        /// </summary>
        internal SpreadsheetFont dxf;

        /// <summary>
        /// Extended format information for the blank rows.
        /// </summary>
        internal ExtendedFormat dxg;
        
#region Cells

        /// <summary>
        /// Actual cell tree.
        /// </summary>
        internal mf dxh = new mf();

        /// <summary>
        /// String cell values list.
        /// </summary>
        internal mf dxi;

#endregion

        /// <summary>
        /// Height of the row in twips (1/20 of a point).
        /// </summary>
        internal uint dxj;

        /// <summary>
        /// Create a new row on a specific sheet.
        /// </summary>
        internal Row(Worksheet Sheet, int Index)
        {
            sheet = Sheet;
            dxf = Sheet.eeo.ebn[0];
            dxg = Sheet.eeo.ebo[0];
            dxj = Sheet.eep;
            rowIndex = Index;
        }

        /// <summary>
        /// Current row index of the row in the spreadsheet.
        /// </summary>
        internal int arpl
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
            if (sheet.edu == (ushort)1 && (ushort)((ushort)sheet.edw & 4) != 4)
            {
                throw new SpreadsheetProtectionException(jf.jqx);
            }
        }

        /// <summary>
        /// Check if the sheet protected for formatting rows
        /// </summary>
        private void CheckRowFormatProtection()
        {
            if (sheet.edu == (ushort)1 && (ushort)((ushort)sheet.edw & 16) != 16)
            {
                throw new SpreadsheetProtectionException(jf.jqx);
            }
        }

        /// <summary>
        /// Check if the sheet protected
        /// </summary>
        private void CheckProtection()
        {
            if (sheet.edu == (ushort)1)
            {
                throw new SpreadsheetProtectionException(jf.jqx);
            }
        }

        /// <summary>
        /// Gets ot sets the row height in points.
        /// </summary>
        public uint Height
        {
            get
            {
                return (uint)(Math.Ceiling(dxj / (double)sheet.eeo.ebw));
            }
            set
            {
                CheckRowFormatProtection();

                uint r;
                int diff;

                r = value - Height;
                diff = (int)r;
                dxj = (uint)(value * sheet.eeo.ebw);
                dxd |= 64;
                for (int i = 0; i < sheet.Pictures.Count; i++)
                {
                    
                    if ((this.dxc < sheet.Pictures[i].TopRow) && (sheet.Pictures[i].PlacementType == Placement.FreeFloating))
                    {
                        sheet.Pictures[i].Top -= diff;
                    }
                    else if (this.dxc < sheet.Pictures[i].aroy)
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
        internal double arpm
        {
            get
            {
                return dxj / (double)20;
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
                return dxj == sheet.eep;
            }
            set
            {
                CheckRowFormatProtection();

                if (value)
                {
                    Height = (uint)(Math.Ceiling(sheet.eep / (double)sheet.eeo.ebw));
                    dxd &= 65471;
                }
            }
        }

        /// <summary>
        /// Returns a flag that specifies whether the cell's font or extended
        /// format properties have been set.
        /// </summary>
        internal bool arpn
        {
            get
            {
                return (dxf != sheet.eeo.ebn[0] || dxg != sheet.eeo.ebo[0]);
            }
        }
        
        /// <summary>
        /// Gets or sets a flag that specifies whether or not this row is hidden in the spreadsheet.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return (dxd & 32) == 32;
            }
            set
            {
                CheckRowFormatProtection();

                if (value)
                {
                    dxd |= (ushort)32 ;
                }
                else
                {
                    dxd &= 65503;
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

            if (r <= sheet.eep)
            {
                dxj = sheet.eep;
            }
            else
            {
                dxj = r;
            }
            dxd &= 65471;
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

                            if (sheet[this.dxc, i].det != null && sheet[this.dxc, i].det != "")
                            {
                                my CellRichText;
                                hs CellFormats;

                                hv.iwq(sheet[this.dxc, i].det, sheet.eeo.DefaultFont, out CellRichText, out CellFormats);

                                if (this.dxh[i].Wrap)
                                {
                                    int tmpWidhtforMultiRich = widht;
                                    double tmph = 0;
                                    int tmpj = 0;
                                    int tmpw = -1;
                                    int tmpt = -1;
                                    int t = 0;

                                    while (t < CellRichText.asbd)
                                    {
                                        if (tmpj + k > CellRichText[t].Length)
                                        {
                                            if (t == CellRichText.asbd - 1)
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
                                    for (int w = 0; w < CellFormats.arwo; w++)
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
                                s = this.dxh[i].ValueAsExcelDisplays;
                                int l = 0;
                                SizeF cszie = g.MeasureString(s, this.dxh[i].Font);

                                if (cszie.Width > widht && this.dxh[i].Wrap)
                                {
                                    while (s.Length > 0)
                                    {
                                        if (k > s.Length)
                                        {
                                            l++;
                                            break;
                                        }

                                        part = s.Substring(0, k);
                                        p = (int)g.MeasureString(part, this.dxh[i].Font).Width;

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

            return (uint)rez * (uint)sheet.eeo.ebw;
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
                if (Index < 0 || Index > dxh.arzr - 1)
                {
                    while (Index > dxh.arzr - 1)
                    {
                        AddBlankCell();
                    }
                    recalcMinMax = true;
                    sheet.eeh = true;
                }
                return dxh[Index];
            }
        }

        /// <summary>
        /// Set cell
        /// </summary>
        /// <param name="Index"></param>
        /// <param name="cell"></param>
        internal void dxs(int Index, Cell cell)
        {
            if (Index < 0 || Index > dxh.arzr - 1)
            {
                while (Index > dxh.arzr)
                {
                    AddBlankCell();
                }
                dxh.kio(cell);
                recalcMinMax = true;
                sheet.eeh = true;
            }
            else
            {
                dxh[Index] = cell;
                recalcMinMax = true;
                sheet.eeh = true;
            }
        }

        /// <summary>
        /// Create additional blank cells with row and column formatting information
        /// when required
        /// </summary>
        private void AddBlankCell()
        {
            dxh.kio(new Cell(sheet, rowIndex, dxh.arzr));

            // Check the column formatting
            if (sheet.Columns.dnw.asaa >= dxh.arzr)
            {
                if (sheet.Columns[dxh.arzr - 1].dni != sheet.eeo.ebn[0]) dxh[dxh.arzr - 1].dfb = sheet.Columns[dxh.arzr - 1].dni;
                if (sheet.Columns[dxh.arzr - 1].dnj != sheet.eeo.ebo[0]) dxh[dxh.arzr - 1].dfc = sheet.Columns[dxh.arzr - 1].dnj;
            }
            dxh[dxh.arzr - 1].dfb = dxf;
            dxh[dxh.arzr - 1].dfc = dxg;
        }

        /// <summary>
        /// Calculate min and max.
        /// </summary>
        private void CalculateMinMax()
        {
            max = -1;
            min = -1;

            for (int i = 0; i < dxh.arzr; i++)
            {

                if ((dxh[i].Value != null) || (dxh[i].dfb != sheet.eeo.DefaultFont) || (dxh[i].dfc != sheet.eeo.ebo[0]))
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
                if ((dxf != sheet.eeo.DefaultFont) || (dxg != sheet.eeo.ebo[0]))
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
            for (int i = Index; i < sheet.Columns.dnw.asaa; i++)
            {
                if (sheet.Columns[i].dni != sheet.eeo.ebn[0])
                {
                    dxh[(int)i].dfb = sheet.Columns[i].dni;
                }
                if (sheet.Columns[i].dnj != sheet.eeo.ebo[0])
                {
                    dxh[(int)i].dfc = sheet.Columns[i].dnj;
                }
            }
            //Add new cells
            for (int i = 0; i < CellCount; i++)
            {
                dxh.kit(Index, new Cell(sheet, rowIndex, Index));
            }
            //Correct the index in other cells
            for (int i = Index + CellCount; i < dxh.arzr; i++)
            {
                dxh[(int)i].arlx += CellCount;
            }
            recalcMinMax = true;
            sheet.eeh = true;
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
                dxh.kiv(i);
            }
            //Correct the index in other cells
            int dif = Last - First + 1;
            for (int i = First; i < dxh.arzr; i++)
            {
                dxh[(int)i].arlx -= dif;
            }
            recalcMinMax = true;
            sheet.eeh = true;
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
                return dxf.Font;
            }
            set
            {
                CheckCellFormatProtection();
                dxf = sheet.eeo.ebn.oqi(new SpreadsheetFont(value,dxf));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].Font = value;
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
            dxf = sheet.eeo.ebn.oqi(new SpreadsheetFont(FontName, Size, fs, c, FontEscapementType.None, fus, (byte)0));
            for (int i = 0; i < dxh.arzr; i++)
            {
                dxh[(int)i].dfb = dxf;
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
                return dxf.FontColor;
            }
            set
            {
                CheckCellFormatProtection();
                dxf = sheet.eeo.ebn.oqi(new SpreadsheetFont(dxf, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].FontColor = value;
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
                return dxf.eab(sheet.eeo.Colors);
            }
            set
            {
                CheckCellFormatProtection();
                dxf = sheet.eeo.ebn.oqi(new SpreadsheetFont(dxf, (float)value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].FontColorIndex = value;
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
                return dxf.Escapement;
            }
            set
            {
                CheckCellFormatProtection();
                dxf = sheet.eeo.ebn.oqi(new SpreadsheetFont(dxf, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].FontEscapement = value;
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
                return dxf.Underline;
            }
            set
            {
                CheckCellFormatProtection();
                dxf = sheet.eeo.ebn.oqi(new SpreadsheetFont(dxf, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].FontUnderline = value;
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
                return dxg;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(value);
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
                return dxg.arnu;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value, dxg.arnv));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].Locked = value;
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
                return dxg.arnv;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arnu, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].HiddenFormula = value;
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
                return dxg.arny;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].AlignmentHorizontal = value;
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
                return dxg.arnz;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].AlignmentVertical = value;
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
                return dxg.aroa;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value, dxg.arod, dxg.aroe));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].Wrap = value;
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
                return dxg.arod;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.aroa, value, dxg.aroe));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].ShrinkToFit = value;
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
                return dxg.arob;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value, dxg.aroc));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].Rotation = value;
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
                return dxg.aroc;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arob, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].Indent = value;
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
                return dxg.arof;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].TextDirection = value;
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
                return dxg.arog;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value, dxg.aroh, dxg.aroi, dxg.aroj));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].LeftBorderStyle = value;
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
                return dxg.aroh;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arog, value, dxg.aroi, dxg.aroj));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].RightBorderStyle = value;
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
                return dxg.aroi;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arog, dxg.aroh, value, dxg.aroj));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].TopBorderStyle = value;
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
                return dxg.aroj;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arog, dxg.aroh, dxg.aroi, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].BottomBorderStyle = value;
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
                return dxg.aror;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arok, dxg.arol, value, dxg.aroq));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].DiagonalBorderStyle = value;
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
                return dxg.arom;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value, dxg.aron, dxg.aroo, dxg.arop));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].LeftBorderColor = value;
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
                return dxg.aron;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arom, value, dxg.aroo, dxg.arop));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].RightBorderColor = value;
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
                return dxg.aroo;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arom, dxg.aron, value, dxg.arop));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].TopBorderColor = value;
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
                return dxg.arop;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arom, dxg.aron, dxg.aroo, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].BottomBorderColor = value;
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
                return dxg.aroq;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arok, dxg.arol, dxg.aror, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].DiagonalBorderColor = value;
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
                return dxg.arok;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value, dxg.arol, dxg.aror, dxg.aroq));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].IsDiagonalDownLine = value;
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
                return dxg.arol;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arok, value, dxg.aror, dxg.aroq));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].IsDiagonalUpLine = value;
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
                return dxg.aros;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].FillPattern = value;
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
                return dxg.arou;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, value, dxg.arot));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].FillPatternBackColor = value;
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
                return dxg.arot;
            }
            set
            {
                CheckCellFormatProtection();
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arou, value));
                for (int i = 0; i < dxh.arzr; i++)
                {
                    dxh[(int)i].FillPatternForeColor = value;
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
                return sheet.eeo.ebp.ldu(dxg.arnt);
            }
            set
            {
                CheckCellFormatProtection();
                ushort formatIndex = sheet.eeo.ebp.ldt(value);
                dxg = sheet.eeo.ebo.kll(new ExtendedFormat(dxg, dxg.arns, formatIndex));
            }
        }

        #endregion

        /// <summary>
        /// Creates a copy of this row object associated with a new worksheet.
        /// </summary>
        /// <param name="Sheet">The worksheet that the copy of this row object
        /// will be associated with.</param>
        /// <returns>The new copy of the Row object.</returns>
        internal Row dxv(Worksheet Sheet)
        {
            Row r = (Row)this.MemberwiseClone();
            r.sheet = Sheet;
            // Copy the cell records
            mf crClone = new mf();
            for (int i = 0; i < dxh.arzr; i++)
            {
                Cell cr = dxh[(int)i].dfy(Sheet);
                crClone.kio(cr);
            }
            r.dxh = crClone;
            return r;
        }

        /// <summary>
        /// Changes the state of the cells to unallocated.
        /// </summary>
        internal void dxw()
        {
            dxh.kiw();
        }

        public override string ToString()
        {
            for(int i=0;i<sheet.Rows.dxz.asav;i++)
                if (this == sheet.Rows[i])
                    return sheet.Name + ":" + i.ToString();
            return sheet.Name + ":unknown";
        }
    }
}
