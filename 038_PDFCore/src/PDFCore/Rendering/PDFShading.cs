/*
 * Wraps a PDF shading dictionary and turns it into GDI+ brushes. The Coords, Extend, Function and
 * Type properties read their values from the dictionary on first use and keep them. The
 * constructor reads AntiAlias and splits a /Functions array into sub-functions, each with a
 * channel count taken from /ColorSpace. It also stores the resolved colour space under
 * /MyAltColorSpace. getBrush first reduces the function or functions to two endpoint colours, then
 * builds geometry from Coords scaled by the CTM and the caller's scale factors. For axial shadings
 * it also fills Background and ExtraClip, which the caller reads after the call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PDFCore.Imaging;
using PDFCore.Core;
using PDFCore.Utils;
using System.Drawing.Text;

namespace PDFCore.Rendering
{
    class PDFShading
    {

        /// <summary>
        /// The values match the PDF /ShadingType numbers 1 to 7. Undefined (0) tells the Type
        /// getter that the value has not been read yet.
        /// </summary>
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

        /// <summary>
        /// Offset length, in the same units as the transformed points, used to push clip and
        /// background points far out from the gradient endpoints.
        /// </summary>
        private const double BIGNUMBER = 9600;

        private PDFObject baseobject;
        private PDFDocument doc;
        private PDFShading.ShadingType shadingtype;
        private PDFFunction function;
        private PDFFunction[] functions;
        private bool antialias;
        private bool[] extend;
        private double[] coords;
        /// <summary>
        /// Background and ExtraClip are assigned only by the axial branch of getBrush, and no other
        /// branch clears them.
        /// </summary>
        public Brush Background;
        public GraphicsPath ExtraClip;

        /// <summary>
        /// Parsed once and cached. getObjectAsStringFromString resolves the value when /Coords is
        /// given as a reference. Axial code reads four entries (x0 y0 x1 y1), and radial code reads
        /// six (x0 y0 r0 x1 y1 r1).
        /// </summary>
        public double[] Coords
        {
            get
            {
                if (coords == null)
                {
                    string val = baseobject.Dictionary["/Coords"];
                    val = doc.getObjectAsStringFromString(val);
                    coords = PDFUtils.PDFArrayToDoubleArray(val);
                }
                return coords;
            }
        }
        

        /// <summary>
        /// Index 0 controls extension before the start of the axis and index 1 after its end. The
        /// array is allocated once, so both flags default to false.
        /// </summary>
        public bool[] Extend
        {
            get
            {
                if (extend == null)
                {
                    extend = new bool[2];
                    // The flags are read from the shading dictionary.
                    // With no function or no /Extend, both flags stay false.
                    if (Function != null && baseobject.Dictionary["/Extend"] != null)
                    {
                        string ex = baseobject.Dictionary["/Extend"];
                        // Removes the brackets and lowercases the text, so "[ true  false ]"
                        // becomes "true  false". The loop below collapses it to "true false",
                        // which lets a single space split the two tokens.
                        ex = ex.Substring(1, ex.Length - 2).Trim().ToLower();
                        while (ex.IndexOf("  ")>-1)
                        {
                            ex = ex.Replace("  ", " ");
                        }
                        if (PDFUtils.StartsWith(ex, "true"))
                        {
                            extend[0] = true;
                        }
                        // Drops the first token by cutting at the first space, so "true false"
                        // leaves "false" to be tested for the second flag.
                        ex = ex.Substring(ex.IndexOf(" ")).Trim();
                        if (PDFUtils.StartsWith(ex, "true"))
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
                return antialias;
            }
        }

        

        /// <summary>
        /// Built on first access, either from an object number when /Function is an indirect
        /// reference or from the inline dictionary text. When /Function is absent, the getter
        /// returns null and repeats the lookup on every access.
        /// </summary>
        public PDFFunction Function
        {
            get
            {
                if (function == null)
                {
                    if (baseobject.Dictionary["/Function"] != null)
                    {
                        int objid = 0;
                        if (PDFUtils.isPDFObject(baseobject.Dictionary["/Function"], out objid))
                        {
                            function = new PDFFunction(objid, ref doc);
                        }
                        else
                        {
                            function = new PDFFunction(baseobject.Dictionary["/Function"], ref doc);
                        }
                    }
                    else
                    {
                        function = null;
                    }
                }
                return function;
            }
        }

        public ShadingType Type
        {
            get
            {
                if (shadingtype == ShadingType.Undefined)
                {
                    // The parsed integer is cast straight to the enum. A parsed 0 stays Undefined
                    // and is parsed again on the next access.
                    shadingtype = (ShadingType)PDFUtils.IntParseFast(baseobject.Dictionary["/ShadingType"]);
                }
                return shadingtype;
            }
        }

        /// <summary>
        /// Resolves the object number through the document, then runs the main constructor.
        /// </summary>
        public PDFShading(int objid, ref PDFDocument doc)
            : this(doc.getObjectFromID(objid), ref doc)
        {
        }

        /// <summary>
        /// doc and baseobject must be assigned before Function is touched below, because the
        /// Function getter reads both.
        /// </summary>
        public PDFShading(PDFObject obj, ref PDFDocument doc)
        {
            this.doc = doc;
            baseobject = obj;
            // Case-insensitive prefix test, so any value beginning with "true" turns anti-aliasing
            // on.
            if (baseobject.Dictionary["/AntiAlias"] != null && PDFUtils.StartsWith(baseobject.Dictionary["/AntiAlias"].ToLower(), "true"))
            {
                antialias = true;
            }

           
            // Only a function that carries /Functions produces sub-functions. Otherwise
            // `functions` stays null and getBrush takes the single-function path.
            if (Function != null && Function.Dictionary["/Functions"] != null)
            {
                string functionsvalue = Function.Dictionary["/Functions"];
                // Strips the outer brackets and collapses repeated spaces, so the "<<" prefix test
                // and the ">>" search below work on normalised text.
                functionsvalue = functionsvalue.Substring(1, functionsvalue.Length - 2).Trim();
                while (functionsvalue.IndexOf("  ")>-1)
                {
                    functionsvalue = functionsvalue.Replace("  ", " ");
                }
                List<PDFFunction> fns = new List<PDFFunction>();
                // Inline sub-dictionaries are taken one at a time from the front of the string.
                // Whatever text is left after the loop is treated as object references.
                while (PDFUtils.StartsWith(functionsvalue, "<<"))
                {
                    int da = functionsvalue.IndexOf(">>");
                    // Skips "<<" and any space after it, and stops before the first ">>". A
                    // nested dictionary inside a sub-function would be cut at its inner ">>".
                    string value = functionsvalue.Substring(2, da - 2).Trim();
                    PDFFunction fn = new PDFFunction(value, ref doc);
                    // The channel count comes from the shading's own colour space: 4 for
                    // DeviceCMYK, 3 for DeviceRGB, and 1 for anything else.
                    string cs = baseobject.Dictionary["/ColorSpace"];
                    if (PDFUtils.StartsWith(cs, "/DeviceCMYK"))
                    {
                        fn.SamplesPerPixel = 4;
                    }
                    else if (PDFUtils.StartsWith(cs, "/DeviceRGB"))
                    {
                        fn.SamplesPerPixel = 3;
                    }
                    else //Gray
                    {
                        fn.SamplesPerPixel = 1;
                    }
                    
                    fns.Add(fn);
                    // Moves past the ">>" just consumed, so the next "<<" test looks at the
                    // following entry.
                    functionsvalue = functionsvalue.Substring(da + 2).Trim();
                }
                // The remaining text goes to GetObjIdArray. Each returned ID is loaded as a
                // sub-function and placed after any inline ones, using the same channel-count
                // rule.
                int[] funcids = PDFUtils.GetObjIdArray(functionsvalue); //it's a reference
                foreach (int funcid in funcids)
                {
                    PDFFunction fn = new PDFFunction(funcid, ref doc);
                    string cs = baseobject.Dictionary["/ColorSpace"];
                    if (PDFUtils.StartsWith(cs, "/DeviceCMYK"))
                    {
                        fn.SamplesPerPixel = 4;
                    }
                    else if (PDFUtils.StartsWith(cs, "/DeviceRGB"))
                    {
                        fn.SamplesPerPixel = 3;
                    }
                    else //Gray
                    {
                        fn.SamplesPerPixel = 1;
                    }

                    fns.Add(fn);
                }
                functions = fns.ToArray();
            }
            // The resolved colour space is stored under a private key so it is computed once. The
            // null check avoids a duplicate Add when the same object is wrapped again.
            if (baseobject.Dictionary["/MyAltColorSpace"] == null && baseobject.Dictionary["/ColorSpace"] != null)
            {
                baseobject.Dictionary.Add("/MyAltColorSpace", doc.findColorSpace(ref baseobject));
            }
            
        }

        /// <summary>
        /// Points are scaled by ctm.HScale/VScale and cscalex/cscaley. In the axial case, y is
        /// flipped against Height, and xbound/ybound are subtracted so the result lands in the
        /// caller's local coordinates. The result is ret, which only the axial and default branches
        /// of the final switch assign.
        /// </summary>
        public Brush getBrush(PDFMatrix ctm, double cscalex, double cscaley, double Height, double xbound, double ybound)
        {
            Brush ret = null;
            // These black and white defaults remain when there is no function or the function form
            // is not matched below.
            Color beginning = Color.Black;
            Color end = Color.White;
            double[] domain = { 0, 1 };
            // Single-function path, used when no sub-functions were split out.
            if (functions == null && Function != null)
            {
                // FunctionType is compared as raw dictionary text. Only "0" and "2" are handled,
                // and any other value throws.
                switch (Function.Dictionary["/FunctionType"])
                {
                    case "0":
                        {
                            if (Function.Dictionary["/Domain"] != null)
                            {
                                string val = Function.Dictionary["/Domain"];
                                val = doc.getObjectAsStringFromString(val);
                                domain = PDFUtils.PDFArrayToDoubleArray(val);
                            }
                            // A two-entry domain is sampled at both ends. Six entries, or any
                            // other length, leave the black and white defaults in place.
                            int ends = domain.Length;
                            switch (ends)
                            {
                                case 6:
                                    break;
                                case 2:
                                    {

                                        // The field is used directly because the Function property
                                        // read above has already filled it.
                                        int[] bcol = function.getSample(domain[0]);
                                        int[] ecol = function.getSample(domain[1]);
                                        // `end` receives the colour at the start of the domain and
                                        // `beginning` the colour at its end. The brushes are built
                                        // with (end, beginning), so the first point gets the
                                        // start-of-domain colour.
                                        end = Color.FromArgb(255, bcol[0], bcol[1], bcol[2]);
                                        beginning = Color.FromArgb(255, ecol[0], ecol[1], ecol[2]);
                                    }
                                    break;
                            }

                        }
                        break;
                    case "2":
                        // An empty /N throws. A present value is parsed as the exponent of the
                        // interpolation below.
                        if (Function.Dictionary["/N"] == "")
                        {
                            {
                                throw new Exception("FunctionType 2 expects N parameter to be presented");
                            }
                        }
                        else
                        {
                            double n = PDFUtils.FloatParse(Function.Dictionary["/N"]);
                            if (Function.Dictionary["/Domain"] != null)
                            {
                                string val = Function.Dictionary["/Domain"];
                                val = doc.getObjectAsStringFromString(val);
                                domain = PDFUtils.PDFArrayToDoubleArray(val);
                            }
                            // Only a two-entry domain is accepted. Any other length throws.
                            int ends = domain.Length;
                            if (ends == 2)
                            {

                                // The function is sampled at both domain ends to get c0 and c1.
                                // Each channel is then interpolated as c0 + t^n·(c1 − c0).
                                int[] c0 = function.getSample(domain[0]);
                                int[] c1 = function.getSample(domain[1]);
                                int[] beginning_float = new int[c0.Length];
                                int[] end_float = new int[c1.Length];
                                for (int i = 0; i < c0.GetLength(0); ++i)
                                {
                                    // Every channel is interpolated towards the matching channel
                                    // of C1. For example, with domain {0,1} and
                                    // n=2, the start is t^n = 0, which gives c0[i].
                                    beginning_float[i] = (int)Math.Round(c0[i] + Math.Pow(domain[0], n) * (c1[i] - c0[i]));
                                }
                                for (int i = 0; i < c1.GetLength(0); ++i)
                                {
                                    // With domain {0,1}, t^n = 1 for any n, so end_float equals
                                    // c1. With domain {0.5,1} and n = 2, the start would be c0 +
                                    // 0.25·(c1 − c0).
                                    end_float[i] = (int)Math.Round(c0[i] + Math.Pow(domain[1], n) * (c1[i] - c0[i]));
                                }
                                // Only the first three channels are used, as red, green and blue.
                                end = Color.FromArgb(255, beginning_float[0], beginning_float[1], beginning_float[2]);
                                beginning = Color.FromArgb(255, end_float[0], end_float[1], end_float[2]);
                            }
                            else
                            {
                                throw new Exception("FunctionType 2 expects to have 2 parameters in domain ");
                            }
                        }
                        break;
                    default:
                        {
                            throw new Exception("The shader in this doc is in a different format that expected");
                        }
                }
            }
            else if (functions != null)
            {
                // The branch is chosen by how many sub-functions the constructor collected.
                switch (functions.Length)
                {
                    case 1:
                        {
                            //Type 0
                            if (functions[0].Dictionary["/FunctionType"] == "0") { 
                            if (Function.Dictionary["/Domain"] != null)
                            {
                                string val = Function.Dictionary["/Domain"];
                                val = doc.getObjectAsStringFromString(val);
                                domain = PDFUtils.PDFArrayToDoubleArray(val);
                            }

                            int[] bcol = functions[0].getSample(domain[0]);
                            int[] ecol = functions[0].getSample(domain[1]);
                            end = Color.FromArgb(255, bcol[0], bcol[1], bcol[2]);
                            beginning = Color.FromArgb(255, ecol[0], ecol[1], ecol[2]);
                            }
                            else if (functions[0].Dictionary["/FunctionType"] == "2")
                            {
                                // Same exponential interpolation as the single-function path, but
                                // reading /N and /Domain from the sub-function.
                                if (functions[0].Dictionary["/N"] == "")
                                {
                                        throw new Exception("functions[0]Type 2 expects N parameter to be presented");
                                  
                                }
                                else
                                {
                                    double n = PDFUtils.FloatParse(functions[0].Dictionary["/N"]);
                                    if (functions[0].Dictionary["/Domain"] != null)
                                    {
                                        string val = functions[0].Dictionary["/Domain"];
                                        val = doc.getObjectAsStringFromString(val);
                                        domain = PDFUtils.PDFArrayToDoubleArray(val);
                                    }
                                    int ends = domain.Length;
                                    if (ends == 2)
                                    {

                                        int[] c0 = functions[0].getSample(domain[0]);
                                        int[] c1 = functions[0].getSample(domain[1]);
                                        int[] beginning_float = new int[c0.Length];
                                        int[] end_float = new int[c1.Length];
                                        for (int i = 0; i < c0.GetLength(0); ++i)
                                        {
                                            beginning_float[i] = (int)Math.Round(c0[i] + Math.Pow(domain[0], n) * (c1[i] - c0[i]));
                                        }
                                        for (int i = 0; i < c1.GetLength(0); ++i)
                                        {
                                            end_float[i] = (int)Math.Round(c0[i] + Math.Pow(domain[1], n) * (c1[i] - c0[i]));
                                        }
                                        end = Color.FromArgb(255, beginning_float[0], beginning_float[1], beginning_float[2]);
                                        beginning = Color.FromArgb(255, end_float[0], end_float[1], end_float[2]);
                                    }
                                    else
                                    {
                                        throw new Exception("functions[0]Type 2 expects to have 2 parameters in domain ");
                                    }
                                }
                            }
                            else if (PDFUtils.StartsWith(baseobject.Dictionary.ColorSpace, "/Sep"))
                            {
                                    // The separation colour space is created from the shading
                                    // dictionary's ColorSpace value.
                                    PDFSeparationColorspace cs = new PDFSeparationColorspace(baseobject.Dictionary.ColorSpace, ref doc);
                                string val = functions[0].Dictionary["/C0"];
                                    val = doc.getObjectAsStringFromString(val);
                                    int[] tmp = cs.getSample(PDFUtils.PDFArrayToFloatArray(val)[0]);
                                    val = functions[0].Dictionary["/C1"];
                                    val = doc.getObjectAsStringFromString(val);
                                    int[] tmp2=cs.getSample(PDFUtils.PDFArrayToFloatArray(val)[0]);
                                    end = Color.FromArgb(255, tmp[0], tmp[1], tmp[2]);
                                    beginning = Color.FromArgb(255, tmp2[0], tmp2[1], tmp2[2]);
                                    
                            }
                        }
                        break;
                    case 2:
                        {
                                // The colours are sampled at the start of the first
                                // sub-function's domain and the end of the second's.
                            double[] d0 = domain;
                            if (functions[0].Dictionary["/Domain"] != null) d0 = PDFUtils.PDFArrayToDoubleArray(doc.getObjectAsStringFromString(functions[0].Dictionary["/Domain"]));
                            double[] d1 = domain;
                            if (functions[1].Dictionary["/Domain"] != null) d1 = PDFUtils.PDFArrayToDoubleArray(doc.getObjectAsStringFromString(functions[1].Dictionary["/Domain"]));
                            // With d0 = {0,0.5} and d1 = {0.5,1}, the samples are taken at 0 from
                            // the first sub-function and at 1 from the second. d1 is indexed by
                            // its last entry, so longer arrays still give the upper end.
                            int[] bcol = functions[0].getSample(d0[0]);
                            int[] ecol = functions[1].getSample(d1[d1.Length - 1]);
                            end = Color.FromArgb(255, bcol[0], bcol[1], bcol[2]);
                            beginning = Color.FromArgb(255, ecol[0], ecol[1], ecol[2]);
                        }
                        break;
                    // Each of the three sub-functions supplies one channel. The first value from
                    // functions 0, 1 and 2 becomes red, green and blue, sampled at bounds[0] for
                    // one colour and bounds[1] for the other.
                    case 3:
                        {
                                // /Bounds is parsed directly, without resolving it through
                                // getObjectAsStringFromString as /Domain is.
                                double[] bounds = PDFUtils.PDFArrayToDoubleArray(Function.Dictionary["/Bounds"]);
                            int[] bcol = functions[0].getSample(bounds[0]);
                            int[] ecol = functions[1].getSample(bounds[0]);
                            int[] mcol = functions[2].getSample(bounds[0]);
                            end = Color.FromArgb(255, bcol[0], ecol[0], mcol[0]);
                            bcol = functions[0].getSample(bounds[1]);
                            ecol = functions[1].getSample(bounds[1]);
                            mcol = functions[2].getSample(bounds[1]);
                            beginning = Color.FromArgb(255, bcol[0], ecol[0], mcol[0]);
                        }
                        break;
                    // Four or more sub-functions are handled like three, using only the first
                    // three and ignoring the rest.
                    default:
                        {
                                double[] bounds = PDFUtils.PDFArrayToDoubleArray(Function.Dictionary["/Bounds"]);
                            int[] bcol = functions[0].getSample(bounds[0]);
                            int[] ecol = functions[1].getSample(bounds[0]);
                            int[] mcol = functions[2].getSample(bounds[0]);
                            end = Color.FromArgb(255, bcol[0], ecol[0], mcol[0]);
                            bcol = functions[0].getSample(bounds[1]);
                            ecol = functions[1].getSample(bounds[1]);
                            mcol = functions[2].getSample(bounds[1]);
                            beginning = Color.FromArgb(255, bcol[0], ecol[0], mcol[0]);

                        }
                        break;
                }
            }

            switch (Type)
            {
                case ShadingType.Axial:
                    {
                        // The axis endpoints are scaled by the CTM scale and the caller's scale.
                        // Rotation and translation are applied afterwards by the matrix.
                        PointD[] bp = { new PointD(Coords[0] * ctm.HScale * cscalex, Coords[1] * ctm.VScale * cscaley), new PointD(Coords[2] * ctm.HScale * cscalex, Coords[3] * ctm.VScale * cscaley) };
                        double pi = 3.141592653589793;
                        // Axis angle in degrees, minus 180°, then minus the CTM rotation. An axis
                        // pointing along +x gives atan2(0, d) = 0, so the angle is -180° before
                        // the CTM rotation is subtracted.
                        double angle = PDFUtils.Rad2Deg(Math.Atan2(bp[1].Y - bp[0].Y, bp[1].X - bp[0].X) - pi);
                        angle -= ctm.RotationAngle;
                        MatrixD m = new MatrixD();
                        m.Rotate(angle, MatrixOrder.Prepend);
                        // Append makes the translation run after the rotation. The y offset uses
                        // Height − ctm.Y to flip from PDF's bottom-up axis to the top-down device
                        // axis.
                        m.Translate((ctm.X - xbound) * cscalex, (Height - ctm.Y - ybound) * cscaley, MatrixOrder.Append);
                        m.TransformPoints(bp);
                        // The returned brush spans the transformed endpoints. bp must not be
                        // changed before this point, because the clip points below and the
                        // background points further down also start from it.
                        ret = new LinearGradientBrush(bp[0].GetPointF(), bp[1].GetPointF(), end, beginning);
                        angle += 90;
                        // Because Sind and Cosd take degrees here, cos(a+90) = −sin a and
                        // sin(a+90) = cos a. So pout and pin, built next, sit BIGNUMBER away from
                        // bp[0] in exactly opposite directions.
                        PointD pout = new PointD(bp[0].X*1.0, bp[0].Y*1.0);
                        pout.X -= BIGNUMBER*PDFUtils.Cosd(angle);
                        pout.Y -= BIGNUMBER*PDFUtils.Sind(angle);
                        // tout and tin are pout and pin shifted by the axis vector bp[1] − bp[0].
                        // The four points therefore form a parallelogram, 2·BIGNUMBER wide,
                        // spanning the length of the axis.
                        PointD tout = new PointD(pout.X*1.0, pout.Y*1.0);
                        tout.X += bp[1].X-bp[0].X;
                        tout.Y += bp[1].Y-bp[0].Y;
                        angle -= 90;
                        angle *= -1;
                        PointD pin = new PointD(bp[0].X*1.0, bp[0].Y*1.0);
                        pin.X += BIGNUMBER*PDFUtils.Sind(angle);
                        pin.Y += BIGNUMBER*PDFUtils.Cosd(angle);
                        PointD tin = new PointD(pin.X*1.0, pin.Y*1.0);
                        tin.X += bp[1].X-bp[0].X;
                        tin.Y += bp[1].Y-bp[0].Y;
                        ExtraClip = new GraphicsPath();
                        ExtraClip.AddLine(pout.GetPointF(), tout.GetPointF());
                        ExtraClip.AddLine(tout.GetPointF(), tin.GetPointF());
                        ExtraClip.AddLine(tin.GetPointF(), pin.GetPointF());
                        ExtraClip.AddLine(pin.GetPointF(), pout.GetPointF());
                        ExtraClip.CloseFigure();
                        // Factor 0 up to just below 0.5 and 1 just above it gives a hard step at
                        // the midpoint instead of a smooth ramp. Each half of Background is
                        // therefore a solid colour.
                        Blend b = new Blend();
                        float[] blendpositions = {0.0f, 0.4999999f, 0.5000001f, 1.0f};
                        float[] blendfactors = {0, 0, 1, 1};
                        b.Factors = blendfactors;
                        b.Positions = blendpositions;
                        // This restores the original angle a. bp[0] then moves by −BIGNUMBER·(cos
                        // a, sin a) and bp[1] by +BIGNUMBER·(cos a, sin a). Both shifts are equal
                        // and opposite, so the step stays at the midpoint of the original axis.
                        angle *= -1;
                        angle += 90;
                        bp[0].X -= BIGNUMBER * PDFUtils.Sind(angle);
                        bp[0].Y += BIGNUMBER*PDFUtils.Cosd(angle);
                        angle -= 90;
                        angle *= -1;
                        bp[1].X += BIGNUMBER*PDFUtils.Cosd(angle);
                        bp[1].Y -= BIGNUMBER*PDFUtils.Sind(angle);
                        // Background is built from the moved endpoints, which is why it had to
                        // come after the main brush and the clip.
                        Background = new LinearGradientBrush(bp[0].GetPointF(), bp[1].GetPointF(), end, beginning);
                        (Background as LinearGradientBrush).Blend = b;
                    }
                    break;
                // Radial shading builds a PathGradientBrush here but does not assign it to ret.
                case ShadingType.Radial:
                    {
                        if (Coords[2]==0 && Coords[5] == 9) //same as solid fill
                        {
                            return null;
                        }
                        // Centres get the CTM translation before the caller's scale is applied.
                        // Unlike the axial case, y is not flipped here.
                        PointD[] bc = { new PointD((Coords[0]*ctm.HScale+ctm.X)*cscalex, (Coords[1]*ctm.VScale+ctm.Y)*cscaley), new PointD((Coords[3]*ctm.HScale+ctm.X)*cscalex, (Coords[4]*ctm.VScale+ctm.Y)*cscaley) };
                        // Radii are scaled by the mean of the two CTM scales times the mean of the
                        // two caller scales. r = 10 with HScale 2, VScale 1 and caller scales 1, 1
                        // gives 15.
                        double[] br = {Coords[2]*((ctm.HScale+ctm.VScale)/2.0)*((cscalex+cscaley)/2.0),Coords[5]*((ctm.HScale+ctm.VScale)/2.0)*((cscalex+cscaley)/2.0)};
                        // A zero radius is replaced by a tiny positive value, so the ellipse below
                        // has a non-empty size.
                        if (br[0] == 0) br[0] = 0.005f; //to make it visible at all

                        if (br[1] == 0) br[1] = 0.005f; //to make it visible at all

                        GraphicsPath gp = new GraphicsPath();
                        // The outline is a circle of radius r0 around the first centre. The
                        // gradient runs from `end` at the second centre out to `beginning` at the
                        // rim.
                        gp.AddEllipse(new RectangleF((float)(bc[0].X-br[0]),(float)(bc[0].Y-br[0]),(float)(2*br[0]),(float)(2*br[0])));
                        PathGradientBrush radialbrush = new PathGradientBrush(gp);
                        radialbrush.CenterPoint = bc[1].GetPointF();
                        radialbrush.CenterColor = end;
                        radialbrush.SurroundColors = new Color[]{beginning};
                    }
                    break;
                // Function-based shadings produce no brush, so ret stays null.
                case ShadingType.Function:
                    break;
                default:
                    // Mesh and lattice types fall back to a solid black brush.
                    ret = Brushes.Black;
                    break;
            }
            return ret;

        }
    }
}
