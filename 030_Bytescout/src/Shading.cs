/*
 * Builds GDI+ brushes for PDF shading dictionaries, and provides PathPair, which holds a fill path
 * and a stroke path. A Shading reads its dictionary through shadingObject.aley lazily: Type,
 * Coords, Functions and Extend are parsed on first access and cached when found. The constructor
 * settles the colour space. CreateBrush then asks GetColors for a start and end colour, taken by
 * evaluating the functions at their domain ends. It builds a linear gradient for axial shadings
 * and an elliptical path gradient for radial ones. For axial shadings it also sets FillArea and
 * FillBrush, so those fields hold values only after such a call.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;


/// <summary>
/// Dispose releases whichever of the two paths is still set.
/// </summary>
internal class PathPair : System.IDisposable
{
    public System.Drawing.Drawing2D.GraphicsPath FillPath;
    public System.Drawing.Drawing2D.GraphicsPath StrokePath;
    public PathPair(System.Drawing.Drawing2D.GraphicsPath fillPath, System.Drawing.Drawing2D.GraphicsPath strokePath)
    {
        FillPath = fillPath;
        StrokePath = strokePath;
    }
    /// <summary>
    /// Drops both references without disposing them, so a later Dispose does nothing and whoever
    /// took the paths now owns them.
    /// </summary>
    public void ClearPaths()
    {
        FillPath = null;
        StrokePath = null;
    }
    public void Dispose()
    {
        if (FillPath != null)
        {
            FillPath.Dispose();
        }
        if (StrokePath != null)
        {
            StrokePath.Dispose();
        }
    }
}

internal class Shading
{
    private PdfObject shadingObject = null;
    private PdfDocument2 document = null;

    internal ShadingKind shadingType = ShadingKind.Invalid;

    private System.Collections.Generic.List<PdfFunction> functions = null;
    private bool antiAlias = false;
    private bool[] extend = null;
    private double[] coords = null;

    public System.Drawing.Brush FillBrush = null;

    public System.Drawing.Drawing2D.GraphicsPath FillArea = null;

    /// <summary>
    /// Distance, in mapped units, by which the axial FillArea corners and FillBrush endpoints are
    /// pushed out.
    /// </summary>
    private const double GradientExtent = 9600;
    /// <summary>
    /// Resolved with ResolveReference and parsed by fxn on first read. Without /Coords the property
    /// returns null, and because null is not cached it checks again on every access. Axial shadings
    /// read four values (x0 y0 x1 y1); radial shadings read six (x0 y0 r0 x1 y1 r1).
    /// </summary>
    public double[] Coords
    {
        get
        {
            if (coords == null)
            {
                string coordsStr;
                if (shadingObject.aley["/Coords"] != null)
                {
                    coordsStr = shadingObject.aley["/Coords"];
                    coordsStr = document.ResolveReference(coordsStr);
                    coords = PdfUtil.fxn(coordsStr);
                }
            }
            return coords;
        }
    }
    /// <summary>
    /// Starts as two false flags and reads /Extend only when Functions yields at least one
    /// function; the result is cached even when the defaults are kept. Example: "[true  false]"
    /// loses its brackets and collapses to "true false". The first word sets extend[0], and the
    /// text after the first space, "false", decides extend[1].
    /// </summary>
    public bool[] Extend
    {
        get
        {
            if (extend == null)
            {
                extend = new bool[] { false, false };

                if ((Functions != null) && Functions.Count != 0 && shadingObject.aley["/Extend"] != null)
                {
                    string strExtend = shadingObject.aley["/Extend"];
                    strExtend = strExtend.Substring(1, strExtend.Length - 2).Trim().ToLower();
                    for (; strExtend.IndexOf("  ") > -1; strExtend = strExtend.Replace("  ", " ")) ;
                    if (PdfUtil.fyu(strExtend, "true")) extend[0] = true;
                    strExtend = strExtend.Substring(strExtend.IndexOf(" ")).Trim();
                    if (PdfUtil.fyu(strExtend, "true"))
                    {
                        extend[1] = true;
                    }
                }
            }
            return extend;
        }
    }

    public bool AntiAlias
    {
        get
        {
            return antiAlias;
        }
    }

    /// <summary>
    /// A bracketed /Function value is split by gbj into several entries. A single value becomes one
    /// int entry when fwx accepts it and one string entry otherwise. Each entry goes to the
    /// matching PdfFunction constructor. Without /Function the property returns null, which is not
    /// cached, so it is checked again on every access.
    /// </summary>
    public System.Collections.Generic.List<PdfFunction> Functions
    {
        get
        {
            if (functions == null)
            {
                functions = new System.Collections.Generic.List<PdfFunction>();
                while (functions.Count == 0)
                {
                    if (shadingObject.aley["/Function"] != null)
                    {
                        string strFunc = shadingObject.aley["/Function"].Trim();
                        object[] objFunc = null;

                        if ((strFunc[0] == '[' && strFunc[strFunc.Length - 1] == ']'))
                            objFunc = PdfUtil.gbj(strFunc);
                        else
                        {
                            int idx = 0;
                            if (PdfUtil.fwx(strFunc, out idx))
                                objFunc = new object[] { idx };
                            else
                                objFunc = new object[] { strFunc };
                        }


                        foreach (object obj in objFunc)
                        {
                            if (obj is int)
                            {
                                functions.Add(new PdfFunction((int)obj, document));
                            }
                            else
                            {
                                //means string
                                functions.Add(new PdfFunction((string)obj, document));
                            }
                        }
                    }
                    else
                    {
                        functions = null;
                        break;
                    }
                }
            }
            return functions;
        }
    }

    /// <summary>
    /// Invalid (0) doubles as "not read yet", so the value is read from /ShadingType through fxd on
    /// first access.
    /// </summary>
    public ShadingKind Type
    {
        get
        {
            if (shadingType == ShadingKind.Invalid)
            {
                shadingType = (ShadingKind)PdfUtil.fxd(shadingObject.aley["/ShadingType"]);
            }
            return shadingType;
        }
    }

    /// <summary>
    /// Looks the object up by number, then runs the main constructor.
    /// </summary>
    public Shading(int objectNumber, ref PdfDocument2 pdfDocument) : this(pdfDocument.GetObject(objectNumber), ref pdfDocument)
    {
    }


    public Shading(PdfObject source, ref PdfDocument2 pdfDocument)
    {
        shadingObject = null;
        document = null;
        shadingType = ShadingKind.Invalid;
        functions = null;
        antiAlias = false;
        extend = null;
        coords = null;
        FillBrush = null;
        FillArea = null;
        document = pdfDocument;


        {
            shadingObject = source;
            if (shadingObject.aley["/AntiAlias"] != null && PdfUtil.fyu(shadingObject.aley["/AntiAlias"].ToLower(), "true")) antiAlias = true;

            // The colour-space name is written back into the shading's own dictionary as
            // /MyAltColorSpace. Any later reader of the same PdfObject, including another Shading,
            // therefore finds it already set. Without /ColorSpace the key is not added.
            if (shadingObject.aley["/MyAltColorSpace"] == null && shadingObject.aley["/ColorSpace"] != null) shadingObject.aley.Add("/MyAltColorSpace", pdfDocument.GetColorSpaceName(ref shadingObject));

            // A Separation or DeviceN name creates the converter GetColors uses. With any other
            // colour space both stay null, and GetColors uses the function outputs directly.
            if (PdfUtil.fyu(shadingObject.aley["/MyAltColorSpace"], "/Separation"))
            {
                myColorSpaceSeparation = new SeparationColorSpace(shadingObject.aley["/MyAltColorSpace"], pdfDocument);
            }
            else if (PdfUtil.fyu(shadingObject.aley["/MyAltColorSpace"], "/DeviceN"))
            {
                myColorSpaceDeviceN = new DeviceNColorSpace(shadingObject.aley["/MyAltColorSpace"], pdfDocument);
            }
        }
    }

    private SeparationColorSpace myColorSpaceSeparation = null;
    private DeviceNColorSpace myColorSpaceDeviceN = null;


    /// <summary>
    /// Points go through matrix.gto, then x' = (x - offsetX) * scaleX and y' = (height - (y -
    /// offsetY)) * scaleY; unlike paths, no shiftY is added. Both colours get the given alpha.
    /// Returns a LinearGradientBrush for axial shadings and a PathGradientBrush for radial ones. It
    /// returns null for function-based shadings or a radial one whose radii are both zero, and the
    /// shared Brushes.Black for the remaining kinds.
    /// </summary>
    public System.Drawing.Brush CreateBrush(Matrix2 matrix, double scaleX, double scaleY, double height, double offsetX, double offsetY, int alpha)
    {
        System.Drawing.Brush myBrush = null;

        if (true)
        {
            // Without functions the gradient runs from white to black.
            System.Drawing.Color clr1 = System.Drawing.Color.White;
            System.Drawing.Color clr2 = System.Drawing.Color.Black;
            double[] domain = new double[] { 0, 1 };

            if (Functions != null)
            {
                GetColors(Functions, out clr1, out clr2);
            }

            //color here now
            clr1 = System.Drawing.Color.FromArgb(alpha, clr1.R, clr1.G, clr1.B);
            clr2 = System.Drawing.Color.FromArgb(alpha, clr2.R, clr2.G, clr2.B);

            switch (Type)
            {
                // Function-based shadings leave myBrush null, so null is returned.
                case ShadingKind.FunctionBased:
                    break;

                case ShadingKind.Axial:
                    PdfPoint[] ptsa2 = new PdfPoint[] { new PdfPoint(Coords[0], Coords[1]), new PdfPoint(Coords[2], Coords[3]) };

                    // angle is the axis direction minus pi, passed through fxx and then reduced by
                    // the matrix's alkm. It is used only for the offsets below.
                    double angle = PdfUtil.fxx(Math.Atan2(ptsa2[1].ally - ptsa2[0].ally, ptsa2[1].allx - ptsa2[0].allx) - Math.PI);
                    angle -= matrix.alkm;

                    for (int i_1 = 0; i_1 < ptsa2.Length; i_1++)
                    {
                        ptsa2[i_1] = matrix.gto(ptsa2[i_1]);
                        ptsa2[i_1] = new PdfPoint((ptsa2[i_1].allx - offsetX) * scaleX,
                            (height - (ptsa2[i_1].ally - offsetY)) * scaleY);
                    }

                    System.Drawing.PointF startPt = ptsa2[0].hgk();
                    System.Drawing.PointF endPt = ptsa2[1].hgk();

                    float eps_val = 0.016f;
                    // When the mapped ends are within 0.016 in x, the end is moved 0.016 further
                    // on its own side. For example, start x 5.000 and end x 5.010 give end x
                    // 5.026.
                    if (Math.Abs(startPt.X - endPt.X) < eps_val)
                    {
                        endPt.X += (endPt.X < startPt.X ? -eps_val : eps_val);
                    }

                    // This plain start-to-end gradient, with its default wrap mode, is the brush
                    // returned; FillBrush is built separately.
                    System.Drawing.Drawing2D.LinearGradientBrush lbr = new System.Drawing.Drawing2D.LinearGradientBrush(startPt, endPt, clr1, clr2);


                    // With a0 as the angle after subtracting alkm, the steps below switch it
                    // between a0 + 90 and -a0. For a0 = 30, pt1 uses 120, pt11 uses -30, the start
                    // shift uses 120 and the end shift uses -30.
                    angle += 90;

                    PdfPoint pt1 = new PdfPoint(ptsa2[0].allx * 1d, ptsa2[0].ally * 1d);

                    // pt1–pt2 and pt11–pt22 are copies of the mapped start-to-end segment, each
                    // moved by GradientExtent times fxw and fxv of its angle. Joined as pt1, pt2,
                    // pt22, pt11, they form the closed FillArea.
                    pt1.allx -= (GradientExtent) * PdfUtil.fxw(angle);
                    pt1.ally -= (GradientExtent) * PdfUtil.fxv(angle);

                    PdfPoint pt2 = new PdfPoint(pt1.allx * 1d, pt1.ally * 1d);

                    pt2.allx += (ptsa2[1].allx - ptsa2[0].allx);
                    pt2.ally += (ptsa2[1].ally - ptsa2[0].ally);
                    
                    angle -= 90;
                    angle *= -1;

                    PdfPoint pt11 = new PdfPoint(ptsa2[0].allx * 1d, ptsa2[0].ally * 1d);

                    pt11.allx += (GradientExtent) * PdfUtil.fxv(angle);
                    pt11.ally += (GradientExtent) * PdfUtil.fxw(angle);

                    PdfPoint pt22 = new PdfPoint(pt11.allx * 1d, pt11.ally * 1d);

                    pt22.allx += (ptsa2[1].allx - ptsa2[0].allx);
                    pt22.ally += (ptsa2[1].ally - ptsa2[0].ally);

                    FillArea = new GraphicsPath();
                    FillArea.AddLine(pt1.hgk(), pt2.hgk());
                    FillArea.AddLine(pt2.hgk(), pt22.hgk());
                    FillArea.AddLine(pt22.hgk(), pt11.hgk());
                    FillArea.AddLine(pt11.hgk(), pt1.hgk());
                    FillArea.CloseFigure();


                    Blend mb = new Blend();

                    // Factors 0, 0, 1, 1 at positions 0, just under 0.5, just over 0.5 and 1 make
                    // FillBrush paint pure clr1 over the first half of its span and pure clr2 over
                    // the second. The change happens as a step at the middle rather than a blend.
                    float[] blendPoss = new float[] { 0.0f, (1.0f / 2.0f) - 0.0000001f,
                            (1.0f / 2.0f) + 0.0000001f, 1.0f};

                    float[] blendFactors = new float[] { 0.0f, 0.0f, 1.0f, 1.0f };
                    mb.Factors = blendFactors;
                    mb.Positions = blendPoss;


                    angle *= -1;
                    angle += 90;

                    // The FillBrush endpoints are the mapped axis ends, each moved by
                    // GradientExtent times fxv and fxw of the adjusted angles, with opposite
                    // signs.
                    ptsa2[0].allx -= (GradientExtent) * PdfUtil.fxv(angle);
                    ptsa2[0].ally += (GradientExtent) * PdfUtil.fxw(angle);

                    angle -= 90;
                    angle *= -1;

                    ptsa2[1].allx += (GradientExtent) * PdfUtil.fxw(angle);
                    ptsa2[1].ally -= (GradientExtent) * PdfUtil.fxv(angle);

                    // Applies the same 0.016 x nudge to the moved endpoints.
                    if (Math.Abs(ptsa2[0].allx - ptsa2[1].allx) < eps_val)
                    {
                        ptsa2[1].allx = ptsa2[1].allx + (ptsa2[1].allx > ptsa2[0].allx ? eps_val : -eps_val);
                    }

                    FillBrush = new System.Drawing.Drawing2D.LinearGradientBrush(ptsa2[0].hgk(), ptsa2[1].hgk(), clr1, clr2);
                    (FillBrush as System.Drawing.Drawing2D.LinearGradientBrush).Blend = mb;

                    myBrush = lbr;

                    break;

                case ShadingKind.Radial:

                    // Coords[2] and Coords[5] are the start and end radii.
                    if (Coords[2] == 0 && Coords[5] == 0) return null;

                    double focus = 0;

                    PdfPoint[] pts = null;

                    // The ellipse is the bounding square of the larger circle, and only that
                    // circle's centre is used. When the start circle is larger, the colours are
                    // swapped, so the centre always gets the colour of the smaller circle's end,
                    // and no focus is set.
                    if (Coords[2] > Coords[5])
                    {
                        pts = new PdfPoint[] { new PdfPoint(Coords[0] - Coords[2], Coords[1] - Coords[2]), new PdfPoint(Coords[0] + Coords[2], Coords[1] + Coords[2]) };
                        System.Drawing.Color swap = clr1;
                        clr1 = clr2;
                        clr2 = swap;
                    }
                    else
                    {
                        pts = new PdfPoint[] { new PdfPoint(Coords[3] - Coords[5], Coords[4] - Coords[5]), new PdfPoint(Coords[3] + Coords[5], Coords[4] + Coords[5]) };
                        // Example: r0 = 10 and r1 = 40 give focus 0.25, so FocusScales (0.25,
                        // 0.25) fills the inner quarter of the ellipse with CenterColor.
                        if (Coords[2] > 0) focus = Coords[2] / Coords[5];
                    }

                    for (int i2 = 0; i2 < pts.Length; i2++)
                    {
                        pts[i2] = matrix.gto(pts[i2]);
                        pts[i2] = new PdfPoint((pts[i2].allx - offsetX) * scaleX,
                            (height - (pts[i2].ally - offsetY)) * scaleY);
                    }

                    // Moves the second corner 0.015 further from the first in x and y, so the
                    // ellipse's width and height stay non-zero.
                    float eps_val2 = 0.015f;
                    if (Math.Abs(pts[0].allx - pts[1].allx) < eps_val2)
                    {
                        pts[1].allx += (pts[1].allx > pts[0].allx ? eps_val2 : -eps_val2);
                    }
                    if (Math.Abs(pts[0].ally - pts[1].ally) < eps_val2)
                    {
                        pts[1].ally += (pts[1].ally > pts[0].ally ? eps_val2 : -eps_val2);
                    }

                    System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                    gp.AddEllipse(new System.Drawing.RectangleF((float)(pts[0].allx), (float)(pts[0].ally),
                        (float)(pts[1].allx - pts[0].allx), (float)(pts[1].ally - pts[0].ally)));

                    System.Drawing.Drawing2D.PathGradientBrush pb = new System.Drawing.Drawing2D.PathGradientBrush(gp);

                    // The box midpoint, which is the larger circle's mapped centre.
                    pb.CenterPoint = new System.Drawing.PointF((float)(pts[0].allx + (pts[1].allx - pts[0].allx) / 2d),
                        (float)(pts[0].ally + (pts[1].ally - pts[0].ally) / 2d));

                    pb.CenterColor = clr1;
                    pb.SurroundColors = new System.Drawing.Color[] { clr2 };

                    if (focus > 0)
                    {
                        pb.FocusScales = new System.Drawing.PointF((float)(focus), (float)(focus));
                    }

                    myBrush = pb;

                    break;
                // Free-form, lattice, Coons and tensor shadings get the shared Brushes.Black, not
                // a new brush.
                default:
                    myBrush = System.Drawing.Brushes.Black;
                    break;
            }

            return myBrush;
        }
    }
    /// <summary>
    /// Evaluates the functions at both ends of their domains and turns each result into an opaque
    /// colour. A single function gives all components, while several functions each give one
    /// component from their first output. Separation and DeviceN results go through their
    /// converters first. Four components are passed as bytes to document.Tracker.irn, and its first
    /// three bytes are used as RGB. Otherwise the first three components are used directly, so they
    /// must lie in 0–255 or Color.FromArgb throws.
    /// </summary>
    private void GetColors(System.Collections.Generic.List<PdfFunction> functionList, out System.Drawing.Color startColor, out System.Drawing.Color endColor)
    {
        System.Drawing.Color inpClr1 = Color.White, inpClr2 = Color.Black;

        int[] inpClr1_arr = null, inpClr2_arr = null;
        byte[] tmpByte;

        if (functionList.Count == 1)
        {
            PdfFunction obj = functionList[0];

            // Separation converts only the first output at each end.
            if (myColorSpaceSeparation != null)
            {
                double[] dbls = obj.Compute(obj.Domain[0]);
                double[] dbls2 = obj.Compute(obj.Domain[1]);

                inpClr1_arr = myColorSpaceSeparation.__n5c328662f5e153059e07f17f(dbls[0]);
                inpClr2_arr = myColorSpaceSeparation.__n5c328662f5e153059e07f17f(dbls2[0]);
            }
            else if (myColorSpaceDeviceN != null)
            {
                double[] dbls = obj.Compute(obj.Domain[0]);
                double[] dbls2 = obj.Compute(obj.Domain[1]);

                inpClr1_arr = Array.ConvertAll(myColorSpaceDeviceN.iwq(dbls), Convert.ToInt32);
                inpClr2_arr = Array.ConvertAll(myColorSpaceDeviceN.iwq(dbls2), Convert.ToInt32);
            }
            else
            {
                // A two-entry Domain is one input, evaluated at its minimum and maximum. A longer
                // Domain is read as min/max pairs: for example, [0 1 0 2] gives inputs [0, 0] and
                // [1, 2].
                if (obj.Domain.Length == 2)
                {
                    inpClr1_arr = obj.Evaluate(obj.Domain[0]);
                    inpClr2_arr = obj.Evaluate(obj.Domain[1]);
                }
                else
                {
                    double[] tmpd1 = new double[obj.Domain.Length / 2], tmpd2 = new double[obj.Domain.Length / 2];
                    for (int i = 0; i < obj.Domain.Length / 2; i++)
                    {
                        tmpd1[i] = obj.Domain[2 * i];
                        tmpd2[i] = obj.Domain[2 * i + 1];
                    }

                    inpClr1_arr = obj.Evaluate(tmpd1);
                    inpClr2_arr = obj.Evaluate(tmpd2);
                }
            }
        }
        else
        {
            // Each function is computed at its own domain ends. For Separation only the first
            // function's values are converted.
            if (myColorSpaceSeparation != null)
            {
                double[] dbls1 = new double[functionList.Count], dbls2 = new double[functionList.Count];

                for (int idx = 0; idx < functionList.Count; idx++)
                {
                    dbls1[idx] = functionList[idx].Compute(functionList[idx].Domain[0])[0];
                    dbls2[idx] = functionList[idx].Compute(functionList[idx].Domain[1])[0];
                }

                inpClr1_arr = myColorSpaceSeparation.__n5c328662f5e153059e07f17f(dbls1[0]);
                inpClr2_arr = myColorSpaceSeparation.__n5c328662f5e153059e07f17f(dbls2[0]);
            }
            else if (myColorSpaceDeviceN != null)
            {
                double[] dbls1 = new double[functionList.Count], dbls2 = new double[functionList.Count];

                for (int idx = 0; idx < functionList.Count; idx++)
                {
                    dbls1[idx] = functionList[idx].Compute(functionList[idx].Domain[0])[0];
                    dbls2[idx] = functionList[idx].Compute(functionList[idx].Domain[1])[0];
                }

                inpClr1_arr = Array.ConvertAll(myColorSpaceDeviceN.iwq(dbls1), Convert.ToInt32);
                inpClr2_arr = Array.ConvertAll(myColorSpaceDeviceN.iwq(dbls2), Convert.ToInt32);
            }
            else
            {
                // Each function supplies one component; for example, three functions give R, G and
                // B from their first integer outputs.
                inpClr1_arr = new int[functionList.Count];
                inpClr2_arr = new int[functionList.Count];

                for (int idx = 0; idx < functionList.Count; idx++)
                {
                    inpClr1_arr[idx] = functionList[idx].Evaluate(functionList[idx].Domain[0])[0];
                    inpClr2_arr[idx] = functionList[idx].Evaluate(functionList[idx].Domain[1])[0];
                }
            }
        }

        if (inpClr1_arr.Length == 4 && inpClr2_arr.Length == 4)
        {
            tmpByte = document.Tracker.irn((byte)inpClr1_arr[0],
                (byte)inpClr1_arr[1], (byte)inpClr1_arr[2], (byte)inpClr1_arr[3]);

            inpClr1 = Color.FromArgb(255,
                (int)tmpByte[0], (int)tmpByte[1], (int)tmpByte[2]);

            tmpByte = document.Tracker.irn((byte)inpClr2_arr[0],
                (byte)inpClr2_arr[1], (byte)inpClr2_arr[2], (byte)inpClr2_arr[3]);

            inpClr2 = Color.FromArgb(255,
                (int)tmpByte[0], (int)tmpByte[1], (int)tmpByte[2]);

            startColor = inpClr1;
            endColor = inpClr2;
            return;
        }

        inpClr1 = Color.FromArgb(255,
            (int)inpClr1_arr[0], (int)inpClr1_arr[1], (int)inpClr1_arr[2]);

        inpClr2 = Color.FromArgb(255,
            (int)inpClr2_arr[0], (int)inpClr2_arr[1], (int)inpClr2_arr[2]);

        startColor = inpClr1;
        endColor = inpClr2;
    }

    /// <summary>
    /// Values 1 to 7 match the PDF ShadingType numbers. Invalid (0) is not a PDF type; Type uses it
    /// as the unread marker.
    /// </summary>
    internal enum ShadingKind : int
    {
        Invalid = 0,
        FunctionBased = 1,
        Axial = 2,
        Radial = 3,
        FreeForm = 4,
        Lattice = 5,
        Coons = 6,
        Tensor = 7
    }
}
