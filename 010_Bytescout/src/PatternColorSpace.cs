/*
 * Turns a PDF pattern colour-space string into a GDI+ brush. The constructor finds the pattern
 * object, either by object number or as an inline dictionary, and LoadPattern decodes its stream
 * and resolves its shading dictionary. CreateBrush branches on PatternKind: a tiling pattern is
 * drawn into a bitmap by RenderTile and wrapped in a TextureBrush, and a shading pattern is handed
 * to PdfShading according to ShadingType. Most dictionary-backed properties parse their entry on
 * first read and cache it in a field, some with a flag. RenderTile can build brushes for patterns
 * nested inside a tile, and a thread-static set of tiles in progress stops a tile from drawing
 * itself again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

internal class PatternColorSpace
{
	#region V A R I A B L E S
	/// <summary>
	/// Upper bound, in pixels, for tile bitmap width, height and offsets. CreateBrush clamps
	/// BBox.Height with the same bound so the brush offset agrees with the tile RenderTile
	/// produced.
	/// </summary>
	private const int cniMaxImgSize = 3000;

    // Tiling patterns whose tiles are being drawn on this thread, by object number
    [ThreadStatic] private static HashSet<string> aenTilesInProgress;

    /// <summary>
    /// Filled by AnnotationFactory.hgi in LoadPattern only when the pattern has an /ExtGState
    /// entry.
    /// </summary>
    private GraphicsState2 aenApplyExtG = new GraphicsState2();

    /// <summary>
    /// Pattern object, either looked up by object number or an inline dictionary wrapped with -1,
    /// -1 in the constructor.
    /// </summary>
    private PdfDictionary3 aenPatCS = null;
    /// <summary>
    /// Stays null when the pattern has no /Shading entry; ShadingType then returns 0, so
    /// CreateBrush throws for a shading pattern without one.
    /// </summary>
    private PdfDictionary3 aenShading = null;
    private PdfDocument3 aenNow = null;
    /// <summary>
    /// Used by the type 2 shading branch of CreateBrush in place of the pattern matrix when that
    /// matrix equals a new Matrix3.
    /// </summary>
    private Matrix3 aenNowMat = null;

    /// <summary>
    /// The Req flags mark cached values as already parsed. ShadingType sets its flag only once
    /// /ShadingType is found, so a missing entry is looked up again on each read.
    /// </summary>
    private bool aenNReqShadeType = false;
    private int aenNShadeType = 0;
    /// <summary>
    /// Both colours stay black until aenGetShadeVals runs, and they stay black if the shading has
    /// no /Function.
    /// </summary>
    private Color aenNShaderSValue = Color.Black;
    private Color aenNShaderEValue = Color.Black;
    private bool aenNReqShadeVals = false;
    private bool aenNReqShadeInFnType2 = false;
    /// <summary>
    /// Holds the parsed /Coords array for Coords; null until the entry is found.
    /// </summary>
    private double[] aenNFnType2BetweenVals = null;
    private PdfFunction aenNFn = null;
    /// <summary>
    /// Supplies the scales and offsets used by CreateBrush, the pen width in RenderTile, and the
    /// callback RenderTile passes to hgg for PaintType 1.
    /// </summary>
    private TextLayout aenCrop = null;
    private PdfDictionary2 aenNResources = null;
    private bool aenNReqXStep = false;
    private double aenNXStep = 0;
    private bool aenNReqYStep = false;
    private double aenNYStep = 0;
    private bool aenNReqBBox = false;
    private RectangleF aenNBBox = new RectangleF();
    private Matrix3 aenNMatrix = null;
	#endregion

    #region C T O R S
    /// <summary>
    /// Any exception from parsing or loading, including one from LoadPattern, is rethrown as
    /// ContentParseException carrying the original string and the inner exception.
    /// </summary>
    public PatternColorSpace(string Pattern, PdfDocument3 AltPage, Matrix3 ObjMat, TextLayout contentToRenderRect)
    {
        string S = Pattern.Trim();
        // Replace consecutive spaces by one space
        for (; S.IndexOf("  ") > -1; S = S.Replace("  ", " ")) ;

        string[] p = S.Split(' ');
        int ObjNum = 0;
        aenCrop = contentToRenderRect;
        aenNowMat = ObjMat;
        aenNow = AltPage;
        try
        {
            // Pattern given as an indirect reference.
            if (p[p.Length - 1] == "R" && PdfValueParser.TryIntParseFast(p[p.Length - 3], ref ObjNum))
            {
                aenPatCS = AltPage.getObjectFromID(ObjNum);
                LoadPattern();
            }
            else  // Pattern given as an inline dictionary.
            {
                // Anything not ending in a reference is parsed whole as a dictionary string.
                PdfDictionary2 n = new PdfDictionary2(S);
                aenPatCS = new PdfDictionary3(-1, -1, n, null);
                LoadPattern();
            }
        }
        catch (Exception e) { throw new ContentParseException("Cannot create Pattern Colorspace, Invalid String: " + Pattern, e); }
    }

    /// <summary>
    /// Runs once from the constructor. It decodes the stream data in place, applies /ExtGState, and
    /// resolves /Shading. If there is no shading it returns early, leaving aenShading null and
    /// adding no alternate colour space.
    /// </summary>
    private void LoadPattern()
    {
        // The decoded bytes replace the raw ones on the object, so later readers of aoyy see
        // decoded data.
        if (aenPatCS.aoyy != null && aenPatCS.aoyy.Length != 0) aenPatCS.aoyy = StreamFilters.DecodeStream(aenPatCS, aenNow);

        if (aenPatCS.Dictionary["/ExtGState"] != null) AnnotationFactory.hgi(ref aenApplyExtG, ref aenNow, new PdfDictionary2(aenPatCS.Dictionary["/ExtGState"]));
        // A value starting with '<' is an inline dictionary; otherwise the first token is read as
        // an object number, e.g. "7 0 R" or "7\n0 R" gives 7.
        if (aenPatCS.Dictionary["/Shading"] != null && PdfValueParser.StartsWith(aenPatCS.Dictionary["/Shading"], '<')) aenShading = new PdfDictionary3(-1, -1, new PdfDictionary2(aenPatCS.Dictionary["/Shading"]), null);
        else if (aenPatCS.Dictionary["/Shading"] != null) aenShading = aenNow.getObjectFromID(PdfValueParser.IntParseFast(aenPatCS.Dictionary["/Shading"].Split(new char[] { ' ', '\n' })[0]));
        else return;

        // Get the Alternate and underlying Color Spaces
        if (aenShading == null) return;
        // Stores the result of aenNow.gcf under /MyAltColorSpace in the shading dictionary.
        aenShading.Dictionary.Add("/MyAltColorSpace", aenNow.gcf(ref aenShading));
    }
    #endregion

    #region P U B L I C _ P R O P E R    T I E S
    public int ShadingType
    {
        get
        {
            if (!aenNReqShadeType && aenShading != null)
            {
                if (aenShading.Dictionary["/ShadingType"] != null)
                {
                    // Parsed as a float and truncated, so "2" or "2.0" both give 2.
                    aenNShadeType = (int)PdfValueParser.FloatParse(aenShading.Dictionary["/ShadingType"]);
                    aenNReqShadeType = true;
                }
            }
            return aenNShadeType;
        } // END: get
    } // END: public int ShadingType
    #endregion

    #region P U B L I C _ F U N C T I O N S
    /// <summary>
    /// Builds a brush for a path fill. Tiling patterns get a tile texture, shading types 2 and 3 go
    /// through PdfShading, and types 1 and 6 get plain white. Any other value, including 0 when the
    /// shading is missing, throws.
    /// </summary>
    public Brush CreateBrush(Color fill, Color stroke)
    {
		if (PatternKind == PatternKind2.Tiling) {
            TextureBrush myBrush = new TextureBrush(RenderTile(fill, stroke), WrapMode.Tile);
            Matrix3 myMatrix = new Matrix3();
            myMatrix[0, 0] = aenCrop.HorizontalScale;
            myMatrix[1, 1] = aenCrop.ScaleY;
            // Replaces the pattern's vertical translation. Example: apih 792, Matrix.apeh 0,
            // BBox.Height 10 and Matrix.apej 1 give 792 - 0 - 10 * 1 = 782.
            double yOffs = aenCrop.apih - Matrix.apeh - Math.Min(BBox.Height, cniMaxImgSize) * Matrix.apej;
            // This writes a copy of the matrix. Matrix returns a copy, so the cached matrix
            // keeps its original offset for later reads on this instance.
            Matrix3 patMat = Matrix;
            patMat.apeh = yOffs;
            // Pattern matrix first, then the page scale, converted by hjn for the brush.
            myBrush.Transform = (patMat * myMatrix).hjn();
            return myBrush;
        }
        if (ShadingType == 1) return new SolidBrush(Color.White);
        if (ShadingType == 2)
        {
			if (aenShading != null) {
				PdfShading sColorRmp = new PdfShading(aenShading, ref aenNow);
				// When the pattern matrix compares equal to a new Matrix3, the object matrix given
				// to the constructor is used instead.
				Matrix3 m = (Matrix == new Matrix3() ? aenNowMat : Matrix);
				Brush myPatBrush = sColorRmp.CreateBrush(m, aenCrop.HorizontalScale, aenCrop.ScaleY, aenCrop.apih, aenCrop.OriginX, aenCrop.OriginY, stroke.A);
				return myPatBrush;
			}
            return new LinearGradientBrush(new PointF((float)(Coords[0] * aenCrop.HorizontalScale), (float)(Coords[1] * aenCrop.ScaleY)),
                new PointF((float)(Coords[2] * aenCrop.HorizontalScale), (float)(Coords[3] * aenCrop.ScaleY)), StartColor, EndColor);
        }
		if (ShadingType == 3) {
			if (aenShading != null) {
				PdfShading sColorRmp = new PdfShading(aenShading, ref aenNow);
				// Unlike type 2, type 3 always uses the pattern matrix. stroke.A is passed along
				// to PdfShading.CreateBrush.
				Brush myPatBrush = sColorRmp.CreateBrush(Matrix, aenCrop.HorizontalScale, aenCrop.ScaleY, aenCrop.apih, aenCrop.OriginX, aenCrop.OriginY, stroke.A);
				return myPatBrush;
			}
			throw new Exception("Unknown Pattern Type");
		}
		if (ShadingType == 6) return new SolidBrush(Color.White);
        throw new Exception("Unknown Pattern Type");
    } // END: public Brush CreateBrush(Color fill, Color stroke)

    public Color StartColor
    {
        get
        {
            // The first read of either colour computes both and sets both flags, so StartColor and
            // EndColor come from the same function evaluation.
            if (!aenNReqShadeInFnType2 && Function != null) aenGetShadeVals(Function);
            return aenNShaderSValue;
        }
    }

    public Color EndColor
    {
        get
        {
            if (!aenNReqShadeVals && Function != null) aenGetShadeVals(Function);
            return aenNShaderEValue;
        }
    }

    /// <summary>
    /// Evaluates the function at apdx[0] and apdx[1] and reads the first three ints of each result
    /// as red, green and blue at full alpha. The parameter shadows the field of the same name; both
    /// callers pass Function.
    /// </summary>
    private void aenGetShadeVals(PdfFunction aenNFn)
    {
        int[] RGB_1 = aenNFn.__n5c328662f5e153059e07f17f(aenNFn.apdx[0]);
        int[] RGB_2 = aenNFn.__n5c328662f5e153059e07f17f(aenNFn.apdx[1]);
        aenNShaderSValue = Color.FromArgb(255, RGB_1[0], RGB_1[1], RGB_1[2]);
        aenNShaderEValue = Color.FromArgb(255, RGB_2[0], RGB_2[1], RGB_2[2]);
        aenNReqShadeInFnType2 = true;
        aenNReqShadeVals = true;
    }

    public double[] Coords
    {
        get
        {
            // A null result is not cached, so a shading without /Coords is checked again on each
            // read.
            if (aenNFnType2BetweenVals == null)
            {
                if (aenShading != null && aenShading.Dictionary["/Coords"] != null)
                {
                    string val = aenShading.Dictionary["/Coords"];
                    val = aenNow.gdh(val);
                    aenNFnType2BetweenVals = PdfValueParser.gob(val);
                }
            }
            return aenNFnType2BetweenVals;
        } // END: get
    } // END: public double[] Coords
    #endregion

    #region P U B L I C _ P R O P E R T I E S
    /// <summary>
    /// Dereferences aenShading without a null check, so it needs a pattern that has a shading. A
    /// missing /Function returns null without caching, and a found one is built once.
    /// </summary>
    public PdfFunction Function
    {
        get
        {
            if (aenNFn == null) // Create the Function object based on whether its an indirect Ref or obj.
            {
                if (aenShading.Dictionary["/Function"] != null)
                {
                    int funk = 0;
                    // A reference builds the function from its object number; otherwise the inline
                    // value string is used.
                    if (PdfValueParser.isPDFObject(aenShading.Dictionary["/Function"], out funk)) aenNFn = new PdfFunction(funk, aenNow);
                    else aenNFn = new PdfFunction(aenShading.Dictionary["/Function"], aenNow);
                }
                else return null;
            }
            return aenNFn;
        }
    }
    #endregion

    #region P U B L I C _ F U N C T I O N S
    /// <summary>
    /// Returns null for shading patterns. It builds a form from the pattern's /Resources with the
    /// pattern object as its content, runs it through hgg to get drawable items, and draws each
    /// image or path into a bitmap of BBox size. That bitmap is then copied, shifted by the BBox
    /// origin, into the bitmap that is returned.
    /// </summary>
    public Image RenderTile(Color clr, Color clr2)
    {
		if (PatternKind == PatternKind2.Shading) return null;
        // Sets up the content-stream reader with the tile steps and the BBox left, right, bottom
        // and top edges.
        AnnotationFactory myCntntStrm = new AnnotationFactory("?", true, 0, XStep, YStep, YStep, BBox.X, (BBox.X + BBox.Width), BBox.Y, (BBox.Y + BBox.Height)
            , 1, 1, 0, false);

        /* Get pattern stream resource */
        PdfDictionary2 myFm = new PdfDictionary2("<</Resources " + aenPatCS.Dictionary["/Resources"] + ">>");
        // The content is given as a reference to the pattern object itself, using aoyw as its
        // number.
        myFm.Add("/Contents", "[" + aenPatCS.aoyw + " 0 obj]");
        
        /* Get pattern Stream */
        List<TextRun2> kvs = (PaintType != 1 ? myCntntStrm.hgg(ref myFm, ref aenNow, false, new Matrix3(), clr, clr2, false, null, null) :
            myCntntStrm.hgg(ref myFm, ref aenNow, false, new Matrix3(), null, null, false, new AnnotationFactory.AnnotationCallback(aenCrop.__ne5a562cc9e64373bd411eec8), null));

        /* Now make the Bitmap and clip to the crop rect causing pattern images to be the same as the pdf file shows */
        float aenPatOffX = (float)Math.Abs(BBox.Left + XStep), aenPatOffY = (float)Math.Abs(BBox.Top + YStep);
        // Example: BBox.Left 0 and XStep 20 give an offset of 20; both offsets are kept between
        // 0.5 and cniMaxImgSize.
        aenPatOffX = Math.Max(0.5f, Math.Min(aenPatOffX, cniMaxImgSize));
        aenPatOffY = Math.Max(0.5f, Math.Min(aenPatOffY, cniMaxImgSize));

        float aenPatWi = Math.Min(BBox.Width, cniMaxImgSize);
        float aenPatHi = Math.Min(BBox.Height, cniMaxImgSize);
        // The lower bound of 0.5 keeps a zero-width or zero-height BBox from producing a zero
        // size.
        aenPatWi = Math.Max(0.5f, Math.Min(aenPatWi, cniMaxImgSize));
        aenPatHi = Math.Max(0.5f, Math.Min(aenPatHi, cniMaxImgSize));

        /* Create clean patt to clear bmp */
        Bitmap CleanPattBmp = new Bitmap(PdfValueParser.PDFCoordinateRound(aenPatWi), PdfValueParser.PDFCoordinateRound(aenPatHi), PixelFormat.Format32bppArgb);
		// The Graphics is disposed here; CleanPattBmp itself is disposed only after it has been
		// copied into the returned bitmap.
		using (Graphics aenCleanPatG = Graphics.FromImage(CleanPattBmp)) {
			aenCleanPatG.Clear(Color.Transparent); // Clear to transparent
			PdfValueParser.gse(aenCleanPatG);

			for (int k = 0; k < kvs.Count; k++) {
				TextRun2 gR = kvs[k];
				// Each item's clip is saved and restored at the end of the loop, so a clip set
				// while drawing one item does not affect the next.
				Region oldClip = aenCleanPatG.Clip.Clone();

				// Image items have a positive apfi. When apfi is int.MaxValue the image object is
				// taken from hpu; otherwise it is looked up by number.
				if (gR.apfg && gR.apfi > 0) {
					Matrix3 gMtrx = gR.apfp.newCopy();
					// apek is treated as an angle in degrees, as the PI / 180 conversions below
					// show.
					double txx = 
                    gMtrx.apej,
                    tyy = 
                    gMtrx.apei,
                    sin = 
					gMtrx.apek, // rotation
                    angle;
                    // These defaults hold whenever apek falls outside the ranges handled below.
                    double x = 0, y = -1 * txx;

                    // These flags classify sign patterns of the matrix (mirrored on one axis, or
                    // rotated with negative terms). They pick the position correction below and
                    // the flips applied to the bitmap.
                    bool imgIsOblique = (gMtrx[0, 0] < 0 && (gMtrx[0, 1] == 0 && gMtrx[1, 0] == 0) && gMtrx[1, 1] > 0);
                    bool imgRot45 = (gMtrx[0, 0] > 0 && gMtrx[0, 1] < 0 && gMtrx[1, 0] < 0 && gMtrx[1, 1] < 0);                  
                    bool isOblique = (((gMtrx[1, 1] < 0 && gMtrx[1, 0] == 0 && gMtrx[0, 1] == 0 && gMtrx[0, 0] > 0)) || (gMtrx[0, 0] < 0 && gMtrx[0, 1] > 0 && gMtrx[1, 0] < 0 && gMtrx[1, 1] > 0)
                        || (imgRot45));

                    if (sin == 0) // scaled image, no rot
                    {
                        if (imgIsOblique) x -= tyy;
                        if (isOblique) y = 0;
                    }
                    else if (sin >= 0 && sin <= 90) y = -1 * txx * Math.Cos(angle = sin * Math.PI / 180.0); // Rot 0-90
                    else if (sin < 0 && sin >= -90) // Rot 0 -- -90
                    {
                        // Example: apek -30 gives x = -0.5 * txx and y = -0.866 * txx - 0.5 * tyy.
                        x = txx * Math.Sin(angle = sin * Math.PI / 180.0);
                        y = -1 * txx * Math.Cos(angle) + tyy * Math.Sin(angle);
                        if (gMtrx.apen)
                        {
                            x -= tyy * Math.Cos(angle);
                        }
                    }
                    else if (sin < -90 && sin >= -180) //Rot -90 -- -180
                    {
                        // The angle is folded into 0 to 90 degrees, e.g. -120 becomes 60.
                        double angle_3 = 180 + sin;
                        double angle_2 = angle_3 * Math.PI / 180.0;
                        
                        y = -1 * tyy * Math.Sin(angle_2);
                        x = -1 * tyy * Math.Cos(angle_2) - txx * Math.Sin(angle_2);
                        if (gMtrx.apen) x += tyy * Math.Cos(angle_2) + txx * Math.Sin(angle_2);
                        if (gMtrx.apeo) y += txx * Math.Cos(angle_2) - tyy * Math.Sin(angle_2);
                    }
                    else if (sin < -180 && sin >= -270) // Rot -180 -- -270
                    {
                        // Folded the same way, e.g. -200 becomes 70.
                        double angle_3 = 270 + sin;
                        double angle_2 = angle_3 * Math.PI / 180.0;
                        x = -1 * tyy * Math.Sin(angle_2);
                        y = 0;
                    }

                    // Subtracting from aenPatHi turns PDF's upward y into downward bitmap rows.
                    // Example: aenPatHi 50, translation 10 and y -5 give tty 35.
                    double tty = aenPatHi - gMtrx[2, 1] + y, ttx = gMtrx[2, 0] + x;
                    /* Draw The PDF Commands */
                    PdfDictionary3 imgObj = gR.apfi == int.MaxValue ? gR.hpu : aenNow.getObjectFromID(gR.apfi);
                    // A null bitmap skips the item. The finally block disposes a decoded bitmap
                    // even if drawing throws.
                    Bitmap clnBmp = ImageDecoder.jos(imgObj, aenNow);
                    if (clnBmp != null)
                    {
                        try
                        {
                            ImageDecoder.jot(imgObj.Dictionary, aenNow, ref clnBmp, gR);

                            // With no rotation, isOblique flips vertically and imgIsOblique flips
                            // horizontally; with a rotation the two flips swap.
                            if (isOblique && sin == 0 || (imgIsOblique && sin != 0)) clnBmp.RotateFlip(RotateFlipType.RotateNoneFlipY);
                            if (imgIsOblique && sin == 0 || (isOblique && sin != 0)) clnBmp.RotateFlip(RotateFlipType.RotateNoneFlipX);

                            /* Here we take our image and scale it and position it so it always displays 
                             * over the whole bitmap */
                            PointD[] points =
                                { new PointD(0, 0), new PointD(gR.apfp.apei, 0), new PointD(gR.apfp.apei, gR.apfp.apej), new PointD(0, gR.apfp.apej) };

                            // Each extent is raised to at least 1 so the drawn image never
                            // collapses to zero width or height.
                            if (points[1].X < 1) points[1].X = 1; // X val of upper right
                            if (points[2].X < 1) points[2].X = 1; // X val of lower right
                            if (points[2].Y < 1) points[2].Y = 1; // Y val of lower right
                            if (points[3].Y < 1) points[3].Y = 1; // Y val of lower left

                            // After rotation the corners are shifted by their smallest X and Y, so
                            // the rotated box starts at 0,0 before the translation is added.
                            if (sin != 0)
                            {
                                TransformMatrix myRot = new TransformMatrix();
                                myRot.Rotate(sin);
                                myRot.TransformPoints(points);

                                double adjustRotX = double.MaxValue, adjustRotY = double.MaxValue;
                                int im = 0;
                                for (; im < 4; im++)
                                {
                                    if (adjustRotX > points[im].X) adjustRotX = points[im].X;
                                    if (adjustRotY > points[im].Y) adjustRotY = points[im].Y;
                                }
                                int w = 0;
                                for (; w < 4; w++)
                                {
                                    points[w].X -= adjustRotX;
                                    points[w].Y -= adjustRotY;
                                }
                            }

                            int dd = 0;
                            for (; dd < 4; dd++)
                            {
                                points[dd].X += ttx;
                                points[dd].Y += tty;
                            }

                            /* Draw the new Image */
                            double imgRt = aenPatWi, imgBm = aenPatHi;
                            // Only corners 0, 1 and 3 are tested because they are the three points
                            // DrawImage takes (upper-left, upper-right, lower-left). The image is
                            // skipped when all three lie beyond the same edge of the tile.
                            if (!(((points[0].X < 0 && points[1].X < 0) && points[3].X < 0)
                                || (((points[0].X > imgRt && points[1].X > imgRt) && points[3].X > imgRt)
                                || ((points[0].Y < 0 && points[1].Y < 0) && points[3].Y < 0)
                                || (((points[0].Y > imgBm && points[1].Y > imgBm) && points[3].Y > imgBm)))))
                                 aenCleanPatG.DrawImage(clnBmp, new PointF[] { points[0].GetPointF(), points[1].GetPointF(), points[3].GetPointF() });
                        }
						finally {
							PdfValueParser.DisposeBitmap(ref clnBmp);
						}
                    }
                }
                else if (gR.apfg && gR.apfi < 0) // Its not an img, its a shape
                {
                    // Shape items have a negative apfi. SecondPath is used for filling and
                    // FirstPath for stroking.
                    PathPair objC = PathBuilder2.BuildPathPair(ref gR, 0, aenPatWi, 0, aenPatHi, 1, 1, aenPatHi, 0, 0);

					// FILL THE SHAPE, If a path
					if ((gR.apff & PdfValueParser.FontFlags.l3w) == PdfValueParser.FontFlags.l3w || (gR.apff & PdfValueParser.FontFlags.l3v) == PdfValueParser.FontFlags.l3v) {
						Brush brh;

						// Find out what paint to use
						if (PdfValueParser.StartsWith(gR.apfk.FillColorSpace, "/Pattern")) // Pattern Color Space, fill pattern.
                        {
                            // Parse the color space string to get the pattern
                            string myCS = gR.apfk.FillColorSpace;
                            // Keeps the text after the last slash, e.g. "/Pattern 12 0 R" becomes
                            // "Pattern 12 0 R", which the constructor resolves as object 12.
                            myCS = myCS.Substring(myCS.LastIndexOf("/", StringComparison.Ordinal) + 1);

                            // A thread-static field starts null on every thread, so the set is
                            // created on first use here.
                            if (aenTilesInProgress == null) aenTilesInProgress = new HashSet<string>();
                            string tileKey = aenPatCS.aoyw.ToString();
                            // entered is true only if this call added the key. The finally block
                            // therefore removes only its own entry, and an entry added by an outer
                            // call on the same thread stays in place.
                            bool entered = aenPatCS.aoyw >= 0 && aenTilesInProgress.Add(tileKey);
                            try
                            {
                                // Make the Color Space
                                PatternColorSpace myCSpace = new PatternColorSpace(myCS, aenNow, gR.apfp, aenCrop);
                                // A pattern whose tile is already being drawn is filled with the plain colour
                                if (myCSpace.aenPatCS.aoyw >= 0 && aenTilesInProgress.Contains(myCSpace.aenPatCS.aoyw.ToString()))
                                    brh = new SolidBrush(gR.apfk.StrokeColor);
                                else
                                    brh = myCSpace.CreateBrush(gR.apfk.StrokeColor, gR.apfk.FillColor);  // The inner pattern has to be made.
                            }
                            finally
                            {
                                if (entered) aenTilesInProgress.Remove(tileKey);
                            }
                        }
                        else // DeviceRGB, DeviceCMYK equivalent and ICC spaces
                        {
                            brh = new SolidBrush(gR.apfk.StrokeColor);
                        }

						// Fill the shape
						objC.SecondPath.FillMode = (gR.apff & PdfValueParser.FontFlags.l3w) == PdfValueParser.FontFlags.l3w ? FillMode.Alternate : FillMode.Winding;
                        aenCleanPatG.FillPath(brh, objC.SecondPath);
                        // Disposes whichever brush was made, including a texture brush from a
                        // nested pattern.
                        brh.Dispose();
                    }

                    // Width example: TextScale 1, aphu 2, apei 1 and apej 3 give 1 * 2 * (1 + 3) /
                    // 2 = 4.
                    if ((gR.apff & PdfValueParser.FontFlags.l3y) == PdfValueParser.FontFlags.l3y)
                    {
						// Make the Pen
						float iS = (float)(gR.apfk.TextScale * aenCrop.aphu * (gR.apfp.apei + gR.apfp.apej) / 2);
						// PaintType 1 uses the item's own colour; any other value uses the clr
						// passed into RenderTile.
						Pen mp = (PaintType == 1 ? new Pen(gR.apfk.FillColor, iS) : new Pen(clr, iS));

						// DashPhase values 0, 1 and 2 select flat, round and square caps; any
						// other value leaves the pen defaults.
						if (gR.apfk.DashPhase == 0) {
							mp.StartCap = mp.EndCap = LineCap.Flat;
							mp.DashCap = DashCap.Flat;
						}
						else if (gR.apfk.DashPhase == 1) {
							mp.StartCap = mp.EndCap = LineCap.Round;
							mp.DashCap = DashCap.Round;
						}
						else if (gR.apfk.DashPhase == 2) {
							mp.StartCap = mp.EndCap = LineCap.Square; mp.DashCap = DashCap.Flat;
						}

						// This runs after the cap block, so LineCap 2 also resets both end caps to
						// flat.
						if (gR.apfk.LineCap == 0) mp.LineJoin = LineJoin.Miter;
						else if (gR.apfk.LineCap == 1) mp.LineJoin = LineJoin.Round;
						else if (gR.apfk.LineCap == 2) {
							mp.LineJoin = LineJoin.Bevel;
							mp.EndCap = mp.StartCap = LineCap.Flat;
						}

						// The last array entry is the dash offset and the rest is the pattern, all
						// divided by TextScale. Example: {3, 2, 1} with TextScale 1 gives pattern
						// {3, 2} and offset 1.
						if (gR.apfk.DashArray != null && gR.apfk.DashArray.Length > 1) {
							mp.DashStyle = DashStyle.Custom;

							// Get the actual values
							float[] dashVals = gR.apfk.DashArray;
							float[] dashValsTemp = new float[dashVals.Length - 1];
							for (int m = 0; m < dashValsTemp.Length; m++) dashValsTemp[m] = dashVals[m] / gR.apfk.TextScale;
							//There's an offset for some reason in dashvalues sent back...
							mp.DashOffset = dashVals[dashVals.Length - 1] / gR.apfk.TextScale;
							// A pattern of {0, n} is changed to {n, n} because GDI+ does not
							// accept a zero dash length. The change is made before the array is
							// given to DashPattern.
							if (dashValsTemp[0] == 0 && dashValsTemp.Length == 2) dashValsTemp[0] = dashValsTemp[1] * 1;
							mp.DashPattern = dashValsTemp; // The dash pattern we need to use
							// An odd-length pattern is written twice so on and off lengths keep
							// alternating, e.g. {3, 2, 1} becomes {3, 2, 1, 3, 2, 1}.
							if (dashValsTemp.Length % 2 == 1) {
								float[] tmpArr = new float[dashValsTemp.Length * 2];

								Array.Copy(dashValsTemp, 0, tmpArr, 0, dashValsTemp.Length);
								Array.Copy(dashValsTemp, 0, tmpArr, dashValsTemp.Length, dashValsTemp.Length);
								mp.DashPattern = tmpArr;
							}
						}

						aenCleanPatG.DrawPath(mp, objC.FirstPath);
					}

                    // Path pairs are disposed per item whether or not anything was drawn.
                    objC.Dispose(); // no need for rect to stick around
                }
                aenCleanPatG.Clip = oldClip;
			}
		}

		// The output bitmap is sized by the clamped offsets rather than by BBox.
		Bitmap cleanBMP = new Bitmap(PdfValueParser.PDFCoordinateRound(aenPatOffX), PdfValueParser.PDFCoordinateRound(aenPatOffY), PixelFormat.Format32bppArgb);
        using (Graphics cleanG = Graphics.FromImage(cleanBMP)) // Get the actual size of image back
        {
            cleanG.Clear(Color.Transparent); // Clear to transparent
            PdfValueParser.gse(cleanG);
            // With BBox.Left -5 the tile is drawn starting at x 5.
            cleanG.TranslateTransform(-BBox.Left, -BBox.Top);
			cleanG.DrawImage(CleanPattBmp, 0f, 0f, CleanPattBmp.Width, CleanPattBmp.Height);
		}
		CleanPattBmp.Dispose();
		return cleanBMP;
    }

    #endregion

    #region P U B L I C     P A T T E R N      P R O P E R T I E S
    public enum PatternKind2 { Shading = 0, Tiling = 1 }
    public PatternKind2 PatternKind
    {
        // Only /PatternType 1 is tiling; every other value is treated as shading.
        get { return PdfValueParser.FloatParse(aenPatCS.Dictionary["/PatternType"]) == 1 ? PatternKind2.Tiling : PatternKind2.Shading; }
    }

    /// <summary>Read-only property returns the pattern's tiling type. 
    /// If the pattern dictionary holds no paint type this return argument is -1 </summary>
    public int TilingType
    {
        get { return (aenPatCS.Dictionary["/PaintType"] != null) ? (int)PdfValueParser.FloatParse(aenPatCS.Dictionary["/TilingType"]) : -1; }
    }

    /// <summary>Read-only property returns a number specifying how to paint the pattern's cell.
    /// 1 is colored, 2 is stencil. If the value is not found in the pattern dictionary this return argument is -1 </summary>
    public int PaintType
    {
        get { return (aenPatCS.Dictionary["/PaintType"] != null) ? (int)PdfValueParser.FloatParse(aenPatCS.Dictionary["/PaintType"]) : -1; }
    }

    /// <summary>Read-only property returns the amount, in base space horizontal distance, the meaning of which 
    /// depends on the value of PatternType. </summary>
    public double XStep
    {
        // The flag is set even when /XStep is missing, so a missing step is cached as 0. The sign
        // is kept.
        get {
            if (!aenNReqXStep)
            {
                if (aenPatCS.Dictionary["/XStep"] != null) aenNXStep = PdfValueParser.FloatParse(aenPatCS.Dictionary["/XStep"]);
                aenNReqXStep = true;
            }
            return aenNXStep;
        }
    }


    /// <summary>Read-only property returns the amount, in base space vertical distance, the meaning of which 
    /// depends on the value of PatternType. </summary>
    public double YStep
    {
        get
        {
            if (!aenNReqYStep)
            {
                // Stored as an absolute value, e.g. -20 becomes 20; a missing entry caches 0.
                if (aenPatCS.Dictionary["/YStep"] != null) aenNYStep = Math.Abs(PdfValueParser.FloatParse(aenPatCS.Dictionary["/YStep"]));
                aenNReqYStep = true;
            }
            return aenNYStep;
        }
    }

    /// <summary>Read-only property returns the bounding box of the pattern
    /// </summary>
    public RectangleF BBox
    {
        get
        {
            if (!aenNReqBBox)
            {
                if (aenPatCS.Dictionary["/BBox"] != null)
                {
                    string val = aenPatCS.Dictionary["/BBox"];
                    val = aenNow.gdh(val);

                    double[] BBoxVals = PdfValueParser.gob(val);

                    // Turns [x1 y1 x2 y2] into x, y, width, height. Example: [10 0 4 8] gives
                    // width -6, which becomes 6 with x 4, so the result is (4, 0, 6, 8). Only the
                    // width is normalized; a negative height stays negative.
                    BBoxVals[2] -= BBoxVals[0]; BBoxVals[3] -= BBoxVals[1]; // They're actually a vectors, but w/e... 
                    if (BBoxVals[2] < 0)
                    {
                        BBoxVals[2] = Math.Abs(BBoxVals[2]);
                        BBoxVals[0] -= BBoxVals[2];
                    }

                    aenNBBox = new RectangleF((float)BBoxVals[0], (float)BBoxVals[1], (float)BBoxVals[2], (float)BBoxVals[3]);
                    // The flag is set only when /BBox exists, so a missing box returns an empty
                    // rectangle and is looked up again on each read.
                    aenNReqBBox = true;
                }
            }
            return aenNBBox;
        }
    }

    /// <summary>Read-only property returns a copy of the pattern's transformation matrix (a total 6 double array) 
    /// which is used to map the pattern coordinate space into the base coordinate space. </summary>
    public Matrix3 Matrix
    {
        get
        {
            if (aenNMatrix == null)
            {
                aenNMatrix = new Matrix3();
                if (aenPatCS.Dictionary["/Matrix"] != null)
                {
                    string val = aenPatCS.Dictionary["/Matrix"];
                    val = aenNow.gdh(val);
                    double[] holdMat = PdfValueParser.gob(val);
                    // The six numbers a b c d e f fill the first two columns of the three rows. A
                    // missing /Matrix leaves the new Matrix3 as it is.
                    aenNMatrix[0, 0] = holdMat[0]; aenNMatrix[0, 1] = holdMat[1];
                    aenNMatrix[1, 0] = holdMat[2]; aenNMatrix[1, 1] = holdMat[3];
                    aenNMatrix[2, 0] = holdMat[4]; aenNMatrix[2, 1] = holdMat[5];
                }
            }
            // Every read returns a fresh copy, so callers such as CreateBrush can change it
            // without touching the cache.
            return aenNMatrix.newCopy();
        }
    }

    public PdfDictionary2 Resources
    {
        get
        {
            if (aenNResources == null)
            {
                if (aenPatCS.Dictionary["/Resources"] != null)
                {
                    string tmp = aenPatCS.Dictionary["/Resources"];
                    while (tmp.IndexOf("  ") > -1) tmp = tmp.Replace("  ", " ");
                    string[] request = tmp.Split(' ');
                    int objnum = 0;
                    // Only a value of exactly three tokens ending in R is read as a reference;
                    // anything else is parsed as an inline dictionary. A missing /Resources
                    // returns null and is looked up again on each read.
                    bool isRef = (request.Length == 3 && request[2] == "R") && PdfValueParser.TryIntParseFast(request[0], ref objnum);
                    if (isRef) aenNResources = aenNow.getDictionaryFromID(objnum);
                    else aenNResources = new PdfDictionary2(aenPatCS.Dictionary["/Resources"]);
                }
            }
            return aenNResources;
        }
    }
    #endregion
}
