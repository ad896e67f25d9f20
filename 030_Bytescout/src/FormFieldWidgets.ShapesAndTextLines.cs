/*
 * Turns page content items into GDI+ drawing or, in a bounds-only mode, into the rectangles of
 * their straight-line subpaths. RenderShapeCore either fills and strokes a path built by
 * PathBuilder on a Graphics, using pattern brushes, shading brushes and a multiply blend against a
 * backdrop bitmap, or collects bounds through GetShapeBounds without touching the Graphics.
 * CollectSegments calls that bounds mode with a null Graphics for each visible graphic item. It
 * sorts the rectangles into horizontal and vertical line lists, then removes duplicates and joins
 * pieces that continue one another. BuildGrid arranges cell boxes into rows and derives the left
 * boundary of each column. The remaining helpers resolve font family names, build CSS fragments,
 * set render quality and report progress through ProgressCallback, which can stop work by raising
 * CancelException.
 */
#region using

using PDFCore.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

#endregion

internal partial class FormFieldWidgets : IDisposable
{
    #region Path extraction and processing

    /// <summary>
    /// Collects the bounds of the line subpaths of a graphics path.
    /// Makes a second attempt if the first one fails.
    /// </summary>
    /// <param name="path">GraphicsPath to extract subpath bounds for.</param>
    /// <returns>An array of the bounds of the subpaths as rectangles, or null if both attempts failed.</returns>
    internal RectangleF[] GetShapeBounds(GraphicsPath path)
    {
        // Each pass builds its list from scratch, so a pass that throws leaves nothing behind;
        // after two failed passes the method returns null.
        for (int i = 0; i < 2; i++)
        {
            try
            {
                // The progress callback is polled once every 100 subpaths, at u = 0, 100, 200 and
                // so on, rather than on every subpath.
                const int REQEST_INTERRUPT_CYCLE = 100;

                var gpaths = new List<RectangleF>();
                // The iterator walks the subpaths in order, and Rewind puts it back at the first
                // one before the loop.
                var iterator = new GraphicsPathIterator(path);
                iterator.Rewind();

                for (int u = 0; ; u++)
                {
                    if ((u % REQEST_INTERRUPT_CYCLE) == 0)
                    {
                        this.CheckCancellation();
                    }

                    bool isClosed;
                    int startIndex;
                    int endIndex;

                    // NextSubpath returns 0 once no subpath is left, which ends the walk normally.
                    if (iterator.NextSubpath(out startIndex, out endIndex, out isClosed) == 0)
                    {
                        break;
                    }

                    byte type;
                    int subStartIndex;
                    int subEndIndex;

                    // Only the first run of same-typed points of the current subpath is read here;
                    // a 0 result stops the whole walk, not just this subpath.
                    if (iterator.NextPathType(out type, out subStartIndex, out subEndIndex) == 0)
                    {
                        break;
                    }

                    // Subpaths whose first run is not of type Line, such as Bezier curves, add no
                    // rectangle.
                    if (type == (byte) PathPointType.Line)
                    {
                        // CopyData is given arrays as long as the whole path. The number it
                        // returns is the count of points actually copied, and only that many are
                        // moved into the trimmed arrays below.
                        var curvedPoints = new PointF[iterator.Count];
                        var curvedTypes = new byte[iterator.Count];
                        int points = iterator.CopyData(ref curvedPoints, ref curvedTypes, subStartIndex, subEndIndex);

                        var points2 = new PointF[points];
                        var types = new byte[points];
                        for (int i2 = 0; i2 < points; i2++)
                        {
                            points2[i2] = curvedPoints[i2];
                            types[i2] = curvedTypes[i2];
                        }

                        // A temporary path is built from the copied points only to measure them,
                        // and it is disposed at once.
                        using (var gp = new GraphicsPath(points2, types))
                        {
                            gpaths.Add(gp.GetBounds());
                        }
                    }
                }

                // A pass that reaches the end returns at once, with an empty array when no line
                // subpath was found.
                return gpaths.ToArray();

            }
            catch (CancelException)
            {
                // Cancellation passes straight out instead of starting the second attempt; every
                // other exception is swallowed and the loop tries again.
                throw;
            }
            catch
            {
            }
        }

        return null;
    }

    #endregion

    #region Drawing methods (shapes and text)

    /// <summary>
    /// Renders a path.
    /// </summary>
    protected RectangleF[] RenderShape(ref ContentItem path, ref Graphics g, Bitmap imageForMultiplyOperation = null)
    {
        // This draws on g; the bounds-only mode is reached by calling RenderShapeCore directly, as
        // CollectSegments does.
        return RenderShapeCore(ref path, ref g, false, imageForMultiplyOperation);
    }

    /// <summary>
    /// Renders a path, or only returns the bounds of its parts when <paramref name="bReturnPath"/> is set.
    /// </summary>
    protected RectangleF[] RenderShapeCore(ref ContentItem path, ref Graphics g, bool bReturnPath, Bitmap imageForMultiplyOperation = null)
    {
        // Render hints are only applied when drawing, because in bounds mode g may be null, which
        // is what CollectSegments passes.
        if (!bReturnPath)
        {
            ApplyRenderHints(g, this.TextQuality, this.LineQuality, this.ImageQuality);
        }

        // Rectangles are only collected in bounds mode; in drawing mode the method returns null.
        List<RectangleF> gpaths = new List<RectangleF>();

        // Shading items are handled entirely in this branch and return early, skipping the path
        // building and the fill and stroke steps below.
        if (path.ItemType == "shading")
        {
            // The page offsets are projected onto the rotated axes. At Rotation 0, yLenI = OffsetY
            // and xLenI = OffsetX; at 90 they swap, so yLenI = OffsetX and xLenI = OffsetY.
            double yLenI = Math.Abs(Math.Cos(PdfUtil.DegreesToRadians(this.Rotation))) * this.OffsetY
                + Math.Abs(Math.Sin(PdfUtil.DegreesToRadians(this.Rotation))) * this.OffsetX;

            double xLenI = Math.Abs(Math.Sin(PdfUtil.DegreesToRadians(this.Rotation))) * this.OffsetY
                + Math.Abs(Math.Cos(PdfUtil.DegreesToRadians(this.Rotation))) * this.OffsetX;

            GraphicsPath p = null;

            // The shading is painted through the most recent clip path; without any clip path
            // nothing is drawn or collected for the item.
            if (path.State.ClipPaths.Count > 0)
            {
                p = path.State.ClipPaths[path.State.ClipPaths.Count - 1];
            }

            if (p != null)
            {
                // FillMode is set on the clip path object held in the item's state, so the change
                // stays on that object.
                p.FillMode = FillMode.Winding;

                // The stroke colour's alpha is passed to the brush. A null brush ends the item
                // with null even in bounds mode.
                var tm = path.Shading.CreateShadingBrush(path.Transform, this.ScaleX, this.ScaleY, this.PageHeight, xLenI, yLenI, path.State.StrokeColor.A);

                if (tm == null)
                {
                    return null;
                }

                Region region = null;

                if (path.Shading.ClipRegion != null)
                {
                    if (bReturnPath)
                    {
                        gpaths.AddRange(GetShapeBounds(p));
                    }
                    else
                    {
                        // An OverflowException raised by these fills is swallowed, which can leave
                        // the item partly drawn.
                        try
                        {
                            // The background brush covers the whole clip path first. Then the clip
                            // is narrowed to ClipRegion for the shading fill, and the saved clip
                            // is put back so ClipRegion does not limit later drawing on g.
                            g.FillPath(path.Shading.BackgroundBrush, p);
                            region = g.Clip;
                            g.SetClip(path.Shading.ClipRegion, CombineMode.Intersect);
                            g.FillPath(tm, p);
                            g.Clip = region;
                        }
                        catch (OverflowException)
                        {
                        }
                    }
                }
                else
                {
                    if (bReturnPath)
                    {
                        gpaths.AddRange(GetShapeBounds(p));
                    }
                    else
                    {
                        g.FillPath(tm, p);
                    }
                }
            }

            // For shading, bounds mode returns the collected rectangles and drawing mode returns
            // null.
            if (bReturnPath)
            {
                return gpaths.ToArray();
            }

            return null;
        }

        // PathBuilder maps the item's path into device space using page offsets, margins, scale,
        // rotation and vertical shift. It returns a pair of paths: the fill steps below use
        // StrokePath and the stroke step uses FillPath.
        PathPair drawingProp = PathBuilder.BuildPath(
            ref path,
            this.OffsetX,
            this.MarginRight,
            this.OffsetY,
            this.Height,
            this.ScaleX,
            this.ScaleY,
            this.PageHeight,
            this.Rotation,
            this.VerticalShift);

        Color clnOperationFill = path.State.FillColor;
        Color clnOperationStroke = path.State.StrokeColor;

        // XOR with 0x00FFFFFF inverts red, green and blue but keeps alpha, so opaque red FFFF0000
        // becomes FF00FFFF.
        if (this.InvertColors)
        {
            clnOperationFill = Color.FromArgb(clnOperationFill.ToArgb() ^ 0x00FFFFFF);
            clnOperationStroke = Color.FromArgb(clnOperationStroke.ToArgb() ^ 0x00FFFFFF);
        }

        Brush brush;
        string txtForLoad;
        PatternColorSpace loader;
        Rectangle bounds, bounds1;
        RectangleF bounds2;
        Pen pen;
        float[] wArr, correctWArr;
        float tlsWdth;

        // Fill and even-odd fill share this branch, and the flag checked further down decides the
        // fill rule.
        if ((path.Flags & DrawFlags.EvenOddFill) == DrawFlags.EvenOddFill ||
            (path.Flags & DrawFlags.Fill) == DrawFlags.Fill)
        {
            if (bReturnPath)
            {
                // In bounds mode the fill contributes the line subpath bounds of StrokePath.
                gpaths.AddRange(GetShapeBounds(drawingProp.StrokePath));
            }
            else
            {
                brush = null;

                // For a pattern colour space, the text after the last slash selects the pattern,
                // so /Pattern/P1 gives P1. A name ending in a slash gives an empty tail and falls
                // back to a solid fill.
                if (PdfUtil.ContainsText(path.State.ColorSpaceName, "/Pattern"))
                {
                    txtForLoad = path.State.ColorSpaceName;
                    txtForLoad = txtForLoad.Substring(txtForLoad.LastIndexOf("/") + 1);

                    if (txtForLoad != "")
                    {
                        // PatternColorSpace receives the item transform and this object, and its
                        // brush is given both the fill and stroke colours.
                        loader = new PatternColorSpace(txtForLoad, this.Document, path.Transform, this);

                        brush = loader.CreateBrush(clnOperationFill, clnOperationStroke);
                    }
                    else
                    {
                        brush = new SolidBrush(clnOperationFill);
                    }
                }
                else
                {
                    // This test needs an opaque white fill, stroke adjustment, a black stroke
                    // colour, full fill and stroke alpha, overprint mode 0, at least one clip path
                    // and a five-point path. The fill test uses the possibly inverted colour,
                    // while the stroke test uses the state's own colour.
                    if (clnOperationFill.Name == "ffffffff" &&
                        path.State.StrokeAdjust &&
                        path.State.StrokeColor.Name == "ff000000" &&
                        path.State.FillAlpha == 1.0 &&
                        path.State.StrokeAlpha == 1.0 &&
                        path.State.OverprintMode == 0 &&
                        path.State.ClipPaths.Count > 0 &&
                        drawingProp.StrokePath.PointCount == 5)
                    {
                        // Both bounds are rounded to whole units before the comparison, and the
                        // first clip path is used rather than the last.
                        bounds1 = Rectangle.Round(path.State.ClipPaths[0].GetBounds());
                        bounds = Rectangle.Round(drawingProp.StrokePath.GetBounds());

                        // When that clip equals or contains the path, the whole item is dropped
                        // with null, so its stroke is not drawn either.
                        if (bounds1 == bounds || bounds1.Contains(bounds))
                        {
                            return null;
                        }
                    }

                    brush = new SolidBrush(clnOperationFill);
                }

                // EvenOddFill wins when both flags are set; FillMode.Alternate is the GDI+
                // even-odd rule.
                if ((path.Flags & DrawFlags.EvenOddFill) == DrawFlags.EvenOddFill)
                {
                    drawingProp.StrokePath.FillMode = FillMode.Alternate;
                }
                else
                {
                    drawingProp.StrokePath.FillMode = FillMode.Winding;
                }

                try
                {
                    // The multiply branch needs both a backdrop bitmap and the Multiply blend
                    // mode; otherwise the path is filled directly on g.
                    if (imageForMultiplyOperation != null &&
                        path.State.BlendMode == PDFBlendModes.Multiply)
                    {
                        // The fill's device bounds decide which part of the backdrop is cut out
                        // and blended.
                        bounds2 = drawingProp.StrokePath.GetBounds();

                        // do not allow minus coordinates for cropping
                        RectangleF cropRC = new RectangleF(bounds2.X, bounds2.Y, bounds2.Width, bounds2.Height);

                        // A negative origin is moved to 0 and the width shrinks by the same amount.
                        // For example, X = -5, W = 20 becomes X = 0, W = 15.
                        if (bounds2.X < 0)
                        {
                            cropRC.X = 0;
                            cropRC.Width += bounds2.X;
                        }

                        if (bounds2.Y < 0)
                        {
                            cropRC.Y = 0;
                            cropRC.Height += bounds2.Y;
                        }

                        // The crop is limited to the backdrop bitmap, since Bitmap.Clone throws
                        // for an area outside it.
                        if (cropRC.Right > imageForMultiplyOperation.Width)
                        {
                            // Example: with a backdrop 100 wide, cropRC.X = 90 and Width = 20, the
                            // width becomes 10.
                            cropRC.Width = imageForMultiplyOperation.Width - cropRC.X;
                        }

                        if (cropRC.Bottom > imageForMultiplyOperation.Height)
                        {
                            cropRC.Height = imageForMultiplyOperation.Height - cropRC.Y;
                        }
                        // The cut-out copy keeps the backdrop's pixel format.
                        Bitmap cropBitmap = imageForMultiplyOperation.Clone(cropRC, imageForMultiplyOperation.PixelFormat);

                        // Adjust resulting image to multiply operation
                        Bitmap adjusteedBitmap = new Bitmap(cropBitmap.Width, cropBitmap.Height);
                        // Moving the path by minus the crop origin makes its coordinates relative
                        // to the cropped bitmap. This changes StrokePath itself, which is not
                        // drawn again in this call.
                        var matrix = new System.Drawing.Drawing2D.Matrix();
                        matrix.Translate(-cropRC.X, -cropRC.Y);
                        drawingProp.StrokePath.Transform(matrix);

                        using (var gr = Graphics.FromImage(adjusteedBitmap))
                        {
                            // The fill goes onto a fresh bitmap the size of the crop, so only the
                            // shape's pixels carry colour into the blend.
                            gr.FillPath(brush, drawingProp.StrokePath);
                        }

                        // Multiply images
                        Bitmap resultBitmap = BitmapBlender.MultiplyBlend(adjusteedBitmap, cropBitmap);

                        // Draw result image
                        g.DrawImage(resultBitmap, cropRC.X, cropRC.Y);

                        // The three temporary bitmaps are released once the blended result has
                        // been drawn back at the crop origin.
                        PdfUtil.SafeDispose(ref adjusteedBitmap);
                        PdfUtil.SafeDispose(ref cropBitmap);
                        PdfUtil.SafeDispose(ref resultBitmap);

                    }
                    else
                        g.FillPath(brush, drawingProp.StrokePath);
                }
                catch (OverflowException exo)
                {
                    // An OverflowException from filling is rethrown as DocumentParseException,
                    // unlike in the shading branch, which swallows it.
                    throw new DocumentParseException("Parsing Error", exo);
                }

                brush.Dispose();
            }
        }

        // Stroking does not depend on filling: an item with both flags is filled first and then
        // stroked.
        if ((path.Flags & DrawFlags.Stroke) == DrawFlags.Stroke)
        {
            if (bReturnPath)
            {
                // In bounds mode the stroke contributes the line subpath bounds of FillPath.
                gpaths.AddRange(GetShapeBounds(drawingProp.FillPath));
            }
            else
            {
                // Pen width is the state line width times LineWidthScale times the mean of the
                // transform's X and Y scale. For width 1.5, LineWidthScale 2, ScaleX 1 and ScaleY
                // 3 that is 1.5 × 2 × 2 = 6.
                tlsWdth = (float)(path.State.LineWidth
                    * this.LineWidthScale
                    * (path.Transform.ScaleX + path.Transform.ScaleY) / 2);

                pen = new Pen(clnOperationStroke, tlsWdth);

                // Line cap codes 0, 1 and 2 map to flat, round and square ends; any other value
                // keeps the pen's defaults.
                switch (path.State.LineCap)
                {
                    case 0:
                        pen.StartCap = LineCap.Flat;
                        pen.EndCap = LineCap.Flat;
                        pen.DashCap = DashCap.Flat;
                        break;

                    case 1:
                        pen.StartCap = LineCap.Round;
                        pen.DashCap = DashCap.Round;
                        pen.EndCap = LineCap.Round;
                        break;

                    case 2:
                        pen.StartCap = LineCap.Square;
                        pen.EndCap = LineCap.Square;
                        pen.DashCap = DashCap.Flat;
                        break;
                }

                // Line join codes 0, 1 and 2 map to miter, round and bevel. The bevel case also
                // resets both end caps to flat, overriding the cap chosen above.
                switch (path.State.LineJoin)
                {
                    case 0:
                        // A miter limit of -1 selects a plain miter join. Any other limit is
                        // scaled by the mean of ScaleX and ScaleY, and corners beyond it are
                        // clipped.
                        if (path.State.MiterLimit != -1)
                        {
                            pen.LineJoin = LineJoin.MiterClipped;
                            pen.MiterLimit = (float)(path.State.MiterLimit * ((this.ScaleX + this.ScaleY) / 2));
                        }
                        else
                            pen.LineJoin = LineJoin.Miter;
                        break;

                    case 1:
                        pen.LineJoin = LineJoin.Round;
                        break;

                    case 2:
                        pen.LineJoin = LineJoin.Bevel;
                        pen.EndCap = LineCap.Flat;
                        pen.StartCap = LineCap.Flat;
                        break;
                }

                // A dash array needs at least two entries, because the last entry is read as the
                // dash phase and the others as dash and gap lengths.
                if (path.State.DashArray != null && path.State.DashArray.Length > 1)
                {
                    pen.DashStyle = DashStyle.Custom;

                    wArr = path.State.DashArray;
                    // GDI+ dash lengths are multiples of the pen width, so each length is divided
                    // by the state's line width. For line width 2 and the array {6, 4, 1}, the
                    // pattern becomes {3, 2} and the offset 0.5.
                    correctWArr = new float[wArr.Length - 1];

                    tlsWdth = (float)path.State.LineWidth;
                    // Line widths under 0.6 are replaced by 0.511, so a zero width never reaches
                    // the division.
                    if (tlsWdth < 0.6f)
                    {
                        tlsWdth = 0.511f;
                    }

                    for (int w = 0; w < correctWArr.Length; w++)
                    {
                        correctWArr[w] = wArr[w] / tlsWdth;
                    }

                    pen.DashOffset = (float)(wArr[wArr.Length - 1] / tlsWdth);

                    // A two-entry pattern that starts with a zero-length dash copies its gap into
                    // the dash, so {0, 2} becomes {2, 2}.
                    if (correctWArr[0] == 0 && correctWArr.Length == 2)
                    {
                        correctWArr[0] = correctWArr[1] * 1;
                    }

                    // An odd-length pattern is written twice in a row so that dashes and gaps
                    // alternate: {3} becomes {3, 3} and {3, 1, 2} becomes {3, 1, 2, 3, 1, 2}.
                    if (correctWArr.Length % 2 == 1)
                    {
                        float[] _arr = new float[correctWArr.Length * 2];
                        Array.Copy(correctWArr, 0, _arr, 0, correctWArr.Length);
                        Array.Copy(correctWArr, 0, _arr, correctWArr.Length, correctWArr.Length);
                        correctWArr = _arr;
                    }

                    pen.DashPattern = correctWArr;
                }
                else
                {
                    // Without a usable dash array, a pattern of one long dash and a near-zero gap
                    // is set, and the style is then set back to Solid.
                    pen.DashPattern = new float[] { 16600000, .0001f };
                    pen.DashStyle = DashStyle.Solid;
                }

                // Any exception while stroking is swallowed, and the pen is disposed either way.
                try
                {
                    g.DrawPath(pen, drawingProp.FillPath);
                }
                catch (Exception)
                {
                }
                finally
                {
                    pen.Dispose();
                }
            }
        }

        // drawingProp is disposed after both steps have used its paths. In bounds mode, their
        // rectangles are already in gpaths.
        drawingProp.Dispose();

        if (bReturnPath)
        {
            return gpaths.ToArray();
        }
        else 
        { 
            return null;
        }
    }

    /// <summary>
    /// Parses a box given as text or as a reference to a document object and maps it to page coordinates.
    /// </summary>
    /// <param name="FontName">Box text or object reference.</param>
    /// <returns>Left, top, width and height of the box.</returns>
    internal double[] ParseBox(string FontName)
    {
        // A reference to a document object is resolved first, and the object's value, as trimmed
        // text, replaces the parameter before parsing.
        int fontIndex;
        bool isSubset = PdfUtil.TryParseReference(FontName, out fontIndex);

        double[] bbox;
        if (isSubset)
        {
            PdfObject pdfEnt = this.Document.GetObject(fontIndex);
            FontName = PdfUtil.ObjectToString(pdfEnt.Value).Trim();
        }

        // The text must hold at least four numbers: the first two are read as a position and the
        // next two as width and height.
        bbox = PdfUtil.ParseNumbers(FontName);

        // The position is shifted by the page offsets, while the size is scaled. For "10 20 100
        // 50" with zero offsets and ScaleX = ScaleY = 2, X = 10, Y = 20, W = 200 and Z = 100.
        double X = bbox[0] - this.OffsetX;
        double W = bbox[2] * this.ScaleX;
        double Y = bbox[1] - this.OffsetY;
        double Z = bbox[3] * this.ScaleY;

        // On a transformed page only the position is rotated, by Rotation degrees about OriginX
        // and OriginY, through the translation row of a Matrix2.
        if (this.IsTransformed)
        {
            Matrix2 pt1 = new Matrix2();
            pt1[2, 0] = X;
            pt1[2, 1] = Y;
            pt1 = pt1.RotateAround(this.OriginX, this.OriginY, this.Rotation);
            X = pt1[2, 0];
            Y = pt1[2, 1];
        }

        // Y is flipped against PageHeight, turning a bottom-up coordinate into a top-down one.
        Y = this.PageHeight - Y;
        int rRcRotF = this.Rotation;
        // Rotations above 90 are moved into a signed range: 180 becomes -180 and 270 becomes -90,
        // while 0 and 90 stay as they are.
        if (rRcRotF > 90) rRcRotF = rRcRotF - 360;
        // The rotation-dependent corrections are computed from the box size. RotatedOffsetX and
        // RotatedOffsetY are added before scaling, and VerticalShift after it.
        double Rad_01 = this.ComputeRotatedOffsetX(rRcRotF, W, Z);
        double Rad_02 = this.ComputeRotatedOffsetY(rRcRotF, W, Z);
        X = this.ScaleX * (X + this.RotatedOffsetX) + Rad_01;
        Y = this.ScaleY * (Y + this.RotatedOffsetY) + Rad_02 + this.VerticalShift;
        return new double[] { X, Y, W, Z };
    }

    /// <summary>
    /// Resolves the font family name of a font, caching it by the font's name.
    /// </summary>
    /// <param name="style">Font to resolve the family name for.</param>
    /// <returns>Font family name.</returns>
    public string GetFontFamilyName(FontInfo style)
    {
        // Example: /ABCDEF+Sans#20Bold becomes ABCDEF+Sans Bold, and becomes Sans Bold when
        // StripSubsetPrefix is set.
        string fontName = style.Name;

        if (fontName != null)
        {
            fontName = fontName.TrimStart('/');
            fontName = fontName.Replace("#20", " ");
        }

        // The subset tag is cut off at the first plus sign; a name without one, or a null name, is
        // left as it is.
        if (this.StripSubsetPrefix)
        {
            int plus = fontName?.IndexOf('+') ?? -1;
            if (plus != -1)
            {
                fontName = fontName.Substring(plus + 1);
            }
        }

        string family = null;
        if (fontName != null)
        {
            // FontNames is used as a map from the cleaned name to its family, and a null name
            // skips the lookup.
            family = (string)this.FontNames[fontName];
        }

        if (family != null)
        {
            return family;
        }

        // With StripSubsetPrefix set, a cache miss returns the cleaned name itself, without
        // resolving or caching a family.
        if (this.StripSubsetPrefix)
        {
            return fontName;
        }

        // Otherwise the family is resolved from the font and cached under the cleaned name, so
        // later calls with the same name reuse it.
        family = style.ResolveFamilyName();
        if (fontName != null)
        {
            this.FontNames[fontName] = family;
        }

        return family;
    }

    /// <summary>
    /// Constructs a CSS font-family declaration for the font.
    /// </summary>
    /// <param name="style">Font to build the declaration for.</param>
    /// <returns>CSS font-family declaration.</returns>
    public string GetFontFamilyCss(FontInfo style)
    {
        // Example: a font whose family resolves to Sans gives font-family:'Sans';.
        return "font-family:'" + GetFontFamilyName(style) + "';";
    }

    /// <summary>
    /// Extracts text decoration information from a content item.
    /// </summary>
    /// <param name="ts">Content item to extract decoration information from.</param>
    /// <returns>CSS text-decoration declaration.
    /// Empty string is returned if the text has no decoration.</returns>
    public String GetTextDecorationCss(ContentItem ts)
    {
        // Underline alone gives text-decoration:underline, and both flags give
        // text-decoration:underline line-through. Strike-out alone gives text-decoration:
        // line-through with a leading space, and with neither flag the empty string is returned.
        String tagStyle = "";

        if (ts.Underline)
        {
            tagStyle = "underline";
        }

        if (ts.StrikeOut)
        {
            tagStyle += " line-through";
        }

        if (tagStyle?.Length > 0)
        {
            tagStyle = "text-decoration:" + tagStyle;
        }

        return tagStyle;
    }

    #endregion

    #region Graphics helpers

    /// <summary>
    /// Sets the rendering quality of <paramref name="g"/>.
    /// </summary>
    /// <param name="g">Graphics context to change modes of.</param>
    /// <param name="mode">Quality of text rendering.</param>
    /// <param name="lines">Quality of line smoothing.</param>
    /// <param name="images">Quality of image interpolation.</param>
    public static void ApplyRenderHints(Graphics g, PageOffset mode, PageOffset lines, PageOffset images)
    {
        // Compositing is always source-over at high quality and pixel offset is always high
        // quality; only text, line and image quality follow the arguments.
        g.CompositingMode = CompositingMode.SourceOver;
        g.CompositingQuality = CompositingQuality.HighQuality;
        // Any value other than PageOffset.HighQuality picks the faster choice: one-bit-per-pixel
        // text, high-speed lines and nearest-neighbour image scaling.
        g.TextRenderingHint = mode == PageOffset.HighQuality ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;

        g.SmoothingMode = lines == PageOffset.HighQuality ? SmoothingMode.HighQuality : SmoothingMode.HighSpeed;

        g.PixelOffsetMode = PixelOffsetMode.HighQuality;

        g.InterpolationMode = images == PageOffset.HighQuality ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
    }

    #endregion

    #region State helpers (progress, cancellation, position recording)

    /// <summary>
    /// Advances the progress position, limits it and then checks for cancellation.
    /// </summary>
    /// <param name="step">Amount to advance the position by.</param>
    /// <param name="limit">Largest allowed position.</param>
    internal void AdvancePosition(double step, double limit)
    {
        // The position moves even when no callback is set. Example: position 95, step 10 and limit
        // 100 leave the position at 100.
        this.position = this.position + step;

        if (this.position > limit)
        {
            this.position = limit;
        }

        if (this.ProgressCallback == null)
        {
            return;
        }

        // The callback can set the flag to ask for termination, which becomes CancelException;
        // GetShapeBounds lets that exception pass through its retry.
        bool terminationRequested = false;
        this.ProgressCallback(this.position, ref terminationRequested);

        if (terminationRequested)
        {
            throw new CancelException();
        }
    }

    /// <summary>
    /// Sets the progress position and then checks for cancellation.
    /// </summary>
    /// <param name="value">New position.</param>
    internal void SetPosition(double value)
    {
        // Unlike AdvancePosition, the value is stored without any limit.
        this.position = value;

        if (this.ProgressCallback != null)
        {
            bool terminationRequested = false;
            this.ProgressCallback(this.position, ref terminationRequested);

            if (terminationRequested)
            {
                throw new CancelException();
            }
        }
    }

    /// <summary>
    /// Invokes the progress callback and checks for cancellation.
    /// </summary>
    internal void CheckCancellation()
    {
        // The current position is reported unchanged, so long loops can call this only to give the
        // callback a chance to cancel.
        if (this.ProgressCallback != null)
        {
            bool terminationRequested = false;
            this.ProgressCallback(this.position, ref terminationRequested);

            if (terminationRequested)
            {
                throw new CancelException();
            }
        }
    }

    #endregion

    #region Line extraction and layout grid

    public TextBlock ExtractLines(bool fromStart)
    {
        throw new FeatureDisabledException("this function can be used with PDFEXTRACTOR define only");
    }

    /// <summary>
    /// Checks whether any box of one grid row overlaps any box of another.
    /// </summary>
    private bool RowsOverlap(int firstRow, int secondRow, int tolerance)
    {
        // Both indexes point into gridRows, so BuildGrid must have filled it. The result is true
        // if any box of the first row and any box of the second pass BoxesOverlap, and once set it
        // is never cleared.
        bool overlap = false;
        List<LayoutBox> first = this.gridRows[firstRow];
        List<LayoutBox> second = this.gridRows[secondRow];

        for (int i = 0; i < first.Count; i++)
        {
            LayoutBox box = first[i];

            for (int j = 0; j < second.Count; j++)
            {
                if (BoxesOverlap(box, second[j], tolerance))
                {
                    overlap = true;
                    break;
                }
            }
        }

        return overlap;
    }

    private bool RowsOverlapByExtract(int firstRow, int secondRow, int tolerance)
    {
        throw new FeatureDisabledException("this function can be used with PDFEXTRACTOR define only");
    }

    /// <summary>
    /// A tolerance of 0 makes every pair count as overlapping. Otherwise the second box overlaps
    /// when its Top is greater than the first box's Bottom minus tolerance heights: with Bottom
    /// 100, Height 10 and tolerance 1 the threshold is 90, so a Top of 95 overlaps and 85 does not.
    /// </summary>
    private bool BoxesOverlap(LayoutBox first, LayoutBox second, int tolerance)
    {
        if (tolerance == 0)
        {
            return true;
        }

        if (second.Top > first.Bottom - first.Height * tolerance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the grid of cell boxes by rows and collects the left boundary of every column.
    /// </summary>
    /// <returns>True if the grid has any rows.</returns>
    private bool BuildGrid()
    {
        // Boundaries is emptied even when no rows are found, while gridRows then keeps its
        // previous contents.
        this.Boundaries.Clear();

        int rowCount = CountLineBreaks();

        if (rowCount == 0)
        {
            return false;
        }

        if (this.gridRows == null)
        {
            this.gridRows = new List<List<LayoutBox>>();
        }
        else
        {
            this.gridRows.Clear();
        }

        // offset is the running total of cells in earlier rows and is passed to GetCellBox with
        // the row and column. Rows of 3, 2 and 4 cells get offsets 0, 3 and 5.
        int offset = 0;

        for (int row = 0; row < rowCount; row++)
        {
            int count = CountItemsBefore(row);
            var cells = new List<LayoutBox>();

            for (int col = 0; col < count; col++)
            {
                LayoutBox box = GetCellBox(row, col, offset);

                // A missing cell is replaced by a default LayoutBox, so every row keeps the count
                // that CountItemsBefore reported.
                if (box == null)
                {
                    box = new LayoutBox();
                }

                cells.Add(box);
            }

            this.gridRows.Add(cells);
            offset += count;
        }

        // The first widest row sets the column count; later rows with the same count do not
        // replace it.
        int widestRow = -1;
        int maxCount = 0;

        for (int row = 0; row < this.gridRows.Count; row++)
        {
            if (maxCount < this.gridRows[row].Count)
            {
                widestRow = row;
                maxCount = this.gridRows[row].Count;
            }
        }

        int columnCount = widestRow > -1 ? this.gridRows[widestRow].Count : 0;

        // Each boundary is the smallest Left in that column over the rows long enough to have it.
        // With rows of 3 and 2 cells, the third boundary comes from the first row alone, and
        // default boxes take part too.
        for (int col = 0; col < columnCount; col++)
        {
            double minLeft = double.MaxValue;

            foreach (List<LayoutBox> cells in this.gridRows)
            {
                if (col > cells.Count - 1)
                {
                    continue;
                }

                if (cells[col].Left < minLeft)
                {
                    minLeft = cells[col].Left;
                }
            }

            this.Boundaries.Add(minLeft);
        }

        // rowCount rows were added above, so this is true whenever the method gets this far.
        return this.gridRows.Count > 0;
    }

    public TextBlock ExtractLines()
    {
        return ExtractLines(true);
    }

    /// <summary>
    /// This differs from ExtractLines() only by setting currentIndex to -1 first.
    /// </summary>
    public TextBlock ExtractLinesFromStart()
    {
        return ResetAndExtractLines(true);
    }

    public TextBlock ResetAndExtractLines(bool fromStart)
    {
        this.currentIndex = -1;
        return ExtractLines(fromStart);
    }

    /// <summary>
    /// Collects the horizontal and vertical line segments drawn by the content items.
    /// </summary>
    /// <param name="unused">Not used.</param>
    /// <param name="items">Content items of the page.</param>
    protected void CollectSegments(bool unused, List<ContentItem> items)
    {
        // The lists are built once: when both Obstacles and Guides already exist the call does
        // nothing, and setting either to null makes the next call rebuild all four lists.
        if (this.Obstacles != null && this.Guides != null)
        {
            return;
        }

        // Half the page size, never below 1, separates boxes thinner than half the page from
        // thicker ones in the sorting below.
        double halfWidth = Math.Max(1, this.PageWidth / 2);
        double halfHeight = Math.Max(1, this.PageHeight / 2);

        this.Obstacles = new List<LayoutBox>();
        this.Guides = new List<LayoutBox>();
        this.BottomRuns = new List<LayoutBox>();
        this.RightRuns = new List<LayoutBox>();

        for (int index = 0; index < items.Count; index++)
        {
            // The callback is polled every 200 items, at index 0, 200, 400 and so on.
            if (index % 200 == 0)
            {
                CheckCancellation();
            }

            ContentItem item = items[index];

            if (!item.IsVisible || !item.IsGraphic)
            {
                continue;
            }

            // Bounds mode never draws, so a null Graphics is passed. The result holds one
            // rectangle for each straight-line subpath of the item's fill and stroke paths.
            Graphics noGraphics = null;
            RectangleF[] shapes = RenderShapeCore(ref item, ref noGraphics, true, null);

            if (shapes == null || shapes.Length == 0)
            {
                continue;
            }

            // An item is left out when IntersectionRatio between its shapes' union and any of its
            // clip paths is below 1. The union is widened to at least 0.1 in each direction, so
            // hairlines still have an area to compare.
            if (item.State.ClipPaths.Count > 0)
            {
                bool clippedOut = false;
                LayoutBox union = PdfUtil.UnionBounds(shapes);

                if (union.Height < 0.1f) union.Height = 0.1f;
                if (union.Width < 0.1f) union.Width = 0.1f;

                foreach (GraphicsPath clip in item.State.ClipPaths)
                {
                    if (PdfUtil.IntersectionRatio(union.Rect, clip.GetBounds()) < 1)
                    {
                        clippedOut = true;
                        break;
                    }
                }

                if (clippedOut)
                {
                    continue;
                }
            }

            foreach (RectangleF shape in shapes)
            {
                bool insideText = false;

                // For the listed field kinds, a shape inside any text item's bounds, widened by
                // 0.5 on each side, is ignored. This scans all items for every shape.
                if (this.Mode == FieldKind.ListBox ||
                    this.Mode == FieldKind.CheckBox ||
                    this.Mode == FieldKind.RadioButton ||
                    this.Mode == FieldKind.TextBox ||
                    this.Mode == FieldKind.ComboBox ||
                    this.Mode == FieldKind.Signature)
                {
                    foreach (ContentItem other in items)
                    {
                        if (other.Alignment == Alignment.Text)
                        {
                            RectangleF textRect = GetBounds2(other, false).Rect;
                            textRect.Inflate(0.5f, 0.5f);

                            if (textRect.Contains(shape))
                            {
                                insideText = true;
                                break;
                            }
                        }
                    }
                }

                if (insideText)
                {
                    continue;
                }

                // Tiny boxes are widened to 0.1, so zero-width or zero-height rules still have a
                // size.
                var box = new LayoutBox(shape);

                if (box.Height < 0.1f) box.Height = 0.1f;
                if (box.Width < 0.1f) box.Width = 0.1f;

                // The tag stores the item index, the fill colour, the item itself and false. The
                // merge steps below read the colour at position 1 and the item at position 2.
                box.Tag = new object[] { item.Index, item.State.FillColor, item, false };

                // A box wider than ComputeWidthLimit counts as horizontal and one taller than it
                // as vertical; a box can be both and then lands in both families.
                double limit = ComputeWidthLimit();

                if (box.Width > limit)
                {
                    // Horizontal boxes thinner than half the page height go to Obstacles, and
                    // thicker ones go to BottomRuns.
                    if (box.Height < halfHeight)
                    {
                        this.Obstacles.Add(box);
                    }
                    else
                    {
                        this.BottomRuns.Add(box);
                    }
                }

                // Vertical boxes are only kept when AppearanceSetting is not Hidden. Narrow ones
                // go to Guides whole, while one at least half the page wide adds only its left and
                // right edges, each 1 unit wide.
                if (box.Height > limit && this.AppearanceSetting != AppearanceMode.Hidden)
                {
                    if (box.Width < halfWidth)
                    {
                        this.Guides.Add(box);
                    }
                    else
                    {
                        var leftEdge = new LayoutBox(box);
                        leftEdge.Width = 1;
                        leftEdge.Tag = new object[] { item.Index, item.State.FillColor, item, false };
                        this.Guides.Add(leftEdge);

                        var rightEdge = new LayoutBox(box);
                        // Example: a box from Left 10 to Right 400 gives edges from 10 to 11 and
                        // from 399 to 400.
                        rightEdge.Left = rightEdge.Right - 1;
                        rightEdge.Width = 1;
                        rightEdge.Tag = new object[] { item.Index, item.State.FillColor, item, false };
                        this.Guides.Add(rightEdge);
                    }
                }
            }
        }

        // Extra runs supplied from outside join the lists before cleanup, so they are deduplicated
        // and merged like the collected ones.
        if (this.ExtraTopRuns != null)
        {
            this.Obstacles.AddRange(this.ExtraTopRuns);
        }

        if (this.ExtraLeftRuns != null)
        {
            this.Guides.AddRange(this.ExtraLeftRuns);
        }

        CheckCancellation();

        // The same limit later decides which merged horizontal lines are kept.
        double minLength = ComputeWidthLimit();

        // drop lines that span the whole page and duplicates of the next line
        if (this.Guides != null)
        {
            // After sorting, each line is compared only with its successor. A line from OffsetX or
            // less to the page width, or one that duplicates the next, is removed, and the same
            // index is checked again; the last line is never removed by this pass.
            this.Guides.Sort(new XOrderComparer());
            double pageRight = this.PageWidth;

            for (int k = 0; k < this.Guides.Count - 1; )
            {
                LayoutBox line = this.Guides[k];

                if ((line.Left <= this.OffsetX && line.Right >= pageRight) || this.Guides[k].Duplicates(this.Guides[k + 1]))
                {
                    this.Guides.RemoveAt(k);
                }
                else
                {
                    k++;
                }
            }
        }

        CheckCancellation();

        if (this.RightRuns != null)
        {
            this.RightRuns.Sort(new XOrderComparer());
            double pageRight = this.PageWidth;

            for (int k = 0; k < this.RightRuns.Count - 1; )
            {
                LayoutBox line = this.RightRuns[k];

                if ((line.Left <= this.OffsetX && line.Right >= pageRight) || this.RightRuns[k].Duplicates(this.RightRuns[k + 1]))
                {
                    this.RightRuns.RemoveAt(k);
                }
                else
                {
                    k++;
                }
            }
        }

        if (this.Obstacles != null)
        {
            // The horizontal lists get the same pass, sorted with YOrderComparer and checked
            // against PageHeight.
            this.Obstacles.Sort(new YOrderComparer());
            double pageBottom = this.PageHeight;

            for (int k = 0; k < this.Obstacles.Count - 1; )
            {
                LayoutBox line = this.Obstacles[k];

                if ((line.Top <= this.OffsetX && line.Bottom >= pageBottom) || this.Obstacles[k].Duplicates(this.Obstacles[k + 1]))
                {
                    this.Obstacles.RemoveAt(k);
                }
                else
                {
                    k++;
                }
            }
        }

        CheckCancellation();

        if (this.BottomRuns != null)
        {
            this.BottomRuns.Sort(new YOrderComparer());
            double pageBottom = this.PageHeight;

            for (int k = 0; k < this.BottomRuns.Count - 1; )
            {
                LayoutBox line = this.BottomRuns[k];

                if ((line.Top <= this.OffsetX && line.Bottom >= pageBottom) || this.BottomRuns[k].Duplicates(this.BottomRuns[k + 1]))
                {
                    this.BottomRuns.RemoveAt(k);
                }
                else
                {
                    k++;
                }
            }
        }

        // join vertical pieces that continue one another
        if (this.Guides != null)
        {
            // Sorting again puts pieces of one vertical line next to each other, which the single
            // pass below relies on, since only neighbours are joined.
            this.Guides.Sort(new XOrderComparer());

            var merged = new List<LayoutBox>();
            LayoutBox current = null;

            // current holds the line being grown, and it is added to merged as soon as the next
            // piece does not continue it.
            foreach (LayoutBox next in this.Guides)
            {
                if (current == null)
                {
                    current = next;
                    continue;
                }

                object[] currentTag = (object[])current.Tag;
                object[] nextTag = (object[])next.Tag;

                // Pieces merge when they share the same x and width within 1 unit, touch end to
                // end within 1 unit, have the same colour, and both items have no clip paths.
                bool joinable = PdfUtil.CompareWithTolerance(current.Left, next.Left, 1) == 0
                    && Math.Abs(current.Bottom - next.Top) < 1
                    && PdfUtil.CompareWithTolerance(current.Width, next.Width, 1) == 0
                    && (Color)currentTag[1] == (Color)nextTag[1]
                    && (((ContentItem)currentTag[2])?.State.ClipPaths.Count ?? 0) == 0
                    && (((ContentItem)nextTag[2])?.State.ClipPaths.Count ?? 0) == 0;

                // Example: a piece at Left 100 from Top 10 to Bottom 30 and one at Left 100.5
                // starting at Top 30.4, with the same width and colour, become one line.
                if (joinable)
                {
                    current = current.Merge(next, false);
                }
                else
                {
                    merged.Add(current);
                    current = next;
                }
            }

            if (current != null)
            {
                merged.Add(current);
            }

            this.Guides.Clear();

            foreach (LayoutBox line in merged)
            {
                // Merged vertical lines shorter than 5 units are discarded.
                if (line.Height >= 5)
                {
                    this.Guides.Add(line);
                }
            }

            this.Guides.Sort(new XOrderComparer());
        }

        CheckCancellation();

        // join horizontal pieces that continue one another
        if (this.Obstacles != null)
        {
            this.Obstacles.Sort(new YOrderComparer());

            var merged = new List<LayoutBox>();
            LayoutBox current = null;

            foreach (LayoutBox next in this.Obstacles)
            {
                if (current == null)
                {
                    current = next;
                    continue;
                }

                object[] currentTag = (object[])current.Tag;
                object[] nextTag = (object[])next.Tag;

                // Horizontal pieces join when Top and Height match within 1 unit, one piece's
                // right end lies within 1 unit of the next one's left, the colours are equal and
                // neither item has clip paths. For example, a piece from Left 0 to Right 50 joins
                // one starting at Left 50.5 at the same Top.
                bool joinable = PdfUtil.CompareWithTolerance(current.Top, next.Top, 1) == 0
                    && Math.Abs(current.Right - next.Left) < 1
                    && PdfUtil.CompareWithTolerance(current.Height, next.Height, 1) == 0
                    && (Color)currentTag[1] == (Color)nextTag[1]
                    && (((ContentItem)currentTag[2])?.State.ClipPaths.Count ?? 0) == 0
                    && (((ContentItem)nextTag[2])?.State.ClipPaths.Count ?? 0) == 0;

                if (joinable)
                {
                    current = current.Merge(next, false);
                }
                else
                {
                    merged.Add(current);
                    current = next;
                }
            }

            if (current != null)
            {
                merged.Add(current);
            }

            this.Obstacles.Clear();

            foreach (LayoutBox line in merged)
            {
                // Merged horizontal lines narrower than ComputeWidthLimit are dropped, so short
                // pieces are kept only if joining others makes them long enough.
                if (line.Width >= minLength)
                {
                    this.Obstacles.Add(line);
                }
            }

            this.Obstacles.Sort(new YOrderComparer());
        }

        CheckCancellation();
    }

    #endregion

}
