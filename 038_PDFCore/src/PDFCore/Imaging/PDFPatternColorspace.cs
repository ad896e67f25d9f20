/*
 * Turns a PDF pattern object into a GDI+ brush. The constructor parses an indirect reference to
 * the pattern. init then loads the pattern object, decodes its stream, applies any /ExtGState to a
 * private graphics state and resolves /Shading into a shading object. Brush branches on
 * PatternType: a tiling pattern's content stream is rendered by Tile into a bitmap that feeds a
 * TextureBrush, and shading type 2 is handed to PDFShading. Most dictionary-backed properties
 * parse on first use and cache the result in paired fields, so they rely on init having set cso
 * and sho.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using PDFCore.Utils;
using PDFCore.Rendering;
using PDFCore.Converter;
using PDFCore.Core;

namespace PDFCore.Imaging
{
    /// <summary>
    /// Holds one pattern object, its optional shading object, and the converter whose coordinate
    /// scales and bounding offsets size every bitmap and brush.
    /// </summary>
    class PDFPatternColorspace
    {
        
        /// <summary>
        /// PatternType maps a /PatternType of exactly 1 to Tile and every other value to Shader.
        /// </summary>
        public enum Patterntype
        {
            Shader = 0,
            Tile = 1
        }

        /// <summary>
        /// The pattern object; its dictionary is read by nearly every property and its decoded
        /// stream is what Tile parses.
        /// </summary>
        private PDFObject cso;
        /// <summary>
        /// The shading object; it stays null when the pattern has no /Shading entry, and
        /// ShadingType then reports 0.
        /// </summary>
        private PDFObject sho;
        private PDFDocument doc;
        private PDFMatrix renderingmatrix;
        /// <summary>
        /// Written only by init through applyGState when /ExtGState is present.
        /// </summary>
        private PDFGraphicsState graphicsstate = new PDFGraphicsState();
        /// <summary>
        /// The flag and value pair caches /ShadingType; when the key is missing nothing is cached,
        /// so the lookup repeats on each call.
        /// </summary>
        private bool cachedShadingtypeHasValue = false;
        private int cachedShadingtype;
        private bool c1HasValue = false;
        private bool c0HasValue = false;
        /// <summary>
        /// Black is returned whenever the shading function has no /C0 entry; C1 behaves the same
        /// way.
        /// </summary>
        private Color c0 = Color.Black; 
        private Color c1 = Color.Black;
        private double[] domain = null;
        private double[] coords = null;
        private PDFDictionary shaderfunction = null;
        /// <summary>
        /// Supplies coordinatescalex/y, ScaleFactor and the bounding offsets used to size tiles,
        /// line widths and gradient brushes.
        /// </summary>
        private PDFConverterBase ic; 
        private PDFDictionary cachedResources = null;
        private bool cachedXStepHasValue = false;
        private double cachedXStep;
        private bool cachedYStepHasValue = false;
        private double cachedYStep;
        private bool cachedBBoxHasValue = false;
        private RectangleF cachedBBox = new RectangleF();
        private PDFMatrix cachedMatrix = null;

        /// <summary>
        /// Expects an indirect reference such as "5 0 R": the last token must be "R" and the third
        /// token from the end is read as the object id.
        /// </summary>
        public PDFPatternColorspace(string objref, PDFDocument doc, PDFMatrix rendering, PDFConverterBase ic)
        {
            //Strip all Double Spaces
            string objectreference = objref.Trim();
            // Collapses repeated spaces so that Split(' ') produces no empty tokens; for example
            // "5  0   R" becomes "5 0 R" and splits into three tokens.
            while (objectreference.IndexOf("  ") > -1)
            {
                objectreference = objectreference.Replace("  ", " ");
            }
            string[] strings = objectreference.Split(' ');
            int id = 0;
            // For "5 0 R", strings[0] is "5", so id becomes 5 and init loads object 5.
            if (strings[strings.Length - 1] == "R" && PDFUtils.TryIntParseFast(strings[strings.Length - 3], out id))
            {
                this.ic = ic;
                this.renderingmatrix = rendering;
                this.doc = doc;
                this.init(id);
            }
            else
            {
                // Any text not ending in "R", or whose id token does not parse, raises
                // PDFException carrying the untrimmed input.
                throw new PDFException("Cannot create Pattern Colorspace, Invalid String: " + objref);
            }
        }

        private void init(int objid)
        {
            // The pattern object must be loaded before every later step, because all of them read
            // cso.Dictionary.
            this.cso = doc.getObjectFromID(objid);
            if (cso.Data != null && cso.Data.Length > 0)
            {
                // Replaces the raw stream with its decoded bytes so the content parser in Tile can
                // read drawing operators directly.
                cso.Data = PDFObjectDecoder.ByteDecoder(cso, doc);
            }
            if (cso.Dictionary["/ExtGState"] != null)
            {
                // Merges the pattern's extended graphics state into the private graphicsstate
                // field.
                PDFContentStreamParser.applyGState(ref graphicsstate, ref doc, new PDFDictionary(cso.Dictionary["/ExtGState"]));
            }
            // A /Shading value that starts with '<' is an inline dictionary and is wrapped in a
            // PDFObject with ids -1; any other value is treated as a reference, and its first
            // token is the object id.
            if (cso.Dictionary["/Shading"] != null && PDFUtils.StartsWith(cso.Dictionary["/Shading"], '<'))
            {
                this.sho = new PDFObject(-1, -1, new PDFDictionary(cso.Dictionary["/Shading"]), null);
            }
            else if (cso.Dictionary["/Shading"] != null)
            {
                this.sho = doc.getObjectFromID(PDFUtils.IntParseFast(cso.Dictionary["/Shading"].Split(' ')[0]));
            }
            if (this.sho != null)
            {
                // Stores the resolved colour space in the shading dictionary under
                // /MyAltColorSpace, so later readers of sho's dictionary, such as PDFShading in
                // Brush, receive it with the dictionary.
                this.sho.Dictionary.Add("/MyAltColorSpace", this.doc.findColorSpace(ref this.sho));
            }
        }

        public int ShadingType
        {
            get
            {
                if (!this.cachedShadingtypeHasValue && this.sho != null && this.sho.Dictionary["/ShadingType"] != null)
                {
                    // The value is parsed as a float and then truncated, so "2" and "2.0" both
                    // give shading type 2.
                    this.cachedShadingtype = (int)PDFUtils.FloatParse(this.sho.Dictionary["/ShadingType"]);
                    this.cachedShadingtypeHasValue = true;
                }
                return this.cachedShadingtype;
            }
        }

        /// <summary>
        /// Tiling patterns become a TextureBrush. Shading type 2 delegates to PDFShading. Every
        /// other case throws, which includes shading patterns of any other type.
        /// </summary>
        public Brush Brush(Color scn, Color SCN)
        {
            if (this.PatternType == Patterntype.Tile)
            {
                // Tile returns a bitmap already enlarged by the converter's coordinate scales, and
                // the texture transform below is built around that size.
                TextureBrush tb = new TextureBrush(this.Tile(scn, SCN), WrapMode.Tile);
                // Inverts the converter scale; for example, a coordinatescalex of 2 gives 0.5 on
                // the diagonal of dm.
                double scalex = 1 / this.ic.coordinatescalex;
                double scaley = 1 / this.ic.coordinatescaley;

                PDFMatrix dm = new PDFMatrix();
                dm[0][0] = scalex;
                dm[1][1] = scaley;
                // Multiplies the pattern's /Matrix by the inverse-scale matrix, converts the
                // product to a .NET matrix and uses it to place and repeat the texture.
                tb.Transform = (this.Matrix * dm).toDotNetMatrix();
                return tb;
            }
            else if (this.ShadingType == 2)
            {
                // ShadingType only returns 2 when sho exists, so this branch is the one taken for
                // axial shadings.
                if (this.sho != null)
                {
                    PDFShading sh = new PDFShading(this.sho, ref this.doc);
                    // The brush is built from the current rendering matrix, the converter's scales
                    // and bounding origin, and the pattern's BBox height.
                    Brush temp = sh.getBrush(this.renderingmatrix, ic.coordinatescalex, ic.coordinatescaley, this.BBox.Height, ic.boundingx0, ic.boundingy0);
                    return temp;
                }
                return new LinearGradientBrush(new PointF((float)(this.Coords[0] * ic.coordinatescalex), (float)(this.Coords[1] * ic.coordinatescaley)), new PointF((float)(this.Coords[2] * ic.coordinatescalex), (float)(this.Coords[3] * ic.coordinatescaley)), this.C0, this.C1);
            }
            else
            {
                throw new System.Exception("Unknown Pattern Colorspace Type");
            }
        }

        public Color C0
        {
            get
            {
                // Caches only once /C0 has been found; until then, every call re-checks the
                // function and returns the black default.
                if (!this.c0HasValue)
                {
                    if (this.ShaderFunction != null && this.ShaderFunction["/C0"] != null)
                    {
                        string val = this.ShaderFunction["/C0"];
                        // Resolves /C0 through the document in case it is given by reference
                        // instead of as an inline array.
                        val = this.doc.getObjectAsStringFromString(val);
                        double[] c0comps = PDFUtils.PDFArrayToDoubleArray(val);
                        for (int i = 0; i < c0comps.Length; i++)
                        {
                            // Maps each component from Domain onto 0..255; for example, with
                            // Domain [0 1] a value of 0.5 becomes 127.5, which the casts below
                            // truncate to 127.
                            c0comps[i] = 255 * (c0comps[i] - this.Domain[0]) / (this.Domain[1] - this.Domain[0]);
                        }
                        switch (c0comps.Length)
                        {
                            case 1:
                                // A single component is treated as gray and copied into red, green
                                // and blue.
                                this.c0 = Color.FromArgb(255, (int)(c0comps[0]), (int)(c0comps[0]), (int)(c0comps[0]));
                                break;
                            case 3:
                                this.c0 = Color.FromArgb(255, (int)(c0comps[0]), (int)(c0comps[1]), (int)(c0comps[2]));
                                break;
                            case 4:
                                // Four components are handled as CMYK: c = 255 − K scales the
                                // complement of each of C, M and Y. For example, scaled
                                // (0,255,0,0) gives c = 255 and the result (255,0,255).
                                int c = 255 - (int)(c0comps[3]);
                                this.c0 = Color.FromArgb(255,
                                    c * (255 - (int)(c0comps[0])) / 255,
                                    c * (255 - (int)(c0comps[1])) / 255,
                                    c * (255 - (int)(c0comps[2])) / 255);
                                break;
                            default:
                                // Component counts other than 1, 3 or 4 raise PDFException before
                                // any value is cached.
                                throw new PDFException("Unknown component number in Pattern Shader ColorSpace");
                        }
                        this.c0HasValue = true;
                    }
                }
                return this.c0;
            }
        }

        public Color C1
        {
            get
            {
                // Uses the same steps as C0 but reads /C1, so both ends of the gradient share one
                // Domain mapping and one component rule.
                if (!this.c1HasValue)
                {
                    if (this.ShaderFunction != null && this.ShaderFunction["/C1"] != null)
                    {
                        string val = this.ShaderFunction["/C1"];
                        val = this.doc.getObjectAsStringFromString(val);
                        double[] c1comps = PDFUtils.PDFArrayToDoubleArray(val);
                        for (int i = 0; i < c1comps.Length; i++)
                        {
                            // Uses the same Domain-to-byte mapping as C0; with Domain [0 2], a
                            // value of 1 becomes 127.5 and is stored as 127.
                            c1comps[i] = 255 * (c1comps[i] - this.Domain[0]) / (this.Domain[1] - this.Domain[0]);
                        }
                        switch (c1comps.Length)
                        {
                            case 1:
                                this.c1 = Color.FromArgb(255, (int)(c1comps[0]), (int)(c1comps[0]), (int)(c1comps[0]));
                                break;
                            case 3:
                                this.c1 = Color.FromArgb(255, (int)(c1comps[0]), (int)(c1comps[1]), (int)(c1comps[2]));
                                break;
                            case 4:
                                // The CMYK conversion is identical to C0's: for scaled K = 255, c
                                // is 0 and the colour is black whatever C, M and Y are.
                                int c = 255 - (int)(c1comps[3]);
                                this.c1 = Color.FromArgb(255,
                                    c * (255 - (int)(c1comps[0])) / 255,
                                    c * (255 - (int)(c1comps[1])) / 255,
                                    c * (255 - (int)(c1comps[2])) / 255);
                                break;
                            default:
                                throw new PDFException("Unknown component number in Pattern Shader ColorSpace");
                        }
                        this.c1HasValue = true;
                    }
                }
                return this.c1;
            }
        }

        public double[] Domain
        {
            get
            {
                // Defaults to [0 1] when there is no shading or no /Domain entry, and the result
                // is cached either way.
                if (domain == null)
                {
                    if (this.sho != null && this.sho.Dictionary["/Domain"] != null)
                    {
                        string val = this.sho.Dictionary["/Domain"];
                        // The value may be a reference, so it is resolved to its array text before
                        // parsing.
                        val = doc.getObjectAsStringFromString(val);
                        this.domain = PDFUtils.PDFArrayToDoubleArray(val);
                    }
                    else
                    {
                        this.domain = new double[] { 0, 1 };
                    }
                }

                return domain;
            }
        }

        public double[] Coords
        {
            get
            {
                // Unlike Domain, a missing /Coords leaves the field null, so the lookup repeats on
                // each call and callers receive null.
                if (this.coords == null)
                {
                    if (this.sho != null && this.sho.Dictionary["/Coords"] != null)
                    {
                        string val = this.sho.Dictionary["/Coords"];
                        val = this.doc.getObjectAsStringFromString(val);
                        this.coords = PDFUtils.PDFArrayToDoubleArray(val);
                    }
                }

                return coords;
            }
        }

        public PDFDictionary ShaderFunction
        {
            get
            {
                if (this.shaderfunction == null && sho != null)
                {
                    // /Function is parsed as dictionary text; nothing is cached while it is
                    // absent.
                    if (this.sho.Dictionary["/Function"] != null)
                    {
                        shaderfunction = new PDFDictionary(this.sho.Dictionary["/Function"]);
                    }
                }
                return shaderfunction;
            }
        }

        /// <summary>
        /// Does the same as the string constructor but takes the object id directly, skipping
        /// reference parsing.
        /// </summary>
        public PDFPatternColorspace(int objid, PDFDocument doc, PDFMatrix rendering, PDFImageConverter ic, Color scn)
        {
            this.ic = ic;
            this.renderingmatrix = rendering;
            this.doc = doc;
            this.init(objid);
        }

        public Image Tile(Color scn, Color SCN)
        {
            // Shading patterns have no tile cell, so callers receive null instead of a bitmap.
            if (this.PatternType == Patterntype.Shader)
            {
                return null;
            }

            // First Create Bitmap containing actual tile.
            Bitmap buffer = new Bitmap(PDFCore.Utils.PDFUtils.PDFCoordinateRound(this.XStep), PDFCore.Utils.PDFUtils.PDFCoordinateRound(this.YStep), PixelFormat.Format32bppArgb);
            // Stage one paints the content stream into an XStep by YStep bitmap in pattern units;
            // stage two, further down, scales that bitmap by the converter and repeats it.
            using (Graphics bufferG = Graphics.FromImage(buffer))
            {
                // Clears to transparent so that areas the content stream leaves unpainted show
                // what lies beneath.
                bufferG.Clear(Color.Transparent);

                PDFCore.Utils.PDFUtils.SetupGraphicsHighQuality(bufferG);

                PDFContentStreamParser pcsp = new PDFContentStreamParser("?", true, 0, this.XStep, this.YStep, this.YStep, this.BBox.X, this.BBox.X + this.BBox.Width, this.BBox.Y, this.BBox.Y + this.BBox.Height, 1, 1, 0);
                // Wraps the pattern's raw /Resources text in a new dictionary and points /Contents
                // at the pattern object itself, so the parser reads cso's decoded stream.
                PDFDictionary resources = new PDFDictionary("<</Resources " + this.cso.Dictionary["/Resources"] + ">>");
                resources.Add("/Contents", "[" + this.cso.Id + " 0 obj]");
                // PaintType 1 parses with null colours so the content's own colours apply; any
                // other PaintType, including -1 for a missing key, supplies the caller's scn and
                // SCN as the current colours.
                List<PDFRenderingSnapshot> ellsnap = this.PaintType!=1 ? pcsp.Parse(ref resources, ref this.doc, false, new PDFCore.Rendering.PDFMatrix(), scn, SCN, null) : pcsp.Parse(ref resources, ref this.doc, false, new PDFCore.Rendering.PDFMatrix(), null, null, null);
                Region region = null;
                for (int f = 0; f < ellsnap.Count; f++)
                {
                    // Saves the clip before each snapshot; it is put back at the end of the loop
                    // body so that one snapshot's clipping does not carry into the next.
                    region = bufferG.Clip.Clone();
                    PDFRenderingSnapshot currentsnap = ellsnap[f];
                    // A positive ImageID marks an image draw; int.MaxValue marks an inline image
                    // carried on the snapshot itself.
                    if (currentsnap.IsImage && currentsnap.ImageID > 0)
                    {
                        // Works on a copy so that reading scales and offsets cannot alter the
                        // snapshot's own matrix.
                        PDFMatrix matrix = currentsnap.Start.newCopy();
                        double VScale = matrix.VScale;
                        double HScale = matrix.HScale;
                        int ri = matrix.RotationAnglei;
                        double r = ((double)ri) * Math.PI / 180;

                        double xPointOffset = 0;
                        // The default offset lifts the image by its height because the y axis is
                        // flipped below. For example, with BBox height 100, a translation y of 20
                        // and VScale 30, y becomes 100 − 20 − 30 = 50.
                        double yPointOffset = -1 * VScale;

                        // first means a horizontal mirror: a negative, d positive, no skew.
                        bool first = matrix[0][0] < 0 && matrix[0][1] == 0 && matrix[1][0] == 0 && matrix[1][1] > 0;
                        // second covers a vertical mirror and two mirrored, rotated sign
                        // combinations of the matrix entries.
                        bool second = (matrix[1][1] < 0 && matrix[1][0] == 0 && matrix[0][1] == 0 && matrix[0][0] > 0)
                                  || (matrix[0][0] < 0 && matrix[0][1] > 0 && matrix[1][0] < 0 && matrix[1][1] > 0)
                                  || (matrix[0][0] > 0 && matrix[0][1] < 0 && matrix[1][0] < 0 && matrix[1][1] < 0);
                        if (ri == 0)
                        {
                            if (first)
                            {
                                xPointOffset -= HScale;
                            }
                            if (second)
                            {
                                yPointOffset = 0;
                            }
                        }
                        else if (ri >= 0 && ri <= 90)
                        {
                            // For rotations from 0 to 90 degrees, the lift shrinks with the cosine
                            // of the angle; at 90 degrees it becomes 0.
                            yPointOffset = -1 * VScale * Math.Cos(r);
                        }
                        else if (ri < 0 && ri >= -90)
                        {
                            // For rotations between −90 and 0 degrees, both offsets depend on the
                            // angle; a FlipX matrix additionally moves the origin left by the
                            // rotated width.
                            xPointOffset = VScale * Math.Sin(r);
                            yPointOffset = -1 * VScale * Math.Cos(r) + HScale * Math.Sin(r);
                            if (matrix.FlipX)
                            {
                                xPointOffset -= HScale * Math.Cos(r);
                            }
                        }
                        else if (ri < -90 && ri >= -180)
                        {
                            // The angle is measured from −180 instead; for example, ri = −120
                            // gives s = 60, whose sine and cosine drive both offsets.
                            double s = 180 + ri;
                            double s1 = s * Math.PI / 180;
                            yPointOffset = -1 * HScale * Math.Sin(s1);
                            xPointOffset = -1 * HScale * Math.Cos(s1) - VScale * Math.Sin(s1);
                            if (matrix.FlipX)
                            {
                                xPointOffset += HScale * Math.Cos(s1) + VScale * Math.Sin(s1);
                            }
                            if (matrix.FlipY)
                            {
                                yPointOffset += VScale * Math.Cos(s1) - HScale * Math.Sin(s1);
                            }
                        }
                        else if (ri < -180 && ri >= -270)
                        {
                            // For rotations between −270 and −180, the angle is measured from
                            // −270, only x is shifted, and y gets no lift.
                            double u = 270 + ri;
                            double u1 = u * Math.PI / 180;
                            xPointOffset = -1 * HScale * Math.Sin(u1);
                            yPointOffset = 0;
                        }
                        // Converts the PDF translation into GDI+ coordinates, where y grows
                        // downward, by subtracting it from the BBox height.
                        double y = this.BBox.Height - matrix[2][1] + yPointOffset;
                        double x = matrix[2][0] + xPointOffset;

                        PDFObject imageobject = currentsnap.ImageID == int.MaxValue ? currentsnap.inlineimage : this.doc.getObjectFromID(currentsnap.ImageID);
                        Bitmap image = PDFImageDecoder.ImageDecode(imageobject, this.doc);
                        if (image == null)
                        {
                            // An image that fails to decode is skipped, and the loop moves to the
                            // next snapshot.
                            continue;
                        }

                        try
                        {
                            // Masks are applied to the decoded bitmap before any flip, so mask and
                            // image stay aligned.
                            PDFImageDecoder.DoMasks(imageobject.Dictionary, this.doc, ref image, currentsnap);

                            if ((second && ri == 0) || (first && ri != 0))
                            {
                                image.RotateFlip(RotateFlipType.Rotate180FlipX);
                            }
                            if ((first && ri == 0) || (second && ri != 0))
                            {
                                image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                            }
                            // The four corners of an unrotated HScale by VScale box; each extent
                            // is raised to at least 1, so a 0.4-unit-wide image still gets one
                            // pixel.
                            PointD[] pts = new PointD[] { new PointD(0.0, 0.0), new PointD(currentsnap.Start.HScale, 0.0), new PointD(currentsnap.Start.HScale, currentsnap.Start.VScale), new PointD(0.0, currentsnap.Start.VScale) };
                                if (pts[1].X < 1)
                                {
                                    pts[1].X = 1;
                                }
                                if (pts[2].X < 1)
                                {
                                    pts[2].X = 1;
                                }
                                if (pts[2].Y < 1)
                                {
                                    pts[2].Y = 1;
                                }
                                if (pts[3].Y < 1)
                                {
                                    pts[3].Y = 1;
                                }
                            // Rotates the corners, then shifts them so the rotated box's smallest
                            // x and y sit at 0 before the placement offset is added.
                            if (ri != 0)
                            {
                                MatrixD clsRotateMatrix = new MatrixD();

                                clsRotateMatrix.Rotate((double)ri);
                                clsRotateMatrix.TransformPoints(pts);

                                double dblMinX = double.MaxValue;
                                double dblMinY = double.MaxValue;
                                for (int i = 0; i < 4; i++)
                                {
                                    if (dblMinX > pts[i].X)
                                    {
                                        dblMinX = pts[i].X;
                                    }

                                    if (dblMinY > pts[i].Y)
                                    {
                                        dblMinY = pts[i].Y;
                                    }
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    pts[i].X -= dblMinX;
                                    pts[i].Y -= dblMinY;
                                }
                            }

                            for (int i = 0; i < 4; i++)
                            {
                                pts[i].X += x;
                                pts[i].Y += y;
                            }

                            double dblWidth = this.BBox.Width;
                            double dblHeight = this.BBox.Height;
                            // Skips the draw when corners 0, 1 and 3 all lie beyond the same edge
                            // of the BBox; corner 2 is not tested because DrawImage uses only
                            // those three points.
                            if ((pts[0].X < 0 && pts[1].X < 0 && pts[3].X < 0) ||
                                (pts[0].X > dblWidth && pts[1].X > dblWidth && pts[3].X > dblWidth) ||
                                (pts[0].Y < 0 && pts[1].Y < 0 && pts[3].Y < 0) ||
                                (pts[0].Y > dblHeight && pts[1].Y > dblHeight && pts[3].Y > dblHeight))
                            {
                                continue;
                            }

                            // DrawImage with three points treats them as upper-left, upper-right
                            // and lower-left, which defines the parallelogram the image fills.
                            bufferG.DrawImage(image, new PointF[] { pts[0].GetPointF(), pts[1].GetPointF(), pts[3].GetPointF() });
                        }
                        finally
                        {
                            // Runs on every path, including the culling continue, so each decoded
                            // bitmap is released.
                            PDFUtils.DisposeBitmap(ref image);
                        }
                    }
                    else if (currentsnap.IsImage && currentsnap.ImageID < 0)
                    {

                        // Snapshots with a negative ImageID carry vector paths, which are built in
                        // BBox space with the BBox height used for the y flip.
                        PDFPath path = PDFVectorRendering.MakeDotNetVectors(ref currentsnap, 0, this.BBox.Width, 0, this.BBox.Height, 1, 1, this.BBox.Height, 0, 0);
                        if ((currentsnap.VectorOperator & PDFUtils.VectorOperator.FillEvenOdd) == PDFUtils.VectorOperator.FillEvenOdd || (currentsnap.VectorOperator & PDFUtils.VectorOperator.FillZero) == PDFUtils.VectorOperator.FillZero)
                        {
                            Brush br;
                            // A fill whose colour space is itself a pattern builds a nested
                            // PDFPatternColorspace from the text after the last '/' and fills with
                            // that pattern's brush.
                            if (PDFUtils.StartsWith(currentsnap.GraphicsState.ncolorspace, "/Pattern"))
                            {
                                string bref = currentsnap.GraphicsState.ncolorspace;
                                bref = bref.Substring(bref.LastIndexOf("/", StringComparison.Ordinal) + 1);
                                PDFPatternColorspace pp = new PDFPatternColorspace(bref, this.doc, currentsnap.Start, this.ic);
                                br = pp.Brush(currentsnap.GraphicsState.scn, currentsnap.GraphicsState.SCN);
                            }
                            else
                            {
                                br = new SolidBrush(currentsnap.GraphicsState.scn);
                            }

                            // The even-odd fill flag selects FillMode.Alternate; otherwise the
                            // nonzero rule maps to FillMode.Winding.
                            path.fillpath.FillMode = (currentsnap.VectorOperator & PDFUtils.VectorOperator.FillEvenOdd) == PDFUtils.VectorOperator.FillEvenOdd ? FillMode.Alternate : FillMode.Winding;

                            bufferG.FillPath(br, path.fillpath);
                            bufferG.ResetTransform();
                            // Every brush created here, whether solid or from a nested pattern, is
                            // disposed right after the fill.
                            br.Dispose();
                        }
                        if ((currentsnap.VectorOperator & PDFUtils.VectorOperator.Stroke) == PDFUtils.VectorOperator.Stroke)
                        {
                            // Scales the PDF line width by the converter factor and by the average
                            // of the two axis scales; for example, width 2, ScaleFactor 1, HScale
                            // 3 and VScale 1 give 2 × 1 × 2 = 4.
                            double lw = currentsnap.GraphicsState.linewidth * this.ic.ScaleFactor * (currentsnap.Start.HScale + currentsnap.Start.VScale) / 2;
                            // A coloured pattern (PaintType 1) strokes with the snapshot's own
                            // stroke colour; otherwise it uses the scn passed in.
                            Pen curpen = this.PaintType == 1 ? new Pen(currentsnap.GraphicsState.SCN, (float)lw) : new Pen(scn, (float)lw);
                            // PDF cap codes 0, 1 and 2 map to flat, round and square; any other
                            // code keeps the pen's defaults.
                            switch (currentsnap.GraphicsState.linecap)
                            {
                                case 0: /* Flat (or butt) cap */
                                    curpen.StartCap = LineCap.Flat;
                                    curpen.EndCap = LineCap.Flat;
                                    curpen.DashCap = DashCap.Flat;
                                    break;
                                case 1: /* Round cap */
                                    curpen.StartCap = LineCap.Round;
                                    curpen.DashCap = DashCap.Round;
                                    curpen.EndCap = LineCap.Round;
                                    break;
                                case 2: /* Projecting Square Cap*/
                                    curpen.StartCap = LineCap.Square;
                                    curpen.EndCap = LineCap.Square;
                                    curpen.DashCap = DashCap.Flat;
                                    break;
                            }

                            // Join codes 0, 1 and 2 map to miter, round and bevel; bevel also
                            // resets both end caps to flat.
                            switch (currentsnap.GraphicsState.linejoin)
                            {
                                case 0: /* Mitre Join*/
                                    curpen.LineJoin = LineJoin.Miter;
                                    break;
                                case 1: /* Round Join */
                                    curpen.LineJoin = LineJoin.Round;
                                    break;
                                case 2: /* Bevel Join */
                                    curpen.LineJoin = LineJoin.Bevel;
                                    curpen.EndCap = LineCap.Flat;
                                    curpen.StartCap = LineCap.Flat;
                                    break;
                            }

                            // The last element of linedash is the dash phase and the rest are dash
                            // lengths; a single-element array is not dashed.
                            if (currentsnap.GraphicsState.linedash != null && currentsnap.GraphicsState.linedash.Length > 1)
                            {
                                curpen.DashStyle = DashStyle.Custom;
                                float[] dashpattern = currentsnap.GraphicsState.linedash;
                                float[] fix = new float[dashpattern.Length - 1];
                                for (int i = 0; i < fix.Length; i++)
                                {
                                    // GDI+ measures dash lengths in multiples of the pen width, so
                                    // each PDF length is divided by the line width; for example,
                                    // [6 3 0] at width 3 gives the pattern [2 1] with offset 0.
                                    fix[i] = dashpattern[i] / currentsnap.GraphicsState.linewidth;
                                }
                                curpen.DashOffset = dashpattern[dashpattern.Length - 1] / currentsnap.GraphicsState.linewidth;
                                curpen.DashPattern = fix;

                                if (fix[0] == 0 && fix.Length == 2)
                                {
                                    fix[0] = fix[1] * 1;
                                }

                                // An odd-length pattern is written twice, so on and off segments
                                // keep alternating; for example, [2 5 1] becomes [2 5 1 2 5 1].
                                if (fix.Length % 2 == 1)
                                {
                                    float[] newdash = new float[fix.Length * 2];
                                    Array.Copy(fix, 0, newdash, 0, fix.Length);
                                    Array.Copy(fix, 0, newdash, fix.Length, fix.Length);
                                    curpen.DashPattern = newdash;
                                }
                            }

                            bufferG.DrawPath(curpen, path.strokepath);
                            bufferG.ResetTransform();
                        }
                    }
                    // Resets the transform and puts back the clip saved at the top of the loop.
                    bufferG.ResetTransform();
                    bufferG.Clip = region;
                }
            }

            {
                // The second stage draws the tile onto a BBox-sized bitmap at device scale over a
                // white background.
                Bitmap bgbuffer = new Bitmap(PDFCore.Utils.PDFUtils.PDFCoordinateRound(this.BBox.Width * this.ic.coordinatescalex), PDFCore.Utils.PDFUtils.PDFCoordinateRound(this.BBox.Height * this.ic.coordinatescaley), PixelFormat.Format32bppRgb);
                try
                {
                    using (Graphics bufferG = Graphics.FromImage(bgbuffer))
                    {
                        bufferG.Clear(Color.White);
                        PDFCore.Utils.PDFUtils.SetupGraphicsHighQuality(bufferG);
                        // Stretches the pattern-unit tile by the converter scales; for example, a
                        // 10×10 tile at scale 2 fills 20×20 pixels.
                        bufferG.DrawImage(buffer, 0, 0, (float)(buffer.Width * this.ic.coordinatescalex), (float)(buffer.Height * this.ic.coordinatescaley));
                    }
                    // Makes every pure white pixel transparent, which removes the white background
                    // cleared just above.
                    bgbuffer.MakeTransparent(Color.White);
                    // The pattern-unit buffer is no longer needed once it has been copied at
                    // device scale.
                    buffer.Dispose();

                    // The output covers one XStep by YStep cell at device scale; TileBitmap
                    // repeats the BBox image across it.
                    Bitmap outputimage = new Bitmap(PDFCore.Utils.PDFUtils.PDFCoordinateRound(this.XStep * this.ic.coordinatescalex), PDFCore.Utils.PDFUtils.PDFCoordinateRound(this.YStep * this.ic.coordinatescaley), PixelFormat.Format32bppArgb);

                    TileBitmap(ref bgbuffer, ref outputimage);

                    // The caller owns the returned bitmap; Brush hands it straight to a
                    // TextureBrush.
                    return outputimage;
                }
                finally
                {
                    // The intermediate BBox bitmap is released even if creating the output or
                    // tiling it throws.
                    bgbuffer.Dispose();
                }
            }
        }

        /// <summary>
        /// Repeats the tile unscaled across the destination, starting at (0,0); both tile
        /// dimensions must be nonzero because they are used as divisors.
        /// </summary>
        private void TileBitmap(ref Bitmap tile, ref Bitmap destination)
        {
            using (Graphics g = Graphics.FromImage(destination))
            {
                // Using <= adds one extra row and column to cover any remainder. For example, a
                // destination 100 wide and a tile 30 wide give x positions 0, 30, 60 and 90, and
                // the last copy is clipped.
                for (int i = 0; i <= destination.Height / tile.Height; i++)
                {
                    for (int j = 0; j <= destination.Width / tile.Width; j++)
                    {
                        g.DrawImageUnscaled(tile, new Point(j * tile.Width, i * tile.Height));
                    }
                }
            }
        }
        public Patterntype PatternType
        {
            get
            {
                // Parsed on each call, not cached; any value other than 1 is reported as a shading
                // pattern.
                if (PDFUtils.FloatParse(this.cso.Dictionary["/PatternType"]) == 1)
                {
                    return Patterntype.Tile;
                }
                else
                {
                    return Patterntype.Shader;
                }
            }
        }

        public int TilingType
        {
            get
            {
                if (this.cso.Dictionary["/TilingType"] != null)
                {
                    return (int)PDFUtils.FloatParse(this.cso.Dictionary["/TilingType"]);
                }
                // Returns −1 when /TilingType is absent.
                return -1;
            }
        }

        public int PaintType
        {
            get
            {
                if (this.cso.Dictionary["/PaintType"] != null)
                {
                    return (int)PDFUtils.FloatParse(this.cso.Dictionary["/PaintType"]);
                }
                // Returns −1 when /PaintType is absent; Tile treats −1 like an uncoloured pattern
                // because it is not 1.
                return -1;
            }
        }

        public double XStep
        {
            get
            {
                // Returns 0 when /XStep is missing, and that 0 becomes the width of the
                // pattern-unit buffer in Tile.
                if (!this.cachedXStepHasValue && this.cso.Dictionary["/XStep"] != null)
                {
                    this.cachedXStep = PDFUtils.FloatParse(this.cso.Dictionary["/XStep"]);
                    this.cachedXStepHasValue = true;
                }
                return cachedXStep;
            }
        }

        public double YStep
        {
            get
            {
                // Follows the same caching rule as XStep; the value sets the buffer height and the
                // vertical repeat of the output.
                if (!this.cachedYStepHasValue && this.cso.Dictionary["/YStep"] != null)
                {
                    this.cachedYStep = PDFUtils.FloatParse(this.cso.Dictionary["/YStep"]);
                    this.cachedYStepHasValue = true;
                }
                return cachedYStep;
            }
        }

        public RectangleF BBox
        {
            get
            {
                if (!this.cachedBBoxHasValue && this.cso.Dictionary["/BBox"] != null)
                {
                    string val = cso.Dictionary["/BBox"];
                    val = doc.getObjectAsStringFromString(val);
                    double[] box = PDFUtils.PDFArrayToDoubleArray(val);
                    // Converts [x0 y0 x1 y1] into an origin plus width and height.
                    box[2] -= box[0];
                    box[3] -= box[1];

                    //Normalize Bounding Box
                    if (box[2] < 0)
                    {
                        box[2] = Math.Abs(box[2]);
                        box[0] -= box[2];
                    }
                    if (box[3] < 0)
                    {
                        box[3] = Math.Abs(box[3]);
                        box[1] -= box[3];
                    }

                    this.cachedBBox = new RectangleF((float)box[0], (float)box[1], (float)box[2], (float)box[3]);
                    this.cachedBBoxHasValue = true;
                }
                // Returns an empty rectangle when /BBox is absent, and that empty result is not
                // cached.
                return cachedBBox;
            }
        }

        public PDFMatrix Matrix
        {
            get
            {
                if (this.cachedMatrix == null)
                {
                    this.cachedMatrix = new PDFMatrix();
                    if (this.cso.Dictionary["/Matrix"] != null)
                    {
                        string val = cso.Dictionary["/Matrix"];
                        val = doc.getObjectAsStringFromString(val);
                        double[] mat = PDFUtils.PDFArrayToDoubleArray(val);
                        // The six /Matrix values [a b c d e f] fill rows 0 and 1 with the linear
                        // part and row 2 with the translation.
                        this.cachedMatrix[0][0] = mat[0];
                        this.cachedMatrix[0][1] = mat[1];
                        this.cachedMatrix[1][0] = mat[2];
                        this.cachedMatrix[1][1] = mat[3];
                        this.cachedMatrix[2][0] = mat[4];
                        this.cachedMatrix[2][1] = mat[5];
                    }
                }
                // Hands out newCopy() of the cached matrix, so a caller's changes, such as the
                // multiplication in Brush, do not reach the cache.
                return this.cachedMatrix.newCopy();
            }
        }

        public PDFDictionary Resources
        {
            get
            {

                // Tile does not use this property; it builds its own resources from the raw
                // /Resources string.
                if (this.cachedResources == null && this.cso.Dictionary["/Resources"] != null)
                {
                    //Strip all multiple Spaces from the String
                    string objref = cso.Dictionary["/Resources"];
                    while (objref.IndexOf("  ") > -1)
                    {
                        objref = objref.Replace("  ", " ");
                    }
                    string[] strings = objref.Split(' ');
                    int id = 0;
                    // Exactly three tokens ending in "R" are read as a reference and fetched by
                    // id; any other text is parsed as an inline dictionary.
                    if (strings.Length == 3 && strings[2] == "R" && PDFUtils.TryIntParseFast(strings[0], out id))
                    {
                        cachedResources = doc.getDictionaryFromID(id);
                    }
                    else
                    {
                        cachedResources = new PDFDictionary(cso.Dictionary["/Resources"]);
                    }
                }
                return this.cachedResources;
            }
        }
    }
}
