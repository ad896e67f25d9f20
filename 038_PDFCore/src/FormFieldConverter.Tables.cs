/*
 * Turns laid-out text boxes into rows and columns and rebuilds page text from them. Rows is a list
 * of TextRow cells whose LineIndex points into Lines, with -1 marking an empty cell. Merged lines
 * form chains through CellRenderState.Index, which ResolveLink follows to the chain's end.
 * ComputeBoundaries and SplitByBoxes derive column edges from boxes, using Annotation.Tag as a
 * per-call "already consumed" flag. UnifyRows then folds rows together according to Mode.
 * AppendWord and the render methods fill TextBuffer and hand it to CreateResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

partial class FormFieldConverter : IDisposable
{
  /// <summary>
  /// Returns the line of the cell just right of column b in row a, else the one just left of it,
  /// else the first non-empty cell anywhere in the row; null if the whole row is empty.
  /// </summary>
  CellRenderState FindNeighbour(int a, int b)
  {
    CellRenderState c = null;
    TextRow d = Rows[a];
    // Only look right when b+1 is still inside the row.
    if(b < d.Count - 1)
    {
      c = GetItemAt(a, b + 1);
    }
    if(c == null && b > 0)
    {
      c = GetItemAt(a, b - 1);
    }
    // Both direct neighbours are empty or absent, so fall back to a left-to-right scan of the row.
    if(c == null)
    {
      for(int h = 0; h < d.Count; ++h)
      {
        c = GetItemAt(a, h);
        if(c != null)
          break;
      }
    }
    return c;
  }
  /// <summary>
  /// Throws LayoutException for any arguments.
  /// </summary>
  internal bool CheckExtractorMode(int a, int b)
  {
    throw new LayoutException("This function should be used with PDFEXTRACTOR define only");
  }
  /// <summary>
  /// Keeps the values that are not below BoxLeft and that DoubleBox.IsNear does not match against a
  /// value already kept, in first-seen order, so a cluster of close values is represented by its
  /// first member.
  /// </summary>
  List<double> DistinctValues(List<double> a)
  {
    List<double> b = new List<double>();
    double c = BoxLeft;
    for(int f = 0; f < a.Count; ++f)
    {
      DoubleBox d = new DoubleBox();
      d.Value = a[f];
      double g = d.Value;
      double h = c;
      // Written as a negated less-than, so a value equal to BoxLeft is kept.
      if(!(g < h))
      {
        if(!b.Exists(new Predicate<double>(d.IsNear)))
        {
          b.Add(d.Value);
        }
      }
    }
    return b;
  }
  public RectangleF FrameBounds
  {
    get
    {
      return Frame.Rectangle;
    }
  }
  public RectangleF LeftBounds
  {
    get
    {
      return GetBoundsOf(LeftWords);
    }
  }
  public RectangleF RightBounds
  {
    get
    {
      return GetBoundsOf(RightWords);
    }
  }
  /// <summary>
  /// Unions the boxes of the given runs. Runs with no box are skipped. With a null list or no
  /// boxes, the MaxValue/MinValue starting values pass through unchanged, giving an inverted
  /// rectangle rather than an empty one.
  /// </summary>
  RectangleF GetBoundsOf(List<TextRun> a)
  {
    double b = double.MaxValue;
    double c = double.MaxValue;
    double e = double.MinValue;
    double f = double.MinValue;
    if(a != null)
    {
      foreach(TextRun g in a)
      {
        Annotation h = GetRunBox(g, false);
        if(h != null)
        {
          if(h.Left < b)
            b = h.Left;
          if(h.Right > e)
            e = h.Right;
          if(h.Bottom < c)
            c = h.Bottom;
          if(h.Top > f)
            f = h.Top;
        }
      }
    }
    // Annotation takes left, bottom, right, top in that order.
    Annotation i = new Annotation(b, c, e, f);
    return i.Rectangle;
  }
  /// <summary>
  /// Derives column edge positions from rows of boxes (a). Row c seeds the columns, or c &lt; 0
  /// starts from the first box in start order. Each seed box widens as it absorbs overlapping
  /// untagged boxes from other rows, and one or two edges per seed are appended to the result
  /// according to EdgeMode. When b is true, leftover untagged boxes become further seeds until
  /// every box is consumed.
  /// </summary>
  double[] ComputeBoundaries(List<List<Annotation>> a, bool b, int c)
  {
    List<double> d = new List<double>();
    int i = 0;
    ScanDirection g = ScanDirection.All;
    // With Reflow, only the half of the page away from the seed row is scanned. Rows on the other
    // side are tagged up front and counted in i so they are never absorbed and the termination
    // count stays correct.
    if(Reflow && c >= 0)
    {
      // The seed row's first box lies below the page's vertical midpoint, so the rows after c are
      // scanned forward.
      if(a[c][0].Bottom < BoxBottom + PageHeight / 2d)
      {
        g = ScanDirection.Forward;
        for(int s = c; s >= 0; --s)
        {
          List<Annotation> t = a[s];
          foreach(Annotation x in t)
            x.Tag = true;
          i += t.Count;
        }
      }
      else
      {
        g = ScanDirection.Backward;
        for(int y = c; y < a.Count; ++y)
        {
          List<Annotation> u = a[y];
          foreach(Annotation v in u)
            v.Tag = true;
          i += u.Count;
        }
      }
    }
    List<Annotation> w = new List<Annotation>();
    foreach(List<Annotation> z in a)
      foreach(Annotation aa in z)
        w.Add(aa);
    // All boxes, flattened and sorted by start, form the pool from which extra seeds are taken in
    // order.
    w.Sort(new BoxComparerByStart());
    int j = w.Count;
    List<Annotation> l = null;
    // Without a seed row there is nothing to tile, so extra seeding is forced on; w must be
    // non-empty here.
    if(c < 0)
    {
      l = new List<Annotation>();
      Annotation ab = w[0];
      ab.Tag = true;
      l.Add(ab);
      i++;
      b = true;
    }
    else
    {
      // l is row c itself, so seeds appended later in the loop are also added to that row of the
      // caller's list.
      l = a[c];
    }
    int e = 0;
    int o = 0;
    while(true)
    {
      int p = l.Count;
      for(int q = o; q < p; ++q)
      {
        Annotation r = l[q];
        // In single-pass mode the seed row is stretched to tile the whole line. The first box
        // starts at 0, each middle box ends one unit before the next box's Left, and the last box
        // ends at MaxValue.
        if(!b)
        {
          if(q == 0)
          {
            r.Left = 0;
          }
          else if(q < p - 1)
          {
            Annotation ac = l[q + 1];
            r.Right = ac.Left - 1;
          }
          else
          {
            r.Right = double.MaxValue;
          }
        }
        int ad = 0;
        int ae = a.Count;
        int at = 1;
        if(g == ScanDirection.Forward)
        {
          ad = c;
          at = 1;
        }
        else if(g == ScanDirection.Backward)
        {
          ad = c;
          at = -1;
          ae = -1;
        }
        // In Backward mode the loop runs from c down to row 0 inclusive; in
        // All mode every row except the seed row is scanned.
        for(int au = ad; au != ae; au += at)
        {
          if((c < 0) || (c != au))
          {
            List<Annotation> av = a[au];
            for(int aw = 0; aw < av.Count; ++aw)
            {
              Annotation ax = av[aw];
              // An untagged box has Tag null or false; tagged boxes have already been absorbed or
              // reserved.
              if((ax.Tag == null) || !((bool)ax.Tag))
              {
                double ay = PdfUtil.OverlapPercent(ax, r);
                double az = PdfUtil.OverlapPercent(r, ax);
                // Overlap is tested both ways, so a small box mostly covered by a wide seed
                // counts, and so does the reverse.
                if(ay > MinCharOverlap || az > MinCharOverlap)
                {
                  // Edges move only halfway toward the absorbed box. For example, r.Left 100 and
                  // ax.Left 90 give 95, so a single outlier cannot drag a column far.
                  if(PdfUtil.CompareWithTolerance(ax.Left, r.Left, Tolerance * .01d) == CompareResult.Less)
                  {
                    r.Left = (r.Left + ax.Left) / 2;
                  }
                  if(PdfUtil.CompareWithTolerance(ax.Right, r.Right, Tolerance * .01d) == CompareResult.Greater)
                  {
                    r.Right = (r.Right + ax.Right) / 2;
                  }
                  ax.Tag = true;
                  ++i;
                }
              }
            }
          }
        }
        // The first seed always contributes its Left, plus its Right in Right or Middle mode. For
        // example, in Middle mode with seeds [10,40] and [50,90], d becomes [10,40], then the 40
        // is replaced by (40+50)/2 = 45 and 90 is appended, giving [10,45,90].
        if(d.Count == 0)
        {
          d.Add(r.Left);
          if((EdgeMode == EdgeMode.Right) || (EdgeMode == EdgeMode.Middle))
            d.Add(r.Right);
        }
        else
        {
          switch(EdgeMode)
          {
          case EdgeMode.Left:
            d.Add(r.Left);
            break;
          case EdgeMode.Right:
            d.Add(r.Right);
            break;
          case EdgeMode.Middle:
            d[d.Count - 1] = (d[d.Count - 1] + r.Left) / 2;
            d.Add(r.Right);
            break;
          }
        }
      }
      // Stop after one pass when no extra seeds are allowed, or once every box has been absorbed.
      // Otherwise the next untagged box in start order becomes a new seed, and the pass resumes at
      // o, which is set to the new seed's index, so earlier seeds are not reprocessed.
      if(!b || i >= j)
        break;
      Annotation bb = null;
      foreach(Annotation bc in w)
        if((bc.Tag == null) || !((bool)bc.Tag))
        {
          bb = bc;
          break;
        }
      if(bb == null)
        break;
      // Resume the for loop at the new seed's position so earlier seeds are not widened or emitted
      // twice.
      o = l.Count;
      bb.Tag = true;
      ++i;
      l.Add(bb);
      ++e;
      // e counts extra seeds, and this cap bounds the while loop.
      if(e >= 999999999)
        break;
    }
    return d.ToArray();
  }
  /// <summary>
  /// Counts runs of boxes whose Left differs from the current run's Left under
  /// CompareWithTolerance. Because c starts at 0, a leading box whose Left compares equal to 0 does
  /// not open a group. For example, lefts 10, 10, 50 give 2.
  /// </summary>
  int CountGroups(List<Annotation> a)
  {
    int b = 0;
    double c = 0;
    for(int d = 0; d < a.Count; ++d)
    {
      double e = a[d].Left;
      if(CompareResult.Equal != PdfUtil.CompareWithTolerance(e, c, Tolerance * .01d))
      {
        ++b;
        c = e;
      }
    }
    return b;
  }
  /// <summary>
  /// Splits the boxes of one line (a) at the Segments edges, using b as the line's reference start.
  /// The result is a left-to-right list of boxes that tile the line with one-unit gaps. a is
  /// returned unchanged for NoColumns or PlainText, when there are no segments or no boxes, or when
  /// no column span survives filtering.
  /// </summary>
  List<Annotation> SplitByBoxes(List<Annotation> a, Annotation b)
  {
    if(Options == LayoutOptions.NoColumns)
      return a;
    if(Options == LayoutOptions.PlainText)
      return a;
    if(Segments != null && Segments.Count > 0 && a.Count > 0)
    {
      Annotation aa = PdfUtil.GetUnion(a);
      // ab is a full-page-width strip spanning the vertical extent of the line's boxes, so
      // segments are tested against the whole row.
      Annotation ab = new Annotation(BoxLeft, aa.Bottom, BoxLeft + PageWidth, aa.Top);
      List<Annotation> ad = new List<Annotation>();
      double ae = ab.Left;
      double minWidth = GetMinColumnWidth();
      foreach(Annotation ah in Segments)
      {
        // A segment cuts the strip only if it covers more than 60% of it vertically. The span
        // between the previous edge ae and the segment's Left becomes a candidate column, with
        // Min/Max ordering the two ends.
        if(ab.IntersectsWith(ah) && PdfUtil.VerticalOverlapPercent(ab, ah) > 60)
        {
          Annotation at = new Annotation(System.Math.Min(ae, ah.Left), ab.Bottom, System.Math.Max(ae, ah.Left), ab.Top);
          ae = ah.Left;
          if(!(at.Width < minWidth))
          {
            ad.Add(at);
          }
        }
      }
      // The remainder from the last cut to the strip's right edge is added only when at least one
      // cut was made.
      if(ad.Count > 0 && ae < ab.Right)
      {
        Annotation ax = new Annotation(ae, ab.Bottom, ab.Right, ab.Top);
        if(ax.Width > minWidth)
        {
          ad.Add(ax);
        }
      }
      ad.Sort();
      // After sorting, each column is made to end where the next begins, never before its own
      // Left. This removes overlaps between neighbours.
      for(int ay = 0; ay < ad.Count - 1; ++ay)
      {
        ad[ay].Right = System.Math.Max(ad[ay].Left, ad[ay + 1].Left);
      }
      {
        int az = 0;
        // The last column is never tested here. A column is dropped when it is too narrow or lies
        // inside its right neighbour, and the index stays put so the new neighbour is checked.
        while(az < ad.Count - 1)
        {
          if(ad[az].Width < minWidth || ad[az].IsInside(ad[az + 1]))
          {
            ad.RemoveAt(az);
          }
          else
          {
            ++az;
          }
        }
      }
      // bb is where the first column effectively ends: its own Right, or the next column's Left
      // when there is one.
      if(ad.Count > 0)
      {
        double bb = ad[0].Right;
        if(ad.Count > 1)
        {
          bb = ad[1].Left;
        }
        // If that end is not to the right of b.Left, the first column lies entirely before the
        // line's start and is discarded. The next column may then be pulled left to start exactly
        // at b.Left.
        if(CompareResult.Greater != PdfUtil.CompareRelative(bb, b.Left, Tolerance))
        {
          ad[0] = null;
          ad.RemoveAt(0);
          if(ad.Count > 0 && ad[0].Left < b.Left && (ad.Count == 1 || ad[1].Right > b.Left) && b.Left < ad[0].Right)
          {
            ad[0].Left = b.Left;
          }
        }
        else if(ad[0].Left < b.Left)
        {
          // When b.Left falls inside the first column, the column is trimmed to start at b.Left.
          if((ad.Count == 1) || (ad[1].Right > b.Left))
          {
            if(ad[0].Right > b.Left)
            {
              ad[0].Left = b.Left;
            }
          }
        }
        if(ad.Count > 0)
        {
          if(ad[0].Width < minWidth)
          {
            ad[0] = null;
            ad.RemoveAt(0);
          }
        }
        if(ad.Count > 0)
        {
          // A last column that begins at or past the right edge of the boxes' union covers no
          // text. It is removed and its Right is handed to the previous column.
          Annotation bc = ad[ad.Count - 1];
          double bd = bc.Left;
          if(CompareResult.Less != PdfUtil.CompareRelative(bd, aa.Right, Tolerance))
          {
            double be = bc.Right;
            ad.RemoveAt(ad.Count - 1);
            if(ad.Count > 0)
            {
              ad[ad.Count - 1].Right = be;
            }
          }
        }
      }
      {
        int bf = 0;
        while(bf < ad.Count - 1)
        {
          // Gaps wider than 1.1 are closed down to one unit. For example, Right 100 with next Left
          // 105 becomes 104.
          if(ad[bf + 1].Left - 1.1 > ad[bf].Right)
          {
            ad[bf].Right = ad[bf + 1].Left - 1;
          }
          ++bf;
        }
      }
      if(ad.Count == 0)
        return a;
      // Tags are reset to false on both lists because the loops below unbox Tag with a bool cast,
      // which would throw on a null Tag.
      foreach(Annotation bg in ad)
      {
        bg.Tag = false;
      }
      foreach(Annotation bh in a)
      {
        bh.Tag = false;
      }
      // Each column claims at most one untagged box that overlaps it, then stops looking.
      List<Annotation> bi = new List<Annotation>();
      foreach(Annotation bk in ad)
      {
        if(!((bool)bk.Tag))
        {
          for(int bl = 0; bl < a.Count; ++bl)
          {
            Annotation bm = a[bl];
            if(!((bool)bm.Tag))
            {
              Annotation bn = bl < a.Count - 1 ? a[bl + 1] : null;
              if(PdfUtil.OverlapPercent(bk, bm) > 0)
              {
                // If the column starts at or before the box, and the next box begins to the right
                // of the column's Left, the column and box are unioned. The union is clipped so it
                // does not run into the next box.
                if(PdfUtil.CompareWithTolerance(bk.Left, bm.Left, Tolerance * .01d) != CompareResult.Greater)
                {
                  if(bn == null || bn.Left > bk.Left)
                  {
                    Annotation bo = bk.Union(bm);
                    bk.Tag = true;
                    bm.Tag = true;
                    if(bn != null && bn.Left < bo.Right)
                    {
                      bo.Right = bn.Left;
                    }
                    bi.Add(bo);
                    break;
                  }
                }
                // If the box starts left of the column, the box is cut at the column's Left and
                // both pieces are emitted.
                if(bm.Left < bk.Left)
                {
                  Annotation bp = bm.Clone();
                  bp.Right = bk.Left;
                  bi.Add(bp);
                  bi.Add(bk.Clone());
                  bk.Tag = true;
                  bm.Tag = true;
                  break;
                }
                else if(bm.Right >= bk.Left)
                {
                  // Otherwise only the part of the column before the box is emitted, and only if
                  // it is wider than minWidth.
                  Annotation bq = bk.Clone();
                  bq.Right = bm.Left;
                  if(bq.Width > minWidth)
                  {
                    bi.Add(bq);
                    bk.Tag = true;
                    break;
                  }
                }
              }
            }
          }
        }
      }
      // Columns and boxes that were never paired pass through as clones, so nothing from either
      // list is lost.
      foreach(Annotation br in ad)
      {
        if(!((bool)br.Tag))
        {
          bi.Add(br.Clone());
        }
      }
      foreach(Annotation bs in a)
      {
        if(!((bool)bs.Tag))
        {
          bi.Add(bs.Clone());
        }
      }
      // After sorting by end and merging overlaps, each item is made to end one unit before the
      // next one's Left, so the output tiles the line.
      bi.Sort(new BoxComparerByEnd());
      bi = MergeOverlaps(bi);
      {
        int bu = 0;
        while(bu < bi.Count - 1)
        {
          bi[bu].Right = bi[bu + 1].Left - 1;
          ++bu;
        }
      }
      return bi;
    }
    return a;
  }
  /// <summary>
  /// Collapses neighbours in a sorted list in place. A box inside its successor is dropped. An
  /// overlapping pair is replaced by its union in the successor's slot, and the same index is
  /// rechecked, so a run of overlapping boxes folds into one.
  /// </summary>
  List<Annotation> MergeOverlaps(List<Annotation> a)
  {
    int b = 0;
    while(b < a.Count - 1)
    {
      if(a[b].IsInside(a[b + 1]))
      {
        a.RemoveAt(b);
        continue;
      }
      else if(a[b].Overlaps(a[b + 1]))
      {
        Annotation c = a[b];
        Annotation d = a[b + 1];
        d = d.Union(c);
        a[b + 1] = d;
        a.RemoveAt(b);
        continue;
      }
      ++b;
    }
    return a;
  }
  /// <summary>
  /// Merges adjacent rows whose cells continue each other, with a strategy chosen by Mode. A filled
  /// lower cell either moves up into an empty upper cell, or is appended to the end of the upper
  /// cell's line chain and cleared. Rows left with no filled cell are removed.
  /// </summary>
  void UnifyRows()
  {
    if(Rows.Count == 1)
      return;
    // Merged mode repeats whole passes until a pass changes nothing.
    if(Mode == LayoutMode.Merged)
    {
      for(int a = 0; a < int.MaxValue; ++a)
      {
        int b = Rows.Count;
        int c = 0;
        int next = 0;
        List<bool> d = new List<bool>();
        // Merge flags are computed for every adjacent pair before the pass changes anything, then
        // consumed in order through next.
        for(int e = 0; e < b - 1; ++e)
        {
          bool f = CanMergeRows(e, e + 1);
          d.Add(f);
        }
        if(d.Count == 0)
          return;
        bool g = false;
        // c is the current upper row. It advances only when the lower row survives, so after a
        // removal the same upper row is compared with the row that slid up.
        for(int h = 0; h < b - 1; ++h)
        {
          int i = c + 1;
          bool j = d[next++];
          bool k = false;
          if(j)
          {
            TextRow l = Rows[c];
            TextRow m = Rows[i];
            bool n = false;
            for(int o = 0; o < l.Count; ++o)
            {
              int p = l[o].LineIndex;
              int q = m[o].LineIndex;
              // Rows are walked by the upper row's column positions, and the lower row is indexed
              // the same way.
              if(p == -1)
              {
                if(q != -1)
                {
                  l[o].LineIndex = m[o].LineIndex;
                  m[o].LineIndex = -1;
                  n = true;
                  g = true;
                }
              }
              else if(-1 != q)
              {
                CellRenderState r = Lines[p];
                if(r.Index > -1)
                  r = ResolveLink(r);
                r.Index = q;
                m[o].LineIndex = -1;
                n = true;
              }
            }
            if(n)
            {
              g = true;
              Rows[c] = l;
              Rows[i] = m;
              k = true;
              foreach(RowCell s in m)
              {
                if(s.LineIndex > -1)
                {
                  k = false;
                  break;
                }
              }
              // The lower row gave up every line, so it is removed and b shrinks to match.
              if(k)
              {
                Rows.RemoveAt(i);
                --b;
              }
            }
          }
          if(!k)
            ++c;
        }
        if(!g)
          return;
      }
      return;
    }
    // Columns mode works column by column, using ColumnGutters.Count as the number of columns, and
    // repeats passes until nothing moves.
    if(Mode == LayoutMode.Columns)
    {
      for(int t = 0; t < int.MaxValue; ++t)
      {
        bool u = false;
        for(int v = ColumnGutters.Count, w = 0; w < v; ++w)
        {
          int x = RowCount;
          List<bool> y = new List<bool>();
          List<bool> z = new List<bool>();
          for(int aa = 0; aa < x - 1; ++aa)
          {
            bool ab = CanMergeCells(aa, aa + 1, w, w, w, w);
            y.Add(ab);
            ab = CheckExtractorMode(aa, aa + 1);
            z.Add(ab);
          }
          for(int ac = 0; ac < x - 1; ++ac)
          {
            bool ad = false;
            TextRow ae = Rows[ac];
            TextRow af = Rows[ac + 1];
            int ag = ae[w].LineIndex;
            int ah = af[w].LineIndex;
            // Two empty cells have nothing to merge. An empty upper cell may take the lower line
            // when the z flag allows it.
            if(ag == -1)
            {
              if(ah == -1)
              {
                continue;
              }
              else if(z[ac])
              {
                ae[w].LineIndex = af[w].LineIndex;
                af[w].LineIndex = -1;
                ad = true;
              }
            }
            // The y flag from CanMergeCells moves the line up into an empty cell, or links it onto
            // the upper line's chain.
            if(!ad && y[ac])
            {
              if(ag == -1)
              {
                ae[w].LineIndex = af[w].LineIndex;
                af[w].LineIndex = -1;
                ad = true;
              }
              else
              {
                CellRenderState ai = Lines[ag];
                if(ai.Index > -1)
                  ai = ResolveLink(ai);
                ai.Index = ah;
                af[w].LineIndex = -1;
                ad = true;
              }
            }
            if(ad)
            {
              Rows[ac] = ae;
              Rows[ac + 1] = af;
              u = true;
            }
          }
        }
        if(u)
        {
          // Emptied rows are removed back to front so removals do not shift rows still to be
          // visited.
          for(int aj = RowCount - 1; aj >= 0; --aj)
          {
            TextRow ak = Rows[aj];
            bool al = true;
            foreach(RowCell am in ak)
            {
              if(am.LineIndex > -1)
              {
                al = false;
                break;
              }
            }
            if(al)
            {
              Rows.RemoveAt(aj);
            }
          }
        }
        if(!u)
          break;
      }
    }
    else if(Mode == LayoutMode.Table)
    {
      // Table mode makes a single pass. aq holds the first row of the current run of merged rows,
      // and all lines of a run are chained from that anchor row.
      List<bool> an = new List<bool>();
      for(int ao = 0; ao < Rows.Count - 1; ++ao)
      {
        bool ap = CanMergeRows(ao, ao + 1);
        an.Add(ap);
      }
      if(an.Count == 0)
        return;
      int aq = -1;
      for(int ar = 0; ar < Rows.Count - 1; ++ar)
      {
        if(an[ar])
        {
          TextRow at = (aq != -1) ? Rows[aq] : Rows[ar];
          TextRow au = Rows[ar];
          TextRow av = Rows[ar + 1];
          List<int> aw = GetFilledColumns(au);
          List<int> ax = GetFilledColumns(av);
          // The lower row must have fewer filled columns than the upper one, or at most as many
          // when the upper row was itself merged in. Every column the lower row fills must also be
          // filled in the upper row. For example, upper {0,1,2} and lower {1,2} qualify.
          bool ay = au.IsMerged ? (aw.Count >= ax.Count) : (aw.Count > ax.Count);
          if(ay)
          {
            foreach(int az in ax)
            {
              if(au[az].LineIndex == -1)
              {
                ay = false;
                break;
              }
            }
          }
          if(ay)
          {
            // A wide unmerged row (six or more filled columns) does not absorb a row missing only
            // one or two of its columns.
            if(!au.IsMerged && aw.Count >= 6 && aw.Count - ax.Count <= 2)
              ay = false;
          }
          if(ay)
          {
            // With StrictFontMatch, each shared column must use the same font name on both rows.
            if(StrictFontMatch)
            {
              for(int ba = 0; ba < ax.Count; ++ba)
              {
                int bb = ax[ba];
                int bc = au[bb].LineIndex;
                int bd = av[bb].LineIndex;
                CellRenderState be = Lines[bc];
                CellRenderState bf = Lines[bd];
                if(be.Context.Font.Name != bf.Context.Font.Name)
                {
                  ay = false;
                  break;
                }
              }
            }
          }
          if(ay)
          {
            if(aq == -1)
            {
              aq = ar;
            }
            for(int bg = 0; bg < ax.Count; ++bg)
            {
              int bh = ax[bg];
              // Lines are chained from the anchor row's cell, not the immediate upper row's, so a
              // run of merged rows all extends one chain per column.
              int bi = at[bh].LineIndex;
              int bk = av[bh].LineIndex;
              CellRenderState bl = Lines[bi];
              if(bl.Index > -1)
                bl = ResolveLink(bl);
              bl.Index = bk;
            }
            // Merged rows keep their cells and are dropped in the removal loop below.
            av.IsMerged = true;
          }
          else
          {
            aq = -1;
          }
        }
        else
        {
          aq = -1;
        }
      }
      for(int bm = Rows.Count - 1; bm >= 0; --bm)
      {
        if(Rows[bm].IsMerged)
        {
          Rows.RemoveAt(bm);
        }
      }
    }
  }
  /// <summary>
  /// Follows Index links until one is -1 or less and returns that last state. It returns a itself
  /// when a.Index is already -1.
  /// </summary>
  CellRenderState ResolveLink(CellRenderState a)
  {
    while(a.Index > -1)
    {
      CellRenderState b = Lines[a.Index];
      a = b;
    }
    return a;
  }
  /// <summary>
  /// Clears and removes empty rows from the front of Rows. It stops as soon as an examined row has
  /// a cell with a line index, and rows after that are untouched.
  /// </summary>
  void RemoveEmptyRows()
  {
    int a = 0;
    while(a < Rows.Count)
    {
      bool b = true;
      foreach(RowCell d in Rows[a])
      {
        if(d.LineIndex > -1)
        {
          b = false;
          break;
        }
      }
      if(!b)
        break;
      Rows[a].Clear();
      Rows.RemoveAt(a);
      ++a;
    }
  }
  /// <summary>
  /// Counts groups of consecutive ordered lines whose contexts differ per IsNewColumn. The first
  /// line starts group 0 and each change adds one, then the final increment turns the last index
  /// into a count. For example, A,A,B gives 2; no lines gives -1.
  /// </summary>
  int CountColumns()
  {
    int a = -1;
    CellRenderState b = null;
    List<CellRenderState> e = GetOrderedLines(ReverseOrder);
    int f = 0;
    for(int g = 0; g < e.Count; ++g)
    {
      CellRenderState h = e[g];
      if(IsNewColumn(a, h, b))
      {
        ++a;
        f = 1;
      }
      else
        ++f;
      b = h;
    }
    if(f > 0)
      ++a;
    return a;
  }
  /// <summary>
  /// Counts the ordered lines belonging to group number a (0-based). It returns 0 when that group
  /// does not exist, and iteration stops once a later group has begun. For example, groups
  /// A,A,B,B,B with a = 1 give 3.
  /// </summary>
  int CountDistinctAt(int a)
  {
    int b = -1;
    int c = 0;
    CellRenderState d = null;
    foreach(CellRenderState e in GetOrderedLines(ReverseOrder))
    {
      if(b > a + 1)
        break;
      if(IsNewColumn(b, e, d))
      {
        ++b;
        if(a == b)
          ++c;
      }
      else
      {
        if(a == b)
        {
          ++c;
        }
      }
      d = e;
    }
    return c;
  }
  /// <summary>
  /// The first line always starts a group; after that, a group starts wherever IsSameGroup reports
  /// a different context.
  /// </summary>
  bool IsNewColumn(int a, CellRenderState b, CellRenderState c)
  {
    if(c == null)
      return true;
    return !b.Context.IsSameGroup(c.Context);
  }
  /// <summary>
  /// Returns the ordered line at position a+b, or null when that index is past the end.
  /// </summary>
  CellRenderState GetChainAt(int a, int b)
  {
    List<CellRenderState> c = GetOrderedLines(ReverseOrder);
    int d = b + a;
    if(d >= c.Count)
      return null;
    return c[d];
  }
  /// <summary>
  /// Returns null when a is past the last row, b is past the end of row a, or the cell is empty.
  /// Otherwise it returns FindFirstVisibleRun for the cell's line index; the loops return on their
  /// first iteration.
  /// </summary>
  public CellRenderState GetItemAt(int a, int b)
  {
    for(int c = a; c <= Rows.Count - 1; ++c)
    {
      for(int d = b; d <= Rows[a].Count - 1; ++d)
      {
        int f = GetLinkAt(a, b);
        if(f == -1)
          return null;
        return FindFirstVisibleRun(f);
      }
    }
    return null;
  }
  int GetLinkAt(int a, int b)
  {
    return Rows[a][b].LineIndex;
  }
  internal string Text
  {
    get
    {
      return RawText.ToString();
    }
  }
  public PageResult BuildResult()
  {
    return CreateResult(true);
  }
  public PageResult BuildResultFromText(string a)
  {
    return RenderText(a, true, false);
  }
  /// <summary>
  /// Appends word a to TextBuffer and records a TextRun2 with its source indices and buffer offset.
  /// A trailing hyphen before the last break is removed, joining the word to the previous one.
  /// Otherwise a space is inserted when e is true, d &gt; 0 and the buffer does not already end in
  /// a space; a newline is inserted whenever e is false.
  /// </summary>
  void AppendWord(string a, int b, int c, int d, bool e)
  {
    TextRun2 f = new TextRun2();
    f.StartIndex = b;
    f.EndIndex = c;
    f.Length = a.Length;
    bool j = false;
    // Only a new line (e false) can rejoin a hyphenated word. The buffer is cut just before the
    // hyphen, so the break and the hyphen both disappear.
    if(!e && TextBuffer.Length > 0)
    {
      int k = PdfUtil.FindLastBreak(TextBuffer);
      if(k > -1 && TextBuffer.Length > 2 && PdfUtil.IsHyphen(TextBuffer[k - 1], FontResourceName))
      {
        TextBuffer.Length = k - 1;
        j = true;
      }
    }
    if(TextBuffer.Length > 0 && !j && ((d > 0 && !PdfUtil.EndsWith(TextBuffer, ' ')) || e == false))
    {
      TextBuffer.Append(e ? ' ' : '\n');
    }
    // The offset is taken after the separator, so it points at the word's first character. For
    // example, "foo" plus "bar" with e true gives "foo bar" and offset 4.
    f.BufferOffset = TextBuffer.Length;
    TextBuffer.Append(a);
    Runs.Add(f);
  }
  public PageResult RenderText(string a, bool b, bool c)
  {
    return RenderWithOptions(a, b, c, !Compact, IncludeAllGlyphs);
  }
  /// <summary>
  /// Resets the per-run input state, then rebuilds TextBuffer and Result only when there is no
  /// buffered text yet or the checks ask for it. Otherwise the existing buffer is reused and only
  /// CreateResult(b) runs again.
  /// </summary>
  public PageResult RenderWithOptions(string a, bool b, bool c, bool d, bool e)
  {
    Source = a;
    CurrentIndex = 0;
    KeepWhitespace = c;
    Matcher = null;
    // HasPendingText is always false, so besides an empty buffer, only CanSplitRun can force a
    // rebuild.
    if(TextBuffer == null || TextBuffer.Length == 0 || HasPendingText() || CanSplitRun())
    {
      ResetState();
      IsComplete = true;
      ProcessText(d, e);
      Result = TextBuffer.ToString();
    }
    return CreateResult(b);
  }
  /// <summary>
  /// Produces one item per visible outlined run that has at least one outline point strictly inside
  /// the bounds window. The text, font size, font name and PageIndex are filled in, and the
  /// positional fields are left zero or empty.
  /// </summary>
  public PageResult ExtractGlyphs()
  {
    List<TextRun> a = CollectRuns(false, false, false, null);
    PageResult b = new PageResult();
    for(int c = 0; c < a.Count; ++c)
    {
      TextRun d = a[c];
      if(d.IsVisible == true)
      {
        if(d.HasOutline == true)
        {
          bool e = false;
          PathPair f = PathBuilder.CreateGlyphPaths(ref d, BoxLeft, BoxRight, BoxBottom, BoxTop, 1, 1, PageHeight, PageRotation, Scale);
          for(int g = 0; g < f.Outline.PointCount; ++g)
          {
            // X is tested against BoundsLeft and BoundsRight. Y is tested against PageHeight minus
            // BoundsBottom and PageHeight minus BottomMargin, and one inside point is enough.
            if(f.Outline.PathPoints[g].X > BoundsLeft && f.Outline.PathPoints[g].Y > PageHeight - BoundsBottom && f.Outline.PathPoints[g].X < BoundsRight && f.Outline.PathPoints[g].Y < PageHeight - BottomMargin)
            {
              e = true;
              break;
            }
          }
          if(e == true)
          {
            b.AddItem("", 0, 0, 0, 0, 0, false, false, 0, false, false, "", 0, d.GetText(), d.FontSize, "", d.Font.Name, PageIndex);
          }
        }
      }
    }
    return b;
  }
  /// <summary>
  /// Always false, so it never forces RenderWithOptions to rebuild the text.
  /// </summary>
  bool HasPendingText()
  {
    return false;
  }
}
