/*
 * Locates text matches and table-like row blocks on a single converted page and returns their
 * bounding boxes, in PDF coordinates (origin bottom-left) or scaled .NET coordinates (origin
 * top-left). FindNew parses the page once into a flat text string plus a list of offset entries,
 * each tied to a rendering snapshot. FindNext then scans that cached string from a shared cursor,
 * search_lastFoundEndIndex, maps each hit back to snapshot rows, and walks glyph widths to build
 * one rectangle per row. FindNewTable and FindNextTable step through PageRowsPDFCoordinatesInfo
 * with their own cursor, TableDetectionLastRowScanned. Static adjustXY helpers and the
 * normalize/inflate/convert helpers shape every rectangle returned.
 */
using PDFCore.ContentElements;
using PDFCore.Converter.Providers;
using PDFCore.Converter.SearchProviders;
using PDFCore.Fonts;
using PDFCore.Fonts.ToUnicode;
using PDFCore.MainGraphElements;
using PDFCore.MainGraphElements.XObjects;
using PDFCore.Native;
using PDFCore.Objects;
using PDFCore.PdfStructs;
using PDFCore.Rendering;
using PDFCore.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text.RegularExpressions;
using PDFCore.PdfTypes;

namespace PDFCore.Converter
{
    //class for converting a single page 
    internal partial class PDFConverterBase : IDisposable
    {
        #region protected/internal members

        /// <summary>
        /// Derives an image's top-left corner and its rotated bounding size from its placement
        /// matrix. The matrix translation is modified in place by Shiftx and Shifty, so the
        /// caller's matrix keeps the shifted origin afterwards. With usePDFcoords the values stay
        /// in unscaled PDF space; otherwise they are scaled by coordinatescalex/y, rounded, and
        /// measured from the top of the page.
        /// </summary>
        protected void getImageCoords(PDFMatrix imrender, out double top, out double left, out double rwidth, out double rheight, bool usePDFcoords)
        {
            //Add shifting.
            imrender[2][0] = imrender[2][0] + Shiftx;
            imrender[2][1] = imrender[2][1] + Shifty;

            // VScale and HScale give the image's drawn height and width; only the non-PDF path
            // scales them and rounds through PDFCoordinateRound.
            double height = (usePDFcoords) ? imrender.VScale : PDFUtils.PDFCoordinateRound(imrender.VScale * coordinatescaley);
            double width = (usePDFcoords) ? imrender.HScale : PDFUtils.PDFCoordinateRound(imrender.HScale * coordinatescalex);

            // Integer rotation picks one of five branches: exactly 0, (0,90], [-90,0), [-180,-90),
            // and everything else, which falls into the final branch.
            int rotationangle = imrender.RotationAnglei;
            double rotationanglerad = rotationangle * Math.PI / 180.0;
            // A pure horizontal mirror: negative x scale, positive y scale, no shear terms.
            bool flipx = (imrender[0][0] < 0 && imrender[0][1] == 0 && imrender[1][0] == 0 && imrender[1][1] > 0);

            // A pure vertical mirror, or one of two mixed-sign patterns that this code also treats
            // as vertically flipped.
            bool flipy = (imrender[1][1] < 0 && imrender[1][0] == 0 && imrender[0][1] == 0 && imrender[0][0] > 0) ||
                (imrender[0][0] < 0 && imrender[0][1] > 0 && imrender[1][0] < 0 && imrender[1][1] > 0) ||
                (imrender[0][0] > 0 && imrender[0][1] < 0 && imrender[1][0] < 0 && imrender[1][1] < 0);

            double addforleft = 0;
            // By default the top edge lies one image height from the matrix origin. Example with
            // no shifts or auto-rotation: origin y 100 and height 50 give a PDF top of 100 - (-50)
            // = 150.
            double addfortop = -1 * height;
            if (rotationangle == 0)
            {
                if (flipx)
                {
                    // A horizontally mirrored image extends leftwards from its origin, so the left
                    // edge moves back by its width.
                    addforleft -= width;
                }
                if (flipy)
                {
                    // A vertically flipped image hangs down from its origin, so the origin is
                    // already the top edge.
                    addfortop = 0;
                }
                rheight = height;
                rwidth = width;

            }
            else if (rotationangle >= 0 && rotationangle <= 90)
            {
                // The result is the axis-aligned box around the rotated rectangle. Example: width
                // 40, height 20 at 90 degrees gives rheight 40 and rwidth 20, and addfortop
                // becomes 0 because cos 90 is 0.
                addfortop = -1 * height * Math.Cos(rotationanglerad);
                rheight = PDFUtils.PDFCoordinateRound(width * PDFUtils.Sind(rotationangle) + height * PDFUtils.Cosd(rotationangle));
                rwidth = PDFUtils.PDFCoordinateRound(height * PDFUtils.Sind(rotationangle) + width * PDFUtils.Cosd(rotationangle));
            }
            else if (rotationangle < 0 && rotationangle >= -90)
            {
                // For clockwise rotation the left edge lies height*sin(angle) to the left of the
                // origin (sin is negative here). The top gains the rotated width's vertical
                // extent.
                addforleft = height * Math.Sin(rotationanglerad);
                addfortop = -1 * height * Math.Cos(rotationanglerad) + width * Math.Sin(rotationanglerad);
                if (flipy)
                {
                    addforleft -= width * Math.Cos(rotationanglerad);
                }
                rheight = PDFUtils.PDFCoordinateRound(width * PDFUtils.Sind(-1 * rotationangle) + height * PDFUtils.Cosd(-1 * rotationangle));
                rwidth = PDFUtils.PDFCoordinateRound(width * PDFUtils.Cosd(-1 * rotationangle) + height * PDFUtils.Sind(-1 * rotationangle));
            }
            else if (rotationangle < -90 && rotationangle >= -180)
            {
                // The angle is re-expressed as 180 + angle, a value in [0,90), so the sin/cos
                // formulas work with a first-quadrant angle.
                double newanglenew = 180 + rotationangle,
                        newanglenewrad = newanglenew * Math.PI / 180.0;
                addfortop = -1 * width * Math.Sin(newanglenewrad);
                addforleft = -1 * width * Math.Cos(newanglenewrad) - height * Math.Sin(newanglenewrad);

                if (flipy)
                {
                    addforleft += width * Math.Cos(newanglenewrad) + height * Math.Sin(newanglenewrad);
                }
                if (flipx)
                {
                    addfortop += height * Math.Cos(newanglenewrad) - width * Math.Sin(newanglenewrad);
                }
                rheight = PDFUtils.PDFCoordinateRound(width * PDFUtils.Sind(rotationangle + 180) + height * PDFUtils.Cosd(rotationangle + 180));
                rwidth = PDFUtils.PDFCoordinateRound(width * PDFUtils.Cosd(rotationangle + 180) + height * PDFUtils.Sind(rotationangle + 180));
            }
            else
            {
                // The offset is expressed through 270 + angle; for angles in [-270,-180) this is
                // in [0,90). Only the left offset is adjusted here, and the top offset is reset to
                // 0.
                double newangle = 270 + rotationangle,
                newanglerad = newangle * Math.PI / 180.0;
                addforleft = -1 * width * Math.Sin(newanglerad);
                addfortop = 0;
                rheight = PDFUtils.PDFCoordinateRound(width * PDFUtils.Cosd(rotationangle + 270) + height * PDFUtils.Sind(rotationangle + 270));
                rwidth = PDFUtils.PDFCoordinateRound(width * PDFUtils.Sind(rotationangle + 270) + height * PDFUtils.Cosd(rotationangle + 270));
            }
            //adjust the top, left coordinates based on the auto rotation differential angle
            double shiftheight = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
            // At 0 degrees the page origin shift is (boundingx0, boundingy0). At 90 degrees the
            // two swap, so shiftheight uses boundingx0 and shiftwidth uses boundingy0.
            double shiftwidth = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;

            // PDF output keeps y increasing upward, so the top is the origin y minus addfortop
            // (addfortop is usually negative). The .NET branch flips about the page Height, then
            // scales and adds ExtraOffset.
            if (usePDFcoords)
            {
                top = imrender[2][1] - shiftheight - addfortop;
                left = imrender[2][0] - shiftwidth + addforleft;
            }
            else
            {
                // Example with scale 1, Height 792, no shifts and ExtraOffset 0: origin y 100 and
                // height 50 give top = 792 - 100 - 50 = 642.
                top = PDFUtils.PDFCoordinateRound(coordinatescaley * (Height - (imrender[2][1] - shiftheight)) + addfortop + ExtraOffset);
                left = PDFUtils.PDFCoordinateRound(coordinatescalex * (imrender[2][0] - shiftwidth) + addforleft);
            }
        }

        /// <summary>
        /// Vertical shift produced by the page margins after auto-rotation. A margin value of -1
        /// counts as 0. With no auto-rotation the result is just the top margin; at 90 degrees it
        /// reduces (up to floating-point error) to the left margin.
        /// </summary>
        protected double Shifty
        {
            get
            {
                double retx = 0;

                double rmargin = TopMargin == -1 ? 0 : TopMargin;

                if (AutoRotateAngle == 0) return rmargin;

                double rmargin2 = LeftMargin == -1 ? 0 : LeftMargin;

                double ttheta = PDFUtils.Deg2Rad(AutoRotateAngle);
                // Each quadrant mixes the two margins with cos/sin of the auto-rotation angle,
                // with the signs arranged to match that quadrant.
                if (AutoRotateAngle <= 90)
                {
                    retx = rmargin * Math.Cos(ttheta) + rmargin2 * Math.Sin(ttheta);
                }
                else if (AutoRotateAngle <= 180)
                {
                    retx = -1 * (rmargin * Math.Cos(ttheta) - rmargin2 * Math.Sin(ttheta));
                }
                else if (AutoRotateAngle <= 270)
                {
                    retx = -1 * (rmargin * Math.Cos(ttheta) + rmargin2 * Math.Sin(ttheta));
                }
                else
                {
                    retx = rmargin * Math.Cos(ttheta) - rmargin2 * Math.Sin(ttheta);
                }

                return retx;
            }
        }

        /// <summary>
        /// Horizontal shift produced by the margins after auto-rotation. It is negative at 0
        /// degrees (minus the left margin), so content moves left by the margin. At 90 degrees it
        /// becomes minus the top margin.
        /// </summary>
        protected double Shiftx
        {
            get
            {
                double retx = 0;

                double rmargin = LeftMargin == -1 ? 0 : LeftMargin;

                if (AutoRotateAngle == 0) return -1 * rmargin;

                double rmargin2 = TopMargin == -1 ? 0 : TopMargin;

                double ttheta = PDFUtils.Deg2Rad(AutoRotateAngle);
                if (AutoRotateAngle <= 90)
                {
                    retx = -1 * (rmargin * Math.Cos(ttheta) + rmargin2 * Math.Sin(ttheta));
                }
                else if (AutoRotateAngle <= 180)
                {
                    retx = rmargin * Math.Cos(ttheta) - rmargin2 * Math.Sin(ttheta);
                }
                else if (AutoRotateAngle <= 270)
                {
                    retx = rmargin * Math.Cos(ttheta) + rmargin2 * Math.Sin(ttheta);
                }
                else
                {
                    retx = -1 * (rmargin * Math.Cos(ttheta) - rmargin2 * Math.Sin(ttheta));
                }

                return retx;
            }
        }

        /// <summary>
        /// Returns the same left-edge offset that getImageCoords computes for an unflipped box. For
        /// example, rotation -90 with height 20 gives 20 * sin(-90) = -20.
        /// </summary>
        protected double adjustX(int rotationangle, double width, double height)
        {
            double adjust = 0;
            double rotationanglerad = PDFUtils.Deg2Rad(rotationangle);
            if (rotationangle >= 0 && rotationangle <= 90)
            {
                adjust = 0;

            }
            else if (rotationangle < 0 && rotationangle >= -90)
            {
                adjust = height * Math.Sin(rotationanglerad);
            }
            else if (rotationangle < -90 && rotationangle >= -180)
            {
                // Adding pi works in 180 + angle, matching the [-180,-90) branch of
                // getImageCoords.
                rotationanglerad += Math.PI;
                adjust = -1 * width * Math.Cos(rotationanglerad) - height * Math.Sin(rotationanglerad);
            }
            else
            {
                // Adding 3*pi/2 works in 270 + angle, matching the last branch of getImageCoords.
                rotationanglerad += Math.PI * 3.0 / 2.0;
                adjust = -1 * width * Math.Sin(rotationanglerad);
            }
            return adjust;
        }

        /// <summary>
        /// Returns the same top-edge offset that getImageCoords computes for an unflipped box. At 0
        /// degrees with height 30 this is -30, one height above the baseline origin.
        /// </summary>
        protected double adjustY(int rotationangle, double width, double height)
        {
            double adjust = 0;
            double rotationanglerad = PDFUtils.Deg2Rad(rotationangle);
            if (rotationangle == 0)
            {
                adjust = -1 * height;
            }
            else if (rotationangle > 0 && rotationangle <= 90)
            {
                adjust = -1 * height * Math.Cos(rotationanglerad);

            }
            else if (rotationangle < 0 && rotationangle >= -90)
            {
                adjust = width * Math.Sin(rotationanglerad) - height * Math.Cos(rotationanglerad);
            }
            else if (rotationangle < -90 && rotationangle >= -180)
            {
                rotationanglerad += Math.PI;
                adjust = -1 * width * Math.Sin(rotationanglerad);
            }
            else
            {
                adjust = 0;
            }
            return adjust;
        }

        #endregion

        #region searching-related

        /// <summary>
        /// Text from the rows of the most recent successful match, joined without separators; each
        /// FindNext that reaches a match rebuilds it.
        /// </summary>
        internal string LastFoundText
        {
            get
            {
                return search_FoundText.ToString();
            }
        }

        /// <summary>
        /// Find next occurance of the last searched text.  Occurances does not overlap
        /// </summary>
        /// <returns>
        /// The next occurance in PDF coordinates, or null if there is none
        /// </returns>
        public SearchResult FindNext()
        {
            // Uses PDF coordinates.
            return FindNext(true);
        }

        /// <summary>
        /// Sets the text to find and finds the first occurance.  Following calls to FindNext will find the next occurance
        /// </summary>
        /// <param name="s">Text to find</param>
        public SearchResult FindNew(string s)
        {
            // Searches literally (no regex) and returns PDF coordinates.
            return FindNew(s, true, false);
        }
        public SearchResult FindNew(string s, bool usePdfCoordinates, bool useRegex)
        {
            return FindNew(s, usePdfCoordinates, useRegex, false, true);//by default do not search inside columns as we split the text therefore we are not able to match a string with a delimiter (\n, \t etc)
        }
        /// <summary>
        /// Resets the cursor to the start of the page text and drops any compiled regex. Page text
        /// is parsed only when no cached text exists, so searchInsideColumns and
        /// searchShadowLikeText only take effect on the first parse of the page. Case sensitivity
        /// and word-matching mode come from fields this method does not set.
        /// </summary>
        public SearchResult FindNew(string s, bool usePdfCoordinates, bool useRegex, bool searchInsideColumns, bool searchShadowLikeText)
        {
            search_stringToFind = s;
            search_lastFoundEndIndex = 0;
            search_useregex = useRegex;

            // Clearing the regex makes FindNext compile the new pattern on its next regex search.
            search_regex = null;

            if (search_fullPageText == null || search_fullPageText.Length == 0 || OCRShouldRemoveOCRGeneratedTextObjects())
            {
                //populate textobject offsets on the first run
                search_InitializeTextCoordinatesMaps();
                // The flag is set before parseTextForSearch runs, so that parse sees it.
                search_EnableTextCoordinatesMapGeneration = true;

                parseTextForSearch(searchInsideColumns, searchShadowLikeText);
                // Caching the string spares FindNext from converting the StringBuilder on every
                // call.
                search_fullPageTextCachedAsString = search_fullPageText.ToString();
            }

            SearchResult ret = FindNext(usePdfCoordinates);
            return ret;
        }

        /// <summary>
        /// Always returns false here, so re-parsing in FindNew depends only on whether cached page
        /// text exists.
        /// </summary>
        private bool OCRShouldRemoveOCRGeneratedTextObjects() 
        {
            return false; 
        }

        /// <summary>
        /// Find next occurance of the last searched text with optionally sets the cordinates to PDF or Server (.NET) dimentions
        /// </summary>
        /// <param name="usepdfcoordinates">
        /// If true the use PDF coordinates with 0,0 in the bottom left corner, otherwise use .NET coordinates with 0,0 in the top left corner
        /// </param>
        /// <returns>
        /// The next occurance with the bounding rectangle co-ordinates of its parts, or null if there is none
        /// </returns>
        public SearchResult FindNext(bool usepdfcoordinates)
        {
            // An empty pattern never matches and yields null immediately.
            if (search_stringToFind.Length == 0) return null;

            // Each pass tries one match starting at the cursor. Only skipped matches (non-exact
            // word hits, or spans touching empty rows) loop again, and the bound stops the search
            // with null after 99999 passes.
            for (int superKnownMaxLoop = 0; superKnownMaxLoop < 99999; superKnownMaxLoop++)
            {
                int ind = search_lastFoundEndIndex;//index from start of last match (used for matching end)
                // A cursor at or beyond the end of the text means the page is exhausted.
                if (search_lastFoundEndIndex >= search_fullPageTextCachedAsString.Length) break;
                int matchStart = -1;
                int matchLength = 0;

                if (search_useregex)
                {
                    if (search_regex == null)
                    {
                        // The pattern is compiled once per FindNew. Case-insensitive mode adds
                        // culture-invariant ignore-case matching.
                        search_regex = new Regex(search_stringToFind, search_casesensitive ? RegexOptions.None : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant); 
                    }
                    
                    Match mtch = search_regex.Match(search_fullPageTextCachedAsString, ind);
                    if (mtch.Success)
                    {
                        matchStart = mtch.Index;
                        matchLength = mtch.Length;
                    }
                }
                else
                {
                    matchLength = search_stringToFind.Length;

                    // Case-insensitive search lowercases both the whole page text and the pattern
                    // on every call, then searches from the cursor.
                    if (search_casesensitive) matchStart = search_fullPageTextCachedAsString.IndexOf(search_stringToFind, ind);
                    else matchStart = search_fullPageTextCachedAsString.ToLower().IndexOf(search_stringToFind.ToLower(), ind);

                    bool findOnlyFullWordMatches = false;
                    // When a word mode is active, the hit is compared with the word boundaries
                    // PDFUtils finds around it. ExactMatch skips a hit that sits inside a word and
                    // moves the cursor past it. Any other mode widens the hit to the whole
                    // surrounding word; for example, "port" found inside "report" becomes "report"
                    // if the boundaries fall at the surrounding spaces.
                    if (matchStart != -1 && search_wordMatchingMode != WordMatchingMode.None)//if exact or fulWords we need to see if we have matched a full word, else we can skip and continue to find next occurance in the while loop
                    {
                        int matchWordStart = PDFUtils.FindWordStart(search_fullPageTextCachedAsString, matchStart, search_wordMatchingPunctuationMarks);
                        int matchWordEnd = PDFUtils.FindWordEnd(search_fullPageTextCachedAsString, matchStart + matchLength, search_wordMatchingPunctuationMarks);
                        if (matchWordStart != matchStart || matchWordEnd != matchStart + matchLength)//matched stuff inside words
                        {
                            if (search_wordMatchingMode == WordMatchingMode.ExactMatch)
                            {
                                search_lastFoundEndIndex = matchStart + matchLength;
                                continue;
                            }
                            else
                            {
                                findOnlyFullWordMatches = matchStart != matchWordStart || !(matchLength == (matchWordEnd - matchWordStart));
                                matchStart = matchWordStart;
                                matchLength = matchWordEnd - matchWordStart;
                            }
                        }
                    }
                }

                if (matchStart != -1)
                {
                    // Moving the cursor to the match end keeps successive matches from
                    // overlapping.
                    search_lastFoundEndIndex = matchStart + matchLength;
                    int prelist = -1, i = 0;
                    // prelist becomes the entry just before the first entry that starts after
                    // matchStart, i.e. the row containing the start. Example: entries starting at
                    // 0, 12 and 30 with matchStart 15 give prelist 1.
                    for (; i < search_fullPageTextObjectsIndexesMap.Count; i++)
                    {
                        TextMapElementForSearch ttm = search_fullPageTextObjectsIndexesMap[i];
                        if (ttm.startOffsetInsideFullPageText > matchStart)
                        {
                            prelist = i - 1;
                            break;
                        }

                    }
                    if (prelist == -1) prelist = search_fullPageTextObjectsIndexesMap.Count - 1;
                    int endlist = -1, j = prelist + 1;
                    // Find the last row whose start offset is before the match end. If none
                    // is found before the end of the list, the match is treated as ending in its
                    // start row.
                    for (; j < search_fullPageTextObjectsIndexesMap.Count; j++)
                    {
                        TextMapElementForSearch ttm = search_fullPageTextObjectsIndexesMap[j];
                        // Example: match end 40 with later entries starting at 30 and 45 makes
                        // endlist the entry starting at 30.
                        if (ttm.startOffsetInsideFullPageText >= search_lastFoundEndIndex)
                        {
                            endlist = j - 1;
                            break;
                        }
                    }
                    if (endlist == -1) endlist = prelist;

                    // Cleared here so LastFoundText reflects only the rows of this match.
                    search_FoundText.Length = 0;

                    SearchResult ret = new SearchResult();
                    ret.wordMatchingPunctuationMarks = search_wordMatchingPunctuationMarks;
                    ret.RTLTextAutoDetectionEnabled = RTLTextAutoDetectionEnabled;

                    // Set when any row in the span has nothing to contribute. That causes the
                    // whole result to be discarded and the search to continue after this match.
                    bool emptyRow = false;//skip empty text rows, typically containing one space, "\r", "\n";
                    PDFRenderingSnapshot preSnap = null;
                    for (int curRowIndexInPageTextMap = prelist; curRowIndexInPageTextMap <= endlist; curRowIndexInPageTextMap++)
                    {
                        StringBuilder rowMatch = new StringBuilder();
                        double[] matchRect = new double[4];

                        TextMapElementForSearch ttm = search_fullPageTextObjectsIndexesMap[curRowIndexInPageTextMap];
                        int contentBoundLeft = ttm.contentBoundLeft;
                        // localMatchStart is the match start inside this row, 0 for rows after the
                        // first. contentBoundLeft becomes the index of the first matched character
                        // inside the snapshot's Content.
                        int localMatchStart = Math.Max(0, matchStart - ttm.startOffsetInsideFullPageText);
                        contentBoundLeft += localMatchStart;

                        // Example: a row starting at offset 30 with contentLength 10, matchStart
                        // 25 and match end 34 gives localMatchStart 0 and length min(10, 4) = 4.
                        int localMatchLength = Math.Min(ttm.contentLength - localMatchStart, Math.Max(0, search_lastFoundEndIndex - ttm.startOffsetInsideFullPageText - localMatchStart));

                        //skip empty text, containing one space, "\r", "\n",etc;
                        if (localMatchLength == 0)
                        {
                            emptyRow = true;
                            continue;
                        }

                        PDFRenderingSnapshot cur = null;
                        // The map entry points back to the rendering snapshot whose glyph widths
                        // and matrix position the text.
                        cur = normalizedpageobjects[ttm.sourceSnapshotIndex];

                        // Working on a copy leaves the snapshot's own start matrix unchanged while
                        // glyphs are advanced.
                        PDFMatrix matMatch = cur.Start.newCopy();
                        // Advances the text matrix past every character before the match, using
                        // absolute glyph width plus the character spacing getTc.
                        for (int k = 0; k < contentBoundLeft; k++)
                        {
                            double widthtoadjust = Math.Abs(cur.stringwidths[k]) + cur.getTc;
                            if (widthtoadjust != double.MinValue)
                            {
                                matMatch = matMatch.updateMatrix(widthtoadjust);
                            }
                        }
                        // The translation part of the advanced matrix is the baseline point where
                        // the match begins.
                        matchRect[0] = matMatch[2][0];
                        matchRect[1] = matMatch[2][1];

                        // Advances through the matched characters and records them; the final
                        // translation is the baseline end point.
                        for (int k = contentBoundLeft; k < contentBoundLeft + localMatchLength; k++)
                        {
                            double widthtoadjust = Math.Abs(cur.stringwidths[k]) + cur.getTc;
                            if (widthtoadjust != double.MinValue)
                            {
                                matMatch = matMatch.updateMatrix(widthtoadjust);
                                rowMatch.Append(cur.Content[k]);
                            }

                        }

                        matchRect[2] = matMatch[2][0];
                        matchRect[3] = matMatch[2][1];
                        // adjustXY adds the font height to the baseline points according to
                        // rotation, turning the baseline segment into a box.
                        adjustXY(cur, ref matchRect[0], ref matchRect[1], ref matchRect[2], ref matchRect[3]);
                        // Normalize, convert and inflate all write into matchRect itself, so the
                        // array passed to AddElement already holds the final coordinates.
                        if (usepdfcoordinates) inflateSearchRect(normalizeSearchRectinPDFCoordinates(matchRect), true);
                        else
                            inflateSearchRect(convertPDFToDotNetCoordinatesAndScale(normalizeSearchRectinPDFCoordinates(matchRect)), false);

                        // These flags describe layout relative to the previous row of the same
                        // match: a new span when the rows differ, and a paragraph continuation
                        // unless the previous row's content ends with a period.
                        bool EachLineLastWordIsOnNewSpan = !cur.SameRow(preSnap);
                        bool NextLineOfParagraph = cur.IsNextLineInParagraph(preSnap) && !PDFUtils.EndsWith(preSnap.Content, '.', true);
                        ret.AddElement(rowMatch.ToString(),
                            matchRect[0],
                            matchRect[1],
                            matchRect[2],
                            matchRect[3],
                            cur.Start.RotationAngle,
                            EachLineLastWordIsOnNewSpan,
                            NextLineOfParagraph,
                            cur.Font.isBold,
                            cur.Font.isItalic,
                            cur.Font.Name,
                            (int)getFontPx(cur),
                            cur.getFontColor()
                            );

                        // Concatenated in row order, this forms LastFoundText.
                        search_FoundText.Append(rowMatch.ToString());
                        preSnap = cur;
                    }

                    // Any row skipped as empty discards the result built above and restarts the
                    // search from the end of this match.
                    if (emptyRow)
                    {
                        preSnap = null;
                        continue;
                    }
                    return ret;
                }
                else
                {
                    // No further hit in the page text; the cursor is left unchanged.
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the page objects in to text lines.
        /// </summary>
        internal void parseTextForSearch(bool SearchWithinColumns, bool searchWithinShadowLikeText)
        {
            // Column splitting is requested only when not searching inside columns (the flag is
            // passed negated). Shadow-like text handling is passed through as given.
            ParseObjects(ExtractTcSpace, !SearchWithinColumns, false, searchWithinShadowLikeText);

            // Builds the searchable text from the normalized snapshots that ParseObjects produced.
            parseText(normalizedpageobjects);
        }

        /// <summary>
        /// Reuses the existing buffers when present and empties all three, so a new parse starts
        /// from empty text, an empty map and no found text.
        /// </summary>
        private void search_InitializeTextCoordinatesMaps()
        {
            if (search_fullPageText == null)
                search_fullPageText = new StringBuilder();
            else
                search_fullPageText.Length = 0;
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
        /// Orders a rectangle as [left, top, right, bottom] for y-up space, with the larger y at
        /// index 1. Example: [50,10,20,30] becomes [20,30,50,10].
        /// </summary>
        private double[] normalizeSearchRectinPDFCoordinates(double[] ret)
        {
            if (ret[0] > ret[2])
            {
                double swap = ret[2];
                ret[2] = ret[0];
                ret[0] = swap;
            }
            if (ret[1] < ret[3])
            {
                double swap = ret[1];
                ret[1] = ret[3];
                ret[3] = swap;
            }
            return ret;
        }

        /// <summary>
        /// Same ordering for y-down space: the smaller y is placed at index 1 as the top.
        /// </summary>
        private double[] normalizeSearchRectinUserCoordinates(double[] ret)
        {
            if (ret[0] > ret[2])
            {
                double swap = ret[2];
                ret[2] = ret[0];
                ret[0] = swap;
            }
            if (ret[1] > ret[3])
            {
                double swap = ret[1];
                ret[1] = ret[3];
                ret[3] = swap;
            }
            return ret;
        }

        /// <summary>
        /// Grows the box by half a unit on every side; top moves up in either system. Example in
        /// PDF space: [20,30,50,10] becomes [19.5,30.5,50.5,9.5].
        /// </summary>
        private double[] inflateSearchRect(double[] ret, bool usePDFCoordinateSystem)
        {
            if (usePDFCoordinateSystem)
            {
                ret[0] = ret[0] - 0.5;
                ret[1] = ret[1] + 0.5;
                ret[2] = ret[2] + 0.5;
                ret[3] = ret[3] - 0.5;
            }
            else
            {
                ret[0] = ret[0] - 0.5;
                ret[1] = ret[1] - 0.5;
                ret[2] = ret[2] + 0.5;
                ret[3] = ret[3] + 0.5;
            }
            return ret;
        }

        /// <summary>
        /// Shifts one baseline point by the font's unscaled height, using the snapshot rotation
        /// plus the extra auto-rotation angle. A negative FontHeight reverses the vertical shift.
        /// Angles matching no branch (above 90 or below -270), and the (0,90] branch, keep the
        /// default of moving y up by one height.
        /// </summary>
        public static void adjustXY(double autoRotationAngle, PDFRenderingSnapshot s, ref double x, ref double y)
        {
            double contentheight = s.getFontUnscaledHeight();

            double realdeg = s.Start.RotationAngle + autoRotationAngle;

            double rotationanglerad = realdeg * Math.PI / 180.0;

            double xtoadd = 0, ytoadd = contentheight;

            if (s.TextState != null
                && s.TextState.FontHeight < 0) ytoadd = -1 * contentheight;
            bool flipy = s.Start.FlipY;
            bool flipx = s.Start.FlipX;

            //adjust by only height
            if (realdeg == 0)
            {
                if (flipy)
                {
                    xtoadd -= 0;
                }
                if (flipx)
                {
                    // A horizontally flipped snapshot at 0 degrees gets no vertical shift.
                    ytoadd = 0;
                }

            }
            else if (realdeg >= 0 && realdeg <= 90)
            {

            }
            else if (realdeg < 0 && realdeg >= -90)
            {
                // Example at -90 degrees: sin is -1 and cos is 0, so the point moves left by one
                // height and not vertically.
                xtoadd = contentheight * Math.Sin(rotationanglerad);
                ytoadd = -1 * contentheight * Math.Cos(rotationanglerad);

                if (s.Start.FlipX)
                {
                    xtoadd -= 0;
                }
            }
            else if (realdeg < -90 && realdeg >= -180)
            {
                double newanglenew = 180 + realdeg;
                double newanglenewrad = newanglenew * Math.PI / 180.0;

                ytoadd = 0;
                // Works in 180 + angle; flips then cancel the horizontal shift or add a vertical
                // one.
                xtoadd = -1 * contentheight * Math.Sin(newanglenewrad);

                if (s.Start.FlipX)
                {
                    xtoadd += contentheight * Math.Sin(newanglenewrad);
                }
                if (s.Start.FlipY)
                {
                    ytoadd += contentheight * Math.Cos(newanglenewrad);
                }

            }
            else if (realdeg < -180 && realdeg >= -270)
            {
                double newangle = 270 + realdeg;
                double newanglerad = newangle * Math.PI / 180.0;

                // Both offsets are 0, so points in this range are left where they are.
                xtoadd = 0;
                ytoadd = 0;
            }

            x += xtoadd;
            y += ytoadd;
        }

        /// <summary>
        /// Extends a baseline segment (x1,y1)-(x2,y2) into a box by moving one edge by the font's
        /// unscaled height, with the edge chosen by rotation. A negative FontHeight inverts the
        /// direction. At 0 degrees, baseline y 100 with height 12 gives y2 = 112, and normalization
        /// later makes 112 the top. Angles above 90 or below -270 change nothing.
        /// </summary>
        public static void adjustXY(PDFRenderingSnapshot s, ref double x1, ref double y1, ref double x2, ref double y2)
        {
            double contentheight = s.getFontUnscaledHeight();

            double realdeg = s.Start.RotationAngle;

            double rotationanglerad = realdeg * Math.PI / 180.0;

            if (s.TextState != null
                && s.TextState.FontHeight < 0) contentheight = -1 * contentheight;

            double xtoadd = 0, ytoadd = contentheight;
            //adjust by only height
            if (realdeg == 0)
            {
                y2 += ytoadd;

            }
            else
            {
                // At a nonzero rotation, the height vector is split into x and y parts, which are
                // added to or subtracted from different corners depending on the quadrant.
                xtoadd = contentheight * Math.Sin(rotationanglerad);
                ytoadd = contentheight * Math.Cos(rotationanglerad);

                if (realdeg >= 0 && realdeg <= 90)
                {
                    x1 -= xtoadd;
                    y1 += ytoadd;

                }
                else if (realdeg < 0 && realdeg >= -90)
                {
                    x1 += xtoadd;
                    y2 += ytoadd;

                }
                else if (realdeg < -90 && realdeg >= -180)
                {
                    x2 += xtoadd;
                    y2 -= ytoadd;

                }
                else if (realdeg < -180 && realdeg >= -270)
                {
                    y1 -= ytoadd;
                    x2 -= xtoadd;

                }
            }
        }


        /// <summary>
        /// Converts a PDF rectangle in place: x is measured from boundingx0 and scaled, and y is
        /// flipped about the page Height and scaled. Example: scale 1 and Height 792 turn y 700
        /// into 92. A null array is returned as null.
        /// </summary>
        private double[] convertPDFToDotNetCoordinatesAndScale(double[] d)
        {
            if (d == null) return null;
            d[0] = (d[0] - boundingx0) * coordinatescalex;
            d[2] = (d[2] - boundingx0) * coordinatescalex;

            d[1] = (Height - d[1]) * coordinatescaley;
            d[3] = (Height - d[3]) * coordinatescaley;

            return d;
        }


        //Returns the bounding box for the next table inside the page, where
        // the first row in the table will always have at least the minimum number of columns.
        public double[] FindNextTable(bool usepdfcoordinates)
        {
            // Rows are located lazily on first use.
            if (PageRowsPDFCoordinatesInfo == null || PageRowsPDFCoordinatesInfo.Count == 0)
                FindRowsOnPage();

            // Once the cursor reaches the second-to-last row, it resets to -1 and null is
            // returned, so the next call starts again from the first row.
            if (this.TableDetectionLastRowScanned >= PageRowsPDFCoordinatesInfo.Count - 1)
            {
                TableDetectionLastRowScanned = -1;
                return null;
            }

            // Only indexes 0 to 3 are filled below; index 4 stays 0.
            double[] ret = new double[5];
            int j = -1;
            int left = -1;
            bool can_create_table = false;

            int subsequent_invalid_rows = 0;
            int merged_rows = 0;

            // Each pass scans forward from the saved cursor; passes repeat until a block meets the
            // minimum row count or the rows run out.
            do
            {
                j = -1;
                left = -1;
                subsequent_invalid_rows = 0;
                int k = PageRowsPDFCoordinatesInfo.Count;
                //find the initial row
                j = this.TableDetectionLastRowScanned;
                // j advances with i and ends as the last row of the candidate block. The guard
                // stops it at the final row.
                for (int i = this.TableDetectionLastRowScanned + 1; i < k; i++)
                {
                    if (j >= k - 1) break;
                    j++;


                    // The first row with at least TableDetectionMinNumberOfColumns entries starts
                    // the block; a negative minimum acts as 0.
                    if (left == -1)
                    {
                        ArrayList trow = PageRowsPDFCoordinatesInfo[i] as ArrayList;
                        if (trow.Count >= System.Math.Max(0, this.TableDetectionMinNumberOfColumns))
                        {
                            left = j;
                        }
                    }
                    else
                    {
                        ArrayList cur = PageRowsPDFCoordinatesInfo[j] as ArrayList;


                        bool end_of_table = true;
                        // A block ends when the current and next rows are farther apart than
                        // AreRowsCloseEnoughForParagraph allows for every pair of their cells.
                        if (j >= TableDetectionLastRowScanned + 1 && j < k - 1)
                            end_of_table = !CanMergeRowsByDistanceMeasuredByCellDimensions(j, j + 1, this.TableDetectionMinNumberOfLinesBreaksBetweenTables);


                        if (cur.Count >= System.Math.Max(0, this.TableDetectionMinNumberOfColumns))
                            subsequent_invalid_rows = 0;
                        else
                        {

                            // With grouping per line, up to the allowed number of consecutive
                            // short rows are tolerated and skip the end check. One more than that
                            // ends the block.
                            if (this.TableDetectionMaxNumberOfInvalidSubsequentRowsAllowed > 0 && this.EachLineDifferentGroup)
                            {
                                subsequent_invalid_rows++;
                                if (subsequent_invalid_rows > this.TableDetectionMaxNumberOfInvalidSubsequentRowsAllowed)
                                {
                                    end_of_table = true;
                                }
                                else continue;
                            }
                            else if (!this.EachLineDifferentGroup)
                            {
                                //try to merge row with previous
                                if (left > -1 && j > -1 && j < k)
                                {
                                    // Without grouping per line, the table structure is built on
                                    // demand. j then advances while each row merges with the one
                                    // before it; merged rows are counted so they do not count
                                    // toward the minimum rows. On the first failure j steps back
                                    // and the block ends.
                                    if (TableArray == null)
                                    {
                                        PrepareTableStructure(true);
                                    }
                                    while (j < k)
                                    {
                                        bool check1 = CanMergeRows(j - 1, j);
                                        bool check2 = CanMergeRowsByDistance(j - 1, j, this.TableDetectionMinNumberOfLinesBreaksBetweenTables);

                                        if (check1 && check2 != false)
                                        {
                                            j++;
                                            merged_rows++;
                                        }
                                        else
                                        {
                                            j--;
                                            end_of_table = true;
                                            break;
                                        }
                                    }

                                }

                            }

                            else
                            {
                                // Short rows are not tolerated in this case, so the block ends at
                                // the row before.
                                j--;
                                break;
                            }
                        }
                        if (end_of_table) break;
                    }
                }


                //check if we need to decrement or increment j
                if (j > k - 1) j--;
                // Saved so the next FindNextTable resumes after this block.
                this.TableDetectionLastRowScanned = j;

                // The block needs at least TableDetectionMinNumberOfRows rows not counting merged
                // ones. Example: minimum 3, left 4, j 6 and no merges gives 2 >= 2, so a table is
                // returned; with one merged row it is not.
                can_create_table = (left > -1 && j > -1 &&
                        !(System.Math.Max(0, this.TableDetectionMinNumberOfRows - 1) >
                              (j - left - merged_rows))
                    );

            } while (!can_create_table && this.TableDetectionLastRowScanned < PageRowsPDFCoordinatesInfo.Count - 1);

            if (!can_create_table) return null;

            //now is time to find the intersection box of rows that represents [left, top, right, bottom] for table
            ArrayList alr = PageRowsPDFCoordinatesInfo[left] as ArrayList;
            // The first non-null cell of the start row supplies left and top; the last non-null
            // cell of the end row supplies right and bottom.
            ArrayList arr = PageRowsPDFCoordinatesInfo[j] as ArrayList;

            //find left
            for (int i = 0; i < alr.Count; i++)
            {
                CellDimensions cd = alr[i] as CellDimensions;
                if (cd == null) continue;
                ret[0] = cd.Left;
                ret[1] = cd.Top;
                break;
            }
            //find right
            for (int i = arr.Count - 1; i >= 0; i--)
            {
                CellDimensions cd = arr[i] as CellDimensions;
                if (cd == null) continue;
                ret[2] = cd.Right;
                ret[3] = cd.Bottom;
                break;
            }


            //trying to set up the maximum set of coordinates for large format missed line
            double yyy = ret[0];
            // Widens the box to the leftmost first cell and rightmost last cell found in any row
            // of the block.
            double xxx = ret[2];
            for (int i = left; i <= j; i++)
            {
                ArrayList arr2 = PageRowsPDFCoordinatesInfo[i] as ArrayList;
                for (int yy = 0; yy < arr2.Count; yy++)
                {
                    CellDimensions cd = arr2[yy] as CellDimensions;
                    if (cd == null) continue;
                    if (yyy > cd.Left)
                    {
                        yyy = cd.Left;
                    }
                    break;
                }
                for (int xx = arr2.Count - 1; xx > 0; xx--)
                {
                    CellDimensions cd = arr2[xx] as CellDimensions;
                    if (cd == null) continue;
                    if (xxx < cd.Right)
                    {
                        xxx = cd.Right;
                    }
                    break;
                }
            }
            ret[0] = yyy;
            ret[2] = xxx;




            //invert tops with bottom
            double tmp = ret[1];
            // After the swap, index 1 holds the bottom and index 3 the top; normalization then
            // reorders them for the chosen coordinate system before the half-unit inflation.
            ret[1] = ret[3];
            ret[3] = tmp;

            if (usepdfcoordinates) return inflateSearchRect(normalizeSearchRectinPDFCoordinates(ret), true);
            else
                return inflateSearchRect(convertPDFToDotNetCoordinatesAndScale(normalizeSearchRectinPDFCoordinates(ret)), false);
        }


        /// <summary>
        /// True if any cell of the first row is close enough to any cell of the next row. The
        /// entries are cast directly to CellDimensions.
        /// </summary>
        private bool CanMergeRowsByDistanceMeasuredByCellDimensions(int RowIndex, int NextRowIndex, int TableDetectionMinNumberOfLinesBreaksBetweenTables)
        {
            bool retkey = false;
            ArrayList arRow = PageRowsPDFCoordinatesInfo[RowIndex] as ArrayList;
            ArrayList arNextRow = PageRowsPDFCoordinatesInfo[NextRowIndex] as ArrayList;
            for (int i = 0; i < arRow.Count; i++)
            {
                PDFCore.Rendering.CellDimensions cd = (PDFCore.Rendering.CellDimensions)arRow[i];
                for (int j = 0; j < arNextRow.Count; j++)
                {
                    PDFCore.Rendering.CellDimensions cdnext = (PDFCore.Rendering.CellDimensions)arNextRow[j];
                    //if new paragraph, test of the line distance manually
                    bool nextparagraph = AreRowsCloseEnoughForParagraph(cd, cdnext, TableDetectionMinNumberOfLinesBreaksBetweenTables);
                    if (nextparagraph)
                    {
                        retkey = true;
                        break;
                    }
                }
            }
            return retkey;
        }

        /// <summary>
        /// Uses the built table array rather than raw rows. It returns false if there are no
        /// separator rectangles, the next row is beyond the array, or the next row has more
        /// columns; otherwise it returns true when some pair of non-empty cells is close enough.
        /// </summary>
        private bool CanMergeRowsByDistance(int RowIndex, int nextRowIndex, int NumberOfLines)
        {
            bool retkey = false;
            if (tableSeparatorRectangles == null || tableSeparatorRectangles.Count == 0) return retkey;
            if (nextRowIndex > this.TableArrayRowCount() - 1) return retkey;
            int colcount = this.TableArrayColumnCountInRow(RowIndex);
            int colnextrow = this.TableArrayColumnCountInRow(nextRowIndex);
            if (colnextrow > colcount) return false;
            int f = 0, g = 0;
            bool islinenextparagraph = true;
            for (int i = 0; i < colcount; i++)
            {
                PDFRenderingSnapshotGroup g1 = getPDFGroupForCellInTable(RowIndex, i);
                if (g1 != null)
                {
                    f++;
                    System.Drawing.RectangleF cr = g1.RenderingCell.AsRectangle;
                    PDFCore.Rendering.CellDimensions cd = g1.PDFCell;
                    for (int j = 0; j < colcount; j++)
                    {
                        PDFRenderingSnapshotGroup g2 = getPDFGroupForCellInTable(nextRowIndex, j);
                        if (g2 != null)
                        {
                            g++;
                            PDFCore.Rendering.CellDimensions cdnext = g2.PDFCell;
                            //if new paragraph, test of the line distance manually
                            bool nextparagraph = AreRowsCloseEnoughForParagraph(cd, cdnext, NumberOfLines);
                            if (nextparagraph)
                            {
                                islinenextparagraph = false;
                                break;
                            }
                        }
                    }
                }
            }
            return !islinenextparagraph;
        }

        /// <summary>
        /// Treats y as increasing upward. The next cell is close enough when its top is above the
        /// current bottom minus NumberOfLines line heights. Example: bottom 500, height 12 and 2
        /// lines give a threshold of 476, so a top of 480 passes and 470 fails. Zero lines always
        /// passes.
        /// </summary>
        private bool AreRowsCloseEnoughForParagraph(PDFCore.Rendering.CellDimensions curCell,
                                                  PDFCore.Rendering.CellDimensions nextCell, int NumberOfLines)
        {
            if (NumberOfLines == 0) return true;
            if (nextCell.Top > curCell.Bottom - curCell.Height * NumberOfLines)
            {
                return true;
            }
            return false;
        }
        public double[] FindNextTable()
        {
            // Uses PDF coordinates.
            return FindNextTable(true);
        }
        public double[] FindNewTable()
        {
            // Uses PDF coordinates.
            return FindNewTable(true);
        }
        public double[] FindNewTable(bool usepdfcoordinates)
        {
            // Resetting the cursor makes the scan start from the first row of the page.
            this.TableDetectionLastRowScanned = -1;
            return FindNextTable(usepdfcoordinates);
        }


        #endregion
    }

}
