/*
 * Turns a PDF pattern colour space into a GDI+ brush. A constructor resolves the pattern object,
 * decodes its stream data, applies any /ExtGState to graphicsState, and locates the shading
 * dictionary, whether inline or referenced. Most properties read a pattern or shading key on first
 * use and cache the result. CreateBrush picks a shading brush by ShadingType. For tiling patterns
 * it renders one tile through RenderTile and DrawTile and wraps it in a tiled TextureBrush. The
 * per-thread tilesInProgress set lets DrawTile give a nested pattern that is already being drawn a
 * solid fill instead of recursing into it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

internal class PatternColorSpace
{
  private GraphicsState2 graphicsState;
  private PdfObject patternObject;
  private PdfObject shadingObject;
  /// <summary>
  /// Set only once /ShadingType is found; when the key is missing, shadingType stays 0 and
  /// CreateBrush throws "Unknown Pattern Type" for a non-tiling pattern.
  /// </summary>
  private bool shadingTypeLoaded;
  private int shadingType;
  private Color color1;
  private Color color2;
  private bool color2Loaded;
  private bool color1Loaded;
  private double[] coords;
  private PdfFunction function;
  private FormFieldWidgets widgets;
  private PdfDictionary resources;
  private bool xStepLoaded;
  private double xStep;
  private bool yStepLoaded;
  private double yStep;
  private bool bboxLoaded;
  private RectangleF bbox;
  private Matrix2 patternMatrix;
  /// <summary>
  /// The literal 3000f in CreateBrush and DrawTile is the same cap, limiting tile and cell bitmaps
  /// to 3000 pixels per side.
  /// </summary>
  private const int MaxTileSize = 3000;
  private PdfDocument2 document;
  private Matrix2 transform;
  private int patternObjectNumber;
  /// <summary>
  /// Each thread gets its own set, and it holds pattern object numbers whose tiles are being drawn.
  /// RenderTile creates it lazily because a ThreadStatic field starts as null on every thread.
  /// </summary>
  [ThreadStatic]
  private static HashSet<int> tilesInProgress;

  public PatternColorSpace(string pattern, PdfDocument2 document, Matrix2 transform, FormFieldWidgets widgets)
  {
    xStepLoaded = false;
    yStepLoaded = false;
    bboxLoaded = false;
    bbox = new RectangleF();
    // Runs of spaces are collapsed first so that Split yields one token per word; for example, "12
    // 0 R" becomes ["12", "0", "R"].
    string trim = pattern.Trim();
    while (trim.IndexOf("  ") > -1)
      trim = trim.Replace("  ", " ");
    string[] parts = trim.Split(' ', StringSplitOptions.None);
    int objectNumber = 0;
    // Only the last three tokens are read, so text before an "N G R" reference is ignored. The
    // reference is accepted only when the last token is "R" and PdfUtil.fxf accepts the
    // third-from-last token as objectNumber.
    if (!(parts[parts.Length - 1] == "R") || !PdfUtil.fxf(parts[parts.Length - 3], ref objectNumber))
      throw new FeatureDisabledException("Cannot create Pattern Colorspace, Invalid String: " + pattern);
    this.widgets = widgets;
    this.transform = transform;
    this.document = document;
    graphicsState = new GraphicsState2();
    shadingObject = (PdfObject) null;
    color1 = Color.Black;
    color2 = Color.Black;
    color2Loaded = false;
    color1Loaded = false;
    coords = (double[]) null;
    shadingTypeLoaded = false;
    shadingType = 0;
    // LoadPattern runs last because it reads document and writes shadingObject, which the lines
    // above set or reset.
    LoadPattern(objectNumber);
  }

  private void LoadPattern(int objectNumber)
  {
    PdfObject pdfObject = document.GetObject(objectNumber);
    patternObject = pdfObject;
    patternObjectNumber = objectNumber;
    // A non-empty alez buffer on the pattern object is replaced with the output of
    // StreamFilters.ApplyFilters before anything reads it.
    if (patternObject.alez != null && patternObject.alez.Length != 0)
      patternObject.alez = StreamFilters.ApplyFilters(patternObject, document);
    if (patternObject.aley["/ExtGState"] != (string) null)
      AppearanceBuilder.gpw(ref graphicsState, ref document, new PdfDictionary(patternObject.aley["/ExtGState"]));
    // When PdfUtil.fyw accepts the /Shading value with '<', the shading is built from the inline
    // dictionary text as a PdfObject numbered -1 with no stream. Otherwise the text before the
    // first space or newline is taken as an object number and loaded from the document.
    if (patternObject.aley["/Shading"] != (string) null && PdfUtil.fyw(patternObject.aley["/Shading"], '<'))
      shadingObject = new PdfObject(-1L, -1, new PdfDictionary(patternObject.aley["/Shading"]), (byte[]) null);
    else if (patternObject.aley["/Shading"] != (string) null)
      shadingObject = document.GetObject(PdfUtil.fxd(patternObject.aley["/Shading"].Split(new char[2]
      {
        ' ',
        '\n'
      })[0]));
    PdfObject shading = shadingObject;
    if (shading == null)
      return;
    // GetColorSpaceName receives shadingObject by ref, and its result is stored under
    // /MyAltColorSpace in the shading dictionary for later readers.
    shading.aley.Add((object) "/MyAltColorSpace", (object) document.GetColorSpaceName(ref shadingObject));
  }

  public int ShadingType
  {
    get
    {
      if (shadingTypeLoaded)
        return shadingType;
      if (shadingObject != null && shadingObject.aley["/ShadingType"] != (string) null)
      {
        shadingType = (int) PdfUtil.fyh(shadingObject.aley["/ShadingType"]);
        shadingTypeLoaded = true;
      }
      return shadingType;
    }
  }

  /// <summary>
  /// Shading types 1 and 6 get a plain white brush. Types 2 and 3 use a Shading brush, which for
  /// type 2 is given the caller's transform and for type 3 the pattern Matrix. Both are given
  /// widget scale and offsets and the stroke colour's alpha. Other shading types throw.
  /// </summary>
  public Brush CreateBrush(Color fillColor, Color strokeColor)
  {
    if (this.PatternType != PatternKind.Tiling)
    {
      if (this.ShadingType == 1)
        return (Brush) new SolidBrush(Color.White);
      if (this.ShadingType == 2)
      {
        if (this.shadingObject != null)
        {
          Brush brush = new Shading(this.shadingObject, ref this.document).CreateBrush(this.transform, this.widgets.ScaleX, this.widgets.ScaleY, this.widgets.alod, this.widgets.OffsetX, this.widgets.OffsetY, strokeColor.A);
          return brush;
        }
        LinearGradientBrush linearGradientBrush = new LinearGradientBrush(new PointF((float) (this.Coords[0] * this.widgets.ScaleX), (float) (this.Coords[1] * this.widgets.ScaleY)), new PointF((float) (this.Coords[2] * this.widgets.ScaleX), (float) (this.Coords[3] * this.widgets.ScaleY)), this.Color1, this.Color2);
        return (Brush) linearGradientBrush;
      }
      if (this.ShadingType == 3)
      {
        if (this.shadingObject != null)
        {
          Brush brush = new Shading(this.shadingObject, ref this.document).CreateBrush(this.Matrix, this.widgets.ScaleX, this.widgets.ScaleY, this.widgets.alod, this.widgets.OffsetX, this.widgets.OffsetY, strokeColor.A);
          return brush;
        }
        throw new Exception("Unknown Pattern Type");
      }
      if (this.ShadingType == 6)
        return (Brush) new SolidBrush(Color.White);
      throw new Exception("Unknown Pattern Type");
    }
    else
    {
      // This is the tiling branch, so RenderTile returns a bitmap here; WrapMode.Tile repeats it
      // across the filled area.
      TextureBrush textureBrush = new TextureBrush(RenderTile(fillColor, strokeColor), WrapMode.Tile);
      Matrix2 scale = new Matrix2();
      scale[0, 0] = widgets.ScaleX;
      scale[1, 1] = widgets.ScaleY;
      // The vertical offset is measured from widgets.alod. For example, alod 800, Matrix.alki 10,
      // capped BBox height 20 and Matrix.alkk 1 give 800 - 10 - 20 = 770.
      double offsetY = widgets.alod - Matrix.alki - (double) Math.Min(BBox.Height, 3000f) * Matrix.alkk;
      // This writes a copy of the pattern matrix, so later reads of Matrix on this instance still
      // return the original value.
      Matrix2 tileMatrix = Matrix;
      tileMatrix.alki = offsetY;
      // The pattern matrix is applied before the widget scale, and the product goes to the brush
      // through gtb().
      textureBrush.Transform = (tileMatrix * scale).gtb();
      return (Brush) textureBrush;
    }
  }

  public Color Color1
  {
    get
    {
      // Without a Function, color1 stays black and is not marked loaded, so Function is checked
      // again on the next read.
      if (this.color1Loaded)
        return this.color1;
      if (this.Function != null)
        this.LoadFunctionColors(this.Function);
      return this.color1;
    }
  }

  public Color Color2
  {
    get
    {
      if (this.color2Loaded)
        return this.color2;
      if (this.Function != null)
        this.LoadFunctionColors(this.Function);
      return this.color2;
    }
  }

  /// <summary>
  /// The function is evaluated at both ends of its Domain, and the first three outputs become
  /// opaque RGB values. One call fills both colours and both loaded flags. Color.FromArgb throws if
  /// an output lies outside 0 to 255.
  /// </summary>
  private void LoadFunctionColors(PdfFunction pdfFunction)
  {
    int[] startValues = pdfFunction.Evaluate(pdfFunction.Domain[0]);
    int[] endValues = pdfFunction.Evaluate(pdfFunction.Domain[1]);
    this.color1 = Color.FromArgb(byte.MaxValue, startValues[0], startValues[1], startValues[2]);
    this.color2 = Color.FromArgb(byte.MaxValue, endValues[0], endValues[1], endValues[2]);
    this.color1Loaded = true;
    this.color2Loaded = true;
  }

  public double[] Coords
  {
    get
    {
      // Only a non-null result is cached; when /Coords is absent the lookup repeats on every read
      // and returns null.
      if (this.coords != null)
        return this.coords;
      if (this.shadingObject != null && this.shadingObject.aley["/Coords"] != (string) null)
      {
        string str = this.shadingObject.aley["/Coords"];
        // ResolveReference lets /Coords be either an inline array or a reference to one.
        this.coords = PdfUtil.fxn(this.document.ResolveReference(str));
      }
      return this.coords;
    }
  }

  public PdfFunction Function
  {
    get
    {
      if (this.function == null)
      {
        if (this.shadingObject != null && this.shadingObject.aley["/Function"] != (string) null)
        {
          int result = 0;
          // If PdfUtil.fwx accepts the /Function value as an integer, the function is built from
          // that number; otherwise it is built from the raw value text.
          if (PdfUtil.fwx(this.shadingObject.aley["/Function"], out result))
            this.function = new PdfFunction(result, this.document);
          else
            this.function = new PdfFunction(this.shadingObject.aley["/Function"], this.document);
        }
        else
          this.function = (PdfFunction) null;
      }
      return this.function;
    }
  }

  /// <summary>
  /// Takes the pattern object number directly, so no reference string is parsed. The renderer is
  /// stored in the FormFieldWidgets field, which the compiler only allows if AnnotationRenderer
  /// converts to that type.
  /// </summary>
  public PatternColorSpace(int objectNumber, PdfDocument2 document, Matrix2 transform, AnnotationRenderer renderer, Color color)
  {
    widgets = renderer;
    this.transform = transform;
    this.document = document;
    graphicsState = new GraphicsState2();
    shadingObject = (PdfObject) null;
    color1 = Color.Black;
    color2 = Color.Black;
    color2Loaded = false;
    color1Loaded = false;
    coords = (double[]) null;
    shadingTypeLoaded = false;
    shadingType = 0;
    LoadPattern(objectNumber);
  }

  public Image RenderTile(Color fillColor, Color strokeColor)
  {
    // Shading patterns have no tile, so callers get null rather than an image.
    if (PatternType == PatternKind.Shading)
      return (Image) null;
    if (tilesInProgress == null)
      tilesInProgress = new HashSet<int>();
    // Add returns false when this pattern is already in progress on the thread; then added stays
    // false, and only the outer call that inserted the number removes it in the finally block.
    bool added = tilesInProgress.Add(patternObjectNumber);
    try
    {
      return DrawTile(fillColor, strokeColor);
    }
    finally
    {
      if (added)
        tilesInProgress.Remove(patternObjectNumber);
    }
  }

  private Image DrawTile(Color fillColor, Color strokeColor)
  {
    // The builder receives the pattern's steps and BBox edges, and its content is drawn into a
    // cell with a fresh Matrix2.
    AppearanceBuilder builder = new AppearanceBuilder("?", true, 0, this.XStep, this.YStep, this.YStep, this.BBox.X, this.BBox.X + this.BBox.Width, this.BBox.Y, this.BBox.Y + this.BBox.Height, 1.0, 1.0, 0.0, false);
    // A synthetic dictionary pairs the pattern's /Resources with a /Contents array that names the
    // pattern object's own number.
    PdfDictionary dictionary = new PdfDictionary("<</Resources " + this.patternObject.aley["/Resources"] + ">>");
    dictionary.Add((object) "/Contents", (object) ("[" + this.patternObject.alex.ToString() + " 0 obj]"));
    // PaintType 1 (coloured, per the PDF standard) draws the content's own colours through the
    // widgets group callback. Any other value, including -1 when /PaintType is missing, passes the
    // caller's fill and stroke colours.
    List<ContentItem> items = this.PaintType != 1 ? builder.gpu(ref dictionary, ref this.document, false, new Matrix2(), (object) fillColor, (object) strokeColor, false, (AppearanceBuilder.GroupCallback) null, (string) null) : builder.gpu(ref dictionary, ref this.document, false, new Matrix2(), (object) null, (object) null, false, new AppearanceBuilder.GroupCallback(this.widgets.__n7fa057a15d0b388fa82a71dc), (string) null);
    // The tile spans the pattern step from the BBox origin. For example, Left 0 and XStep 25 give
    // a 25-pixel tile width, capped at 3000.
    float tileWidth = Math.Min(3000f, (float) Math.Abs((double) this.BBox.Left + this.XStep));
    float tileHeight = Math.Min(3000f, (float) Math.Abs((double) this.BBox.Top + this.YStep));
    float bboxWidth = Math.Min(3000f, this.BBox.Width);
    float bboxHeight = Math.Min(3000f, this.BBox.Height);
    // The cell is the BBox size. It holds the drawn content, and it is later placed inside a tile
    // that may be larger and leave a transparent gap.
    float cellWidth = Math.Min(bboxWidth, 3000f);
    float cellHeight = Math.Min(bboxHeight, 3000f);
    Bitmap cell = new Bitmap(PdfUtil.fyd(cellWidth), PdfUtil.fyd(cellHeight), PixelFormat.Format32bppArgb);
    using (Graphics graphics = Graphics.FromImage((Image) cell))
    {
      graphics.Clear(Color.Transparent);
      PdfUtil.gbq(graphics);
      Region clip = (Region) null;
      int index = 0;
      while (index < items.Count)
      {
        // The clip is saved before each item and restored after it, so clipping changed while one
        // item is drawn does not affect the next.
        clip = graphics.Clip.Clone();
        ContentItem item = items[index];
        // An item with allh set and a positive allj is an image. allj is its object number, and
        // int.MaxValue means the image object is carried inline in gzi.
        if (item.allh && item.allj > 0)
        {
          Matrix2 itemMatrix = item.allq.gtp();
          double height = itemMatrix.alkk;
          double width = itemMatrix.alkj;
          int angle = itemMatrix.alkl;
          double radians = (double) angle * Math.PI / 180.0;
          double offsetX = 0.0;
          // PDF places an image's origin at its lower-left corner while GDI+ uses the top-left, so
          // by default the top edge moves up by the image height.
          double offsetY = -1.0 * height;
          // mirroredX catches only a pure horizontal flip: a negative [0,0] and positive [1,1]
          // with no shear terms.
          bool mirroredX = itemMatrix[0, 0] < 0.0 && itemMatrix[0, 1] == 0.0 && itemMatrix[1, 0] == 0.0 && itemMatrix[1, 1] > 0.0;
          // mirroredY accepts three sign patterns: a pure vertical flip, and two rotated flips
          // with all four terms non-zero.
          bool mirroredY = itemMatrix[1, 1] < 0.0 && itemMatrix[1, 0] == 0.0 && itemMatrix[0, 1] == 0.0 && itemMatrix[0, 0] > 0.0 || itemMatrix[0, 0] < 0.0 && itemMatrix[0, 1] > 0.0 && itemMatrix[1, 0] < 0.0 && itemMatrix[1, 1] > 0.0 || itemMatrix[0, 0] > 0.0 && itemMatrix[0, 1] < 0.0 && itemMatrix[1, 0] < 0.0 && itemMatrix[1, 1] < 0.0;
          if (angle == 0)
          {
            if (mirroredX)
              offsetX -= width;
            if (mirroredY)
              offsetY = 0.0;
          }
          else if (angle >= 0 && angle <= 90)
            offsetY = -1.0 * height * Math.Cos(radians);
          else if (angle < 0 && angle >= -90)
          {
            offsetX = height * Math.Sin(radians);
            offsetY = -1.0 * height * Math.Cos(radians) + width * Math.Sin(radians);
            if (itemMatrix.alko)
              offsetX -= width * Math.Cos(radians);
          }
          else if (angle < -90 && angle >= -180)
          {
            // Angles from -90 to -180 are reduced by adding 180; for example, -135 becomes 45
            // before the sine and cosine are taken.
            double reducedAngle = 180.0 + (double) angle;
            double reducedRadians = reducedAngle * Math.PI / 180.0;
            offsetY = -1.0 * width * Math.Sin(reducedRadians);
            offsetX = -1.0 * width * Math.Cos(reducedRadians) - height * Math.Sin(reducedRadians);
            if (itemMatrix.alko)
              offsetX += width * Math.Cos(reducedRadians) + height * Math.Sin(reducedRadians);
            if (itemMatrix.alkp)
              offsetY += height * Math.Cos(reducedRadians) - width * Math.Sin(reducedRadians);
          }
          else if (angle < -180 && angle >= -270)
          {
            double reducedAngle = 270.0 + (double) angle;
            double reducedRadians = reducedAngle * Math.PI / 180.0;
            offsetX = -1.0 * width * Math.Sin(reducedRadians);
            offsetY = 0.0;
          }
          // The y coordinate is flipped against the cell height. For example, cellHeight 100,
          // translation y 20 and height 30 at angle 0 give top = 100 - 20 - 30 = 50.
          double top = cellHeight - itemMatrix[2, 1] + offsetY;
          double left = itemMatrix[2, 0] + offsetX;
          PdfObject imageObject = item.allj == int.MaxValue ? item.gzi : this.document.GetObject(item.allj);
          Bitmap bitmap = ImageLoader.iwr(imageObject, this.document);
          if (bitmap != null)
          {
            try
            {
              ImageLoader.iws(imageObject.aley, this.document, ref bitmap, item);
              // At angle 0 each flag flips its own axis, but at other angles the axes swap, so
              // mirroredX flips vertically and mirroredY flips horizontally.
              if (mirroredY && angle == 0 || mirroredX && angle != 0)
                ((Image) bitmap).RotateFlip(RotateFlipType.RotateNoneFlipY);
              if (mirroredX && angle == 0 || mirroredY && angle != 0)
                ((Image) bitmap).RotateFlip(RotateFlipType.RotateNoneFlipX);
              PdfPoint[] corners = new PdfPoint[4]
              {
                new PdfPoint(0.0, 0.0),
                new PdfPoint(item.allq.alkj, 0.0),
                new PdfPoint(item.allq.alkj, item.allq.alkk),
                new PdfPoint(0.0, item.allq.alkk)
              };
              // Corner extents are raised to at least 1, so an image scaled below one unit still
              // covers a pixel.
              if (corners[1].allx < 1.0)
                corners[1].allx = 1.0;
              if (corners[2].allx < 1.0)
                corners[2].allx = 1.0;
              if (corners[2].ally < 1.0)
                corners[2].ally = 1.0;
              if (corners[3].ally < 1.0)
                corners[3].ally = 1.0;
              // The corners are rotated about the origin and then shifted, so the smallest x and y
              // become 0 before the box is moved to left and top.
              if (angle != 0)
              {
                AffineTransform rotation = new AffineTransform();
                rotation.hfu(angle);
                rotation.hga(corners);
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                for (int corner = 0; corner < 4; ++corner)
                {
                  if (minX > corners[corner].allx)
                    minX = corners[corner].allx;
                  if (minY > corners[corner].ally)
                    minY = corners[corner].ally;
                }
                for (int corner = 0; corner < 4; ++corner)
                {
                  corners[corner].allx -= minX;
                  corners[corner].ally -= minY;
                }
              }
              for (int corner = 0; corner < 4; ++corner)
              {
                corners[corner].allx = corners[corner].allx + left;
                corners[corner].ally = corners[corner].ally + top;
              }
              double x = (double) cellWidth;
              double y = (double) cellHeight;
              // Drawing is skipped when corners 0, 1 and 3 all lie beyond the same edge of the
              // cell. These are the three points DrawImage uses, as upper-left, upper-right and
              // lower-left of a parallelogram.
              bool outside = corners[0].allx < 0.0 && corners[1].allx < 0.0 && corners[3].allx < 0.0
                || corners[0].allx > x && corners[1].allx > x && corners[3].allx > x
                || corners[0].ally < 0.0 && corners[1].ally < 0.0 && corners[3].ally < 0.0
                || corners[0].ally > y && corners[1].ally > y && corners[3].ally > y;
              if (!outside)
                graphics.DrawImage((Image) bitmap, new PointF[3]
                {
                  corners[0].hgk(),
                  corners[1].hgk(),
                  corners[3].hgk()
                });
            }
            finally
            {
              // PdfUtil.fws runs in finally, so it is reached even when the transform or drawing
              // throws.
              PdfUtil.fws(ref bitmap);
            }
          }
        }
        else if (item.allh && item.allj < 0)
        {
          PathPair paths = PathBuilder.BuildPath(ref item, 0.0, (double) cellWidth, 0.0, (double) cellHeight, 1.0, 1.0, (double) cellHeight, 0, 0.0);
          // Either fill flag triggers a fill. hyu selects the even-odd (Alternate) rule, and
          // otherwise nonzero Winding is used.
          if ((item.allg & PdfUtil.DrawFlags.hyu) == PdfUtil.DrawFlags.hyu || (item.allg & PdfUtil.DrawFlags.hyq) == PdfUtil.DrawFlags.hyq)
          {
            Brush brush;
            if (PdfUtil.fyu(item.alll.alkd, "/Pattern"))
            {
              string str = item.alll.alkd;
              // The constructor reads only the last three tokens, so the text after the last '/'
              // only needs to end with an "N G R" reference.
              string patternName = str.Substring(str.LastIndexOf("/", StringComparison.Ordinal) + 1);
              PatternColorSpace nestedPattern = new PatternColorSpace(patternName, this.document, item.allq, this.widgets);
              // A nested tiling pattern whose object number is in tilesInProgress on this thread
              // is filled with the item's solid colour instead, which stops a pattern from drawing
              // itself without end.
              if (nestedPattern.PatternType == PatternKind.Tiling && tilesInProgress != null && tilesInProgress.Contains(nestedPattern.patternObjectNumber))
              {
                brush = (Brush) new SolidBrush(item.alll.grz);
              }
              else
              {
                Color nestedFill = item.alll.grz;
                Color nestedStroke = item.alll.gsa;
                brush = nestedPattern.CreateBrush(nestedFill, nestedStroke);
              }
            }
            else
              brush = (Brush) new SolidBrush(item.alll.grz);
            paths.StrokePath.FillMode = (item.allg & PdfUtil.DrawFlags.hyu) == PdfUtil.DrawFlags.hyu ? FillMode.Alternate : FillMode.Winding;
            graphics.FillPath(brush, paths.StrokePath);
            // Each fill gets its own brush, which is disposed right after use; this includes a
            // TextureBrush from a nested pattern.
            brush.Dispose();
          }
          if ((item.allg & (PdfUtil.DrawFlags) 2) == (PdfUtil.DrawFlags) 2)
          {
            // Line width is scaled by the widgets factor and the mean of the item's two scale
            // values. For example, width 2, alns 1, alkj 1.5 and alkk 0.5 give 2 * 1 * 2 / 2 = 2.
            double penWidth = item.alll.gsf * this.widgets.alns * (item.allq.alkj + item.allq.alkk) / 2.0;
            // Coloured patterns stroke with the item's own stroke colour, and other paint types
            // take the caller's fillColor.
            Pen pen = this.PaintType != 1 ? new Pen(fillColor, (float) penWidth) : new Pen(item.alll.gsa, (float) penWidth);
            // Cap codes follow PDF: 0 butt, 1 round, 2 projecting square. Other values keep the
            // Pen defaults.
            switch (item.alll.gsd)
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
            switch (item.alll.gse)
            {
              case 0:
                pen.LineJoin = LineJoin.Miter;
                break;
              case 1:
                pen.LineJoin = LineJoin.Round;
                break;
              // A bevel join also resets both caps to flat and overrides the cap chosen above.
              case 2:
                pen.LineJoin = LineJoin.Bevel;
                pen.EndCap = LineCap.Flat;
                pen.StartCap = LineCap.Flat;
                break;
            }
            // The last array element is the dash phase and the rest are lengths, so at least two
            // elements are needed. GDI+ dash units are multiples of pen width, hence the division;
            // for example, [6, 3, 0] with width 3 gives dashes [2, 1] and offset 0.
            if (item.alll.gsc != null && item.alll.gsc.Length > 1)
            {
              pen.DashStyle = DashStyle.Custom;
              float[] gsc = item.alll.gsc;
              float[] dashes = new float[gsc.Length - 1];
              for (int dash = 0; dash < dashes.Length; ++dash)
                dashes[dash] = gsc[dash] / item.alll.gsf;
              pen.DashOffset = (float) ((double) gsc[gsc.Length - 1] / (double) item.alll.gsf);
              // A zero first dash in a pair is replaced before the array is assigned to the pen.
              if ((double) dashes[0] == 0.0 && dashes.Length == 2)
                dashes[0] = dashes[1] * 1f;
              pen.DashPattern = dashes;
              // An odd-length pattern is repeated once so that on and off segments keep
              // alternating; for example, [3, 1, 2] becomes [3, 1, 2, 3, 1, 2].
              if (dashes.Length % 2 == 1)
              {
                float[] doubledDashes = new float[dashes.Length * 2];
                Array.Copy((Array) dashes, 0, (Array) doubledDashes, 0, dashes.Length);
                Array.Copy((Array) dashes, 0, (Array) doubledDashes, dashes.Length, dashes.Length);
                pen.DashPattern = doubledDashes;
              }
            }
            graphics.DrawPath(pen, paths.FillPath);
          }
          paths.Dispose();
        }
        graphics.Clip = clip;
        ++index;
      }
    }
    // The cell is drawn into a tile-sized bitmap, offset by the negative BBox origin. Any space
    // beyond the cell stays transparent. For example, a 10-wide BBox at 0 with XStep 15 leaves a
    // 5-pixel gap in each repeat.
    Bitmap tile = new Bitmap(PdfUtil.fyd(tileWidth), PdfUtil.fyd(tileHeight), PixelFormat.Format32bppArgb);
    using (Graphics tileGraphics = Graphics.FromImage((Image) tile))
    {
      tileGraphics.Clear(Color.Transparent);
      PdfUtil.gbq(tileGraphics);
      tileGraphics.TranslateTransform(-this.BBox.Left, -this.BBox.Top);
      tileGraphics.DrawImage((Image) cell, 0.0f, 0.0f, (float) ((Image) cell).Width, (float) ((Image) cell).Height);
    }
    ((Image) cell).Dispose();
    return (Image) tile;
  }

  public PatternKind PatternType
  {
    get
    {
      // Only a /PatternType of 1 means tiling; any other value is treated as a shading pattern.
      if (PdfUtil.fyh(this.patternObject.aley["/PatternType"]) == 1.0)
        return PatternKind.Tiling;
      return PatternKind.Shading;
    }
  }

  public int TilingType
  {
    get
    {
      if (this.patternObject.aley["/PaintType"] != (string) null)
        return (int) PdfUtil.fyh(this.patternObject.aley["/TilingType"]);
      return -1;
    }
  }

  public int PaintType
  {
    get
    {
      if (this.patternObject.aley["/PaintType"] != (string) null)
        return (int) PdfUtil.fyh(this.patternObject.aley["/PaintType"]);
      return -1;
    }
  }

  public double XStep
  {
    get
    {
      // XStep is cached only when the key exists; without it, the value stays 0. Unlike YStep its
      // sign is kept, and DrawTile takes the absolute value of Left plus XStep.
      if (this.xStepLoaded)
        return this.xStep;
      if (this.patternObject.aley["/XStep"] != (string) null)
      {
        this.xStep = PdfUtil.fyh(this.patternObject.aley["/XStep"]);
        this.xStepLoaded = true;
      }
      return this.xStep;
    }
  }

  public double YStep
  {
    get
    {
      if (this.yStepLoaded)
        return this.yStep;
      if (this.patternObject.aley["/YStep"] != (string) null)
      {
        // The absolute value is stored, so a negative /YStep still gives a positive tile height.
        this.yStep = Math.Abs(PdfUtil.fyh(this.patternObject.aley["/YStep"]));
        this.yStepLoaded = true;
      }
      return this.yStep;
    }
  }

  /// <summary>
  /// Converts PDF [x1 y1 x2 y2] into origin plus size. A reversed x range is normalised: [10, 0, 4,
  /// 8] gives width 6 and x 4. A negative height is kept as it is. Fewer than four numbers return
  /// an empty rectangle that is not cached.
  /// </summary>
  public RectangleF BBox
  {
    get
    {
      if (this.bboxLoaded)
        return this.bbox;
      if (this.patternObject.aley["/BBox"] != (string) null)
      {
        string str = this.patternObject.aley["/BBox"];
        double[] numArray = PdfUtil.fxn(this.document.ResolveReference(str));
        if (numArray == null || numArray.Length < 4)
          return this.bbox;
        numArray[2] -= numArray[0];
        numArray[3] -= numArray[1];
        if (numArray[2] < 0.0)
        {
          numArray[2] = Math.Abs(numArray[2]);
          numArray[0] -= numArray[2];
        }
        this.bbox = new RectangleF((float) numArray[0], (float) numArray[1], (float) numArray[2], (float) numArray[3]);
        this.bboxLoaded = true;
      }
      return this.bbox;
    }
  }

  public Matrix2 Matrix
  {
    get
    {
      // The matrix is built once. Six or more numbers a b c d e f fill the rows [0,0], [0,1],
      // [1,0], [1,1], [2,0] and [2,1]. Otherwise the freshly constructed Matrix2 is cached.
      if (this.patternMatrix == (Matrix2) null)
      {
        this.patternMatrix = new Matrix2();
        if (this.patternObject.aley["/Matrix"] != (string) null)
        {
          string str = this.patternObject.aley["/Matrix"];
          double[] numArray = PdfUtil.fxn(this.document.ResolveReference(str));
          if (numArray != null && numArray.Length >= 6)
          {
            this.patternMatrix[0, 0] = numArray[0];
            this.patternMatrix[0, 1] = numArray[1];
            this.patternMatrix[1, 0] = numArray[2];
            this.patternMatrix[1, 1] = numArray[3];
            this.patternMatrix[2, 0] = numArray[4];
            this.patternMatrix[2, 1] = numArray[5];
          }
        }
      }
      // Callers receive patternMatrix.gtp() rather than the cached field.
      return this.patternMatrix.gtp();
    }
  }

  public PdfDictionary Resources
  {
    get
    {
      if (this.resources != null)
        return this.resources;
      if (this.patternObject.aley["/Resources"] != (string) null)
      {
        string value = this.patternObject.aley["/Resources"];
        while (value.IndexOf("  ") > -1)
          value = value.Replace("  ", " ");
        string[] parts = value.Split(' ', StringSplitOptions.None);
        int objectNumber = 0;
        // Exactly three tokens ending in "R" are treated as a reference and loaded with
        // GetDictionary; anything else is parsed as an inline dictionary. The value is not
        // trimmed, so leading or trailing spaces make the split yield extra tokens.
        this.resources = parts.Length != 3 || !(parts[2] == "R") || !PdfUtil.fxf(parts[0], ref objectNumber) ? new PdfDictionary(this.patternObject.aley["/Resources"]) : this.document.GetDictionary(objectNumber);
      }
      return this.resources;
    }
  }

  /// <summary>
  /// PatternType returns only these two values, and CreateBrush and RenderTile branch on them.
  /// </summary>
  public enum PatternKind
  {
    Shading,
    Tiling,
  }
}
