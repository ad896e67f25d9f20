/*
 * Wraps a shading dictionary and turns axial and radial shadings into GDI+ brushes in device
 * coordinates. Coords, Extend, Function and Type are read from the dictionary on first access and
 * cached in fields. getBrush takes the two end colors from getFunctionColor, applies alpha, maps
 * the geometry through the ctm, subtracts the bounds, flips Y against Height and scales. For axial
 * shadings it also sets ExtraClip and Background as side results, which radial shadings leave as
 * they were. Function shadings yield null and any other type gives solid black.
 */
using PDFCore.Core;
using PDFCore.Imaging;
using PDFCore.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PDFCore.Rendering
{
    class PDFShading
    {
        PDFObject baseobject;
        PDFDocument doc;
        ShadingType shadingtype = ShadingType.Undefined;
        PDFFunction function;
        bool antialias;
        /// <summary>
        /// Both caches stay null until the matching property is first read.
        /// </summary>
        bool[] extend = null;
        double[] coords = null;

        PDFSeparationColorspace separationColor;

        public Brush Background;

        /// <summary>
        /// Distance in device units by which the axial case pushes points out, so the extra shapes
        /// reach far past the two endpoints.
        /// </summary>
        const double BIGNUMBER = 9600;

        internal enum ShadingType
        {
            Undefined = 0,
            Function = 1,
            Axial = 2,
            Radial = 3,
            Free_form = 4,
            Lattice_form = 5,
            Coons_patch = 6,
            Tensor_product = 7
        }
        public GraphicsPath ExtraClip;
        public double[] Coords
        {
            get
            {
                if (coords == null)
                {
                    // The /Coords entry may be given indirectly, so it is resolved through the
                    // document before being parsed into numbers.
                    string res = baseobject.Dictionary["/Coords"];
                    res = doc.getObjectAsStringFromString(res);
                    coords = PDFUtils.PDFArrayToDoubleArray(res);
                }
                return coords;
            }
        }
        public bool[] Extend
        {
            get
            {
                if (extend == null)
                {
                    // Both flags default to false, and stay false when there is no Function or no
                    // /Extend entry.
                    extend = new bool[2];
                    if (Function != null)
                    {
                        if (baseobject.Dictionary["/Extend"] != null)
                        {
                            string res = baseobject.Dictionary["/Extend"];
                            // Strips the brackets, lowercases and collapses runs of spaces.
                            // Example: "[true  False]" becomes "true false"; the first check sets
                            // extend[0], and the text after the first space, "false", leaves
                            // extend[1] false.
                            res = res.Substring(1, res.Length - 2).Trim().ToLower();
                            while (res.IndexOf("  ") > -1)
                                res = res.Replace("  ", " ");
                            if (PDFUtils.StartsWith(res, "true"))
                                extend[0] = true;
                            res = res.Substring(res.IndexOf(" ")).Trim();
                            if (PDFUtils.StartsWith(res, "true"))
                                extend[1] = true;
                        }
                    }
                }
                return extend;
            }
        }
        public bool AntiAlias
        {
            get { return antialias; }
        }
        public PDFFunction Function
        {
            get
            {
                if (function == null)
                {
                    // An indirect reference is loaded by object id; otherwise the inline function
                    // text is parsed. When /Function is absent nothing is cached, so each later
                    // read repeats this lookup.
                    if (baseobject.Dictionary["/Function"] != null)
                    {
                        int id = 0;
                        if (PDFUtils.isPDFObject(baseobject.Dictionary["/Function"], out id))
                            function = new PDFFunction(id, doc);
                        else
                            function = new PDFFunction(baseobject.Dictionary["/Function"], doc);
                    }
                    else
                        function = null;
                }
                return function;
            }
        }
        public ShadingType Type
        {
            get
            {
                // Undefined (0) doubles as the not-yet-read marker.
                if (shadingtype == ShadingType.Undefined)
                {
                    shadingtype = (ShadingType)PDFUtils.IntParseFast(baseobject.Dictionary["/ShadingType"]);
                }
                return shadingtype;
            }
        }

        public PDFShading(int objid, ref PDFDocument doc)
            : this(doc.getObjectFromID(objid), ref doc)
        { }

        public PDFShading(PDFObject obj, ref PDFDocument doc)
        {
            this.doc = doc;
            baseobject = obj;
            // Any /AntiAlias value starting with "true", in any letter case, turns antialiasing
            // on.
            if (baseobject.Dictionary["/AntiAlias"] != null)
                if (PDFUtils.StartsWith(baseobject.Dictionary["/AntiAlias"].ToLower(), "true"))
                    antialias = true;
            // The resolved color space is stored back in the object's own dictionary under
            // /MyAltColorSpace, so later users of the same object find it already present.
            if (baseobject.Dictionary["/MyAltColorSpace"] == null && baseobject.Dictionary["/ColorSpace"] != null)
                baseobject.Dictionary.Add("/MyAltColorSpace", doc.findColorSpace(ref baseobject));

            // A separation color space is kept so that getFunctionColor can map function output
            // through it.
            if (PDFUtils.StartsWith(baseobject.Dictionary["/MyAltColorSpace"], "/Separation"))
                separationColor = new PDFSeparationColorspace(baseobject.Dictionary["/MyAltColorSpace"], doc);
        }
        public Brush getBrush(PDFMatrix ctm, double cscalex, double cscaley, double Height, double xbound, double ybound, int alpha)
        {
            Brush outputBrush = null;
            Color col0 = Color.Black;
            Color col1 = Color.White;
            // The out arguments are crossed: the color at the start of the domain lands in col1
            // and the end color in col0, so col1 belongs to the gradient's start point throughout.
            // Without a function, col1 stays white and col0 black.
            if (Function != null)
                getFunctionColor(Function, out col1, out col0);

            col1 = Color.FromArgb(alpha, col1.R, col1.G, col1.B);
            col0 = Color.FromArgb(alpha, col0.R, col0.G, col0.B);
            switch (Type)
            {
                case ShadingType.Axial:
                    {
                        PointD[] pts = new PointD[] { new PointD(Coords[0], Coords[1]), new PointD(Coords[2], Coords[3]) };
                        // Angle in degrees of the axis from the first point to the second, minus
                        // 180 and corrected by the ctm's rotation. Later steps turn it by 90
                        // degrees and negate it to get directions along and across the axis.
                        double angle = PDFUtils.Rad2Deg(Math.Atan2(pts[1].Y - pts[0].Y, pts[1].X - pts[0].X) - Math.PI);
                        angle -= ctm.RotationAngle;

                        for (int i = 0; i < pts.Length; i++)
                        {
                            // User space to device: the ctm is applied first, then the bounds are
                            // subtracted, Y is flipped against Height and the result is scaled.
                            pts[i] = ctm.CoordinateTransformation(pts[i]);
                            pts[i] = new PointD((pts[i].X - xbound) * cscalex, (Height - (pts[i].Y - ybound)) * cscaley);
                        }
                        PointF p0 = pts[0].GetPointF();
                        PointF p1 = pts[1].GetPointF();

                        float min = .015f;
                        // Endpoints closer than 0.015 in X are pushed at least that far apart, so
                        // the brush never receives two identical points. Example: p0.X = p1.X = 5
                        // takes the else branch and sets p1.X to 4.985.
                        if (Math.Abs(p0.X - p1.X) < min) p1.X += p1.X > p0.X ? min : -min;

                        LinearGradientBrush linearbrush = new LinearGradientBrush(p0, p1, col1, col0);

                        // With A as the corrected angle, pn0 and pn2 sit 9600 units from p0 on
                        // opposite sides along (-sin A, cos A). pn1 and pn3 are the same points
                        // shifted by p1 - p0, so ExtraClip is a long band spanning the two
                        // endpoints.
                        angle += 90;
                        PointD pn0 = new PointD(pts[0].X, pts[0].Y);
                        pn0.X -= BIGNUMBER * PDFUtils.Cosd(angle);
                        pn0.Y -= BIGNUMBER * PDFUtils.Sind(angle);

                        PointD pn1 = new PointD(pn0.X, pn0.Y);
                        pn1.X += pts[1].X - pts[0].X;
                        pn1.Y += pts[1].Y - pts[0].Y;

                        angle -= 90;
                        angle *= -1;

                        PointD pn2 = new PointD(pts[0].X, pts[0].Y);
                        pn2.X += BIGNUMBER * PDFUtils.Sind(angle);
                        pn2.Y += BIGNUMBER * PDFUtils.Cosd(angle);

                        PointD pn3 = new PointD(pn2.X, pn2.Y);
                        pn3.X += pts[1].X - pts[0].X;
                        pn3.Y += pts[1].Y - pts[0].Y;

                        ExtraClip = new GraphicsPath();
                        ExtraClip.AddLine(pn0.GetPointF(), pn1.GetPointF());
                        ExtraClip.AddLine(pn1.GetPointF(), pn3.GetPointF());
                        ExtraClip.AddLine(pn3.GetPointF(), pn2.GetPointF());
                        ExtraClip.AddLine(pn2.GetPointF(), pn0.GetPointF());
                        ExtraClip.CloseFigure();

                        Blend blend = new Blend();
                        // The factor jumps from 0 to 1 between 0.4999999 and 0.5000001, so
                        // Background shows the start color on one half and the end color on the
                        // other, with a hard edge between them.
                        float[] positions = new float[] { 0, .4999999f, .5000001f, 1 };
                        float[] fac = new float[] { 0, 0, 1, 1 };
                        blend.Factors = fac;
                        blend.Positions = positions;

                        // Moves pts[0] 9600 units along (-cos A, -sin A) and pts[1] the same
                        // distance along (cos A, sin A). The shifts are equal and opposite, so the
                        // blend's switch point stays halfway between the original endpoints.
                        angle *= -1;
                        angle += 90;
                        pts[0].X -= BIGNUMBER * PDFUtils.Sind(angle);
                        pts[0].Y += BIGNUMBER * PDFUtils.Cosd(angle);
                        angle -= 90;
                        angle *= -1;
                        pts[1].X += BIGNUMBER * PDFUtils.Cosd(angle);
                        pts[1].Y -= BIGNUMBER * PDFUtils.Sind(angle);

                        if (Math.Abs(pts[0].X - pts[1].X) < min) pts[1].X += pts[1].X > pts[0].X ? min : -min;
                        Background = new LinearGradientBrush(pts[0].GetPointF(), pts[1].GetPointF(), col1, col0);
                        ((LinearGradientBrush)Background).Blend = blend;

                        outputBrush = linearbrush;
                        break;
                    }
                case ShadingType.Radial:
                    {
                        // If both radii are zero, no brush is returned.
                        if (Coords[2] == 0 && Coords[5] == 0)
                            return null;
                        PointD[] pts;
                        double x = 0;
                        // The larger circle's bounding box becomes the ellipse. When the start
                        // circle is larger, the colors are swapped so that the center shows the
                        // end color.
                        if (Coords[2] > Coords[5])
                        {
                            pts = new PointD[] { new PointD(Coords[0] - Coords[2], Coords[1] - Coords[2]), new PointD(Coords[0] + Coords[2], Coords[1] + Coords[2]) };
                            Color swap = col0;
                            col0 = col1;
                            col1 = swap;
                        }
                        else
                        {
                            pts = new PointD[] { new PointD(Coords[3] - Coords[5], Coords[4] - Coords[5]), new PointD(Coords[3] + Coords[5], Coords[4] + Coords[5]) };
                            // The focus scale is the ratio of the radii. Example: a start radius
                            // of 10 and an end radius of 40 give 0.25, so the inner quarter of the
                            // ellipse carries the pure center color.
                            if (Coords[2] > 0)
                                x = Coords[2] / Coords[5];
                        }

                        for (int i = 0; i < pts.Length; i++)
                        {
                            pts[i] = ctm.CoordinateTransformation(pts[i]);
                            pts[i] = new PointD((pts[i].X - xbound) * cscalex, (Height - (pts[i].Y - ybound)) * cscaley);
                        }

                        float min = .015f;
                        if (Math.Abs(pts[0].X - pts[1].X) < min) pts[1].X += pts[1].X > pts[0].X ? min : -min;
                        // As in the axial case, this keeps the box from collapsing in X or Y.
                        if (Math.Abs(pts[0].Y - pts[1].Y) < min) pts[1].Y += pts[1].Y > pts[0].Y ? min : -min;

                        GraphicsPath path = new GraphicsPath();
                        path.AddEllipse(new RectangleF((float)pts[0].X, (float)pts[0].Y, (float)(pts[1].X - pts[0].X), (float)(pts[1].Y - pts[0].Y)));
                        PathGradientBrush p = new PathGradientBrush(path);
                        // The gradient radiates from the middle of the box, with col1 at the
                        // center fading to col0 at the ellipse edge.
                        p.CenterPoint = new PointF((float)(pts[0].X + (pts[1].X - pts[0].X) / 2), (float)(pts[0].Y + (pts[1].Y - pts[0].Y) / 2));
                        p.CenterColor = col1;
                        p.SurroundColors = new Color[] { col0 };
                        if (x > 0)
                            p.FocusScales = new PointF((float)x, (float)x);
                        return p;
                    }
                // Function-based shadings leave outputBrush null.
                case ShadingType.Function:
                    break;
                default:
                    outputBrush = Brushes.Black;
                    break;
            }
            return outputBrush;
        }

        /// <summary>
        /// Computes the colors at the two ends of the function's domain, using the first three
        /// sample components as red, green and blue at full opacity.
        /// </summary>
        void getFunctionColor(PDFFunction func, out Color color0, out Color color1)
        {
            color0 = Color.White;
            color1 = Color.Black;
            if (separationColor != null)
            {
                // With a separation color space, the function is evaluated at the domain bounds
                // and only its first output is mapped through the color space.
                double[] v0 = func.getValue(func.Domain[0]);
                double[] v1 = func.getValue(func.Domain[1]);
                int[] res0 = separationColor.getSample(v0[0]);
                int[] res1 = separationColor.getSample(v1[0]);
                color0 = Color.FromArgb(255, res0[0], res0[1], res0[2]);
                color1 = Color.FromArgb(255, res1[0], res1[1], res1[2]);
            }
            else if (func.Domain.Length == 2)
            {
                int[] res0 = func.getSample(func.Domain[0]);
                int[] res1 = func.getSample(func.Domain[1]);
                color0 = Color.FromArgb(255, res0[0], res0[1], res0[2]);
                color1 = Color.FromArgb(255, res1[0], res1[1], res1[2]);
            }
            else
            {
                // For several inputs, lower bounds sit at even indices and upper bounds at odd
                // ones. Example: Domain [0 1 0 2] gives actual0 = [0, 0] and actual1 = [1, 2].
                double[] actual0 = new double[func.Domain.Length / 2];
                double[] actual1 = new double[func.Domain.Length / 2];
                for (int i = 0; i < func.Domain.Length / 2; i++)
                {
                    actual0[i] = func.Domain[2 * i];
                    actual1[i] = func.Domain[2 * i + 1];
                }
                int[] res0 = func.getSample(actual0);
                int[] res1 = func.getSample(actual1);
                color0 = Color.FromArgb(255, res0[0], res0[1], res0[2]);
                color1 = Color.FromArgb(255, res1[0], res1[1], res1[2]);

            }
        }
    }
}
