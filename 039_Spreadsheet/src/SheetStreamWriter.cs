/*
 * Serializes one worksheet into a run of length-prefixed records in BiffOutput, each record being
 * a 2-byte type, a 2-byte body length and the body. The constructor drives the whole write. When
 * the sheet carries originalData and recordOffsets, it splices byte ranges copied from the loaded
 * stream with records rebuilt from the model for page settings, columns, rows, cells, view and
 * protection; otherwise it emits a fixed sequence of new records. Rows go out in blocks of up to
 * 32, each closed by a 215 record whose position is kept in RowOffsets. WriteIndex then turns
 * those positions into offsets using StreamBaseOffset, so it can only run after every row block
 * has been written.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Generic;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Extends RecordWriter, whose BiffOutput buffer, WriteBytes and WriteAtStart receive every record
/// produced here; one instance serializes one worksheet, entirely within its constructor call.
/// </summary>
class SheetStreamWriter : RecordWriter
{
    // to store BOFpos
    internal uint StreamBaseOffset;
    // to store stream positions of the row block records
    protected IntList RowOffsets;
    // to store current worksheet
    protected Worksheet SourceSheet;
    /// <summary>
    /// Taken from workbookStream.amnc; WriteLabelCell only uses the cell's agqg index when this is
    /// non-null and its auwl is above zero, and otherwise writes the text inline.
    /// </summary>
    protected SharedStringTable2 Context;
    protected PageContext PageContext;
    /// <summary>
    /// Taken from workbookStream.DrawingObjects; when it is null the constructor skips
    /// WritePictures and WriteCharts, both of which call it without a null check.
    /// </summary>
    protected OfficeDrawingWriter ObjectWriter;
    // to store last row number to write
    private int lastRow;

    /// <summary>
    /// Finds the first entry of recordType at or after startIndex in sheet.recordOffsets and writes
    /// that record's original bytes, taken as the span from its offset to the next entry's offset;
    /// nothing is written when the type is absent. A next entry must exist, so the record cannot be
    /// the last one in the list.
    /// </summary>
    private void CopyOriginalRecord(ushort recordType, int startIndex, Worksheet sheet, byte[] originalData)
    {
        int found = -1;
        for (int i = startIndex; i < sheet.recordOffsets.Count; i++)
        {
            if (sheet.recordOffsets[i].Key == recordType)
            {
                found = i;
                break;
            }
        }
        if (found > -1 && sheet.recordOffsets[found].Key == recordType)
        {
            // Example: entries at offsets 400 and 436 give a 36-byte record, header included.
            byte[] record = new byte[sheet.recordOffsets[found + 1].Value - sheet.recordOffsets[found].Value];
            Array.Copy(originalData, sheet.recordOffsets[found].Value, record, 0, record.Length);
            this.WriteBytes(record);
        }
    }

    /// <summary>
    /// Writes the whole sheet at once. With originalData and at least one recordOffsets entry it
    /// takes the splice path, where one cursor, index, only moves forward through recordOffsets and
    /// the unbounded scans need each searched type to occur later in the list. Every offset there
    /// is a position inside originalData. Without them it writes a new sheet purely from the model.
    /// </summary>
    public SheetStreamWriter(Worksheet sheet, uint baseOffset, byte[] originalData, XlsWorkbookStream workbookStream)
    {
        this.RowOffsets = new IntList();
        this.SourceSheet = sheet;
        this.StreamBaseOffset = baseOffset;
        this.Context = workbookStream.amnc;
        this.PageContext = workbookStream.FormatResolver;
        this.ObjectWriter = workbookStream.DrawingObjects;
        // Example: UsedRangeRowMax 70000 becomes 65535, while 1200 stays 1200.
        this.lastRow = ((sheet.UsedRangeRowMax > 65535) ? 65535 : sheet.UsedRangeRowMax);
        if (originalData != null && sheet.recordOffsets.Count > 0)
        {
            // Reserves 1.3 times the original sheet's byte span (aheg minus ahef), since rebuilt
            // records are mixed in with the copied ones; a span of 10000 bytes reserves 13000.
            BiffOutput.Capacity = (int)((double)(sheet.aheg - (long)((ulong)sheet.ahef)) * 1.3);
            int start = 0;
            int end;
            int index = 0;
            byte[] chunk;
            bool writeDefaultRowHeight = true;
            // The first recordOffsets entry is parsed as a FormatRecord, and only a Type of
            // BofType.Worksheet takes the rebuild path below.
            FormatRecord firstRecord = RecordBase.CreateRecord(originalData, (uint)sheet.recordOffsets[0].Value) as FormatRecord;
            if (firstRecord.Type != BofType.Worksheet)
            {
                // Not a worksheet: the bytes from the first record up to the type 10 entry plus
                // the 4 bytes of its header are copied unchanged, and nothing else is written for
                // this sheet.
                start = sheet.recordOffsets[0].Value;
                while (sheet.recordOffsets[index].Key != 10)
                {
                    index++;
                }
                end = sheet.recordOffsets[index].Value + 4;
                chunk = new byte[end - start];
                Array.Copy(originalData, start, chunk, 0, chunk.Length);
                BiffOutput.AddRange(chunk);
            }
            else
            {
                // Advances index to the first entry of any of the listed types, where the copied
                // prologue ends; on the way it notes where copying should begin and passes 43
                // records for patching.
                while (sheet.recordOffsets[index].Key != 129 && sheet.recordOffsets[index].Key != 27 && sheet.recordOffsets[index].Key != 26 && sheet.recordOffsets[index].Key != 20 && sheet.recordOffsets[index].Key != 21 && sheet.recordOffsets[index].Key != 131 && sheet.recordOffsets[index].Key != 132 && sheet.recordOffsets[index].Key != 38 && sheet.recordOffsets[index].Key != 39 && sheet.recordOffsets[index].Key != 40 && sheet.recordOffsets[index].Key != 41 && sheet.recordOffsets[index].Key != 161 && sheet.recordOffsets[index].Key != 233 && sheet.recordOffsets[index].Key != 18 && sheet.recordOffsets[index].Key != 85 && sheet.recordOffsets[index].Key != 125 && sheet.recordOffsets[index].Key != 144 && sheet.recordOffsets[index].Key != 512)
                {
                    // After a 523 record, copying starts at the next entry, or one further when
                    // that entry is a 13 record, so the original 523 and 13 are dropped;
                    // WriteIndex and WriteCalcMode write new ones.
                    if (sheet.recordOffsets[index].Key == 523)
                    {
                        if (sheet.recordOffsets[index + 1].Key == 13)
                        {
                            start = sheet.recordOffsets[index + 2].Value;
                        }
                        else
                        {
                            start = sheet.recordOffsets[index + 1].Value;
                        }
                    }
                    if (sheet.recordOffsets[index].Key == 43)
                    {
                        // Hands originalData and this record's offset to
                        // EnabledFlagRecord.WriteEnabledFlag with PrintGridLines, before the
                        // prologue bytes are copied below.
                        EnabledFlagRecord.WriteEnabledFlag(originalData, sheet.recordOffsets[index].Value, sheet.PageSetup.PrintGridLines);
                    }
                    index++;
                }
                // No 523 was seen: copying starts after entry 1, or after entry 2 when entry 1 is
                // a 94 record, again skipping a 13 record at that spot, so entry 0 and such a 94
                // record are left out.
                if (start == 0)
                {
                    int firstIndex = (sheet.recordOffsets[1].Key == 94) ? 2 : 1;
                    if (sheet.recordOffsets[firstIndex].Key == 13)
                    {
                        start = sheet.recordOffsets[firstIndex + 1].Value;
                    }
                    else
                    {
                        start = sheet.recordOffsets[firstIndex].Value;
                    }
                }
                // A fresh calc-mode record goes out ahead of the copied prologue, taking the place
                // of the 13 record that was skipped.
                this.WriteCalcMode(this.SourceSheet.parentWorkbook.AutoCalculation);
                // The prologue ends right before the first listed record, which is not itself
                // copied.
                end = sheet.recordOffsets[index].Value;
                chunk = new byte[end - start];
                Array.Copy(originalData, start, chunk, 0, chunk.Length);
                BiffOutput.AddRange(chunk);
                // Page setup, page breaks and print settings are always rebuilt from the model;
                // the stop list includes the margin and centering types 38 to 41, 131 and 132 that
                // WritePrintSettings produces.
                this.WritePageSetupRecord(this.SourceSheet.PageSetup);
                this.WritePageBreaks();
                this.WritePrintSettings(this.SourceSheet.PageSetup);
                // Copies an original 2204 record found at or after index, if there is one,
                // directly after the print settings.
                this.CopyOriginalRecord(2204, index, sheet, originalData);
                if (this.SourceSheet.BackgroundPicture != null)
                {
                    this.WriteBackgroundPicture(sheet);
                }
                // Protection records are written only when protectionFlag is non-zero; the
                // original 18 record is one of the stop types and is not copied.
                if ((ulong)sheet.protectionFlag > 0UL)
                {
                    this.WriteProtection();
                }
                // Moves index to the first 85 record at or after it. Between the end of the
                // prologue and the first 512 record, only 2204, 144 and 157 records are copied;
                // everything else there is rebuilt or dropped.
                for (int recordIndex = index; recordIndex < sheet.recordOffsets.Count; recordIndex++)
                {
                    if (sheet.recordOffsets[recordIndex].Key == 85)
                    {
                        index = recordIndex;
                        break;
                    }
                }
                // A default-width record is written here only when an original 85 record exists;
                // if none is found, index stays put and writeDefaultRowHeight remains true.
                if (sheet.recordOffsets[index].Key == 85)
                {
                    // columnWidthDefault is divided by 256: 2304 gives 9.0, written as 9 with no
                    // 153 record later; 2200 gives about 8.59, so 8 is written and the 153 record
                    // is added further on.
                    double width = (double)this.SourceSheet.columnWidthDefault / 256.0;
                    if (width == Math.Round(width))
                    {
                        this.WriteDefaultColumnWidth((ushort)width);
                        writeDefaultRowHeight = false;
                    }
                    else
                    {
                        this.WriteDefaultColumnWidth(8);
                        writeDefaultRowHeight = true;
                    }
                }
                // Column records are rebuilt from the model, and the original 125 records, a stop
                // type, are not copied.
                this.WriteColumns();
                // Original 144 and 157 records, when present at or after index, are copied
                // unchanged after the columns.
                this.CopyOriginalRecord(144, index, sheet, originalData);
                this.CopyOriginalRecord(157, index, sheet, originalData);
                // Moves past the first 512 record, because the original dimensions and row data
                // are replaced by WriteDimensions and WriteRows.
                while (sheet.recordOffsets[index].Key != 512)
                {
                    index++;
                }
                index++;
                this.WriteDimensions();
                this.WriteRows();
                // Finds the end of the original cell area. Before the first 2057 record, index
                // becomes the entry after the last record of a row or cell type this writer emits
                // (215, 517, 516, 253, 515, 513, 190, 6) or of type 214, 638, 189, 545 or 1212.
                // When none occurs, index stays on the entry after 512.
                for (int recordIndex = index; recordIndex < sheet.recordOffsets.Count; recordIndex++)
                {
                    if (sheet.recordOffsets[recordIndex].Key == 215 || sheet.recordOffsets[recordIndex].Key == 517 || sheet.recordOffsets[recordIndex].Key == 516 || sheet.recordOffsets[recordIndex].Key == 253 || sheet.recordOffsets[recordIndex].Key == 214 || sheet.recordOffsets[recordIndex].Key == 515 || sheet.recordOffsets[recordIndex].Key == 513 || sheet.recordOffsets[recordIndex].Key == 190 || sheet.recordOffsets[recordIndex].Key == 638 || sheet.recordOffsets[recordIndex].Key == 189 || sheet.recordOffsets[recordIndex].Key == 6 || sheet.recordOffsets[recordIndex].Key == 545 || sheet.recordOffsets[recordIndex].Key == 1212)
                    {
                        index = recordIndex + 1;
                    }
                    if (sheet.recordOffsets[recordIndex].Key == 2057)
                    {
                        break;
                    }
                }
                // The original bytes from there up to the first 574 record are copied unless ahez
                // is set; the 574 record itself is rebuilt by WriteWindowInfo.
                start = sheet.recordOffsets[index].Value;
                while (sheet.recordOffsets[index].Key != 574)
                {
                    index++;
                }
                end = sheet.recordOffsets[index].Value;
                if (!sheet.ahez)
                {
                    chunk = new byte[end - start];
                    Array.Copy(originalData, start, chunk, 0, chunk.Length);
                    BiffOutput.AddRange(chunk);
                }
                // Pictures are written from the model only when the workbook's ahbn is off, a
                // drawing writer exists and the sheet has pictures; charts are not written on this
                // path.
                if (!sheet.parentWorkbook.ahbn && sheet.Pictures != null && sheet.Pictures.Count > 0 && this.ObjectWriter != null)
                {
                    this.WritePictures(sheet);
                }
                // Window, zoom, pane and selection records follow in this order, with the pane
                // splits read from amjj and amjk.
                this.WriteWindowInfo(sheet);
                // In page-break preview avas is the zoom used, otherwise Zoom; a value of 100
                // writes no 160 record.
                if (sheet.ViewOptions.PageBreakPreview && sheet.ViewOptions.avas != 100u)
                {
                    this.WriteZoom(sheet.ViewOptions.avas);
                }
                else if (!sheet.ViewOptions.PageBreakPreview && sheet.ViewOptions.Zoom != 100u)
                {
                    this.WriteZoom(sheet.ViewOptions.Zoom);
                }
                // With amjj and amjk both zero, only pane 0's selection is written. Otherwise a 65
                // pane record comes first, then pane 0, pane 1 when amjj is non-zero, pane 2 when
                // amjk is non-zero, and pane 3 when both are. For example, amjj 3 and amjk 0 write
                // the pane record plus selections for panes 0 and 1.
                if (sheet.ViewOptions.amjj == 0.0 && sheet.ViewOptions.amjk == 0.0)
                {
                    this.WriteSelection(sheet.ViewOptions.GetPane(0));
                }
                else
                {
                    this.WritePaneInfo(sheet.ViewOptions);
                    this.WriteSelection(sheet.ViewOptions.GetPane(0));
                    if (sheet.ViewOptions.amjj != 0.0)
                    {
                        this.WriteSelection(sheet.ViewOptions.GetPane(1));
                    }
                    if (sheet.ViewOptions.amjk != 0.0)
                    {
                        this.WriteSelection(sheet.ViewOptions.GetPane(2));
                    }
                    if (sheet.ViewOptions.amjk != 0.0 && sheet.ViewOptions.amjj != 0.0)
                    {
                        this.WriteSelection(sheet.ViewOptions.GetPane(3));
                    }
                }
                // Steps past the original 574 record. The scan then runs to the end of the list
                // without stopping, so index lands after the last 160, 65 or 29 record anywhere
                // later, and the original zoom, pane and selection records are not copied.
                index++;
                start = sheet.recordOffsets[index].Value;
                for (int recordIndex = index; recordIndex < sheet.recordOffsets.Count; recordIndex++)
                {
                    if (sheet.recordOffsets[recordIndex].Key == 160 || sheet.recordOffsets[recordIndex].Key == 65 || sheet.recordOffsets[recordIndex].Key == 29)
                    {
                        index = recordIndex + 1;
                    }
                }
                end = sheet.recordOffsets[index].Value;
                if (writeDefaultRowHeight)
                {
                    this.WriteDefaultRowHeight();
                }
                // Searches the whole list from entry 0 for the first 426 record and copies from it
                // up to the first 427 that is not directly followed by another 426; that 427 marks
                // where copying stops and is not included. index moves there only if that lies
                // further on.
                for (int recordIndex = 0; recordIndex < sheet.recordOffsets.Count; recordIndex++)
                {
                    if (sheet.recordOffsets[recordIndex].Key == 426)
                    {
                        start = sheet.recordOffsets[recordIndex].Value;
                        int lastIndex = recordIndex + 1;
                        while (sheet.recordOffsets[lastIndex].Key != 427 || sheet.recordOffsets[lastIndex + 1].Key == 426)
                        {
                            lastIndex++;
                        }
                        end = sheet.recordOffsets[lastIndex].Value;
                        chunk = new byte[end - start];
                        Array.Copy(originalData, start, chunk, 0, chunk.Length);
                        BiffOutput.AddRange(chunk);
                        if (lastIndex > index)
                        {
                            index = lastIndex;
                        }
                        break;
                    }
                }
                // Merged ranges are rebuilt, so an original 229 at index is skipped below, along
                // with a 153 just before it, and neither appears twice.
                this.WriteMergedCells();
                if (sheet.recordOffsets[index].Key == 153)
                {
                    index++;
                }
                if (sheet.recordOffsets[index].Key == 229)
                {
                    index++;
                }
                // Copies from index up to the first 2152 or type 10 record; when that 2152
                // directly follows a 2151, copying stops before the 2151 instead.
                start = sheet.recordOffsets[index].Value;
                while (sheet.recordOffsets[index].Key != 2152 && sheet.recordOffsets[index].Key != 10)
                {
                    index++;
                }
                if (sheet.recordOffsets[index].Key == 2152)
                {
                    if (sheet.recordOffsets[index - 1].Key == 2151)
                    {
                        end = sheet.recordOffsets[index - 1].Value;
                    }
                    else
                    {
                        end = sheet.recordOffsets[index].Value;
                    }
                }
                else
                {
                    end = sheet.recordOffsets[index].Value;
                }
                chunk = new byte[end - start];
                Array.Copy(originalData, start, chunk, 0, chunk.Length);
                BiffOutput.AddRange(chunk);
                // Enhanced protection is rebuilt when protectionFlag is set or protectionOptions
                // is anything other than exactly SelectLockedCells plus SelectUnlockedCells. The
                // new 2151 record replaces the original one and precedes the copied run of
                // original 2152 records. Without protection, an original 2151 followed by 2152
                // records is copied as it was.
                if ((ulong)sheet.protectionFlag > 0UL || sheet.protectionOptions != (EnhancedSheetProtection.SelectLockedCells | EnhancedSheetProtection.SelectUnlockedCells))
                {
                    this.WriteEnhancedProtection();
                    if (sheet.recordOffsets[index].Key == 2152)
                    {
                        start = sheet.recordOffsets[index].Value;
                        while (sheet.recordOffsets[index].Key == 2152)
                        {
                            index++;
                        }
                        end = sheet.recordOffsets[index].Value;
                        chunk = new byte[end - start];
                        Array.Copy(originalData, start, chunk, 0, chunk.Length);
                        BiffOutput.AddRange(chunk);
                    }
                }
                else if (sheet.recordOffsets[index].Key == 2152 && sheet.recordOffsets[index - 1].Key == 2151)
                {
                    start = sheet.recordOffsets[index - 1].Value;
                    while (sheet.recordOffsets[index].Key == 2152)
                    {
                        index++;
                    }
                    end = sheet.recordOffsets[index].Value;
                    chunk = new byte[end - start];
                    Array.Copy(originalData, start, chunk, 0, chunk.Length);
                    BiffOutput.AddRange(chunk);
                }
                // Skips any 2151 and 2152 entries still at index, which were already copied or
                // replaced above.
                while (sheet.recordOffsets[index].Key == 2151 || sheet.recordOffsets[index].Key == 2152)
                {
                    index++;
                }
                // Everything remaining, up to and including the header of the type 10 record, is
                // copied to close the rebuilt body.
                start = sheet.recordOffsets[index].Value;
                while (sheet.recordOffsets[index].Key != 10)
                {
                    index++;
                }
                end = sheet.recordOffsets[index].Value + 4;
                chunk = new byte[end - start];
                Array.Copy(originalData, start, chunk, 0, chunk.Length);
                BiffOutput.AddRange(chunk);
                // WriteIndex needs the final RowOffsets, and the offsets it stores include its own
                // length plus 20 bytes, which presumes it and 20 further bytes end up ahead of the
                // row blocks.
                this.WriteIndex();
                // A 94 record in entry 1 was left out of the prologue, so one with an empty body
                // (type 94, length 0) is put back through WriteAtStart.
                if (sheet.recordOffsets[1].Key == 94)
                {
                    this.WriteAtStart(new byte[]
                    {
                        94,
                        0,
                        0,
                        0
                    });
                }
                // The worksheet header is written last on this path, after the index and the
                // optional 94 record.
                this.WriteRecordHeader(BofType.Worksheet);
            }
        }
        else
        {
            // New sheet: a fixed run of calculation, print and sheet records with mostly constant
            // bodies, then page setup, protection, columns, dimensions, rows, drawings, view
            // records, row height, merges, hyperlinks, validations, enhanced protection, index and
            // header.
            this.WriteCalcMode(this.SourceSheet.parentWorkbook.AutoCalculation);
            this.WriteCalcCount();
            this.WriteRefMode();
            this.WriteIteration();
            this.WriteDelta();
            this.WriteSaveRecalc();
            this.WritePrintHeadings(this.SourceSheet.PageSetup.PrintHeadings);
            this.WritePrintGridLines(this.SourceSheet.PageSetup.PrintGridLines);
            this.WriteGridSet();
            this.WriteGuts();
            this.WriteSheetProperties();
            this.WritePageSetupRecord(this.SourceSheet.PageSetup);
            this.WritePageBreaks();
            this.WritePrintSettings(this.SourceSheet.PageSetup);
            if (this.SourceSheet.BackgroundPicture != null)
            {
                this.WriteBackgroundPicture(sheet);
            }
            if ((ulong)sheet.protectionFlag > 0UL)
            {
                this.WriteProtection();
            }
            // Integer division drops the fraction, so a columnWidthDefault of 2200 writes 8; on
            // this path the 153 record is always written as well.
            this.WriteDefaultColumnWidth((ushort)(this.SourceSheet.columnWidthDefault / 256u));
            this.WriteColumns();
            this.WriteDimensions();
            this.WriteRows();
            // Pictures and then charts are written here, each only when its collection is
            // non-empty and ObjectWriter is set.
            if (sheet.Pictures != null && sheet.Pictures.Count > 0 && this.ObjectWriter != null)
            {
                this.WritePictures(sheet);
            }
            if (sheet.Charts != null && sheet.Charts.Count > 0 && this.ObjectWriter != null)
            {
                this.WriteCharts(sheet);
            }
            this.WriteWindowInfo(sheet);
            if (sheet.ViewOptions.PageBreakPreview && sheet.ViewOptions.avas != 100u)
            {
                this.WriteZoom(sheet.ViewOptions.avas);
            }
            else if (!sheet.ViewOptions.PageBreakPreview && sheet.ViewOptions.Zoom != 100u)
            {
                this.WriteZoom(sheet.ViewOptions.Zoom);
            }
            if (sheet.ViewOptions.amjj == 0.0 && sheet.ViewOptions.amjk == 0.0)
            {
                this.WriteSelection(sheet.ViewOptions.GetPane(0));
            }
            else
            {
                this.WritePaneInfo(sheet.ViewOptions);
                this.WriteSelection(sheet.ViewOptions.GetPane(0));
                if (sheet.ViewOptions.amjj != 0.0)
                {
                    this.WriteSelection(sheet.ViewOptions.GetPane(1));
                }
                if (sheet.ViewOptions.amjk != 0.0)
                {
                    this.WriteSelection(sheet.ViewOptions.GetPane(2));
                }
                if (sheet.ViewOptions.amjk != 0.0 && sheet.ViewOptions.amjj != 0.0)
                {
                    this.WriteSelection(sheet.ViewOptions.GetPane(3));
                }
            }
            this.WriteDefaultRowHeight();
            this.WriteMergedCells();
            this.WriteHyperlinks();
            // When validations has a positive auul, one SheetViewRecord.BuildSheetViewBytes block
            // precedes one DataValidationRecord per entry, indices 0 through auul minus 1.
            if (sheet.validations != null && sheet.validations.auul > 0)
            {
                this.WriteBytes(SheetViewRecord.BuildSheetViewBytes(sheet.validations));
                for (int validation = 0; validation < sheet.validations.auul; validation++)
                {
                    this.WriteBytes(DataValidationRecord.BuildValidationBytes(sheet.validations[validation], sheet.parentWorkbook));
                }
            }
            // On this path enhanced protection follows protectionFlag alone; protectionOptions by
            // itself does not trigger it.
            if ((ulong)sheet.protectionFlag > 0UL)
            {
                this.WriteEnhancedProtection();
            }
            // Ends with the index and header like the splice path, then WriteEmptyHeader, which
            // the splice path does not call.
            this.WriteIndex();
            this.WriteRecordHeader(BofType.Worksheet);
            this.WriteEmptyHeader();
        }
    }

    /// <summary>
    /// Each fixed record below is a 4-byte header, the 2-byte type then the 2-byte body length,
    /// followed by the body; here the body is 1 for automatic calculation and 0 for manual.
    /// </summary>
    private void WriteCalcMode(bool automatic)
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)13).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        if (automatic)
        {
            BitConverter.GetBytes((short)1).CopyTo(record, 4);
        }
        else
        {
            BitConverter.GetBytes((short)0).CopyTo(record, 4);
        }
        this.WriteBytes(record);
    }

    /// <summary>
    /// The body is the constant 100.
    /// </summary>
    private void WriteCalcCount()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)12).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((short)100).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// The body is the constant 1.
    /// </summary>
    private void WriteRefMode()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)15).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((short)1).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// The body is 0.
    /// </summary>
    private void WriteIteration()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)17).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// The body is the double 0.0, hence the length 8 and a 12-byte record.
    /// </summary>
    private void WriteDelta()
    {
        byte[] record = new byte[12];
        BitConverter.GetBytes((ushort)16).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)8).CopyTo(record, 2);
        BitConverter.GetBytes(0.0).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// The body is the constant 1.
    /// </summary>
    private void WriteSaveRecalc()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)95).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    private void WritePrintHeadings(bool printHeadings)
    {
        this.WriteBytes(VisibleFlagRecord.BuildVisibleFlagBytes(printHeadings));
    }

    private void WritePrintGridLines(bool printGridLines)
    {
        this.WriteBytes(EnabledFlagRecord.BuildEnabledFlagBytes(printGridLines));
    }

    /// <summary>
    /// The body is the constant 1.
    /// </summary>
    private void WriteGridSet()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)130).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// The 8-byte body stays all zero; the explicit writes at 8 and 10 also store zero.
    /// </summary>
    private void WriteGuts()
    {
        byte[] record = new byte[12];
        BitConverter.GetBytes((ushort)128).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)8).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 8);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 10);
        this.WriteBytes(record);
    }

    private void WritePageSetupRecord(PageSetup pageSetup)
    {
        this.WriteBytes(PageSetupRecord.BuildPageSetupBytes(pageSetup));
    }

    /// <summary>
    /// Each direction is written only when its collection exists and is non-empty, horizontal
    /// breaks first.
    /// </summary>
    internal void WritePageBreaks()
    {
        if (this.SourceSheet.HPageBreaks != null && this.SourceSheet.HPageBreaks.Count > 0)
        {
            this.WriteBytes(PageBreaksRecord.BuildPageBreaksBytes(this.SourceSheet.HPageBreaks));
        }
        if (this.SourceSheet.VPageBreaks != null && this.SourceSheet.VPageBreaks.Count > 0)
        {
            this.WriteBytes(PageBreakRecord.BuildPageBreakBytes(this.SourceSheet.VPageBreaks));
        }
    }

    /// <summary>
    /// The order is header, footer, centering, margins, print titles, then the setup record from
    /// PageSetupRecord2.
    /// </summary>
    internal void WritePrintSettings(PageSetup pageSetup)
    {
        this.WriteHeader(pageSetup);
        this.WriteFooter(pageSetup);
        this.WriteCenteringOptions(pageSetup);
        this.WriteMargins(pageSetup);
        this.WritePrintTitles(pageSetup);
        this.WriteSetup(pageSetup);
    }

    internal void WriteHeader(PageSetup pageSetup)
    {
        this.WriteBytes(UnicodeStringRecord.BuildUnicodeStringBytes(pageSetup.avao, RecordType.Header));
    }

    internal void WriteFooter(PageSetup pageSetup)
    {
        this.WriteBytes(UnicodeStringRecord.BuildUnicodeStringBytes(pageSetup.avap, RecordType.Footer));
    }

    /// <summary>
    /// Writes two records, 131 then 132, each with a body of 1 or 0 from CenterHorizontally and
    /// CenterVertically.
    /// </summary>
    internal void WriteCenteringOptions(PageSetup pageSetup)
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)131).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        if (pageSetup.CenterHorizontally)
        {
            BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
        }
        else
        {
            BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
        }
        this.WriteBytes(record);
        record = new byte[6];
        BitConverter.GetBytes((ushort)132).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        if (pageSetup.CenterVertically)
        {
            BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
        }
        else
        {
            BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
        }
        this.WriteBytes(record);
    }

    /// <summary>
    /// Writes four records with 8-byte double bodies, types 38 to 41 for the left, right, top and
    /// bottom margins, each converted from points by SpreadsheetUtils.PointsToInches.
    /// </summary>
    internal void WriteMargins(PageSetup pageSetup)
    {
        byte[] record = new byte[12];
        BitConverter.GetBytes((ushort)38).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)8).CopyTo(record, 2);
        BitConverter.GetBytes((double)SpreadsheetUtils.PointsToInches(pageSetup.LeftMargin)).CopyTo(record, 4);
        this.WriteBytes(record);
        record = new byte[12];
        BitConverter.GetBytes((ushort)39).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)8).CopyTo(record, 2);
        BitConverter.GetBytes((double)SpreadsheetUtils.PointsToInches(pageSetup.RightMargin)).CopyTo(record, 4);
        this.WriteBytes(record);
        record = new byte[12];
        BitConverter.GetBytes((ushort)40).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)8).CopyTo(record, 2);
        BitConverter.GetBytes((double)SpreadsheetUtils.PointsToInches(pageSetup.TopMargin)).CopyTo(record, 4);
        this.WriteBytes(record);
        record = new byte[12];
        BitConverter.GetBytes((ushort)41).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)8).CopyTo(record, 2);
        BitConverter.GetBytes((double)SpreadsheetUtils.PointsToInches(pageSetup.BottomMargin)).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Writes a 77 record whose body is two zero bytes followed by Layout.Data; nothing is written
    /// when Layout is null or its data is empty. Larger bodies are split into continuation records
    /// of type 60.
    /// </summary>
    internal void WritePrintTitles(PageSetup pageSetup)
    {
        if (pageSetup.Layout == null || pageSetup.Layout.Data.Length == 0)
        {
            return;
        }
        byte[] header = new byte[6];
        BitConverter.GetBytes((ushort)77).CopyTo(header, 0);
        BitConverter.GetBytes((ushort)(pageSetup.Layout.Data.Length + 2)).CopyTo(header, 2);
        BitConverter.GetBytes((ushort)0).CopyTo(header, 4);
        // Above 8222 data bytes, the first record carries 8224 body bytes (2 zero bytes plus 8222
        // data bytes) and the rest goes into 60 records of at most 8224 bytes. Example: 10000
        // bytes leave remaining at 1778, so a single 60 record carries bytes 8222 to 10000.
        if (pageSetup.Layout.Data.Length > 8222)
        {
            BitConverter.GetBytes((ushort)8224).CopyTo(header, 2);
            this.WriteBytes(header);
            // remaining is the data length minus 8222; 20000 gives 11778, written as an 8224-byte
            // piece from offset 8222, then 3554 bytes from offset 16446.
            int remaining = pageSetup.Layout.Data.Length - 8224 + 2;
            int part = 0;
            byte[] data = new byte[8222];
            Array.Copy(pageSetup.Layout.Data, 0, data, 0, 8222);
            this.WriteBytes(data);
            byte[] continueHeader = new byte[4];
            BitConverter.GetBytes((ushort)60).CopyTo(continueHeader, 0);
            // part counts the full 8224-byte pieces already written and fixes the source offset of
            // each next piece.
            do
            {
                if (remaining > 8224)
                {
                    BitConverter.GetBytes((ushort)8224).CopyTo(continueHeader, 2);
                    data = new byte[8224];
                    Array.Copy(pageSetup.Layout.Data, 8222 + 8224 * part, data, 0, 8224);
                    remaining -= 8224;
                    part++;
                }
                else
                {
                    BitConverter.GetBytes((ushort)remaining).CopyTo(continueHeader, 2);
                    data = new byte[remaining];
                    Array.Copy(pageSetup.Layout.Data, 8222 + 8224 * part, data, 0, remaining);
                    remaining = 0;
                }
                this.WriteBytes(continueHeader);
                this.WriteBytes(data);
            } while (remaining > 0);
        }
        else
        {
            // Example: 100 data bytes give a body length of 102.
            BitConverter.GetBytes((ushort)(pageSetup.Layout.Data.Length + 2)).CopyTo(header, 2);
            this.WriteBytes(header);
            this.WriteBytes(pageSetup.Layout.Data);
        }
    }

    internal void WriteSetup(PageSetup pageSetup)
    {
        this.WriteBytes(PageSetupRecord2.Serialize(pageSetup));
    }

    /// <summary>
    /// The body is the width exactly as the caller passes it.
    /// </summary>
    internal void WriteDefaultColumnWidth(ushort width)
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)85).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes(width).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Builds one buffer by inserting at position 0, charts from last to index 1 and then index 0,
    /// so it reads front to back as follows. Chart 0 gets a 236 record holding the drawing
    /// container, the shape container and its drawing, then object record 1 and its chart stream.
    /// Each later chart i gets a 236 record with its drawing, object record i+1 and its stream. At
    /// least one chart is required.
    /// </summary>
    internal void WriteCharts(Worksheet sheet)
    {
        ByteList buffer = new ByteList();
        int totalLength = 0;
        ushort sheetIndex = sheet.parentWorkbook.Worksheets.IndexOf(sheet.Name);
        // Parts are inserted in reverse within each chart too, so each chart from this loop reads
        // 236, length, drawing, object record, then chart bytes.
        for (int i = sheet.Charts.Count - 1; i > 0; i--)
        {
            ChartBiffWriter chartWriter = new ChartBiffWriter(sheet.Charts[i]);
            buffer.InsertRange(0, chartWriter.ToByteArray());
            buffer.InsertRange(0, ObjectRecords.CreateObjectRecord((ushort)(i + 1)));
            byte[] drawing = this.ObjectWriter.BuildChartObject(sheet.Charts[i], (int)sheetIndex, i);
            totalLength += drawing.Length;
            buffer.InsertRange(0, drawing);
            buffer.InsertRange(0, BitConverter.GetBytes((ushort)drawing.Length));
            buffer.InsertRange(0, BitConverter.GetBytes((ushort)236));
        }
        ChartBiffWriter firstChartWriter = new ChartBiffWriter(sheet.Charts[0]);
        buffer.InsertRange(0, firstChartWriter.ToByteArray());
        buffer.InsertRange(0, ObjectRecords.CreateObjectRecord(1));
        byte[] data = this.ObjectWriter.BuildChartObject(sheet.Charts[0], (int)sheetIndex, 0);
        int length = data.Length;
        // totalLength sums every chart drawing plus the shape container but not the drawing
        // container, and is passed to BuildDrawingContainer; length covers only the three parts
        // inside the first 236 record.
        totalLength += data.Length;
        buffer.InsertRange(0, data);
        data = this.ObjectWriter.BuildShapeContainer((int)sheetIndex, -1);
        length += data.Length;
        totalLength += data.Length;
        buffer.InsertRange(0, data);
        data = this.ObjectWriter.BuildDrawingContainer((int)sheetIndex, sheet.Charts.Count, totalLength);
        length += data.Length;
        buffer.InsertRange(0, data);
        buffer.InsertRange(0, BitConverter.GetBytes((ushort)length));
        buffer.InsertRange(0, BitConverter.GetBytes((ushort)236));
        this.WriteBytes(buffer.ToArray());
    }

    /// <summary>
    /// Uses the same layout as WriteCharts for pictures. The first 236 record holds the drawing
    /// container, the shape container and picture 0's shape, and each later picture gets its own
    /// 236 record. Every shape is followed by its picture object record, numbered index plus 1. The
    /// sheet index comes from looking up the sheet's name in the workbook.
    /// </summary>
    internal void WritePictures(Worksheet sheet)
    {
        ByteList buffer = new ByteList();
        int totalLength = 0;
        ushort sheetIndex = sheet.parentWorkbook.Worksheets.IndexOf(sheet.Name);
        for (int i = sheet.Pictures.Count - 1; i > 0; i--)
        {
            buffer.InsertRange(0, ObjectRecords.CreatePictureRecord((ushort)(i + 1), sheet.Pictures[i]));
            byte[] drawing = this.ObjectWriter.BuildPictureShape(sheet.Pictures[i], (int)sheetIndex, i);
            totalLength += drawing.Length;
            buffer.InsertRange(0, drawing);
            buffer.InsertRange(0, BitConverter.GetBytes((ushort)drawing.Length));
            buffer.InsertRange(0, BitConverter.GetBytes((ushort)236));
        }
        buffer.InsertRange(0, ObjectRecords.CreatePictureRecord(1, sheet.Pictures[0]));
        byte[] data = this.ObjectWriter.BuildPictureShape(sheet.Pictures[0], (int)sheetIndex, 0);
        int length = data.Length;
        totalLength += data.Length;
        buffer.InsertRange(0, data);
        data = this.ObjectWriter.BuildShapeContainer((int)sheetIndex, -1);
        length += data.Length;
        totalLength += data.Length;
        buffer.InsertRange(0, data);
        data = this.ObjectWriter.BuildDrawingContainer((int)sheetIndex, sheet.Pictures.Count, totalLength);
        length += data.Length;
        buffer.InsertRange(0, data);
        buffer.InsertRange(0, BitConverter.GetBytes((ushort)length));
        buffer.InsertRange(0, BitConverter.GetBytes((ushort)236));
        this.WriteBytes(buffer.ToArray());
    }

    /// <summary>
    /// The buffer is still empty when its count is taken, so this writes a 236 record with length
    /// 0, four bytes in all.
    /// </summary>
    internal void WriteObjectEnd()
    {
        ByteList buffer = new ByteList();
        buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Count));
        buffer.InsertRange(0, BitConverter.GetBytes((ushort)236));
        this.WriteBytes(buffer.ToArray());
    }

    /// <summary>
    /// The 4-byte body is a zero word followed by ahfg cast to ushort.
    /// </summary>
    internal void WriteSheetProperties()
    {
        byte[] record = new byte[8];
        BitConverter.GetBytes((ushort)549).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)4).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)this.SourceSheet.ahfg).CopyTo(record, 6);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Builds a 233 record from the image as an uncompressed 24-bit bitmap. A 20-byte prefix holds
    /// the image size, a 12-byte size field, width, height, 1 plane and 24 bits per pixel. Pixel
    /// rows follow from bottom to top in blue, green, red order, each padded to a multiple of 4
    /// bytes.
    /// </summary>
    internal void WriteBackgroundPicture(Worksheet sheet)
    {
        ByteList buffer = new ByteList();
        using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(sheet.BackgroundPicture))
        {
            buffer.AddRange(BitConverter.GetBytes((ushort)9));
            buffer.AddRange(BitConverter.GetBytes((ushort)1));
            int padding;
            // Example: width 5 gives 15 row bytes, and 15 mod 4 is 3, so padding is 1 and each row
            // takes 16 bytes; with height 2, imageSize is 12 + 32 = 44.
            if (bitmap.Width * 3 % 4 != 0)
            {
                padding = 4 - bitmap.Width * 3 % 4;
            }
            else
            {
                padding = 0;
            }
            int imageSize = 12 + (bitmap.Width * 3 + padding) * bitmap.Height;
            buffer.AddRange(BitConverter.GetBytes(imageSize));
            buffer.AddRange(BitConverter.GetBytes(12));
            buffer.AddRange(BitConverter.GetBytes((ushort)bitmap.Width));
            buffer.AddRange(BitConverter.GetBytes((ushort)bitmap.Height));
            buffer.AddRange(BitConverter.GetBytes((ushort)1));
            buffer.AddRange(BitConverter.GetBytes((ushort)24));
            for (int y = bitmap.Height - 1; y > -1; y--)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    System.Drawing.Color pixel = bitmap.GetPixel(x, y);
                    buffer.Add(pixel.B);
                    buffer.Add(pixel.G);
                    buffer.Add(pixel.R);
                }
                for (int k = 0; k < padding; k++)
                {
                    buffer.Add(0);
                }
            }
        }
        // Bodies over 8220 bytes are cut into 8220-byte pieces, the first behind a 233 header and
        // the others and the remainder behind 60 headers. Headers are inserted from the last cut
        // backwards so earlier cut positions stay valid. Example: 20000 bytes give 2 full pieces
        // and a 3560-byte remainder at 16440; an exact multiple leaves a final 60 header with
        // length 0.
        if (buffer.Count > 8220)
        {
            int fullBlocks = (int)Math.Floor((double)buffer.Count / 8220.0);
            int rest = buffer.Count - fullBlocks * 8220;
            buffer.InsertRange(fullBlocks * 8220, BitConverter.GetBytes((ushort)rest));
            buffer.InsertRange(fullBlocks * 8220, BitConverter.GetBytes((ushort)60));
            for (int block = fullBlocks - 1; block >= 0; block--)
            {
                buffer.InsertRange(8220 * block, BitConverter.GetBytes((ushort)8220));
                if (block > 0)
                {
                    buffer.InsertRange(8220 * block, BitConverter.GetBytes((ushort)60));
                }
                else
                {
                    buffer.InsertRange(8220 * block, BitConverter.GetBytes((ushort)233));
                }
            }
        }
        else
        {
            // A small body becomes a single 233 record whose length is the whole body.
            buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Count));
            buffer.InsertRange(0, BitConverter.GetBytes((ushort)233));
        }
        this.WriteBytes(buffer.ToArray());
    }

    /// <summary>
    /// Always writes the 18 record. A 99 record follows only when protectionOptions lacks Object, a
    /// 221 record only when it lacks Scenario, and a 19 record only when ahei is non-zero.
    /// </summary>
    internal void WriteProtection()
    {
        this.WriteProtectFlag();
        if ((this.SourceSheet.protectionOptions & EnhancedSheetProtection.Object) != EnhancedSheetProtection.Object)
        {
            this.WriteObjectProtect();
        }
        if ((this.SourceSheet.protectionOptions & EnhancedSheetProtection.Scenario) != EnhancedSheetProtection.Scenario)
        {
            this.WriteScenarioProtect();
        }
        if (this.SourceSheet.ahei != 0)
        {
            this.WritePassword();
        }
    }

    internal void WriteProtectFlag()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)18).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    internal void WriteObjectProtect()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)99).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    internal void WriteScenarioProtect()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)221).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// The body is ahei, and WriteProtection calls this only when ahei is non-zero.
    /// </summary>
    internal void WritePassword()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)19).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes(this.SourceSheet.ahei).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Fixed 23-byte body: the type 2151 repeated, zeros, the value 2 at 16 and 1 at 18, then four
    /// 0xFF bytes at 19 that overlay the upper byte of that 1, and the flags at 23.
    /// </summary>
    internal void WriteEnhancedProtection()
    {
        byte[] record = new byte[27];
        BitConverter.GetBytes((ushort)2151).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)23).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)2151).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 6);
        BitConverter.GetBytes(0UL).CopyTo(record, 8);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 16);
        BitConverter.GetBytes((short)1).CopyTo(record, 18);
        BitConverter.GetBytes(uint.MaxValue).CopyTo(record, 19);
        // Masking with 65532 clears the two lowest bits of protectionOptions; for example, 7
        // becomes 4.
        uint flags = (uint)((ushort)this.SourceSheet.protectionOptions & 65532U);
        BitConverter.GetBytes(flags).CopyTo(record, 23);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Emits 125 records for up to 256 columns, merging matching neighbours into one range record,
    /// then optionally one trailing record for the columns past the model's count.
    /// </summary>
    internal void WriteColumns()
    {
        int columnCount = ((long)this.SourceSheet.Columns.agsp.auxa > 256L) ? 256 : this.SourceSheet.Columns.agsp.auxa;
        for (int column = 0; column < columnCount; column++)
        {
            bool write;
            // A column needs a record when agsb is not 15, when its RawWidth differs from
            // columnWidthDefault, or when it is hidden at the default width.
            if (this.SourceSheet.Columns[column].agsb != 15)
            {
                write = true;
            }
            else if (this.SourceSheet.Columns[column].RawWidth == this.SourceSheet.columnWidthDefault)
            {
                write = this.SourceSheet.Columns[column].Hidden;
            }
            else
            {
                write = true;
            }
            if (write)
            {
                // Extends the run while agsb, RawWidth and agsa all match those of column first,
                // then sets column to the run's last index so the for loop resumes after it.
                // Example: columns 2, 3 and 4 identical and 5 different give one record for 2 to
                // 4, and checking resumes at 5.
                int first = column;
                int last = column + 1;
                while (last < columnCount && this.SourceSheet.Columns[first].agsb == this.SourceSheet.Columns[last].agsb && this.SourceSheet.Columns[first].RawWidth == this.SourceSheet.Columns[last].RawWidth && this.SourceSheet.Columns[first].agsa == this.SourceSheet.Columns[last].agsa)
                {
                    last++;
                }
                last--;
                column = last;
                byte[] record = new byte[16];
                BitConverter.GetBytes((ushort)125).CopyTo(record, 0);
                BitConverter.GetBytes((ushort)12).CopyTo(record, 2);
                BitConverter.GetBytes((ushort)first).CopyTo(record, 4);
                BitConverter.GetBytes((ushort)last).CopyTo(record, 6);
                BitConverter.GetBytes((ushort)this.SourceSheet.Columns[first].RawWidth).CopyTo(record, 8);
                BitConverter.GetBytes(this.SourceSheet.Columns[first].agsb).CopyTo(record, 10);
                // A non-default width ORs 2 into agsa for the options word; Columns[column] is the
                // run's last column and shares first's width.
                if (this.SourceSheet.Columns[column].RawWidth != this.SourceSheet.columnWidthDefault)
                {
                    BitConverter.GetBytes((ushort)(this.SourceSheet.Columns[first].agsa | 2)).CopyTo(record, 12);
                }
                else
                {
                    BitConverter.GetBytes(this.SourceSheet.Columns[first].agsa).CopyTo(record, 12);
                }
                this.WriteBytes(record);
            }
        }
        // When FontSetting and FormatSetting are both set and the model has fewer than 256
        // columns, one more record covers columnCount through 256 with DefaultColumnWidth, atlf
        // and options 0.
        if (this.SourceSheet.FontSetting != null && this.SourceSheet.FormatSetting != null && columnCount < 256)
        {
            int firstCol = columnCount;
            int lastCol = 256;
            byte[] record = new byte[16];
            BitConverter.GetBytes((ushort)125).CopyTo(record, 0);
            BitConverter.GetBytes((ushort)12).CopyTo(record, 2);
            BitConverter.GetBytes((ushort)firstCol).CopyTo(record, 4);
            BitConverter.GetBytes((ushort)lastCol).CopyTo(record, 6);
            BitConverter.GetBytes((ushort)this.SourceSheet.DefaultColumnWidth).CopyTo(record, 8);
            BitConverter.GetBytes(this.SourceSheet.atlf).CopyTo(record, 10);
            BitConverter.GetBytes((ushort)0).CopyTo(record, 12);
            this.WriteBytes(record);
        }
    }

    /// <summary>
    /// The body holds the first used row and last row plus 1 as 4-byte values, then the first
    /// column, the last column plus 1 capped at 256, and a zero word. A UsedRangeRowMin of -1
    /// writes zero for both rows, and a NotEmptyColumnMin of -1 writes 0.
    /// </summary>
    internal void WriteDimensions()
    {
        byte[] record = new byte[18];
        BitConverter.GetBytes((ushort)512).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)14).CopyTo(record, 2);
        if (this.SourceSheet.UsedRangeRowMin == -1)
        {
            BitConverter.GetBytes(0u).CopyTo(record, 4);
            BitConverter.GetBytes(0u).CopyTo(record, 8);
        }
        else
        {
            BitConverter.GetBytes((uint)this.SourceSheet.UsedRangeRowMin).CopyTo(record, 4);
            BitConverter.GetBytes((uint)(this.lastRow + 1)).CopyTo(record, 8);
        }
        if (this.SourceSheet.NotEmptyColumnMin == -1)
        {
            BitConverter.GetBytes((ushort)0).CopyTo(record, 12);
        }
        else
        {
            BitConverter.GetBytes((ushort)this.SourceSheet.NotEmptyColumnMin).CopyTo(record, 12);
        }
        if (this.SourceSheet.NotEmptyColumnMax > 256)
        {
            BitConverter.GetBytes((ushort)256).CopyTo(record, 14);
        }
        else
        {
            // (ushort)NotEmptyColumnMax + 1 is an int, so four bytes go to offset 14 and the write
            // at 16 then sets the upper two to zero. Example: a maximum of 9 stores 10.
            BitConverter.GetBytes((ushort)this.SourceSheet.NotEmptyColumnMax + 1).CopyTo(record, 14);
        }
        BitConverter.GetBytes((ushort)0).CopyTo(record, 16);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Starts a row block every 32 rows from UsedRangeRowMin through lastRow; for example, a
    /// minimum of 5 with lastRow 70 gives blocks at rows 5, 37 and 69. UsedRangeRowMin of -1 writes
    /// no blocks.
    /// </summary>
    internal void WriteRows()
    {
        if (this.SourceSheet.UsedRangeRowMin > -1)
        {
            for (int row = this.SourceSheet.UsedRangeRowMin; row <= this.lastRow; row += 32)
            {
                this.WriteRowBlock(row);
            }
        }
    }

    /// <summary>
    /// Writes the block's row records first, then the cells of each qualifying row, then a 215
    /// record with the block length and one offset per row that passes the first test below.
    /// </summary>
    internal void WriteRowBlock(int firstRow)
    {
        int blockStart = BiffOutput.Count;
        RowBlockOffsets offsets = new RowBlockOffsets();
        for (int row = firstRow; row < firstRow + 32 && row <= this.lastRow; row++)
        {
            bool write;
            // A row record is needed when the row has cells, agxf is not 15 or agxk differs from
            // ahfg; failing those, a visible row needs one only if agxe is not 256, and a hidden
            // row always does.
            if (this.SourceSheet.Rows[row].IsNotEmptyCells || this.SourceSheet.Rows[row].agxf != 15 || this.SourceSheet.Rows[row].agxk != this.SourceSheet.ahfg)
            {
                write = true;
            }
            else if (!this.SourceSheet.Rows[row].Hidden)
            {
                write = this.SourceSheet.Rows[row].agxe != 256;
            }
            else
            {
                write = true;
            }
            if (write)
            {
                this.WriteRowRecord(row);
            }
        }
        ushort offsetSum = 0;
        // Cells and offsets follow only rows that pass the first test, so a row written solely for
        // its hidden state or agxe gets a row record but no offset entry.
        for (int row = firstRow; row < firstRow + 32 && row <= this.lastRow; row++)
        {
            if (this.SourceSheet.Rows[row].IsNotEmptyCells || this.SourceSheet.Rows[row].agxf != 15 || this.SourceSheet.Rows[row].agxk != this.SourceSheet.ahfg)
            {
                // Each entry is measured from the previous reference point: the first counts 20
                // bytes back from the end of the row records, and each later one gives the bytes
                // written since. Example: three row records (60 bytes) make the first entry 40; if
                // that row's cells take 30 bytes, the next entry is 90 - 20 - 40 = 30.
                offsets.Add((ushort)(BiffOutput.Count - blockStart - 20 - (int)offsetSum));
                offsetSum += offsets[offsets.auwt - 1];
                // Walks ColumnMin to ColumnMax, stopping at once when ColumnMin is -1 and after
                // column 255.
                for (int column = this.SourceSheet.Rows[row].ColumnMin; column <= this.SourceSheet.Rows[row].ColumnMax && column != -1; column++)
                {
                    if (column > 255)
                    {
                        break;
                    }
                    // A cell is written when it exists and has a value, a style other than 15, or
                    // is a formula with atja tokens.
                    if (this.SourceSheet.Rows[row][column] != null && (this.SourceSheet.Cell(row, column).Value != null || this.SourceSheet.Cell(row, column).styleIndex != 15 || (this.SourceSheet.Cell(row, column).cellKind == CellType.FORMULA && this.SourceSheet.Cell(row, column).atja != null)))
                    {
                        switch (this.SourceSheet.Rows[row][column].cellKind)
                        {
                            case CellType.BLANK:
                                // A blank cell stands alone when it sits at ColumnMax or its right
                                // neighbour is not a styled blank. Otherwise WriteMulBlankCells
                                // takes the whole run and returns its last column, so the loop
                                // continues after it.
                                if (column >= this.SourceSheet.Rows[row].ColumnMax || this.SourceSheet.Rows[row][column + 1].cellKind != CellType.BLANK || this.SourceSheet.Rows[row][column + 1].styleIndex == 15)
                                {
                                    this.WriteBlankCell(row, column);
                                }
                                else
                                {
                                    column = this.WriteMulBlankCells(row, column);
                                }
                                break;
                            case CellType.LABEL:
                                this.WriteLabelCell(row, column);
                                break;
                            case CellType.NUMBER:
                            case CellType.RK:
                                this.WriteNumberCell(row, column);
                                break;
                            case CellType.BOOLERR:
                                this.WriteBoolCell(row, column);
                                break;
                            case CellType.FORMULA:
                                this.WriteFormulaCell(row, column);
                                // A formula whose valueTypeCode is 0 and that has a stringValue
                                // gets a 519 record right after its formula record.
                                if (this.SourceSheet.Cell(row, column).valueTypeCode == 0 && this.SourceSheet.Cell(row, column).stringValue != null)
                                {
                                    this.WriteStringResult(row, column);
                                }
                                break;
                        }
                    }
                }
            }
        }
        this.WriteRowBlockRecord((uint)(BiffOutput.Count - blockStart), offsets);
    }

    /// <summary>
    /// The body is blockLength as 4 bytes, then each offset as 2 bytes; RowOffsets receives this
    /// record's start position in BiffOutput before it is written.
    /// </summary>
    internal void WriteRowBlockRecord(uint blockLength, RowBlockOffsets offsets)
    {
        // Example: 3 offsets give a length of 10 and a 14-byte record.
        int length = 4 + offsets.auwt * 2;
        byte[] record = new byte[length + 4];
        BitConverter.GetBytes((ushort)215).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
        BitConverter.GetBytes(blockLength).CopyTo(record, 4);
        for (int i = 0; i < offsets.auwt; i++)
        {
            BitConverter.GetBytes(offsets[i]).CopyTo(record, i * 2 + 8);
        }
        this.RowOffsets.Add(BiffOutput.Count);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Writes a 20-byte record: row, first column, last column plus 1, height agxk, two zero words,
    /// the agxe options and agxf. A row without cells (ColumnMin of -1) records columns 0 to 1.
    /// </summary>
    internal void WriteRowRecord(int row)
    {
        byte[] record = new byte[20];
        BitConverter.GetBytes((ushort)520).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)16).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)row).CopyTo(record, 4);
        if (this.SourceSheet.Rows[row].ColumnMin == -1)
        {
            BitConverter.GetBytes((ushort)0).CopyTo(record, 6);
            BitConverter.GetBytes((ushort)1).CopyTo(record, 8);
        }
        else
        {
            BitConverter.GetBytes((ushort)this.SourceSheet.Rows[row].ColumnMin).CopyTo(record, 6);
            // The column maximum is capped at 255, so the stored end is at most 256.
            int lastColumn = (this.SourceSheet.Rows[row].ColumnMax > 255) ? 255 : this.SourceSheet.Rows[row].ColumnMax;
            BitConverter.GetBytes((ushort)(lastColumn + 1)).CopyTo(record, 8);
        }
        BitConverter.GetBytes((ushort)this.SourceSheet.Rows[row].agxk).CopyTo(record, 10);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 12);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 14);
        // An agxf of 15 clears bit 128 in agxe (65407 keeps every other bit); any other value sets
        // that bit.
        if (this.SourceSheet.Rows[row].agxf == 15)
        {
            BitConverter.GetBytes((ushort)(this.SourceSheet.Rows[row].agxe & 65407)).CopyTo(record, 16);
        }
        else
        {
            BitConverter.GetBytes((ushort)(this.SourceSheet.Rows[row].agxe | 128)).CopyTo(record, 16);
        }
        BitConverter.GetBytes(this.SourceSheet.Rows[row].agxf).CopyTo(record, 18);
        this.WriteBytes(record);
    }

    /// <summary>
    /// The body holds a 4-byte zero, aheq (0 when it is -1), aher plus 1, another 4-byte zero, then
    /// one 4-byte offset per row block.
    /// </summary>
    internal void WriteIndex()
    {
        int length = 16 + this.RowOffsets.auwn * 4;
        byte[] record = new byte[length + 4];
        BitConverter.GetBytes((ushort)523).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
        BitConverter.GetBytes(0u).CopyTo(record, 4);
        if (this.SourceSheet.aheq == -1)
        {
            BitConverter.GetBytes(0u).CopyTo(record, 8);
        }
        else
        {
            BitConverter.GetBytes((uint)this.SourceSheet.aheq).CopyTo(record, 8);
        }
        BitConverter.GetBytes((uint)(this.SourceSheet.aher + 1)).CopyTo(record, 12);
        BitConverter.GetBytes(0u).CopyTo(record, 16);
        for (int i = 0; i < this.RowOffsets.auwn; i++)
        {
            // Each position is shifted by StreamBaseOffset, this record's full length and 20.
            // Example: base 1000, a block at 500 and two blocks (length 24, record 28 bytes) give
            // 1000 + 500 + 28 + 20 = 1548.
            BitConverter.GetBytes((uint)((long)this.StreamBaseOffset + this.RowOffsets[i] + (long)record.Length + 20L)).CopyTo(record, i * 4 + 20);
        }
        this.WriteAtStart(record);
    }

    /// <summary>
    /// Writes a 10-byte record: row, column and the cell's styleIndex.
    /// </summary>
    internal void WriteBlankCell(int row, int column)
    {
        byte[] record = new byte[10];
        BitConverter.GetBytes((ushort)513).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)6).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)row).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)column).CopyTo(record, 6);
        BitConverter.GetBytes(this.SourceSheet.Rows[row][column].styleIndex).CopyTo(record, 8);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Collects the styleIndex of consecutive styled blanks from firstColumn up to the capped
    /// ColumnMax. It writes one 190 record with the row, first column, styles and last column, and
    /// returns that last column. Example: blanks at 3, 4 and 5 give 6 style bytes, a length of 12
    /// and a return value of 5.
    /// </summary>
    internal int WriteMulBlankCells(int row, int firstColumn)
    {
        ByteList formats = new ByteList();
        int lastColumn = (this.SourceSheet.Rows[row].ColumnMax > 255) ? 255 : this.SourceSheet.Rows[row].ColumnMax;
        int column = firstColumn;
        while (column <= lastColumn && this.SourceSheet.Rows[row][column].cellKind == CellType.BLANK && this.SourceSheet.Rows[row][column].styleIndex != 15)
        {
            formats.AddRange(BitConverter.GetBytes(this.SourceSheet.Rows[row][column].styleIndex));
            column++;
        }
        // The loop leaves column one past the run, so it steps back to the last styled blank.
        column--;
        if (column > lastColumn)
        {
            column = lastColumn;
        }
        ByteList record = new ByteList();
        int length = 6 + formats.Count;
        record.AddRange(BitConverter.GetBytes((ushort)190));
        record.AddRange(BitConverter.GetBytes((ushort)length));
        record.AddRange(BitConverter.GetBytes((ushort)row));
        record.AddRange(BitConverter.GetBytes((ushort)firstColumn));
        record.AddRange(formats.ToArray());
        record.AddRange(BitConverter.GetBytes((ushort)column));
        this.WriteBytes(record.ToArray());
        return column;
    }

    /// <summary>
    /// Writes a 253 record with the cell's string index when the shared table is in use and agqg is
    /// 0 or more; otherwise it writes a 516 record with the text inline, encoded by
    /// StringCodec.EncodeWideString.
    /// </summary>
    internal void WriteLabelCell(int row, int column)
    {
        int stringIndex = -1;
        if (this.Context != null && this.Context.auwl > 0)
        {
            stringIndex = this.SourceSheet.Cell(row, column).agqg;
        }
        if (stringIndex >= 0)
        {
            byte[] record = new byte[14];
            BitConverter.GetBytes((ushort)253).CopyTo(record, 0);
            BitConverter.GetBytes((ushort)10).CopyTo(record, 2);
            BitConverter.GetBytes((ushort)row).CopyTo(record, 4);
            BitConverter.GetBytes((ushort)column).CopyTo(record, 6);
            BitConverter.GetBytes(this.SourceSheet.Cell(row, column).styleIndex).CopyTo(record, 8);
            // The 4-byte index fills bytes 10 to 13 of the 14-byte record.
            BitConverter.GetBytes((uint)stringIndex).CopyTo(record, 10);
            this.WriteBytes(record);
            return;
        }
        ByteList label = new ByteList();
        byte[] text = StringCodec.EncodeWideString(this.SourceSheet.Cell(row, column).stringValue);
        int length = 6 + text.Length;
        label.AddRange(BitConverter.GetBytes((ushort)516));
        label.AddRange(BitConverter.GetBytes((ushort)length));
        label.AddRange(BitConverter.GetBytes((ushort)row));
        label.AddRange(BitConverter.GetBytes((ushort)column));
        label.AddRange(BitConverter.GetBytes(this.SourceSheet.Cell(row, column).styleIndex));
        label.AddRange(text);
        this.WriteBytes(label.ToArray());
    }

    internal void WriteNumberCell(int row, int column)
    {
        byte[] record = new byte[18];
        BitConverter.GetBytes((ushort)515).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)14).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)row).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)column).CopyTo(record, 6);
        BitConverter.GetBytes(this.SourceSheet.Rows[row][column].styleIndex).CopyTo(record, 8);
        double value = Convert.ToDouble(this.SourceSheet.Rows[row][column].Value);
        BitConverter.GetBytes(value).CopyTo(record, 10);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Byte 10 holds the value and byte 11 tells which kind: a bool Value writes 1 or 0 with 0, and
    /// anything else writes atiw with 1.
    /// </summary>
    internal void WriteBoolCell(int row, int column)
    {
        byte[] record = new byte[12];
        BitConverter.GetBytes((ushort)517).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)8).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)row).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)column).CopyTo(record, 6);
        BitConverter.GetBytes(this.SourceSheet.Rows[row][column].styleIndex).CopyTo(record, 8);
        if (this.SourceSheet.Rows[row][column].Value is bool)
        {
            record[10] = (byte)(((bool)this.SourceSheet.Rows[row][column].Value) ? 1 : 0);
            record[11] = 0;
        }
        else
        {
            record[10] = this.SourceSheet.Rows[row][column].atiw;
            record[11] = 1;
        }
        this.WriteBytes(record);
    }

    /// <summary>
    /// Writes a 6 record: row, column, style, 8 result bytes chosen by valueTypeCode, atiy as 2
    /// bytes, 4 zero bytes, then the tokens. Existing formulaBytes are used as they are; otherwise
    /// atja is serialized. A shared or array record may follow.
    /// </summary>
    internal void WriteFormulaCell(int row, int column)
    {
        byte[] tokens;
        if (this.SourceSheet.Rows[row][column].formulaBytes != null && this.SourceSheet.Rows[row][column].formulaBytes.Length != 0)
        {
            tokens = this.SourceSheet.Rows[row][column].formulaBytes;
        }
        else
        {
            tokens = FormulaParser.SerializeTokens(this.SourceSheet.Rows[row][column].atja);
        }
        int length = 20 + tokens.Length;
        byte[] record = new byte[4 + length];
        BitConverter.GetBytes((ushort)6).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)row).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)column).CopyTo(record, 6);
        BitConverter.GetBytes(this.SourceSheet.Rows[row][column].styleIndex).CopyTo(record, 8);
        // Codes 0, 1, 2 and 3 write fixed 8-byte patterns, with 1 picking one of two by the bool
        // Value and 2 adding atiw shifted left 16 bits. Code 5 writes Value as a double, and other
        // codes leave the 8 bytes zero.
        switch (this.SourceSheet.Rows[row][column].valueTypeCode)
        {
            case 0:
                BitConverter.GetBytes(18446462598732840960UL).CopyTo(record, 10);
                break;
            case 1:
            {
                ulong value;
                if ((bool)this.SourceSheet.Rows[row][column].Value)
                {
                    value = 18446462598732906497UL;
                }
                else
                {
                    value = 18446462598732840961UL;
                }
                BitConverter.GetBytes(value).CopyTo(record, 10);
                break;
            }
            case 2:
            {
                ulong errorValue = 18446462598732840962UL | ((ulong)this.SourceSheet.Rows[row][column].atiw << 16);
                BitConverter.GetBytes(errorValue).CopyTo(record, 10);
                break;
            }
            case 3:
                BitConverter.GetBytes(18446462598732840963UL).CopyTo(record, 10);
                break;
            case 5:
                BitConverter.GetBytes(Convert.ToDouble(this.SourceSheet.Rows[row][column].Value)).CopyTo(record, 10);
                break;
        }
        BitConverter.GetBytes((ushort)this.SourceSheet.Rows[row][column].atiy).CopyTo(record, 18);
        Array.Copy(tokens, 0, record, 24, tokens.Length);
        this.WriteBytes(record);
        // The byte at offset 2 of formulaBytes picks the follow-up: 2 reads an
        // ExtendedReferenceToken, and 1 reads a ReferenceToken when atiy lacks bit 0x08. Its two
        // indices form a "row!col" key into ahfj or ahfi, and the stored record is written only
        // when that key exists and names this very cell.
        if (this.SourceSheet.Rows[row][column].formulaBytes != null && this.SourceSheet.Rows[row][column].formulaBytes.Length > 2)
        {
            ushort tokenOffset = 2;
            if (this.SourceSheet.Rows[row][column].formulaBytes[(int)tokenOffset] == 2)
            {
                //shared formula
                ExtendedReferenceToken sharedToken = (ExtendedReferenceToken)FormulaToken.Create(this.SourceSheet.Rows[row][column].formulaBytes, tokenOffset);
                uint sharedRow = sharedToken.FirstIndex;
                uint sharedColumn = sharedToken.SecondIndex;
                if (this.SourceSheet.ahfj.allw(sharedRow.ToString() + "!" + sharedColumn.ToString()) && (long)((ulong)sharedRow) == (long)row && (long)((ulong)sharedColumn) == (long)column)
                {
                    this.WriteBytes(this.SourceSheet.ahfj[sharedRow.ToString() + "!" + sharedColumn.ToString()].CopyRecordBytes());
                }
            }
            else if ((this.SourceSheet.Rows[row][column].atiy & 0x08u) != 0x08 && this.SourceSheet.Rows[row][column].formulaBytes[(int)tokenOffset] == 1)
            {
                //array formula
                ReferenceToken arrayToken = (ReferenceToken)FormulaToken.Create(this.SourceSheet.Rows[row][column].formulaBytes, tokenOffset);
                uint arrayRow = arrayToken.FirstIndex;
                uint arrayColumn = arrayToken.SecondIndex;
                if (this.SourceSheet.ahfi.allt(arrayRow.ToString() + "!" + arrayColumn.ToString()) && (long)((ulong)arrayRow) == (long)row && (long)((ulong)arrayColumn) == (long)column)
                {
                    this.WriteBytes(this.SourceSheet.ahfi[arrayRow.ToString() + "!" + arrayColumn.ToString()].CopyRecordBytes());
                }
            }
        }
        // The same follow-up check runs again from atja's first token, with ContainsArrayFormula
        // taking the place of the byte test.
        if (this.SourceSheet.Rows[row][column].atja[0] is ExtendedReferenceToken)
        {
            ExtendedReferenceToken sharedToken = (ExtendedReferenceToken)this.SourceSheet.Rows[row][column].atja[0];
            uint sharedRow = sharedToken.FirstIndex;
            uint sharedColumn = sharedToken.SecondIndex;
            if (this.SourceSheet.ahfj.allw(sharedRow.ToString() + "!" + sharedColumn.ToString()) && (long)((ulong)sharedRow) == (long)row && (long)((ulong)sharedColumn) == (long)column)
            {
                this.WriteBytes(this.SourceSheet.ahfj[sharedRow.ToString() + "!" + sharedColumn.ToString()].CopyRecordBytes());
            }
        }
        else if ((this.SourceSheet.Rows[row][column].atiy & 0x08u) != 0x08 && this.SourceSheet.Rows[row][column].ContainsArrayFormula)
        {
            ReferenceToken arrayToken = (ReferenceToken)this.SourceSheet.Rows[row][column].atja[0];
            uint arrayRow = arrayToken.FirstIndex;
            uint arrayColumn = arrayToken.SecondIndex;
            if (this.SourceSheet.ahfi.allt(arrayRow.ToString() + "!" + arrayColumn.ToString()) && (long)((ulong)arrayRow) == (long)row && (long)((ulong)arrayColumn) == (long)column)
            {
                this.WriteBytes(this.SourceSheet.ahfi[arrayRow.ToString() + "!" + arrayColumn.ToString()].CopyRecordBytes());
            }
        }
    }

    /// <summary>
    /// Writes a 519 record whose body is the cell's stringValue encoded by
    /// StringCodec.EncodeWideString, its length being the encoded byte count.
    /// </summary>
    internal void WriteStringResult(int row, int column)
    {
        ByteList record = new ByteList();
        byte[] text = StringCodec.EncodeWideString(this.SourceSheet.Cell(row, column).stringValue);
        record.AddRange(BitConverter.GetBytes((ushort)519));
        record.AddRange(BitConverter.GetBytes((ushort)text.Length));
        record.AddRange(text);
        this.WriteBytes(record.ToArray());
    }

    /// <summary>
    /// The 18-byte body holds the amjc options, two zero words, the palette index of amjd from
    /// XLSPallette.Index, a zero word, avas at 14, Zoom at 16 and a final zero word.
    /// </summary>
    internal void WriteWindowInfo(Worksheet sheet)
    {
        int length = 18;
        byte[] record = new byte[length + 4];
        BitConverter.GetBytes((ushort)574).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
        ushort options = sheet.ViewOptions.amjc;
        BitConverter.GetBytes(options).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 6);
        BitConverter.GetBytes((ushort)0).CopyTo(record, 8);
        ushort colorIndex = XLSPallette.Index(sheet.ViewOptions.amjd);
        BitConverter.GetBytes(colorIndex).CopyTo(record, 10);
        BitConverter.GetBytes((ushort)sheet.ViewOptions.avas).CopyTo(record, 14);
        BitConverter.GetBytes((ushort)sheet.ViewOptions.Zoom).CopyTo(record, 16);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Stores the zoom as a fraction over 100; for example, 150 writes 150 and 100.
    /// </summary>
    internal void WriteZoom(uint zoom)
    {
        byte[] record = new byte[8];
        BitConverter.GetBytes((ushort)160).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)4).CopyTo(record, 2);
        BitConverter.GetBytes((short)zoom).CopyTo(record, 4);
        BitConverter.GetBytes((short)100).CopyTo(record, 6);
        this.WriteBytes(record);
    }

    /// <summary>
    /// The 10-byte body holds amjj and amjk truncated to ushort, SplitRow, SplitColumn, the
    /// ActivePane byte and a zero byte.
    /// </summary>
    internal void WritePaneInfo(ViewOptions viewOptions)
    {
        byte[] record = new byte[14];
        BitConverter.GetBytes((ushort)65).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)10).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)viewOptions.amjj).CopyTo(record, 4);
        BitConverter.GetBytes((ushort)viewOptions.amjk).CopyTo(record, 6);
        BitConverter.GetBytes((ushort)viewOptions.SplitRow).CopyTo(record, 8);
        BitConverter.GetBytes((ushort)viewOptions.SplitColumn).CopyTo(record, 10);
        record[12] = (byte)viewOptions.ActivePane;
        record[13] = 0;
        this.WriteBytes(record);
    }

    /// <summary>
    /// Builds the body first (pane type byte, top row, left column, Flags, count and each
    /// selection's aidw bytes), then inserts its size and the 29 type in front, so the length
    /// always equals the body.
    /// </summary>
    internal void WriteSelection(PaneRecord2 selection)
    {
        ByteList record = new ByteList();
        record.Add((byte)selection.PaneType);
        record.AddRange(BitConverter.GetBytes((ushort)selection.TopRow));
        record.AddRange(BitConverter.GetBytes((ushort)selection.LeftColumn));
        record.AddRange(BitConverter.GetBytes((ushort)selection.Flags));
        record.AddRange(BitConverter.GetBytes((short)selection.Selections.auuq));
        for (int i = 0; i < selection.Selections.auuq; i++)
        {
            record.AddRange(selection.Selections[i].aidw());
        }
        record.InsertRange(0, BitConverter.GetBytes((ushort)record.Count));
        record.InsertRange(0, BitConverter.GetBytes((ushort)29));
        this.WriteBytes(record.ToArray());
    }

    /// <summary>
    /// The body is columnWidthDefault cast to ushort.
    /// </summary>
    internal void WriteDefaultRowHeight()
    {
        byte[] record = new byte[6];
        BitConverter.GetBytes((ushort)153).CopyTo(record, 0);
        BitConverter.GetBytes((ushort)2).CopyTo(record, 2);
        BitConverter.GetBytes((ushort)this.SourceSheet.columnWidthDefault).CopyTo(record, 4);
        this.WriteBytes(record);
    }

    /// <summary>
    /// Writes ahfk's ranges in 229 records of at most 1027 ranges, 8 bytes each. Example: 2500
    /// ranges give 3 records of 1027, 1027 and 446, and a full record's length is 2 + 8216 = 8218.
    /// Zero ranges write nothing.
    /// </summary>
    internal void WriteMergedCells()
    {
        int block = 0;
        while ((double)block < Math.Ceiling((double)this.SourceSheet.ahfk.avae / 1027.0))
        {
            int count = this.SourceSheet.ahfk.avae - block * 1027;
            if (count > 1027)
            {
                count = 1027;
            }
            byte[] record = new byte[6 + count * 8];
            BitConverter.GetBytes((ushort)229).CopyTo(record, 0);
            BitConverter.GetBytes((ushort)(2 + count * 8)).CopyTo(record, 2);
            BitConverter.GetBytes((ushort)count).CopyTo(record, 4);
            for (int i = 0; i < count; i++)
            {
                int index = block * 1027 + i;
                BitConverter.GetBytes((ushort)this.SourceSheet.ahfk[index].FirstRow).CopyTo(record, 6 + i * 8);
                BitConverter.GetBytes((ushort)this.SourceSheet.ahfk[index].LastRow).CopyTo(record, 8 + i * 8);
                BitConverter.GetBytes((ushort)this.SourceSheet.ahfk[index].FirstColumn).CopyTo(record, 10 + i * 8);
                BitConverter.GetBytes((ushort)this.SourceSheet.ahfk[index].LastColumn).CopyTo(record, 12 + i * 8);
            }
            this.WriteBytes(record);
            block++;
        }
    }

    /// <summary>
    /// Writes one HyperLinkRecord per link, each followed by a HyperLinkTooltipRecord when its
    /// ScreenTip is neither null nor empty.
    /// </summary>
    internal void WriteHyperlinks()
    {
        HyperLinks hyperlinks = this.SourceSheet.Hyperlinks;
        if (hyperlinks != null && this.SourceSheet.Hyperlinks.Count > 0)
        {
            for (int i = 0; i < this.SourceSheet.Hyperlinks.Count; i++)
            {
                HyperLinkRecord linkRecord = new HyperLinkRecord(this.SourceSheet.Hyperlinks[i]);
                this.WriteBytes(linkRecord.CopyRecordBytes());
                if (this.SourceSheet.Hyperlinks[i].ScreenTip != null && this.SourceSheet.Hyperlinks[i].ScreenTip != string.Empty)
                {
                    HyperLinkTooltipRecord tooltipRecord = new HyperLinkTooltipRecord(this.SourceSheet.Hyperlinks[i]);
                    this.WriteBytes(tooltipRecord.CopyRecordBytes());
                }
            }
        }
    }
}
