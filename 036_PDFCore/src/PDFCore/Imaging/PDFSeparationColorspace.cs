/*
 * Maps a tint value to an RGB-style int array for a Separation-style color space described by
 * text. The constructor tokenizes that text. If it ends in an indirect reference, the base
 * function is initialised from that object, and a reference just before it is loaded as the tint
 * transform. Without a trailing reference, the inline dictionary text is passed to init instead.
 * For function types 0 and 2 it also resolves the alternate color space so that spp gets 1, 3 or
 * 4. getSample sends a "/Lab" tint transform through LabToXYZ and XYZToRGB. Otherwise it takes the
 * base sample and, for FunctionType 4, converts it according to alternateSpace or falls back to
 * separationColor.
 */
using System;
using System.Drawing;
using System.Text;


using PDFCore.Rendering;
using PDFCore.Utils;


namespace PDFCore.Imaging
{
    internal class PDFSeparationColorspace : PDFFunction
    {
        /// <summary>
        /// Third token of the normalized color space string; getSample compares it with
        /// "/DeviceCMYK" and "/DeviceGray".
        /// </summary>
        private string alternateSpace;
        /// <summary>
        /// Stays null unless a second reference is found and its text contains a "&lt;&lt; ...
        /// &gt;&gt;" dictionary; it is then replaced by a detached object built from that
        /// dictionary.
        /// </summary>
        protected PDFObject tintTransform; 
        /// <summary>
        /// Used only for FunctionType 4 without a usable tint function; it changes to black when
        /// "/Black" appears in the definition.
        /// </summary>
        private Color separationColor = Color.Gray;

        public PDFSeparationColorspace(string colorSpace, PDFDocument doc) : base(doc)
        {
            string space = PDFUtils.NormalizeColorSpaceString(colorSpace);

            string[] tokens = PDFUtils.SplitStringIntoTokens(space);
            alternateSpace = tokens[2];
            int objNum = 0;
            // The last three tokens "n g R" mark an indirect function object, so text ending "7 0
            // R" gives objNum 7.
            if ((tokens[tokens.Length - 1] == "R")
                && PDFUtils.TryIntParseFast(tokens[tokens.Length - 2])
                && PDFUtils.TryIntParseFast(tokens[tokens.Length - 3], ref objNum))
            {
                init(objNum, null, doc);
                objNum = 0;
                // Tokens six to four from the end form a second reference, so "... 4 0 R 7 0 R"
                // loads object 4 as the tint transform source.
                if ((tokens[tokens.Length - 4] == "R")
                    && PDFUtils.TryIntParseFast(tokens[tokens.Length - 5])
                    && PDFUtils.TryIntParseFast(tokens[tokens.Length - 6], ref objNum))
                {
                    tintTransform = doc.getObjectFromID(objNum);

                    string objectAsString = string.Empty;

                    // Text comes from the stream data as ASCII or, failing that, from
                    // "/ObjectAsArray". If neither exists it stays empty, finds no "<<", and the
                    // tint transform becomes null.
                    if (tintTransform.Data != null)
                    {
                        objectAsString = Encoding.ASCII.GetString(tintTransform.Data);
                    }
                    //parse from dictionary
                    else if (tintTransform.Dictionary["/ObjectAsArray"] != null)
                    {
                        objectAsString = tintTransform.Dictionary["/ObjectAsArray"];
                    }

                    //normalize colorspace string
                    objectAsString = objectAsString.Replace("\r", " ").Replace("\n", " ").Trim();
                    objectAsString = PDFUtils.RemoveDoubleSpaces(objectAsString);
                    if (PDFUtils.StartsWith(objectAsString, '['))
                    {
                        // Drops the outer brackets by removing the first and last characters.
                        objectAsString = objectAsString.Substring(1, objectAsString.Length - 2).Trim();
                    }
                    objectAsString = PDFUtils.NormalizeColorSpaceString(objectAsString);
                    int startIndex = objectAsString.IndexOf("<<");
                    int endIndex = objectAsString.IndexOf(">>");
                    if ((startIndex > -1) && (endIndex > -1))
                    {
                        // Keeps the text up to the first ">>". The first space-separated token
                        // becomes the name, so "/Lab << /WhitePoint [...] >>" is named "/Lab",
                        // which getSample checks.
                        string code = objectAsString.Substring(startIndex, endIndex - startIndex + 2);
                        tintTransform = new PDFObject(-1,-1,new PDFDictionary(code),null);
                        tintTransform.Name = objectAsString.Split(' ')[0];
                    }
                    else
                    {
                        tintTransform=null;
                    }

                }
            }
            else
            {
                // Strips everything before the first '<' so that init receives only the dictionary
                // text, with line breaks turned into spaces.
                while ((space.Length > 0) && !PDFUtils.StartsWith(space,'<'))
                {
                    space = space.Substring(1).Replace("\r", " ").Replace("\n", " ");
                }
                // try to init colorspace from string
                init(-1, space, doc);
            }

            if (PDFUtils.NormalizeColorSpaceString(colorSpace).IndexOf("/Black") > -1)
            {
                separationColor = Color.Black;
            }

            // Only these two function types set spp from the alternate color space; other types
            // leave spp as the base set it.
            if ((cso.Dictionary["/FunctionType"] == "0")||(cso.Dictionary["/FunctionType"] == "2"))
            {
                // recover the alternate colorspace to set the samples per pixel
                // alternate colorspace can be referenced to another object
                string alternateColorSpace = tokens[tokens.Length - 4];
                objNum = 0;
                // The alternate space is itself indirect. Its object text is unbracketed, wrapped
                // as "<</ColorSpace ...>>", and resolved through doc.findColorSpace.
                if ((tokens.Length > 5)
                    && (tokens[tokens.Length - 4] == "R")
                    && PDFUtils.TryIntParseFast(tokens[tokens.Length - 5])
                    && PDFUtils.TryIntParseFast(tokens[tokens.Length - 6], ref objNum))
                {
                    PDFObject cs = doc.getObjectFromID(objNum);

                    if (cs.Data != null)
                    {
                        alternateColorSpace = Encoding.ASCII.GetString(cs.Data);
                    }
                    //parse from dictionary
                    else if (cs.Dictionary["/ObjectAsArray"] != null)
                    {
                        alternateColorSpace = cs.Dictionary["/ObjectAsArray"];
                    }

                    //normalize colorspace string
                    alternateColorSpace = alternateColorSpace.Replace("\r", " ").Replace("\n", " ").Trim();
                    if (PDFUtils.StartsWith(alternateColorSpace, '['))
                    {
                        alternateColorSpace = alternateColorSpace.Substring(1, alternateColorSpace.Length - 2).Trim();                    
                    }

                    cs = new PDFObject(-1, -1, new PDFDictionary("<</ColorSpace " + alternateColorSpace + ">>"), null);
                    alternateColorSpace = doc.findColorSpace(ref cs);
                }
                else if (PDFUtils.EndsWith(alternateColorSpace,']'))
                {
                    // inline color space
                    alternateColorSpace = space.Substring(space.IndexOf("[")+1);
                    alternateColorSpace = alternateColorSpace.Substring(0,alternateColorSpace.IndexOf("]")).Trim();
                    alternateColorSpace = alternateColorSpace.Replace("\r", " ").Replace("\n", " ").Trim();
                    PDFObject cs = new PDFObject(-1, -1, new PDFDictionary("<</ColorSpace " + alternateColorSpace + ">>"), null);
                    alternateColorSpace = doc.findColorSpace(ref cs);                
                }

                // Three samples for "/DeviceRGB", four for "/DeviceCMYK", and one for
                // "/DeviceGray" or any unrecognised name.
                spp = string.Equals(alternateColorSpace, "/DeviceRGB") ? 3 : (string.Equals(alternateColorSpace, "/DeviceCMYK") ? 4 : 1);
            }
        }

        public override int[] getSample(double val)
        {
            if ((tintTransform!=null)&&(tintTransform.Name=="/Lab"))
            {
                // The function output is read as L*, a*, b*.
                double[] value = getValue(val);

                // Clamps a* to Range[0..1] and b* to Range[2..3]; L* is not clamped. With Range
                // [-100 100 -100 100], an a* of 120 becomes 100.
                if (tintTransform.Dictionary["/Range"]!=null)
                {
                    string range = tintTransform.Dictionary["/Range"];
                    range = doc.getObjectAsStringFromString(range);
                    double[] rangeBounds = PDFUtils.PDFArrayToDoubleArray(range);

                    if (value[1] < rangeBounds[0])
                    {
                        value[1] = rangeBounds[0];
                    }
                    else if (value[1] > rangeBounds[1])
                    {
                        value[1] = rangeBounds[1];
                    }
                    if (value[2] < rangeBounds[2])
                    {
                        value[2] = rangeBounds[2];
                    }
                    else if (value[2] > rangeBounds[3])
                    {
                        value[2] = rangeBounds[3];
                    }

                }

                // The white point scales the XYZ result; its entries are indexed directly, so at
                // least three values are needed.
                string whitePoint = tintTransform.Dictionary["/WhitePoint"];
                whitePoint = doc.getObjectAsStringFromString(whitePoint);
                double[] pointValue = PDFUtils.PDFArrayToDoubleArray(whitePoint);

                double[] xyz = this.LabToXYZ(value, pointValue);

                return this.XYZToRGB(xyz);
            }

            int[] color = base.getSample(val);

            // Here base.getSample's result is either replaced by the converted tint output or has
            // its first three entries overwritten.
            if (FunctionType == 4)
            {
                // this is a separation color space
                if ((cso.Dictionary.Contains("/Domain") && (cso.Dictionary.Contains("/Range")) && cso.Data != null))
                {
                    // convert the function output based on the alternate space
                    double[] v = this.getValue(val);

                    // The array is sized to the output count; in the CMYK case the fourth entry
                    // stays 0.
                    color = new int[v.Length];
                    if (alternateSpace == "/DeviceCMYK")
                    {
                        // Each channel is 255·(1−ink)·(1−K), truncated. With C=0.2 and K=0.5, red
                        // is 255·0.8·0.5 = 102.
                        double k = 1 - v[3];
                        color[0] = (int)(255 * (1 - v[0]) * k);
                        color[1] = (int)(255 * (1 - v[1]) * k);
                        color[2] = (int)(255 * (1 - v[2]) * k);
                    }
                    else if ((v.Length == 1) && alternateSpace == "/DeviceGray")
                    {
                        // One gray output is copied to three channels; 0.5 gives 127 because 127.5
                        // is truncated.
                        color = new int[3];
                        color[0] = (int)(v[0] * 255);
                        color[1] = (int)(v[0] * 255);
                        color[2] = (int)(v[0] * 255);
                    }
                    else
                    {
                        // Other outputs are scaled from 0..1 to 0..255 by truncation, one channel
                        // each.
                        for (int n = 0; n < v.Length; n++)
                        {
                            color[n] = (int)(v[n] * 255);
                        }
                    }
                }
                else
                {
                    // no tint function -- use the separation color
                    color[0] = separationColor.R;
                    color[1] = separationColor.G;
                    color[2] = separationColor.B;
                }
            }

            return color;
        }

        public int[] XYZToRGB(double[] XYZ)
        {
            // A fixed 3x3 matrix maps XYZ to linear RGB before gamma encoding.
            double var_R = (XYZ[0] * 3.1338561) + (XYZ[1] * -1.6168667) + (XYZ[2] * -0.4906146);
            double var_G = (XYZ[0] * -0.9787684) + (XYZ[1] * 1.9161415) + (XYZ[2] * 0.033454);
            double var_B = (XYZ[0] * 0.0719453) + (XYZ[1] * -0.2289914) + (XYZ[2] * 1.4052427);

            var_R = adj(var_R);
            var_G = adj(var_G);
            var_B = adj(var_B);

            int[] RGB = new int[3];

            // Values are rounded, and nothing here limits them to 0..255.
            RGB[0] = (int)Math.Round(var_R * 255);
            RGB[1] = (int)Math.Round(var_G * 255);
            RGB[2] = (int)Math.Round(var_B * 255);

            return RGB;
        }

        /// <summary>
        /// Applies the sRGB transfer curve: linear (12.92·c) below 0.0031308, otherwise
        /// 1.055·c^(1/2.4) − 0.055. An input of 0.5 gives about 0.735, or 187 after scaling.
        /// </summary>
        private double adj(double c)
        {
            if (c < 0.0031308)
                {                 
                    return (12.92 * c);
                }
            else
                {
                    return (1.055 * Math.Pow(c, 1 / 2.4)) - 0.055;
                }
        }

        public double[] LabToXYZ(double[] Lab, double[] whitePoint)
        {
            // For L*=100, a*=0, b*=0 every term is 1, g returns 1, and the result equals the white
            // point. Note that the variable Y holds the a* term and feeds xyz[0].
            double c = (Lab[0]+16)/116;
            double Y = c + Lab[1]/500;
            double Z = c - Lab[2]/200;


            double[] xyz = new double[3];

            xyz[0] = whitePoint[0] * g(Y);
            xyz[1] = whitePoint[1] * g(c);
            xyz[2] = whitePoint[2] * g(Z);

            return xyz;
        }
   

        /// <summary>
        /// Inverse of the Lab companding function. Below 6/29 it is linear with slope 108/841 =
        /// 3·(6/29)², and above that it cubes. Both pieces meet at (6/29)³.
        /// </summary>
        private double g(double x)
        {
            if (x < 6.0/29.0)
            {
                return (108.0  / 841)*(x - 4.0/29.0);
            }
            else
            {
                return Math.Pow(x,3);
            }
        }

    }
}
