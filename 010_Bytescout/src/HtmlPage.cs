/*
 * Turns one PDF page into an HTML fragment. The constructor finds the page's position in the
 * document and sets the zoom. ToHtml joins two parts: the text from ExtractText, wrapped in a
 * font-size span, and the markup from BuildBodyHtml. BuildBodyHtml gets the page's runs through
 * GetRuns and walks them in order. For each text run it applies clip filtering, opens a span when
 * the style changes, inserts breaks or spaces from position gaps and escapes the text. For each
 * image run it calls SaveImage, which writes a file, and GetImageTag, which builds the same path
 * for the img tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

internal class HtmlPage : TextLayout
{
    // Methods
    private HtmlPage(int pageNumber, PdfDocument3 document, PdfValueParser.ImageType imageType)
        : base(pageNumber, document)
    {
        // IsLoaded forwards to the base EmitMarkup flag, so this switches markup output on.
        this.IsLoaded = true;
        base.SuppressEmptyLines = false;
        // Identity stays -1 unless a page with a matching PageNumber is found, and then holds that
        // page's zero-based index. Image file names use Identity + 1, so an unmatched page number
        // yields "page0".
        base.Identity = -1;
        for (int i = 0; i < document.Pages.Count; i += 1)
        {
            if (document.Pages[i].PageNumber == pageNumber)
            {
                base.Identity = i;
                break;
            }
        }
        base.ImageFormat = imageType;
        // For example, an output width of 1224 over a page width of 612 gives a zoom of 2.
        base.Zoom = base.OutputWidth / base.PageWidth;
        return;
    }

    // Properties
    public bool IsLoaded 
    { 
        get 
        {
            return base.EmitMarkup;
        } 
        set 
        {
            base.EmitMarkup = value;
        } 
    }

    // Methods
    public static HtmlPage[] FromDocument(PdfDocument3 document, PdfValueParser.ImageType imageType)
    {
        List<HtmlPage> pages = new List<HtmlPage>();
        for (int i = 0; i < document.Pages.Count; i += 1)
        {
            PageInfo info = document.Pages[i];
            HtmlPage item = new HtmlPage(info.PageNumber, document, imageType);
            pages.Add(item);
        }
        return pages.ToArray();
    }

    public static HtmlPage CreatePage(int pageNumber, PdfDocument3 document, PdfValueParser.ImageType imageType)
    {
        return new HtmlPage(pageNumber, document, imageType);
    }

    public override void Dispose()
    {
        // The cached runs are dropped before the base class disposes its own state.
        if ((!this.isDisposed && (this.textRuns != null)))
        {
            this.textRuns.Clear();
            this.textRuns = null;
        }
        base.Dispose();
        return;
    }

    /// <summary>
    /// Decodes the image object, rotates it, resamples it to its placed size, mirrors it, applies
    /// the mask, and then writes it to disk under the name GetImageTag produces.
    /// </summary>
    private void SaveImage(TextRun2 run, int imageIndex)
    {
        PdfDictionary3 imageObject = base.Source.GetObject(run.ObjectId);
        Matrix3 matrix = run.StartMatrix;
        // The output folder is "<encoded file name>.images", relative to the current directory,
        // and it is created when it does not exist.
        string baseName = this.EncodeChars(base.Source.FileName);
        if (!Directory.Exists((baseName + ".images")))
        {
            Directory.CreateDirectory((baseName + ".images"));
        }
        Bitmap bitmap = null;
        // A decoding exception is swallowed, and a null result returns without writing any file.
        try
        {
            bitmap = ImageDecoder.Decode(imageObject, base.Source);
        }
        catch (Exception)
        {
        }
        if ((bitmap == null))
        {
            return;
        }
        double width = ((double)bitmap.Width);
        double height = ((double)bitmap.Height);
        // The rotation is rounded to whole degrees, and negative values are shifted by 360, so -90
        // becomes 270.
        int angle = ((int)Math.Round(matrix.Rotation, 0));
        if ((angle < 0))
        {
            angle += 360;
        }
        double radians = ((((double)angle) * 3.1415926535897931) / 180);
        // This is the bounding box of the rotated rectangle. For a 100x50 image at 30 degrees it
        // is 100*0.866+50*0.5 ≈ 111.6 wide and 100*0.5+50*0.866 ≈ 93.3 high; at 90 degrees it
        // becomes 50x100.
        double boundsWidth = (Math.Abs((width * Math.Cos(radians))) + Math.Abs((height * Math.Sin(radians))));
        double boundsHeight = (Math.Abs((width * Math.Sin(radians))) + Math.Abs((height * Math.Cos(radians))));
        int pixelWidth = PdfValueParser.RoundToInt(boundsWidth);
        int pixelHeight = PdfValueParser.RoundToInt(boundsHeight);
        if ((angle != 0))
        {
            // The canvas is cleared to BackgroundColor so the corners left by the rotation are
            // filled. The rotation pivots on the canvas centre, and the source is drawn centred on
            // that canvas.
            Bitmap rotated = new Bitmap(pixelWidth, pixelHeight);
            using (Graphics graphics = Graphics.FromImage(rotated))
            {
                TextLayout.ApplyRenderingHints(graphics, base.SmoothingQuality, base.TextQuality, base.InterpolationQuality);
                graphics.Clear(base.BackgroundColor);
                graphics.TranslateTransform((((float)pixelWidth) / 2), (((float)pixelHeight) / 2));
                graphics.RotateTransform(((float)angle));
                graphics.TranslateTransform((((float)-pixelWidth) / 2), (((float)-pixelHeight) / 2));
                graphics.DrawImage(bitmap, new Point(((pixelWidth - bitmap.Width) / 2), ((pixelHeight - bitmap.Height) / 2)));
            }
            PdfValueParser.DisposeBitmap(ref bitmap);
            bitmap = rotated;
        }
        // The target size now comes from the matrix scale times the page scales, not from the
        // pixel size. The same box formula is applied so the rotated image fits its placed area.
        width = (matrix.ScaleX * base.HorizontalScale);
        height = (matrix.ScaleY * base.ScaleY);
        boundsWidth = (Math.Abs((width * Math.Cos(radians))) + Math.Abs((height * Math.Sin(radians))));
        boundsHeight = (Math.Abs((width * Math.Sin(radians))) + Math.Abs((height * Math.Cos(radians))));
        pixelWidth = PdfValueParser.RoundToInt(boundsWidth);
        pixelHeight = PdfValueParser.RoundToInt(boundsHeight);
        // The possibly rotated bitmap is stretched to fill the new size exactly.
        Bitmap scaled = new Bitmap(pixelWidth, pixelHeight);
        using (Graphics graphics = Graphics.FromImage(scaled))
        {
            TextLayout.ApplyRenderingHints(graphics, base.SmoothingQuality, base.TextQuality, base.InterpolationQuality);
            graphics.DrawImage(bitmap, 0, 0, pixelWidth, pixelHeight);
        }
        PdfValueParser.DisposeBitmap(ref bitmap);
        bitmap = scaled;
        // mirroredX means a negative horizontal scale with no skew. mirroredY means a negative
        // vertical scale with no skew, or the pattern a<0, b>0, c<0, d>0.
        bool mirroredX = ((((matrix[0, 0] < 0) && (matrix[0, 1] == 0)) && (matrix[1, 0] == 0)) && (matrix[1, 1] > 0));
        bool mirroredY = ((((matrix[1, 1] < 0) && (matrix[1, 0] == 0)) && ((matrix[0, 1] == 0) && (matrix[0, 0] > 0))) || ((((matrix[0, 0] < 0) && (matrix[0, 1] > 0)) && (matrix[1, 0] < 0)) && (matrix[1, 1] > 0)));
        // Without rotation, a horizontal mirror flips X and a vertical mirror flips Y. Once the
        // image is rotated the axes swap, so mirroredX flips Y and mirroredY flips X.
        if (((mirroredX && (angle != 0)) || ((angle == 0) && mirroredY)))
        {
            bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
        }
        if (((mirroredY && (angle != 0)) || ((angle == 0) && mirroredX)))
        {
            bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
        }
        // The mask is applied to the final, transformed bitmap, which is passed by ref so
        // ApplyMask may replace it.
        ImageDecoder.ApplyMask(imageObject.Entries, base.Source, ref bitmap, run);
        // The path has the form "<base>.images\<base>.page<Identity+1>.image<imageIndex+1>.<format
        // name>". For example, base "a", Identity 0 and imageIndex 2 with png give
        // "a.images\a.page1.image3.png".
        string path = ((((baseName + ".images\\") + baseName + ".page") + (base.Identity + 1).ToString() + ".image") + (imageIndex + 1).ToString() + ".") + Enum.GetName(typeof(PdfValueParser.ImageType), base.ImageFormat);
        // A format that is not listed here writes no file.
        switch (base.ImageFormat)
        {
            case PdfValueParser.ImageType.jpg:
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
                break;
            case PdfValueParser.ImageType.bmp:
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
                break;
            case PdfValueParser.ImageType.emf:
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Emf);
                break;
            case PdfValueParser.ImageType.tif:
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Tiff);
                break;
            case PdfValueParser.ImageType.gif:
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Gif);
                break;
            case PdfValueParser.ImageType.png:
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                break;
            default:
                break;
        }
        PdfValueParser.DisposeBitmap(ref bitmap);
        return;
    }

    /// <summary>
    /// The path must be built exactly as in SaveImage so the src attribute points at the written
    /// file. It is relative and uses a backslash separator.
    /// </summary>
    private string GetImageTag(int imageIndex, string align)
    {
        string baseName = this.EncodeChars(base.Source.FileName);
        string path = ((((baseName + ".images\\") + baseName + ".page") + (base.Identity + 1).ToString() + ".image") + (imageIndex + 1).ToString() + ".") + Enum.GetName(typeof(PdfValueParser.ImageType), base.ImageFormat);
        return string.Concat(new string[] { "<img src=\"", path, "\" align=\"", align, "\"/>" });
    }

    public string ToHtml()
    {
        StringBuilder builder = new StringBuilder();
        // Each CRLF gains a "<br />" before it. The font size is FontScale*10 rounded, so 1.4
        // gives 14px. Empty text adds no span.
        string html = this.ExtractText().Replace("\r\n", "<br />\r\n");
        if ((html.Length > 0))
        {
            int fontSize = PdfValueParser.RoundToInt((((double)this.FontScale) * 10));
            html = ("<span style=\"font-size:" + fontSize.ToString() + "px;\">" + html + "</span><br />\r\n");
        }
        builder.Append(html);
        html = this.BuildBodyHtml();
        builder.Append(html);
        html = null;
        return builder.ToString();
    }

    /// <summary>
    /// The runs are built lazily through AnnotationFactory from the page geometry and scales, with
    /// OnAnnotation as the callback. acroForm and Source are passed by ref, so the factory may
    /// replace them. BuildBodyHtml clears this cache at its end, so each call extracts again.
    /// </summary>
    private List<TextRun2> GetRuns()
    {
        if ((this.textRuns == null))
        {
            AnnotationFactory factory = new AnnotationFactory(base.SourcePath, base.IsRotated, base.PageRotation, base.PageLeft, base.PageBottom, base.PageHeight, base.OriginX, base.ExtentX, base.OriginY, base.ExtentY, base.HorizontalScale, base.ScaleY, base.UseCropBox, false);
            this.textRuns = factory.ExtractRuns(ref base.acroForm, ref base.Source, true, false, new AnnotationFactory.AnnotationCallback(this.OnAnnotation), null);
        }
        return this.textRuns;
    }

    private string BuildBodyHtml()
    {
        // A full page skips every clip-rectangle test below.
        bool fullPage = this.IsFullPage();
        this.GetRuns();
        TextRun2 previous = null;
        TextRun2 run = null;
        StringBuilder builder = new StringBuilder();
        double left = base.ClipLeft;
        double right = base.ClipRight;
        double bottom = base.ClipBottom;
        double top = base.ClipTop;
        int imageIndex = 0;
        for (int i = 0; (i < this.textRuns.Count); i += 1)
        {
            run = this.textRuns[i];
            // Image runs with an object id are emitted only when ShowAnnotations is set. Outside a
            // full page, an image whose start point is outside the clip is skipped. imageIndex
            // advances only for emitted images, so file numbers match the tags. An image in the
            // left half of the page width gets align="left".
            if ((run.IsImage && (run.ObjectId != -1)))
            {
                if (base.ShowAnnotations)
                {
                    if ((!fullPage && ((((run.StartMatrix.X < left) || (run.StartMatrix.X > right)) || (run.StartMatrix.Y < bottom)) || (run.StartMatrix.Y > top))))
                    {
                        continue;
                    }
                    this.SaveImage(run, imageIndex);
                    if ((run.StartMatrix.X < (base.PageWidth / 2.0)))
                    {
                        builder.Append(this.GetImageTag(imageIndex, "left"));
                    }
                    else
                    {
                        builder.Append(this.GetImageTag(imageIndex, "right"));
                    }
                    imageIndex += 1;
                }
                continue;
            }
            // Image runs without an object id (-1) produce nothing.
            if (run.IsImage)
            {
                continue;
            }
            // Text outside the clip is dropped unless the page is full or IncludeAllRuns is set.
            // With IncludeAllRuns, clipping happens glyph by glyph further down.
            if (((!fullPage && !base.IncludeAllRuns) && ((((run.StartMatrix.X < left) || (run.StartMatrix.X > right)) || (run.StartMatrix.Y < bottom)) || (run.StartMatrix.Y > top))))
            {
                continue;
            }
            // A run whose normalized text is empty or only spaces is skipped and does not become
            // previous, so gaps are measured from the last emitted run.
            string normalized = PdfValueParser.NormalizeText(run.Text);
            bool blank = true;
            foreach (char ch in normalized)
            {
                if (ch != ' ')
                {
                    blank = false;
                    break;
                }
            }
            if (blank)
            {
                continue;
            }
            // With a symbolic font that lacks /Encoding, each character goes through MapChar. The
            // result overwrites run.Text on the run itself, and later steps use that text.
            if ((run.Font.IsSymbolic && (run.Font.Entries["/Encoding"] == null)))
            {
                string mapped = "";
                foreach (char ch in run.Text)
                {
                    mapped = (mapped + run.Font.MapChar(ch).ToString());
                }
                run.Text = mapped;
            }
            // A span opens for the first run and whenever the style changes, and the prior span is
            // closed first. The last span is closed after the loop.
            if ((previous == null) || !run.HasSameStyle(previous, true))
            {
                if ((previous != null) && !run.HasSameStyle(previous, true))
                {
                    builder.Append("</span>");
                }
                builder.Append(("<span style=\"" + this.BuildStyle(run) + "\">"));
            }
            if ((previous != null))
            {
                // The gaps are measured between the start points of the two runs. spaceWidth is
                // the average character width times WidthFactor: widths of 6 and 4 with a factor
                // of 0.5 give 2.5.
                double horizontalGap = run.StartMatrix.DistanceX(previous.StartMatrix);
                double verticalGap = run.StartMatrix.DistanceY(previous.StartMatrix);
                double currentHeight = run.GetCharHeight();
                double currentWidth = run.GetCharWidth();
                double previousHeight = previous.GetCharHeight();
                double previousWidth = previous.GetCharWidth();
                double spaceWidth = (((currentWidth + previousWidth) / 2) * base.WidthFactor);
                double lineHeight = (((currentHeight + previousHeight) / 2) * base.HeightFactor);
                // A zero width or a non-positive height is set to double.MaxValue, so it never
                // wins the Math.Min below. When both are MaxValue, spaceMatrix stays null and no
                // space checks run.
                if ((spaceWidth == 0))
                {
                    spaceWidth = 1.7976931348623157E+308;
                }
                if ((spaceWidth < 0))
                {
                    spaceWidth = (-1 * spaceWidth);
                }
                if ((lineHeight <= 0))
                {
                    lineHeight = 1.7976931348623157E+308;
                }
                double previousAscent = previous.GetAscent();
                double currentAscent = run.GetAscent();
                double currentDescent = run.GetDescent();
                Matrix3 spaceMatrix = null;
                // spaceMatrix marks where a space would end, one step past the end of the previous
                // run.
                double step = Math.Min(spaceWidth, lineHeight);
                if (((lineHeight != 1.7976931348623157E+308) || (spaceWidth != 1.7976931348623157E+308)))
                {
                    spaceMatrix = previous.EndMatrix.Translate(step);
                }
                // The threshold is 0.84 of the previous ascent plus the current descent. For
                // example, 10 and 2 give 10.08.
                double lineGap = ((Math.Abs(previousAscent) + Math.Abs(currentDescent)) * 0.83999997377395630);
                double ascent = Math.Abs(currentAscent);
                // A positive vertical gap of at least lineGap starts a new line, and twice lineGap
                // counts as a paragraph. MergeLines turns a line change into a space and a
                // paragraph into one break; otherwise they give one and two breaks. Clearing
                // spaceMatrix turns off the space checks that follow.
                if (((verticalGap > 0) && (verticalGap >= lineGap)))
                {
                    spaceMatrix = null;
                    if ((base.MergeLines && (verticalGap >= (lineGap * 2))))
                    {
                        builder.Append("<br />\r\n");
                    }
                    else if (base.MergeLines)
                    {
                        builder.Append(" ");
                    }
                    else if ((verticalGap >= (lineGap * 2)))
                    {
                        builder.Append("<br /><br />\r\n");
                    }
                    else
                    {
                        builder.Append("<br />\r\n");
                    }
                }
                else if ((verticalGap < 0) && ((-1 * verticalGap) > ascent))
                {
                    spaceMatrix = null;
                    if ((base.MergeLines && ((-1 * verticalGap) > (ascent * 2))))
                    {
                        builder.Append("<br />\r\n");
                    }
                    else if (base.MergeLines)
                    {
                        builder.Append(" ");
                    }
                    else if (((-1 * verticalGap) > (ascent * 2)))
                    {
                        builder.Append("<br /><br />\r\n");
                    }
                    else
                    {
                        builder.Append("<br />\r\n");
                    }
                }
                // On the same line, a space is added when this run starts farther past the
                // previous end than one step.
                if (((horizontalGap > 0) && (spaceMatrix != null)))
                {
                    double expectedGap = spaceMatrix.DistanceX(previous.EndMatrix);
                    double actualGap = run.StartMatrix.DistanceX(previous.EndMatrix);
                    if ((actualGap > expectedGap))
                    {
                        builder.Append(" ");
                    }
                }
                // This second check compares the gap from the previous end with 0.89 of the
                // previous run's last advance, and it needs previous.Advances to be non-empty. A
                // space is added only when this run ends left of where the previous run started
                // and output already exists.
                horizontalGap = previous.EndMatrix.DistanceX(run.StartMatrix);
                double lastAdvance = previous.Advances[(previous.Advances.Count - 1)];
                double threshold = (previous.EndMatrix.Translate(lastAdvance).DistanceX(previous.EndMatrix) * 0.88999998569488530);
                if (((spaceMatrix != null) && (horizontalGap > threshold)))
                {
                    if ((run.EndMatrix[2, 0] < previous.StartMatrix[2, 0]))
                    {
                        if ((builder.Length > 0))
                        {
                            builder.Append(" ");
                        }
                    }
                }
            }
            // Glyphs are kept only when both the glyph's start and its advanced position pass the
            // clip test. Glyphs and Advances are indexed together. The bottom test uses the
            // rotation-adjusted y of the run's start, while the top test uses each glyph's own y.
            if ((!fullPage && base.IncludeAllRuns))
            {
                Matrix3 glyphMatrix = run.StartMatrix.Clone();
                double x = run.StartMatrix[2, 0];
                double y = run.StartMatrix[2, 1];
                TextLayout.TransformPoint(base.PageRotation, run, ref x, ref y);
                StringBuilder visible = new StringBuilder();
                for (int j = 0; (j < run.Advances.Count); j += 1)
                {
                    bool inside = false;
                    if (((((glyphMatrix[2, 0] >= left) && (glyphMatrix[2, 0] <= right)) && (y >= bottom)) && (glyphMatrix[2, 1] <= top)))
                    {
                        inside = true;
                    }
                    glyphMatrix = glyphMatrix.Translate(run.Advances[j]);
                    if ((inside && (((((glyphMatrix[2, 0] >= left) && (glyphMatrix[2, 0] <= right)) && (y >= bottom)) && (glyphMatrix[2, 1] <= top)))))
                    {
                        visible.Append(run.Glyphs[j]);
                    }
                }
                // EncodeEntities turns the escaped text into numeric entities.
                if (base.EncodeEntities)
                {
                    builder.Append(PdfValueParser.ToNumericEntities(PdfValueParser.EscapeHtml(visible.ToString())));
                }
                else
                {
                    builder.Append(PdfValueParser.EscapeHtml(visible.ToString()));
                }
            }
            else
            {
                if (base.EncodeEntities)
                {
                    builder.Append(PdfValueParser.ToNumericEntities(PdfValueParser.EscapeHtml(run.Text)));
                }
                else
                {
                    builder.Append(PdfValueParser.EscapeHtml(run.Text));
                }
            }
            // Only emitted text runs become previous.
            previous = run;
        }
        if ((builder.Length > 0))
        {
            builder.Append("</span>");
        }
        // Dropping the cache frees the runs and makes the next call extract them again.
        this.textRuns.Clear();
        this.textRuns = null;
        return builder.ToString();
    }

    /// <summary>
    /// Builds five one-character strings from two-byte big-endian code units. Each is replaced by
    /// the letters beside it, and the replacements run in the order written.
    /// </summary>
    private string ReplaceLigatures(string text)
    {
        string ligatureFl = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 2 });
        string ligatureFi = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 1 });
        string ligatureFf = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 0 });
        string ligatureFfi = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 3 });
        string ligatureFfl = Encoding.BigEndianUnicode.GetString(new byte[] { 0xfb, 4 });
        return text.Replace(ligatureFl, "fl").Replace(ligatureFi, "fi").Replace(ligatureFf, "ff").Replace(ligatureFfi, "ffi").Replace(ligatureFfl, "ffl");
    }

    private string BuildStyle(TextRun2 run)
    {
        // The family, size and colour CSS fragments are concatenated into the span's style
        // attribute.
        return ((this.BuildFontFamilyCss(run.Font) + this.BuildFontSizeStyle(run)) + this.BuildColorStyle(run));
    }


    // Fields
    public bool Enabled = false;
    /// <summary>
    /// Holds the runs cached by GetRuns; it is null when no extraction is cached.
    /// </summary>
    private List<TextRun2> textRuns = null;
    private bool isDisposed = false;
}
