/*
 * Finds successive matches of the search string in the page text cached as one string, and turns
 * each match into a SearchResult made of per-snapshot slices with bounds, font and layout data.
 * parseTextForSearch parses the page and keeps copies of the normalized snapshots, and text map
 * entries tie offsets in the cached text to those copies by index. search_lastFoundEndIndex is the
 * cursor between calls, so each FindNext call continues after the previous match. The remaining
 * helpers order, pad and convert rectangles between PDF space, whose origin is bottom left, and
 * .NET space, and shift a text point by font height according to its rotation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using PDFCore.Rendering;
using PDFCore.Utils;
using System.Runtime.CompilerServices;

namespace PDFCore.Converter
{
    partial class PDFConverterBase : IDisposable
    {
        #region Search_functions
        /// <summary>
        /// Returns the next match after the cursor, or null when none remains. The match's
        /// character range is mapped to the text map entries it spans, and one result element is
        /// added for each non-empty slice.
        /// </summary>
        public SearchResult FindNext(bool usepdfcoordinates)
        {
            // An empty pattern is rejected here because it would match with zero length and never
            // move the cursor.
            if (search_stringToFind.Length == 0)
                return null;

            // Only the ExactMatch rejection below loops again; every other path breaks or returns
            // within one pass.
            for (int i = 0; i < 9999999; i++)
            {
                int searchFromIndex = search_lastFoundEndIndex;
                // A cursor at or past the end of the text means the page is exhausted, and the
                // method returns null after the loop.
                if (search_lastFoundEndIndex >= search_fullPageTextCachedAsString.Length)
                    break;
                int foundIndex = -1;
                int foundLength = 0;

                if (search_useregex)
                {
                    // The regex is built once and reused while search_regex is non-null, so a new
                    // pattern or case setting applies only after the field is cleared.
                    if (search_regex == null)
                        search_regex = new Regex(search_stringToFind, search_casesensitive ? RegexOptions.None : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

                    Match match = search_regex.Match(search_fullPageTextCachedAsString, searchFromIndex);
                    if (match.Success)
                    {
                        foundIndex = match.Index;
                        foundLength = match.Length;
                    }
                }
                else
                {
                    foundLength = search_stringToFind.Length;
                    // A case-insensitive plain search lowercases both strings with the current
                    // culture, unlike the culture-invariant option used on the regex path.
                    if (search_casesensitive)
                        foundIndex = search_fullPageTextCachedAsString.IndexOf(search_stringToFind, searchFromIndex);
                    else
                        foundIndex = search_fullPageTextCachedAsString.ToLower().IndexOf(search_stringToFind.ToLower(), searchFromIndex);

                    // wordStart and wordEnd come from PDFUtils, given the edges of the match and
                    // the punctuation marks. The match counts as a whole word only when both
                    // values equal its own edges.
                    if (foundIndex != -1 && search_wordMatchingMode != WordMatchingMode.Off)
                    {
                        bool wordMatched = false;
                        int wordStart = PDFUtils.FindWordStart(search_fullPageTextCachedAsString, foundIndex, search_wordMatchingPunctuationMarks);
                        int wordEnd = PDFUtils.FindWordEnd(search_fullPageTextCachedAsString, foundIndex + foundLength, search_wordMatchingPunctuationMarks);

                        // When either edge differs, ExactMatch moves the cursor past the match and
                        // tries again, while any other mode widens the match to
                        // wordStart..wordEnd. For example, bounds 10 and 19 around a match at 12
                        // of length 4 give index 10 and length 9.
                        if (wordStart != foundIndex || wordEnd != foundIndex + foundLength)
                        {
                            wordMatched = foundIndex != wordStart || foundLength != wordEnd - wordStart;
                            if (search_wordMatchingMode == WordMatchingMode.ExactMatch)
                            {
                                if (wordMatched)
                                {
                                    // Можно попробывать искать дальше
                                    search_lastFoundEndIndex = foundIndex + foundLength;
                                    continue;
                                }
                            }
                            else
                            {
                                foundIndex = wordStart;
                                foundLength = wordEnd - wordStart;
                            }
                        }
                    }
                }

                if (foundIndex != -1)
                {
                    // Moving the cursor to the end of the match means the next call starts after
                    // it, so overlapping matches are not returned.
                    search_lastFoundEndIndex = foundIndex + foundLength;

                    // Find the index of text container containing the start of found text
                    // In case there is no match text remainder is found from this index and beyond
                    int fromTextMapIndex = -1;
                    // The scan relies on map entries being in ascending start offset: the entry
                    // before the first one starting after foundIndex holds the match start. With
                    // starts 0, 5 and 12 and foundIndex 7, the scan stops at 2 and picks entry 1.
                    for (int j = 0; j < search_fullPageTextObjectsIndexesMap.Count; j++)
                    {
                        var current = search_fullPageTextObjectsIndexesMap[j];
                        if (current.startOffsetInsideFullPageText > foundIndex)
                        {
                            fromTextMapIndex = j - 1;
                            break;
                        }
                    }

                    // No entry starts after the match, so the match lies in the last entry. A
                    // break at the first entry also yields -1 and ends up here.
                    if (fromTextMapIndex == -1)
                        fromTextMapIndex = search_fullPageTextObjectsIndexesMap.Count - 1;

                    // The last entry the match reaches is the one before the first entry starting
                    // at or after the match end. With starts 0, 5, 12 and 20 and a match end of
                    // 14, this is entry 2.
                    int toTextMapIndex = -1;
                    for (int j = fromTextMapIndex + 1; j < search_fullPageTextObjectsIndexesMap.Count; j++)
                    {
                        var current = search_fullPageTextObjectsIndexesMap[j];
                        if (current.startOffsetInsideFullPageText >= search_lastFoundEndIndex)
                        {
                            toTextMapIndex = j - 1;
                            break;
                        }
                    }

                    if (toTextMapIndex == -1)
                        toTextMapIndex = search_fullPageTextObjectsIndexesMap.Count - 1;


                    // search_FoundText is cleared here and collects sbOutput of each container.
                    search_FoundText.Length = 0;
                    SearchResult ret = new SearchResult();
                    ret.wordMatchingPunctuationMarks = search_wordMatchingPunctuationMarks;
                    ret.RTLTextAutoDetectionEnabled = RTLTextAutoDetectionEnabled;

                    // prevSnap feeds the row, spacing and paragraph tests for the next slice, and
                    // it is updated only after a slice is emitted.
                    PDFRenderingSnapshot prevSnap = null;
                    for (int j = fromTextMapIndex; j <= toTextMapIndex; j++)
                    {
                        StringBuilder sbOutput = new StringBuilder();

                        var current = search_fullPageTextObjectsIndexesMap[j];

                        // textstart indexes the snapshot's Content and stringwidths, counted from
                        // contentBoundLeft.
                        int textstart = current.contentBoundLeft;

                        // The offset is positive only in the first entry; later entries are
                        // covered from their start. With an entry at 5 of length 7 and a match
                        // from 7 to 14, the slice starts at 2 with length min(5, 7) = 5. The next
                        // entry, at 12 with length 8, gets offset 0 and length 2.
                        int searchHighlightStartOffset = Math.Max(0, foundIndex - current.startOffsetInsideFullPageText);
                        textstart += searchHighlightStartOffset;
                        int searchHighlightLength = Math.Min(current.contentLength - searchHighlightStartOffset, Math.Max(0, search_lastFoundEndIndex - current.startOffsetInsideFullPageText - searchHighlightStartOffset));

                        // A zero-length slice adds no element and leaves prevSnap unchanged.
                        if (searchHighlightLength == 0)
                            continue;

                        PDFRenderingSnapshot singlesnap = null;
                        // sourceSnapshotIndex points into the copies saved by parseTextForSearch,
                        // so that list has to correspond to the current map.
                        singlesnap = normalizedpageobjectsSavedForTextSearch[current.sourceSnapshotIndex];

                        CellDimensions bounds = getCellDimensionsForSnapshot(singlesnap, usepdfcoordinates, textstart, searchHighlightLength);

                        // Bounds of the whole snapshot are written onto its ObjectInfo, which is
                        // passed to the result element below.
                        singlesnap.ObjectInfo.ObjectBounds = getCellDimensionsForSnapshot(singlesnap, usepdfcoordinates, 0, singlesnap.ContentLength);

                        // Copies the characters of the slice from the snapshot content into
                        // sbOutput.
                        for (int p = textstart; p < textstart + searchHighlightLength; p++)
                        {
                            double curr = Math.Abs(singlesnap.stringwidths[p]) + singlesnap.getTc;
                            if (curr != double.MinValue)
                            {
                                sbOutput.Append(singlesnap.Content[p]);
                            }
                        }

                        inflateSearchRect(bounds, usepdfcoordinates);

                        // These are layout flags relative to the previous slice: a new row, the
                        // count of spaces between the two snapshots, and paragraph continuation. A
                        // previous line ending in a period breaks the paragraph continuation.
                        bool isnewline = !singlesnap.SameRow(prevSnap);
                        int numberOfSpacesFromPreviousSnapshot = singlesnap.CalculateNumberOfSpacesBetweenObjects(prevSnap, this.SpaceWidthMultipleNewColumn);
                        bool isnextlineinparagraph = IsNextLineInParagraph(singlesnap, prevSnap) && !PDFUtils.EndsWith(prevSnap.Content, '.', true);

                        string remainingText = "";


                        string foundtext = sbOutput.ToString();
                        // When the slice is only part of the snapshot, remainingText is the
                        // content with the found text replaced by spaces of about the same width.
                        // For widths summing to 12.4 and a space width of 3, four spaces are used.
                        // The space width comes from the first space in the content when that
                        // width is positive, and otherwise from the font's SpaceWidth divided by
                        // 100.
                        if (foundtext.Length < singlesnap.Content.Length)
                        {
                            int sti = singlesnap.Content.IndexOf(foundtext);
                            double stw = 0;
                            for (int k = 0; k < foundtext.Length; k++)
                            {
                                stw = stw + singlesnap.stringwidths[sti + k] + singlesnap.adjustments[sti + k];
                            }

                            int sxi = singlesnap.Content.IndexOf(" ");
                            double sxw = (singlesnap.Font.SpaceWidth / 100.0);
                            if (sxi != -1 && singlesnap.stringwidths[sxi] > 0)
                                sxw = singlesnap.stringwidths[sxi];
                            int needSpaces = (int)Math.Round(stw / sxw);
                            // PadRight returns the single space unchanged when needSpaces is below
                            // 2, so at least one space is inserted.
                            string spaces = " ".PadRight(needSpaces);

                            // Replace swaps every occurrence of foundtext in the content, not only
                            // the one at textstart.
                            remainingText = singlesnap.Content.Replace(foundtext, spaces);
                        }

                        search_FoundText.Append(sbOutput.ToString());
                        // Coordinates are shifted into the crop box: x by cropbox[0] and y by
                        // Height - cropbox[3]. For example, a box of 20, 30, 600, 760 on a page
                        // 800 high gives shifts of 20 and 40.
                        ret.AddElement(sbOutput.ToString(),
                            (bounds.Left) - (cropbox != null ? cropbox[0] : 0),
                            (bounds.Top) - (cropbox != null ? Height - cropbox[3] : 0),
                            (bounds.Right) - (cropbox != null ? cropbox[0] : 0),
                            (bounds.Bottom) - (cropbox != null ? Height - cropbox[3] : 0),
                            singlesnap.Start.RotationAngle,
                            isnewline,
                            isnextlineinparagraph,
                            numberOfSpacesFromPreviousSnapshot,
                            singlesnap.Font.isBold,
                            singlesnap.Font.isItalic,
                            singlesnap.Font.getHTMLFontName(),
                            (int)getFontPx(singlesnap),
                            singlesnap.getFontColor(),
                            singlesnap.ObjectInfo,
                            remainingText,
                            singlesnap.Start.X,
                            PageNumber
                        );

                        prevSnap = singlesnap;
                    }
                    // Only the first accepted match is returned; later matches need further calls.
                    return ret;
                }
                else
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Delegates to the snapshot's own test, using this converter's settings for comparing font
        /// names, sizes and colors.
        /// </summary>
        protected bool IsNextLineInParagraph(PDFRenderingSnapshot snap, PDFRenderingSnapshot prevSnap)
        {
            return snap.IsNextLineInParagraph(prevSnap, this.ConsiderFontNames, this.ConsiderFontSizes, this.ConsiderFontColors);
        }

        /// <summary>
        /// Passes the inverse of SearchWithinColumns to ParseObjects. It then replaces the saved
        /// snapshot list with fresh newCopy results and runs parseText on those copies rather than
        /// on normalizedpageobjects.
        /// </summary>
        internal void parseTextForSearch(bool SearchWithinColumns, bool searchWithinShadowLikeText)
        {
            ParseObjects(this.ExtractTcSpace, SearchWithinColumns == false, false, searchWithinShadowLikeText);
            // Delete a copy of parsed objects saved for text search
            if (normalizedpageobjectsSavedForTextSearch != null)
            {
                normalizedpageobjectsSavedForTextSearch.Clear();
                normalizedpageobjectsSavedForTextSearch = null;
            }

            normalizedpageobjectsSavedForTextSearch = new List<PDFRenderingSnapshot>();
            foreach (PDFRenderingSnapshot snapshot in normalizedpageobjects)
            {
                normalizedpageobjectsSavedForTextSearch.Add(snapshot.newCopy());
            }
            parseText(normalizedpageobjectsSavedForTextSearch, true);
        }

        /// <summary>
        /// Подготовка перед поиском
        /// </summary>
        void search_InitializeTextCoordinatesMaps()
        {
            // Clear Search text data between subsequent searches
            if (search_fullPageText == null)
                search_fullPageText = new StringBuilder();
            else
                search_fullPageText.Length = 0;

            // Existing builders and lists are emptied and reused rather than replaced;
            // search_lastFoundEndIndex and search_regex are not touched here.
            if (search_fullPageTextObjectsIndexesMap == null)
                search_fullPageTextObjectsIndexesMap = new List<TextMapElementForSearch>();
            else
                search_fullPageTextObjectsIndexesMap.Clear();

            if (search_FoundText == null)
                search_FoundText = new StringBuilder();
            else
                search_FoundText.Length = 0;
        }

        /// <summary>
        /// Нормалицаия координат
        /// </summary>
        double[] normalizeSearchRectinPDFCoordinates(double[] ret)
        {
            // Swaps values in place so that [0] <= [2] and [1] >= [3], because the top edge has
            // the larger y in PDF space. For example, [50, 10, 20, 90] becomes [20, 90, 50, 10].
            if (ret[0] > ret[2])
            {
                double t = ret[2];
                ret[2] = ret[0];
                ret[0] = t;
            }

            if (ret[1] < ret[3])
            {
                double t = ret[1];
                ret[1] = ret[3];
                ret[3] = t;
            }

            return ret;
        }

        /// <summary>
        /// Нормалицаия координат
        /// </summary>
        double[] normalizeSearchRectinUserCoordinates(double[] ret)
        {
            // Does the same in-place swap, but ordered for a top-left origin with [1] <= [3], so
            // [50, 90, 20, 10] becomes [20, 10, 50, 90].
            if (ret[0] > ret[2])
            {
                double t = ret[2];
                ret[2] = ret[0];
                ret[0] = t;
            }

            if (ret[1] > ret[3])
            {
                double t = ret[1];
                ret[1] = ret[3];
                ret[3] = t;
            }

            return ret;
        }

        /// <summary>
        /// Определения прямоугольника
        /// </summary>
        static CellDimensions inflateSearchRect(CellDimensions ret, bool usePDFCoordinateSystem)
        {
            // Pads the rectangle in place by scale_x and scale_y and returns the same object;
            // FindNext relies on the in-place change, not on the return value.
            double scale_x = 0.0;
            double scale_y = 0.0;

            // PDF space has its origins at bottom left
            if (usePDFCoordinateSystem)
            {
                ret.Left -= scale_x;
                ret.Top += scale_y;
                ret.Right += scale_x;
                ret.Bottom -= scale_y;
            }
            else
            {
                // Designed to compensate for Widths calculation errors
                // Due to the rounding errors
                ret.Left -= scale_x;
                // With a top-left origin, the top edge moves up by decreasing and the bottom edge
                // moves down by increasing.
                ret.Top -= scale_y;
                ret.Right += scale_x;
                ret.Bottom += scale_y;
            }
            return ret;
        }

        /// <summary>
        /// Определения прямоугольника
        /// </summary>
        static double[] inflateSearchRect(double[] ret, bool usePDFCoordinateSystem)
        {
            // Array variant of the padding above, indexed as left, top, right, bottom.
            double scale_x = 0.0;
            double scale_y = 0.0;

            // PDF space has its origins at bottom left
            if (usePDFCoordinateSystem)
            {
                // Designed to compensate for Widths calculation errors
                // Due to the rounding errors
                ret[0] -= scale_x;
                ret[1] += scale_y;
                ret[2] += scale_x;
                ret[3] -= scale_y;
            }
            else
            {

                ret[0] -= scale_x;
                ret[1] -= scale_y;
                ret[2] += scale_x;
                ret[3] += scale_y;
            }
            return ret;
        }
        #endregion Search_functions

        #region Funciton_AdjustXY
        /// <summary>
        /// Shifts x and y by the font height according to the snapshot rotation plus
        /// autoRotationAngle, both in degrees.
        /// </summary>
        public static void adjustXY(double autoRotationAngle, PDFRenderingSnapshot s, ref double x, ref double y)
        {
            double fontUnscaledHeight = s.getFontUnscaledHeight();

            // Unscaled (relative to Text Matrix) Y displacement
            double autorotation = s.Start.RotationAngle + autoRotationAngle;
            double angle = autorotation * Math.PI / 180;
            double displacement_x = 0;
            // The default shift is one font height in y, negated when the text state's font height
            // is negative. The 0 and (0, 90] cases keep this default, and so do angles above 90 or
            // below -270.
            double displacement_y = fontUnscaledHeight;

            if (s.TextState != null && s.TextState.FontHeight < 0)
            {
                displacement_y = -1 * fontUnscaledHeight;
            }

            bool fx = s.Start.FlipX;

            // Aligning text vortical offset with its baseline
            if (autorotation == 0)
            {
                // Horizontal text that is flipped in x gets no y shift.
                if (fx)
                    displacement_y = 0;
            }
            else if (autorotation > 0 && autorotation <= 90)
            {
                // Do nothing
            }
            else if (autorotation < 0 && autorotation >= -90)
            {
                // For -30 degrees this gives x = -0.5h and y = -0.87h, where h is the font height.
                // At -90 degrees, x = -h and y is about 0.
                displacement_x = fontUnscaledHeight * Math.Sin(angle);
                displacement_y = -1 * fontUnscaledHeight * Math.Cos(angle);
            }
            else if (autorotation < -90 && autorotation >= -180)
            {
                // The angle is measured from 180. FlipX cancels the x shift, and FlipY adds h
                // times the cosine of that angle to y.
                double rotatedByDegrees = 180 + autorotation;
                double angle2 = rotatedByDegrees * Math.PI / 180;

                displacement_y = 0;
                displacement_x = -fontUnscaledHeight * Math.Sin(angle2);

                if (s.Start.FlipX)
                    displacement_x += fontUnscaledHeight * Math.Sin(angle2);

                if (s.Start.FlipY)
                    displacement_y += fontUnscaledHeight * Math.Cos(angle2);
            }
            else if (autorotation < -180 && autorotation >= -270)
            {
                // Angles in [-270, -180) get no shift.
                displacement_x = 0;
                displacement_y = 0;
            }

            x = x + displacement_x;
            y = y + displacement_y;
        }
        #endregion Funciton_AdjustXY

        /// <summary>
        /// Перевод из координат пдф в координаты дотнет
        /// </summary>
        double[] convertPDFToDotNetCoordinatesAndScale(double[] d)
        {
            // Converts in place: x becomes (x - boundingx0) times coordinatescalex, and y is
            // flipped as Height - y, then scaled. With Height 800, boundingx0 10 and both scales
            // 2, (60, 700) becomes (100, 200).
            if (d == null)
                return null;

            d[0] = (d[0] - this.boundingx0) * this.coordinatescalex;
            d[2] = (d[2] - this.boundingx0) * this.coordinatescalex;

            d[1] = (this.Height - d[1]) * this.coordinatescaley;
            d[3] = (this.Height - d[3]) * this.coordinatescaley;

            return d;
        }

        /// <summary>
        /// Перевод из координат пдф в координаты дотнет
        /// </summary>
        CellDimensions convertPDFToDotNetCoordinatesAndScale(CellDimensions d)
        {
            // Applies the same conversion to a CellDimensions. Top and bottom are each flipped, so
            // their order reverses relative to PDF space.
            if (d == null)
                return null;

            d.Left = (d.Left - this.boundingx0) * this.coordinatescalex;
            d.Right = (d.Right - this.boundingx0) * this.coordinatescalex;

            d.Top = (this.Height - d.Top) * this.coordinatescaley;
            d.Bottom = (this.Height - d.Bottom) * this.coordinatescaley;

            return d;
        }

        internal struct AnnotationData
        {
            public string Type { get; set; }
            public string Name { get; set; }
            public string Title { get; set; }
            public string Text { get; set; }
            public RectangleF Rectangle { get; set; }
        }

        #region IDisposable MembersBase
        /// <summary>
        /// cancel is passed by reference so the callback can write a value back to its caller.
        /// </summary>
        public delegate void ProgressReportCallback(double progress, ref bool cancel);

        internal class TableCell
        {
            internal int GroupIndex;
            public TableCell(int objectId, PDFConverterBase @base)
            {
                this.GroupIndex = objectId;
            }
        }
        #endregion
    }
}
