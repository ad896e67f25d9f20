/*
 * Builds a GDI+ Brush for a PDF pattern colour space, resolved from an "id gen R" reference or an
 * object id. init loads the pattern object, decodes its stream, applies any /ExtGState and
 * resolves /Shading. Brush then takes one of two paths. For tiling patterns it calls Tile, which
 * parses the pattern's own content stream into snapshots, draws them into a bitmap, crops it to
 * BBox and pads it to XStep by YStep, and wraps the result in a TextureBrush placed by the pattern
 * Matrix. For shading types 2 and 3 it hands the shading object to PDFShading. A thread-static set
 * stops a tile whose content fills with the same pattern from recursing without end, and lazy
 * properties cache dictionary values on first read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using PDFCore.Converter;
using PDFCore.Core;
using PDFCore.Rendering;
using PDFCore.Utils;

namespace PDFCore.Imaging
{
    internal class PDFPatternColorspace
    {
        /// <summary>
        /// Tile has the integer value 1, which matches /PatternType 1. The same value is also
        /// compared with PaintType in Tile.
        /// </summary>
        public enum Patterntype
        {
            Shader,
            Tile

        }
        /// <summary>
        /// The pattern object. init replaces its Data with the decoded stream bytes, and Tile
        /// parses that stream as the tile's content.
        /// </summary>
        private PDFObject cso;
        /// <summary>
        /// Shading object from /Shading, either wrapped from an inline dictionary or loaded by id.
        /// It stays null when the pattern has no /Shading, which keeps ShadingType at 0.
        /// </summary>
        private PDFObject sho;
        private PDFDocument doc;
        /// <summary>
        /// Passed to PDFShading for type 2 shadings only; type 3 uses the pattern's own Matrix
        /// instead.
        /// </summary>
        private PDFMatrix renderingmatrix;
        private PDFGraphicsState graphicsstate = new PDFGraphicsState();

        private bool cachedShadingtypeHasValue;
        private int cachedShadingtype;
        private bool c1HasValue;
        private bool c0HasValue;
        /// <summary>
        /// Both end colours stay black until a shader function supplies them through
        /// setFunctionColor.
        /// </summary>
        private Color c0 = Color.Black;
        private Color c1 = Color.Black;
        private double[] coords;
        private PDFFunction shaderfunction;

        /// <summary>
        /// Holds the ids of patterns whose tile is being drawn on the current thread. Because of
        /// ThreadStatic, each thread has its own set, and a field initializer would only run for
        /// one thread, so Brush creates the set lazily.
        /// </summary>
        [ThreadStatic]
        private static HashSet<string> tilesInProgress;
        /// <summary>
        /// Parses a reference such as "12  0 R". Doubled spaces are collapsed so Split(' ') gives
        /// ["12","0","R"], and the id comes from the third token from the end. Any string whose
        /// last token is not R, or whose id token does not parse, raises a PDFException.
        /// </summary>
        public PDFPatternColorspace(string objref, PDFDocument doc, PDFMatrix rendering,PDFConverterBase ic)
        {
            // Trimming keeps a trailing space from leaving an empty last token, which would fail
            // the "R" test.
            string testr = objref.Trim();
            while ((testr.IndexOf("  ") > -1))
            {
                testr = testr.Replace("  ", " ");
            }
            string[] spl = testr.Split(' ');
            int id = 0;

            if ((spl[spl.Length - 1] == "R") && (PDFUtils.TryIntParseFast(spl[spl.Length - 3],ref id)))
            {
                this.ic = ic;
                this.renderingmatrix = rendering;
                // doc must be set before init, which reads objects through it.
                this.doc = doc;
                this.init(id);
            }
            else
            {
                throw new PDFException("Cannot create Pattern Colorspace, Invalid String: " + objref);
            }
        }

        /// <summary>
        /// Runs once per instance and fills cso and sho. Brush, Tile and all the lazy properties
        /// depend on these.
        /// </summary>
        private void init(int objid)
        {
            this.cso = doc.getObjectFromID(objid);

            if ((cso.Data != null) && (cso.Data.Length > 0))
            {
                cso.Data = PDFObjectDecoder.ByteDecoder(cso, doc);

            }

            if (cso.Dictionary["/ExtGState"] != null)
            {
                PDFContentStreamParser.applyGState(ref this.graphicsstate, ref doc, new PDFDictionary(cso.Dictionary["/ExtGState"]));
            }

            if (cso.Dictionary["/Shading"] != null)
            {
                // A value starting with '<' is an inline dictionary and is wrapped in a PDFObject
                // with id -1. Otherwise the value is taken as a reference, and its first token is
                // the object id.
                if (PDFUtils.StartsWith(cso.Dictionary["/Shading"], '<'))
                {
                    sho = new PDFObject(-1, -1, new PDFDictionary(cso.Dictionary["/Shading"]), null);
                }
                else
                {
                    sho = doc.getObjectFromID(PDFUtils.IntParseFast(cso.Dictionary["/Shading"].Split(' ')[0]));
                }

            }

            if (sho != null)
            {
                // Stores the colour space resolved for the shading in the shading's own
                // dictionary, under the key /MyAltColorSpace.
                sho.Dictionary.Add("/MyAltColorSpace", doc.findColorSpace(ref sho));
            }
        }

        /// <summary>
        /// Truncates the parsed number, so 2.0 gives 2. Without a shading or a /ShadingType key it
        /// returns 0 and nothing is cached, so each later call checks again.
        /// </summary>
        public int ShadingType
        {
            get
            {
                if ((!cachedShadingtypeHasValue) && (sho != null))
                {
                    if (sho.Dictionary["/ShadingType"] != null)
                    {
                        cachedShadingtype = (int)PDFUtils.FloatParse(sho.Dictionary["/ShadingType"]);
                        cachedShadingtypeHasValue = true;
                    }
                }
                return cachedShadingtype;
            }
        }

        /// <summary>
        /// scn and SCN are the current fill and stroke colours. Tiling patterns pass both on to
        /// Tile. Shading brushes use only SCN.A as their alpha.
        /// </summary>
        public Brush Brush(Color scn,Color SCN)
        {
            if (PatternType == Patterntype.Tile)
            {
                if (tilesInProgress == null)
                {
                    tilesInProgress = new HashSet<string>();
                }
                string tileKey = cso.Id.ToString();
                // Add returns false when this pattern id is already in the set. That means this
                // same pattern's tile is being drawn further up the stack (Tile, then a nested
                // pattern fill, then Brush again), so the call throws instead of recursing.
                if (!tilesInProgress.Add(tileKey))
                {
                    throw new PDFException("Cannot create Pattern Brush, Pattern refers to itself: " + tileKey);
                }
                Image tileImage;
                try
                {
                    tileImage = Tile(scn, SCN);
                }
                finally
                {
                    // Removing the key in finally keeps the set correct when Tile throws, so a
                    // later brush for the same pattern is not wrongly rejected.
                    tilesInProgress.Remove(tileKey);
                }
                TextureBrush tb = new TextureBrush(tileImage,
                                                   WrapMode.Tile);
                tileImage.Dispose();
                // Scales pattern space into device units using the converter's horizontal and
                // vertical coordinate scales.
                PDFMatrix correcter = new PDFMatrix();

                correcter[0, 0] = ic.coordinatescalex;
                correcter[1, 1] = ic.coordinatescaley;
                // Moves the pattern origin to a top-left-based device y. For example, page height
                // 800, matrix Y 100, BBox height 50 and VScale 2 give 800 - 100 - 100 = 600.
                double newY = (ic.Height - this.Matrix.Y - (this.BBox.Height * Matrix.VScale));

                // This writes a copy of the matrix. Matrix returns a copy, so the cached matrix
                // keeps its original offset for later brushes of this instance.
                PDFMatrix patternMatrix = Matrix;
                patternMatrix.Y = newY;
                // The pattern matrix, with its Y replaced by newY, is combined with the scaling
                // and set as the brush transform. This places and scales the repeated tile on the
                // page.
                tb.Transform = (patternMatrix * correcter).toDotNetMatrix();
                return tb;
            }
            else if (ShadingType == 2)
            {
                if (sho != null)
                {
                    PDFShading pds = new PDFShading(sho, ref doc);
                    Brush br = pds.getBrush(renderingmatrix, ic.coordinatescalex, ic.coordinatescaley, ic.Height, ic.boundingx0, ic.boundingy0,SCN.A);
                                        return br;
                }
                else
                {
                    return new LinearGradientBrush(new PointF((float)(Coords[0] * ic.coordinatescalex), (float)(Coords[1] * ic.coordinatescaley)), new PointF((float)(Coords[2] * ic.coordinatescalex), (float)(Coords[3] * ic.coordinatescaley)), C0, C1);
                }
            }
            else if (ShadingType == 3)
            {
                if (sho != null)
                {
                    PDFShading pds = new PDFShading(sho, ref doc);
                    Brush br = pds.getBrush(this.Matrix,ic.coordinatescalex,ic.coordinatescaley, ic.Height, ic.boundingx0, ic.boundingy0,SCN.A);
                    return br;
                }
            }
            // Reached by any other shading type, including 0 when the pattern has no shading
            // object.
            throw new Exception("Unknown Pattern Colorspace Type");
        }

        /// <summary>
        /// Reading C0 also settles C1, since setFunctionColor fills both colours and both flags in
        /// one call.
        /// </summary>
        public Color C0
        {
            get
            {
                if (!c0HasValue)
                {
                    if (ShaderFunction != null)
                    {
                        this.setFunctionColor(ShaderFunction);
                        this.c0HasValue = true;
                    }
                }
                return c0;
            }
         
        }

        public Color C1
        {
            get
            {
                if (!c1HasValue)
                {
                    if (ShaderFunction != null)
                    {
                        this.setFunctionColor(ShaderFunction);
                        this.c1HasValue = true;
                    }
                }
                return c1;
            }
        }

        /// <summary>
        /// Samples the function at both ends of its domain and takes the first three outputs as RGB
        /// with full opacity. For a domain [0 1] the samples are taken at 0 and 1. A component
        /// outside 0..255 makes Color.FromArgb throw.
        /// </summary>
        private void setFunctionColor(PDFFunction func)
        {
            int[] col0 = func.getSample(func.Domain[0]);
            int[] col1 = func.getSample(func.Domain[1]);
            c0 = Color.FromArgb(255, col0[0], col0[1], col0[2]);
            c1 = Color.FromArgb(255, col1[0], col1[1], col1[2]);
            this.c0HasValue = true;
            this.c1HasValue = true;
        }

        /// <summary>
        /// The /Coords value may be an indirect reference, so it is first resolved to the array
        /// text and then parsed. It stays null, and is looked up again on each call, while there is
        /// no shading or no /Coords.
        /// </summary>
        public double[] Coords
        {
            get
            {
                if ((this.coords == null) && (sho != null))
                {
                    if (sho.Dictionary["/Coords"] != null)
                    {
                        string test = sho.Dictionary["/Coords"];
                        test = doc.getObjectAsStringFromString(test);
                        coords = PDFUtils.PDFArrayToDoubleArray(test);
                    }

                }
                return coords;
            }

        }

        /// <summary>
        /// /Function is either an object reference, built from its id, or an inline value passed as
        /// text. A missing /Function leaves the field null, so the lookup repeats on every read.
        /// </summary>
        public PDFFunction ShaderFunction
        {
            get
            {
                if (shaderfunction == null)
                {
                    if (sho.Dictionary["/Function"] != null)
                    {
                        int cObjID;
                        if (PDFUtils.isPDFObject(sho.Dictionary["/Function"], out cObjID))
                        {
                            shaderfunction = new PDFFunction(cObjID, this.doc);
                        }
                        else
                        {
                            shaderfunction = new PDFFunction(sho.Dictionary["/Function"],
                                                             doc);
                        }
                    }
                    else
                    {
                        shaderfunction = null;
                    }
                }
                return shaderfunction;
            }
        }

        

        /// <summary>
        /// Takes the pattern object id directly, skipping the reference-string parsing.
        /// </summary>
        public PDFPatternColorspace(int objid, PDFDocument doc, PDFMatrix rendering,PDFImageConverter ic,Color scn)
        {
            this.ic = ic;
            this.renderingmatrix = rendering;
            this.doc = doc;
            this.init(objid);
        }


        /// <summary>
        /// Renders one cell of a tiling pattern into a bitmap. Shading patterns get null. The
        /// caller owns the returned bitmap and must dispose it; Brush does this right after
        /// building its TextureBrush.
        /// </summary>
        public Image Tile(Color scn, Color SCN)
        {
            if (PatternType == Patterntype.Shader)
            {
                return null;
            }
            // The parser is given the step sizes and the BBox x and y bounds, so the snapshots
            // come out in the pattern's own space.
            PDFContentStreamParser rspars = new PDFContentStreamParser("?", true, 0, this.XStep,this.YStep,this.YStep, this.BBox.X, this.BBox.X + this.BBox.Width, this.BBox.Y, this.BBox.Y + this.BBox.Height,
                                                                      1, 1,0); 
            // A throwaway page-like dictionary: the pattern's resources, plus /Contents pointing
            // back at the pattern object. This lets the parser read the pattern stream as if it
            // were page content.
            PDFDictionary dc = new PDFDictionary("<</Resources " + cso.Dictionary["/Resources"] + ">>");
            dc.Add("/Contents", "[" + cso.Id + " 0 obj]");
            // PaintType 1 parses with no forced colours and with the converter's embedded-form
            // handler. Any other PaintType parses with the caller's scn and SCN as the colours.
            List<PDFRenderingSnapshot> pdfrs = (this.PaintType != (int)Patterntype.Tile) ? rspars.Parse(ref dc, ref doc, false, new PDFMatrix(), scn, SCN, false, null) : rspars.Parse(ref dc, ref doc, false, new PDFMatrix(), null, null, false, this.ic.processEmbeddedForm);
            Bitmap tileb = null;
            try
            {
                int tileWidth = PDFUtils.PDFCoordinateRound(this.XStep);
                int tileHeight = PDFUtils.PDFCoordinateRound(this.YStep);
                // The product is taken in long so large steps cannot overflow int. For example,
                // 30000 by 30000 is 900,000,000 pixels, above the 536,870,912 limit, so this
                // throws and the catch below runs.
                if ((long)tileWidth * (long)tileHeight > 536870912)
                {
                    throw new PDFException("Pattern tile size too large: " + tileWidth + "x" + tileHeight);
                }
                tileb = new Bitmap(tileWidth, tileHeight, PixelFormat.Format32bppArgb);
            }
            catch (Exception )
            {   
                //Could not make the tile the size of XStep, try with the size of the image instead
                for (int i = 0; i < pdfrs.Count; i++)
                {
                    PDFRenderingSnapshot pdfrs2 = pdfrs[i];
                    // ImageID above 0 marks a raster image. int.MaxValue means an inline image
                    // held in the snapshot itself. Negative ids are vector paths, handled further
                    // down.
                    if (pdfrs2.IsImage && pdfrs2.ImageID>0)
                    {
                        PDFObject io = (pdfrs2.ImageID == int.MaxValue) ? pdfrs2.inlineimage : doc.getObjectFromID(pdfrs2.ImageID);
                        Bitmap Image = PDFImageDecoder.ImageDecode(io, doc);
                        tileb = new Bitmap(Image.Width, Image.Height, PixelFormat.Format32bppArgb);
                        break;
                    }
                }
                if (tileb == null)
                {
                    //we have made no success, throw an exception out
                    throw;
                }
            }
            
            using (Graphics g = Graphics.FromImage(tileb))
            {
                // The bitmap starts fully transparent, so any part of the tile left undrawn lets
                // the page show through.
                g.Clear(Color.Transparent);
                PDFUtils.SetupGraphicsHighQuality(g);
                Region r = null;
                for (int i = 0; i < pdfrs.Count; i++)
                {
                    // The clip is saved before each snapshot and restored at the end of the loop,
                    // so every snapshot starts with the same clip.
                    r = g.Clip.Clone();
                    PDFRenderingSnapshot pdfrs2 = pdfrs[i];
                    if (pdfrs2.IsImage && pdfrs2.ImageID>0)
                    {
                        PDFMatrix pm = pdfrs2.Start.newCopy();
                        double vscale = pm.VScale;
                        double hscale = pm.HScale;
                        int rot = pm.RotationAnglei;
                        double rotr = ((double)rot) * Math.PI / 180;
                        double x = 0;
                        // By default the image is raised by its full height, because PDF y grows
                        // upward while the image is drawn downward from its top edge.
                        double y = -1 * vscale;

                        // flipxn is a pure horizontal mirror: negative a, positive d, no shear.
                        // flipyn is a pure vertical mirror, or one of two specific sign patterns
                        // across all four entries.
                        bool flipxn = (pm[0, 0] < 0 && pm[0, 1] == 0 && pm[1, 0] == 0 && pm[1, 1] > 0);
                        bool flipyn = ((pm[1, 1] < 0 && pm[1, 0] == 0 && pm[0, 1] == 0 && pm[0, 0] > 0) || (pm[0, 0] < 0 && pm[0, 1] > 0 && pm[1, 0] < 0 && pm[1, 1] > 0) || (pm[0, 0] > 0 && pm[0, 1] < 0 && pm[1, 0] < 0 && pm[1, 1] < 0));
                        // Each branch picks the offset of the image's top-left corner for one band
                        // of integer rotation angles. Angles above 90 or below -270 keep the
                        // defaults x = 0 and y = -vscale.
                        if (rot == 0)
                        {
                            if (flipxn)
                            {
                                x = x - hscale;
                            }
                            if (flipyn)
                            {
                                y = 0;
                            }
                        }
                        else if ((rot >= 0) && (rot <= 90))
                        {
                            y = -1 * vscale * Math.Cos(rotr);
                        }
                        else if ((rot < 0) && (rot >= -90))
                        {
                            x = vscale * Math.Sin(rotr);
                            y = -1 * vscale * Math.Cos(rotr) + hscale * Math.Sin(rotr);
                            if (pm.FlipX)
                            {
                                x = x - hscale * Math.Cos(rotr);
                            }
                        }
                        else if ((rot < -90) && (rot >= -180))
                        {
                            // Angles between -180 and -90 are folded into 0..90 before their sine
                            // and cosine are taken.
                            float rot2 = 180 + rot;
                            double rotr2 = rot2 * Math.PI / 180;
                            y = -1 * hscale * Math.Sin(rotr2);
                            x = -1 * hscale * Math.Cos(rotr2) - vscale * Math.Sin(rotr2);
                            if (pm.FlipX)
                            {
                                x = x + hscale * Math.Cos(rotr2) + vscale * Math.Sin(rotr2);
                            }
                            if (pm.FlipY)
                            {
                                y = y + vscale * Math.Cos(rotr2) - hscale * Math.Sin(rotr2);
                            }
                        }
                        else if ((rot < -180) && (rot >= -270))
                        {
                            float rot2 = 270 + rot;
                            double rotr2 = rot2 * Math.PI / 180;

                            x = -1 * hscale * Math.Sin(rotr2);
                            y = 0;
                        }

                        // Converts the matrix translation to top-down bitmap coordinates. For
                        // example, rot 0, vscale 50, f = 100 and BBox height 200 give 200 - 100 -
                        // 50 = 50 for the image's top edge.
                        double yshift2 = this.BBox.Height - pm[2, 1] + y;
                        double xshift2 = pm[2, 0] + x;
                        PDFObject io = (pdfrs2.ImageID == int.MaxValue) ? pdfrs2.inlineimage : doc.getObjectFromID(pdfrs2.ImageID);
                        Bitmap Image = PDFImageDecoder.ImageDecode(io, doc);
                        try
                        {
                            // continue still runs the finally block, which disposes whatever Image
                            // holds.
                            if(Image == null)
                                continue;

                            // Applies the image's masks. The call can replace Image, which is why
                            // it is passed by ref.
                            PDFImageDecoder.DoMasks(io.Dictionary,doc,ref Image,pdfrs2);
                            // Rotate180FlipX amounts to a vertical flip. It mirrors flipyn at
                            // rotation 0, and flipxn when the image is rotated, because the axes
                            // swap.
                            if (((flipyn) && (rot == 0)) || ((flipxn) && (rot != 0)))
                            {
                                Image.RotateFlip(RotateFlipType.Rotate180FlipX);
                            }
                            if (((flipxn) && (rot == 0)) || ((flipyn) && (rot != 0)))
                            {
                                Image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                            }
                            MatrixD lmx = new MatrixD();
                            // The corners of the image box in device units, in the order top-left,
                            // top-right, bottom-right, bottom-left.
                            PointD[] po = new PointD[4]{new PointD(0, 0), new PointD(pdfrs2.Start.HScale, 0),
                                                        new PointD(pdfrs2.Start.HScale, pdfrs2.Start.VScale), new PointD(0, pdfrs2.Start.VScale)};

                            // Extents below 1 are raised to 1, so a very thin image, such as one
                            // 0.3 units wide, still covers one unit.
                            if(po[1].X<1.0)
                                po[1].X = 1.0;

                            if (po[2].X<1.0)
                                po[2].X = 1.0;

                            if (po[2].Y<1.0)
                                po[2].Y = 1.0;

                            if (po[3].Y<1.0)
                                po[3].Y = 1.0;

                            // After rotation some corners can be negative. Subtracting the
                            // smallest x and y moves the rotated box so its leftmost and topmost
                            // points sit at 0, before the shift is added.
                            if (rot != 0)
                            {
                                lmx.Rotate(rot);
                                lmx.TransformPoints(po);

                                double xmin = double.MaxValue, ymin = double.MaxValue;
                                for (int iq = 0; iq < 4; iq++)
                                {
                                    if (xmin > po[iq].X)
                                        xmin = po[iq].X;

                                    if (ymin > po[iq].Y)
                                        ymin = po[iq].Y;
                                }

                                for (int iq = 0; iq < 4; iq++)
                                {
                                    po[iq].X -= xmin;
                                    po[iq].Y -= ymin;
                                }
                            }

                            for (int iq = 0; iq < 4; iq++)
                            {
                                po[iq].X += xshift2;
                                po[iq].Y += yshift2;
                            }

                            double maxXLimit = this.BBox.Width;
                            double maxYLimit = this.BBox.Height;

                            // The image is skipped when the three corners DrawImage uses all lie
                            // beyond the same edge of the BBox.
                            if (po[0].X < 0 && po[1].X < 0 && po[3].X < 0 ||
                                po[0].X > maxXLimit && po[1].X > maxXLimit && po[3].X > maxXLimit ||
                                po[0].Y < 0 && po[1].Y < 0 && po[3].Y < 0 ||
                                po[0].Y > maxYLimit && po[1].Y > maxYLimit && po[3].Y > maxYLimit)
                                continue;

                            // With three points, GDI+ maps the image's upper-left, upper-right and
                            // lower-left corners to them, which draws it as a parallelogram.
                            g.DrawImage(Image, new PointF[] { po[0].GetPointF(), po[1].GetPointF(), po[3].GetPointF() });
                        }
                        finally
                        {
                            PDFUtils.DisposeBitmap(ref Image);
                        }
                        
                    }
                    // A negative id marks a vector path. It is rebuilt within the BBox at unit
                    // scale, and the BBox height is used to flip y.
                    if (pdfrs2.IsImage && pdfrs2.ImageID<0)
                    {
                        //a vector
                        PDFPath pijk = PDFVectorRendering.MakeDotNetVectors(ref pdfrs2, 0, this.BBox.Width, 0, this.BBox.Height, 1, 1, this.BBox.Height,0,0);
                        if ((pdfrs2.VectorOperator & PDFUtils.VectorOperator.FillEvenOdd) == PDFUtils.VectorOperator.FillEvenOdd || (pdfrs2.VectorOperator & PDFUtils.VectorOperator.FillZero) == PDFUtils.VectorOperator.FillZero)
                        {
                            Brush br;
                            // A fill colour space naming a pattern is resolved to a nested pattern
                            // brush. The text after the last '/' must end in "id gen R" for the
                            // constructor, and Brush rejects the nested pattern if it is the
                            // pattern already being tiled.
                            if (PDFUtils.StartsWith(pdfrs2.GraphicsState.ncolorspace, "/Pattern"))
                            {
                                string whatever = pdfrs2.GraphicsState.ncolorspace;
                                whatever = whatever.Substring(whatever.LastIndexOf("/", StringComparison.Ordinal)+1);
                                PDFPatternColorspace pcs = new PDFPatternColorspace(whatever, this.doc, pdfrs2.Start,this.ic);
                                br = pcs.Brush(pdfrs2.GraphicsState.scn, pdfrs2.GraphicsState.SCN);
                            }
                            else
                            {
                                br = new SolidBrush(pdfrs2.GraphicsState.scn);
                            }
                            // Alternate is GDI+'s even-odd rule and Winding its nonzero rule,
                            // matching whichever fill operator was used.
                            pijk.fillpath.FillMode = ((pdfrs2.VectorOperator & PDFUtils.VectorOperator.FillEvenOdd) == PDFUtils.VectorOperator.FillEvenOdd) ? FillMode.Alternate : FillMode.Winding;
                            g.FillPath(br, pijk.fillpath);
                            g.ResetTransform();
                            br.Dispose();
                        }

                        if ((pdfrs2.VectorOperator & PDFUtils.VectorOperator.Stroke) == PDFUtils.VectorOperator.Stroke)
                        {
                            // The PDF line width is scaled by the converter factor and by the mean
                            // of the snapshot's horizontal and vertical scales. For example, width
                            // 2, factor 1 and scales 3 and 1 give 2 × 2 = 4.
                            double adj = ((pdfrs2.GraphicsState.linewidth) * ic.ScaleFactor * (pdfrs2.Start.HScale+pdfrs2.Start.VScale)/2d);
                            // PaintType 1 strokes with the snapshot's own stroke colour; any other
                            // PaintType strokes with the scn passed into Tile.
                            Pen pen =  (this.PaintType==(int)Patterntype.Tile)? new Pen(pdfrs2.GraphicsState.SCN, (float)adj) : new Pen(scn, (float)adj);

                            // PDF caps 0, 1 and 2 map to flat, round and square. Other values keep
                            // the pen's defaults.
                            switch (pdfrs2.GraphicsState.linecap)
                            {
                                case 0:
                                    pen.StartCap = LineCap.Flat;
                                    pen.EndCap = LineCap.Flat;
                                    pen.DashCap = DashCap.Flat;
                                    break;
                                case 1:
                                    pen.StartCap = LineCap.Round;
                                    pen.DashCap = DashCap.Round;
                                    pen.EndCap = LineCap.Round;
                                    break;
                                case 2:
                                    pen.StartCap = LineCap.Square;
                                    pen.EndCap = LineCap.Square;
                                    pen.DashCap = DashCap.Flat;
                                    break;
                            }

                            switch (pdfrs2.GraphicsState.linejoin)
                            {
                                case 0:
                                    pen.LineJoin = LineJoin.Miter;
                                    break;
                                case 1:
                                    pen.LineJoin = LineJoin.Round;
                                    break;
                                case 2:
                                    // A bevel join also forces flat start and end caps, overriding
                                    // any caps set above.
                                    pen.LineJoin = LineJoin.Bevel;
                                    pen.EndCap = LineCap.Flat;
                                    pen.StartCap = LineCap.Flat;
                                    break;
                            }


                            // The last element of linedash is the phase and the rest are the dash
                            // lengths. Each is divided by the line width, since GDI+ measures
                            // dashes in pen widths. For example, [6 3 0] with width 3 gives a
                            // pattern of [2 1] and an offset of 0.
                            if ((pdfrs2.GraphicsState.linedash != null) && (pdfrs2.GraphicsState.linedash.Length > 1))
                            {
                                pen.DashStyle = DashStyle.Custom;
                                float[] farray = pdfrs2.GraphicsState.linedash;
                                float[] farray2 = new float[farray.Length - 1];
                                for (int j = 0; j < farray2.Length; j++)
                                {
                                    farray2[j] = farray[j] / pdfrs2.GraphicsState.linewidth;
                                }
                                pen.DashOffset = farray[farray.Length - 1] / pdfrs2.GraphicsState.linewidth;
                                // A two-entry pattern with a zero dash, such as [0 4], becomes [4
                                // 4].
                                if (farray2[0] == 0f && farray2.Length == 2)
                                {
                                    farray2[0] = farray2[1] * 1f;
                                }
                                pen.DashPattern = farray2;
                                // An odd-length pattern is repeated once, so [3] becomes [3 3] and
                                // dashes and gaps keep alternating.
                                if (farray2.Length % 2 == 1)
                                {
                                    float[] farray3 = new float[farray2.Length * 2];
                                    Array.Copy(farray2, 0, farray3, 0, farray2.Length);
                                    Array.Copy(farray2, 0, farray3, farray2.Length, farray2.Length);
                                    pen.DashPattern = farray3;
                                }
                            }

                            g.DrawPath(pen, pijk.strokepath);

                            g.ResetTransform();
                        }

                        pijk.Dispose();
                    }
                    g.ResetTransform();
                    g.Clip = r;
                }
            }

            // The tile is copied into a bitmap the size of the BBox, which crops anything drawn
            // beyond it.
            int cellWidth = PDFUtils.PDFCoordinateRound(BBox.Width);
            int cellHeight = PDFUtils.PDFCoordinateRound(BBox.Height);
            if ((long)cellWidth * (long)cellHeight > 536870912)
            {
                tileb.Dispose();
                throw new PDFException("Pattern cell size too large: " + cellWidth + "x" + cellHeight);
            }
            // The cell is created with alpha, so it starts transparent: where the tile draws
            // nothing, what lies under the pattern shows through.
            Bitmap cell = new Bitmap(cellWidth, cellHeight, PixelFormat.Format32bppArgb);
            try
            {
                cell.MakeTransparent();
                using (Graphics g2 = Graphics.FromImage(cell))
                {
                    PDFUtils.SetupGraphicsHighQuality(g2);
                    g2.DrawImage(tileb, 0f, 0f, tileb.Width, tileb.Height);
                }

                // The final bitmap is XStep by YStep. Drawing the cell at 0,0 without scaling
                // leaves any extra area transparent, so a 10-wide BBox with XStep 15 gives a
                // 5-pixel transparent gap between copies. Oversized steps fall back to the tile's
                // own size.
                int ResizeWidth = PDFUtils.PDFCoordinateRound(this.XStep);
                int ResizeHeight = PDFUtils.PDFCoordinateRound(this.YStep);
                if ((long)ResizeWidth * (long)ResizeHeight > 536870912)
                {
                    ResizeWidth = tileb.Width;
                    ResizeHeight = tileb.Height;
                }
                tileb.Dispose();
                Bitmap retbit = new Bitmap(ResizeWidth, ResizeHeight, PixelFormat.Format32bppArgb);
                using (Graphics g2 = Graphics.FromImage(retbit))
                {
                    g2.DrawImageUnscaled(cell, 0, 0);
                }
                return retbit;
            }
            finally
            {
                // The cell is disposed on every path, while retbit passes to the caller.
                cell.Dispose();
            }
        }

        /// <summary>
        /// The converter that supplies coordinate scales, page height, bounds, the scale factor and
        /// the embedded-form handler. Both constructors set it.
        /// </summary>
        PDFConverterBase ic;

    
   

        /// <summary>
        /// Parsed again on every read. /PatternType 1 gives Tile, and any other value gives Shader.
        /// </summary>
        public Patterntype PatternType
        {
            get { 
                if (PDFUtils.FloatParse(cso.Dictionary["/PatternType"])==1.0)
                {
                    return Patterntype.Tile;
                }
                return Patterntype.Shader;
            }
        }
        
        public int TilingType
        {
            get { 
                if(cso.Dictionary["/PaintType"]!=null)
                {
                    return (int)PDFUtils.FloatParse(cso.Dictionary["/TilingType"]);
                }
                return -1;
            }
        }

        /// <summary>
        /// Truncated to an integer, or -1 when /PaintType is absent. Tile compares it with 1.
        /// </summary>
        public int PaintType
        {
            get { 
                if(cso.Dictionary["/PaintType"]!=null)
                {
                    return (int)PDFUtils.FloatParse(cso.Dictionary["/PaintType"]);
                }
                return -1;
            }

        }
            
        /// <summary>
        /// Cached after the first successful read. Before that, and when /XStep is absent, it
        /// returns 0. Unlike YStep, its sign is kept.
        /// </summary>
        public double XStep
        {
            get {
                if ((!cachedXStepHasValue) && cso.Dictionary["/XStep"]!=null)
                {
                    cachedXStep = PDFUtils.FloatParse(cso.Dictionary["/XStep"]);
                    cachedXStepHasValue = true;
                }
                return cachedXStep;
            }
        }
            
        /// <summary>
        /// The absolute value is cached, so /YStep -20 gives 20.
        /// </summary>
        public double YStep
        {
            get
            {
                if ((!cachedYStepHasValue) && cso.Dictionary["/YStep"]!=null)
                {
                    cachedYStep = Math.Abs(PDFUtils.FloatParse(cso.Dictionary["/YStep"]));
                    cachedYStepHasValue = true;
                }
                return cachedYStep;
            }
        }

        private bool cachedXStepHasValue;
        private double cachedXStep;
        private bool cachedYStepHasValue;
        private double cachedYStep;


        /// <summary>
        /// Converts the [x0 y0 x1 y1] array into x, y, width and height. For example, [10 20 110
        /// 70] gives (10, 20, 100, 50). A reversed x range such as [110 0 10 50] gives width 100
        /// and x 10; a reversed y range is normalised the same way.
        /// </summary>
        public RectangleF BBox
        {
            // Without /BBox this returns an all-zero rectangle and keeps checking on later reads.
            get {
                if ((!cachedBBoxHasValue) && cso.Dictionary["/BBox"]!=null)
                {
                    string bboxs = cso.Dictionary["/BBox"];
                    bboxs = doc.getObjectAsStringFromString(bboxs);
                    double[] rarray = PDFUtils.PDFArrayToDoubleArray(bboxs);
                    rarray[2] = rarray[2] - rarray[0];
                    rarray[3] = rarray[3] - rarray[1];
                       
                    if (rarray[2] < 0)
                    {
                        rarray[2] = Math.Abs(rarray[2]);
                        rarray[0] = rarray[0] - rarray[2];
                    }
                    if (rarray[3] < 0)
                    {
                        rarray[3] = Math.Abs(rarray[3]);
                        rarray[1] = rarray[1] - rarray[3];
                    }

                    cachedBBox = new RectangleF((float)rarray[0], (float)rarray[1], (float)rarray[2], (float)rarray[3]);
                    cachedBBoxHasValue = true;
                }
                return cachedBBox;
            }
        }

        private bool cachedBBoxHasValue;
        private RectangleF cachedBBox;

        PDFMatrix cachedMatrix;
        
        /// <summary>
        /// The PDF array [a b c d e f] fills rows 0 and 1 with a, b and c, d, and row 2 with the
        /// translation e, f. The matrix is built only once, even when /Matrix is absent.
        /// </summary>
        public PDFMatrix Matrix
        {
            get
            {
                if (cachedMatrix == null)
                {
                    cachedMatrix = new PDFMatrix();
                    if (cso.Dictionary["/Matrix"] != null)
                    {
                        string bboxs = cso.Dictionary["/Matrix"];
                        bboxs = doc.getObjectAsStringFromString(bboxs);
                        double[] rarray = PDFUtils.PDFArrayToDoubleArray(bboxs);
                        cachedMatrix[0, 0] = rarray[0];
                        cachedMatrix[0, 1] = rarray[1];
                        cachedMatrix[1, 0] = rarray[2];
                        cachedMatrix[1, 1] = rarray[3];
                        cachedMatrix[2, 0] = rarray[4];
                        cachedMatrix[2, 1] = rarray[5];
                    }
                }
                return cachedMatrix.newCopy();
            }
        }

        PDFDictionary cachedResources;

        /// <summary>
        /// A value of exactly three tokens ending in R loads the referenced dictionary. Anything
        /// else is parsed as an inline dictionary. Tile does not use this property; it copies the
        /// raw /Resources text instead.
        /// </summary>
        public PDFDictionary Resources
        {
            get
            {
                if (cachedResources == null && cso.Dictionary["/Resources"] != null)
                {
                    string testr = cso.Dictionary["/Resources"];
                    while ((testr.IndexOf("  ") > -1))
                    {
                        testr = testr.Replace("  ", " ");
                    }
                    string[] spl = testr.Split(' ');
                    int id = 0;
                    if (spl.Length == 3 && spl[2] == "R" && PDFUtils.TryIntParseFast(spl[0], ref id))
                    {
                        cachedResources = doc.getDictionaryFromID(id);
                    }
                    else
                    {
                        cachedResources = new PDFDictionary(cso.Dictionary["/Resources"]);
                    }
                }
                return cachedResources;
            }
        }
    }


    
}
