/*
 * Turns positioned content items and character runs into inline CSS fragments and plain text. The
 * placement methods first shift each matrix translation by RotatedOffsetX and RotatedOffsetY. They
 * then map coordinates to pixels with ScaleX and ScaleY, flipping the vertical axis against alod
 * or a given extent, and add per-angle corrections from ComputeRotatedOffsetX/Y. The style
 * builders read colors, font flags and font size (hdp times FontScaleFactor) from each item.
 * BuildTextBlock lays out the RowCount grid from GetNodeAt with padding spaces, while
 * BuildPlainText joins a flat item list; both use the same clip bounds and the hyr switch.
 * GetAnnotations resolves a page's /Annots value into dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal partial class FormFieldWidgets : IDisposable
{
    /// <summary>
    /// Returns the pixel top for an item. The result is ScaleY times (extent minus first's y
    /// translation), plus alnw, plus the angle-dependent shift from ComputeRotatedOffsetY; the
    /// origin terms cancel algebraically. The font matrix only affects tm1.alkl, because both
    /// translations are overwritten with the raw ones from first and second.
    /// </summary>
    protected double ComputeVerticalOffset(Matrix2 first, Matrix2 second, ContentItem item, double origin, double extent)
    {
        Matrix2 fontMatrix = item.allm.hjj.gtp();
        double scale = 1.0;

        // Type3 fonts scale the font matrix diagonal by 100, and other fonts scale it by 1000 only
        // when almv exceeds 160.
        if (item.allm.Type == PDFCore.Font.FontType.Type3)
        {
            fontMatrix[0, 0] *= 100;
            fontMatrix[1, 1] *= 100;
        }
        else if (item.allm.almv > 160.0)
        {
            fontMatrix[0, 0] *= 1000;
            fontMatrix[1, 1] *= 1000;
        }

        // The x scale also takes hed as a percentage. With heg 12 and hed 50, [0,0] is multiplied
        // by 6 and [1,1] by 12; with hed 100 both get 12.
        fontMatrix[0, 0] *= (item.allk.heg * (item.allk.hed / 100.0));
        fontMatrix[1, 1] *= item.allk.heg;

        Matrix2 tm1 = fontMatrix * first.gtp();
        // scale is fixed at 1.0, so these lines copy first's translation unchanged over the
        // product's translation.
        tm1[2, 0] = first[2, 0] * scale;
        tm1[2, 1] = first[2, 1] * scale;

        Matrix2 tm2 = fontMatrix * second;
        tm2[2, 0] = second[2, 0] * scale;
        tm2[2, 1] = second[2, 1] * scale;

        double fontSize = GetScaledFontSize(item);
        // x and y are the pixel deltas between second and first, and z is their straight-line
        // length. A delta of 3 by 4 gives z = 5, which is passed on as the length argument.
        double x = ((tm2[2, 0] - tm1[2, 0]) * ScaleX);
        double y = ((tm2[2, 1] - tm1[2, 1]) * ScaleY);
        double z = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));

        double rotatedOffset = ComputeRotatedOffsetY(tm1.alkl, z, fontSize);
        return (ScaleY * (extent - origin - (first[2, 1] - origin))) + alnw + rotatedOffset;
    }

    /// <summary>
    /// Mirrors ComputeVerticalOffset but returns ScaleX times (first's x translation minus origin),
    /// plus ComputeRotatedOffsetX. The extent argument is accepted but never read here.
    /// </summary>
    protected double ComputeHorizontalOffset(Matrix2 first, Matrix2 second, ContentItem item, double origin, double extent)
    {
        Matrix2 fontMatrix = item.allm.hjj.gtp();
        double scale = 1.0;

        if (item.allm.Type == PDFCore.Font.FontType.Type3)
        {
            fontMatrix[0, 0] *= 100;
            fontMatrix[1, 1] *= 100;
        }
        else if (item.allm.almv > 160.0)
        {
            fontMatrix[0, 0] *= 1000;
            fontMatrix[1, 1] *= 1000;
        }

        fontMatrix[0, 0] *= (item.allk.heg * (item.allk.hed / 100.0));
        fontMatrix[1, 1] *= item.allk.heg;

        Matrix2 tm1 = fontMatrix * first.gtp();
        tm1[2, 0] = first[2, 0] * scale;
        tm1[2, 1] = first[2, 1] * scale;

        Matrix2 tm2 = fontMatrix * second;
        tm2[2, 0] = second[2, 0] * scale;
        tm2[2, 1] = second[2, 1] * scale;

        double fontSize = GetScaledFontSize(item);
        double x = ((tm2[2, 0] - tm1[2, 0]) * ScaleX);
        double y = ((tm2[2, 1] - tm1[2, 1]) * ScaleY);
        double z = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));

        double rotatedOffset = ComputeRotatedOffsetX(tm1.alkl, z, fontSize);
        return (
            ((ScaleX * (first[2, 0] - origin))) + rotatedOffset
        );
    }

    /// <summary>
    /// Gives the same left/top as BuildPositionStyle, but through out parameters and with no null
    /// check on start or end. Both translations and the allq/allp translations of the hbf() result
    /// are shifted by the rotated offsets before measuring.
    /// </summary>
    protected void ComputeOffsets(Matrix2 start, ContentItem item, Matrix2 end, out double top, out double left)
    {
        Matrix2 mat1 = start.gtp();
        Matrix2 mat2 = end.gtp();

        mat1[2, 0] += RotatedOffsetX;
        mat1[2, 1] += RotatedOffsetY;

        mat2[2, 0] += RotatedOffsetX;
        mat2[2, 1] += RotatedOffsetY;

        ContentItem bb = item.hbf();

        bb.allq[2, 0] += RotatedOffsetX;
        bb.allq[2, 1] += RotatedOffsetY;
        bb.allp[2, 0] += RotatedOffsetX;
        bb.allp[2, 1] += RotatedOffsetY;

        // width and height are the content box size left after the offsets. h and w are its
        // rotated extents: when rad is 0, h equals width and w equals height.
        double rad = PdfUtil.fxt(aloe);
        double width = MarginRight - OffsetX;
        double height = Height - OffsetY;

        double xx = 0;
        double yy = 0;

        double h = ((height * Math.Abs(Math.Sin(rad))) + (width * Math.Abs(Math.Cos(rad))));
        double w = ((width * Math.Abs(Math.Sin(rad))) + (height * Math.Abs(Math.Cos(rad))));

        // end (mat2) is passed as first and start (mat1) as second. So the position comes from
        // end's translation, and start only feeds the z length.
        left = ComputeHorizontalOffset(mat2, mat1, bb, xx, h);
        top = ComputeVerticalOffset(mat2, mat1, bb, yy, w);
    }

    /// <summary>
    /// Returns an invariant-culture "left:…px;top:…px;" string with one decimal each, so 12.34
    /// becomes "left:12.3px;". If either matrix is null it returns an empty string and no position
    /// is emitted.
    /// </summary>
    protected virtual string BuildPositionStyle(Matrix2 start, ContentItem item, Matrix2 end)
    {
        double left, top;

        if (start != null && end != null)
        {
            Matrix2 mat1 = start.gtp();
            Matrix2 mat2 = end.gtp();

            mat1[2, 0] += RotatedOffsetX;
            mat1[2, 1] += RotatedOffsetY;

            mat2[2, 0] += RotatedOffsetX;
            mat2[2, 1] += RotatedOffsetY;

            ContentItem bb = item.hbf();

            bb.allq[2, 0] += RotatedOffsetX;
            bb.allq[2, 1] += RotatedOffsetY;
            bb.allp[2, 0] += RotatedOffsetX;
            bb.allp[2, 1] += RotatedOffsetY;

            double rad = PdfUtil.fxt(aloe);
            double width = MarginRight - OffsetX;
            double height = Height - OffsetY;

            double xx = 0;
            double yy = 0;

            double h = ((height * Math.Abs(Math.Sin(rad))) + (width * Math.Abs(Math.Cos(rad))));
            double w = ((width * Math.Abs(Math.Sin(rad))) + (height * Math.Abs(Math.Cos(rad))));

            left = ComputeHorizontalOffset(mat2, mat1, bb, xx, h);
            top = ComputeVerticalOffset(mat2, mat1, bb, yy, w);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "left:{0:F1}px;top:{1:F1}px;", left, top);
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Black (0,0,0) gets no color rule, so the inherited color applies. R 255, G 0, B 16 gives
    /// "color:#FF0010;". Any alpha in alll.grz below 255 adds an opacity rule with two decimals: A
    /// = 128 gives "opacity:0.50;".
    /// </summary>
    protected string BuildColorStyle(ContentItem item)
    {
        string s = "";
        System.Drawing.Color color = item.hdm();
        if (color.R != 0 || color.G != 0 || color.B != 0)
            s = String.Format(System.Globalization.CultureInfo.InvariantCulture, "color:#{0:X2}{1:X2}{2:X2};", color.R, color.G, color.B);

        if (item.alll.grz.A != 255)
            s += String.Format(System.Globalization.CultureInfo.InvariantCulture, "opacity:{0:F};", item.alll.grz.A / 255F);

        return s;
    }

    /// <summary>
    /// The value is returned as text without a unit, and BuildFontSizeStyle appends "px" itself.
    /// </summary>
    protected string GetFontSizeValue(ContentItem item)
    {
        return GetFontSize(item).ToString();
    }

    protected int GetFontSize(ContentItem item)
    {
        // Math.Round uses round-half-to-even here, so 12.5 becomes 12 and 13.5 becomes 14.
        return (int)Math.Round(GetScaledFontSize(item), 0);
    }

    protected System.Drawing.FontStyle GetFontStyle(ContentItem item)
    {
        // Starts at 0, which is FontStyle.Regular, so an item with none of the four flags comes
        // back as Regular.
        System.Drawing.FontStyle fs = 0;

        if (item.allm.alms)
            fs |= System.Drawing.FontStyle.Bold;
        if (item.allm.almt)
            fs |= System.Drawing.FontStyle.Italic;
        if (item.alln)
            fs |= System.Drawing.FontStyle.Strikeout;
        if (item.allo)
            fs |= System.Drawing.FontStyle.Underline;

        return fs;
    }

    /// <summary>
    /// When allk.hea is 1 or 5 the hex comes from alll.gsa; every other value uses alll.grz. Either
    /// way the result is "#" plus six upper-case hex digits.
    /// </summary>
    protected string BuildColorHex(ContentItem item)
    {
        string res = "#";
        if (item.allk.hea == 1 || item.allk.hea == 5)
        {
            res += item.alll.gsa.R.ToString("X2") +
               item.alll.gsa.G.ToString("X2") +
               item.alll.gsa.B.ToString("X2");
        }
        else
        {
            res += item.alll.grz.R.ToString("X2") +
            item.alll.grz.G.ToString("X2") +
            item.alll.grz.B.ToString("X2");
        }
        return res;
    }
    public System.Drawing.Color GetFillColor(CharacterRun run)
    {
        return run.gxf.hdm();
    }
    public System.Drawing.Color GetAltColor(CharacterRun run)
    {
        return run.gxf.hal;
    }

    /// <summary>
    /// A scaled placement that throws away the computed width and height.
    /// </summary>
    protected void GetPlacement(Matrix2 matrix, out double top, out double left)
    {
        double width = 0, height = 0;
        ComputePlacement(matrix, out top, out left, out width, out height, false);
    }

    /// <summary>
    /// Finds a box's top-left and its rotated bounding size from a matrix. The translation is
    /// shifted by the rotated offsets in place first. The box size comes from alkj/alkk, and the
    /// angle comes from alkl as whole degrees. Each angle range picks shifts that move the anchor
    /// from the text origin to the box corner. Angles from 0 to 90 and from -1 to -180 have their
    /// own branches; anything above 90 or below -180 falls into the last one.
    /// </summary>
    protected void ComputePlacement(Matrix2 matrix, out double top, out double left, out double width, out double height, bool unscaled)
    {
        matrix[2, 0] += RotatedOffsetX;
        matrix[2, 1] += RotatedOffsetY;

        double scaledHeight = unscaled ? matrix.alkk : PdfUtil.fyd(matrix.alkk * ScaleY);
        double scaledWidth = unscaled ? matrix.alkj : PdfUtil.fyd(matrix.alkj * ScaleX);
        int angle = matrix.alkl;
        double rad = (angle * Math.PI / 180);
        // A horizontal flip is a pure mirror on x with no shear. A vertical flip is either the
        // pure y mirror or one of the two sheared sign patterns tested after it.
        bool flippedHorizontally = matrix[0, 0] < 0 && matrix[0, 1] == 0 && matrix[1, 0] == 0 && matrix[1, 1] > 0;
        bool flippedVertically = matrix[1, 1] < 0 && matrix[1, 0] == 0 && matrix[0, 1] == 0 && matrix[0, 0] > 0 || matrix[0, 0] < 0 && matrix[0, 1] > 0 && matrix[1, 0] < 0 && matrix[1, 1] > 0 || matrix[0, 0] > 0 && matrix[0, 1] < 0 && matrix[1, 0] < 0 && matrix[1, 1] < 0;

        double leftShift = 0;
        // By default the box rises one full height above the baseline point. With ScaleY 1, alod
        // 800, y 700, no corrections, height 12 and alnw 0, the value passed to fyd for top is 800
        // - 700 - 12 = 88.
        double topShift = -1 * scaledHeight;
        if (angle == 0)
        {
            // A horizontally mirrored box extends left of its origin, so left moves back by its
            // width. A vertically mirrored box hangs below the origin, so no upward shift is
            // needed.
            if (flippedHorizontally)
                leftShift -= scaledWidth;
            if (flippedVertically)
                topShift = 0;
            height = scaledHeight;
            width = scaledWidth;
        }
        else if (angle >= 0 && angle <= 90)
        {
            topShift = -1 * scaledHeight * Math.Cos(rad);
            // The bounding box of a rotated rectangle mixes both sides through fxv and fxw of the
            // angle. Negative angles use the negated angle so that the same helpers apply.
            height = PdfUtil.fyd(scaledWidth * PdfUtil.fxv(angle) + scaledHeight * PdfUtil.fxw(angle));
            width = PdfUtil.fyd(scaledHeight * PdfUtil.fxv(angle) + scaledWidth * PdfUtil.fxw(angle));
        }
        else if (angle < 0 && angle >= -90)
        {
            leftShift = scaledHeight * Math.Sin(rad);
            topShift = -1 * scaledHeight * Math.Cos(rad) + scaledWidth * Math.Sin(rad);
            if (flippedVertically)
            {
                leftShift -= scaledWidth * Math.Cos(rad);
            }
            height = PdfUtil.fyd(scaledWidth * PdfUtil.fxv(-1 * angle) + scaledHeight * PdfUtil.fxw(-1 * angle));
            width = PdfUtil.fyd(scaledWidth * PdfUtil.fxw(-1 * angle) + scaledHeight * PdfUtil.fxv(-1 * angle));
        }
        else if (angle < -90 && angle >= -180)
        {
            // Angles from -91 to -180 are measured from the opposite direction (180 + angle)
            // before the shifts are taken.
            double cur = 180 + angle;
            double curRad = (cur * Math.PI / 180);
            topShift = -1 * scaledWidth * Math.Sin(curRad);
            leftShift = -1 * scaledWidth * Math.Cos(curRad) - scaledHeight * Math.Sin(curRad);
            if (flippedVertically)
            {
                leftShift += scaledWidth * Math.Cos(curRad) + scaledHeight * Math.Sin(curRad);
            }
            if (flippedHorizontally)
            {
                topShift += scaledHeight * Math.Cos(curRad) - scaledWidth * Math.Sin(curRad);
            }
            height = PdfUtil.fyd(scaledWidth * PdfUtil.fxv(angle + 180) + scaledHeight * PdfUtil.fxw(angle + 180));
            width = PdfUtil.fyd(scaledWidth * PdfUtil.fxw(angle + 180) + scaledHeight * PdfUtil.fxv(angle + 180));
        }
        else
        {
            // Angles above 90 or below -180 are reduced by adding 270. Only a left shift is
            // applied, and there is no upward shift.
            double cur = 270 + angle;
            double curRad = (cur * Math.PI / 180);
            leftShift = -1 * scaledWidth * Math.Sin(curRad);
            topShift = 0;
            height = PdfUtil.fyd(scaledWidth * PdfUtil.fxw(angle + 270) + scaledHeight * PdfUtil.fxv(angle + 270));
            width = PdfUtil.fyd(scaledWidth * PdfUtil.fxv(angle + 270) + scaledHeight * PdfUtil.fxw(angle + 270));
        }

        // Projects OffsetX and OffsetY onto the rotated axes for aloe. At a rotation where the
        // sine is 0 these reduce to OffsetY and OffsetX.
        double heightCor = (Math.Abs(Math.Cos(PdfUtil.fxt(aloe)))) * OffsetY + (Math.Abs(Math.Sin(PdfUtil.fxt(aloe)))) * OffsetX;
        double widthCor = (Math.Abs(Math.Sin(PdfUtil.fxt(aloe)))) * OffsetY + (Math.Abs(Math.Cos(PdfUtil.fxt(aloe)))) * OffsetX;

        // Unscaled results stay in matrix units with no axis flip. Scaled results flip y against
        // alod, apply ScaleX and ScaleY, add alnw, and pass through fyd.
        if (unscaled)
        {
            top = (matrix[2, 1] - heightCor) - topShift;
            left = (matrix[2, 0] - widthCor) + leftShift;
        }
        else
        {
            top = PdfUtil.fyd((ScaleY * (alod - (matrix[2, 1] - heightCor))) + topShift + alnw);
            left = PdfUtil.fyd(ScaleX * (matrix[2, 0] - widthCor) + leftShift);
        }
    }
    /// <summary>
    /// Rotates the alnt/alnu pair by aloe to get the y part. A value of -1 in either field counts
    /// as 0. The branch for each range up to 90, 180, 270 and above sets the signs. Negative aloe
    /// takes the first branch.
    /// </summary>
    protected double RotatedOffsetY
    {
        get
        {
            double y = (alnu == -1) ? 0 : alnu;
            if (aloe == 0)
                return y;
            double x = (alnt == -1) ? 0 : alnt;
            double rad = PdfUtil.fxt(aloe);
            if (aloe <= 90)
                return y * Math.Cos(rad) + x * Math.Sin(rad);
            if (aloe <= 180)
                return -1 * (y * Math.Cos(rad) - x * Math.Sin(rad));
            if (aloe <= 270)
                return -1 * (y * Math.Cos(rad) + x * Math.Sin(rad));
            return y * Math.Cos(rad) - x * Math.Sin(rad);
        }
    }

    /// <summary>
    /// The x counterpart of RotatedOffsetY. When aloe is 0 it is just -alnt, so alnt 10 gives -10
    /// and a -1 sentinel gives 0.
    /// </summary>
    protected double RotatedOffsetX
    {
        get
        {
            double x = (alnt == -1) ? 0 : alnt;
            if (aloe == 0)
                return -1 * x;
            double y = (alnu == -1) ? 0 : alnu;
            double rad = PdfUtil.fxt(aloe);
            if (aloe <= 90)
                return -1 * (x * Math.Cos(rad) + y * Math.Sin(rad));
            if (aloe <= 180)
                return x * Math.Cos(rad) - y * Math.Sin(rad);
            if (aloe <= 270)
                return x * Math.Cos(rad) + y * Math.Sin(rad);
            return -1 * (x * Math.Cos(rad) - y * Math.Sin(rad));
        }
    }

    /// <summary>
    /// Extra horizontal shift for text drawn at an angle. It is 0 for 0 to 90 degrees and depends
    /// only on the font size for 0 to -90. Between -90 and -180 it also uses the run length, from
    /// the angle turned by pi. Any other angle goes to the final case.
    /// </summary>
    protected double ComputeRotatedOffsetX(int angle, double length, double size)
    {
        double rad = PdfUtil.fxt(angle);

        if (angle >= 0 && angle <= 90)
        {
            return 0;
        }
        if (angle < 0 && angle >= -90)
        {
            return size * Math.Sin(rad);
        }
        if (angle < -90 && angle >= -180)
        {
            rad += Math.PI;
            return -1 * length * Math.Cos(rad) - size * Math.Sin(rad);
        }
        rad += (4.71238898038469);
        return -1 * length * Math.Sin(rad);
    }

    /// <summary>
    /// Extra vertical shift. At angle 0 it is the full negative font size, which lifts the top from
    /// the baseline. At 90 it reaches zero through the cosine. Angles above 90 or below -180 get no
    /// shift.
    /// </summary>
    protected double ComputeRotatedOffsetY(int angle, double length, double size)
    {
        double rad = PdfUtil.fxt(angle);

        if (angle == 0)
        {
            return -size;
        }
        if (angle > 0 && angle <= 90)
        {
            return -(size * Math.Cos(rad));
        }
        if (angle < 0 && angle >= -90)
        {
            return length * Math.Sin(rad) - size * Math.Cos(rad);
        }
        if (angle < -90 && angle >= -180)
        {
            rad += Math.PI;
            return -length * Math.Sin(rad);
        }
        return 0;
    }

    /// <summary>
    /// Builds multi-line text from the row/cell grid. SetPosition is called with 1, 95 and 99
    /// around the boundary build and after the loop. Within a row, kept runs are joined with spaces
    /// sized from horizontal gaps. Between rows, blank lines or gcg decide how the next line joins
    /// the result. The trailing whitespace of the whole result is trimmed.
    /// </summary>
    protected string BuildTextBlock()
    {
        StringBuilder result = new StringBuilder();
        bool ignoreClipping = hyr();
        SetPosition(1);
        TryBuildBoundaries(false);
        SetPosition(95);
        // charWidth starts at 4 but is replaced by hcs of the first kept run of each row, and that
        // width then sizes every gap in the row.
        double charWidth = 4;
        CharacterRun prevFirstRun = null;
        CharacterRun firstRun = null;
        CharacterRun prevLastRun = null;
        for (int i = 0; i < RowCount; i++)
        {
            StringBuilder lineBuilder = new StringBuilder();
            CharacterRun lastRun = null;
            int cellCount = GetRowCellCount(i);
            for (int j = 0; j < cellCount; j++)
            {
                StringBuilder cellBuilder = new StringBuilder();
                CharacterRun run = GetNodeAt(i, j);
                if (run != null && !run.gxf.allh)
                {
                    // The position test applies only when clipping is not ignored and ClipToRegion
                    // is off. A run whose allq translation lies outside ClipLeft..ClipRight or
                    // ClipBottom..ClipTop is skipped without becoming lastRun, so the next gap is
                    // measured from the previous kept run.
                    if (!ignoreClipping && !ClipToRegion && ((run.gxf.allq[2, 0] < ClipLeft || run.gxf.allq[2, 0] > ClipRight || run.gxf.allq[2, 1] < ClipBottom) || run.gxf.allq[2, 1] > ClipTop))
                    {
                        continue;
                    }
                    if (!ignoreClipping && ClipToRegion)
                    {
                        cellBuilder.Append(ial(run, true, true));
                    }
                    else
                    {
                        cellBuilder.Append(ial(run, true, false));
                    }
                    // A cell that produced no text is dropped unless run.gxf.allr is set.
                    if (cellBuilder.Length == 0 && !run.gxf.allr)
                    {
                        continue;
                    }
                    string text = PdfUtil.fxj(cellBuilder.ToString());
                    cellBuilder = null;
                    cellBuilder = new StringBuilder(text);
                    int spaces = 0;
                    if (lastRun != null)
                    {
                        // With a gap of 13 between this run's algr and the last run's algs and a
                        // charWidth of 4, the ratio 3.25 rounds to 3 padding spaces. The first
                        // cell is indented from ClipLeft in the same way.
                        spaces = (int)Math.Round((double)Math.Abs(run.gxh.algr - lastRun.gxh.algs) / charWidth);
                    }
                    else
                    {
                        charWidth = run.gxf.hcs();
                        spaces = (int)Math.Round(((run.gxh.algr - ClipLeft) / charWidth));
                    }
                    // Adjacent text with no measured gap still gets one space when neither the
                    // line end nor the cell end is already a space, so words do not run together.
                    if (spaces == 0)
                    {
                        if (lineBuilder.Length > 0 && cellBuilder.Length > 0 && lineBuilder[lineBuilder.Length - 1] != ' ' && cellBuilder[cellBuilder.Length - 1] != ' ')
                        {
                            spaces = 1;
                        }
                    }
                    if (spaces > 0)
                    {
                        cellBuilder.Insert(0, "".PadLeft(spaces));
                    }
                    PdfUtil.gcd(cellBuilder);
                    lineBuilder.Append(cellBuilder);

                    // firstRun is set once per row and reset after it, so an empty row leaves
                    // prevFirstRun null and the next row gets no indentation lines.
                    if (firstRun == null)
                    {
                        firstRun = run;
                    }
                    lastRun = run;
                }
            }
            int emptyLines = 0;
            if (EnableIndentation && firstRun != null && prevFirstRun != null)
            {
                // The number of blank lines is the floor of hdn between row starts divided by
                // IndentUnit, floored at 1 so it never divides by zero. A distance of 25 with
                // IndentUnit 10 inserts 2 blank lines.
                emptyLines = (int)Math.Floor(firstRun.gxf.hdn(prevFirstRun.gxf) / Math.Max(1, (float)IndentUnit));
                for (int k = 0; k < emptyLines; k++)
                {
                    result.AppendLine();
                }
            }
            bool sameLine = false;
            if (prevLastRun != null && firstRun != null)
                sameLine = firstRun.gxf.hdc(prevLastRun.gxf, _horizontalSorting: true);
            else
                sameLine = false;
            prevFirstRun = firstRun;
            firstRun = null;
            prevLastRun = lastRun;
            string lineText = lineBuilder.ToString();
            // Without blank lines the row goes through gcg, which is told to keep it with the
            // previous line only when PreserveFormatting is on and hdc found the rows on the same
            // line. Otherwise the row starts after a fresh line break.
            if (emptyLines == 0)
            {
                PdfUtil.gcg(ref result, lineText, removeLineBreaks: false, PreserveFormatting && sameLine, appendSeparator: true, SpaceSeparator, upperCaseLine: false, extendWords: false);
            }
            else
            {
                result.AppendLine().Append(lineText);
            }
        }
        SetPosition(99);

        return result.ToString().TrimEnd();
    }

    protected string BuildText(List<ContentItem> items)
    {
        return BuildPlainText(items, false);
    }

    /// <summary>
    /// Joins a flat item list into text. When collectSegments is true, each kept item is also
    /// reported to AppendSegment with its index and spacing. Items flagged allh are ignored. old
    /// tracks the last kept item, and spacing, joining and style matching are measured against it.
    /// </summary>
    protected string BuildPlainText(List<ContentItem> items, bool collectSegments)
    {
        bool ignoreClipping = hyr();
        ContentItem el = null, old = null;
        StringBuilder result = new StringBuilder();
        // topC takes ClipBottom and bottomC takes ClipTop, so the test below keeps y between
        // ClipBottom and ClipTop.
        double leftC = ClipLeft, rightC = ClipRight, topC = ClipBottom, bottomC = ClipTop;

        for (int i = 0; i < items.Count; i++)
        {
            el = items[i];
            if (!el.allh)
            {
                // Unless allr or FixedColumnCount is set, an item whose alkw is empty or all
                // spaces adds one space, and only after something has been kept. It does not
                // become old.
                if (!el.allr && !FixedColumnCount)
                {
                    bool flag = true;
                    string testStr = el.alkw;
                    for (int kk = 0; kk < testStr.Length; kk++)
                    {
                        char ch = testStr[kk];
                        if (ch != ' ')
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                    {
                        if (old != null)
                            result.Append(' ');
                        continue;
                    }
                }
                if (!ignoreClipping && !ClipToRegion && ((el.allq[2, 0] < leftC || el.allq[2, 0] > rightC || el.allq[2, 1] < topC) || el.allq[2, 1] > bottomC))
                {
                    continue;
                }

                // For fonts with almh and no /Encoding entry, each char is mapped through hmr and
                // alkw is overwritten. Later reads of alkw in this loop, including old.alkw, see
                // the mapped text.
                if (el.allm.almh && el.allm.aley["/Encoding"] == null)
                {
                    StringBuilder strBld = new StringBuilder();
                    string str = el.alkw;
                    for (int j = 0; j < str.Length; j++)
                    {
                        char c = str[j];
                        strBld.Append(el.allm.hmr(c));
                    }
                    el.alkw = strBld.ToString();
                }

                if (!ignoreClipping && ClipToRegion)
                {
                    int val = -1;
                    bool needSpace = false;

                    // iav takes el by ref and may replace it, so everything after this reads the
                    // returned item. val is passed on only to AppendSegment.
                    string elText = iav(ref el, false, out val, out needSpace);
                    if (el.allr)
                        elText = el.hde(elText);
                    if (KeepAppearance)
                        elText = PdfUtil.gcp(elText);

                    int spaceCount = el.hdo(old, CharSpacing);
                    bool flag = el.hbn(old);

                    // The segment is recorded before TrimText trims the text, so segment text
                    // keeps its outer spaces.
                    if (collectSegments)
                    {
                        AppendSegment(elText, i, val, spaceCount, flag);
                    }

                    if (TrimText)
                        elText = elText.Trim();

                    // flag3 requires alnz, a previous item whose alkw fails the fzv check for '.',
                    // and a matching style. It is passed to gcf together with the spacing from hdo
                    // and the negated hbn result.
                    bool flag3 = alnz && old != null && !PdfUtil.fzv(old.alkw, '.', _checkSpaces: true) && MatchesStyle(el, old);
                    PdfUtil.gcf(ref result, elText, flag3, PreserveFormatting, SpaceSeparator, !flag, spaceCount > 0);

                }
                else
                {
                    string str = el.alkw;
                    if (el.allr)
                        str = el.hde(str);

                    // UseDefaults keeps alkw; otherwise the text comes from hcz(). TrimText and
                    // UseDefaults both apply only to items without allr.
                    if (TrimText && !el.allr)
                    {
                        if (UseDefaults)
                            str = str.Trim();
                        else
                            str = el.hcz().Trim();
                    }
                    else
                        if (!UseDefaults && !el.allr)
                        str = el.hcz();

                    if (KeepAppearance && !el.allr)
                        str = PdfUtil.gcp(str);

                    int spaceCount = el.hdo(old, CharSpacing);
                    bool flag = el.hbn(old);

                    bool flag3 = alnz && old != null && !PdfUtil.fzv(old.alkw, '.', _checkSpaces: true) && MatchesStyle(el, old);
                    PdfUtil.gcf(ref result, str, flag3, PreserveFormatting, SpaceSeparator, !flag, spaceCount > 0);

                    if (collectSegments)
                    {
                        // This branch records the raw alkw with a value of 0, after gcf has run,
                        // unlike the region branch.
                        AppendSegment(el.alkw, i, 0, spaceCount, flag);
                    }
                }
                old = el;
            }
        }
        // Each two-byte big-endian string built here is replaced in the result by the letters
        // given beside it.
        string flLigature = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 2 });
        string fiLigature = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 1 });
        string ffLigature = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 0 });
        string ffiLigature = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 3 });
        string fflLigature = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 4 });
        result.Replace(flLigature, "fl");
        result.Replace(fiLigature, "fi");
        result.Replace(ffLigature, "ff");
        result.Replace(ffiLigature, "ffi");
        result.Replace(fflLigature, "ffl");
        // Outer spaces and line breaks are trimmed only when clipping is not ignored.
        if (!ignoreClipping)
            return result.ToString().Trim(' ', '\r', '\n');
        return result.ToString();
    }

    /// <summary>
    /// Resolves a page's /Annots value into dictionaries. A missing entry gives an empty array.
    /// </summary>
    internal static PdfDictionary[] GetAnnotations(PdfDocument2 document, PdfDictionary page)
    {
        List<PdfDictionary> result = new List<PdfDictionary>();
        string str = page["/Annots"];
        if (str != null)
        {
            // When fyw does not report '[' for the value, its first token is read as an object id.
            // If that object is a dictionary, the original reference is wrapped in brackets.
            // Otherwise the object's text replaces the value.
            if (!PdfUtil.fyw(str, '['))
            {
                int objectId = PdfUtil.fxd(str.Split(new char[2] { ' ', '\n' })[0]);
                PdfDictionary dict = null;
                string str2 = document.ReadObjectById(objectId, out dict);
                if (dict != null)
                    str = ("[" + str + "]");
                else
                    str = str2;
            }
            str = PdfUtil.gas(str).Trim();
            str = PdfUtil.fxk(str);
            // Text that gby accepts is parsed as a single dictionary.
            if (PdfUtil.gby(str))
            {
                PdfDictionary dict = new PdfDictionary(str);
                result.Add(dict);
            }
            else
            {
                str = PdfUtil.fxj(str);
                // Inline dictionaries starting with "<<" are handed to fxb, and its array is
                // returned directly.
                if (str.Length > 2 && str[0] == '<' && str[1] == '<')
                {
                    return PdfUtil.fxb(str, document);
                }
                else
                {
                    string resref;
                    str = PdfUtil.gbl(str, out resref);
                    // gbl pulls out one entry at a time until resref is null. What remains is
                    // split by fxr and read in triples of id, generation and R, as in PDF indirect
                    // references. Each dictionary looked up by id is tagged with /MyAdictId. Two
                    // or fewer tokens add nothing.
                    while (resref != null)
                    {
                        result.Add(new PdfDictionary(resref));
                        str = PdfUtil.gbl(str, out resref);
                    }
                    string[] array = PdfUtil.fxr(str);
                    if (array.Length > 2)
                    {
                        for (int i = 0; i < array.Length; i += 3)
                        {
                            PdfDictionary dict = document.GetDictionary(PdfUtil.fxd(array[i]));
                            dict.Add("/MyAdictId", array[i]);
                            result.Add(dict);
                        }
                    }
                }
            }
        }
        return result.ToArray();
    }

    protected string BuildFontSizeStyle(ContentItem item)
    {
        // A scaled size of 11.6 gives "font-size:12px;", using the same rounding as GetFontSize.
        double size = GetScaledFontSize(item);
        return "font-size:" + ((int)Math.Round(size)).ToString() + "px;";
    }
    protected double GetScaledFontSize(ContentItem item)
    {
        return item.hdp() * FontScaleFactor;
    }

    /// <summary>
    /// Percent-encodes a string one char at a time against SafeCharPattern.
    /// </summary>
    public string EncodeUriText(string value)
    {
        StringBuilder text = new StringBuilder();
        foreach (char ch in value)
        {
            string i = ch.ToString();

            // Each char is tested alone; anything not matching is written as its UTF-8 bytes, each
            // as percent and two upper-case hex digits, so a space becomes %20.
            if (SafeCharPattern.IsMatch(i))
            {
                text.Append(ch);
            }
            else
            {
                foreach (byte b in Encoding.UTF8.GetBytes(i))
                {
                    text.Append("%");
                    text.Append(String.Format("{0:x2}", b).ToUpper());
                }
            }
        }
        return text.ToString();
    }

}
