/*
 * Renders PDF vector snapshots (fills, strokes and shadings) onto a GDI+ Graphics or, in simulate
 * mode, collects the bounding rectangles of their straight-line runs, and builds a row and column
 * table model from grouped page objects. DrawVector passes each snapshot's geometry to
 * ExtractLinesFromPath when simulating. Long loops call the progress methods, which share
 * _currentProgress and throw CancellationException when the ProgressReport callback sets its flag.
 * PrepareTableStructure derives column boundaries into tableHeaderColumns and then fills
 * TableArray with group indexes, which later lookups such as
 * GetPDFGroupNearestInTheSameRowForCellInTable read. ReadRect maps a PDF rectangle into output
 * coordinates, and getHTMLFontName resolves font names through the shared FontSubstitutionMap
 * cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PDFCore.Converter
{
  partial class PDFConverterBase
  {
    /// <summary>
    /// Walks every subpath of gp and returns one axis-aligned bounding box per run of straight-line
    /// points. A horizontal line from (10,20) to (110,20) yields RectangleF(10,20,100,0). The whole
    /// walk is attempted at most twice. If both attempts throw, null is returned instead of an
    /// array.
    /// </summary>
    internal System.Drawing.RectangleF[] ExtractLinesFromPath(System.Drawing.Drawing2D.GraphicsPath gp)
    {
      // if something bad happens while creating path list we repeat the process
      for (int TryCount = 0; TryCount < 2; TryCount++)
      {
        try
        {
          List<System.Drawing.RectangleF> returnarray = new List<System.Drawing.RectangleF>();
          System.Drawing.Drawing2D.GraphicsPathIterator gpi =
            new System.Drawing.Drawing2D.GraphicsPathIterator(gp);
          gpi.Rewind();
          // ^^^^ there was a BUG in GraphicsPathIterator that it was returning subpath count incorrectly
          // if subpath was not closed. Without rewind, it was returning incorrect SubPathCount!
          // This way it is correct. Probably it is some strange BUG in GraphicsPathIterator

          int objectCount = 0;
          while (true)
          {
            // The post-increment makes the check run on the 1st, 101st, 201st subpath and so on,
            // so cancellation is polled from the very first subpath.
            if (objectCount++ % 100 == 0)
              ReportProgressAndCheckCancellation();

            int start, end;
            bool isClosed;
            // NextSubpath returns the number of points in the next subpath and 0 once the iterator
            // is exhausted, which ends the walk.
            int count = gpi.NextSubpath(out start, out end, out isClosed);
            if (count == 0) break;
            byte pathType = 0;
            int pathStart, pathEnd;
            // Only the first run of equally typed points in the current subpath is inspected, so
            // later runs of a mixed subpath are not examined.
            count = gpi.NextPathType(out pathType, out pathStart,
                                                 out pathEnd);
            if (count == 0) break;

            // Type 1 is the GDI+ line point type, so curve runs are skipped and contribute no
            // rectangle.
            if (pathType == 1) // line
            {
              // The buffers are sized to the point count of the whole path so any single run fits.
              // CopyData returns how many entries it actually filled.
              System.Drawing.PointF[] points = new System.Drawing.PointF[gpi.Count];
              byte[] types = new byte[gpi.Count];
              int npoints = gpi.CopyData(ref points, ref types, pathStart, pathEnd);

              // Copying into exact-length arrays keeps the unused trailing buffer entries, which
              // default to (0,0), out of the temporary path and its bounds.
              System.Drawing.PointF[] points_exact = new System.Drawing.PointF[npoints];
              byte[] types_exact = new byte[npoints];
              for (int r = 0; r < npoints; r++)
              {
                points_exact[r] = points[r];
                types_exact[r] = (byte)types[r];
              }
              using (System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath(points_exact, types_exact))
              {
                System.Drawing.RectangleF b = p.GetBounds();
                returnarray.Add(b);
              }
            }
          }
          return returnarray.ToArray();
        }
        catch (Utils.CancellationException)
        {
          // Rethrown so cancellation is not swallowed by the catch-all below and turned into a
          // retry.
          throw;
        }
        catch { }
      }
      // Something bad happened. No lines found.
      return null;
    }

    /// <summary>
    /// Convenience overload that always draws; it returns null because simulation is off.
    /// </summary>
    protected System.Drawing.RectangleF[] DrawVector(ref Rendering.PDFRenderingSnapshot current,
                                       ref System.Drawing.Graphics g)
    {
      return DrawVector(ref current, ref g, false);
    }

    /// <summary>
    /// With SimulateOnly false, paints the snapshot onto g and returns null. With SimulateOnly
    /// true, nothing is painted and the line rectangles of the shading, fill and stroke paths are
    /// returned instead.
    /// </summary>
    protected System.Drawing.RectangleF[] DrawVector(ref Rendering.PDFRenderingSnapshot current,
                                                     ref System.Drawing.Graphics g, bool SimulateOnly)
    {
      // Graphics quality settings are applied only when actually drawing; simulation never touches
      // g.
      if (!SimulateOnly)
        SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);

      List<System.Drawing.RectangleF> shadinglines = new List<System.Drawing.RectangleF>();

      // Shading snapshots return early, so the fill and stroke path building below is never
      // reached for them.
      if (current.Content == "shading")
      {
        // Blends the bounding origins by the rotation angle. At angle 0, autorotatexx is
        // boundingy0 and autorotateyy is boundingx0; at 90 degrees the two swap. They are passed
        // to getBrush in yy, xx order.
        double autorotatexx = System.Math.Abs(System.Math.Cos(Utils.PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0
                             + System.Math.Abs(System.Math.Sin(Utils.PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;

        double autorotateyy =
          System.Math.Abs(System.Math.Sin(Utils.PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0
          + System.Math.Abs(System.Math.Cos(Utils.PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
        // shading is always in the flipped page reference point

        System.Drawing.Drawing2D.GraphicsPath gp = null;
        // Only the most recently added clipping path is painted. With no clipping path, nothing is
        // drawn and simulation returns an empty array.
        if (current.GraphicsState.clippingpaths.Count > 0)
        {
          gp = current.GraphicsState.clippingpaths[current.GraphicsState.clippingpaths.Count - 1];
        }

        if (gp != null)
        {
          // The fill mode is set on the path object held in the clipping list itself, so it stays
          // Winding for any later user of that path.
          gp.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
          System.Drawing.Brush brush = current.shading.getBrush(current.Start, coordinatescalex, coordinatescaley, this.Height, autorotateyy, autorotatexx, current.GraphicsState.SCN.A);
          // A missing brush ends the call with null in both modes, so simulation reports no
          // rectangles for this shading.
          if (brush == null)
            return null;
          if (current.shading.ExtraClip != null)
          {
            if (SimulateOnly)
            {
              shadinglines.AddRange(ExtractLinesFromPath(gp));
            }
            else
            {
              // The background brush first covers the whole clip path. Then the gradient is
              // painted only where ExtraClip intersects the current clip. The saved region is
              // restored so the narrower clip does not affect later drawing.
              g.FillPath(current.shading.Background, gp);
              System.Drawing.Region r = g.Clip;
              g.SetClip((System.Drawing.Drawing2D.GraphicsPath)current.shading.ExtraClip, System.Drawing.Drawing2D.CombineMode.Intersect);
              g.FillPath(brush, gp);
              g.Clip = r;
            }
          }
          else
          {
            if (SimulateOnly)
            {
              shadinglines.AddRange(ExtractLinesFromPath(gp));
            }
            else
              g.FillPath(brush, gp);
          }
        }

        if (SimulateOnly)
          return shadinglines.ToArray();
        else
          return null;
      }

      // Converts the snapshot into separate .NET fill and stroke paths, using the page bounds,
      // scales, height, auto-rotation and extra offset.
      Rendering.PDFPath path = Rendering.PDFVectorRendering.MakeDotNetVectors(ref current,
        this.boundingx0, this.boundingx1,
        this.boundingy0, this.boundingy1,
        coordinatescalex, coordinatescaley,
        this.Height, this.AutoRotateAngle, this.ExtraOffset);

      // Either fill flag selects filling. A snapshot can carry both a fill and a stroke flag; the
      // fill is painted first, so the stroke lands on top.
      if ((current.VectorOperator & Utils.PDFUtils.VectorOperator.FillEvenOdd) == Utils.PDFUtils.VectorOperator.FillEvenOdd ||
          (current.VectorOperator & Utils.PDFUtils.VectorOperator.FillZero) == Utils.PDFUtils.VectorOperator.FillZero)
      {
        if (SimulateOnly)
        {
          shadinglines.AddRange(ExtractLinesFromPath(path.fillpath));
        }
        else
        {
          // going to use filling
          System.Drawing.Brush fillbrush = null;
          // For a pattern colorspace, the pattern name is taken after the last slash:
          // "/Pattern/P3" gives "P3". A value ending in a slash gives an empty name and falls back
          // to a solid fill colour.
          if (Utils.PDFUtils.StartsWith(current.GraphicsState.ncolorspace, "/Pattern"))
          {
            System.String pname = current.GraphicsState.ncolorspace;
            pname = pname.Substring(pname.LastIndexOf("/") + 1);
            if (pname != "")
            {
              Imaging.PDFPatternColorspace of = new Imaging.PDFPatternColorspace(pname, doc, current.Start, this);
              fillbrush = of.Brush(current.GraphicsState.scn, current.GraphicsState.SCN);
            }
            else
            {
              fillbrush = new System.Drawing.SolidBrush(current.GraphicsState.scn);
            }
          }
          else
          {
            System.Drawing.Color clr = current.GraphicsState.scn;

            // Multiply blending is approximated by forcing alpha to 128 while keeping the RGB of
            // the fill colour, whatever its original alpha.
            if (current.GraphicsState.BlendMode == Rendering.PDFBlendModes.Multiply)
            {
              clr = System.Drawing.Color.FromArgb(128, clr);
            }

            fillbrush = new System.Drawing.SolidBrush(clr);
          }

          // Even-odd filling maps to GDI+ Alternate mode; the other fill flag maps to Winding.
          if ((current.VectorOperator & Utils.PDFUtils.VectorOperator.FillEvenOdd) == Utils.PDFUtils.VectorOperator.FillEvenOdd)
            path.fillpath.FillMode = System.Drawing.Drawing2D.FillMode.Alternate;
          else
            path.fillpath.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

          g.FillPath(fillbrush, path.fillpath);

          // Disposed right after use, including brushes built by the pattern colorspace.
          fillbrush.Dispose();
        }
      }

      if ((current.VectorOperator & Utils.PDFUtils.VectorOperator.Stroke) == Utils.PDFUtils.VectorOperator.Stroke)
      {
        if (SimulateOnly)
        {
          shadinglines.AddRange(ExtractLinesFromPath(path.strokepath));
        }
        else
        {
          // just strokepath in standard settings
          double w = current.GraphicsState.linewidth * ScaleFactor * (double)(current.Start.HScale + current.Start.VScale) / 2;
          // Pen width is linewidth times ScaleFactor times the mean of HScale and VScale. For
          // example, linewidth 2, ScaleFactor 1.5, HScale 1 and VScale 0.5 give 2 × 1.5 × 0.75 =
          // 2.25.
          System.Drawing.Pen p = new System.Drawing.Pen(current.GraphicsState.SCN, (float)(w));
          // Cap codes 0, 1 and 2 map to flat, round and square caps. Any other value leaves the
          // pen's default caps.
          switch (current.GraphicsState.linecap)
          {
            case 0:
              p.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
              p.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
              p.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
              break;
            case 1:
              p.StartCap = System.Drawing.Drawing2D.LineCap.Round;
              p.DashCap = System.Drawing.Drawing2D.DashCap.Round;
              p.EndCap = System.Drawing.Drawing2D.LineCap.Round;
              break;
            case 2:
              p.StartCap = System.Drawing.Drawing2D.LineCap.Square;
              p.EndCap = System.Drawing.Drawing2D.LineCap.Square;
              p.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
              break;
          }

          switch (current.GraphicsState.linejoin)
          {
            case 0:
              // A miterlimit of -1 selects a plain Miter join with no limit. Otherwise the limit
              // is scaled by the mean coordinate scale: limit 10 with scales 2 and 1 becomes 15.
              if (current.GraphicsState.miterlimit != -1)
              {
                p.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
                p.MiterLimit = (float)(current.GraphicsState.miterlimit * (coordinatescalex + coordinatescaley) / 2);
              }
              else
              {
                p.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
              }
              break;
            case 1:
              p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
              break;
            // A bevel join also forces flat start and end caps, overriding a round or square cap
            // chosen above.
            case 2:
              p.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
              p.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
              p.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
              break;
          }

          // The last linedash entry is the dash phase and the rest are the dash lengths, so at
          // least two entries are needed. GDI+ measures dash lengths in multiples of pen width,
          // which is why each length and the phase are divided by the line width.
          if (current.GraphicsState.linedash != null && current.GraphicsState.linedash.Length > 1)
          {
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            float[] dashp = current.GraphicsState.linedash;

            float[] dp = new float[dashp.Length - 1];
            float linew = (float)current.GraphicsState.linewidth;
            // Thin lines are divided by 0.511 instead. With width 0.2 and dash [3,2,0], the
            // pattern becomes about [5.87, 3.91] rather than [15, 10].
            if (linew < 0.6f)
            {
              linew = 0.511f;
            }

            for (int i = 0; i < dp.Length; i++)
              dp[i] = dashp[i] / (linew);
            p.DashOffset = (float)(dashp[dashp.Length - 1] / (linew));
            // A two-entry pattern whose dash is zero, such as [0,4], becomes [4,4], so the line is
            // drawn as evenly dashed.
            if (dp[0] == 0 && dp.Length == 2) dp[0] = dp[1] * 1;
            // this is a hotfix for some newer GDI+ versions.

            if ((dp.Length % 2) == 1)
            { // If the DashPattern array has an odd number of elements,
              // it is as if the array was repeated to give it an even number of elements.
              // For example, the pattern 2, 3, 4 is equivalent to the pattern 2, 3, 4, 2, 3, 4.
              float[] tdp = new float[dp.Length * 2];
              System.Array.Copy(dp, 0, tdp, 0, dp.Length);
              System.Array.Copy(dp, 0, tdp, dp.Length, dp.Length);
              dp = tdp;
            }

            p.DashPattern = dp;
          }
          else
          {
            // supress antialiasing for to thin borders (gaps btw boxes workaround)
            p.DashPattern = new float[] { (float)(16600000), (float)(0.0001) };
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
          }

          try
          {
            // Any drawing exception is ignored so one bad path does not abort the page, and the
            // pen is always disposed.
            g.DrawPath(p, path.strokepath);
          }
          catch { }
          finally
          {
            p.Dispose();
          }
        }
      }
      // Disposed in both modes. The rectangles were already copied out as RectangleF values, so
      // they stay valid afterwards.
      path.Dispose();
      if (SimulateOnly)
      {
        return shadinglines.ToArray();
      }
      return null;
    }

    /// <summary>
    /// Parses a PDF rectangle as x, y, width and height. It shifts the origin by the bounding
    /// origin, optionally rotates the point, flips y against Height, then applies scale, shift,
    /// rotation adjustment and ExtraOffset. It returns {x, y, width, height} in output coordinates.
    /// </summary>
    internal double[] ReadRect(string rect)
    {
      double[] dstrect = Utils.PDFUtils.ReadPDFRectangle(rect);
      double adjx = dstrect[0] - boundingx0;
      double dw = dstrect[2] * coordinatescalex;
      double adjy = dstrect[1] - boundingy0;
      double dh = dstrect[3] * coordinatescaley;
      if (autoRotate)
      {
        // A matrix holding only the translation, so PageRotate moves just this point.
        Rendering.PDFMatrix pm = new Rendering.PDFMatrix();
        pm[2, 0] = adjx;
        pm[2, 1] = adjy;
        pm = pm.PageRotate(this.OriginalWidth, this.OriginalHeight, AutoRotateAngle);
        adjx = pm[2, 0];
        adjy = pm[2, 1];
      }

      adjy = this.Height - adjy; // to make our coordinate system (0,0 is left bottom) to window's one

      // Angles above 90 are expressed as negative rotations: 180 becomes -180 and 270 becomes -90.
      int trot = this.AutoRotateAngle;
      if (trot > 90) trot -= 360;
      double radjx = this.adjustX(trot, dw, dh);
      double radjy = this.adjustY(trot, dw, dh);

      // now our cell left top point at stretched by x rectangle
      adjx = coordinatescalex * (adjx + this.Shiftx) + radjx;
      adjy = coordinatescaley * (adjy + this.Shifty) + radjy + this.ExtraOffset;

      double[] retarray = new double[] { adjx, adjy, dw, dh };
      return retarray;
    }

    /// <summary>
    /// Strips the leading slash from the base font name. Without KeepOriginalFontNames, the result
    /// comes from FontSubstitutionMap, or from the font itself on a cache miss. Fonts with no base
    /// name are never cached and are asked every time.
    /// </summary>
    public string getHTMLFontName(Font.PDFFont font)
    {
      string origname = font.BaseFontName;
      if (origname != null)
        origname = origname.TrimStart(new char[] { '/' });

      // With KeepOriginalFontNames, a subset prefix such as "ABCDEF+" is removed. A font with no
      // base name takes the substitution path instead.
      if (KeepOriginalFontNames && origname != null)
      {
        int startofrealname = origname.IndexOf('+');
        if (startofrealname != -1)
          origname = origname.Substring(startofrealname + 1);
        return origname;
      }
      else
      {

        string fname = null;
        // The cache is keyed by the slash-stripped original name, so one substitution is reused
        // for every font sharing that name.
        if (origname != null)
          fname = (string)FontSubstitutionMap[origname];

        if (fname == null)
        {
          fname = font.getHTMLFontName();
          if (origname != null)
            FontSubstitutionMap[origname] = fname;
        }

        return fname;
      }
    }

    public string getHTMLFontCSS(Font.PDFFont font)
    {
      string fname = getHTMLFontName(font);
      // A resolved name of Arial yields font-family:'Arial';.
      return "font-family:'" + fname + "';";
    }

    /// <summary>
    /// Each setting picks its high-quality mode only for GraphicsTransformationQuality.High. Every
    /// other value selects the fast mode: single-bit text, HighSpeed vectors or nearest-neighbour
    /// images.
    /// </summary>
    public static void SetupGraphics(System.Drawing.Graphics g, GraphicsTransformationQuality textSmoothingMode,
                                     GraphicsTransformationQuality vectorSmoothingMode,
                                     GraphicsTransformationQuality imageInterpolationMode)
    {
      // transparency related parameters
      g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
      g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
      g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
      g.TextRenderingHint = ((textSmoothingMode == GraphicsTransformationQuality.High) ?
          System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.SingleBitPerPixel);
      g.SmoothingMode = ((vectorSmoothingMode == GraphicsTransformationQuality.High) ? System.Drawing.Drawing2D.SmoothingMode.HighQuality : System.Drawing.Drawing2D.SmoothingMode.HighSpeed);
      g.InterpolationMode = ((imageInterpolationMode == GraphicsTransformationQuality.High) ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic : System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
    }

    /// <summary>
    /// Adds a delta and caps the total at upLimit: current 55, delta 10 and limit 60 give 60.
    /// Cancellation only happens when a ProgressReport subscriber sets the ref flag, which raises
    /// CancellationException.
    /// </summary>
    internal void AddProgressAndCheckCancellation(double progressDelta, double upLimit)
    {
      _currentProgress += progressDelta;
      if (_currentProgress > upLimit)
        _currentProgress = upLimit;
      if (ProgressReport != null)
      {
        bool c = false;
        ProgressReport(_currentProgress, ref c);
        if (c)
          throw new Utils.CancellationException();
      }
    }

    /// <summary>
    /// Sets an absolute progress value rather than adding to it, so progress can also move
    /// backwards.
    /// </summary>
    internal void ReportProgressAndCheckCancellation(double progress)
    {
      _currentProgress = progress;
      if (ProgressReport != null)
      {
        bool c = false;
        ProgressReport(_currentProgress, ref c);
        if (c)
          throw new Utils.CancellationException();
      }
    }

    /// <summary>
    /// Reports the unchanged current progress. Loops use it purely as a cancellation checkpoint.
    /// </summary>
    internal void ReportProgressAndCheckCancellation()
    {
      if (ProgressReport != null)
      {
        bool c = false;
        ProgressReport(_currentProgress, ref c);
        if (c)
          throw new Utils.CancellationException();
      }
    }

    public DetectedTableData FindNextTable(bool usepdfcoordinates)
    {
      throw new Utils.PDFException("this function can be used with PDFEXTRACTOR define only");
    }

    /// <summary>
    /// Returns true as soon as any cell of the current row and any cell of the next row pass
    /// AreRowsCloseEnoughForParagraph. The break leaves only the inner loop, but result never
    /// returns to false.
    /// </summary>
    private bool CanMergeRowsByDistanceMeasuredByCellDimensions(int RowIndex, int NextRowIndex, int TableDetectionMinNumberOfLinesBreaksBetweenTables)
    {
      //Be careful with distance not to merge rows that is far away
      //Maximum height between two rows is equal to one line from row above

      bool result = false;
      // Each entry of PageRowsPDFCoordinatesInfo is an ArrayList of CellDimensions for one row.
      ArrayList curRowData = PageRowsPDFCoordinatesInfo[RowIndex] as ArrayList;
      ArrayList nextRowData = PageRowsPDFCoordinatesInfo[NextRowIndex] as ArrayList;
      for (int i = 0; i < curRowData.Count; i++)
      {
        Utils.CellDimensions curCell = (Utils.CellDimensions)curRowData[i];
        for (int j = 0; j < nextRowData.Count; j++)
        {
          Utils.CellDimensions nextCell = (Utils.CellDimensions)nextRowData[j];
          if (AreRowsCloseEnoughForParagraph(curCell, nextCell, TableDetectionMinNumberOfLinesBreaksBetweenTables))
          {
            result = true;
            break;
          }
        }
      }

      return result;
    }
    private bool CanMergeRowsByDistance(int RowIndex, int nextRowIndex, int NumberOfLines)
    {
      throw new Utils.PDFException("this function can be used with PDFEXTRACTOR define only");
    }

    private bool AreRowsCloseEnoughForParagraph(Utils.CellDimensions curCell, Utils.CellDimensions nextCell, int NumberOfLines)
    {
      //Be careful with distance not to merge rows that is far away
      //Maximum height between two rows is equal to one line from row above
      if (NumberOfLines == 0) return true;
      // The next cell must start above a threshold N cell-heights below the current cell. With
      // Bottom 688, Height 12 and N 1, the threshold is 676, so a next Top of 680 passes and 670
      // fails. N equal to 0 disables the check.
      if (nextCell.Top > curCell.Bottom - curCell.Height * NumberOfLines) return true;
      return false;
    }

    public DetectedTableData FindNextTable()
    {
      return FindNextTable(true);
    }

    public DetectedTableData FindNewTable()
    {
      return FindNewTable(true);
    }

    public DetectedTableData FindNewTable(bool usepdfcoordinates)
    {
      TableDetectionLastRowScanned = -1;
      return FindNextTable(usepdfcoordinates);
    }

    protected void collectAllTableBordersAndSeparators(bool useOMR, List<Rendering.PDFRenderingSnapshot> vectorobjects)
    {
      throw new Utils.PDFException("this function can be used with PDFEXTRACTOR define only");
    }

    internal List<Utils.CellDimensions> CollectAllVectors()
    {
      List<Utils.CellDimensions> AllVectors = new List<Utils.CellDimensions>();
      return AllVectors;
    }

    /// <summary>
    /// Width 600 with a 5 percent setting gives a minimum cell width of 30.
    /// </summary>
    private double CalculateMinVectorCellWidth()
    {
      return Width * TableXMinCellWidthInPercents / 100;
    }

    public bool PrepareTableStructure(bool noMergingRows = false)
    {
      // Header columns are rebuilt on every call, either from the forced override or by detection.
      tableHeaderColumns.Clear();
      // Previous find table call could have been restricted to extraction area, so need to discard those properties
      if (FilterByExtractionAreaOnParsing)
        ResetGroupedObjects();

      // Each group's RenderingCell is adjusted in place to exclude its leading and trailing
      // spaces. Later reads of the same cells therefore see the trimmed extents.
      ArrayList groupedpageobjectsSpaceRotated = GetGroupedPageObjects(this.ExtractTcSpace);
      // the rotated spaces width are the trailing and leading spaces not accounted for in the cell width calculations
      for (int i = 0; i < groupedpageobjectsSpaceRotated.Count; i++)
      {
        Rendering.PDFRenderingSnapshotGroup g = (Rendering.PDFRenderingSnapshotGroup)groupedpageobjectsSpaceRotated[i];
        Utils.CellDimensions cur = g.RenderingCell;
        if (i % 200 == 0)
        {
          // Maps this loop onto the 60 to 80 progress range: item 200 of 400 reports 60 + 0.5 × 20
          // = 70.
          this.ReportProgressAndCheckCancellation(60 + ((float)i / (float)groupedpageobjectsSpaceRotated.Count) * 100 * 0.2);
        }

        if (g.Snapshot.IsRotated90Degrees)
        {
          cur.Bottom += g.Snapshot.GetLeadingSpacesWidthScaled();
          cur.Top -= g.Snapshot.GetTrailingSpacesWidthScaled();

        }
        else
        {
          
          // Left moves right by the leading space width and Right moves left by the trailing
          // width, but Right never drops below the new Left. Left 100, Right 200, leading 10 and
          // trailing 120 give Left 110 and Right 110.
          double leftSpacesPxScaled = cur.Left + g.Snapshot.GetLeadingSpacesWidthScaled();
          double rightSpacesPxScaled = cur.Right - g.Snapshot.GetTrailingSpacesWidthScaled(); // this is the non-rotated width /text direction
          cur.Right = Math.Max(leftSpacesPxScaled, rightSpacesPxScaled);
          cur.Left = leftSpacesPxScaled;
        }

      }
      int nrrows = this.GetRowCount();
      // Returns false without touching TableArray or the header columns.
      if (nrrows == 0) return false; // nothing really found.

      List<List<Utils.CellDimensions>> contentgroups = new List<List<Utils.CellDimensions>>();
      // we preserve number of elements in this table to do the check later
      int groupcounter = 0;
      for (int rw = 0; rw < nrrows; rw++)
      {
        int cnt = GetCountOfColumnsWithContentInRow(rw);

        List<Utils.CellDimensions> newgroup = new List<Utils.CellDimensions>();

        for (int cl = 0; cl < cnt; cl++)
        {
          // groupcounter is the running index of the first group in this row. A missing cell is
          // replaced by an empty CellDimensions so each row keeps one entry per group.
          Utils.CellDimensions rawcell = getRealDataRenderingCellDimensions(rw, cl, groupcounter);  // rendering cell dimensions might be fractional
          if (rawcell == null)
            rawcell = new Utils.CellDimensions();
          newgroup.Add(rawcell);
        }
        contentgroups.Add(newgroup);
        groupcounter += cnt;
      }

      // Every grouped page object must land in exactly one row cell; a mismatch aborts with an
      // exception.
      if (groupcounter != this.groupedpageobjects.Count)
        throw new Exception(String.Format("#1 check: Objects in tables ({0}) not matching total groups ({1})",
                                           groupcounter, this.groupedpageobjects.Count));

      // ======== TABLE HEADERS DETECTION END ============
      int nrcolumns = 0;

      // contentgroups has all the text cells
      if (this.tableHeaderColumnsOverrideForced.Count > 0)
        tableHeaderColumns.AddRange(tableHeaderColumnsOverrideForced);
      else
      {


        // deep copy
        List<List<Utils.CellDimensions>> copyOfContentGroups = new List<List<Utils.CellDimensions>>();
        // Column detection inserts and replaces cells, so it works on clones. The original
        // contentgroups stays intact for group-index assignment below.
        foreach (List<Utils.CellDimensions> contentrow in contentgroups)
        {
          List<Utils.CellDimensions> copyList = new List<Utils.CellDimensions>();
          foreach (Utils.CellDimensions cell in contentrow)
            copyList.Add(cell.Clone());
          copyOfContentGroups.Add(copyList);
        }

        // second dimension contains array of cell dimensions on page used both for textual form rendering and table form
        this.BoundingRectangleTableContentAsCellDimensions = Utils.PDFUtils.BoundingRectangleForArrayOfRows(copyOfContentGroups);

        if (this.AutoAlignColumnsToHeader)
        {

          int topRowContainingOnlyUnmergedHeaderColumns = -1;


          for (int i = 0; i < copyOfContentGroups.Count; i++)
          {

            List<Utils.CellDimensions> cur = copyOfContentGroups[i];

            cur = this.AddColumnsFromVerticalVectorDividers(cur, BoundingRectangleTableContentAsCellDimensions);
            copyOfContentGroups[i] = cur;

          }

          // Scans bottom-up for the row with the most non-doubled rects. The strict comparison
          // means that on a tie, the row nearest the end wins.
          for (int i = copyOfContentGroups.Count - 1; i >= 0; i--)
          {

            List<Utils.CellDimensions> cur = copyOfContentGroups[i];


            int curnrcolumns = this.TableCalculatedNonDoubledRectsInRow(cur);
            if (curnrcolumns != 0)
              if (curnrcolumns > nrcolumns)
              {
                topRowContainingOnlyUnmergedHeaderColumns = i;
                nrcolumns = curnrcolumns;
              }
          }

          // this is a hack to deal with the bug in single cell coming from blank cells -- ignore these rows...
          // the logic SHOULD be changed to ignore inconsistent columns elsewhere -- this is a bad hack.
          double lastColCheck = Double.MinValue;
          double firstRowOfColCheck = System.Double.MaxValue;
          if (nrcolumns > 0)
          {
            // Among rows with at least nrcolumns cells, picks the one whose nrcolumns-th cell
            // reaches further right and starts further left than the previous pick. The MinValue
            // and MaxValue seeds make the first qualifying row always win.
            for (int curRow = 0; curRow < copyOfContentGroups.Count; curRow++)
            {
              List<Utils.CellDimensions> cur = copyOfContentGroups[curRow];
              int curnrcolumns = cur.Count;
              if (curnrcolumns >= nrcolumns)
              {
                Utils.CellDimensions lastCellInRow = cur[nrcolumns - 1];
                if (lastCellInRow.Right > lastColCheck && lastCellInRow.Left < firstRowOfColCheck)
                {
                  topRowContainingOnlyUnmergedHeaderColumns = curRow;
                  lastColCheck = lastCellInRow.Right;
                  firstRowOfColCheck = lastCellInRow.Left;
                }
              }
            }
          }

          // now we can be sure that we have found the header row with the maximum number

          if (nrcolumns > 0)
            tableHeaderColumns.AddRange(TableFindColumnsBordersFromContentGroupsCells(copyOfContentGroups, true, topRowContainingOnlyUnmergedHeaderColumns));
          copyOfContentGroups.Clear();
        }
        else
        {

          // second try at adding columns after dealing with vector lines

          for (int i = 0; i < copyOfContentGroups.Count; i++)
          {

            List<Utils.CellDimensions> cur = copyOfContentGroups[i];

            cur = this.AddColumnsFromVerticalVectorDividers(cur, BoundingRectangleTableContentAsCellDimensions);
            copyOfContentGroups[i] = cur;

          }

          // check table cell width thing
          // read the whole vector obsolutely not optimal code everywhere
          // we can have text lying on a true line

          for (int rw = 0; rw < copyOfContentGroups.Count; rw++)
          {
            // For each cell, every other row is compared at the same position. If this cell lies
            // left of that row's cell and either ends before it or overlaps it too little, a
            // placeholder is inserted there. The placeholder takes this cell's left and right and
            // the other cell's top and bottom, shifting the other row right.
            List<Utils.CellDimensions> row = copyOfContentGroups[rw];
            // iterating only throw existing rects
            for (int jj = 0; jj < row.Count; jj++)
            {
              Utils.CellDimensions cll = row[jj];
              for (int r2 = 0; r2 < copyOfContentGroups.Count; r2++)
              {
                if (r2 == rw) continue;
                List<Utils.CellDimensions> row2 = copyOfContentGroups[r2];
                if (row2.Count <= jj)
                  continue;

                Utils.CellDimensions cll2 = row2[jj];
                // Cells 10–50 and 60–100 qualify because the first ends before the second starts.
                // A 10–70 cell against 60–100 qualifies only when the width overlap is below
                // TableXMinIntersectionRequiredInPercents.
                bool needtoadd = (cll.Left < cll2.Left
                   && (cll.Right < cll2.Left || (cll.Right > cll2.Left && cll.Right < cll2.Right && Utils.PDFUtils.HowMuchRectangle1IntersectsWithRectangle2ByWidth(cll, cll2) < this.TableXMinIntersectionRequiredInPercents)));
                if (needtoadd)
                {
                  Utils.CellDimensions newcell =
                    new Utils.CellDimensions(new double[] {
                                    cll.Left, cll2.Top, cll.Right, cll2.Bottom});

                  row2.Insert(jj, newcell);
                }
              }
            }
          }

          // Picks the row with the most cells after insertion; on a tie the earliest row is kept.
          int idx = -1;
          int nrc = 0;

          for (int rw = 0; rw < copyOfContentGroups.Count; rw++)
          {
            List<Utils.CellDimensions> row = copyOfContentGroups[rw];
            if (nrc < row.Count)
            {
              idx = rw;
              nrc = row.Count;
            }
          }

          List<Utils.CellDimensions> cellsrow = new List<Utils.CellDimensions>();
          if (idx > -1)
            foreach (Utils.CellDimensions cll in copyOfContentGroups[idx])
              cellsrow.Add(cll);

          nrcolumns = cellsrow.Count;
          // Each column boundary is the smallest Left found at that position across all rows long
          // enough to have it.
          for (int i = 0; i < nrcolumns; i++)
          {
            double left = double.MaxValue;
            foreach (List<Utils.CellDimensions> row in copyOfContentGroups)
            {
              if (i <= row.Count - 1)
                if (row[i].Left < left) left = row[i].Left;
            }
            tableHeaderColumns.Add(left);
          }

          copyOfContentGroups.Clear();
          cellsrow.Clear();
        }

        // Sorting first makes the duplicate removal keep the leftmost value of each near-equal
        // cluster. Forced override columns skip both steps and are used as given.
        tableHeaderColumns.Sort();

        tableHeaderColumns = RemoveDuplicatesFromListOfDoubles(tableHeaderColumns);
      }
      nrcolumns = tableHeaderColumns.Count;

      // ======== TABLE HEADERS DETECTION END ============
      // ======== PREPARING TABLE ARRAY ==================
      int table_nrrows = contentgroups.Count;
      // Reused as the running index of the first group in each row while filling TableArray.
      groupcounter = 0;
      int table_nrcolumns = 0; // maximal count
      // first - pdf groups count in table
      // second - count of non-null pdf groups in the table
      int g2 = 0;
      // Second check that row cell counts still sum to the group count, confirming detection did
      // not alter contentgroups.
      foreach (List<Utils.CellDimensions> row in contentgroups) g2 += row.Count;

      if (g2 != this.groupedpageobjects.Count)
        throw new Exception(String.Format("#2 check: Objects in tables ({0}) not matching total groups ({1})",
                                         g2, this.groupedpageobjects.Count));


      // ======== TABLE HEADERS DETECTION END ============
      // ======== PREPARING TABLE ARRAY ==================
      // idea here was always the same - existing cells contain indexes
      // of vs group they contain at the rendering objects array
      //===================================================
      // at the moment we have list where cell contains
      // rendering object or not - total # of rendering obj is equal to groupspagesobject count
      // we use rendering objects to build table cells
      nrcolumns = tableHeaderColumns.Count; // we are restricted to number of columns in table headers
      // With formatting preserved, the table is as wide as the header columns; otherwise it is as
      // wide as the widest content row.
      if (PreserveFormattingOnTextExtraction)
        table_nrcolumns = nrcolumns;
      else
        foreach (List<Utils.CellDimensions> row in contentgroups)
          if (row.Count > table_nrcolumns)
            table_nrcolumns = row.Count;


      // Every cell starts with group index -1, meaning empty.
      TableArray = new List<List<TableCell>>(table_nrrows);
      for (int rw = 0; rw < table_nrrows; rw++)
      {
        List<TableCell> newrow = new List<TableCell>(table_nrcolumns);
        for (int cl = 0; cl < table_nrcolumns; cl++)
          newrow.Add(new TableCell(-1, this));

        TableArray.Add(newrow);
      }

      for (int rw = 0; rw < table_nrrows; rw++)
      {
        int row_offset = 0;
        int og = contentgroups[rw].Count;
        int og2 = 0;
        for (int cl = 0; cl < table_nrcolumns; cl++)
        {
          // The lookup advances row_offset as it consumes this row's groups. The loop stops once
          // the offset passes the row's last group.
          int gidx = getPDFSnapshotGroupIndexForCell(rw, cl, groupcounter, ref row_offset);

          TableArray[rw][cl].GroupIndex = gidx;
          if (gidx > -1)
            og2++;
          if (row_offset > og - 1)
            break;
        }

        // this means that something wrong happened and most left cell was not found
        if (og2 < og)
        {
          // If fewer groups were placed than the row holds, the missing count of columns is
          // appended to every row to keep the table rectangular. The leftover groups go into the
          // new columns starting at the old width.
          int tnc = og - og2;
          foreach (List<TableCell> rowTblCells in TableArray)
            for (int tl = 0; tl < tnc; tl++)
              rowTblCells.Add(new TableCell(-1, this));

          int j = table_nrcolumns;
          for (int i = og2; i < og; i++)
          {
            int idx = getPDFSnapshotGroupIndexForCell(rw, table_nrcolumns, groupcounter, ref row_offset);
            if (idx != -1)
            {
              TableArray[rw][j++].GroupIndex = idx;
              og2++;
            }
          }
        }

        groupcounter += og2;
      }

      // Final check that every group received exactly one table cell.
      if (groupcounter != this.groupedpageobjects.Count)
        throw new Exception(String.Format("Number of scanned cells for table ({0}) not matching total groups ({1})",
                                         groupcounter,
                                         this.groupedpageobjects.Count));


      // trim is always needed
      TableArrayTrim();

      // Row merging is skipped when noMergingRows is set or LineGroupingMode is None.
      if (!noMergingRows && this.LineGroupingMode != LineGroupingMode.None)
        TableArrayMergeRows();

      contentgroups.Clear();

      // True only when at least one header column was found, even though TableArray has been
      // rebuilt either way.
      return tableHeaderColumns.Count > 0;
    }

    internal int TableArrayRowCount
    {
      get
      {
        return TableArray.Count;
      }
    }
    internal int GetTableArrayColumnCountInRow(int row)
    {
      return TableArray[row].Count;
    }

    internal bool CanMergeRows(int RowIndex, int nextRowIndex)
    {
      throw new Utils.PDFException("This function works with PDFEXTRACTOR define only");
    }

    internal bool CanMergeRowsInGivenColumns(int rowIndex, int nextRowIndex, int startColumnIndex, int endColumnIndex, int nextStartColumnIndex, int nextEndColumnIndex)
    {
      throw new Utils.PDFException("this function should be used with PDFEXTRACTOR define only");
    }

    /// <summary>
    /// Prefers the right neighbour, then the left neighbour, then the first cell in the row with a
    /// group. Returns null when the row has none.
    /// </summary>
    private Rendering.PDFRenderingSnapshotGroup GetPDFGroupNearestInTheSameRowForCellInTable(int rowIndex, int columnIndex)
    {
      Rendering.PDFRenderingSnapshotGroup result = null;
      if (columnIndex < TableArray[rowIndex].Count - 1)
      {
        result = GetPDFGroupForCellInTable(rowIndex, columnIndex + 1);
      }
      if (result == null && columnIndex > 0)
      {
        result = GetPDFGroupForCellInTable(rowIndex, columnIndex - 1);
      }
      if (result == null)
      {
        for (int i = 0; i < TableArray[rowIndex].Count; i++)
        {
          result = GetPDFGroupForCellInTable(rowIndex, i);
          if (result != null)
          {
            break;
          }
        }
      }
      return result;
    }

    internal bool CanMergeWholeRows(int RowIndex, int nextRowIndex)
    {
      throw new Utils.PDFException("This function should be used with PDFEXTRACTOR define only");
    }

    /// <summary>
    /// Drops values left of boundingx0 and any value CompareWithTolerance, with tolerance 5,
    /// reports equal to one already kept. With boundingx0 10, a boundary at 3 is dropped. Kept
    /// values stay in input order.
    /// </summary>
    private List<double> RemoveDuplicatesFromListOfDoubles(List<double> listOfDoubles)
    {
      List<double> result = new List<double>();
      double cutoff = this.boundingx0;
      for (int i = 0; i < listOfDoubles.Count; i++)
      {
        double value = listOfDoubles[i];
        if (value < cutoff)
          continue;
        if (result.Exists(x => Utils.PDFUtils.CompareWithTolerance(value, x, 5) == Utils.ComparisionWithToleranceResult.X1EqualToX2))
          continue;
        result.Add(value);

      }
      return result;
    }
    public System.Drawing.RectangleF BoundingRectangleTableContent
    {
      get
      {
        return this.BoundingRectangleTableContentAsCellDimensions.AsRectangle;

      }
    }
    public System.Drawing.RectangleF BoundingRectangleTextOnlyContent
    {
      get
      {
        return BoundingRectangleFromArrayOfSnapshots(normalizedpageobjects);
      }
    }
    public System.Drawing.RectangleF BoundingRectangleImagesAndVectorsOnlyContent
    {
      get
      {
        return BoundingRectangleFromArrayOfSnapshots(normalizedimageobjects);
      }

    }
    /// <summary>
    /// Unions the cell dimensions of all snapshots that have them. For a null list, or when no
    /// snapshot yields dimensions, the extremes stay at their MaxValue and MinValue seeds.
    /// </summary>
    private System.Drawing.RectangleF BoundingRectangleFromArrayOfSnapshots(List<Rendering.PDFRenderingSnapshot> arrayObjects)
    {
      double leftX = double.MaxValue;
      double topY = double.MaxValue;
      double rightX = double.MinValue;
      double bottomY = double.MinValue;
      if (arrayObjects != null)
      {
        foreach (Rendering.PDFRenderingSnapshot obj in arrayObjects)
        {
          Utils.CellDimensions d = this.getCellDimensionsForSnapshot(obj, false);
          if (d != null)
          {
            if (d.Left < leftX)
              leftX = d.Left;
            if (d.Right > rightX)
              rightX = d.Right;
            if (d.Top < topY)
              topY = d.Top;
            if (d.Bottom > bottomY)
              bottomY = d.Bottom;
          }
        }
      }
      Utils.CellDimensions retDims = new Utils.CellDimensions(leftX, topY, rightX, bottomY);
      return retDims.AsRectangle;
    }
  }
}
