/*
 * Turns a separation colour-space definition string into a colour function. It finds the tint
 * transform, either as an indirect object reference or as an inline dictionary, and loads it
 * through the base init. It keeps the alternate colour space only when that space carries a
 * dictionary, such as a Lab space. For sampled and exponential functions it sets the number of
 * components per sample from the alternate space's name. getSample then evaluates the tint through
 * Lab to sRGB when the alternate space is Lab, and otherwise through the base evaluation, with a
 * fixed colour for PostScript-calculator functions.
 */
#region

using System;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using PDFCore.Rendering;
using PDFCore.Imaging;
using PDFCore.Core;
using PDFCore.Utils;

#endregion

namespace PDFCore.Imaging
{
    internal class PDFSeparationColorspace : PDFFunction
    {
        /// <summary>
        /// Null unless the alternate space object contains a &lt;&lt; &gt;&gt; dictionary; when
        /// set, Name holds the first token of that space's text, and getSample only compares it
        /// with /Lab.
        /// </summary>
        protected PDFObject alternateSpace;

        /// <summary>
        /// Replaces the computed colour for function type 4; it becomes black when the definition
        /// text contains /Black and otherwise stays grey.
        /// </summary>
        private Color separationColor = Color.Gray;

        public PDFSeparationColorspace(string colorSpace, ref PDFDocument doc)
            : base(ref doc)
        {
            // Puts a space before every slash and collapses runs of spaces so tokens can be split
            // on single spaces; for example "/Separation/All /DeviceCMYK 12 0 R" yields the tokens
            // /Separation, /All, /DeviceCMYK, 12, 0, R.
            string peaces = colorSpace.Replace("/", " /").Trim();
            while (peaces.IndexOf("  ") > -1)
                peaces = peaces.Replace("  ", " ");

            string tmp = peaces;
            string[] sparts = tmp.Split(' ');

            int t = 0;

            // A trailing "num num R" is an indirect reference to the tint function, and the
            // third-to-last token is the object id handed to init.
            if (sparts[sparts.Length - 1] == "R" && PDFUtils.TryIntParseFast(sparts[sparts.Length - 2]) && PDFUtils.TryIntParseFast(sparts[sparts.Length - 3], ref t))
            {
                init(t, null, ref doc);

                t = 0;
                // A second reference just before the function reference points at the alternate
                // colour space object.
                if (sparts[sparts.Length - 4] == "R" && PDFUtils.TryIntParseFast(sparts[sparts.Length - 5]) && PDFUtils.TryIntParseFast(sparts[sparts.Length - 6], ref t))
                {
                    alternateSpace = doc.getObjectFromID(t);

                    string tmp1 = string.Empty;

                    // The space's text comes from its stream data or, failing that, from the array
                    // text under /ObjectAsArray; outer brackets are stripped before looking for a
                    // dictionary.
                    if (alternateSpace.Data != null)
                        tmp1 = Encoding.ASCII.GetString(alternateSpace.Data);
                    else if (alternateSpace.Dictionary["/ObjectAsArray"] != null)
                        tmp1 = alternateSpace.Dictionary["/ObjectAsArray"];

                    tmp1 = tmp1.Replace("\r", " ").Replace("\n", " ").Trim();
                    if (PDFUtils.StartsWith(tmp1, '['))
                        tmp1 = tmp1.Substring(1, tmp1.Length - 2).Trim();
                    tmp1 = PDFUtils.NormalizeColorSpaceString(tmp1);

                    int ind1 = tmp1.IndexOf("<<");
                    int ind2 = tmp1.IndexOf(">>");
                    // Only the first << ... >> span is kept, wrapped as a detached object with id
                    // -1; this is the object whose /Range and /WhitePoint getSample reads.
                    if (ind1 > -1 && ind2 > -1)
                    {
                        string tmp2 = tmp1.Substring(ind1, ind2 - ind1 + 2);
                        alternateSpace = new PDFObject(-1, -1, new PDFDictionary(tmp2), null);
                        alternateSpace.Name = tmp1.Split(' ')[0];
                    }
                    else
                        alternateSpace = null;
                }
            }
            else
            {
                // With no trailing reference the function is inline: everything before the first
                // '<' is dropped and the rest is parsed as the function dictionary. This also
                // shortens peaces, so the /Black test below only sees the remaining text.
                while (peaces.Length > 0 && !PDFUtils.StartsWith(peaces, '<'))
                    peaces = peaces.Substring(1).Replace("\r", " ").Replace("\n", " ");
                init(-1, peaces, ref doc);
            }

            if (peaces.IndexOf("/Black") > -1)
                separationColor = Color.Black;

            // Sampled (0) and exponential (2) functions need spp so their output maps onto RGB,
            // and the fourth-to-last token either names or references the alternate space.
            if (this.cso.Dictionary["/FunctionType"] == "0" || this.cso.Dictionary["/FunctionType"] == "2")
            {
                // Example: for tokens /Separation /All /DeviceCMYK 12 0 R that token is
                // /DeviceCMYK, neither branch applies, and spp becomes 4. If the token is R, the
                // referenced object is resolved through findColorSpace. If it ends in ']', the
                // text inside the first brackets is resolved the same way.
                string clr = sparts[sparts.Length - 4];
                t = 0;
                if (sparts.Length > 5 && sparts[sparts.Length - 4] == "R"
                    && PDFUtils.TryIntParseFast(sparts[sparts.Length - 5])
                    && PDFUtils.TryIntParseFast(sparts[sparts.Length - 6], ref t))
                {
                    PDFObject alternateColorspace = doc.getObjectFromID(t);
                    if (alternateColorspace.Data != null)
                        clr = Encoding.ASCII.GetString(alternateColorspace.Data);
                    else if (alternateColorspace.Dictionary["/ObjectAsArray"] != null)
                        clr = alternateColorspace.Dictionary["/ObjectAsArray"];

                    clr = clr.Replace("\r", " ").Replace("\n", " ").Trim();
                    if (PDFUtils.StartsWith(clr, '['))
                        clr = clr.Substring(1, clr.Length - 2).Trim();

                    alternateColorspace = new PDFObject(-1, -1, new PDFDictionary("<</ColorSpace " + clr + ">>"), null);
                    clr = doc.findColorSpace(ref alternateColorspace);
                }
                else if (PDFUtils.EndsWith(clr, ']'))
                {
                    clr = peaces.Substring(peaces.IndexOf("[") + 1);
                    clr = clr.Substring(0, clr.IndexOf("]")).Trim();
                    clr = clr.Replace("\r", " ").Replace("\n", " ").Trim();

                    PDFObject o = new PDFObject(-1, -1, new PDFDictionary("<</ColorSpace " + clr + ">>"), null);
                    clr = doc.findColorSpace(ref o);

                }
                // Any other name, including an unresolved one, leaves a single component.
                this.spp = string.Equals(clr, "/DeviceRGB") ? 3 : (string.Equals(clr, "/DeviceCMYK") ? 4 : 1);
            }
        }

        public override int[] getSample(double val)
        {
            // For a Lab alternate space the function's output components are taken as L*, a*, b*.
            // a* and b* are clamped to the /Range pairs [amin amax bmin bmax], with L* left as is,
            // then converted through XYZ using the space's /WhitePoint.
            if (alternateSpace != null && alternateSpace.Name == "/Lab")
            {
                double[] tmpVals = getValue(val);

                if (alternateSpace.Dictionary["/Range"] != null)
                {
                    string s = alternateSpace.Dictionary["/Range"];
                    s = doc.getObjectAsStringFromString(s);
                    double[] Range = PDFUtils.PDFArrayToDoubleArray(s);

                    if (tmpVals[1] < Range[0]) tmpVals[1] = Range[0];
                    else if (tmpVals[1] > Range[1]) tmpVals[1] = Range[1];
                    if (tmpVals[2] < Range[2]) tmpVals[2] = Range[2];
                    else if (tmpVals[2] > Range[3]) tmpVals[2] = Range[3];
                }

                string s1 = alternateSpace.Dictionary["/WhitePoint"];
                s1 = doc.getObjectAsStringFromString(s1);
                double[] wp = PDFUtils.PDFArrayToDoubleArray(s1);

                double[] XYZ = LabToXYZ(tmpVals, wp);

                return XYZToRGB(XYZ);
            } else
            {
                int[] ret_vals = base.getSample(val);
                // FunctionType is only updated inside base.getSample, so it has to be checked
                // after that call; the override replaces the three returned channels.
                if (FunctionType == 4)
                {
                    ret_vals[0] = separationColor.R;
                    ret_vals[1] = separationColor.G;
                    ret_vals[2] = separationColor.B;
                }
                return ret_vals;
            }
        }

        /// <summary>
        /// Multiplies XYZ by the linear sRGB matrix, applies the sRGB transfer curve (linear at or
        /// below 0.0031308, power 1/2.4 above) and scales to 0–255. Nothing is clamped, so
        /// out-of-gamut XYZ gives values below 0 or above 255. For example, the D65 white point
        /// (0.9505, 1, 1.089) gives roughly 255, 255, 255.
        /// </summary>
        public int[] XYZToRGB(double[] XYZ)
        {
            double r = (XYZ[0] * 3.2406 + XYZ[1] * -1.5372 + XYZ[2] * -0.4986);
            double g = (XYZ[0] * -0.9689 + XYZ[1] * 1.8758 + XYZ[2] * 0.0415);
            double b = (XYZ[0] * 0.0557 + XYZ[1] * -0.204 + XYZ[2] * 1.057);

            // Assume sRGB

            if (r > 0.0031308)
                r = 1.055 * Math.Pow(r, (1.0 / 2.4)) - 0.055;
            else
                r = 12.92 * r;

            if (g > 0.0031308)
                g = 1.055 * Math.Pow(g, (1.0 / 2.4)) - 0.055;
            else
                g = 12.92 * g;

            if (b > 0.0031308)
                b = 1.055 * Math.Pow(b, (1.0 / 2.4)) - 0.055;
            else
                b = 12.92 * b;

            return new int[] { (int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255) };
        }


        /// <summary>
        /// http://www.mathworks.de/support/solutions/data/1-1ASVNX.html?solution=1-1ASVNX - Explanation of CIELAB
        /// http://www.ipac.caltech.edu/2mass/releases/allsky/doc/sec6_4b.html - Used Matrix
        /// </summary>
        /// <param name="Lab"></param>
        /// <param name="whitePoint"></param>
        /// <returns></returns>
        public double[] LabToXYZ(double[] Lab, double[] whitePoint)
        {
            double fy = (Lab[0] + 16) / 116.0;
            double fx = fy + Lab[1] / 500.0;
            double fz = fy - Lab[2] / 200.0;
            return new double[] { whitePoint[0] * g(fx), whitePoint[1] * g(fy), whitePoint[2] * g(fz) };
        }

        /// <summary>
        /// Inverse of the Lab companding curve: cubes x at or above 6/29 and otherwise uses the
        /// linear piece 3·(6/29)²·(x − 4/29), written as 108/841·(x − 4/29); both pieces meet at x
        /// = 6/29.
        /// </summary>
        private double g(double x)
        {
            if (x < (6.0 / 29))
                return (108.0 / 841) * (x - 4.0 / 29);
            return Math.Pow(x, 3);
        }
    }
}
