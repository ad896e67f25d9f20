/*
 * Turns a page's captured rendering snapshots into plain text, and draws vector snapshots onto a
 * System.Drawing Graphics surface; it also has small helpers for annotations, font CSS and URI
 * escaping. parseTextWithFormatting walks the grid of cell groups built by PrepareTableStructure
 * row by row, padding each cell with spaces estimated from horizontal gaps and adding line breaks
 * from vertical gaps. parseText instead walks a flat snapshot list, can clip character by
 * character to the extraction rectangle, and feeds the search text map through
 * search_AddFullPageTextFromSnapshotObject. DrawVector either paints fills, strokes and shadings
 * or, in simulate mode, returns line bounds collected by ExtractLinesFromPath. Both text paths
 * read shared converter state such as extractionx0..extractiony1, RectanglePrecisionChar and the
 * OCR mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.Drawing;

using PDFCore.Font;
using PDFCore.Text;
using PDFCore.Rendering;
using PDFCore.Utils;
using PDFCore.Imaging;
using PDFCore.Native;
using PDFCore.ScriptUtils;
using PDFCore.Json;
using PDFCore.Forms;

namespace PDFCore.Converter
{
    // Base class holding settings for extraction and image generation.
    // Used by various output classes.
    internal partial class PDFConverterBase : IDisposable
    {
        // parse text and take into account formatting like paragraphs and indents to give output that 
        //closely matches format on pdf page
        protected string parseTextWithFormatting()
        {
            StringBuilder pageText_parsed = new StringBuilder();

            // When set (whole-page extraction, either repaired-font OCR mode, or an image
            // document), cells are neither filtered against the extraction rectangle nor clipped
            // per character.
            bool parseWholeTable = IsExtractingWholePage() || OCRModeToUse == OCRMode.TextFromImagesAndVectorsAndRepairedFonts || OCRModeToUse == OCRMode.TextFromRepairedFontsOnly || doc.DocumentType == DocumentType.Image;

            // This prepares data in a collection by grouping snapshots which are fragments of text
            // so that we can pass all fragments from one table row to one processing function.

            PrepareTableStructure();

            // Space width in page units used to turn gaps into space counts. It is re-measured
            // only at the first written cell of each row, so later cells in that row reuse that
            // row's estimate, and the value carries over between rows.
            double currentSpaceWidth = 4;

            // begin to iterate through the rows of table data

            int row_count = TableArrayRowCount();

            // Last cell written in the previous row; the same-font test against it controls hyphen
            // removal across rows.
            PDFRenderingSnapshotGroup prevgroup = null;
            // First cell written in the current row; it becomes prevrealgroup when the row ends.
            PDFRenderingSnapshotGroup prevcellgroup = null;
            // First written cell of the previous row; its vertical distance to the current row's
            // first cell decides how many blank lines are emitted.
            PDFRenderingSnapshotGroup prevrealgroup = null;

            for (int row = 0; row < row_count; row++)
            {

                StringBuilder rowTextContainer = new StringBuilder();

                // Last cell written in this row. It stays null until a cell is written, and that
                // null selects the left-margin formula for the first cell.
                PDFRenderingSnapshotGroup prevgroupi = null;

                int column_count = TableArrayColumnCountInRow(row);
                for (int column = 0; column < column_count; column++)
                {
                    StringBuilder cellTextContainer = new StringBuilder();


                    // Null for empty grid positions; those positions and image snapshots add
                    // nothing to the row.
                    PDFRenderingSnapshotGroup cellgroup = getPDFGroupForCellInTable(row, column);


                    if (cellgroup != null && !cellgroup.Snapshot.IsImage)
                    {
                        if (!parseWholeTable)
                        {
                            if (RectanglePrecisionChar == false)
                            {
                                // Start[2] is the translation row of the start matrix, so this
                                // tests the text origin against the extraction rectangle and drops
                                // the whole cell if the origin lies outside. With
                                // RectanglePrecisionChar on, clipping happens per character inside
                                // getPDFGroupMultilineContent instead (third argument true).
                                if (cellgroup.Snapshot.Start[2][0] < extractionx0 || cellgroup.Snapshot.Start[2][0] > extractionx1 || cellgroup.Snapshot.Start[2][1] < extractiony0 || cellgroup.Snapshot.Start[2][1] > extractiony1) continue;
                            }
                        }
                        if (!parseWholeTable && RectanglePrecisionChar == true)
                        {
                            cellTextContainer.Append(getPDFGroupMultilineContent(cellgroup, true, true));
                        }
                        else
                        {
                            cellTextContainer.Append(getPDFGroupMultilineContent(cellgroup, true, false));
                        }

                        // Empty cells are skipped unless they come from a form control; such a
                        // cell still takes part in spacing and can become prevgroupi.
                        if (cellTextContainer.Length == 0 && !cellgroup.Snapshot.IsControlSourceType) continue;
                        string cleanedCellContents = PDFUtils.RemoveDoubleSpaces(cellTextContainer.ToString());
                        // The builder is rebuilt from the collapsed text so the padding and
                        // character replacement below work on the cleaned contents.
                        cellTextContainer = null; cellTextContainer = new StringBuilder(cleanedCellContents);

                        int numSpacesBeforeCellContents = 0;

                        if (prevgroupi == null)
                        {
                            // Measures from the extraction left edge. Example: cell left 112,
                            // extractionx0 100, average space width 4 gives 12/4 = 3 leading
                            // spaces. Math.Round rounds halves to even, so 2.5 becomes 2.
                            currentSpaceWidth = cellgroup.Snapshot.CalculateAvgSpaceWidthFromSnapshot();
                            double deltaleft = cellgroup.PDFCell.Left - extractionx0;
                            numSpacesBeforeCellContents = (int)Math.Round(deltaleft / currentSpaceWidth);
                        }
                        else
                        {
                            // Gap from the previous cell's right edge; Math.Abs keeps overlapping
                            // cells from producing a negative count. Example: previous right 150,
                            // this left 158, width 4 gives 2 spaces.
                            numSpacesBeforeCellContents = (int)Math.Round(Math.Abs(cellgroup.PDFCell.Left - prevgroupi.PDFCell.Right) / currentSpaceWidth);
                        }

                        // A zero-width gap would glue two words together, so one space is forced
                        // unless the row already ends with a space or the cell starts with one.
                        if (numSpacesBeforeCellContents == 0)
                        {
                            if (rowTextContainer.Length > 0 && cellTextContainer.Length > 0)
                            {
                                if (rowTextContainer[rowTextContainer.Length - 1] != ' ' && cellTextContainer[0] != ' ')
                                {
                                    numSpacesBeforeCellContents = 1;
                                }
                            }
                        }
                        if (numSpacesBeforeCellContents > 0)
                        {
                            // "".PadLeft(n) yields a string of n spaces placed before the cell
                            // text.
                            cellTextContainer.Insert(0, "".PadLeft(numSpacesBeforeCellContents));
                        }
                        // Runs after padding, so the inserted spaces are part of the text it
                        // processes.
                        PDFUtils.replaceLowOrderASCII(cellTextContainer);
                        rowTextContainer.Append(cellTextContainer);

                        // Only the first written cell of the row is recorded here; the line-break
                        // calculation measures from it.
                        if (prevcellgroup == null)
                        {
                            prevcellgroup = cellgroup;
                        }
                        prevgroupi = cellgroup;
                    }
                }
                int numBreakIntervals = 0;
                if (PreserveFormattingOnTextExtraction_recreateLineBreaks == true)
                {
                    if (prevrealgroup != null && prevcellgroup != null)
                    {
                        // Divides the number of line-break intervals between the previous row's
                        // first cell and this row's first cell by the intervals per line break (at
                        // least 1), then floors. Example: 5 intervals with 2 per break gives
                        // floor(2.5) = 2 CRLFs.
                        numBreakIntervals = (int)Math.Floor((float)(prevcellgroup.Snapshot.CalculateNumOfLineBreakIntervalsAfterPrevious(prevrealgroup.Snapshot) / (float)Math.Max(1, PreserveFormattingOnTextExtraction_IntervalsPerLineBreak)));
                        for (int i = 0; i < numBreakIntervals; i++)
                        {
                            pageText_parsed.Append("\r\n");
                        }
                    }
                }

                // Compares this row's first cell with the previous row's last cell. The result
                // reaches OutputTextAddElement only when AutoRemoveHyphenation is on, so a hyphen
                // between rows is removed only when both runs share a font.
                bool sameFont = false;
                if (prevgroup != null && prevcellgroup != null)
                {
                    sameFont = prevcellgroup.Snapshot.SameFont(prevgroup.Snapshot);
                }
                else
                {
                    sameFont = false;
                }
                // Order matters: prevrealgroup must take prevcellgroup before it is cleared. A row
                // with no written cells sets prevrealgroup to null, so the next row emits no
                // computed breaks.
                prevrealgroup = prevcellgroup;
                prevcellgroup = null;
                prevgroup = prevgroupi;

                string contents = rowTextContainer.ToString();
                // When explicit breaks were appended, the row is added raw after one more CRLF.
                // Otherwise OutputTextAddElement joins it to the page text and decides separators
                // and hyphenation.
                if (numBreakIntervals == 0)
                {
                    PDFUtils.OutputTextAddElement(ref pageText_parsed, contents, false, AutoRemoveHyphenation == true ? sameFont : false, true, search_wordMatchingPunctuationMarks, false, false);
                }
                else
                {
                    pageText_parsed.Append("\r\n" + contents);
                }
            }
            // Only trailing whitespace is trimmed, so the first row's leading indentation is kept.
            return pageText_parsed.ToString().TrimEnd();
        }

        private void search_AddFullPageTextFromSnapshotObject(string contentString, int objectIndex, int contentOffsetStart)
        {
            // Records where this snapshot's text lands in search_fullPageText: the snapshot index,
            // the starting character inside the snapshot, and the text length before any joining.
            TextMapElementForSearch newMapElement = new TextMapElementForSearch();
            newMapElement.sourceSnapshotIndex = objectIndex;
            newMapElement.contentBoundLeft = contentOffsetStart;
            newMapElement.contentLength = contentString.Length;
            bool hyphenationDetection = false;
            // If the page text so far ends in a hyphen preceded by a word character, the text is
            // cut back to the hyphen position. This removes the hyphen, and the new content
            // continues the word directly.
            if (search_fullPageText.Length > 0)
            {
                int indexOfTrailingHypen = PDFUtils.FindIndexOfTrailingHyphen(search_fullPageText);
                if (indexOfTrailingHypen > -1 && search_fullPageText.Length > 2
                    && PDFUtils.IsValidCharForWord(search_fullPageText[indexOfTrailingHypen - 1], search_wordMatchingPunctuationMarks))
                {
                    search_fullPageText.Length = indexOfTrailingHypen;
                    hyphenationDetection = true;
                }
            }
            // Without hyphen joining, one space separates the pieces unless one side already has a
            // space at the join.
            if (!hyphenationDetection && search_fullPageText.Length > 0 && !PDFUtils.EndsWith(search_fullPageText, ' ') && !PDFUtils.StartsWith(contentString, ' '))
            {
                search_fullPageText.Append(' ');
            }
            // Taken after truncation or separator insertion, so the offset points at the first
            // character of contentString.
            newMapElement.startOffsetInsideFullPageText = search_fullPageText.Length;
            search_fullPageText.Append(contentString);
            search_fullPageTextObjectsIndexesMap.Add(newMapElement);
        }

        //parse text from vector and text pdfpaths
        protected string parseText(List<PDFRenderingSnapshot> pageobjects)
        {
            // Same flag as in parseTextWithFormatting: it disables rectangle filtering and
            // per-character clipping.
            bool parseWholeTable = IsExtractingWholePage() || OCRModeToUse == OCRMode.TextFromImagesAndVectorsAndRepairedFonts || OCRModeToUse == OCRMode.TextFromRepairedFontsOnly || doc.DocumentType == DocumentType.Image;
            // previous is the last text snapshot that was output; it drives paragraph unwrapping,
            // row-change and spacing decisions.
            PDFRenderingSnapshot previous = null;
            PDFRenderingSnapshot current = null;
            StringBuilder pageText_parsed = new StringBuilder();


            // Local copies of the extraction rectangle: x2..x3 is the horizontal range and y2..y3
            // the vertical range.
            double x2 = extractionx0;
            double x3 = extractionx1;
            double y2 = extractiony0;
            double y3 = extractiony1;
            for (int objcount = 0; objcount < pageobjects.Count; objcount++)
            {
                current = pageobjects[objcount];

                // Images skip the blank-content test, but everything after is guarded by !IsImage,
                // so images produce no text and never become previous.
                if (current.IsImage)
                {
                }
                else
                {
                    bool hasContent = true;
                    if (hasContent)
                    {
                        // The flag becomes true at the first non-space character. Empty strings or
                        // strings of only spaces such as "   " skip the snapshot.
                        hasContent = false;
                        string firstlinestripped = current.Content;

                        foreach (char dd in firstlinestripped)
                        {
                            if (dd != ' ')
                            {
                                hasContent = true; break;
                            }
                        }
                    }
                    if (!hasContent)
                    {
                        continue;
                    }
                }
                if (!current.IsImage)
                {
                    if (!parseWholeTable)
                    {
                        if (RectanglePrecisionChar == false)
                        {
                            // Same origin-in-rectangle test as in the formatted parser, applied to
                            // the whole snapshot.
                            if (current.Start[2][0] < x2 || current.Start[2][0] > x3 || current.Start[2][1] < y2 || current.Start[2][1] > y3) continue;
                        }
                    }
                    if (current.Font.isBase14Font)
                    {
                        // Base-14 fonts with no /Encoding entry have each character mapped through
                        // unEncode. Content is overwritten, so later uses, including the search
                        // map, see the mapped text.
                        if (current.Font.Dictionary["/Encoding"] == null)
                        {
                            StringBuilder sbNewContent = new StringBuilder();
                            foreach (char c in current.Content)
                            {
                                sbNewContent.Append(current.Font.unEncode(c));
                            }
                            current.Content = sbNewContent.ToString();
                        }
                    }

                    // Glyph advances at or below this width are treated as too small to output
                    // when ExtractShadowLikeText is off.
                    double minAllowedForOutpuOfSingleChar = current.GetMinAllowedWidthPerSingleChar();

                    if (!parseWholeTable && RectanglePrecisionChar == true)
                    {
                        //only include string if its within the region

                        PDFMatrix _Matrix = current.Start.newCopy();

                        // adjustXY corrects the copied origin for AutoRotateAngle; only the
                        // corrected yy is used in the tests below.
                        double xx = _Matrix[2][0];
                        double yy = _Matrix[2][1];
                        adjustXY((double)AutoRotateAngle, current, ref xx, ref yy);
                        StringBuilder sb = new StringBuilder();
                        // Index of the first character whose start lies inside the rectangle, or
                        // -1 if none; it becomes contentOffsetStart in the search map.
                        int startingCharsIndex = -1;
                        // stringwidths holds one advance per character, and the loop walks the
                        // copied text matrix forward through them.
                        for (int j = 0; j < current.stringwidths.Count; j++)
                        {
                            bool charIsInside = false;
                            // The character's start point must lie within the rectangle.
                            if (_Matrix[2][0] >= x2 && _Matrix[2][0] <= x3 && yy >= y2 && _Matrix[2][1] <= y3)
                            {
                                charIsInside = true;
                                // starting character index for autoextraction
                                if (startingCharsIndex == -1)
                                {
                                    startingCharsIndex = j;
                                }
                            }
                            // Advances the matrix by character spacing plus the absolute glyph
                            // width, so the matrix now sits at the character's end point.
                            _Matrix = _Matrix.updateMatrix(current.getTc + Math.Abs(current.stringwidths[j]));
                            if (charIsInside)
                            {
                                // A character is kept only if both its start and end points lie
                                // inside the rectangle. Example: with x range 100..200, a glyph
                                // starting at 198 with width 5 ends at 203 and is left out.
                                if (_Matrix[2][0] >= x2 && _Matrix[2][0] <= x3 && yy >= y2 && _Matrix[2][1] <= y3)
                                {
                                    //filter "SmallNonSpaceString"
                                    if (ExtractShadowLikeText || (ExtractShadowLikeText == false && Math.Abs(current.stringwidths[j]) > minAllowedForOutpuOfSingleChar))
                                    {
                                        // Uses the same index j as stringwidths, so the content
                                        // and the widths list are read in step.
                                        sb.Append(current.ContentAsStringBuilder[j]);
                                    }
                                }
                            }
                        }

                        string bufferContents = sb.ToString();
                        if (current.IsControlSourceType)
                        {
                            // Form-control snapshots turn the captured characters into their
                            // displayed value text.
                            bufferContents = current.GetControlValueAsText(bufferContents);
                        }
                        if (RTLTextAutoDetectionEnabled)
                        {
                            // needed for hebrew arabic if only part of the text is captured
                            // this reverses it so that the output is in the right order
                            bufferContents = PDFUtils.ReverseArabicHebrewWordsIfAny(bufferContents);
                        }
                        // The search map receives the text before trimming, with offsets measured
                        // from startingCharsIndex.
                        if (search_EnableTextCoordinatesMapGeneration == true) search_AddFullPageTextFromSnapshotObject(bufferContents, objcount, startingCharsIndex);
                        if (TrimSpaces) bufferContents = bufferContents.Trim();
                        // The unwrap flag is true only when unwrapping is enabled, a previous
                        // snapshot exists, it does not end in a period, and this snapshot
                        // continues its paragraph. The next flags mark a row change and a nonzero
                        // computed spacing from the previous snapshot.
                        PDFUtils.OutputTextAddElement(ref pageText_parsed, bufferContents, _unwrapText && previous != null && !PDFUtils.EndsWith(previous.Content, '.', true) && current.IsNextLineInParagraph(previous), AutoRemoveHyphenation, search_wordMatchingPunctuationMarks, !current.SameRow(previous), (current.CalculateNumberOfSpacesBetweenObjects(previous, SpaceWidthMultipleNewColumn) > 0));
                    }
                    else
                    {
                        string bufferContents = current.Content;
                        if (TrimSpaces)
                        {
                            if (ExtractShadowLikeText)
                            {
                                bufferContents = bufferContents.Trim();
                            }
                            else
                            {
                                // With shadow-like text excluded, invisible or tiny symbols are
                                // removed before trimming.
                                bufferContents = current.GetContentCleanedFromInvisibleOrSmallSymbols().Trim();
                            }
                        }
                        else
                        {
                            if (ExtractShadowLikeText == false)
                            {
                                bufferContents = current.GetContentCleanedFromInvisibleOrSmallSymbols();
                            }
                            //else keep buffercontents unchanged
                        }
                        if (RTLTextAutoDetectionEnabled)
                        {
                            // needed for hebrew arabic if only part of the text is captured
                            // this reverses it so that the output is in the right order
                            bufferContents = PDFUtils.ReverseArabicHebrewWordsIfAny(bufferContents);
                        }
                        PDFUtils.OutputTextAddElement(ref pageText_parsed, bufferContents, _unwrapText && previous != null && !PDFUtils.EndsWith(previous.Content, '.', true) && current.IsNextLineInParagraph(previous), AutoRemoveHyphenation, search_wordMatchingPunctuationMarks, !current.SameRow(previous), (current.CalculateNumberOfSpacesBetweenObjects(previous, SpaceWidthMultipleNewColumn) > 0));
                        // Here the map receives the raw Content with offset 0, not the cleaned or
                        // trimmed text, so map lengths follow the snapshot's full content.
                        if (search_EnableTextCoordinatesMapGeneration == true) search_AddFullPageTextFromSnapshotObject(current.Content, objcount, 0);
                    }

                    // Only text snapshots that passed every filter become previous.
                    previous = current;
                }
            }

            // replace the ligature characters U+FB00 - U+FB04 with their plain letters
            string ufb02comb = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 0x02 });
            string ufb01comb = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 0x01 });
            string ufb00comb = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 0x00 });
            string ufb03comb = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 0x03 });
            string ufb04comb = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 0x04 });
          
            // Each ligature is one distinct character, so the order of these replacements does not
            // change the result.
            pageText_parsed.Replace(ufb02comb, "fl");
            pageText_parsed.Replace(ufb01comb, "fi");
            pageText_parsed.Replace(ufb00comb, "ff");
            pageText_parsed.Replace(ufb03comb, "ffi");
            pageText_parsed.Replace(ufb04comb, "ffl");

            // In region mode, spaces and line breaks are trimmed from both ends; whole-page output
            // is returned untouched.
            if (!parseWholeTable)
                return pageText_parsed.ToString().Trim(new char[] { ' ', '\r', '\n' });

            return pageText_parsed.ToString();
        }

        // Contraption to retrieve annotations in pdf document. Used by svg and html output conversion mainly.
        internal static PDFDictionary[] getAnnots(PDFDocument doc, PDFDictionary pageDict)
        {

            ArrayList at = new ArrayList();
            // /Annots holds either an inline array "[...]" or an indirect reference whose first
            // token is the object number.
            string an = pageDict["/Annots"];

            if (an != null)
            {
                if (!PDFUtils.StartsWith(an, '['))
                {
                    string id = an.Split(' ')[0];
                    int docID = PDFUtils.IntParseFast(id);

                    // A negative offset means the object has no direct file position. The object
                    // streams are searched instead, and the first one containing that number
                    // supplies the text.
                    int offset = doc.getOffsetFromID(docID);
                    if (offset < 0)
                    {
                        foreach (PDFObjectStm objStm in doc.objstmobjects)
                        {
                            if (objStm.Contains(docID.ToString()))
                            {
                                an = objStm[docID.ToString()];
                                break;
                            }
                        }
                    }
                    else
                    {
                        doc.docstream.Seek((long)offset, System.IO.SeekOrigin.Begin);
                        PDFDictionary anndict2 = null;

                        // If the object at the offset parses as a dictionary, the reference names
                        // a single annotation and is wrapped into a one-element array. Otherwise
                        // the returned object body, expected to be the array, is used.
                        string antmp2 = doc.ReadObjectHeader(out docID, out anndict2);
                        if (anndict2 != null)
                        {
                            an = "[" + an + "]";
                        }
                        else
                        {
                            an = antmp2;
                        }
                    }

                }
                // Line breaks become spaces, the outer brackets are cut off, and repeated spaces
                // are collapsed, so splitting on a space yields clean tokens.
                an = an.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ").Trim();
                an = an.Substring(1, an.Length - 2).Trim();
                while (an.IndexOf("  ") > -1)
                {
                    an = an.Replace("  ", " ");
                }
                // Tokens come in triples of number, generation and R, so every third token is an
                // object number. Example: "[12 0 R 15 0 R]" yields objects 12 and 15.
                string[] anns = an.Split(' ');
                // Fewer than three tokens yields an empty result.
                if (anns.Length > 2)
                {
                    for (int i = 0; i < anns.Length; i += 3)
                    {
                        PDFDictionary d = doc.getDictionaryFromID(PDFUtils.IntParseFast(anns[i]));
                        // Each dictionary is tagged with /MyAdictId, holding its object number as
                        // text.
                        d.Add("/MyAdictId", anns[i]);
                        at.Add(d);
                    }
                }
            }
            // Returns an empty array when the page has no /Annots entry.
            return ((PDFDictionary[])at.ToArray(typeof(PDFDictionary)));
        }
        // Return text height css in pixels for given character snapshot
        protected string getFontSizeCSS(PDFRenderingSnapshot s)
        {
            double y = getFontPx(s);
            // Example: 11.6 scaled px gives "font-size:12px;". Math.Round rounds halves to even,
            // so 12.5 gives 12.
            return "font-size:" + (int)Math.Round(y, 0) + "px;";
        }

        // Return font height in pixels (scaled) given character snapshot
        protected double getFontPx(PDFRenderingSnapshot s)
        {
            // The unscaled pixel size is multiplied by the converter-wide fontscale.
            return s.getFontSizePXUnscaled() * fontscale;
        }


        // escape data string from text: e.g. change '/' symbol to '%2F'
        // used by svg converter for parameters in the uri
        public string EscapeDataString(string data)
        {
            // Characters matching Unreserved are copied as is; all others become % plus the
            // uppercase hex of the UTF-16 code unit. Example: '/' (0x2F) gives "%2F". x2 is only a
            // minimum width, so U+20AC gives "%20AC".
            StringBuilder stringBuilder = new StringBuilder();
            foreach (char ch in data)
            {
                if (Unreserved.IsMatch(ch.ToString()))
                {
                    stringBuilder.Append(ch);
                }
                else
                {
                    stringBuilder.Append("%");
                    stringBuilder.Append(string.Format("{0:x2}", (int)ch).ToUpper());
                }
            }
            return stringBuilder.ToString();
        }


        // returns the bounds of the line segments in the path
        private static RectangleF[] ExtractLinesFromPath(System.Drawing.Drawing2D.GraphicsPath gp)
        {
            // Up to two attempts are made. An exception discards the partial list and retries, and
            // null is returned after two failures.
            for (int retries = 0; retries < 2; retries++)
            {
                try
                {
                    var lines = new List<RectangleF>();
                    System.Drawing.Drawing2D.GraphicsPathIterator gpi = new System.Drawing.Drawing2D.GraphicsPathIterator(gp);
                    gpi.Rewind();
                    while (true)
                    {
                        int startIndex, endIndex;
                        bool isClosed;
                        // NextSubpath returns 0 when no subpaths remain, which ends the walk.
                        if (gpi.NextSubpath(out startIndex, out endIndex, out isClosed) == 0)
                        {
                            break;
                        }
                        byte pathType = 0;
                        int pathTypeStartIndex, pathTypeEndIndex;
                        // NextPathType is called once per subpath, so only the first run of equal
                        // point types in each subpath is examined.
                        if (gpi.NextPathType(out pathType, out pathTypeStartIndex, out pathTypeEndIndex) == 0)
                        {
                            break;
                        }
                        // Type 1 is a straight-line point run; curve runs add nothing.
                        if (pathType == 1)
                        {
                            PointF[] points = new PointF[gpi.Count];
                            byte[] types = new byte[gpi.Count];
                            // Buffers are sized to the whole path's point count, and CopyData
                            // returns how many points the run filled, so the trimmed arrays keep
                            // just that run.
                            int pointsBegin = gpi.CopyData(ref points, ref types, pathTypeStartIndex, pathTypeEndIndex);
                            PointF[] Trimmedpoints = new PointF[pointsBegin];
                            byte[] TrimmedPathTypes = new byte[pointsBegin];
                            for (int i = 0; i < pointsBegin; i++)
                            {
                                Trimmedpoints[i] = points[i];
                                TrimmedPathTypes[i] = types[i];
                            }
                            // The run's bounds become one rectangle; a horizontal or vertical
                            // segment gives a zero-height or zero-width rectangle.
                            using (System.Drawing.Drawing2D.GraphicsPath gp4 = new System.Drawing.Drawing2D.GraphicsPath(Trimmedpoints, TrimmedPathTypes))
                            {
                                var bounds = gp4.GetBounds();
                                lines.Add(bounds);
                            }
                            points = null;
                            types = null;
                            Trimmedpoints = null;
                            TrimmedPathTypes = null;
                        }
                    }
                    return lines.ToArray();
                }
                catch
                {
                    //.NET was stupid enough to crash sometimes
                    continue;
                }
            }
            return null;
        }
        // draw pdfvector to pdf output buffer
        protected RectangleF[] DrawVector(ref PDFRenderingSnapshot current, ref Graphics g)
        {
            // Draws for real, so the return value is null apart from the shading case with no
            // brush, which is also null.
            return DrawVector(ref current, ref g, false);
        }

        // draw pdfvector to pdf output buffer
        protected RectangleF[] DrawVector(ref PDFRenderingSnapshot current, ref Graphics g, bool SimulateOnly)
        {
            // In simulate mode nothing is drawn and g is not configured; the method returns the
            // rectangles of the line runs it would paint. Real drawing returns null.
            if (!SimulateOnly)
            {
                SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
            }
            var lines = new List<RectangleF>();

            // Shading snapshots are marked by the Content "shading" and fill the most recent
            // clipping path.
            if (current.Content == "shading")
            {
                // For rotation angle θ, boundingx0 and boundingy0 are mixed by |sin θ| and |cos
                // θ|. Example: at 90° trunheight equals boundingx0 and trunwidth equals
                // boundingy0; at 0° they are unchanged.
                double trunheight = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
                double trunwidth = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
                // Uses the last clipping path. Setting FillMode to Winding changes that path
                // object inside the graphics state.
                System.Drawing.Drawing2D.GraphicsPath clippath = current.GraphicsState.clippingpaths[current.GraphicsState.clippingpaths.Count - 1];
                clippath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                Brush shadingBrush = current.shading.getBrush(current.Start, coordinatescalex, coordinatescaley, Height, trunwidth, trunheight);
                // With no brush, the method returns null even in simulate mode, so no rectangles
                // are reported.
                if (shadingBrush == null)
                {
                    return null;
                }
                if (current.shading.ExtraClip != null)
                {
                    if (SimulateOnly)
                    {
                        //could be improved by generating simplified, straight path
                        lines.AddRange(ExtractLinesFromPath(clippath));
                    }
                    else
                    {
                        // The background fills the whole clip path first; the shading then paints
                        // only where ExtraClip also intersects. The previous clip is restored so
                        // later drawing is not confined.
                        g.FillPath(current.shading.Background, clippath);
                        Region preclip = g.Clip;
                        g.SetClip(current.shading.ExtraClip, System.Drawing.Drawing2D.CombineMode.Intersect);
                        g.FillPath(shadingBrush, clippath);
                        g.Clip = preclip;
                    }
                }
                else
                {
                    if (SimulateOnly)
                    {
                        lines.AddRange(ExtractLinesFromPath(clippath));
                    }
                    else
                    {
                        g.FillPath(shadingBrush, clippath);
                    }
                }
                if (SimulateOnly)
                {
                    return lines.ToArray();
                }
                return null;
            }
            // Builds device-space fill and stroke paths from the bounding box, coordinate scales,
            // output height, rotation angle and extra offset.
            PDFPath converted = PDFVectorRendering.MakeDotNetVectors(ref current, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, Height, AutoRotateAngle, ExtraOffset);
            // Either fill flag triggers a fill. Stroke is tested separately, so a snapshot can be
            // filled and then stroked.
            if ((current.VectorOperator & PDFUtils.VectorOperator.FillEvenOdd) == PDFUtils.VectorOperator.FillEvenOdd || (current.VectorOperator & PDFUtils.VectorOperator.FillZero) == PDFUtils.VectorOperator.FillZero)
            {
                if (SimulateOnly)
                {
                    lines.AddRange(ExtractLinesFromPath(converted.fillpath));
                }
                else
                {
                    System.Drawing.Brush f = null;
                    // For a pattern colorspace, the pattern name is the text after the last '/'.
                    // An empty name falls back to a solid brush in the fill color.
                    if (PDFUtils.StartsWith(current.GraphicsState.ncolorspace, "/Pattern"))
                    {
                        string patname = current.GraphicsState.ncolorspace;
                        patname = patname.Substring(patname.LastIndexOf("/") + 1);
                        if (patname != "")
                        {
                            PDFPatternColorspace fpat = new PDFPatternColorspace(patname, doc, current.Start, this);
                            f = fpat.Brush(current.GraphicsState.scn, current.GraphicsState.SCN);
                        }
                        else
                        {
                            f = new System.Drawing.SolidBrush(current.GraphicsState.scn);
                        }
                    }
                    else
                    {
                        f = new System.Drawing.SolidBrush(current.GraphicsState.scn);
                    }
                    // The even-odd operator maps to Alternate; nonzero filling maps to Winding.
                    if ((current.VectorOperator & PDFUtils.VectorOperator.FillEvenOdd) == PDFUtils.VectorOperator.FillEvenOdd)
                    {
                        converted.fillpath.FillMode = System.Drawing.Drawing2D.FillMode.Alternate;
                    }
                    else
                    {
                        converted.fillpath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
                    }
                    g.FillPath(f, converted.fillpath);
                    f.Dispose();
                }
            }

            if ((current.VectorOperator & PDFUtils.VectorOperator.Stroke) == PDFUtils.VectorOperator.Stroke)
            {
                if (SimulateOnly)
                {
                    lines.AddRange(ExtractLinesFromPath(converted.strokepath));
                }
                else
                {
                    // Pen width is the line width times ScaleFactor times the mean of the matrix
                    // scales. Results below 1 use 0.511 instead. Example: width 0.2, ScaleFactor
                    // 2, scales 1 gives 0.4, so the pen becomes 1.022.
                    double preadjustedwidth = current.GraphicsState.linewidth * ScaleFactor * (current.Start.HScale + current.Start.VScale) / 2;
                    if (preadjustedwidth < 1d)
                    {
                        preadjustedwidth = 0.511f * ScaleFactor * (current.Start.HScale + current.Start.VScale) / 2;
                    }
                    System.Drawing.Pen s = new System.Drawing.Pen(current.GraphicsState.SCN, (float)preadjustedwidth);

                    // Cap style 0 gives flat, 1 round and 2 square caps; other values leave the
                    // Pen defaults.
                    switch (current.GraphicsState.linecap)
                    {
                        case 0: //butt caps
                            s.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                            s.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                            s.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
                            break;

                        case 1: //round cap
                            s.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            s.DashCap = System.Drawing.Drawing2D.DashCap.Round;
                            s.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            break;

                        case 2: //projecting square cap
                            s.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                            s.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                            s.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
                            break;
                    }
                    switch (current.GraphicsState.linejoin)
                    {
                        case 0:
                            //miter
                            if (current.GraphicsState.miterlimit != -1d)
                            {
                                s.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;

                                s.MiterLimit = (float)(current.GraphicsState.miterlimit * (coordinatescalex + coordinatescaley) / 2);
                            }
                            else
                            {
                                s.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                            }

                            break;

                        case 1:
                            //round
                            s.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                            break;

                        case 2:
                            //bevel
                            s.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
                            // A bevel join also resets both caps to flat, overriding the cap
                            // chosen above.
                            s.EndCap = System.Drawing.Drawing2D.LineCap.Flat;//according to spec
                            s.StartCap = System.Drawing.Drawing2D.LineCap.Flat;//according to spec
                            break;
                    }

                    // The last dash entry is the phase and the others are on/off lengths. GDI+
                    // measures dashes in pen widths, so each is divided by the line width, raised
                    // to 0.511 when under 0.6. Example: [3, 2, 0] with width 1 gives pattern [3,
                    // 2] and offset 0.
                    if (current.GraphicsState.linedash != null && current.GraphicsState.linedash.Length > 1)
                    {
                        s.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                        float[] linedash = current.GraphicsState.linedash;
                        float[] dashPattern = new float[linedash.Length - 1];
                        float ScaledIfAvailablewidth = (float)current.GraphicsState.linewidth;
                        if (ScaledIfAvailablewidth < 0.6f)
                        {
                            ScaledIfAvailablewidth = .511f;
                        }
                        for (int i = 0; i < dashPattern.Length; i++)
                        {
                            dashPattern[i] = linedash[i] / ScaledIfAvailablewidth;
                        }
                        s.DashOffset = linedash[linedash.Length - 1] / ScaledIfAvailablewidth;
                        // A two-entry pattern starting with a zero-length dash gets a dash as long
                        // as its gap. Example: [0, 4] becomes [4, 4].
                        if (dashPattern[0] == 0 && dashPattern.Length == 2)
                        {
                            dashPattern[0] = dashPattern[1] * 1f;
                        }

                        // Odd-length patterns are repeated once, giving an even list of
                        // alternating dashes and gaps. Example: [3] becomes [3, 3].
                        if (dashPattern.Length % 2 == 1)
                        {
                            float[] rep = new float[dashPattern.Length * 2];
                            Array.Copy(dashPattern, 0, rep, 0, dashPattern.Length);
                            Array.Copy(dashPattern, 0, rep, dashPattern.Length, dashPattern.Length);
                            dashPattern = rep;
                        }
                        s.DashPattern = dashPattern;

                    }
                    else
                    {
                        // Without a usable dash array, the pen draws solid lines.
                        s.DashPattern = new float[] { 1.66E+07f, 0.0001f };
                        s.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    }
                    try
                    {
                        // Exceptions from DrawPath are swallowed, so the stroke just goes missing.
                        // The pen is disposed in either case.
                        g.DrawPath(s, converted.strokepath);
                    }
                    catch //things sometimes crash my .net on certain machines when rendering to HTML
                    {
                    }
                    s.Dispose();

                }
            }
            // Only simulate mode returns the collected rectangles.
            if (SimulateOnly)
            {
                return lines.ToArray();
            }
            return null;
        }

        // return the font name in the format needed for html css font family definition.
        // the font is loaded from the pdf and the software has to determine which font family to specify in the
        // output HTML file so that fonts closely match the pdf's fonts
        public string getHTMLFontName(PDFCore.Font.PDFFont font)
        {
            // The leading '/' is stripped to form the cache key, and FontSubstitutionMap is
            // checked first. On a miss, the font's own HTML name is stored under that key, so
            // later fonts with the same base name reuse it. Fonts without a base name are never
            // cached.
            string pdfFontKey = font.BaseFontName;
            if (pdfFontKey != null)
            {
                pdfFontKey = pdfFontKey.TrimStart(new char[] { '/' });
            }
            string ret = null;
            if (pdfFontKey != null)
            {
                ret = FontSubstitutionMap[pdfFontKey] as string;
            }
            if (ret == null)
            {
                ret = font.getHTMLFontName();
                if (pdfFontKey != null)
                {
                    FontSubstitutionMap[pdfFontKey] = ret;
                }
            }
            return ret;
        }

        public string getHTMLFontCSS(PDFCore.Font.PDFFont font)
        {
            // The family name is placed inside single quotes as is.
            return "font-family:'" + getHTMLFontName(font) + "';";
        }

        public static void SetupGraphics(Graphics g, GraphicsTransformationQuality textSmoothingMode, GraphicsTransformationQuality vectorSmoothingMode, GraphicsTransformationQuality imageInterpolationMode)
        {
            // Compositing is always source-over at high quality. Each quality argument maps
            // HighQuality to the slower high-quality GDI+ mode and any other value to the fast
            // mode.
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.TextRenderingHint = textSmoothingMode == GraphicsTransformationQuality.HighQuality ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            g.SmoothingMode = vectorSmoothingMode == GraphicsTransformationQuality.HighQuality ? System.Drawing.Drawing2D.SmoothingMode.HighQuality : System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            g.InterpolationMode = imageInterpolationMode == GraphicsTransformationQuality.HighQuality ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic : System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
        }

    }
}
