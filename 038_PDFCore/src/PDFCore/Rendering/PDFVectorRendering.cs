/*
 * Converts the path lines of a snapshot's content (m, l, c, v, y, h) into two GDI+ GraphicsPath
 * objects, which are then wrapped in a PDFPath. MakeDotNetVectors rotates the snapshot's Start
 * matrix, derives the offsets used for every point, and passes a reader over the content to
 * vectorloop. vectorloop maps each operand pair through the matrix, then shifts, flips and scales
 * it. It also logs the current subpath as text, and at an h or a new m it may replay that log
 * through itself.
 */
using System;
using System.Text;
using System.Drawing.Drawing2D;
using System.IO;

using PDFCore.Document;
using PDFCore.Core;
using PDFCore.Page;
using PDFCore.Fonts;
using PDFCore.Decoder;
using PDFCore.Utils;

namespace PDFCore.Rendering
{
    class PDFVectorRendering
    {


        /// <summary>
        /// current is passed by ref because its Start is overwritten here, so the caller keeps the
        /// rotated matrix. Height is added before scaling, and AutoRotateAngle goes through
        /// Deg2Rad.
        /// </summary>
        public static PDFPath MakeDotNetVectors(ref PDFRenderingSnapshot current,
            double boundingx0, double boundingx1, double boundingy0, double boundingy1,
            double coordinatescalex, double coordinatescaley, double Height, int AutoRotateAngle, double ExtraOffset)
        {

            // PageRotate gets the box width and height: for a box from (0,0) to (612,792) that is
            // 612 and 792.
            current.Start = current.Start.PageRotate(boundingx1 - boundingx0, boundingy1 - boundingy0, AutoRotateAngle);
            // The first two columns of rows 0, 1 and 2 of Start are passed to MatrixD in row
            // order.
            PDFCore.Core.MatrixD m = new MatrixD(current.Start[0][0], current.Start[0][1], current.Start[1][0], current.Start[1][1], current.Start[2][0], current.Start[2][1]);

            // The box origin is mixed by the absolute cosine and sine of the angle. At 0 degrees
            // rotxbound is boundingy0 and rotybound is boundingx0. At 90 degrees they trade, apart
            // from the tiny cosine a double yields there.
            double rotxbound = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
            double rotybound = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;

            PointD start = new PointD(0, 0);
            PointD startpath = new PointD(0, 0);

            StringReader sr = new StringReader(current.Content);
            GraphicsPath strokepath = new System.Drawing.Drawing2D.GraphicsPath();
            GraphicsPath fillpath = new System.Drawing.Drawing2D.GraphicsPath();

            // The arguments cross the parameter names. rotybound becomes xbound and rotxbound
            // becomes ybound, so at 0 degrees xbound is boundingx0. The local strokepath is
            // vectorloop's fillpath and the local fillpath is its strokepath. A segment that comes
            // before any m is drawn from the mapped origin (0,0).
            vectorloop(ref current, ref strokepath, ref fillpath, false, ref sr, m, start, startpath, false, ExtraOffset, rotybound, rotxbound, coordinatescalex, coordinatescaley, Height);
            return new PDFPath(fillpath, strokepath);
        }



        /// <summary>
        /// dowrap false is the main pass: segments go to both paths and are logged in pathscript.
        /// dowrap true replays that log: segments go only to strokepath, nothing is logged and no
        /// replay starts, so recursion is one level deep. started tells whether the current subpath
        /// has segments yet.
        /// </summary>
        private static void vectorloop(ref PDFRenderingSnapshot current, ref GraphicsPath fillpath, ref GraphicsPath strokepath, bool dowrap, ref StringReader sr, MatrixD mm, PointD start, PointD startpath, bool started, double ExtraOffset, double xbound, double ybound, double coordinatescalex, double coordinatescaley, double Height)
        {
            string line = "";
            // Holds the current subpath's m line plus each segment logged on the main pass; h
            // lines and zero-length l lines are not logged.
            StringBuilder pathscript = new StringBuilder();
            while (true)
            {
                line = sr.ReadLine();
                // At end of input a subpath still open is neither replayed nor closed.
                if (line == null) return;
                if (line.Trim() == "") continue;
                // Operators are matched by suffix, in this order, and a line matching none of them
                // is ignored. The h test has no leading space, so it takes any other line ending
                // in h.
                if (PDFUtils.EndsWith(line, " m"))
                {
                    string[] parts = line.Split(' ');
                    // Operands are counted back from the operator token, which is the last token.
                    // The two tokens before it are the point.
                    double endx = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double endy = PDFUtils.FloatParse(parts[parts.Length - 2]);
                    PointD[] end = new PointD[] { new PointD(endx, endy) };
                    mm.TransformPoints(end);
                    // The mapping for every point after mm is x' = (x - xbound) * scalex and y' =
                    // (Height - (y - ybound) + ExtraOffset) * scaley. With Height 792, bounds 0,
                    // ExtraOffset 0 and scales 2, the point (100, 700) becomes (200, 184), so Y
                    // grows downward.
                    end[0] = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    // A move after drawn segments first replays the old subpath, whose text is
                    // still in pathscript, and then starts new figures. After an h, started is
                    // false and CloseFigure has already begun a new figure.
                    if (started)
                    {
                        if (!dowrap)
                        {
                            //try to compress path
                            if (current.GraphicsState.linedash == null || (current.GraphicsState.linedash.Length == 1 && current.GraphicsState.linedash[0] == 0))
                            {
                                // The replay runs only for solid lines, meaning no dash array or a
                                // single 0 entry. It runs with started true, so its own m line
                                // starts a new figure, and its segments are added to strokepath a
                                // second time.
                                StringReader sr2 = new StringReader(pathscript.ToString());
                                vectorloop(ref current, ref fillpath, ref strokepath, true, ref sr2, mm, start, startpath, true, ExtraOffset, xbound, ybound, coordinatescalex, coordinatescaley, Height);
                                sr2.Close();
                            }
                        }
                        strokepath.StartFigure();
                        fillpath.StartFigure();
                    }
                    // The log restarts only after the replay above has read the previous subpath;
                    // swapping the order would replay the wrong text.
                    pathscript = new StringBuilder(line + "\r\n");
                    started = false;
                    start = end[0];
                    startpath = new PointD(start.X * 1, start.Y * 1);
                }
                else if (PDFUtils.EndsWith(line, " v"))
                {
                    started = true;
                    string[] parts = line.Split(' ');
                    if (parts.Length < 4) continue;
                    // For v the current point is the first control point, giving the curve (start,
                    // start, control, end).
                    double endx = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double endy = PDFUtils.FloatParse(parts[parts.Length - 2]);
                    double controlx = PDFUtils.FloatParse(parts[parts.Length - 5]);
                    double controly = PDFUtils.FloatParse(parts[parts.Length - 4]);
                    PointD[] end = new PointD[] { new PointD(endx, endy) };
                    mm.TransformPoints(end);
                    PointD mainend = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    end = new PointD[] { new PointD(controlx, controly) };
                    mm.TransformPoints(end);
                    PointD control = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    if (!dowrap)
                    {
                        // On the main pass the segment also goes to fillpath and into the log. On
                        // every pass it goes to strokepath; the y, c and l branches follow the
                        // same pattern.
                        fillpath.AddBezier(start.GetPointF(), start.GetPointF(), control.GetPointF(), mainend.GetPointF());
                        pathscript.Append(line + "\r\n");
                    }
                    strokepath.AddBezier(start.GetPointF(), start.GetPointF(), control.GetPointF(), mainend.GetPointF());
                    start = mainend;
                }
                else if (PDFUtils.EndsWith(line, " y"))
                {
                    started = true;
                    string[] parts = line.Split(' ');
                    // For y the end point is also the second control point, giving (start,
                    // control, end, end).
                    double endx = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double endy = PDFUtils.FloatParse(parts[parts.Length - 2]);
                    double controlx = PDFUtils.FloatParse(parts[parts.Length - 5]);
                    double controly = PDFUtils.FloatParse(parts[parts.Length - 4]);
                    PointD[] end = new PointD[] { new PointD(endx, endy) };
                    mm.TransformPoints(end);
                    PointD mainend = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    end = new PointD[] { new PointD(controlx, controly) };
                    mm.TransformPoints(end);
                    PointD control = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    if (!dowrap)
                    {
                        fillpath.AddBezier(start.GetPointF(), control.GetPointF(), mainend.GetPointF(), mainend.GetPointF());
                        pathscript.Append(line + "\r\n");
                    }
                    strokepath.AddBezier(start.GetPointF(), control.GetPointF(), mainend.GetPointF(), mainend.GetPointF());
                    start = mainend;
                }
                else if (PDFUtils.EndsWith(line, " c"))
                {
                    started = true;
                    string[] parts = line.Split(' ');
                    // The six numbers of c are the first control, the second control and the end,
                    // in that order.
                    double endx = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double endy = PDFUtils.FloatParse(parts[parts.Length - 2]);
                    double controlx = PDFUtils.FloatParse(parts[parts.Length - 5]);
                    double controly = PDFUtils.FloatParse(parts[parts.Length - 4]);
                    double controlstartx = PDFUtils.FloatParse(parts[parts.Length - 7]);
                    double controlstarty = PDFUtils.FloatParse(parts[parts.Length - 6]);
                    PointD[] end = new PointD[] { new PointD(endx, endy) };
                    mm.TransformPoints(end);
                    PointD mainend = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    end = new PointD[] { new PointD(controlstartx, controlstarty) };
                    mm.TransformPoints(end);
                    PointD controlstart = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    end = new PointD[] { new PointD(controlx, controly) };
                    mm.TransformPoints(end);
                    PointD control = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    if (!dowrap)
                    {
                        fillpath.AddBezier(start.GetPointF(), controlstart.GetPointF(), control.GetPointF(), mainend.GetPointF());
                        pathscript.Append(line + "\r\n");
                    }
                    strokepath.AddBezier(start.GetPointF(), controlstart.GetPointF(), control.GetPointF(), mainend.GetPointF());
                    start = mainend;
                }
                else if (PDFUtils.EndsWith(line, " l"))
                {
                    string[] parts = line.Split(' ');
                    double endx = PDFUtils.FloatParse(parts[parts.Length - 3]);
                    double endy = PDFUtils.FloatParse(parts[parts.Length - 2]);
                    PointD[] end = new PointD[] { new PointD(endx, endy) };
                    mm.TransformPoints(end);
                    PointD mainend = new PointD((end[0].X - xbound) * coordinatescalex, (Height - (end[0].Y - ybound) + ExtraOffset) * coordinatescaley);
                    started = true;
                    // The test uses exact equality of mapped points. With a nonzero line cap, a
                    // zero-length segment becomes two segments in separate figures, from 0.005
                    // below and 0.005 above the point in Y. These go to strokepath only and are
                    // not logged.
                    if (start.X == mainend.X && start.Y == mainend.Y && current.GraphicsState.linecap != 0)
                    {
                        PointD shiftstart = new PointD(start.X, start.Y);
                        shiftstart.Y -= 0.005f;
                        strokepath.AddLine(shiftstart.GetPointF(), mainend.GetPointF());
                        strokepath.StartFigure();
                        shiftstart.Y += 0.01f;
                        strokepath.AddLine(shiftstart.GetPointF(), mainend.GetPointF());
                    }
                    else
                    {
                        if (!dowrap)
                        {
                            fillpath.AddLine(start.GetPointF(), mainend.GetPointF());
                            pathscript.Append(line + "\r\n");
                        }
                        strokepath.AddLine(start.GetPointF(), mainend.GetPointF());
                    }
                    start = mainend;
                }
                else if (PDFUtils.EndsWith(line, "h"))
                {
                    // A closing line is added only if the subpath has segments and the current
                    // point is not startpath. Afterwards start returns to startpath.
                    if (started)
                    {
                        if (start.X != startpath.X || start.Y != startpath.Y)
                        {
                            if (!dowrap)
                            {
                                fillpath.AddLine(start.GetPointF(), startpath.GetPointF());
                            }
                            strokepath.AddLine(start.GetPointF(), startpath.GetPointF());
                            start.X = startpath.X * 1; start.Y = startpath.Y * 1;
                        }
                    }
                    // The replay runs before CloseFigure, so CloseFigure closes the replayed copy.
                    // The log is cleared only when the replay ran.
                    if (!dowrap)
                    {
                        //try to compress path
                        if (current.GraphicsState.linedash == null || (current.GraphicsState.linedash.Length == 1 && current.GraphicsState.linedash[0] == 0))
                        {
                            StringReader sr2 = new StringReader(pathscript.ToString());
                            vectorloop(ref current, ref fillpath, ref strokepath, true, ref sr2, mm, start, startpath, true, ExtraOffset, xbound, ybound, coordinatescalex, coordinatescaley, Height);
                            sr2.Close();
                            pathscript = new StringBuilder();
                        }
                    }
                    strokepath.CloseFigure();
                    fillpath.CloseFigure();
                    // Cleared so that the next m neither replays nor starts a figure again.
                    started = false;
                }
            }
        }
    }
}
