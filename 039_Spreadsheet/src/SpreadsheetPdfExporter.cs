/*
 * Renders one or more worksheets of a single workbook into a PDF written to a caller-supplied
 * stream, one sheet per page. ExportToPdf temporarily sets up the workbook's style font lists and
 * registers matching Windows TrueType files with asz. For each sheet it then makes multi-line
 * cells wrap, picks a page size, starts a page and adds the table built by CreatePdfTable.
 * CreatePdfTable turns every cell up to the last non-empty row and column into a bfc carrying
 * text, alignment, background, borders and spans, using the small mapping helpers below, and
 * places pictures on the document at absolute positions. The temporary font lists live on the
 * workbook and are always torn down in the finally block when this call created them.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.Constants;


/// <summary>
/// Holds no state of its own; each ExportToPdf call builds its own document, writer and per-table
/// font cache.
/// </summary>
internal class SpreadsheetPdfExporter {

    /// <summary>
    /// Expects a non-empty array whose sheets share the first sheet's workbook, which is used for
    /// fonts, the footer and usage tracking. A null or empty password skips encryption. When
    /// autoSizeContent is true, the page can grow beyond the configured paper to fit the content.
    /// </summary>
    public static void ExportToPdf(Worksheet[] worksheetsToPrint, Stream output, bool autoSizeContent, string password) {
        // An empty array throws here, before any try block, so that failure is not wrapped in the
        // "Failed to save" exception below.
        Workbook wb = worksheetsToPrint[0].parentWorkbook;

        // try to register workbook fonts
        bool registerWorkbookFonts = false;
        // The lists are created only when both are missing, and the flag makes the finally block
        // remove them again. If only styleFonts is null, the loop below throws and the catch
        // silently skips system font registration.
        if (wb.styleFonts == null && wb.styleTable == null) {
            wb.styleFonts = new FontList();
            wb.styleTable = new FormatTable();
            wb.RemapStyleIndices(wb.styleFonts, wb.styleTable);
            registerWorkbookFonts = true;   // font manager will be disposed in "finally" block
        }
        // register system fonts (workbook fonts have a higher priority here)
        try {
            // The fonts folder is taken as the parent of the system directory plus "Fonts". The
            // registry key's values map a face name with " (TrueType)" appended to a file name
            // relative to that folder.
            DirectoryInfo windir = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System));
            var fontsPath = Path.Combine(windir.FullName, "Fonts");
            // OpenSubKey returns null when the key is absent, so the first GetValue throws and the
            // catch ends registration without failing the export.
            var fontsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts");
            // Makes one registry lookup per style font. Faces with no TrueType entry get null from
            // GetValue and are skipped, and a file is registered again for every style font that
            // shares its face.
            for (int i = 0; i < wb.styleFonts.auvq; i++) {
                var fontName = wb.styleFonts[i].FontName + " (TrueType)";
                var fontFile = (string)fontsKey.GetValue(fontName);
                if (!string.IsNullOrEmpty(fontFile)) {
                    var fontPath = Path.Combine(fontsPath, fontFile);
                    asz.Register(fontPath);
                }
            }
        } catch (Exception) {
            // ignore system font registration errors
        }

        // The inner catch wraps build failures; the outer finally still runs after that rethrow,
        // so the temporary font lists are removed on success and on failure.
        try {
            try {
                ast pdfDocument = new ast();
                pdfDocument.AddProducer();

                // The writer is bound to pdfDocument and the output stream before the document is
                // opened, and the footer handler set just below is then called by it at the end of
                // each page.
                bgr pdfWriter = bgr.GetInstance(pdfDocument, output);

                pdfWriter.aqos = false;
                // Footer
                pdfWriter.arvh = new PageNumberFooter(wb.ahcg);

                // Initialize encryption
                if (!string.IsNullOrEmpty(password)) {
                    // Encoding.ASCII turns every non-ASCII character into '?', so passwords that
                    // differ only in such characters yield the same bytes. The same bytes are
                    // passed as both password arguments.
                    byte[] passwdData = Encoding.ASCII.GetBytes(password);
                    pdfWriter.SetEncryption(passwdData, passwdData, 3900, 2);
                }
                
                // Each sheet goes through the same order of steps: fix wrap heights, compute the
                // size, set size and margins, start the page, then add its table.
                for (int k = 0; k < worksheetsToPrint.Length; k++) {
                    var worksheet = worksheetsToPrint[k];

                    // These are inclusive zero-based bounds. A value of -1 on an empty sheet makes
                    // the loops below run zero times.
                    int notEmptyColMax = worksheet.NotEmptyColumnMax;
                    int notEmptyRowMax = worksheet.NotEmptyRowMax;

                    // walk rows and adjust heights for "wrap" cells with "CR LF" breaks in the text
                    for (int r = 0; r <= notEmptyRowMax; r++) {
                        bool rowAdjusted = false;
                        for (int c = 0; c <= notEmptyColMax; c++) {
                            var cell = worksheet[r, c];
                            // Only cells whose displayed text contains a line feed matter. Such a
                            // cell is skipped only when it is already wrapped, merged and its
                            // merged range ends on this row; every other one is forced to wrap and
                            // marks the row. MergedWith is read only for wrapped merged cells
                            // because the || short-circuits.
                            var cellText = cell.ValueAsExcelDisplays;
                            // if value has CR LF in it
                            if (cellText.IndexOf('\n') > -1) {
                                // "wrap" cell
                                if ((!cell.Wrap || !cell.Merged) || (cell.MergedWith.BottomRowIndex != r)) {
                                    if (!cell.Wrap)
                                        cell.Wrap = true;
                                    rowAdjusted = true;
                                }
                            }
                        }
                        // AutoFit runs at most once per row, after all columns are checked. It
                        // must happen before the sizing code and CreatePdfTable, which read
                        // HeightInPoints.
                        if (rowAdjusted)
                            worksheet.Rows[r].AutoFit();
                    }


                    aub paperSize;
                    if (autoSizeContent) {
                        // better content size calculation
                        float desiredWidth = (float)(worksheet.PageSetup.LeftMargin + worksheet.PageSetup.RightMargin);
                        for (int c = 0; c <= notEmptyColMax; c++) {
                            desiredWidth += (float)worksheet.Columns[c].WidthInPoints * 1.1f;
                        }
                        // Rows use a 1.05 factor. For example, margins of 20 and 20 with three
                        // 15-point rows give 40 + 47.25 = 87.25.
                        float desiredHeight = (float)(worksheet.PageSetup.TopMargin + worksheet.PageSetup.BottomMargin);
                        for (int r = 0; r <= notEmptyRowMax; r++) {
                            desiredHeight += (float)worksheet.Rows[r].HeightInPoints * 1.05f;
                        }
                        // Each component of the result is the larger of the desired value and the
                        // matching component of the configured paper size, rotated for landscape.
                        // A small sheet keeps its normal page, and only an overflowing dimension
                        // grows.
                        aub autoSize = ConvertPaperSize(worksheet.PageSetup.PaperSize, worksheet.PageSetup.Orientation == PageOrientation.Landscape);
                        paperSize = new aub(Math.Max(desiredWidth, autoSize.aqtp), Math.Max(desiredHeight, autoSize.aqtq));
                    } else {
                        // Here the size comes only from PageSetup; column widths and row heights
                        // are not consulted.
                        paperSize = ConvertPaperSize(worksheet.PageSetup.PaperSize, worksheet.PageSetup.Orientation == PageOrientation.Landscape);
                        if (worksheet.PageSetup.Orientation == PageOrientation.Landscape)
                            paperSize = new aub(paperSize.aqtp, paperSize.aqtq);
                    }

                    // Size and margins are set anew for every sheet, before Open or NewPage is
                    // called for that sheet.
                    pdfDocument.SetPageSize(paperSize);
                    pdfDocument.SetMargins(
                        (float)worksheet.PageSetup.LeftMargin,
                        (float)worksheet.PageSetup.RightMargin,
                        (float)worksheet.PageSetup.TopMargin,
                        (float)worksheet.PageSetup.BottomMargin
                    );

                    // Open is called inside the loop so that the first sheet's size and margins
                    // are already set. Later sheets each start with NewPage.
                    if (k == 0)
                        pdfDocument.Open();
                    else
                        pdfDocument.NewPage();

                    // CreatePdfTable adds the sheet's pictures to the document while building, so
                    // they are added before the table itself.
                    pdfDocument.Add(
                        CreatePdfTable(pdfDocument, worksheet)
                    );
                }

                // Called once after all sheets are built, with the number of sheets exported.
                wb.ahcg.atkq.TrackUsage(worksheetsToPrint.Length);
                wb.ahcg.atkq.SleepFor(0);

                // The document is closed before the writer. Both calls happen only when nothing
                // threw; on failure neither is closed.
                pdfDocument.Close();
                pdfWriter.Close();

            } catch (Exception ex) {
                // Any failure from the build, including from CreatePdfTable, becomes a plain
                // Exception with the cause kept as InnerException.
                throw new Exception("Failed to save Worksheet as PDF file.", ex);
            }
        } finally {
            // Dispose workbook fonts
            if (registerWorkbookFonts) {
                // Runs only when this call created the lists; lists the workbook already had are
                // left untouched.
                wb.styleFonts.alhu();
                wb.styleFonts = null;
                wb.styleTable.Clear();
                wb.styleTable = null;
            }
        }
    }

    /// <summary>
    /// Builds one table column per worksheet column up to NotEmptyColumnMax and adds each row's
    /// cells in order. As a side effect it adds the pictures whose top row is reached straight to
    /// the document.
    /// </summary>
    private static bfi CreatePdfTable(ast document, Worksheet worksheet) {

        int notEmptyColMax = worksheet.NotEmptyColumnMax;
        int notEmptyRowMax = worksheet.NotEmptyRowMax;
        // With no content in either direction, it returns a one-column table holding a single
        // empty cell, so the caller always has a table to add.
        if (notEmptyColMax == -1 || notEmptyRowMax == -1) {
            var emtyTable = new bfi(new float[] { 100 });
            emtyTable.aroi.aqtg = 0;
            emtyTable.aroi.aqtr = 0;
            emtyTable.AddCell("");
            return emtyTable;
        }

        // Widths in points times 1.1, the same factor used for autosized pages. The array also
        // gives the clipping widths below.
        float[] columnWidths = new float[notEmptyColMax + 1];
        for (int c = 0; c <= notEmptyColMax; c++)
            columnWidths[c] = (float)worksheet.Columns[c].WidthInPoints * 1.1f;
        var table = new bfi(columnWidths);
        table.aroi.aqtg = 0;
        table.aroi.aqtr = 0;
        table.aroi.armk = 0;
        table.aroi.arml = 5;
        table.aror = 100;
        // A cache scoped to this one table. Cells whose System.Drawing.Font values compare equal
        // share one FontFace, so asz.GetFont runs once per distinct font.
        var fonts = new Dictionary<System.Drawing.Font, FontFace>();
        for (int row = 0; row <= notEmptyRowMax; row++) {

            // Cell height is 80% of the row height. For example, a 20-point row gives 16; the
            // minimum below raises it to 18 if cellFont.aqov is 14.
            double rowHeight = worksheet.Rows[row].HeightInPoints * 0.8f;
            var cells = new List<bfc>();
            for (int col = 0; col <= notEmptyColMax; col++) {
                var cell = worksheet.Cell(row, col);
                var font = cell.Font;
                bfc cellToAdd = null;
                FontFace cellFont = null;
                // The code page string from GetCodePageName is passed with the font name, size and
                // style to asz.GetFont.
                if (!fonts.TryGetValue(font, out cellFont)) {
                    string charsetName = GetCodePageName(font.GdiCharSet);
                    cellFont = asz.GetFont(font.Name, charsetName, true, font.SizeInPoints, (int)font.Style, new ass(cell.FontColor));
                    fonts.Add(font, cellFont);
                }

                // Only the anchor cell of a merged range produces a bfc. The other cells of the
                // range leave cellToAdd null and are not added, because the anchor's column and
                // row spans take their places.
                if (cell.Merged) {
                    if (cell.MergedWithCell == cell) {
                        // merged to this cell
                        var range = cell.MergedWith;

                        if (cell.Value != null) {
                            string cellValue = cell.ValueAsExcelDisplays;
                            // Unwrapped text is clipped only when the column just right of the
                            // range shows text. The limit is the summed width of the merged
                            // columns, with no padding subtracted. When the range ends at the last
                            // column or the neighbour is empty, the full text is kept.
                            if (!cell.Wrap && range.RightColumnIndex < notEmptyColMax && worksheet.Cell(row, range.RightColumnIndex + 1).ValueAsExcelDisplays.Length > 0) {
                                // clip value to available width
                                cellValue = ClipValueToWidth(cellValue, GetRangeWidth(columnWidths, range.Column, range.RightColumnIndex), cellFont);
                            }
                            var chunk = new aua(cellValue, cellFont);
                            cellToAdd = new bfc(chunk);

                            cellToAdd.armk = GetHorizontalAlignmentCode(cell.AlignmentHorizontal);
                            cellToAdd.arml = GetVerticalAlignmentCode(cell.AlignmentVertical);
                            cellToAdd.armr = 0;	// right padding
                            cellToAdd.armt = 3;	// top padding
                        } else {
                            cellToAdd = new bfc();
                        }
                        cellToAdd.arna = (float)rowHeight;
                        // Never lower than cellFont.aqov + 4, so short rows still leave room for
                        // the font.
                        if (cellToAdd.arna < cellFont.aqov + 4) cellToAdd.arna = cellFont.aqov + 4;
                        cellToAdd.arnb = !cell.Wrap;

                        var extFormat = cell.extFormat;
                        // Cell background color
                        if (extFormat.atkg != PatternStyle.None) {
                            if (extFormat.atkg != PatternStyle.Solid) {
                                if (extFormat.atki == SystemColors.Window) {
                                    cellToAdd.aqtt = new ass(Color.Transparent);
                                } else {
                                    cellToAdd.aqtt = new ass(extFormat.atki);
                                }
                            } else {
                                cellToAdd.aqtt = new ass(extFormat.atkh);
                            }
                        }

                        int mergedCols = range.RightColumnIndex - range.LeftColumnIndex + 1;
                        int mergedRows = range.BottomRowIndex - range.TopRowIndex + 1;
                        // Left and top borders come from the anchor's own format, while right and
                        // bottom come from the bottom-right cell of the range, so each edge is
                        // styled by the cell lying on it. For example, a B2:D4 range takes its
                        // right and bottom edges from D4.
                        var bottomRightCell = worksheet.Cell(range.BottomRowIndex, range.RightColumnIndex);

                        // Borders
                        cellToAdd.aqtg = GetBorderFlags(extFormat);
                        if (cell.LeftBorderStyle != LineStyle.None) {
                            cellToAdd.aqtv = GetBorderWidth(extFormat.atju);
                            cellToAdd.aqtn = new ass(extFormat.atka);
                        }
                        if (cell.TopBorderStyle != LineStyle.None) {
                            cellToAdd.aqtx = GetBorderWidth(extFormat.atjw);
                            cellToAdd.aqtm = new ass(extFormat.atkc);
                        }
                        if (bottomRightCell.RightBorderStyle != LineStyle.None || bottomRightCell.BottomBorderStyle != LineStyle.None) {
                            if (bottomRightCell.RightBorderStyle != LineStyle.None) {
                                cellToAdd.aqtg |= 8;
                                cellToAdd.aqto = new ass(bottomRightCell.RightBorderColor);
                                cellToAdd.aqtw = GetBorderWidth(bottomRightCell.RightBorderStyle);
                            }
                            if (bottomRightCell.BottomBorderStyle != LineStyle.None) {
                                cellToAdd.aqtg |= 2;
                                cellToAdd.aqtl = new ass(bottomRightCell.BottomBorderColor);
                                cellToAdd.aqty = GetBorderWidth(bottomRightCell.BottomBorderStyle);
                            }
                        }

                        cellToAdd.arne = mergedCols; // col span
                        cellToAdd.arnf = mergedRows; // rows span
                        
                    }
                } else {
                    // Same steps as the merged anchor, with one grid cell and no spans.
                    if (cell.Value != null) {
                        string cellValue = cell.ValueAsExcelDisplays;
                        // Unlike the merged path, 4 points are taken off the column width. For a
                        // 55-point column the text is clipped to 51.
                        if (!cell.Wrap && col < notEmptyColMax && worksheet.Cell(row, col + 1).ValueAsExcelDisplays.Length > 0) {
                            // clip value to available width
                            cellValue = ClipValueToWidth(cellValue, columnWidths[col] - 4, cellFont);
                        }
                        var chunk = new aua(cellValue, cellFont);
                        cellToAdd = new bfc(chunk);

                        cellToAdd.armk = GetHorizontalAlignmentCode(cell.AlignmentHorizontal);
                        cellToAdd.arml = GetVerticalAlignmentCode(cell.AlignmentVertical);
                        cellToAdd.armr = 0;	// right padding
                        cellToAdd.armt = 3;	// top padding
                    } else {
                        cellToAdd = new bfc();
                    }
                    cellToAdd.arna = (float)worksheet.Rows[cell.RowIndex].HeightInPoints * 0.80f;
                    if (cellToAdd.arna < cellFont.aqov + 4) cellToAdd.arna = cellFont.aqov + 4;
                    cellToAdd.arnb = !cell.Wrap;

                    var ef = cell.extFormat;
                    // Cell background color
                    if (ef.atkg != PatternStyle.None) {
                        if (ef.atkg != PatternStyle.Solid) {
                            if (ef.atki == SystemColors.Window) {
                                cellToAdd.aqtt = new ass(Color.Transparent);
                            } else {
                                cellToAdd.aqtt = new ass(ef.atki);
                            }
                        } else {
                            cellToAdd.aqtt = new ass(ef.atkh);
                        }
                    }

                    // Left and top use the cell's own styles. Right and bottom are dropped below
                    // when the neighbouring cell has its own border on the shared edge, so that
                    // edge is left to the neighbour.
                    cellToAdd.aqtg = GetBorderFlags(ef);
                    if ((cellToAdd.aqtg & 4) != 0) {
                        cellToAdd.aqtv = GetBorderWidth(ef.atju);
                        cellToAdd.aqtn = new ass(ef.atka);
                    }
                    if ((cellToAdd.aqtg & 1) != 0) {
                        cellToAdd.aqtx = GetBorderWidth(ef.atjw);
                        cellToAdd.aqtm = new ass(ef.atkc);
                    }
                    if ((cellToAdd.aqtg & 8) != 0) {
                        // This lookup happens even in the last non-empty column, reading the cell
                        // one column past it.
                        var nextCell = worksheet.Cell(row, col + 1);
                        if (nextCell.LeftBorderStyle != LineStyle.None) {
                            cellToAdd.aqtg &= ~8;
                        } else {
                            cellToAdd.aqtw = GetBorderWidth(ef.atjv);
                            cellToAdd.aqto = new ass(ef.atkb);
                        }
                    }
                    if ((cellToAdd.aqtg & 2) != 0) {
                        // Likewise reads the row below even on the last non-empty row.
                        var nextCell = worksheet.Cell(row + 1, col);
                        if (nextCell.TopBorderStyle != LineStyle.None) {
                            cellToAdd.aqtg &= ~2;
                        } else {
                            cellToAdd.aqty = GetBorderWidth(ef.atjx);
                            cellToAdd.aqtl = new ass(ef.atkd);
                        }
                    }
                }
                // Null only for non-anchor cells inside a merged range.
                if (cellToAdd != null)
                    cells.Add(cellToAdd);
            } // columns

            // Cells are added only after every column of the row is built, so the table receives
            // whole rows in order.
            foreach(var cell in cells)
                table.AddCell(cell);			

            // process pictures atop this row
            foreach (PictureShape p in worksheet.Pictures) {
                // Every picture is checked once per row, and a picture is placed during the row
                // equal to its TopRow. A picture whose TopRow lies past NotEmptyRowMax is never
                // placed.
                if (p.TopRow == row) {
                    using (var memStrm = new MemoryStream()) {
                        p.Picture.Save(memStrm, System.Drawing.Imaging.ImageFormat.Png);
                        memStrm.Flush();
                        // Picture units are treated as 96-per-inch and converted to 72-per-inch
                        // points. For example, 200 becomes 150.
                        float left = p.Left / 96f * 72f;
                        // Bottom-based Y is found by subtracting the picture's bottom edge from
                        // document.aqoi.aqtq. With aqtq 842, Top 96 and Height 96: 842 - 192 ×
                        // 0.75 = 698.
                        float bottom = document.aqoi.aqtq - (p.Top + p.Height) / 96f * 72f;
                        var image = ati.GetInstance(memStrm.GetBuffer());
                        image.SetAbsolutePosition(left, bottom);
                        image.ScaleToFit(p.Width / 96f * 72f, p.Height / 96f * 72f);
                        document.Add(image);
                        memStrm.Close();
                    }
                }
            }

            // for each row of cells
        }

        return table;
    }

    /// <summary>
    /// Sums both ends inclusive; for example, col 1 and rightColumnIndex 3 add widths[1], widths[2]
    /// and widths[3].
    /// </summary>
    private static float GetRangeWidth(float[] widths, int col, int rightColumnIndex) {
        float width = 0;
        for (int k = col; k <= rightColumnIndex; k++)
            width += widths[k];
        return width;
    }

    /// <summary>
    /// With no font.aqpa, the value is returned unchanged. Otherwise it measures the whole string
    /// and then drops characters from the end, subtracting each one's width, until it fits. For
    /// example, "ABCDE" at 10 points per character against 32 loses E (40) and then D (30), and
    /// returns "ABC". Text that never fits, such as a single overlong character, becomes an empty
    /// string.
    /// </summary>
    private static string ClipValueToWidth(string value, float columnWidth, FontFace font) {
        if (font.aqpa == null)
            return value;
        float width = font.aqpa.GetWidthPoint(value, font.aqov);
        if (width <= columnWidth)
            return value;
        int len = value.Length - 1;
        while (len > 0) {
            width -= font.aqpa.GetWidthPoint((int)value[len], font.aqov);
            if (width <= columnWidth)
                break;
            len--;
        }
        return value.Substring(0, len);
    }

    /// <summary>
    /// Several enum values share a code: General and Left, Centered and CenteredSelect, Justified
    /// and Distributed. Any unlisted value throws.
    /// </summary>
    public static int GetHorizontalAlignmentCode(AlignmentHorizontal alignmentHorizontal) {
        switch (alignmentHorizontal) {
            case AlignmentHorizontal.General: return 0;
            case AlignmentHorizontal.Left: return 0;
            case AlignmentHorizontal.Centered: return 1;
            case AlignmentHorizontal.Right: return 2;
            case AlignmentHorizontal.Filled: return 8;
            case AlignmentHorizontal.Justified: return 3;
            case AlignmentHorizontal.CenteredSelect: return 1;
            case AlignmentHorizontal.Distributed: return 3;
        }
        throw new ArgumentOutOfRangeException("alignmentHorizontal");
    }
    /// <summary>
    /// Every listed value has its own code; any unlisted value throws ArgumentOutOfRangeException.
    /// </summary>
    public static int GetVerticalAlignmentCode(AlignmentVertical alignmentVertical) {
        switch (alignmentVertical) {
            case AlignmentVertical.Top: return 4;
            case AlignmentVertical.Centered: return 5;
            case AlignmentVertical.Bottom: return 6;
            case AlignmentVertical.Justified: return 3;
            case AlignmentVertical.Distributed: return 8;
        }
        throw new ArgumentOutOfRangeException("alignmentVertical");
    }

    /// <summary>
    /// Paper sizes with their own aty field return it, rotated when rotate is true. For the
    /// *Rotated members the flag is inverted, so a portrait request returns the rotated field.
    /// Every other listed size, and any unlisted value, falls back to aty.qwn.
    /// </summary>
    public static aub ConvertPaperSize(PaperSize paperSize, bool rotate) {
        switch (paperSize) {
            case PaperSize.Paper10x11:
            case PaperSize.Paper10x14:
            case PaperSize.Paper11x17:
            case PaperSize.Paper12x11:
            case PaperSize.Paper15x11:
            case PaperSize.Paper9x11:
                return rotate ? aty.qwn.Rotate() : aty.qwn;
            case PaperSize.PaperA2: return rotate ? aty.qwl.Rotate() : aty.qwl;
            case PaperSize.PaperA3: return rotate ? aty.qwm.Rotate() : aty.qwm;
            case PaperSize.PaperA3Extra:
                return rotate ? aty.qwn.Rotate() : aty.qwn;
            case PaperSize.PaperA3Rotated:
                return rotate ? aty.qwm : aty.qwm.Rotate();
            case PaperSize.PaperA3Transverse:
            case PaperSize.PaperA3ExtraTransverse:
            case PaperSize.PaperA4: return rotate ? aty.qwn.Rotate() : aty.qwn;
            case PaperSize.PaperA4Extra:
            case PaperSize.PaperA4Plus:
                return rotate ? aty.qwn.Rotate() : aty.qwn;
            case PaperSize.PaperA4Rotated: return rotate ? aty.qwn : aty.qwn.Rotate();
            case PaperSize.PaperA4Small:
            case PaperSize.PaperA4Transverse:
                return rotate ? aty.qwn.Rotate() : aty.qwn;

            case PaperSize.PaperA5: return rotate ? aty.qwo.Rotate() : aty.qwo;
            case PaperSize.PaperA5Extra:
                return rotate ? aty.qwn.Rotate() : aty.qwn;
            case PaperSize.PaperA5Rotated: return rotate ? aty.qwo : aty.qwo.Rotate();
            case PaperSize.PaperA5Transverse:
                return rotate ? aty.qwn.Rotate() : aty.qwn;

            case PaperSize.PaperA6: return rotate ? aty.qwp.Rotate() : aty.qwp;
            case PaperSize.PaperA6Rotated: return rotate ? aty.qwp : aty.qwp.Rotate();

            case PaperSize.PaperB4: return rotate ? aty.qwy.Rotate() : aty.qwy;
            case PaperSize.PaperB4ISO:
                return rotate ? aty.qwn.Rotate() : aty.qwn;
            case PaperSize.PaperB4Rotated: return rotate ? aty.qwy : aty.qwy.Rotate();

            case PaperSize.PaperB5: return rotate ? aty.qwz.Rotate() : aty.qwz;
            case PaperSize.PaperB5Extra:
                return rotate ? aty.qwn.Rotate() : aty.qwn;
            case PaperSize.PaperB5Rotated: return rotate ? aty.qwz : aty.qwz.Rotate();
            case PaperSize.PaperB5Transverse:
                return rotate ? aty.qwn.Rotate() : aty.qwn;

            case PaperSize.PaperB6: return rotate ? aty.qxa.Rotate() : aty.qxa;
            case PaperSize.PaperB6Rotated: return rotate ? aty.qxa : aty.qxa.Rotate();

            case PaperSize.PaperCsheet:
            case PaperSize.PaperDsheet:
            case PaperSize.PaperEnvelope09:
            case PaperSize.PaperEnvelope10:
            case PaperSize.PaperEnvelope11:
            case PaperSize.PaperEnvelope12:
            case PaperSize.PaperEnvelope14:
            case PaperSize.PaperEnvelopeB4:
            case PaperSize.PaperEnvelopeB5:
            case PaperSize.PaperEnvelopeB6:
            case PaperSize.PaperEnvelopeC3:
            case PaperSize.PaperEnvelopeC4:
            case PaperSize.PaperEnvelopeC5:
            case PaperSize.PaperEnvelopeC6:
            case PaperSize.PaperEnvelopeC65:
            case PaperSize.PaperEnvelopeDL:
            case PaperSize.PaperEnvelopeInvite:
            case PaperSize.PaperEnvelopeItaly:
            case PaperSize.PaperEnvelopeMonarch:
            case PaperSize.PaperEnvelopePersonal:
            case PaperSize.PaperEsheet:
                return rotate ? aty.qwn.Rotate() : aty.qwn;

            case PaperSize.PaperExecutive: return rotate ? aty.qwh.Rotate() : aty.qwh;

            case PaperSize.PaperFanfoldLegalGerman:
            case PaperSize.PaperFanfoldStdGerman:
            case PaperSize.PaperFanfoldUS:
            case PaperSize.PaperFolio:
            case PaperSize.PaperJapaneseDoublePostcard:
            case PaperSize.PaperJapaneseDoublePostcardRotated:
            case PaperSize.PaperJapaneseEnvelopeChou3:
            case PaperSize.PaperJapaneseEnvelopeChou3Rotated:
            case PaperSize.PaperJapaneseEnvelopeChou4:
            case PaperSize.PaperJapaneseEnvelopeChou4Rotated:
            case PaperSize.PaperJapaneseEnvelopeKaku2:
            case PaperSize.PaperJapaneseEnvelopeKaku2Rotated:
            case PaperSize.PaperJapaneseEnvelopeKaku3:
            case PaperSize.PaperJapaneseEnvelopeKaku3Rotated:
            case PaperSize.PaperJapaneseEnvelopeYou4:
            case PaperSize.PaperJapaneseEnvelopeYou4Rotated:
            case PaperSize.PaperJapanesePostcard:
            case PaperSize.PaperJapanesePostcardRotated:
                return rotate ? aty.qwn.Rotate() : aty.qwn;

            case PaperSize.PaperLedger: return rotate ? aty.qxr.Rotate() : aty.qxr;
            case PaperSize.PaperLegal: return rotate ? aty.qwf.Rotate() : aty.qwf;
            case PaperSize.PaperLegalExtra9:
                return rotate ? aty.qwn.Rotate() : aty.qwn;

            case PaperSize.PaperLetter: return rotate ? aty.qwd.Rotate() : aty.qwd;
            case PaperSize.PaperLetterExtra9:
            case PaperSize.PaperLetterExtraTransverse9:
            case PaperSize.PaperLetterPlus:
                return rotate ? aty.qwn.Rotate() : aty.qwn;
            case PaperSize.PaperLetterRotated: return rotate ? aty.qwd : aty.qwd.Rotate();

            case PaperSize.PaperLetterSmall:
            case PaperSize.PaperLetterTransverse:
                return rotate ? aty.qwn.Rotate() : aty.qwn;

            case PaperSize.PaperNote: return rotate ? aty.qwe.Rotate() : aty.qwe;

            case PaperSize.PaperPRC16K:
            case PaperSize.PaperPRC16KRotated:
            case PaperSize.PaperPRC32K:
            case PaperSize.PaperPRC32KRotated:
            case PaperSize.PaperPRC32KBig:
            case PaperSize.PaperPRC32KBigRotated:
            case PaperSize.PaperPRCEnvelope1:
            case PaperSize.PaperPRCEnvelope1Rotated:
            case PaperSize.PaperPRCEnvelope2:
            case PaperSize.PaperPRCEnvelope2Rotated:
            case PaperSize.PaperPRCEnvelope3:
            case PaperSize.PaperPRCEnvelope3Rotated:
            case PaperSize.PaperPRCEnvelope4:
            case PaperSize.PaperPRCEnvelope4Rotated:
            case PaperSize.PaperPRCEnvelope5:
            case PaperSize.PaperPRCEnvelope5Rotated:
            case PaperSize.PaperPRCEnvelope6:
            case PaperSize.PaperPRCEnvelope6Rotated:
            case PaperSize.PaperPRCEnvelope7:
            case PaperSize.PaperPRCEnvelope7Rotated:
            case PaperSize.PaperPRCEnvelope8:
            case PaperSize.PaperPRCEnvelope8Rotated:
            case PaperSize.PaperPRCEnvelope9:
            case PaperSize.PaperPRCEnvelope9Rotated:
            case PaperSize.PaperPRCEnvelope10:
            case PaperSize.PaperPRCEnvelope10Rotated:
            case PaperSize.PaperQuarto:
            case PaperSize.PaperStatement:
            case PaperSize.PaperSuperA:
            case PaperSize.PaperSuperB:
                return rotate ? aty.qwn.Rotate() : aty.qwn;

            case PaperSize.PaperTabloid: return rotate ? aty.qwg.Rotate() : aty.qwg;
            case PaperSize.PaperTabloidExtra:
            case PaperSize.PaperUser:
                return rotate ? aty.qwn.Rotate() : aty.qwn;
        }
        return rotate ? aty.qwn.Rotate() : aty.qwn;
    }
    /// <summary>
    /// Convert cell format borders to PDF flags: TOP, BOTTOM, LEFT, RIGHT
    /// </summary>
    private static int GetBorderFlags(ExtendedFormat extendedFormat) {
        // CreatePdfTable pairs bit 4 with atju and the left border, 1 with atjw and the top, 8
        // with atjv and the right, and 2 with atjx and the bottom. For example, left and bottom
        // borders give 4 | 2 = 6.
        int flags = 0;
        if (extendedFormat.atju != LineStyle.None) flags |= 4;
        if (extendedFormat.atjw != LineStyle.None) flags |= 1;
        if (extendedFormat.atjv != LineStyle.None) flags |= 8;
        if (extendedFormat.atjx != LineStyle.None) flags |= 2;
        return flags;
    }

    /// <summary>
    /// None gives 0. Hair, dotted, dashed and thin variants give 0.6, medium variants 1.2, Thick
    /// 1.8 and Double 2.4. Any style not listed also gets 0.6.
    /// </summary>
    private static float GetBorderWidth(LineStyle lineStyle) {
        float width = 0;
        if (lineStyle != LineStyle.None) {
            switch (lineStyle) {
                case LineStyle.Hair: width = 0.6f; break;
                case LineStyle.Medium: width = 1.2f; break;
                case LineStyle.Thick: width = 1.8f; break;
                case LineStyle.Double: width = 2.4f; break;
                case LineStyle.Dotted: width = 0.6f; break;
                case LineStyle.Dashed: width = 0.6f; break;
                case LineStyle.MediumDashDotDotted: width = 1.2f; break;
                case LineStyle.MediumDashDotted: width = 1.2f; break;
                case LineStyle.MediumDashed: width = 1.2f; break;
                case LineStyle.SlantedMediumDashDotted: width = 1.2f; break;
                case LineStyle.ThinDashDotDoted: width = 0.6f; break;
                case LineStyle.ThinDashDotted: width = 0.6f; break;
                default: width = 0.6f; break;
            }
        }
        return width;
    }

    /// <summary>
    /// Returns a decimal code page string for the listed charset bytes and an empty string for
    /// every other value.
    /// </summary>
    private static string GetCodePageName(byte gdiCharSet) {
        switch (gdiCharSet) {
            case 128: return "932";
            case 129: return "949";
            case 130: return "1361";
            case 134: return "936";
            case 136: return "950";
            case 161: return "1253";
            case 162: return "1254";
            case 163: return "1258";
            case 177: return "1255";
            case 178: return "1256";
            case 186: return "1257";
            case 204: return "1251";
            case 222: return "1239";
            case 238: return "1257";
        }
        return "";
    }

    #region Page events
    /// <summary>
    /// Attached to the writer in ExportToPdf and called at the end of each page. Despite its name,
    /// it draws no page number.
    /// </summary>
    private class PageNumberFooter : bew {
        public Bytescout.Spreadsheet.Spreadsheet Spreadsheet { get; private set; }
        public PageNumberFooter(Bytescout.Spreadsheet.Spreadsheet spreadsheet) {
            this.Spreadsheet = spreadsheet;
        }
        public override void OnEndPage(bgr writer, ast document) {
            // Draws nothing when IsLicenseValid is true. Otherwise, on each page it writes the
            // text from TrialLicense.BuildVersionText in 12-point Helvetica, at x =
            // writer.arvz.aqtp - 20 and y = 20.
            if (Spreadsheet.atkq.IsLicenseValid) return;
            bcr contentByte = writer.aruy;
            // The font object is created again at the end of every page rather than cached.
            azx helvetica = azx.CreateFont(azx.HELVETICA, azx.CP1252, true);
            contentByte.BeginText();
            contentByte.SetColorFill(ass.qbr);
            contentByte.SetFontAndSize(helvetica, 12);
            contentByte.ShowTextAligned(2, TrialLicense.BuildVersionText(), writer.arvz.aqtp - 20, 20, 0);
            contentByte.EndText();
        }
    }
    #endregion
}
