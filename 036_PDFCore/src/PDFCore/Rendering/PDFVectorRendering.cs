/*
 * Turns path-building operators in a snapshot's content text, one operator per line, into a fill
 * path and a stroke path in device coordinates. MakeDotNetVectors rotates the snapshot's start
 * matrix for the page, copies it into a MatrixD, works out the bound offsets and runs vectorloop
 * over the text. vectorloop maps each coordinate pair through the matrix, subtracts the bounds,
 * flips Y against Height plus ExtraOffset, scales, and adds lines and Béziers to the paths.
 * PDFPath carries both paths out, and Detach lets a taker keep them past Dispose.
 */
using PDFCore.Core;
using PDFCore.Imaging;
using System;
using System.Text;
using System.Drawing.Drawing2D;
using PDFCore.Utils;
using System.IO;

namespace PDFCore.Rendering
{
    class PDFPath : IDisposable
    {
        public GraphicsPath strokepath;
        public GraphicsPath fillpath;
        public PDFPath(GraphicsPath stroke, GraphicsPath fill)
        {
            this.strokepath = stroke;
            this.fillpath = fill;
        }
        /// <summary>
        /// Call this after handing the paths to another owner; Dispose then has nothing to free.
        /// </summary>
        public void Detach()
        {
            strokepath = null;
            fillpath = null;
        }

        public void Dispose()
        {
            if (strokepath != null)
                strokepath.Dispose();
            if (fillpath != null)
                fillpath.Dispose();
        }
    }
    class PDFVectorRendering
    {
        public static PDFPath MakeDotNetVectors(ref PDFRenderingSnapshot current, double boundingx0, double boundingx1, double boundingy0, double boundingy1, double coordinatescalex, double coordinatescaley, double Height, int AutoRotateAngle, double ExtraOffset)
        {
            // The rotated matrix is stored back into current.Start, so the caller sees it.
            current.Start = current.Start.PageRotate(boundingx1 - boundingx0, boundingy1 - boundingy0, AutoRotateAngle);
            // Rows 0 and 1 give the linear part and row 2 the offsets, matching MatrixD's [m11,
            // m12, m21, m22, dx, dy] order.
            MatrixD mm = new MatrixD(current.Start[0, 0], current.Start[0, 1], current.Start[1, 0], current.Start[1, 1], current.Start[2, 0], current.Start[2, 1]);
            // With AutoRotateAngle 0 the first value is boundingy0 and the second boundingx0; at
            // 90 they trade places, up to rounding. They are passed to vectorloop as (ybound,
            // xbound), so at 0 its xbound parameter receives boundingx0 and its ybound parameter
            // receives boundingy0.
            double xbound = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
            double ybound = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;

            PointD start = new PointD(0, 0);
            PointD startpath = new PointD(0, 0);

            StringReader sr = new StringReader(current.Content);

            // Ownership of both paths passes to the returned PDFPath.
            GraphicsPath fillpath = new GraphicsPath();
            GraphicsPath strokepath = new GraphicsPath();

            vectorloop(ref current, ref fillpath, ref strokepath, false, ref sr, mm, start, startpath, false, ExtraOffset, ybound, xbound, coordinatescalex, coordinatescaley, Height);

            sr.Dispose();

            return new PDFPath(strokepath, fillpath);
        }
        /// <summary>
        /// dowrap marks a replay pass, in which segments go to the stroke path only and nothing is
        /// buffered. started is true once the current subpath has a segment. start is the current
        /// point and startpath the subpath's first point, both already in device coordinates.
        /// </summary>
        static void vectorloop(ref PDFRenderingSnapshot current, ref GraphicsPath fillpath, ref GraphicsPath strokepath, bool dowrap, ref StringReader sr, MatrixD mm, PointD start, PointD startpath, bool started, double ExtraOffset, double xbound, double ybound, double coordinatescalex, double coordinatescaley, double Height)
        {
            string line = "";
            // sb buffers the current subpath's lines, beginning with its moveto, for a possible
            // replay.
            StringBuilder sb = new StringBuilder();
            while ((line = sr.ReadLine()) != null)
            {
                if (line.Trim() == "") continue;
                if (PDFUtils.EndsWithCommand(line, "m"))
                {
                    // Operands are read from the end of the space-split line, whose last item is
                    // the operator. Example: "10 20 m" gives t1 = 10 and t2 = 20.
                    string[] parts = line.Split(' ');
                    if (parts.Length < 3) continue;
                    double t1 = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double t2 = PDFUtils.FloatParse(parts[parts.Length - 2]);

                    PointD[] pts = new PointD[] { new PointD(t1, t2) };
                    mm.TransformPoints(pts);
                    // This device mapping is shared by every operator. Example: with scale 1, zero
                    // bounds and offset, and Height 800, a transformed y of 100 becomes 700.
                    pts[0] = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);

                    // This runs on a moveto that follows a subpath with segments. Outside a
                    // replay, and when the line dash is absent or a single 0, the buffered subpath
                    // is run again with dowrap set, which appends its segments to the stroke path
                    // a second time. A subpath closed by h has started false and is not replayed,
                    // and neither is the final subpath.
                    if (started)
                    {
                        if (!dowrap)
                        {
                            if (current.GraphicsState.linedash == null || (current.GraphicsState.linedash.Length == 1 && current.GraphicsState.linedash[0] == 0))
                            {
                                StringReader sr2 = new StringReader(sb.ToString());
                                vectorloop(ref current, ref fillpath, ref strokepath, true, ref sr2, mm, start, startpath, true, ExtraOffset, xbound, ybound, coordinatescalex, coordinatescaley, Height);
                                sr2.Close();
                            }
                        }
                        // StartFigure keeps the new subpath from joining the previous one.
                        strokepath.StartFigure();
                        fillpath.StartFigure();
                    }
                    sb = new StringBuilder(line+"\r\n");

                    started = false;

                    start = pts[0];
                    startpath = new PointD(start.X, start.Y);
                }
                else if (PDFUtils.EndsWithCommand(line, "v"))
                {
                    // For v the first control point equals the current point, so start is passed
                    // twice. parts[-5] and parts[-4] give the second control point, and the last
                    // pair gives the endpoint.
                    started = true;
                    string[] parts = line.Split(' ');
                    if (parts.Length < 5) continue;
                    double t1 = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double t2 = PDFUtils.FloatParse(parts[parts.Length - 2]);
                    double t3 = PDFUtils.FloatParse(parts[parts.Length - 5]);
                    double t4 = PDFUtils.FloatParse(parts[parts.Length - 4]);

                    PointD[] pts = new PointD[] { new PointD(t1, t2) };
                    mm.TransformPoints(pts);
                    PointD pdot2 = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    pts = new PointD[] { new PointD(t3, t4) };
                    mm.TransformPoints(pts);
                    PointD pp1 = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);

                    if (!dowrap)
                    {
                        fillpath.AddBezier(start.GetPointF(), start.GetPointF(), pp1.GetPointF(), pdot2.GetPointF());
                        sb.Append(line + "\r\n");
                    }
                    strokepath.AddBezier(start.GetPointF(), start.GetPointF(), pp1.GetPointF(), pdot2.GetPointF());

                    start = pdot2;

                }
                else if (PDFUtils.EndsWithCommand(line, "y"))
                {
                    // For y the second control point equals the endpoint, so pdot2 is passed
                    // twice.
                    started = true;
                    string[] parts = line.Split(' ');
                    if (parts.Length < 5) continue;
                    double t1 = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double t2 = PDFUtils.FloatParse(parts[parts.Length - 2]);
                    double t3 = PDFUtils.FloatParse(parts[parts.Length - 5]);
                    double t4 = PDFUtils.FloatParse(parts[parts.Length - 4]);

                    PointD[] pts = new PointD[] { new PointD(t1, t2) };
                    mm.TransformPoints(pts);
                    PointD pdot2 = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);

                    pts = new PointD[] { new PointD(t3, t4) };
                    mm.TransformPoints(pts);
                    PointD pp0 = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);

                    if (!dowrap)
                    {
                        fillpath.AddBezier(start.GetPointF(), pp0.GetPointF(), pdot2.GetPointF(), pdot2.GetPointF());
                        sb.Append(line + "\r\n");
                    }
                    strokepath.AddBezier(start.GetPointF(), pp0.GetPointF(), pdot2.GetPointF(), pdot2.GetPointF());

                    start = pdot2;

                }
                else if (PDFUtils.EndsWithCommand(line, "c"))
                {
                    // Operands come in order x1 y1 x2 y2 x3 y3. parts[-7] and parts[-6] give the
                    // first control point (pp1), parts[-5] and parts[-4] the second (pdot2), and
                    // the last pair the endpoint (pdot3).
                    string[] parts = line.Split(' ');
                    if (parts.Length < 7) continue;
                    started = true;
                    double t1 = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double t2 = PDFUtils.FloatParse(parts[parts.Length - 2]);
                    double t3 = PDFUtils.FloatParse(parts[parts.Length - 5]);
                    double t4 = PDFUtils.FloatParse(parts[parts.Length - 4]);
                    double t5 = PDFUtils.FloatParse(parts[parts.Length - 7]);
                    double t6 = PDFUtils.FloatParse(parts[parts.Length - 6]);

                    PointD[] pts = new PointD[] { new PointD(t1, t2) };
                    mm.TransformPoints(pts);
                    PointD pdot3 = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    pts = new PointD[] { new PointD(t5, t6) };
                    mm.TransformPoints(pts);
                    PointD pp1 = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    pts = new PointD[] { new PointD(t3, t4) };
                    mm.TransformPoints(pts);
                    PointD pdot2 = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);

                    if (!dowrap)
                    {
                        fillpath.AddBezier(start.GetPointF(), pp1.GetPointF(), pdot2.GetPointF(), pdot3.GetPointF());
                        sb.Append(line + "\r\n");
                    }
                    strokepath.AddBezier(start.GetPointF(), pp1.GetPointF(), pdot2.GetPointF(), pdot3.GetPointF());

                    start = pdot3;

                }
                else if (PDFUtils.EndsWithCommand(line, "l"))
                {
                    string[] parts = line.Split(' ');
                    double t1 = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double t2 = PDFUtils.FloatParse(parts[parts.Length - 2]);

                    PointD[] pts = new PointD[] { new PointD(t1, t2) };
                    mm.TransformPoints(pts);
                    PointD pp1 = new PointD((pts[0].X - xbound) * coordinatescalex, (Height - (pts[0].Y - ybound) + ExtraOffset) * coordinatescaley);

                    started = true;
                    // A zero-length segment with a cap other than LineCap.Flat becomes two strokes
                    // 0.005 long, reaching the point from just above and just below, so the stroke
                    // has length there. The fill path and the buffer get nothing for it.
                    if (start.X == pp1.X && start.Y == pp1.Y && current.GraphicsState.linecap != (int)LineCap.Flat)
                    {
                        PointD secondstart = new PointD(start.X, start.Y);
                        secondstart.Y -= .005f;
                        strokepath.AddLine(secondstart.GetPointF(), pp1.GetPointF());
                        strokepath.StartFigure();
                        secondstart.Y += .01f;
                        strokepath.AddLine(secondstart.GetPointF(), pp1.GetPointF());
                    }
                    else
                    {
                        if (!dowrap)
                        {
                            fillpath.AddLine(start.GetPointF(), pp1.GetPointF());
                            sb.Append(line + "\r\n");
                        }
                        strokepath.AddLine(start.GetPointF(), pp1.GetPointF());
                    }

                    start = pp1;

                }
                else if (PDFUtils.EndsWith(line, "h"))
                {
                    // The closing edge is added only if the subpath has segments and the current
                    // point is away from its start; the current point then returns to the start.
                    // Clearing started means the next moveto will not replay this subpath.
                    if (started)
                        if (start.X != startpath.X || start.Y != startpath.Y)
                        {
                            if (!dowrap)
                                fillpath.AddLine(start.GetPointF(), startpath.GetPointF());
                            strokepath.AddLine(start.GetPointF(), startpath.GetPointF());

                            start.X = startpath.X * 1;
                            start.Y = startpath.Y * 1;
                        }
                    strokepath.CloseFigure();
                    fillpath.CloseFigure();
                    started = false;
                }
            }
        }
    }
}
