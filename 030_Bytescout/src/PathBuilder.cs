/*
 * Turns a PDF path, given as text with one operator per line, into two GDI+ GraphicsPath objects:
 * a stroke path and a fill path. BuildPath gets a matrix from allq.gtu using the box size and
 * rotation, and wraps it in an AffineTransform. It then works out rotation-dependent offsets from
 * left and bottom and hands a reader over item.alkw to AppendSegments. AppendSegments reads to the
 * end of the text. It maps each coordinate through the transform, subtracts the offsets, flips y
 * against height, adds shiftY and scales the result, then appends lines and Bézier curves. Both
 * paths come back in a PathPair.
 */
using System;
using System.Text;
using System.Drawing.Drawing2D;
using System.IO;
using System.Drawing.Text;

internal class PathBuilder
{
    /// <summary>
    /// Only bottom and left feed the offsets, while right - left and top - bottom go to gtu
    /// together with rotation. scaleX, scaleY, height and shiftY pass unchanged to the point
    /// mapping in AppendSegments.
    /// </summary>
    static public PathPair BuildPath(ref ContentItem item, double left, double right, double bottom, double top, double scaleX, double scaleY, double height, int rotation, double shiftY)
    {
        ContentItem current = item;
        Matrix2 df = item.allq.gtu(right - left, top - bottom, rotation);
        current.allq = df;
        // Reads the first two columns of all three matrix rows, in the order (0,0), (0,1), (1,0),
        // (1,1), (2,0), (2,1).
        AffineTransform transform = new AffineTransform(item.allq[0, 0], item.allq[0, 1], item.allq[1, 0], item.allq[1, 1], item.allq[2, 0], item.allq[2, 1]);

        // w becomes offsetY and h becomes offsetX in AppendSegments, because the call passes h
        // before w. When |cos| is 1 and sin is 0, offsetX is left and offsetY is bottom. When
        // |sin| is 1 and cos is 0, the two are swapped.
        double w = Math.Abs(Math.Cos(PdfUtil.fxt(rotation))) * (bottom)
           + Math.Abs(Math.Sin(PdfUtil.fxt(rotation))) * (left);

        double h = Math.Abs(Math.Sin(PdfUtil.fxt(rotation))) * (bottom)
            + Math.Abs(Math.Cos(PdfUtil.fxt(rotation))) * (left);


        // Both points start at the origin, so segments that come before the first m line are drawn
        // from (0, 0).
        PdfPoint pt = new PdfPoint(0, 0);
        PdfPoint pt1 = new PdfPoint(0, 0);

        System.IO.StringReader sr = new System.IO.StringReader(item.alkw);

        // gp is passed as the stroke path and gp1 as the fill path.
        System.Drawing.Drawing2D.GraphicsPath gp = new GraphicsPath();
        System.Drawing.Drawing2D.GraphicsPath gp1 = new GraphicsPath();

        // replay and hasSegments both start false, so this outer pass writes to both paths and
        // buffers each subpath's lines for a possible replay.
        AppendSegments(ref item, ref gp, ref gp1, false, ref sr, transform, pt, pt1, false, shiftY, h,
            w, scaleX, scaleY, height);

        sr.Dispose();

        // PathPair's constructor takes the fill path first, so gp1 becomes FillPath and gp becomes
        // StrokePath. The caller owns both and releases them through PathPair.Dispose.
        return new PathPair(gp1, gp);
    }
    /// <summary>
    /// Each operator is matched with PdfUtil.fzl, except h, which uses fzj. Numbers are taken
    /// counting from the end of the space-split line, so extra leading tokens are ignored. current
    /// is the mapped current point and start is the mapped first point of the subpath, which h
    /// uses. sb buffers the current subpath's lines. When replay is true, the call is re-reading
    /// such a buffer and adds segments to the fill path only.
    /// </summary>
    static void AppendSegments(ref ContentItem item, ref System.Drawing.Drawing2D.GraphicsPath strokePath, ref System.Drawing.Drawing2D.GraphicsPath fillPath, bool replay, ref System.IO.StringReader reader, AffineTransform transform, PdfPoint current, PdfPoint start, bool hasSegments, double shiftY, double offsetX, double offsetY, double scaleX, double scaleY, double height)
        {
            string ln = "";

            StringBuilder sb = new StringBuilder();

            while (true)
            {
                ln = reader.ReadLine();
                // At the end of the text the walk stops, and an open subpath is left as it is.
                if (ln == null) return;

                if (ln.Trim() == "") continue;

                if (PdfUtil.fzl(ln, "m"))
                {
                    string[] m_pos = ln.Split(' ');

                    // An m line needs at least x, y and the operator; a shorter line is skipped
                    // and current stays where it was.
                    if (m_pos.Length < 3) continue;

                    // Example: "10 20 m" splits into three tokens, so Length-3 gives 10 and
                    // Length-2 gives 20.
                    double m_x = PdfUtil.fyh(m_pos[m_pos.Length - 3]);
                    double m_y = PdfUtil.fyh(m_pos[m_pos.Length - 2]);

                    PdfPoint[] pts = new PdfPoint[] { new PdfPoint(m_x, m_y) };
                    transform.hga(pts);

                    // Every point uses this mapping after transform.hga: x' = (x - offsetX) *
                    // scaleX and y' = (height - (y - offsetY) + shiftY) * scaleY. With zero
                    // offsets, height 792, shiftY 0 and unit scales, (10, 100) becomes (10, 692).
                    pts[0] = new PdfPoint((pts[0].allx - offsetX) * scaleX,
                        (height - (pts[0].ally - offsetY) + shiftY) * scaleY);

                    if (hasSegments)
                    {
                        // A subpath closed by h has already reset hasSegments, so only an unclosed
                        // subpath that drew something reaches this branch. When alll.gsc is null
                        // or holds the single value 0, the buffered lines are run again with
                        // replay true, adding them to the fill path a second time. The inner call
                        // gets hasSegments true, so its m line only starts a new figure and does
                        // not recurse.
                        if (!replay && (item.alll.gsc == null || (item.alll.gsc.Length == 1 && item.alll.gsc[0] == 0)))
                        {
                            System.IO.StringReader sr = new StringReader(sb.ToString());

                            AppendSegments(ref item, ref strokePath, ref fillPath, true, ref sr, transform, current, start, true, shiftY, offsetX, offsetY, scaleX, scaleY, height);

                            sr.Close();
                        }

                        // Without a new figure, GDI+ would join the next subpath to the previous
                        // one with a connecting line.
                        fillPath.StartFigure();
                        strokePath.StartFigure();
                    }

                    // The buffer restarts with this m line, so a replay begins by moving to the
                    // subpath's own first point.
                    sb = new StringBuilder(ln + "\r\n");

                    hasSegments = false;

                    current = pts[0];
                    start = new PdfPoint(current.allx * 1, current.ally * 1);
                }
                else if (PdfUtil.fzl(ln, "v"))
                {
                    // v takes the current point as the first control point. Tokens Length-5 and
                    // Length-4 give the second control point, and Length-3 and Length-2 give the
                    // end point. hasSegments is set before the length check.
                    hasSegments = true;

                    string[] tpos = ln.Split(' ');
                    if (tpos.Length < 4) continue;

                    double tx = PdfUtil.fyh(tpos[tpos.Length - 3]);
                    double ty = PdfUtil.fyh(tpos[tpos.Length - 2]);

                    double btx = PdfUtil.fyh(tpos[tpos.Length - 5]);
                    double bty = PdfUtil.fyh(tpos[tpos.Length - 4]);


                    PdfPoint[] pts = new PdfPoint[] { new PdfPoint(tx, ty) };
                    transform.hga(pts);

                    pts[0] = new PdfPoint((pts[0].allx - offsetX) * scaleX,
                        (height - (pts[0].ally - offsetY) + shiftY) * scaleY);

                    PdfPoint[] pts1 = new PdfPoint[] { new PdfPoint(btx, bty) };
                    transform.hga(pts1);

                    pts1[0] = new PdfPoint((pts1[0].allx - offsetX) * scaleX,
                        (height - (pts1[0].ally - offsetY) + shiftY) * scaleY);

                    // Outside replay, the segment goes to the stroke path and into the buffer; the
                    // fill path always receives it.
                    if (!replay)
                    {
                        strokePath.AddBezier(current.hgk(), current.hgk(), pts1[0].hgk(), pts[0].hgk());
                        sb.Append(ln + "\r\n");
                    }

                    fillPath.AddBezier(current.hgk(), current.hgk(), pts1[0].hgk(), pts[0].hgk());
                    current = pts[0];
                }
                else if (PdfUtil.fzl(ln, "y"))
                {
                    // y uses the end point as the second control point, so the curve runs current,
                    // (Length-5, Length-4), end, end.
                    hasSegments = true;

                    string[] tpos = ln.Split(' ');

                    double tx = PdfUtil.fyh(tpos[tpos.Length - 3]);
                    double ty = PdfUtil.fyh(tpos[tpos.Length - 2]);

                    double btx = PdfUtil.fyh(tpos[tpos.Length - 5]);
                    double bty = PdfUtil.fyh(tpos[tpos.Length - 4]);


                    PdfPoint[] pts = new PdfPoint[] { new PdfPoint(tx, ty) };
                    transform.hga(pts);

                    pts[0] = new PdfPoint((pts[0].allx - offsetX) * scaleX,
                        (height - (pts[0].ally - offsetY) + shiftY) * scaleY);

                    PdfPoint[] pts1 = new PdfPoint[] { new PdfPoint(btx, bty) };

                    transform.hga(pts1);

                    pts1[0] = new PdfPoint((pts1[0].allx - offsetX) * scaleX,
                        (height - (pts1[0].ally - offsetY) + shiftY) * scaleY);

                    if (!replay)
                    {
                        strokePath.AddBezier(current.hgk(), pts1[0].hgk(), pts[0].hgk(), pts[0].hgk());
                        sb.Append(ln + "\r\n");
                    }

                    fillPath.AddBezier(current.hgk(), pts1[0].hgk(), pts[0].hgk(), pts[0].hgk());

                    current = pts[0];
                }
                else if (PdfUtil.fzl(ln, "c"))
                {
                    // Example: "10 20 30 40 50 60 c" has seven tokens: (10, 20) is the first
                    // control point, (30, 40) the second and (50, 60) the end point. Shorter lines
                    // are skipped before hasSegments is set.
                    string[] pos = ln.Split(' ');
                    if (pos.Length < 7) continue;

                    hasSegments = true;

                    double tx = PdfUtil.fyh(pos[pos.Length - 3]);
                    double ty = PdfUtil.fyh(pos[pos.Length - 2]);

                    double btx = PdfUtil.fyh(pos[pos.Length - 5]);
                    double bty = PdfUtil.fyh(pos[pos.Length - 4]);

                    double bx = PdfUtil.fyh(pos[pos.Length - 7]);
                    double by_val = PdfUtil.fyh(pos[pos.Length - 6]);


                    PdfPoint[] pts = new PdfPoint[] { new PdfPoint(tx, ty) };
                    transform.hga(pts);

                    PdfPoint endPoint = new PdfPoint((pts[0].allx - offsetX) * scaleX,
                        (height - (pts[0].ally - offsetY) + shiftY) * scaleY);



                    pts = new PdfPoint[] { new PdfPoint(bx, by_val) };
                    transform.hga(pts);

                    PdfPoint pts1 = new PdfPoint((pts[0].allx - offsetX) * scaleX,
                        (height - (pts[0].ally - offsetY) + shiftY) * scaleY);



                    pts = new PdfPoint[] { new PdfPoint(btx, bty) };





                    transform.hga(pts);


                    PdfPoint pts2 = new PdfPoint((pts[0].allx - offsetX) * scaleX,
                        (height - (pts[0].ally - offsetY) + shiftY) * scaleY);


                    if (!replay)
                    {
                        strokePath.AddBezier(current.hgk(), pts1.hgk(), pts2.hgk(), endPoint.hgk());
                        sb.Append(ln + "\r\n");
                    }

                    fillPath.AddBezier(current.hgk(), pts1.hgk(), pts2.hgk(), endPoint.hgk());

                    current = endPoint;
                }
                else if (PdfUtil.fzl(ln, "l"))
                {
                    string[] lpos = ln.Split(' ');
                    double x1 = PdfUtil.fyh(lpos[lpos.Length - 3]);

                    double y1 = PdfUtil.fyh(lpos[lpos.Length - 2]);

                    PdfPoint[] pts = new PdfPoint[] { new PdfPoint(x1, y1) };

                    transform.hga(pts);

                    pts[0] = new PdfPoint((pts[0].allx - offsetX) * scaleX,
                        (height - (pts[0].ally - offsetY) + shiftY) * scaleY);

                    hasSegments = true;

                    // When alll.gsd is non-zero, a zero-length line is replaced in the fill path
                    // by two short lines ending at the point. One starts 0.005 below it and one
                    // 0.005 above it, with a new figure between them. The stroke path and the
                    // buffer get nothing.
                    if (current.allx == pts[0].allx && current.ally == pts[0].ally && item.alll.gsd != 0)
                    {
                        PdfPoint pt_temp = new PdfPoint(current.allx, current.ally);
                        pt_temp.ally -= 0.005f;

                        fillPath.AddLine(pt_temp.hgk(), pts[0].hgk());
                        fillPath.StartFigure();
                        pt_temp.ally += 0.01f;
                        fillPath.AddLine(pt_temp.hgk(), pts[0].hgk());
                    }
                    else
                    {
                        if (!replay)
                        {
                            strokePath.AddLine(current.hgk(), pts[0].hgk());
                            sb.Append(ln + "\r\n");
                        }
                        fillPath.AddLine(current.hgk(), pts[0].hgk());
                    }
                    current = pts[0];
                }
                else if (PdfUtil.fzj(ln, "h"))
                {
                    // h adds a closing line back to start only when the subpath drew segments and
                    // current is away from start. It then closes the figure on both paths either
                    // way and ends the subpath, which stops a later m from replaying it.
                    if (hasSegments && (current.allx != start.allx || current.ally != start.ally))
                    {
                        if (!replay) strokePath.AddLine(current.hgk(), start.hgk());

                        fillPath.AddLine(current.hgk(), start.hgk());
                        current.allx = start.allx * 1;
                        current.ally = start.ally * 1;
                    }

                    fillPath.CloseFigure();
                    strokePath.CloseFigure();

                    hasSegments = false;
                }
            }            
        }
}    
