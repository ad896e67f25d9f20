/*
 * Groups a page's normalized snapshots into text and image groups, then reads those groups back as
 * table cells and strings. GroupObjects walks normalizedpageobjects once and keeps a current group
 * and the previous snapshot. Each text run either joins the current group, with inferred spaces
 * and optional HTML font tags, or closes it and starts a new one. Afterwards it drops blank groups
 * and reorders them by vertical position. The accessors then look groups up by index, either
 * directly or through TableArray. In every group's stringwidths, double.MinValue marks characters
 * that were inserted for tags, so that list stays one entry per content character.
 */
using System;
using System.Drawing;
using System.Text;

namespace PDFCore.Converter {

    internal partial class PDFConverterBase : System.IDisposable {

/// <summary>
/// Builds groupedpageobjects from normalizedpageobjects and ends by setting the source list to
/// null, so the source must be filled before the call. Each group carries a PDFCell box in PDF
/// units, where Top is the larger Y, and a RenderingCell box in flipped, offset and scaled units,
/// where Top is the smaller value. The tcspace argument is not read in this body.
/// </summary>
private void GroupObjects(bool tcspace) {

    // A second call finds the list already built and keeps it, which matters because the source
    // list is gone after the first call.
    if (groupedpageobjects != null)
        return;

    // When this is true, the extraction-area filters below are bypassed and runs anywhere on the
    // page are kept.
    bool extractingwholepage = IsExtractingWholePage()
        || this.OCRModeToUse == OCRMode.TextFromImagesAndVectorsAndRepairedFonts
        || this.OCRModeToUse == OCRMode.TextFromRepairedFontsOnly
        || this.doc.DocumentType == DocumentType.Image;

    PDFCore.Rendering.PDFRenderingSnapshot prevobj = null;
    PDFCore.Rendering.PDFRenderingSnapshot currobj = null;
    PDFCore.Rendering.PDFRenderingSnapshotGroup currgroup = null;
    // Set when a blank run on the same row as prevobj is dropped, and reset after each run that is
    // used. A zero-space join then still gets a single space.
    bool usenoparseobjects = false;
    
    groupedpageobjects = new System.Collections.ArrayList();

    // Numbers images in page order so each image group gets its own content name.
    int imagecounter = 0;
    for (int pdfobji = 0; pdfobji < normalizedpageobjects.Count; pdfobji++) {

        // The loop changes content, widths and Start on the object returned by newCopy, not on the
        // list entry.
        currobj = normalizedpageobjects[pdfobji].newCopy();

        if (currobj.IsImage == false) {

            // Drops empty runs that are not control sources. In coarse area mode, it also drops
            // any run whose start point lies outside the extraction window, even if its later
            // characters fall inside.
            if ((currobj.ContentLength == 0 && ! currobj.IsControlSourceType)
                || (FilterByExtractionAreaOnParsing && ! extractingwholepage && ! RectanglePrecisionChar
                && (currobj.Start.X < extractionx0 || currobj.Start.X > extractionx1 || currobj.Start.Y < extractiony0 || currobj.Start.Y > extractiony1))) {
                continue;
            }
        
            // Low-order ASCII is cleaned before the base-14 remapping below, so unEncode sees the
            // cleaned characters.
            currobj.Content = PDFCore.Utils.PDFUtils.replaceLowOrderASCII(currobj.Content);

            // Base-14 fonts with no /Encoding entry get each character mapped through the font's
            // unEncode.
            if (currobj.Font.isBase14Font && currobj.Font.Dictionary["/Encoding"] == null) {
                StringBuilder strB = new StringBuilder();
                foreach (char c in currobj.Content) {
                    strB.Append(currobj.Font.unEncode(c));                        
                }
                currobj.Content = strB.ToString();
            }

            // Per-character clipping: the pen position advances by Tc plus the absolute width of
            // each character. A character is kept only when both its start and end positions pass
            // the window test. If widths are 5 and Tc is 0 along X, with Start.X at 90 and a
            // window of 100 to 200, the first two characters are dropped. The third, spanning 100
            // to 105, is kept, and Start moves forward by the dropped 10.
            if (FilterByExtractionAreaOnParsing && ! extractingwholepage && RectanglePrecisionChar) {
                PDFCore.Rendering.PDFMatrix location = currobj.Start.newCopy();
                double x0 = currobj.Start.X;
                double y0 = currobj.Start.Y;
                this.adjustXY((double)this.AutoRotateAngle, currobj, ref x0, ref y0);
                bool objectended = false;
                double widthofskippedchars = 0;
                StringBuilder newcontent = new StringBuilder();
                System.Collections.ArrayList newstringwidths = new System.Collections.ArrayList();
                for (int ci = 0; ci < currobj.stringwidths.Count; ci++) {
                    if (System.Math.Abs((double)(currobj.stringwidths[ci])) == (double)double.MinValue) { // skip inserted spaces 
                        continue;
                    }
                    // The window is tested before and after the advance, so a character straddling
                    // an edge is dropped.
                    bool willbeadded = false;
                    if (location.X >= this.extractionx0 && location.X <= this.extractionx1 && y0 >= this.extractiony0 && location.Y <= this.extractiony1) {
                        willbeadded = true;
                    }
                    location = location.updateMatrix(currobj.getTc + System.Math.Abs(currobj.stringwidths[ci]));
                    if (willbeadded && location.X >= this.extractionx0 && location.X <= extractionx1 && y0 >= this.extractiony0 && location.Y <= this.extractiony1) {
                        newcontent.Append(currobj.ContentAsStringBuilder[ci]);
                        newstringwidths.Add(currobj.stringwidths[ci]);
                        objectended = true;
                    } else {
                        // Every dropped character, before or after the kept ones, adds to the
                        // Start shift applied below.
                        widthofskippedchars += currobj.getTc + currobj.stringwidths[ci];
                    }
                }

                // If no character fell inside the window, the whole run is skipped.
                if (! objectended)
                    continue;
                currobj.Start = currobj.Start.updateMatrix(widthofskippedchars);
                currobj.Content = newcontent.ToString();
                newcontent = null;
                currobj.stringwidths.Clear();
                // Widths are rebuilt in the same order as newcontent, so stringwidths stays
                // aligned character for character with Content.
                foreach (double stringwidth in newstringwidths) {
                    currobj.stringwidths.Add(stringwidth);
                }
                newstringwidths.Clear();
                newstringwidths = null;
            }
        }
        
        // Vector snapshots never reach a group.
        if (currobj.IsVector == true) {
            currobj = null;
            continue;
        }

        // With GroupingObjectsSkipImages set, images are discarded without closing the open text
        // group. That group keeps growing across the image.
        if (currobj.IsImage == true) {

            if(this.GroupingObjectsSkipImages) {
                currobj = null;
            } else {
                // An image ends the open text group: its tags are closed in bold, italic,
                // span-or-font order, and it is pushed before the image group.
                if (prevobj != null) {
                    if (this.AddFontStyleHTMLTagsToText) {
                        string newfragment = "";
                        if (prevobj.Font.isBold)
                            newfragment += "</B>";
                        if (prevobj.Font.isItalic)
                            newfragment += "</I>";
                        if (this.UseCSSStyles)
                            newfragment += "</SPAN>";
                        else
                            newfragment += "</font>";
                        // One MinValue width per tag character keeps stringwidths the same length
                        // as the content.
                        for (int ni = 0; ni < newfragment.Length; ni++) {
                            currgroup.Snapshot.stringwidths.Add(double.MinValue);    // skip inserting font tags
                        }
                        currgroup.Snapshot.ContentAdd(newfragment);
                    }
                    this.groupedpageobjects.Add(currgroup);                        
                }

                imagecounter++;

                // getImageCoords fills top, left, width and height. PDFCell takes rounded values
                // from the false call, while RenderingCell takes the unrounded values from the
                // true call. Bottom is top plus height and Right is left plus width.
                double[] dimensions = new double[4];
                this.getImageCoords(currobj.Start, out dimensions[0], out dimensions[1], out dimensions[2], out dimensions[3], false);
                PDFCore.Rendering.CellDimensions PDFCell = new PDFCore.Rendering.CellDimensions();
                PDFCell.Top = PDFCore.Utils.PDFUtils.PDFCoordinateRound((double)dimensions[0]);
                PDFCell.Left = PDFCore.Utils.PDFUtils.PDFCoordinateRound((double)dimensions[1]);
                PDFCell.Bottom = PDFCore.Utils.PDFUtils.PDFCoordinateRound((double)dimensions[0] + (double)dimensions[3]);
                PDFCell.Right = PDFCore.Utils.PDFUtils.PDFCoordinateRound((double)dimensions[1] + (double)dimensions[2]);
                // The image group's content becomes a name built from the document file name, page
                // number, running image counter and image type name, such as the file name
                // followed by .page3.image2 and the type name.
                currobj.Content = doc.filename + ".page" + this.PageNumber + ".image" + imagecounter + "." + System.Enum.GetName(typeof(PDFCore.Utils.PDFUtils.ImageType), this.imagetype);
                PDFCore.Rendering.CellDimensions RenderingCell = new PDFCore.Rendering.CellDimensions();
                this.getImageCoords(currobj.Start, out dimensions[0], out dimensions[1], out dimensions[2], out dimensions[3], true);
                RenderingCell.Top = dimensions[0];
                RenderingCell.Left = dimensions[1];
                RenderingCell.Bottom = dimensions[0] + dimensions[3];
                RenderingCell.Right = dimensions[1] + dimensions[2];
                groupedpageobjects.Add(new PDFCore.Rendering.PDFRenderingSnapshotGroup(currobj, PDFCell, RenderingCell));
                // Clearing prevobj makes the next text run start a fresh group through
                // makeNewGroup rather than join the group that was flushed before the image.
                prevobj = null;
                currobj = null;
            }

        } else {

            // First text after the start or after an image: blank non-control runs are skipped,
            // and anything else opens a group.
            if (prevobj == null) {
                if (currobj.ContentLength == 0 
                    || PDFCore.Utils.PDFUtils.CheckIfStringContainsSpacesOnly(currobj.Content)) {
                    if (! currobj.IsControlSourceType) {
                        usenoparseobjects = currobj.SameRow(prevobj);
                        currobj = null;
                        continue;
                    }
                }
                currgroup = makeNewGroup(currobj);
            } else {

                // Blank non-control runs never become prevobj. The next real run is measured
                // against the last real one.
                if ((currobj.ContentLength == 0 
                    || PDFCore.Utils.PDFUtils.CheckIfStringContainsSpacesOnly(currobj.Content))) {
                    if (! currobj.IsControlSourceType) {
                        usenoparseobjects = currobj.SameRow(prevobj);
                        currobj = null;
                        continue;
                    }
                }

                // The gap counts leading spaces of this run and trailing spaces of the previous
                // run as distance. Two runs written as "a " and "b" therefore get the space width
                // added to their raw gap.
                double xdiff = currobj.Start.XDifference(prevobj.End);
                double leadingswidth = currobj.GetLeadingSpacesWidthScaled() + prevobj.GetTrailingSpacesWidthScaled();
                xdiff += leadingswidth;
                bool sameline = currobj.SameRow(prevobj);
                
                if (! currobj.IsControlSourceType
                    && PDFCore.Utils.PDFUtils.CheckIfStringContainsSpacesOnly(currobj.Content)) {
                    if (sameline) {
                        continue;
                    }
                }
                
                // A run on the next line that continues the paragraph is treated as the same line,
                // unless EachLineDifferentGroup asks for one group per line.
                if (! sameline && ! this.EachLineDifferentGroup && currobj.IsNextLineInParagraph(prevobj)) {
                    sameline = true;
                }

                // Joining needs the same row, or a paragraph continuation, and no control source
                // on either side. The gap must also be positive and at most
                // SpaceWidthMultipleNewColumn space widths; a wider gap is treated as a new column
                // and starts a new group.
                bool sameparagraph = sameline
                    && (! currobj.IsControlSourceType
                    && (! prevobj.IsControlSourceType
                    && (xdiff > double.Epsilon
                    && xdiff <= prevobj.getSpaceWidthScaled() * SpaceWidthMultipleNewColumn)));

                if (sameparagraph) {

                    if (xdiff >= 0) {
                        double spacewidth = prevobj.getSpaceWidthScaled() * this.SpaceScalingFactor;
                        bool MergeJustLongstring = false;
                        // The ratio is rounded to one decimal and then truncated. With a space
                        // width of 2, a gap of 5 gives 2.5 and two spaces. A gap of 1.94 gives
                        // 0.97, which rounds to 1.0 and one space.
                        int wc = (int)System.Math.Round((double)(xdiff / spacewidth), 1, System.MidpointRounding.AwayFromZero);
                        if (wc == 0 && xdiff - spacewidth > xdiff / 10)
                            MergeJustLongstring = true;

                        if (!MergeJustLongstring) {
                            for (int i = 0; i < wc; i++) {
                                currgroup.Snapshot.stringwidths.Add(prevobj.TextState.spacewidth);
                                currgroup.Snapshot.ContentAdd(" ");
                            }
                        } else if (MergeJustLongstring) {
                            if (usenoparseobjects) {
                                currgroup.Snapshot.stringwidths.Add(prevobj.TextState.spacewidth);
                                currgroup.Snapshot.ContentAdd(" ");
                            }
                        }
                    } else if (xdiff < 0 && currobj.stringwidths.Count > 0) {
                        // For overlapping runs, leading spaces of the current run are removed one
                        // at a time while the position after the next space is still left of the
                        // previous run's end. Each removal also drops its width, and the loop
                        // stops when no widths remain.
                        double spacewidth = (Math.Abs(currobj.stringwidths[0])) * currobj.TextState.Tfs * (prevobj.TextState.Th / 100.0);
                        PDFCore.Rendering.PDFMatrix loc = currobj.Start.newCopy();
                        while (PDFCore.Utils.PDFUtils.StartsWith(currobj.ContentAsStringBuilder, ' ') && loc.updateMatrix(spacewidth).XDifference(prevobj.End) < 0) {
                            currobj.ContentAsStringBuilder.Remove(0, 1);
                            currobj.stringwidths.RemoveAt(0);
                            if (currobj.stringwidths.Count == 0)
                                break;
                            spacewidth = Math.Abs(currobj.stringwidths[0]) * currobj.TextState.Tfs * (prevobj.TextState.Th / 100.0);
                        }
                    }
                    string newfragment = "";
                    // Bold and italic of the previous run are closed first. The new run's italic
                    // then bold tags are opened, keeping nesting balanced with the later closing
                    // order.
                    if (this.AddFontStyleHTMLTagsToText) {
                        if (prevobj.Font.isBold)
                            newfragment += "</B>";
                        if (prevobj.Font.isItalic)
                            newfragment += "</I>";
                        // The font span is closed and reopened only when the font changes. Bold
                        // and italic tags are closed and reopened once around each joined piece.
                        if (!currobj.SameFont(prevobj)) {
                            if (this.UseCSSStyles) {
                                newfragment += "</SPAN><SPAN style=\"" + getFontColorCSS(currobj) + getFontSizeCSS(currobj) + getHTMLFontCSS(currobj.Font) + "\">";
                                if (currobj.Font.isItalic)
                                    newfragment += "<I>";
                                if (currobj.Font.isBold)
                                    newfragment += "<B>";
                            } else {
                                newfragment += "</font><font face=\"" + getHTMLFontName(currobj.Font) +
                                     "\" color=\"" + getFontColorHTMLValue(currobj) +
                                     "\" size=\"" + getFontSizeHTML(currobj) +
                                     "\">";
                                if (currobj.Font.isItalic)
                                    newfragment += "<i>";
                                if (currobj.Font.isBold)
                                    newfragment += "<b>";
                            }
                        } else {
                            if (currobj.Font.isItalic)
                                newfragment += "<I>";
                            if (currobj.Font.isBold)
                                newfragment += "<B>";
                        }

                        currgroup.Snapshot.ContentAdd(newfragment);
                        for (int ni = 0; ni < newfragment.Length; ni++) {
                            currgroup.Snapshot.stringwidths.Add(double.MinValue);    // skip inserting font tags
                        }
                    }
                    
                    // Content and widths are appended together, so the group's stringwidths stays
                    // one entry per character.
                    currgroup.Snapshot.ContentAdd(currobj.Content);
                    currgroup.Snapshot.stringwidths.AddRange(currobj.stringwidths.ToArray());
                    // The group's end point follows the joined run only when that run's end matrix
                    // was adjusted.
                    if (currobj.IsEndMatrixWasAdjusted) {
                        currgroup.Snapshot.End = currobj.End.newCopy();
                    }

                    // update group rectangle
                    double fontheight = currobj.getFontUnscaledHeight();
                    // RenderingCell grows in flipped space: X is offset by boundingx0 and Y is
                    // taken from Height, both scaled. For rotated runs the font height extends
                    // Right; otherwise it extends Bottom. With Height 800, no offset, scale 1 and
                    // Y 700, newtop is 100.
                    double newright = (System.Math.Max(currobj.Start.X, currobj.End.X) - this.boundingx0) * this.coordinatescalex;
                    if (currobj.IsRotated90Degrees) {
                        newright += fontheight;
                    }
                    if (newright > currgroup.RenderingCell.Right) {
                        currgroup.RenderingCell.Right = newright;
                    }
                    double newleft = (System.Math.Min(currobj.Start.X, currobj.End.X) - this.boundingx0) * this.coordinatescalex;
                    if (newleft < currgroup.RenderingCell.Left) {
                        currgroup.RenderingCell.Left = newleft;
                    }
                    double newbottom = (Height - System.Math.Min(currobj.Start.Y, currobj.End.Y) - this.boundingy0) * this.coordinatescaley;
                    if (! currobj.IsRotated90Degrees) {
                        newbottom += fontheight;
                    }
                    if (newbottom >  currgroup.RenderingCell.Bottom) {
                        currgroup.RenderingCell.Bottom = newbottom;
                    }
                    double newtop = (Height - System.Math.Max(currobj.Start.Y, currobj.End.Y) - this.boundingy0) * this.coordinatescaley;
                    if (newtop < currgroup.RenderingCell.Top) {
                        currgroup.RenderingCell.Top = newtop;
                    }

                    // PDFCell grows in unscaled PDF units with Y upward. Non-rotated runs add font
                    // height to Top, so a run at Y 700 with height 10 can raise Top to 710.
                    newright = System.Math.Max(currobj.Start.X, currobj.End.X);
                    if (currobj.IsRotated90Degrees) {
                        newright += fontheight;
                    }
                    if (newright > currgroup.PDFCell.Right) {
                        currgroup.PDFCell.Right = newright;
                    }
                    newleft = System.Math.Min(currobj.Start.X, currobj.End.X);
                    if (newleft < currgroup.PDFCell.Left) {
                        currgroup.PDFCell.Left = newleft;
                    }
                    newbottom = System.Math.Min(currobj.Start.Y, currobj.End.Y);
                    if (currobj.IsRotated90Degrees) {
                        newbottom += fontheight;
                    }
                    if (newbottom < currgroup.PDFCell.Bottom) {
                        currgroup.PDFCell.Bottom = newbottom;
                    }
                    newtop = System.Math.Max(currobj.Start.Y, currobj.End.Y);
                    if (! currobj.IsRotated90Degrees) {
                        newtop += fontheight;
                    }
                    if (newtop > currgroup.PDFCell.Top) {
                        currgroup.PDFCell.Top = newtop;
                    }

                } else { // not the same paragraph
                    // The open group is closed with its tags, stored, and replaced by a group
                    // started from this run.
                    if (this.AddFontStyleHTMLTagsToText) {
                        string newfragment = "";
                        if (prevobj.Font.isBold)
                            newfragment += "</B>";
                        if (prevobj.Font.isItalic)
                            newfragment += "</I>";
                        if (this.UseCSSStyles)
                            newfragment += "</SPAN>";
                        else
                            newfragment += "</font>";
                        for (int ni = 0; ni < newfragment.Length; ni++) {
                            currgroup.Snapshot.stringwidths.Add(double.MinValue);    // skip inserting font tags
                        }
                        currgroup.Snapshot.ContentAdd(newfragment);
                    }
                    groupedpageobjects.Add(currgroup);
                    currgroup = makeNewGroup(currobj);
                }
            }
            // Only runs that were actually grouped become the reference for the next gap and row
            // test.
            prevobj = currobj;
            usenoparseobjects = false;
        }
    }

    // The last open text group has not been stored yet, so it is closed and added here.
    if (prevobj != null) {
        if (this.AddFontStyleHTMLTagsToText) {
            string newfragment = "";
            if (prevobj.Font.isBold)
                newfragment += "</B>";
            if (prevobj.Font.isItalic)
                newfragment += "</I>";
            if (this.UseCSSStyles)
                newfragment += "</SPAN>";
            else
                newfragment += "</font>";
            currgroup.Snapshot.ContentAdd(newfragment);
            for (int ni = 0; ni < newfragment.Length; ni++) {
                currgroup.Snapshot.stringwidths.Add(double.MinValue);    // skip inserting font tags
            }
        }
        groupedpageobjects.Add(currgroup);
    }


    // memory optimization
    this.normalizedpageobjects.Clear();
    // The source list is released, so any later grouping call relies on the early return at the
    // top.
    this.normalizedpageobjects = null;

    // Walks backward so RemoveAt does not shift entries still to be visited. Blank text groups are
    // removed, while images and control sources are kept even when empty.
    for (int j = groupedpageobjects.Count - 1; j >= 0; j--) {
        PDFCore.Rendering.PDFRenderingSnapshotGroup psg = (PDFCore.Rendering.PDFRenderingSnapshotGroup)groupedpageobjects[j];
        if (!psg.Snapshot.IsImage && !psg.Snapshot.IsControlSourceType) {
            if (psg.Snapshot.ContentLength == 0
                || PDFCore.Utils.PDFUtils.CheckIfStringContainsSpacesOnly(psg.Snapshot.Content)) {
                psg = null;
                groupedpageobjects.RemoveAt(j);
            }
        }
    }
    // Insertion sort into a new list. A group moves past an entry when its top lies below that
    // entry's bottom within tolerance, or matches it after rounding. Two identified images also
    // move past each other when the new one's top is lower. Otherwise the group is inserted before
    // the first entry whose top its bottom is not below. Groups higher on the page therefore come
    // first.
    System.Collections.ArrayList sortedgroupedpageobjects = new System.Collections.ArrayList();
    foreach (PDFCore.Rendering.PDFRenderingSnapshotGroup grobj in groupedpageobjects) {
        int newindex = 0;
        while (newindex < sortedgroupedpageobjects.Count) {
            PDFCore.Rendering.PDFRenderingSnapshotGroup grobj2 = (PDFCore.Rendering.PDFRenderingSnapshotGroup)sortedgroupedpageobjects[newindex];
            if (PDFCore.Utils.ComparisionWithToleranceResult.X1LesserThanX2 == PDFCore.Utils.PDFUtils.CompareWithTolerance(grobj.PDFCell.Top, grobj2.PDFCell.Bottom, this.YCoordinateComparisionTolerance) 
                || PDFCore.Utils.PDFUtils.FloatRound(grobj.PDFCell.Top) == PDFCore.Utils.PDFUtils.FloatRound(grobj2.PDFCell.Bottom)) {
                newindex++;
            } else if (grobj.Snapshot.IsImage && grobj.Snapshot.ImageID != -1 
                && grobj2.Snapshot.IsImage && grobj2.Snapshot.ImageID != -1
                &&  PDFCore.Utils.ComparisionWithToleranceResult.X1LesserThanX2 == PDFCore.Utils.PDFUtils.CompareWithTolerance(grobj.PDFCell.Top, grobj2.PDFCell.Top, this.YCoordinateComparisionTolerance)) {
                newindex++;                
            } else if (PDFCore.Utils.ComparisionWithToleranceResult.X1LesserThanX2 != PDFCore.Utils.PDFUtils.CompareWithTolerance(grobj.PDFCell.Bottom, grobj2.PDFCell.Top, this.YCoordinateComparisionTolerance)) {
                break;
            } else {
                newindex++;
            }
        }
        sortedgroupedpageobjects.Insert(newindex, grobj);
    }
    groupedpageobjects.Clear();
    groupedpageobjects = null;
    groupedpageobjects = sortedgroupedpageobjects;

}

/// <summary>
/// The returned index is always NumberOfPDFGroupsAlreadyScanned plus the shift value before any
/// increment. The shift is increased only when a group is accepted for this column, so repeated
/// calls step through groups of the row.
/// </summary>
private int getPDFSnapshotGroupIndexForCell(int row, int col, int NumberOfPDFGroupsAlreadyScanned, ref int RealShiftFromCurrentRow) {

    int PDFGroupIndex = -1;
    PDFGroupIndex = NumberOfPDFGroupsAlreadyScanned + RealShiftFromCurrentRow;

    // With formatting preserved, the group found at the current shift must fit table column col.
    // tableHeaderColumns holds left edges, and each column ends at the next edge, or at
    // double.MaxValue for the last one.
    if (this.PreserveFormattingOnTextExtraction) {

        bool foundColumnForIndex = false;
        PDFCore.Rendering.PDFRenderingSnapshotGroup group = this.getPDFSnapshotGroupByColumnShiftedIndex(RealShiftFromCurrentRow, NumberOfPDFGroupsAlreadyScanned);
        if (group == null)
            return -1;
        double groupLeft = group.RenderingCell.Left;
        double groupRight = group.RenderingCell.Right;
        // Left and right are swapped when reversed, so the overlap tests below always get an
        // ordered span.
        if (groupLeft > groupRight)
            PDFCore.Utils.PDFUtils.ExchangeValues(ref groupLeft, ref groupRight);

        // Columns beyond the known header accept any group.
        if (col > this.tableHeaderColumns.Count - 1) {
            foundColumnForIndex = true;
        } else {
            double colLeft = (double)this.tableHeaderColumns[col];
            double colRight = col + 1 > this.tableHeaderColumns.Count - 1 ? double.MaxValue : (double)this.tableHeaderColumns[col + 1];
            


            // A group ending before the column's left edge is accepted. Otherwise the overlap
            // percentage must reach TableXMinIntersectionRequiredInPercents, measured
            // group-in-column and then column-in-group. The second measure lets a wide group
            // covering a narrow column still match.
            if (groupRight < colLeft) {
                foundColumnForIndex = true;
            } else {
                int prelimWidth = PDFCore.Utils.PDFUtils.HowMuchLine1BelongsToLine2(groupLeft, groupRight, colLeft, colRight);
                foundColumnForIndex = prelimWidth >= this.TableXMinIntersectionRequiredInPercents;                
                if (!foundColumnForIndex && prelimWidth > 0) {
                    int prelimWidth2 = PDFCore.Utils.PDFUtils.HowMuchLine1BelongsToLine2(colLeft, colRight, groupLeft, groupRight);
                    foundColumnForIndex = prelimWidth2 >= this.TableXMinIntersectionRequiredInPercents;
                }
            }
        }
       

        if (foundColumnForIndex) {
            RealShiftFromCurrentRow = RealShiftFromCurrentRow + 1;
            return PDFGroupIndex;
        } else {
            return -1;
        }

    } else {        
        // Without formatting, the existence check uses col but the returned index still uses the
        // shift. The shift is incremented even when no group exists there.
        PDFCore.Rendering.PDFRenderingSnapshotGroup group = this.getPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);        
        RealShiftFromCurrentRow = RealShiftFromCurrentRow + 1;        
        if (group != null) {
            return PDFGroupIndex;
        } else {
            return -1;
        }
    }
}

public string getPDFGroupContentAsString(int row, int col){
    return this.getPDFGroupContentAsString(row, col, false);
}

/// <summary>
/// Resolves the cell through TableArray and returns its text with paragraph continuations joined.
/// The control-formatting flag given here is not passed on; the default of true is used.
/// </summary>
public string getPDFGroupContentAsString(int row, int col, bool addControlFormatting) {        
    return this.getPDFGroupMultilineContent(this.getPDFGroupForCellInTable(row, col));
}

public string getPDFGroupMultilineContent(PDFCore.Rendering.PDFRenderingSnapshotGroup group) {
    return this.getPDFGroupMultilineContent(group, true, false);
}

        /// <summary>
        /// A group that links to further groups is joined with each linked group's text, separated
        /// by NewLineSeparator. Parts that come out empty are left out without adding a separator.
        /// LimitByCoordinates only applies when the group has no link.
        /// </summary>
        public string getPDFGroupMultilineContent(PDFCore.Rendering.PDFRenderingSnapshotGroup group, 
                                                          bool addControlFormatting, bool LimitByCoordinates) {
            string ret = "";
            
            if (group != null && group.NextGroupIndexInParagraph > -1) {
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
                while (group != null) {
                    string newpart = this.getPDFGroupStringRaw(group, addControlFormatting);
                    newpart = this.getPDFGroupStringRawPostprocess(newpart);
                    if (!String.IsNullOrEmpty(newpart)) {
                        if (strBuilder.Length > 0) {
                            // add \r \n or other
                            strBuilder.Append(this.NewLineSeparator);
                        }
                        strBuilder.Append(newpart);
                    }                    
                    if (group.NextGroupIndexInParagraph > -1) {
                        // NextGroupIndexInParagraph is an absolute index into the grouped list,
                        // since the scanned offset is 0. An index past the end yields null and
                        // ends the loop.
                        group = this.getPDFSnapshotGroupByColumnShiftedIndex(group.NextGroupIndexInParagraph, 0);
                    } else {
                        break;
                    }
                }
                ret = strBuilder.ToString();
            } else {
                ret = this.getPDFGroupStringRaw(group, addControlFormatting, LimitByCoordinates);
                ret = this.getPDFGroupStringRawPostprocess(ret);
            }
            return ret;
        }


    /// <summary>
    /// Spaces are shrunk first, if TrimSpaces is set, then low-order ASCII is cleaned, and finally
    /// right-to-left words are reversed when detection is on.
    /// </summary>
    private string getPDFGroupStringRawPostprocess(string s) {
        if (this.TrimSpaces)
            s = PDFCore.Utils.PDFUtils.ShrinkContinuousSpaces(s);
        s = PDFCore.Utils.PDFUtils.replaceLowOrderASCII(s);
        if (this.RTLTextAutoDetectionEnabled)
            s = PDFCore.Utils.PDFUtils.ReverseArabicHebrewWordsIfAny(s);
        return s;
    }

    /// <summary>
    /// Returns the cell's raw text with control formatting, or an empty string when the cell has no
    /// text group.
    /// </summary>
    public string getCellLeadingSpacesString(int row, int col) {
        PDFCore.Rendering.PDFRenderingSnapshotGroup group = this.getPDFGroupForCellInTable(row, col);
        if (group != null){
            return this.getPDFGroupStringRaw(group);
        }
        return "";
    }

    /// <summary>
    /// Looks the group up at scanned offset plus column, not through TableArray. Null means no
    /// group at that position.
    /// </summary>
    private PDFCore.Rendering.CellDimensions getRealDataRenderingCellDimensions(int row, int col, int NumberOfPDFGroupsAlreadyScanned) {
        PDFCore.Rendering.PDFRenderingSnapshotGroup group = this.getPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);
        if (group != null){
            PDFCore.Rendering.CellDimensions cell = group.RenderingCell;
            return cell;
        }
        return null;
    }

    private PDFCore.Rendering.CellDimensions getRealDataPDFCellDimensions(int row, int col, int NumberOfPDFGroupsAlreadyScanned) {
        PDFCore.Rendering.PDFRenderingSnapshotGroup group = this.getPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);
        if (group != null) {
            return group.PDFCell;
        }
        return null;
    }



        /// <summary>
        /// A missing group gives a width of 0 rather than null.
        /// </summary>
        private double getRealDataCellWidth(int row, int col, int NumberOfPDFGroupsAlreadyScanned) {
            PDFCore.Rendering.PDFRenderingSnapshotGroup group = this.getPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);
            if (group != null) {
                return group.RenderingCell.Width;
            }
            return 0;
        }


        private string getPDFGroupStringRaw(PDFCore.Rendering.PDFRenderingSnapshotGroup g) {
            return this.getPDFGroupStringRaw(g, true);
        }

        private string getPDFGroupStringRaw(PDFCore.Rendering.PDFRenderingSnapshotGroup g, bool addControlFormatting) {
            return this.getPDFGroupStringRaw(g, addControlFormatting, false);
        }

        /// <summary>
        /// Rebuilds text from the parallel content and stringwidths lists. Characters whose
        /// absolute width is not above GetMinAllowedWidthPerSingleChar are dropped unless
        /// ExtractShadowLikeText is set.
        /// </summary>
        private string getPDFGroupStringRaw(PDFCore.Rendering.PDFRenderingSnapshotGroup g, bool addControlFormatting, 
                                            bool LimitByCoordinates) {

            if (g == null) return "";

            string retstr = "";
            double maxwidth = g.Snapshot.GetMinAllowedWidthPerSingleChar();
            if (LimitByCoordinates) {
                // Start[2][0] and Start[2][1] are read as the run's start X and Y, then adjusted
                // for the auto-rotate angle. The window test then matches the character clipping
                // done during grouping.
                double x0 = g.Snapshot.Start[2][0];
                double y0 = g.Snapshot.Start[2][1];
                this.adjustXY((double)this.AutoRotateAngle, g.Snapshot, ref x0, ref y0);
                System.Text.StringBuilder newcontent = new StringBuilder();
                PDFCore.Rendering.PDFMatrix location = g.Snapshot.Start.newCopy();
                for (int ci = 0; ci < g.Snapshot.stringwidths.Count; ci++) {
                    bool willbeadded = false;
                    if (location[2][0] >= this.extractionx0 && location[2][0] <= this.extractionx1
                        && y0 >= this.extractiony0 && location[2][1] <= this.extractiony1) {
                        if (this.ExtractShadowLikeText || (!this.ExtractShadowLikeText && Math.Abs(g.Snapshot.stringwidths[ci]) > maxwidth)) {
                            willbeadded = true;
                        }
                    }
                    location = location.updateMatrix(g.Snapshot.getTc + Math.Abs(g.Snapshot.stringwidths[ci]));
                    if (willbeadded && location[2][0] >= this.extractionx0 && location[2][0] <= extractionx1
                        && y0 >= this.extractiony0 && location[2][1] <= this.extractiony1) {
                        newcontent.Append(g.Snapshot.ContentAsStringBuilder[ci]);
                    }
                }
                retstr = newcontent.ToString();
            } else {

                // Tag characters marked with double.MinValue fall through, and so do characters
                // too narrow to keep. The only tag turned into text is a six-character BR tag,
                // which becomes CRLF. The index then jumps past the tag, and every other tag
                // character is left out.
                for (int i = 0; i < g.Snapshot.stringwidths.Count; i++) {

                    if ((double)g.Snapshot.stringwidths[i] != Double.MinValue) {  // skip inserted spaces 
                        if (this.ExtractShadowLikeText || (!this.ExtractShadowLikeText && Math.Abs(g.Snapshot.stringwidths[i]) > maxwidth)) {
                            retstr += g.Snapshot.ContentAsStringBuilder[i];
                            continue;
                        }
                    }

                    if(i + 5 < g.Snapshot.ContentLength && g.Snapshot.ContentAsStringBuilder[i] == '<'
                        && g.Snapshot.ContentAsStringBuilder[i + 1] == 'B'
                        && g.Snapshot.ContentAsStringBuilder[i + 2] == 'R'
                        && g.Snapshot.ContentAsStringBuilder[i + 3] == ' '
                        && g.Snapshot.ContentAsStringBuilder[i + 4] == '/'
                        && g.Snapshot.ContentAsStringBuilder[i + 5] == '>') {
                            i += 5;
                            retstr += "\r\n";
                    }
                }
                // Control sources convert their collected text through GetControlValueAsText, but
                // only in this unclipped path.
                if (addControlFormatting && g.Snapshot.IsControlSourceType) {
                    retstr = g.Snapshot.GetControlValueAsText(retstr);
                }
            }

            return retstr;
        }

        internal string getCellHTMLString(int row, int col, int NumberOfPDFGroupsAlreadyScanned) {

            PDFCore.Rendering.PDFRenderingSnapshotGroup group = this.getPDFSnapshotGroupByColumnShiftedIndex(col, NumberOfPDFGroupsAlreadyScanned);

            return this.getPDFGroupAsHTMLString(group);
        }

/// <summary>
/// Unlike the raw text methods, this returns the stored content as is, tags included, and returns
/// null rather than an empty string for a null group.
/// </summary>
public string getPDFGroupAsHTMLString(PDFCore.Rendering.PDFRenderingSnapshotGroup g) {

    if (g == null) return null;

    string retstr = "";

    retstr = g.Snapshot.Content;

    return retstr;
}

        /// <summary>
        /// Follows the paragraph chain through groupedpageobjects and returns the widest
        /// RenderingCell. A single group yields its own width, and null yields 0.
        /// </summary>
        public double getPDFGroupMultilineMaxWidth(PDFCore.Rendering.PDFRenderingSnapshotGroup g) {
            double maxwidth = 0;
            if (g == null) return maxwidth;
            maxwidth = g.RenderingCell.Width;
            while (g.NextGroupIndexInParagraph > -1) {
                g = (PDFCore.Rendering.PDFRenderingSnapshotGroup)this.groupedpageobjects[g.NextGroupIndexInParagraph];
                if (g.RenderingCell.Width > maxwidth) {
                    maxwidth = g.RenderingCell.Width;
                }
            }
            return maxwidth;
        }

        /// <summary>
        /// The index is the row's first group plus col. Past the end it returns null, but the sum
        /// must not be negative, since ArrayList throws on a negative index.
        /// </summary>
        private PDFCore.Rendering.PDFRenderingSnapshotGroup getPDFSnapshotGroupByColumnShiftedIndex(int col, int NumberOfPDFGroupObjectsAlreadyScanned ) {
            PDFCore.Rendering.PDFRenderingSnapshotGroup obj = null;
            System.Collections.ArrayList groupedpageobjects = this.GroupedPageObjects(this.ExtractTcSpace);
            int objind = 0;
            objind = NumberOfPDFGroupObjectsAlreadyScanned; // this is the first "cell" of the row - > TableArray[row][0] = obj_index_0
            objind += col;
            obj = (objind < groupedpageobjects.Count ? (PDFCore.Rendering.PDFRenderingSnapshotGroup)groupedpageobjects[objind] : null);
            if (obj == null) return null;

            return obj;
        }

/// <summary>
/// Row and column are checked against TableArray's upper bounds only. A stored index of -1 means
/// the cell has no group.
/// </summary>
public PDFCore.Rendering.PDFRenderingSnapshotGroup getPDFGroupForCellInTable(int row, int col) {
    if (row > TableArray.Count - 1 || col > ((System.Collections.ArrayList)TableArray[row]).Count - 1) {
        return null;
    }
    int PDFgroupObjectIndex = this.GetPDFRenderingSnapshotObjectIndexFromTableArrayCoordinates(row, col);
    if (PDFgroupObjectIndex == -1) {
        return null;
    }
    PDFCore.Rendering.PDFRenderingSnapshotGroup obj = this.getPDFRenderingSnapshotGroupByIndex(PDFgroupObjectIndex);
    return obj;
}

        private int GetPDFRenderingSnapshotObjectIndexFromTableArrayCoordinates(int row, int col) {            
            // TableArray is a list of row lists holding boxed int group indexes.
            return (int)((System.Collections.ArrayList)TableArray[row])[col];            
        }

        /// <summary>
        /// Image groups are reported as null, so table cell lookups never return an image.
        /// </summary>
        private PDFCore.Rendering.PDFRenderingSnapshotGroup getPDFRenderingSnapshotGroupByIndex(int ObjectIndex) {
            PDFCore.Rendering.PDFRenderingSnapshotGroup obj = null;
            System.Collections.ArrayList groupedpageobjects = this.GroupedPageObjects(this.ExtractTcSpace);
            obj = (ObjectIndex < groupedpageobjects.Count ? (PDFCore.Rendering.PDFRenderingSnapshotGroup)groupedpageobjects[ObjectIndex] : null);
            if (obj == null || obj.Snapshot.IsImage) {
                return null;
            }
            return obj;
        }

        /// <summary>
        /// The row counter starts at -1 and moves up whenever IsAnotherRow reports a row break.
        /// Groups are counted while the counter equals row, and scanning stops once the counter has
        /// passed row plus one.
        /// </summary>
        private int CountNumberOfColumnsWithContentInRow(int row) {
            int rindex = -1;
            int colcounter = 0;
            PDFCore.Rendering.PDFRenderingSnapshotGroup prevgroup = null;

            foreach (PDFCore.Rendering.PDFRenderingSnapshotGroup group in this.GroupedPageObjects(this.ExtractTcSpace)) {
                if (rindex > row + 1) {
                    break;
                }
                if (this.IsAnotherRow(rindex, group, prevgroup)) {
                    rindex++;
                    if (row == rindex) {
                        colcounter++;
                    }
                } else if (row == rindex) {
                    colcounter++;
                }
                prevgroup = group;
            }

            return colcounter;
        }

        internal int TableArrayRowCount() {
            return this.TableArray.Count;
        }

        internal int TableArrayColumnCountInRow(int row) {
            return ((System.Collections.ArrayList)this.TableArray[row]).Count;
        }

        /// <summary>
        /// Rows can merge only if the next row exists and has no more columns than this row.
        /// </summary>
        internal bool CanMergeRows(int RowIndex, int nextRowIndex) {
            bool mergeVerdict = false;
            if (nextRowIndex > this.TableArrayRowCount() - 1) {
                return mergeVerdict;
            }

            int colCountInRow = this.TableArrayColumnCountInRow(RowIndex);
            int colCountInNextRow = this.TableArrayColumnCountInRow(nextRowIndex);
            if (colCountInNextRow > colCountInRow) {
                return false;
            }

            int cellCountRow = 0;
            int cellCountNextRow = 0;
            int accountForSeparationRect = 0;
            int grouppedObjectsCounter = 0;
            // Only columns with groups in both rows are compared. A column where only the current
            // row has a group is still counted in cellCountRow but not in the next row.
            for (int i = 0; i < colCountInRow; i++) {                
                PDFCore.Rendering.PDFRenderingSnapshotGroup grCurrRow = this.getPDFGroupForCellInTable(RowIndex, i);
                if (grCurrRow == null)
                    continue;
                cellCountRow++;
                RectangleF currCell = grCurrRow.RenderingCell.AsRectangle;
                PDFCore.Rendering.PDFRenderingSnapshotGroup grSuffRow = this.getPDFGroupForCellInTable(nextRowIndex, i);
                if (grSuffRow == null)
                    continue;
                cellCountNextRow++;
                RectangleF nextCell = grSuffRow.RenderingCell.AsRectangle;
                bool thisVerdict = false;
                // apply conditions
                if (this.tableSeparatorRectangles != null) {
                    foreach (RectangleF seprect in this.tableSeparatorRectangles) { 
                        // A separator rectangle blocks the merge when it overlaps both cells
                        // horizontally and lies vertically between them. A separator taller than 5
                        // also blocks when its height overlap with one cell is above 30 while the
                        // overlap with the other is below 5.
                        thisVerdict = PDFCore.Utils.PDFUtils.HowMuchLine1BelongsToLine2(seprect.Left, seprect.Right, currCell.Left, currCell.Right) > 0
                                && PDFCore.Utils.PDFUtils.HowMuchLine1BelongsToLine2(seprect.Left, seprect.Right, nextCell.Left, nextCell.Right) > 0
                                && seprect.Top > currCell.Top && seprect.Bottom < nextCell.Top;
                        if (!thisVerdict && seprect.Height > 5f) {
                            int w1 = PDFCore.Utils.PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByHeight(currCell, seprect);
                            int w2 = PDFCore.Utils.PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByHeight(nextCell, seprect);
                            thisVerdict = (w1 > 30 && w2 < 5) || (w1 < 5 && w2 > 30); 
                        }
                        if (thisVerdict)
                            break;
                    }
                }
                // A column supports merging when no separator lies between its cells and the lower
                // cell continues the upper one's paragraph.
                if (!thisVerdict && grCurrRow.Snapshot.IsNextLineInParagraph(grSuffRow.Snapshot, true)) {
                    grouppedObjectsCounter++;
                }
                if (thisVerdict)
                    accountForSeparationRect++;
            }
            // Merge requires no separator in any column and paragraph continuation in every column
            // filled in both rows. With two such columns, both continuing, the verdict is true;
            // one failing column makes it false.
            if (accountForSeparationRect == 0 && cellCountNextRow > 0
                && grouppedObjectsCounter == cellCountNextRow)
                mergeVerdict = true;
            return mergeVerdict;
        }

    }
}
