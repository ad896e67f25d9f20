/*
 * Reads a PDF shading dictionary and turns it into a GDI+ brush. The constructor sets the
 * antialias flag and, from the resolved colour space, picks a Separation or DeviceN converter.
 * Coords, Extend, Functions and Type parse their dictionary entries when first read. CreateBrush
 * gets the two end colours through GetColorsForGradient and applies the alpha. It then builds a
 * linear brush for axial shadings or a path-gradient brush for radial ones, mapping coordinates
 * through the given matrix, offset, vertical flip and scale. The axial case also fills the public
 * Brush and ShadingPath fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class PdfShading
{
    /// <summary>
    /// The constructor may add a /MyAltColorSpace entry to this dictionary.
    /// </summary>
    PdfDictionary3 ShadingDictionary = default(PdfDictionary3);
    PdfDocument3 Kernel = null;
    /// <summary>
    /// Unspecified means the /ShadingType entry has not been read yet.
    /// </summary>
    ShadingKind ShadingType = default(ShadingKind);
    List<PdfFunction> FunctionList;
    bool AntiAliasFlag = false;
    bool[] ExtendValues = null;
    double[] CoordValues = null;
    SeparationColorSpace Separation;
    /// <summary>
    /// At most one of Separation and DeviceN is set; Separation is checked first.
    /// </summary>
    ColorSpaceConverter DeviceN = null;

    #region Properties

    public double[] Coords
    {
        get
        {
            if ((CoordValues == null))
            {
                // The raw entry is passed through Kernel.gdh and parsed by gob; the result is
                // cached, so later edits to the dictionary are not seen.
                string CoordsText = ShadingDictionary.Dictionary["/Coords"];
                CoordsText = Kernel.gdh(CoordsText);
                CoordValues = PdfValueParser.gob(CoordsText);
            }
            return CoordValues;
        }
    }

    public bool[] Extend
    {
        get
        {
            if ((ExtendValues == null))
            {
                // With no /Extend entry both flags stay false.
                ExtendValues = new bool[] {false, false};
                if ((ShadingDictionary.Dictionary["/Extend"] != null))
                {
                    string str = ShadingDictionary.Dictionary["/Extend"];
                    // Drops the first and last characters (the brackets) and collapses runs of
                    // spaces; "[true  False]" becomes "true false", which gives {true, false}.
                    str = str.Substring(1, (str.Length - 2)).Trim().ToLower();
                    for (; str.IndexOf("  ") > -1; str = str.Replace("  ", " ")){}
                    if (PdfValueParser.StartsWith(str, "true"))
                        ExtendValues[0] = true;
                    // Expects two tokens: with no space, IndexOf returns -1 and Substring throws.
                    str = str.Substring(str.IndexOf(" ")).Trim();
                    if (PdfValueParser.StartsWith(str, "true"))
                        ExtendValues[1] = true;
                }
            }
            return ExtendValues;
        }
    }

    public bool AntiAlias
    {
        get
        {
            return AntiAliasFlag;
        }
    }

    public List<PdfFunction> Functions
    {
        get
        {
            if ((FunctionList == null))
                FunctionList = new List<PdfFunction>();
            // The cache test is Count == 0, so an /Function entry that yields no functions is
            // parsed again on every read.
            if ((FunctionList.Count == 0))
            {
                if ((ShadingDictionary.Dictionary["/Function"] != null))
                {
                    string str = ShadingDictionary.Dictionary["/Function"];
                    str = str.Trim();
                    object[] arr = null;
                    if ((str[0] == '[' && str[str.Length - 1] == ']'))
                    {
                        arr = PdfValueParser.grx(str);
                    }
                    else
                    {
                        int Funcion = 0;

                        // A value that isPDFObject accepts becomes an object number; any other
                        // value is kept as an inline string.
                        if (PdfValueParser.isPDFObject(str, out Funcion))
                            arr = new object[] { Funcion };
                        else
                            arr = new object[] { str };
                    }
                    foreach (object item in arr)
                    {
                        if (item is int)
                        {
                            FunctionList.Add(new PdfFunction((int)item, Kernel));
                        }
                        else
                        {
                            FunctionList.Add(new PdfFunction((string)item, Kernel));
                        }
                    }
                }
                else
                {
                    // Returns null when /Function is absent; the next read creates a new empty
                    // list and checks again.
                    FunctionList = null;
                }
            }
            return FunctionList;
        }
    }

    public ShadingKind Type
    {
        get
        {
            // A stored value of 0 maps back to Unspecified, so the entry is parsed on every read.
            if ((ShadingType == ShadingKind.Unspecified))
            {
                ShadingType = (ShadingKind)PdfValueParser.IntParseFast(ShadingDictionary.Dictionary["/ShadingType"]);
            }
            return ShadingType;
        }
    }


    #endregion

    #region Construtor

    public PdfShading(int objectNumber, ref PdfDocument3 document) : this(document.getObjectFromID(objectNumber), ref document)
    {
    }

    public PdfShading(PdfDictionary3 dictionary, ref PdfDocument3 document)
    {
        ShadingDictionary = null;
        Kernel = null;
        ShadingType = ShadingKind.Unspecified;
        FunctionList = null;
        AntiAliasFlag = false;
        ExtendValues = null;
        CoordValues = null;
        Brush = null;
        ShadingPath = null;

        Kernel = document;
        ShadingDictionary = dictionary;

        // AntiAlias is true when the entry begins with "true", ignoring case.
        if (((ShadingDictionary.Dictionary["/AntiAlias"] != null) && PdfValueParser.StartsWith(ShadingDictionary.Dictionary["/AntiAlias"].ToLower(), "true")))
            AntiAliasFlag = true;

        // Resolves the colour space once with gcf and stores it in the dictionary, so another
        // PdfShading built on the same dictionary reuses it; nothing is stored when /ColorSpace is
        // missing.
        if (ShadingDictionary.Dictionary["/MyAltColorSpace"] == null && ShadingDictionary.Dictionary["/ColorSpace"] != null)
            ShadingDictionary.Dictionary.Add("/MyAltColorSpace", document.gcf(ref ShadingDictionary));
        if (PdfValueParser.StartsWith(ShadingDictionary.Dictionary["/MyAltColorSpace"], "/Separation"))
        {
            Separation = new SeparationColorSpace(ShadingDictionary.Dictionary["/MyAltColorSpace"], document);
        }
        else
        {
            if (PdfValueParser.StartsWith(ShadingDictionary.Dictionary["/MyAltColorSpace"], "/DeviceN"))
            {
                DeviceN = new ColorSpaceConverter(ShadingDictionary.Dictionary["/MyAltColorSpace"], document);
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// ByGSAlpha becomes the alpha of both colours and must lie in 0–255, or Color.FromArgb throws.
    /// With no functions, the start is white and the end black.
    /// </summary>
    public Brush CreateBrush(Matrix3 CTMMatrix, double ScaleX, double ScaleY, double Height, double Tx, double Ty, int ByGSAlpha)
    {
        Color endColor = Color.Black;
        Color startColor = Color.White;
        if ((Functions != null))
            GetColorsForGradient(Functions, out startColor, out endColor);

        int ByteOpacity = ByGSAlpha;

        endColor = Color.FromArgb(ByteOpacity, endColor.R, endColor.G, endColor.B);
        startColor = Color.FromArgb(ByteOpacity, startColor.R, startColor.G, startColor.B);

        switch (Type)
        {
            case ShadingKind.FunctionBased:
                // Function-based shadings produce no brush.
                return null;

            case ShadingKind.Axial:
                // Axial Coords are x0 y0 x1 y1, the start and end of the axis.
                PointD[] Axial = new PointD[] { new PointD(Coords[0], Coords[1]), new PointD(Coords[2], Coords[3]) };
                // The angle comes from the axis direction, shifted by PI, converted by gol and
                // then reduced by the matrix's apel.
                double Angle = PdfValueParser.gol(Math.Atan2(Axial[1].Y - Axial[0].Y, Axial[1].X - Axial[0].X) - Math.PI);
                Angle = Angle - CTMMatrix.apel;
                for (int i = 0; i < Axial.Length; i++)
                {
                    Axial[i] = CTMMatrix.hka(Axial[i]);
                    // Uses the same mapping as the path builder: matrix first, then offset,
                    // vertical flip against Height, and scale.
                    Axial[i] = new PointD((Axial[i].X - Tx) * ScaleX, (Height - (Axial[i].Y - Ty)) * ScaleY);
                }

                // Rounding to two decimals means that near-identical end points count as equal and
                // return null instead of a brush with no direction.
                PointF StartPoint = new PointF((float)Math.Round(Axial[0].X, 2), (float)Math.Round(Axial[0].Y, 2));
                PointF EndPoint = new PointF((float)Math.Round(Axial[1].X, 2), (float)Math.Round(Axial[1].Y, 2));

                if ((StartPoint.X == EndPoint.X && StartPoint.Y == EndPoint.Y))
                    return null;

                // LGB, a smooth start-to-end gradient, is the returned brush.
                LinearGradientBrush LGB = new LinearGradientBrush(StartPoint, EndPoint, startColor, endColor);

                // Builds a four-sided band: each side starts 9600 units from the axis start, along
                // directions from gok and goj of the adjusted angle, and is shifted by the axis
                // vector so it runs parallel to the axis.
                Angle += 90;
                PointD topStart = new PointD(Axial[0].X * 1, Axial[0].Y * 1);
                topStart.X -= (9600 * PdfValueParser.gok(Angle));
                topStart.Y -= (9600 * PdfValueParser.goj(Angle));
                PointD Endx = new PointD(topStart.X * 1, topStart.Y * 1);
                Endx.X += (Axial[1].X - Axial[0].X);
                Endx.Y += (Axial[1].Y - Axial[0].Y);

                Angle -= 90;
                Angle *= -1;
                PointD bottomStart = new PointD(Axial[0].X * 1, Axial[0].Y * 1);
                bottomStart.X += (9600 * PdfValueParser.goj(Angle));
                bottomStart.Y += (9600 * PdfValueParser.gok(Angle));
                PointD bottomEnd = new PointD(bottomStart.X * 1, bottomStart.Y * 1);
                bottomEnd.X += (Axial[1].X - Axial[0].X);
                bottomEnd.Y += (Axial[1].Y - Axial[0].Y);

                ShadingPath = new GraphicsPath();
                ShadingPath.AddLine(topStart.GetPointF(), Endx.GetPointF());
                ShadingPath.AddLine(Endx.GetPointF(), bottomEnd.GetPointF());
                ShadingPath.AddLine(bottomEnd.GetPointF(), bottomStart.GetPointF());
                ShadingPath.AddLine(bottomStart.GetPointF(), topStart.GetPointF());
                ShadingPath.CloseFigure();

                Blend b = new Blend();
                // Factor 0 until just below 0.5 and 1 just above gives a hard step from the start
                // colour to the end colour at the middle of blendBrush, with no gradual blend.
                float[] positions = new float[] { 0, (float)(0.5 - 0.0000001), (float)(0.5 + 0.0000001), 1 };
                float[] factors = new float[] { 0, 0, 1, 1 };

                b.Factors = factors;
                b.Positions = positions;

                Angle *= -1;
                Angle += 90;
                // Moves the axis ends 9600 units outward along the angle before blendBrush is
                // built, so its step falls between the moved ends.
                Axial[0].X -= (9600 * PdfValueParser.goj(Angle));
                Axial[0].Y += (9600 * PdfValueParser.gok(Angle));
                Angle -= 90;
                Angle *= -1;
                Axial[1].X += (9600 * PdfValueParser.gok(Angle));
                Axial[1].Y -= (9600 * PdfValueParser.goj(Angle));

                float Margen = 0.016f;

                // Keeps the x distance from falling below the margin: with X0=50 and X1=50.01, X1
                // becomes 50.026; with equal x values, X1 moves down to X0 − 0.016.
                if ((Math.Abs(Axial[0].X - Axial[1].X) < Margen))
                    Axial[1].X += ((Axial[1].X > Axial[0].X) ? Margen : -Margen);

                LinearGradientBrush blendBrush = new LinearGradientBrush(Axial[0].GetPointF(), Axial[1].GetPointF(), startColor, endColor);
                blendBrush.Blend = b;
                // The caller gets LGB while blendBrush stays in Brush; Brush and ShadingPath are
                // assigned only in this case and keep their earlier values otherwise.
                Brush = blendBrush;

                return LGB;

            case ShadingKind.Radial:
                // Radial Coords are x0 y0 r0 x1 y1 r1; when both radii are zero, no brush is
                // built.
                if ((Coords[2] == 0) && (Coords[5] == 0))
                    return null;

                double Scale = 0;

                PointD[] MyPoint;

                // When the start circle is larger, its bounding square is used and the colours are
                // swapped so the centre shows the end colour; centre (50,50) and r0=10 give
                // corners (40,40) and (60,60).
                if ((Coords[2] > Coords[5]))
                {
                    MyPoint = new PointD[] { new PointD(Coords[0] - Coords[2], Coords[1] - Coords[2]), new PointD(Coords[0] + Coords[2], Coords[1] + Coords[2]) };
                    Color swap = startColor;
                    startColor = endColor;
                    endColor = swap;
                }
                else
                {
                    MyPoint = new PointD[] { new PointD(Coords[3] - Coords[5], Coords[4] - Coords[5]), new PointD(Coords[3] + Coords[5], Coords[4] + Coords[5]) };
                    // A non-zero start radius gives a focus scale of r0/r1: r0=5 and r1=20 give
                    // 0.25.
                    if ((Coords[2] > 0))
                        Scale = Coords[2] / Coords[5];
                }

                for (int i = 0; i < MyPoint.Length; i++)
                {
                    MyPoint[i] = CTMMatrix.hka(MyPoint[i]);
                    MyPoint[i] = new PointD((MyPoint[i].X - Tx) * ScaleX, (Height - (MyPoint[i].Y - Ty)) * ScaleY);
                }

                float Margen1 = 0.015f;

                // Same margin rule on both axes, so the ellipse never has a near-zero width or
                // height.
                if ((Math.Abs(MyPoint[0].X - MyPoint[1].X) < Margen1))
                    MyPoint[1].X += ((MyPoint[1].X > MyPoint[0].X) ? Margen1 : -Margen1);
                if ((Math.Abs(MyPoint[0].Y - MyPoint[1].Y) < Margen1))
                    MyPoint[1].Y += ((MyPoint[1].Y > MyPoint[0].Y) ? Margen1 : -Margen1);

                GraphicsPath A = new GraphicsPath();
                A.AddEllipse(new RectangleF((float)MyPoint[0].X, (float)MyPoint[0].Y, (float)(MyPoint[1].X - MyPoint[0].X), (float)(MyPoint[1].Y - MyPoint[0].Y)));
                PathGradientBrush B = new PathGradientBrush(A);
                // The centre is the midpoint of the mapped corners.
                B.CenterPoint = new PointF((float)(MyPoint[0].X + ((MyPoint[1].X - MyPoint[0].X) / 2)), (float)(MyPoint[0].Y + ((MyPoint[1].Y - MyPoint[0].Y) / 2)));
                B.CenterColor = startColor;
                B.SurroundColors = new Color[] { endColor };
                bool hasFocus = (Scale > 0);

                if (hasFocus)
                    B.FocusScales = new PointF((float)Scale, (float)Scale);
                return B;
            default:
                // Any other shading type falls back to a solid black brush.
                return Brushes.Black;
        }
    }

    /// <summary>
    /// Starts from white and black and overwrites them only after computing component arrays for
    /// both ends from apdx[0] and apdx[1].
    /// </summary>
    void GetColorsForGradient(List<PdfFunction> Fun, out Color _Inicio, out Color _Fin)
    {
        _Inicio = Color.White;
        _Fin = Color.Black;

        int[] Inicio = null;
        int[] Fin = null;

        if ((Fun.Count == 1))
        {
            PdfFunction MyFunction = Fun[0];
            if ((Separation != null))
            {
                // With a Separation space, each end colour comes from the first component of hhu's
                // result.
                double[] iniciox = MyFunction.hhu(MyFunction.apdx[0]);
                double[] Finx = MyFunction.hhu(MyFunction.apdx[1]);

                Inicio = Separation.GetColor(iniciox[0]);
                Fin = Separation.GetColor(Finx[0]);
            }
            else
            {
                if ((DeviceN != null))
                {
                    //Convertimos los valores de decimal en un array de doubles
                    double[] iniciox = MyFunction.hhu(MyFunction.apdx[0]);
                    double[] Finx = MyFunction.hhu(MyFunction.apdx[1]);

                    // DeviceN gives bytes from jor, which are widened to ints.
                    Inicio = Array.ConvertAll(DeviceN.jor(iniciox), new Converter<byte, int>(Convert.ToInt32));
                    Fin = Array.ConvertAll(DeviceN.jor(Finx), new Converter<byte, int>(Convert.ToInt32));
                }
                else
                {
                    if ((MyFunction.apdx.Length == 2))
                    {
                        Inicio = MyFunction.GetColor(MyFunction.apdx[0]);
                        Fin = MyFunction.GetColor(MyFunction.apdx[1]);
                    }
                    else
                    {
                        //Comprobamos si por error solo existe un array multiple de dos, en vez de dos array multiples de x
                        double[] Inicio1 = new double[(MyFunction.apdx.Length / 2)];
                        double[] Fin1 = new double[(MyFunction.apdx.Length / 2)];
                        for (int i = 0; i < ((MyFunction.apdx.Length / 2)); i++)
                        {
                            Inicio1[i] = MyFunction.apdx[(2 * i)];
                            Fin1[i] = MyFunction.apdx[((2 * i) + 1)];
                        }

                        Inicio = MyFunction.GetColor(Inicio1);
                        Fin = MyFunction.GetColor(Fin1);
                    }
                }
            }
        }
        else
        {
            if ((Separation != null))
            {
                double[] iniciox = new double[Fun.Count];
                double[] Finx = new double[Fun.Count];

                for (int i = 0; i < Fun.Count; i++)
                {
                    // Each function contributes one component, but only the first function's value
                    // is used for the Separation colour.
                    iniciox[i] = Fun[i].hhu(Fun[i].apdx[0])[0];
                    Finx[i] = Fun[i].hhu(Fun[i].apdx[1])[0];
                }

                Inicio = Separation.GetColor(iniciox[0]);
                Fin = Separation.GetColor(Finx[0]);
            }
            else
            {
                if ((DeviceN != null))
                {
                    //Convertimos los valores de decimal en un array de doubles
                    double[] iniciox = new double[Fun.Count];
                    double[] Finx = new double[Fun.Count];

                    for (int i = 0; i < Fun.Count; i++)
                    {
                        iniciox[i] = Fun[i].hhu(Fun[i].apdx[0])[0];
                        Finx[i] = Fun[i].hhu(Fun[i].apdx[1])[0];
                    }

                    Inicio = Array.ConvertAll(DeviceN.jor(iniciox), new Converter<byte, int>(Convert.ToInt32));
                    Fin = Array.ConvertAll(DeviceN.jor(Finx), new Converter<byte, int>(Convert.ToInt32));
                }
                else
                {
                    Inicio = new int[Fun.Count];
                    Fin = new int[Fun.Count];

                    for (int i = 0; i < Fun.Count; i++)
                    {
                        // Without a converter, each function's first GetColor entry becomes one
                        // channel of the colour.
                        Inicio[i] = Fun[i].GetColor(Fun[i].apdx[0])[0];
                        Fin[i] = Fun[i].GetColor(Fun[i].apdx[1])[0];
                    }
                }
            }
        }

        // Four-entry results go through Kernel.aoxi.jjo, and the first three bytes it returns
        // become red, green and blue.
        if (Inicio.Length == 4 && Fin.Length == 4)
        {
            byte[] cmykInicio = Kernel.aoxi.jjo((byte)Inicio[0], (byte)Inicio[1], (byte)Inicio[2], (byte)Inicio[3]);
            _Inicio = Color.FromArgb(255, cmykInicio[0], cmykInicio[1], cmykInicio[2]);

            byte[] cmykFin = Kernel.aoxi.jjo((byte)Fin[0], (byte)Fin[1], (byte)Fin[2], (byte)Fin[3]);
            _Fin = Color.FromArgb(255, cmykFin[0], cmykFin[1], cmykFin[2]);
            return;
        }

        // Otherwise the first three entries are used directly, so each array needs at least three
        // values, each in 0–255.
        _Inicio = Color.FromArgb(255, Inicio[0], Inicio[1], Inicio[2]);
        _Fin = Color.FromArgb(255, Fin[0], Fin[1], Fin[2]);
    }

    #endregion

    #region Other

    internal enum ShadingKind
    {
        Unspecified = 0,
        FunctionBased = 1,
        Axial = 2,
        Radial = 3,
        FreeFormMesh = 4,
        LatticeMesh = 5,
        CoonsPatch = 6,
        TensorPatch = 7
    }
    public Brush Brush;
    private const double MiconstmDwithManualCorrection = 9600;
    public GraphicsPath ShadingPath;

    #endregion
}
