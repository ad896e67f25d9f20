/*
 * Turns path operators in a text run's content (m, l, c, v, y and h, one per line) into two GDI+
 * GraphicsPath objects in device coordinates. BuildPathPair derives a matrix with run.apfp.hkg and
 * computes a rotated box size. It then hands a line reader to AddPathLines, which maps each point
 * through the matrix, subtracts an offset, flips the vertical axis against HeightBox and applies
 * the zoom. One path receives every segment. The other leaves out segments replayed from an
 * unclosed subpath and the short strokes added for zero-length lines. Both paths are returned in a
 * PathPair, which the caller disposes.
 */
using System;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;

internal class PathBuilder2
{
    public static PathPair BuildPathPair(ref TextRun2 run, double X1, double X2, double Y1, double Y2, double ZoomX, double ZoomY, double HeightBox, int Rotation, double TYbis)
    {
        TextRun2 frm = run;

        Matrix3 MyCTM = run.apfp.hkg(X2 - X1, Y2 - Y1, Rotation);

        frm.apfp = MyCTM;

        TransformMatrix y = new TransformMatrix(run.apfp[0, 0], run.apfp[0, 1], run.apfp[1, 0], run.apfp[1, 1], run.apfp[2, 0], run.apfp[2, 1]);

        double width, height;
        // Projects the box onto the rotated axes: at Rotation 0 the width is Y1 and the height is
        // X1, while at Rotation 90 the width is about X1 and the height about Y1.
        width = Math.Abs(Math.Cos(PdfValueParser.Deg2Rad(Rotation))) * Y1 + Math.Abs(Math.Sin(PdfValueParser.Deg2Rad(Rotation))) * X1;
        height = Math.Abs(Math.Sin(PdfValueParser.Deg2Rad(Rotation))) * Y1 + Math.Abs(Math.Cos(PdfValueParser.Deg2Rad(Rotation))) * X1;

        PointD aLast = new PointD(0, 0);
        PointD aChang = new PointD(0, 0);

        StringReader MyReader = new StringReader(run.Content);

        GraphicsPath AddLineFrom = new GraphicsPath();
        GraphicsPath AddLineTO = new GraphicsPath();

        // The computed height goes in as AddPathLines' X and the width as its Y, so they are
        // subtracted from x and y points respectively. AddLineFrom fills the AddLineTOClip slot
        // and AddLineTO the AddLineFROMClip slot, which makes AddLineTO the path that receives
        // every segment.
        AddPathLines(ref run, ref AddLineFrom, ref AddLineTO, false, ref MyReader, y, aLast, aChang, false, TYbis, height, width, ZoomX, ZoomY, HeightBox);

        MyReader.Dispose();

        // FirstPath is AddLineTO, the path with every segment; SecondPath is AddLineFrom.
        return new PathPair(AddLineTO, AddLineFrom);
    }

    #region Tools

    /// <summary>
    /// Reads lines until the reader is empty. MyBeginPoint is the current point and MyEndPoint is
    /// the start of the subpath. InitAddLine is true once a segment has been drawn since the last m
    /// or h. GPathAdd gathers the text of the current subpath for a replay. With BColoreado true
    /// (replay mode), segments go only to AddLineFROMClip and no text is gathered.
    /// </summary>
    static void AddPathLines(ref TextRun2 frm, ref GraphicsPath AddLineTOClip, ref GraphicsPath AddLineFROMClip, bool BColoreado, ref StringReader bckG, TransformMatrix MyMatrix, PointD MyBeginPoint, PointD MyEndPoint,
    bool InitAddLine, double TYbis, double X, double Y, double ZoomX, double ZoomY, double HeightBox)
    {
        string Text1 = "";
        string GPathAdd = "";
        do
        {
            Text1 = bckG.ReadLine();

            // A null line is the only real exit; the loop condition never ends the loop by itself.
            if (Text1 == null) return;
            if (Text1.Trim() == "") continue;

            if ((PdfValueParser.EndsWithCommand(Text1, "m")))
            {
                // Tokens are split on single spaces, and operands are counted back from the
                // operator, so "10 20 m" gives x from A[0] and y from A[1]; extra leading tokens
                // are ignored.
                string[] A = Text1.Split(new char[] { ' ' });

                if ((A.Length >= 3))
                {
                    //Get the x and y coordinates
                    //Y is from the bottom, so we need to subtract it from the height
                    double PointX = PdfValueParser.FloatParse(A[(A.Length - 3)]);
                    double PointY = PdfValueParser.FloatParse(A[(A.Length - 2)]);

                    PointD[] P = { new PointD(PointX, PointY) };

                    // hwm is applied to the array and the mapped point is read back from P[0].
                    MyMatrix.hwm(P);

                    // Example: a mapped point (30, 40) with X=0, Y=0, HeightBox=100, TYbis=0 and
                    // both zooms 2 becomes (60, 120).
                    P[0] = new PointD((P[0].X - X) * ZoomX, (HeightBox - (P[0].Y - Y) + TYbis) * ZoomY);

                    // True here means the previous subpath drew segments and was not closed by h.
                    if ((InitAddLine))
                    {
                        if ((BColoreado == false))
                        {
                            // The replay happens only outside replay mode, and only when
                            // frm.apfk.hio is null or holds a single 0.
                            if ((frm.apfk.hio == null || (frm.apfk.hio.Length == 1 && frm.apfk.hio[0] == 0)))
                            {
                                StringReader MyReader = new StringReader(GPathAdd);
                                // Replays the previous subpath's text with BColoreado and
                                // InitAddLine true. Its leading m line starts a figure, and its
                                // segments are added again only to AddLineFROMClip. The replay
                                // cannot recurse further because BColoreado is set.
                                AddPathLines(ref frm, ref AddLineTOClip, ref AddLineFROMClip, true, ref MyReader, MyMatrix, MyBeginPoint, MyEndPoint, true, TYbis, X, Y, ZoomX, ZoomY, HeightBox);
                                MyReader.Close();
                            }
                        }

                        // Starts a new figure so this subpath is not joined to the previous one.
                        AddLineFROMClip.StartFigure();
                        AddLineTOClip.StartFigure();
                    }

                    // GPathAdd restarts with this move, so a later replay begins at this subpath's
                    // start.
                    GPathAdd = (new StringBuilder(Text1 + "\r\n")).ToString();

                    InitAddLine = false;
                    MyBeginPoint = P[0];
                    // MyEndPoint keeps the subpath start, which the h branch uses to close the
                    // shape.
                    MyEndPoint = new PointD(MyBeginPoint.X * 1, MyBeginPoint.Y * 1);
                }
            }
            else
            {
                if ((PdfValueParser.EndsWithCommand(Text1, "v")))
                {
                    // This is set before the length check, so a short v line still marks the
                    // subpath as drawn.
                    InitAddLine = true;

                    string[] Parts = Text1.Split(new char[] { ' ' });

                    if ((Parts.Length < 5))
                    {
                        continue;
                    }

                    // The v form is "x2 y2 x3 y3 v": Primero is the second control point and Final
                    // is the end point.
                    double Finalx = PdfValueParser.FloatParse(Parts[(Parts.Length - 3)]);
                    double Finaly = PdfValueParser.FloatParse(Parts[(Parts.Length - 2)]);
                    double Primerox = PdfValueParser.FloatParse(Parts[(Parts.Length - 5)]);
                    double Primeroy = PdfValueParser.FloatParse(Parts[(Parts.Length - 4)]);

                    PointD[] Points = { new PointD(Finalx, Finaly) };
                    MyMatrix.hwm(Points);
                    PointD FinalPoint = new PointD((Points[0].X - X) * ZoomX, (HeightBox - (Points[0].Y - Y) + TYbis) * ZoomY);

                    Points = new PointD[] { new PointD(Primerox, Primeroy) };
                    MyMatrix.hwm(Points);
                    PointD FirstPoint = new PointD((Points[0].X - X) * ZoomX, (HeightBox - (Points[0].Y - Y) + TYbis) * ZoomY);

                    if (!BColoreado)
                    {
                        // In v the first control point is the current point, so MyBeginPoint is
                        // passed twice.
                        AddLineTOClip.AddBezier(MyBeginPoint.GetPointF(), MyBeginPoint.GetPointF(), FirstPoint.GetPointF(), FinalPoint.GetPointF());
                        GPathAdd += Text1 + "\r\n";
                    }

                    AddLineFROMClip.AddBezier(MyBeginPoint.GetPointF(), MyBeginPoint.GetPointF(), FirstPoint.GetPointF(), FinalPoint.GetPointF());
                    MyBeginPoint = FinalPoint;
                }
                else
                {
                    if ((PdfValueParser.EndsWithCommand(Text1, "y")))
                    {
                        InitAddLine = true;

                        string[] Parts = Text1.Split(new char[] { ' ' });

                        if (Parts.Length < 5)
                        {
                            continue;
                        }

                        double Finalx = PdfValueParser.FloatParse(Parts[(Parts.Length - 3)]);
                        double Finaly = PdfValueParser.FloatParse(Parts[(Parts.Length - 2)]);
                        // Needs five tokens to read both points.
                        double Primerox = PdfValueParser.FloatParse(Parts[(Parts.Length - 5)]);
                        double Primeroy = PdfValueParser.FloatParse(Parts[(Parts.Length - 4)]);

                        PointD[] Points = { new PointD(Finalx, Finaly) };
                        MyMatrix.hwm(Points);
                        PointD FinalPoint = new PointD((Points[0].X - X) * ZoomX, (HeightBox - (Points[0].Y - Y) + TYbis) * ZoomY);

                        Points = new PointD[] { new PointD(Primerox, Primeroy) };
                        MyMatrix.hwm(Points);
                        PointD FirstPoint = new PointD((Points[0].X - X) * ZoomX, (HeightBox - (Points[0].Y - Y) + TYbis) * ZoomY);

                        if (!BColoreado)
                        {
                            // In y the second control point is the end point, so FinalPoint is
                            // passed twice.
                            AddLineTOClip.AddBezier(MyBeginPoint.GetPointF(), FirstPoint.GetPointF(), FinalPoint.GetPointF(), FinalPoint.GetPointF());
                            GPathAdd += Text1 + "\r\n";
                        }

                        AddLineFROMClip.AddBezier(MyBeginPoint.GetPointF(), FirstPoint.GetPointF(), FinalPoint.GetPointF(), FinalPoint.GetPointF());
                        MyBeginPoint = FinalPoint;
                    }
                    else
                    {
                        if ((PdfValueParser.EndsWithCommand(Text1, "c")))
                        {
                            string[] Parts = Text1.Split(new char[] { ' ' });

                            // The c form is "x1 y1 x2 y2 x3 y3 c" and needs seven tokens; here
                            // InitAddLine is set only after the check.
                            if ((Parts.Length < 7))
                                continue;

                            InitAddLine = true;

                            PointD P;
                            PointD P2;
                            PointD P3;

                            double Finalx = PdfValueParser.FloatParse(Parts[(Parts.Length - 3)]);
                            double Finaly = PdfValueParser.FloatParse(Parts[(Parts.Length - 2)]);
                            double Segundox = PdfValueParser.FloatParse(Parts[(Parts.Length - 5)]);
                            double Segundoy = PdfValueParser.FloatParse(Parts[(Parts.Length - 4)]);
                            double Primerox = PdfValueParser.FloatParse(Parts[(Parts.Length - 7)]);
                            double Primeroy = PdfValueParser.FloatParse(Parts[(Parts.Length - 6)]);

                            PointD[] Points = { new PointD(Finalx, Finaly) };
                            MyMatrix.hwm(Points);
                            PointD FinalPoint = new PointD((Points[0].X - X) * ZoomX, (HeightBox - (Points[0].Y - Y) + TYbis) * ZoomY);
                            // P is the end point, P2 the first control point and P3 the second.
                            P = FinalPoint;

                            Points = new PointD[] { new PointD(Primerox, Primeroy) };
                            MyMatrix.hwm(Points);
                            PointD FirstPoint = new PointD((Points[0].X - X) * ZoomX, (HeightBox - (Points[0].Y - Y) + TYbis) * ZoomY);
                            P2 = FirstPoint;

                            Points = new PointD[] { new PointD(Segundox, Segundoy) };
                            MyMatrix.hwm(Points);
                            FirstPoint = new PointD((Points[0].X - X) * ZoomX, (HeightBox - (Points[0].Y - Y) + TYbis) * ZoomY);
                            P3 = FirstPoint;

                            if (!BColoreado)
                            {
                                AddLineTOClip.AddBezier(MyBeginPoint.GetPointF(), P2.GetPointF(), P3.GetPointF(), P.GetPointF());
                                GPathAdd += Text1 + "\r\n";
                            }

                            AddLineFROMClip.AddBezier(MyBeginPoint.GetPointF(), P2.GetPointF(), P3.GetPointF(), P.GetPointF());
                            MyBeginPoint = P;
                        }
                        else
                        {
                            if ((PdfValueParser.EndsWithCommand(Text1, "l")))
                            {
                                //Agregamos una linea
                                string[] Parts = Text1.Split(new char[] { ' ' });
                                if (Parts.Length < 3)
                                {
                                    continue;
                                }

                                double Finalx = PdfValueParser.FloatParse(Parts[(Parts.Length - 3)]);
                                double Finaly = PdfValueParser.FloatParse(Parts[(Parts.Length - 2)]);

                                PointD[] Points = { new PointD(Finalx, Finaly) };
                                MyMatrix.hwm(Points);
                                PointD FinalPoint = new PointD((Points[0].X - X) * ZoomX, (HeightBox - (Points[0].Y - Y) + TYbis) * ZoomY);

                                InitAddLine = true;

                                // A zero-length segment, when frm.apfk.hip is non-zero, is
                                // replaced by two tiny strokes that go only into AddLineFROMClip
                                // and are not gathered for replay.
                                if (MyBeginPoint.X == FinalPoint.X && MyBeginPoint.Y == FinalPoint.Y && frm.apfk.hip != 0)
                                {
                                    PointD StartLineCap = new PointD(MyBeginPoint.X, MyBeginPoint.Y);
                                    // Example: with a point at Y=100, the first stroke runs from
                                    // 99.995 and the second, in its own figure, from 100.005, both
                                    // ending at Y=100.
                                    StartLineCap.Y -= 0.005f;
                                    AddLineFROMClip.AddLine(StartLineCap.GetPointF(), FinalPoint.GetPointF());
                                    AddLineFROMClip.StartFigure();
                                    StartLineCap.Y += 0.01f;
                                    AddLineFROMClip.AddLine(StartLineCap.GetPointF(), FinalPoint.GetPointF());
                                }
                                else
                                {
                                    if (!BColoreado)
                                    {
                                        AddLineTOClip.AddLine(MyBeginPoint.GetPointF(), FinalPoint.GetPointF());
                                        GPathAdd += Text1 + "\r\n";
                                    }
                                    AddLineFROMClip.AddLine(MyBeginPoint.GetPointF(), FinalPoint.GetPointF());
                                }

                                MyBeginPoint = FinalPoint;
                            }
                            else
                            {
                                // This branch tests with EndsWith, not EndsWithCommand like the
                                // other operators.
                                if ((PdfValueParser.EndsWith(Text1, "h")))
                                {
                                    if ((InitAddLine))
                                    {
                                        // A closing line is added only when something was drawn
                                        // and the current point differs from the subpath start.
                                        if ((MyBeginPoint.X != MyEndPoint.X || (!(MyBeginPoint.Y == MyEndPoint.Y))))
                                        {
                                            if ((!BColoreado))
                                            {
                                                AddLineTOClip.AddLine(MyBeginPoint.GetPointF(), MyEndPoint.GetPointF());
                                            }

                                            AddLineFROMClip.AddLine(MyBeginPoint.GetPointF(), MyEndPoint.GetPointF());
                                            MyBeginPoint.X = MyEndPoint.X * 1;
                                            MyBeginPoint.Y = MyEndPoint.Y * 1;
                                        }
                                    }

                                    // Both figures are closed whether or not a closing line was
                                    // added; InitAddLine is then reset, so a following m does not
                                    // trigger a replay.
                                    AddLineFROMClip.CloseFigure();
                                    AddLineTOClip.CloseFigure();
                                    InitAddLine = false;
                                }
                            }
                        }
                    }
                }
            }
        } while ((Text1 != null));
    }

    #endregion
}
