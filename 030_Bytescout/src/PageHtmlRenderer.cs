/*
 * Turns one PDF page into absolutely positioned HTML. Form-field widgets and annotations become
 * overlay elements, text runs become styled spans, and raster and vector images become img tags
 * that point at exported files or base64 data URIs. BuildPageHtml drives the work: it calls
 * BuildOverlayHtml for fields and annotations, then BuildContentHtml, which takes extracted items
 * from GetPageItems, clips them, exports images through ExportImage or RenderVectorItem, and
 * formats them with BuildImageHtml and BuildTextHtml. Vector items are painted onto a shared
 * page-sized canvas, which is cropped, saved and disposed when a run of them ends. A separate
 * lazily built list of clickable image items backs the index-based accessors such as
 * GetClickableCount, GetAnnotationBitmap and GetAnnotationBounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal class PageHtmlRenderer : FormFieldWidgets {
    /// <summary>
    /// Stacking order written into the style sheet by BuildStyleSheet. Controls sit above
    /// annotations, annotations above text, and text above images, vectors and the page background,
    /// in that order.
    /// </summary>
    private const int ZIndexControl = 10;
    private const int ZIndexAnnotation = 5;
    private const int ZIndexText = 3;
    private const int ZIndexImage = 2;
    private const int ZIndexVector = 1;
    private const int ZIndexPage = 0;

    /// <summary>
    /// When true, page items are extracted with the third ExtractContent argument false. Text items
    /// are then kept whole in BuildContentHtml, and BuildTextHtml writes each visible character as
    /// its own positioned span instead of one span per run.
    /// </summary>
    public bool KeepWholeAnnotations = false;
    /// <summary>
    /// When true, text fields are written as span elements holding the field value. When false they
    /// become input or textarea controls, and top-level /Tx widgets in BuildFormFieldHtml are only
    /// emitted while this is false.
    /// </summary>
    public bool UseSpanForText = false;
    /// <summary>
    /// Embeds exported images as base64 data URIs in the img src instead of writing files into the
    /// .images folder beside the document.
    /// </summary>
    public bool InlineImages = false;
    /// <summary>
    /// Lets ExportImage shrink bitmaps that exceed their on-page pixel size by more than 100 pixels
    /// in both width and height.
    /// </summary>
    public bool ResampleImages = true;
    /// <summary>
    /// Built lazily by GetClickableItems and kept until ResetClickableAnnotations or Dispose. The
    /// index-based accessors read it by position, so indices stay valid only while the list is
    /// unchanged.
    /// </summary>
    private List<ContentItem> clickableItems = null;
    /// <summary>
    /// Cached result of ExtractContent. BuildContentHtml uses it and then sets it back to null, so
    /// each content pass extracts afresh.
    /// </summary>
    private List<ContentItem> pageItems = null;
    private bool disposed = false;
    /// <summary>
    /// Holds private copies of decoded inline images, keyed by an int taken from the MD5 hash of
    /// the image data, so a repeated inline image is decoded once. Dispose frees the copies.
    /// </summary>
    private Hashtable imageCache = new Hashtable();
    /// <summary>
    /// Stays -1 until the first inline image is exported. After that it holds Document.ObjectCount
    /// + 1, which pushes later inline image file numbers above the object numbers used by ordinary
    /// images.
    /// </summary>
    private int nextImageIndex = -1;

    /// <summary>
    /// Used by subclasses. Unlike the private factory constructor, it neither sets the default
    /// flags nor resolves LineIndex or the image format.
    /// </summary>
    protected PageHtmlRenderer(int pageNumber, PdfDocument2 document) : base(pageNumber, document) {
    }

    protected PageHtmlRenderer(PdfDictionary page, PdfDocument2 document) : base(page, document) {
    }

    /// <summary>
    /// Parameterless construction only sets the default annotation and markup flags.
    /// </summary>
    protected PageHtmlRenderer() => InitializeFlags();

    /// <summary>
    /// Used by the static factories. It sets the default flags, finds the page's position in the
    /// document, stores the output image format and computes the width scale.
    /// </summary>
    private PageHtmlRenderer(int pageNumber, PdfDocument2 document, PdfUtil.ImageType imageType) : base(pageNumber, document) {
        InitializeFlags();
        // LineIndex becomes the zero-based position of the page whose object number matches
        // pageNumber, or stays -1 when none matches. It prefixes every exported image file name.
        LineIndex = -1;
        for (int i = 0; i < document.Pages.Count; i++) {
            if (document.Pages[i].ObjectNumber == pageNumber) {
                LineIndex = i;
                break;
            }
        }
        imageKind = imageType;
        // Ratio of the requested output width to the page width.
        WidthScale = TargetWidth / PageWidth;
    }

    /// <summary>
    /// Turns on annotation extraction, inclusion and rendering plus markup output, and turns off
    /// whole-page rasterizing. Called by the parameterless and factory constructors.
    /// </summary>
    public void InitializeFlags() {
        ExtractAnnotations = true;
        IncludeAnnotations = true;
        RenderAnnotations = true;
        emitMarkup = true;
        RasterizePage = false;
    }

    /// <summary>
    /// Clears the cached item lists and disposes every cached inline bitmap before letting the base
    /// class release its own resources.
    /// </summary>
    public override void Dispose() {
        if (!disposed) {
            if (clickableItems != null) {
                clickableItems.Clear();
                clickableItems = null;
            }
            if (pageItems != null) {
                pageItems.Clear();
                pageItems = null;
            }
        }
        foreach (DictionaryEntry entry in imageCache) {
            Bitmap cached = (Bitmap)entry.Value;
            PdfUtil.DisposeBitmap(ref cached);
        }
        imageCache.Clear();
        base.Dispose();
    }

    /// <summary>
    /// Loads the item's image XObject, applies its decode settings and copies it onto a new 32-bit
    /// ARGB bitmap that the caller owns and must dispose. A failure while loading yields null
    /// rather than an exception. The intermediate bitmap is released in the finally block whichever
    /// way the method exits.
    /// </summary>
    public Bitmap LoadAnnotationBitmap(ContentItem item) {
        PdfObject source = item.GetXObject(Document);
        Bitmap original = null;
        Bitmap result = null;
        try {
            try {
                original = ImageLoader.LoadBitmap(source, Document);
            } catch {
            }
            // Null means loading failed or produced nothing; callers treat it as no image.
            if (original == null) return null;
            ImageLoader.ApplyDecode(source.Dictionary, Document, ref original, item);
            result = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(result)) {
                FormFieldWidgets.ApplyRenderHints(graphics, SmoothingHint, InterpolationHint, PixelOffsetHint);
                // PNG output keeps transparency. Every other format gets a white background, so
                // transparent areas are flattened onto white for formats saved without alpha.
                if (imageKind == PdfUtil.ImageType.Png2) graphics.Clear(Color.Transparent); else graphics.Clear(Color.White);
                try {
                    // A drawing failure leaves the cleared background in place instead of aborting
                    // the export.
                    graphics.DrawImage(original, 0, 0, original.Width, original.Height);
                } catch (Exception) {
                }
            }
        } finally {
            PdfUtil.DisposeBitmap(ref original);
        }
        return result;
    }

    /// <summary>
    /// Saves an image item in the chosen format and returns the URL or data URI that references it.
    /// It returns an empty string when nothing should be emitted: the bitmap failed to load, the
    /// renderer is an AnnotationRenderer, or the image is one pixel wide or tall. The shared canvas
    /// is passed through for that last case.
    /// </summary>
    private string ExportImage(ContentItem item, ref Bitmap canvas) {
        Bitmap bitmap = LoadAnnotationBitmap(item);
        if (bitmap == null) return "";
        try {
            if (this is AnnotationRenderer) return "";
            int index;
            Stream stream;
            string url;
            // An image that is one pixel wide or tall is painted onto the shared vector canvas
            // through RenderVectorItem in draw-only mode instead of being saved as a file. The
            // caller receives an empty URL, and the drawn bitmap travels in item.Tag.
            if (bitmap.Width == 1 || bitmap.Height == 1) {
                object tag = bitmap;
                RenderVectorItem(item, true, ref tag, item.ImageId, ref canvas);
                item.Tag = tag;
                return "";
            }
            if (ResampleImages) {
                Matrix2 matrix = item.StartMatrix.Clone();
                int height = PdfUtil.RoundToInt(matrix.Height * ScaleY);
                int width = PdfUtil.RoundToInt(matrix.Width * ScaleX);
                // Resampling only happens when the bitmap is more than 100 pixels larger than its
                // placement in both directions, so small excesses keep their original resolution.
                if (bitmap.Width > width + 100 && bitmap.Height > height + 100) {
                    // Keeps the aspect ratio by fixing the longer side. A 1000x600 bitmap with a
                    // 200x100 target becomes 200x120, since 600 * 200 / 1000 = 120. Math.Max
                    // guards against dividing by zero.
                    if (bitmap.Width > bitmap.Height) height = (int)Math.Round((double)bitmap.Height * (double)width / Math.Max(1, bitmap.Width)); else width = (int)Math.Round((double)bitmap.Width * (double)height / Math.Max(1, bitmap.Height));
                    Bitmap resized = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    using (Graphics graphics = Graphics.FromImage(resized)) {
                        FormFieldWidgets.ApplyRenderHints(graphics, SmoothingHint, InterpolationHint, PixelOffsetHint);
                        if (imageKind == PdfUtil.ImageType.Png2) graphics.Clear(Color.Transparent); else graphics.Clear(Color.White);
                        graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height));
                    }
                    PdfUtil.DisposeBitmap(ref bitmap);
                    bitmap = resized;
                }
            }
            // Ordinary images are numbered by their image id; inline images use the running
            // counter below.
            index = !item.IsInlineImage ? item.ImageId : item.InlineImageId;
            if (item.IsInlineImage) {
                // The first inline image gets index 0 and moves the counter to
                // Document.ObjectCount + 1. Every later one starts at ObjectCount + 2, and when
                // writing files the existence check below moves it past names already on disk.
                index = nextImageIndex + 1;
                if (nextImageIndex == -1) nextImageIndex = Document.ObjectCount + 1;
            }
            stream = null;
            url = null;
            if (InlineImages) {
                stream = new MemoryStream();
            } else {
                // Files go into a folder beside the document, named after its base name with a
                // .images suffix, and the folder is created on demand.
                string folder = Path.Combine(Path.GetDirectoryName(Document.FilePath), PdfUtil.GetBaseName(Document.FileName) + ".images");
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                // Names are LineIndex, the letter i, the number, then the enum member name of
                // imageKind as the extension. LineIndex 3 with index 12 gives 3i12 plus that
                // extension.
                url = folder + "\\" + LineIndex.ToString() + "i" + index.ToString() + "." + Enum.GetName(typeof(PdfUtil.ImageType), imageKind);
                int attempts = 100;
                // Increments the number until the name is free, so a file written for an earlier
                // image is not opened for writing again.
                while (attempts > 0 && File.Exists(url)) {
                    index++;
                    url = folder + "\\" + LineIndex.ToString() + "i" + index.ToString() + "." + Enum.GetName(typeof(PdfUtil.ImageType), imageKind);
                }
                stream = File.OpenWrite(url);
            }
            // A format not listed in the switch writes nothing to the stream.
            switch (imageKind) {
            case PdfUtil.ImageType.Jpeg2:
                bitmap.Save(stream, ImageFormat.Jpeg);
                break;
            case PdfUtil.ImageType.Bmp2:
                bitmap.Save(stream, ImageFormat.Bmp);
                break;
            case PdfUtil.ImageType.Emf2:
                bitmap.Save(stream, ImageFormat.Emf);
                break;
            case PdfUtil.ImageType.Tiff2:
                bitmap.Save(stream, ImageFormat.Tiff);
                break;
            case PdfUtil.ImageType.Gif2:
                bitmap.Save(stream, ImageFormat.Gif);
                break;
            case PdfUtil.ImageType.Png2:
                bitmap.Save(stream, ImageFormat.Png);
                break;
            }
            stream.Flush();
            // The data URI is built from the whole memory stream after flushing, and its subtype
            // is the enum member name of imageKind.
            if (InlineImages) {
                url = "data:image/" + imageKind.ToString() + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
            }
            stream.Dispose();
            return url;
        } finally {
            // The working bitmap, whether resampled or not, is released on every return path.
            PdfUtil.DisposeBitmap(ref bitmap);
        }
    }

    /// <summary>
    /// Paints a vector or image item onto a page-sized canvas, creating the canvas on first use.
    /// Unless drawOnly is set, it then crops the canvas to its painted content, saves it and
    /// returns true, with tag set to an array of URL, crop offset and cropped size. Callers pass a
    /// null item to flush a canvas they have built up. After saving, the canvas is disposed and
    /// reset to null so the next run starts empty.
    /// </summary>
    private bool RenderVectorItem(ContentItem item, bool drawOnly, ref object tag, int imageId, ref Bitmap canvas) {
        bool saved = false;
        if (item != null) {
            if (canvas == null) {
                // The canvas is the scaled page size, truncated to whole pixels. A 612x792 page at
                // scale 1.5 gives 918x1188 pixels.
                canvas = new Bitmap((int)(PageWidth * ScaleX), (int)(PageHeight * ScaleY), PixelFormat.Format32bppArgb);
                using (Graphics clearGraphics = Graphics.FromImage(canvas)) {
                    if (imageKind == PdfUtil.ImageType.Png2) clearGraphics.Clear(Color.Transparent); else clearGraphics.Clear(Color.White);
                }
            }
            Graphics graphics = Graphics.FromImage(canvas);
            // The item's clip path is applied before painting, so shapes and images are trimmed
            // the way the page trims them.
            AnnotationRenderer.ApplyClipPath(item, null, graphics);
            try {
                // ImageId -1 marks a path item. Clip-path and hidden path items are skipped rather
                // than painted.
                if (item.ImageId == -1) {
                    if (!item.IsClipPath && !item.IsHidden) RenderShape(ref item, ref graphics, null);
                } else {
                    DrawImageItem(item, ref graphics, ref tag);
                }
            } finally {
                graphics.Dispose();
            }
        }
        // Draw-only calls return false and leave the canvas open for more items.
        if (drawOnly) {
            return saved;
        }
        if (canvas == null) {
            return saved;
        }
        Point offset;
        // CropToContent returns the painted region and its pixel offset within the canvas; null
        // means there is nothing to save.
        Image cropped = PdfUtil.CropToContent(canvas, out offset);
        if (cropped == null) {
            return saved;
        }
        try {
            Stream stream = null;
            string url = null;
            if (InlineImages) {
                stream = new MemoryStream();
            } else {
                string folder = Path.Combine(Path.GetDirectoryName(Document.FilePath), PdfUtil.GetBaseName(Document.FileName) + ".images");
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                // Vector files use the letter v, so LineIndex 2 and id 7 give 2v7 with the
                // format's enum name as extension. File.Create replaces any earlier file of that
                // name.
                url = Path.Combine(folder, LineIndex.ToString() + "v" + imageId.ToString() + "." + Enum.GetName(typeof(PdfUtil.ImageType), imageKind));
                stream = File.Create(url);
            }
            switch (imageKind) {
            case PdfUtil.ImageType.Jpeg2:
                cropped.Save(stream, ImageFormat.Jpeg);
                break;
            case PdfUtil.ImageType.Bmp2:
                cropped.Save(stream, ImageFormat.Bmp);
                break;
            case PdfUtil.ImageType.Emf2:
                cropped.Save(stream, ImageFormat.Emf);
                break;
            case PdfUtil.ImageType.Tiff2:
                cropped.Save(stream, ImageFormat.Tiff);
                break;
            case PdfUtil.ImageType.Gif2:
                cropped.Save(stream, ImageFormat.Gif);
                break;
            case PdfUtil.ImageType.Png2:
                cropped.Save(stream, ImageFormat.Png);
                break;
            }
            stream.Flush();
            if (InlineImages) {
                url = "data:image/" + imageKind.ToString() + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
            }
            stream.Dispose();
            saved = true;
            // BuildImageHtml unpacks this array for vector items: element 0 is the src, element 1
            // the top-left pixel offset, element 2 the size in pixels.
            tag = new object[]{url, offset, new Size(cropped.Width, cropped.Height)};
        } finally {
            // The cropped image may be the canvas itself, so it is only disposed separately when
            // it is a different object.
            if (cropped != canvas) cropped.Dispose();
            canvas.Dispose();
            canvas = null;
        }
        return saved;
    }

    /// <summary>
    /// Draws at the position given by the item's matrix rather than into a fixed rectangle.
    /// </summary>
    private void DrawImageItem(ContentItem item, ref Graphics graphics, ref object tag) {
        Rectangle bounds = default(Rectangle);
        DrawImageItem(item, ref graphics, false, bounds, ref tag);
    }

    /// <summary>
    /// Maps the unit square through the item's matrix to find the image's corners in page space,
    /// flips them into a top-down pixel frame and draws the bitmap as a parallelogram, or into
    /// bounds when useBounds is set. The bitmap comes from tag, from the item's own bitmap, or from
    /// a fresh load, and it is disposed after drawing. Load failures are rethrown as
    /// RenderException.
    /// </summary>
    private void DrawImageItem(ContentItem item, ref Graphics graphics, bool useBounds, Rectangle bounds, ref object tag) {
        FormFieldWidgets.ApplyRenderHints(graphics, SmoothingHint, InterpolationHint, PixelOffsetHint);
        Matrix2 matrix = item.StartMatrix.Clone();
        matrix[2, 0] += RotatedOffsetX;
        matrix[2, 1] += RotatedOffsetY;
        // Corner order is upper-left, upper-right, lower-right, lower-left of the unit square in
        // PDF's y-up space.
        PdfPoint[] corners = new PdfPoint[]{new PdfPoint(0d, 1d), new PdfPoint(1d, 1d), new PdfPoint(1d, 0d), new PdfPoint(0d, 0d)};
        corners[0] = matrix.Transform(corners[0]);
        corners[1] = matrix.Transform(corners[1]);
        corners[2] = matrix.Transform(corners[2]);
        corners[3] = matrix.Transform(corners[3]);
        // The page offsets are mixed by the page rotation so the shift follows the rotated axes.
        // At 0 degrees shiftY is OffsetY and shiftX is OffsetX; at 90 degrees the two swap.
        double shiftY = Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation))) * OffsetY + Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation))) * OffsetX;
        double shiftX = Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation))) * OffsetY + Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation))) * OffsetX;
        for (int k = 0; k < 4; k++) {
            corners[k].X -= shiftX;
            // Converts y-up page units to y-down. With no offset, a corner at y 700 on a 792-point
            // page lands at 92.
            corners[k].Y = PageHeight + shiftY - corners[k].Y;
        }
        Bitmap bitmap;
        if (tag != null) {
            bitmap = tag as Bitmap;
        } else if (item.HasBitmap) {
            bitmap = item.Bitmap;
        } else {
            PdfObject source = item.GetXObject(Document);
            Bitmap loaded = null;
            try {
                if (item.IsInlineImage) {
                    // Inline images have no object id to key on, so a hash of their data is used
                    // instead. The cache stores and hands out copies, so the bitmap disposed after
                    // drawing never invalidates the cached one.
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    int key = BitConverter.ToInt32(md5.ComputeHash(source.Data), 0);
                    Bitmap cached = (Bitmap)imageCache[key];
                    if (cached != null) loaded = new Bitmap(cached); else {
                        loaded = ImageLoader.LoadBitmap(source, Document);
                        imageCache[key] = new Bitmap(loaded);
                    }
                } else {
                    loaded = ImageLoader.LoadBitmap(source, Document);
                }
                // An image that decodes to nothing is skipped without drawing.
                if (loaded == null) return;
                ImageLoader.ApplyDecode(source.Dictionary, Document, ref loaded, item);
                bitmap = loaded;
            } catch (Exception ex) {
                throw new RenderException(ex.Message, ex);
            }
        }
        // The image is skipped only when the three corners that DrawImage uses all lie beyond the
        // same page edge. An image that is partly on the page is still drawn and clipped by the
        // canvas.
        bool outside = (corners[0].X < 0d && corners[1].X < 0d && corners[3].X < 0d)
            || (corners[0].X > PageWidth && corners[1].X > PageWidth && corners[3].X > PageWidth)
            || (corners[0].Y < 0d && corners[1].Y < 0d && corners[3].Y < 0d)
            || (corners[0].Y > PageHeight && corners[1].Y > PageHeight && corners[3].Y > PageHeight);
        if (outside) return;
        for (int k = 0; k < 4; k++) {
            // Scales to output pixels, shifts by PageTop and rounds to whole pixels.
            corners[k].X = PdfUtil.RoundToInt(corners[k].X * ScaleX);
            corners[k].Y = PdfUtil.RoundToInt(corners[k].Y * ScaleY + PageTop);
        }
        if (!useBounds) {
            try {
                // GDI+ takes the upper-left, upper-right and lower-left points and infers the
                // fourth, which carries rotation, skew and flips. Drawing errors are ignored.
                graphics.DrawImage(bitmap, new PointF[]{corners[0].ToPointF(), corners[1].ToPointF(), corners[3].ToPointF()});
            } catch (Exception) {
            }
        } else {
            graphics.DrawImage(bitmap, bounds);
        }
        PdfUtil.DisposeBitmap(ref bitmap);
    }

    /// <summary>
    /// Builds one renderer per entry in document.Pages, in page order, each resolving its own
    /// LineIndex.
    /// </summary>
    public static PageHtmlRenderer[] CreateRenderers(PdfDocument2 document, PdfUtil.ImageType imageType) {
        List<PageHtmlRenderer> renderers = new List<PageHtmlRenderer>();
        for (int i = 0; i < document.Pages.Count; i++) {
            PageEntry page = document.Pages[i];
            renderers.Add(new PageHtmlRenderer(page.ObjectNumber, document, imageType));
        }
        return renderers.ToArray();
    }

    /// <summary>
    /// pageNumber is a page object number, not a position; LineIndex stays -1 when it matches no
    /// page.
    /// </summary>
    public static PageHtmlRenderer CreateRenderer(int pageNumber, PdfDocument2 document, PdfUtil.ImageType imageType) {
        return new PageHtmlRenderer(pageNumber, document, imageType);
    }

    /// <summary>
    /// Passes an empty URL, which makes non-vector items fall back to the .images file path built
    /// from the image id.
    /// </summary>
    private string BuildImageHtml(ContentItem item, object tag) {
        return BuildImageHtml(item, tag, "");
    }

    /// <summary>
    /// Produces an absolutely positioned div holding an img for an image or vector item. Vector
    /// items take src, position and size from the tag array made by RenderVectorItem. Other items
    /// use url, or a built .images path when url is empty, and derive top and left from the matrix
    /// origin plus shifts that account for rotation and flips. Only inline images get CSS
    /// transforms.
    /// </summary>
    private string BuildImageHtml(ContentItem item, object tag, string url) {
        Matrix2 matrix = item.StartMatrix.Clone();
        int imageId = item.IsInlineImage ? item.InlineImageId : item.ImageId;
        matrix[2, 0] += RotatedOffsetX;
        matrix[2, 1] += RotatedOffsetY;
        string source = "";
        // The drawn size in pixels is the matrix extent times the scale, never below 1.
        double height = Math.Max(1d, matrix.Height * ScaleY);
        double width = Math.Max(1d, matrix.Width * ScaleX);
        double top = 0d;
        double left = 0d;
        int angle = 0;
        double radians = 0d;
        bool flipX = false;
        bool flipY = false;
        double shiftLeft = 0d;
        double shiftTop = 0d;
        double offsetY = 0d;
        double offsetX = 0d;
        if (item.IsVector) {
            try {
                source = (string)((object[])tag)[0];
                Point origin = (Point)((object[])tag)[1];
                left = origin.X;
                top = origin.Y;
                matrix[2, 0] = left + RotatedOffsetX;
                matrix[2, 1] = top + RotatedOffsetY;
                Size size = (Size)((object[])tag)[2];
                height = size.Height;
                width = size.Width;
            } catch {
                // A tag that is not the expected array yields an HTML comment in place of the
                // image.
                return "<!-- error converting vector to image for HTML -->";
            }
        } else {
            if (string.IsNullOrEmpty(url)) {
                string folder = Path.Combine(Path.GetDirectoryName(Document.FilePath), PdfUtil.GetBaseName(Document.FileName) + ".images");
                source = folder + "\\\\" + LineIndex.ToString() + "i" + imageId.ToString() + "." + Enum.GetName(typeof(PdfUtil.ImageType), imageKind);
            } else {
                source = url;
            }
            angle = matrix.RotationAngle;
            radians = angle * Math.PI / 180d;
            flipX = matrix.IsFlippedX;
            flipY = matrix.IsFlippedY;
            shiftLeft = 0d;
            // The matrix origin is the image's lower-left corner in y-up space, so by default the
            // div top moves up by the full height.
            shiftTop = -1d * height;
            // For an unrotated image, a horizontal flip moves the anchor left by the width, and a
            // vertical flip cancels the upward shift.
            if (angle == 0) {
                if (flipX) shiftLeft -= width;
                if (flipY) shiftTop = 0d;
            } else if (angle >= 0 && !(angle > 90)) {
                shiftTop = -1d * height * Math.Cos(radians);
            } else if (angle < 0 && !(angle < -90)) {
                shiftLeft = height * Math.Sin(radians);
                shiftTop = -1d * height * Math.Cos(radians) + width * Math.Sin(radians);
                if (flipY) shiftLeft -= width * Math.Cos(radians);
            }
            // Angles from -90 to -180 and from -180 to -270 are folded into 0 to 90 before the
            // shifts are taken. Angles outside -270 to 90 keep the default shifts.
            if (angle < -90 && !(angle < -180)) {
                double adjusted = 180d + angle;
                double adjustedRadians = adjusted * Math.PI / 180d;
                shiftTop = -1d * width * Math.Sin(adjustedRadians);
                shiftLeft = -1d * width * Math.Cos(adjustedRadians) - height * Math.Sin(adjustedRadians);
                if (flipY) shiftLeft += width * Math.Cos(adjustedRadians) + height * Math.Sin(adjustedRadians);
                if (flipX) shiftTop += height * Math.Cos(adjustedRadians) - width * Math.Sin(adjustedRadians);
            }
            if (angle < -180 && !(angle < -270)) {
                double adjusted = 270d + angle;
                double adjustedRadians = adjusted * Math.PI / 180d;
                shiftLeft = -1d * width * Math.Sin(adjustedRadians);
                shiftTop = 0d;
            }
            // Uses the same rotation mix of the page offsets as DrawImageItem.
            offsetY = Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation))) * OffsetY + Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation))) * OffsetX;
            offsetX = Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation))) * OffsetY + Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation))) * OffsetX;
        }
        string cssClass = "image";
        if (item.IsVector) {
            top += PageTop;
            cssClass = "vector";
        } else {
            // With ScaleY 1, PageHeight 792, origin y 700, no offset and an unrotated, unflipped
            // height of 50, top is 792 - 700 - 50 = 42 before PageTop is added.
            top = ScaleY * (PageHeight - (matrix[2, 1] - offsetY)) + shiftTop + PageTop;
            left = ScaleX * (matrix[2, 0] - offsetX) + shiftLeft;
        }
        StringBuilder html = new StringBuilder();
        // Coordinates are formatted with one decimal in the invariant culture, so the CSS always
        // uses a dot as the decimal separator.
        html.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\" style=\"left:{1:F1}px;top:{2:F1}px;", cssClass, left, top);
        if (item.IsInlineImage) {
            if (angle == 0) {
                // Flips are written as a translate followed by a scale in the standard and each
                // vendor-prefixed form, plus the legacy FlipH/FlipV filter. A horizontal flip with
                // width 80 gives translate(80px, 0px) scaleX(-1).
                if (flipX | flipY) {
                    string translate;
                    if (flipX) translate = width.ToString() + "px, "; else translate = "0px, ";
                    if (flipY) translate = translate + (-1d * height).ToString() + "px"; else translate += "0px";
                    html.Append("transform-origin:left 0px 0px;transform:translate(" + translate + ")");
                    if (flipX) html.Append(" scaleX(-1)");
                    if (flipY) html.Append(" scaleY(-1)");
                    html.Append(";");
                    html.Append("-webkit-transform-origin:0px 0px;-webkit-transform:translate(" + translate + ")");
                    if (flipX) html.Append(" scaleX(-1)");
                    if (flipY) html.Append(" scaleY(-1)");
                    html.Append(";");
                    html.Append("-moz-transform-origin:0px 0px;-moz-transform:translate(" + translate + ")");
                    if (flipX) html.Append(" scaleX(-1)");
                    if (flipY) html.Append(" scaleY(-1)");
                    html.Append(";");
                    html.Append("-o-transform-origin:left 0%;-o-transform:translate(" + translate + ")");
                    if (flipX) html.Append(" scaleX(-1)");
                    if (flipY) html.Append(" scaleY(-1)");
                    html.Append(";");
                    html.Append("filter:");
                    if (flipY) html.Append(" FlipV");
                    if (flipX) html.Append(" FlipH");
                    html.Append(";");
                }
            } else {
                // Rotated inline images get a rotate plus a translate that moves the rotated box
                // back onto its anchor. For 90 degrees with height 40, distance is 40, translateY
                // is -40 and translateX is about 0, giving translate(0px, -40px).
                double translateY = 0d;
                double translateX = 0d;
                if (angle > 0 && !(angle > 90)) {
                    double distance = height * Math.Sin(radians);
                    translateY = -1d * distance * Math.Sin(radians);
                    translateX = distance * Math.Cos(radians);
                }
                if (angle < 0 && !(angle < -90)) {
                    double distance = -1d * width * Math.Sin(radians);
                    translateX = distance * Math.Sin(radians);
                    translateY = distance * Math.Cos(radians);
                    if (flipY) {
                        translateX += width * Math.Cos(radians);
                    }
                }
                if (angle < -90 && !(angle < -180)) {
                    double adjusted = 180d + angle;
                    double adjustedRadians = adjusted * Math.PI / 180d;
                    double along = height * Math.Cos(adjustedRadians) + width * Math.Sin(adjustedRadians);
                    double across = width * Math.Cos(adjustedRadians);
                    if (flipY) {
                        across -= width * Math.Cos(adjustedRadians) + height * Math.Sin(adjustedRadians);
                    }
                    if (flipX) {
                        along -= height * Math.Cos(adjustedRadians) - width * Math.Sin(adjustedRadians);
                    }
                    translateX = -1d * across * Math.Cos(adjustedRadians);
                    translateY = across * Math.Sin(adjustedRadians);
                    translateY += -1d * along * Math.Sin(Math.PI / 2d - adjustedRadians);
                    translateX += -1d * along * Math.Cos(Math.PI / 2d - adjustedRadians);
                }
                if (angle < -180 && !(angle < -270)) {
                    double adjusted = 270d + angle;
                    double adjustedRadians = adjusted * Math.PI / 180d;
                    double along = height * Math.Sin(adjustedRadians);
                    double across = width * Math.Sin(adjustedRadians) + height * Math.Cos(adjustedRadians);
                    translateX = -1d * across * Math.Sin(adjustedRadians);
                    translateY = -1d * across * Math.Cos(adjustedRadians);
                    translateX += along * Math.Cos(adjustedRadians);
                    translateY += -1d * along * Math.Sin(adjustedRadians);
                }
                string translate = ((int)Math.Round(translateX, 0)).ToString() + "px, " + ((int)Math.Round(translateY, 0)).ToString() + "px";
                CultureInfo culture = CultureInfo.InvariantCulture;
                html.Append("transform-origin:left 0px 0px;transform:rotate(" + angle.ToString() + "deg) translate(" + translate + ")");
                // In this branch flipY is written as scaleX(-1) and flipX as scaleY(-1), and the
                // filter below pairs them the same way.
                if (flipY) html.Append(" scaleX(-1)");
                if (flipX) html.Append(" scaleY(-1)");
                html.Append(";");
                html.Append("-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + angle.ToString() + "deg) translate(" + translate + ")");
                if (flipY) html.Append(" scaleX(-1)");
                if (flipX) html.Append(" scaleY(-1)");
                html.Append(";");
                html.Append("-moz-transform-origin:0px 0px;-moz-transform:rotate(" + angle.ToString() + "deg) translate(" + translate + ")");
                if (flipY) html.Append(" scaleX(-1)");
                if (flipX) html.Append(" scaleY(-1)");
                html.Append(";");
                html.Append("-o-transform-origin:left 0%;-o-transform:rotate(" + angle.ToString() + "deg) translate(" + translate + ")");
                if (flipY) html.Append(" scaleX(-1)");
                if (flipX) html.Append(" scaleY(-1)");
                html.Append(";");
                // The legacy matrix filter gets the cosine and sine rounded to 12 places, which
                // turns tiny floating remainders, such as cos 90 degrees, into 0.
                double m11 = Math.Round(Math.Cos(radians), 12);
                double m12 = -1d * Math.Round(Math.Sin(radians), 12);
                double m21 = Math.Round(Math.Sin(radians), 12);
                double m22 = Math.Round(Math.Cos(radians), 12);
                html.Append("filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + m11.ToString(culture) + ", M12=" + m12.ToString(culture) + ", M21=" + m21.ToString(culture) + ", M22=" + m22.ToString(culture) + ", sizingMethod='auto expand')");
                if (flipX) html.Append(" FlipV");
                if (flipY) html.Append(" FlipH");
                html.Append(";");
            }
        }
        // Data URIs are inserted as they are. File paths are URI-escaped with backslashes
        // restored, and the file name becomes the alt text.
        if (InlineImages) {
            html.AppendFormat(CultureInfo.InvariantCulture, "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\"", PdfUtil.RoundToInt(width), PdfUtil.RoundToInt(height), source);
        } else {
            html.AppendFormat(CultureInfo.InvariantCulture, "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\" alt=\"{3}\"", new object[]{PdfUtil.RoundToInt(width), PdfUtil.RoundToInt(height), Uri.EscapeUriString(source).Replace("%5C", "\\"), Path.GetFileName(source)});
        }
        html.AppendLine("/></div>");
        return html.ToString();
    }

    /// <summary>
    /// Field controls come before annotation markup, and both are omitted when IncludeAnnotations
    /// is false.
    /// </summary>
    protected override string BuildOverlayHtml() {
        if (IncludeAnnotations) {
            return BuildFormFieldHtml() + BuildAnnotationHtml();
        }
        return "";
    }

    /// <summary>
    /// Renders a stamp's appearance stream at the given origin and wraps each resulting item in an
    /// annotation div carrying its color, transform, position and font styles. Images already
    /// emitted are skipped, and text is whitespace-normalized and HTML-escaped.
    /// </summary>
    protected string BuildStampAnnotations(PdfDictionary annotation, double y, double x) {
        List<ContentItem> items = RenderAppearance(annotation, y, x, null);
        string html = "";
        Bitmap canvas = null;
        foreach (ContentItem item in items) {
            // Vector path items are skipped here, so only raster images and text from the
            // appearance are written.
            if (item.IsImage && item.ImageId == -1) {
                continue;
            }
            string fontCss = "";
            if (item.Font != null) {
                fontCss = GetFontFamilyCss(item.Font);
            }
            html = html + "<div class=\"annotation\" style=\"" + BuildColorStyle(item) + BuildTextTransformStyle(item.StartMatrix, item, item.EndMatrix) + BuildPositionStyle(item.EndMatrix, item, item.StartMatrix) + BuildFontSizeStyle(item) + fontCss + BuildColorStyle(item) + "\">";
            if (item.IsImage) {
                // The rendered-id sets keep an image from being written twice; an id is recorded
                // only after a non-empty URL was produced.
                if ((item.IsInlineImage && !renderedInlineImageIds.Contains(item.InlineImageId)) || (!item.IsInlineImage && !renderedImageIds.Contains(item.ImageId))) {
                    string url = ExportImage(item, ref canvas);
                    if (url != "") {
                        if (item.IsInlineImage) renderedInlineImageIds.Add(item.InlineImageId); else renderedImageIds.Add(item.ImageId);
                        item.Text = BuildImageHtml(item, item.Tag, url);
                        html += item.Text;
                    }
                }
            } else {
                item.Text = PdfUtil.NormalizeWhitespace(item.Text);
                html += PdfUtil.EscapeHtml(item.Text);
            }
            html += "</div>\r\n";
        }
        // The canvas may hold one-pixel images painted by ExportImage. It is released here without
        // being saved.
        PdfUtil.DisposeBitmap(ref canvas);
        return html;
    }

    /// <summary>
    /// Emits markup for three groups of annotations. Stamps become an outlined box with a tooltip
    /// plus their appearance. Markup-style annotations become a link that reveals a hidden pop-up
    /// with author and contents. URI links without a /Dest become a clickable transparent image.
    /// Other subtypes produce nothing.
    /// </summary>
    private string BuildAnnotationHtml() {
        if (AnnotationDicts == null) {
            return string.Empty;
        }
        StringBuilder html = new StringBuilder();
        foreach (PdfDictionary annotation in AnnotationDicts) {
            if (annotation.HasSubtype("/Stamp")) {
                if (ExtractAnnotations || IncludeAnnotations || RenderAnnotations) {
                    string rect = annotation["/Rect"];
                    // The parsed box elements are used as left, top, width and height, in that
                    // order.
                    double[] box = ParseBox(rect);
                    html.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation\" style=\"{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" title=\"{5}\r\n {6}\"></div>", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), box[0], box[1], box[2], box[3], System.Security.SecurityElement.Escape(Document.DecodeText(annotation["/T"])), System.Security.SecurityElement.Escape(Document.DecodeText(annotation["/Contents"]))}).AppendLine();
                    if (annotation["/AP"] != null) {
                        // The appearance is placed at the first two numbers of /Rect after its
                        // brackets are stripped, so [100 200 300 250] gives x 100 and y 200,
                        // passed to BuildStampAnnotations as y first, then x.
                        rect = rect.Substring(1, rect.Length - 2).Trim();
                        string[] parts = rect.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                        double x = PdfUtil.ParseDouble(parts[0]);
                        double y = PdfUtil.ParseDouble(parts[1]);
                        html.Append(BuildStampAnnotations(annotation, y, x));
                    }
                }
            } else if (annotation.HasSubtype("/Text") || annotation.HasSubtype("/Line") || annotation.HasSubtype("/Square") || annotation.HasSubtype("/Circle") || annotation.HasSubtype("/Polygon") || annotation.HasSubtype("/PolyLine") || annotation.HasSubtype("/Highlight") || annotation.HasSubtype("/Underline") || annotation.HasSubtype("/Squiggly") || annotation.HasSubtype("/StrikeOut")) {
                if (ExtractAnnotations || IncludeAnnotations || RenderAnnotations) {
                    double[] box = ParseBox(annotation["/Rect"]);
                    // The pop-up is moved 200 scaled units left of the rect, and the link sits 130
                    // pixels right of that. With ScaleX 1 and a left of 300, the pop-up starts at
                    // 100 and the link at 230.
                    box[0] = box[0] - 200d * ScaleX;
                    string contents = PdfUtil.EscapeHtml(Document.DecodeText(annotation["/Contents"])).Trim();
                    string author = PdfUtil.EscapeHtml(Document.DecodeText(annotation["/T"]));
                    // The id ties the link to its pop-up so the inline onclick handlers can show
                    // and hide it.
                    string elementId = "annot" + annotation["/MyAdictId"];
                    // Annotations whose trimmed contents are empty get no link and no pop-up.
                    if (contents.Length > 0) {
                        // Every line-break style is turned into a paragraph break.
                        contents = contents.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<p/>");
                        html.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation2\" style=\"left:{0:F1}px;top:{1:F1}px;\"><a href=\"#\" onclick=\"document.getElementById('{2}').style.visibility='visible';return false;\">Annotation</a></div>", box[0] + 130d, box[1], elementId).AppendLine().AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation2\" id=\"{0}\" style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;left:{1:F1}px;top:{2:F1}px;width:197px;height:240px;\">", elementId, box[0], box[1]).AppendFormat("<a href=\"#\" onclick=\"document.getElementById('{0}').style.visibility='hidden';return false;\">{1}</a><p/><hr/><p/>{2}</div>", elementId, author, contents).AppendLine();
                    }
                }
            } else if (annotation.HasSubtype("/Link") && annotation["/Dest"] == null) {
                if (annotation["/A"] != null && IncludeLinks) {
                    string action = annotation["/A"];
                    PdfDictionary actionDict = null;
                    // The action is either an inline dictionary or an indirect reference, whose
                    // first token is taken as the object number.
                    if (PdfUtil.StartsWithText(action, "<<")) actionDict = new PdfDictionary(action); else actionDict = Document.GetDictionary(PdfUtil.ParseInt(action.Split(new char[]{' ', '\n'})[0]));
                    // URIs whose scheme is javascript:, vbscript: or data: are not turned into
                    // links.
                    if (actionDict["/URI"] != null && !IsScriptUri(Document.DecodeText(actionDict["/URI"]))) {
                        double[] box = ParseBox(annotation["/Rect"]);
                        // The URI is HTML-escaped for the title and script-escaped inside the
                        // quoted onclick string. A fixed base64 GIF, sized to the box, gives the
                        // area a clickable surface.
                        html.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation\" style=\"cursor:pointer;{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" ", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), box[0], box[1], box[2], box[3]}).AppendFormat("title=\"{0}\" onclick=\"document.location='{1}';\"><img class=\"dummyimg\" width=\"{2}\" height=\"{3}\" src=\"data:image/gif;base64,R0lGODlhAQABAJH/AP///wAAAMDAwAAAACH5BAEAAAIALAAAAAABAAEAQAICVAEAOw==\" /></div>", new object[]{PdfUtil.EscapeHtml(Document.DecodeText(actionDict["/URI"])), EscapeScriptString(Document.DecodeText(actionDict["/URI"])), PdfUtil.RoundToInt(box[2]), PdfUtil.RoundToInt(box[3])}).AppendLine();
                    }
                }
            }
        }
        return html.ToString();
    }

    /// <summary>
    /// Walks the page's widget annotations and writes one HTML control per field. Choice fields
    /// become select lists, text fields become inputs, textareas or spans, and buttons go to
    /// BuildButtonHtml. A widget with its own /FT is read directly; otherwise the field type and
    /// value come from its /Parent dictionary.
    /// </summary>
    private string BuildFormFieldHtml() {
        StringBuilder html = new StringBuilder();
        if (AnnotationDicts == null) {
            return string.Empty;
        }
        foreach (PdfDictionary widget in AnnotationDicts) {
            if (!widget.HasSubtype("/Widget")) {
                continue;
            }
            if (widget["/FT"] != null) {
                if (widget["/FT"] == "/Ch") {
                    List<string> options = new List<string>();
                    string[] labels;
                    if (widget["/Opt"] != null) {
                        string opt = widget["/Opt"];
                        // An indirect /Opt is resolved to its array text through the referenced
                        // object number.
                        if (!PdfUtil.StartsWithChar(opt, '[')) opt = Document.FormatReference(PdfUtil.ParseInt(opt.Split(new char[]{' ', '\n'})[0]));
                        bool inString = false;
                        string current = "";
                        int pos = 0;
                        // Collects the raw contents of each parenthesized string, keeping a
                        // backslash and the following character together, so [(A) (B\)c)] yields A
                        // and B\)c. Text outside parentheses, including brackets and hex strings,
                        // is ignored.
                        while (pos < opt.Length) {
                            char ch = opt[pos];
                            if (!inString && ch == '(') {
                                inString = true;
                            } else if (inString) {
                                if (ch == ')') {
                                    options.Add(current);
                                    current = "";
                                    inString = false;
                                } else if (ch == '\\') {
                                    current += ch.ToString();
                                    current += opt[pos + 1].ToString();
                                    pos++;
                                } else current += ch.ToString();
                            }
                            pos++;
                        }
                    }
                    labels = new string[options.Count];
                    // Each raw option is wrapped in parentheses again so DecodeText can read it as
                    // a PDF string.
                    for (int k = 0; k < options.Count; k++) labels[k] = Document.DecodeText("(" + options[k] + ")");
                    if (ExtractComboBoxes || IncludeComboBoxes || RenderComboBoxes) {
                        double[] box = ParseBox(widget["/Rect"]);
                        // Font size is the box height minus 5, capped. A 14-unit box gives 9, but
                        // any size above 12 times FontScaleFactor drops to 10 times it, so a
                        // 30-unit box with factor 1 gives 10.
                        double fontSize = box[3] - 5d;
                        if (fontSize > (int)(12d * FontScaleFactor)) fontSize = (int)(10d * FontScaleFactor);
                        string flagsText = widget["/Ff"] ?? "0";
                        // BitArray index n is PDF field-flag bit n+1. Index 17 is the combo flag,
                        // so choice fields without it render as multi-select lists.
                        BitArray flags = new BitArray(new int[]{PdfUtil.ParseInt(flagsText)});
                        string multiple = !flags[17] ? "multiple " : "";
                        html.AppendFormat(CultureInfo.InvariantCulture, "<select class=\"control\" style=\"font-size:{0:F1}px;{1}left:{2:F1}px;top:{3:F1}px;font-size:{4:F1}px;width:{5:F1}px;height:{6:F1}px;\" {7}name=\"{8}\">", new object[]{fontSize, BuildRotationStyle(Rotation, box[2], box[3]), box[0], box[1], fontSize, box[2], box[3], multiple, System.Security.SecurityElement.Escape(Document.DecodeText(widget["/T"]))}).AppendLine();
                        string selectedValue = "";
                        if (widget["/DV"] != null) selectedValue = PdfUtil.EscapeHtml(Document.DecodeText(widget["/DV"]));
                        // /V overrides /DV when both are present.
                        if (widget["/V"] != null) selectedValue = PdfUtil.EscapeHtml(Document.DecodeText(widget["/V"]));
                        List<int> selectedIndices = new List<int>();
                        if (widget["/I"] != null) {
                            string indices = widget["/I"];
                            if (!PdfUtil.StartsWithChar(indices, '[')) indices = Document.FormatReference(PdfUtil.ParseInt(indices.Split(new char[]{' ', '\n'})[0]));
                            // Strips the brackets of the /I array before splitting it into
                            // indices.
                            indices = indices.Substring(1, indices.Length - 2).Trim();
                            foreach (string index in indices.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries)) selectedIndices.Add(PdfUtil.ParseInt(index));
                        }
                        // Selection by /I indices takes precedence; without them, an option is
                        // selected when its label equals the field value.
                        if (selectedIndices.Count > 0) {
                            int optionIndex = 0;
                            foreach (string label in labels) {
                                html.AppendFormat(CultureInfo.InvariantCulture, "<option style=\"font-size:{0:F1}px;\"", fontSize);
                                if (selectedIndices.Contains(optionIndex)) html.Append(" selected");
                                html.AppendFormat(" value=\"{0}\">{0}</option>", System.Security.SecurityElement.Escape(label)).AppendLine();
                                optionIndex++;
                            }
                        } else {
                            foreach (string label in labels) {
                                html.AppendFormat(CultureInfo.InvariantCulture, "<option style=\"font-size:{0:F1}px;\"", fontSize);
                                if (label == selectedValue) html.Append(" selected");
                                html.AppendFormat(" value=\"{0}\">{0}</option>", System.Security.SecurityElement.Escape(label)).AppendLine();
                            }
                        }
                        html.AppendLine("</select>");
                    }
                } else if (widget["/FT"] == "/Tx") {
                    // Top-level text widgets are emitted only as empty controls; a field with a
                    // non-blank /DV or /V writes nothing here.
                    if (IncludeTextFields && !UseSpanForText) {
                        string defaultValue = Document.DecodeText(widget["/DV"]);
                        string value = Document.DecodeText(widget["/V"]);
                        if ((defaultValue == null || defaultValue.Trim().Length == 0) && (value == null || value.Trim().Length == 0)) {
                            double[] box = ParseBox(widget["/Rect"]);
                            double fontSize = box[3] - 5d;
                            if (fontSize > 12d * FontScaleFactor) fontSize = 10d * FontScaleFactor;
                            string flagsText = widget["/Ff"] ?? "0";
                            BitArray flags = new BitArray(new int[]{PdfUtil.ParseInt(flagsText)});
                            // Indices 12 and 13 are the multiline and password flags. Multiline
                            // wins and yields a textarea.
                            bool multiline = flags[12];
                            bool password = flags[13];
                            string inputType = multiline ? "" : password ? "password" : "text";
                            string name = System.Security.SecurityElement.Escape(Document.DecodeText(widget["/T"]));
                            if (multiline) html.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), fontSize, box[0], box[1], box[2], box[3], name}).AppendLine("</textarea>"); else html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" />", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), fontSize, box[0], box[1], box[2], box[3], name, inputType}).AppendLine();
                        }
                    }
                } else if (widget["/FT"] == "/Btn") {
                    string flagsText = widget["/Ff"] ?? "0";
                    BuildButtonHtml(widget, flagsText, html);
                }
            } else if (widget["/Parent"] != null) {
                // Only the object number of the parent reference is used.
                string parentRef = widget["/Parent"];
                parentRef = parentRef.Split(new char[]{' ', '\n'})[0];
                PdfDictionary parent = Document.GetDictionary(PdfUtil.ParseInt(parentRef));
                if (parent["/FT"] == "/Tx") {
                    if (IncludeTextFields || ExtractTextFields || RenderTextFields) {
                        double[] box = ParseBox(widget["/Rect"]);
                        double fontSize = box[3] - 5d;
                        if (fontSize > 12d * FontScaleFactor) fontSize = 10d * FontScaleFactor;
                        if (UseSpanForText) {
                            html.AppendFormat(CultureInfo.InvariantCulture, "<span class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), fontSize, box[0], box[1], box[2], box[3]});
                            string text = Document.DecodeText(parent["/DV"]);
                            // The default value is shown unless it is blank, in which case the
                            // current value is used; null becomes empty.
                            if (text == null || text.Trim().Length == 0) text = Document.DecodeText(parent["/V"]);
                            if (text == null) text = "";
                            html.Append(System.Security.SecurityElement.Escape(text)).AppendLine("</span>");
                        } else {
                            html.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), fontSize, box[0], box[1], box[2], box[3]});
                            string text = Document.DecodeText(parent["/DV"]);
                            if (text == null || text.Trim().Length == 0) text = Document.DecodeText(parent["/V"]);
                            if (text == null) text = "";
                            html.Append("\" name=\"").Append(System.Security.SecurityElement.Escape(Document.DecodeText(parent["/T"]))).Append("\">").Append(System.Security.SecurityElement.Escape(text)).AppendLine("</textarea>");
                        }
                    }
                } else if (parent["/FT"] == "/Btn") {
                    string flagsText = parent["/Ff"] ?? "0";
                    BuildButtonHtml(widget, flagsText, html);
                }
            }
        }
        return html.ToString();
    }

    /// <summary>
    /// Chooses the control from the field flags. Index 16, the pushbutton flag, gives a button
    /// captioned from /MK /CA; index 15, the radio flag, gives a radio input; anything else gives a
    /// checkbox. Each kind is gated by its own Include, Extract and Render flags.
    /// </summary>
    private void BuildButtonHtml(PdfDictionary widget, string flagsText, StringBuilder html) {
        BitArray flags = new BitArray(new int[]{PdfUtil.ParseInt(flagsText)});
        if (flags[16]) {
            if (IncludeButtons || ExtractButtons || RenderButtons) {
                double[] box = ParseBox(widget["/Rect"]);
                double fontSize = box[3] - 6d;
                if (fontSize > 10d * FontScaleFactor) fontSize = 10d * FontScaleFactor;
                PdfDictionary appearance = Document.ResolveDictionary(widget["/MK"]);
                string caption = appearance != null ? Document.DecodeText(appearance["/CA"]) : "";
                html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"button\" class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{7}\"/>", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), fontSize, box[0], box[1], box[2], box[3], System.Security.SecurityElement.Escape(Document.DecodeText(widget["/T"])), System.Security.SecurityElement.Escape(caption)}).AppendLine();
            }
            return;
        }
        if (flags[15]) {
            if (IncludeRadioButtons || ExtractRadioButtons || RenderRadioButtons) {
                double[] box = ParseBox(widget["/Rect"]);
                PdfDictionary parent = Document.ResolveDictionary(widget["/Parent"]);
                // Radio inputs are named after the parent field and compared against the parent's
                // /V. Without a parent, the widget's /T is used for both.
                string name = Document.DecodeText(parent != null ? parent["/T"] : widget["/T"]);
                string value = Document.DecodeText(parent != null ? parent["/V"] : widget["/T"]);
                value = value?.TrimStart('/');
                PdfDictionary appearance = Document.ResolveDictionary(widget["/AP"]);
                PdfDictionary normal = Document.ResolveDictionary(appearance["/N"]);
                // The on-state name is the first key of the normal appearance dictionary without
                // its slash, and the button is checked when the field value equals it.
                string onState = normal.GetFirstKey().TrimStart('/');
                string checkedAttr = value == onState ? " checked=\"checked\"" : "";
                // Radio and checkbox inputs are placed 4 pixels left of the rect.
                html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"radio\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" value=\"{5}\"{6} />", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), box[0] - 4d, box[1], box[3], System.Security.SecurityElement.Escape(name), System.Security.SecurityElement.Escape(onState), checkedAttr}).AppendLine();
            }
            return;
        }
        if (IncludeCheckBoxes || ExtractCheckBoxes || RenderCheckBoxes) {
            double[] box = ParseBox(widget["/Rect"]);
            string name = System.Security.SecurityElement.Escape(widget["/T"]);
            int state = 1;
            // A missing /AS counts as checked; only an explicit /Off clears the box.
            if (widget["/AS"] != null && widget["/AS"] == "/Off") state = 0;
            string checkedAttr = state == 1 ? "checked=\"checked\" " : "";
            html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"checkbox\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" {5}/>", new object[]{BuildRotationStyle(Rotation, box[2], box[3]), box[0] - 4d, box[1], box[3], name, checkedAttr}).AppendLine();
        }
    }

    /// <summary>
    /// Wraps overlay and content markup in a page div sized to the scaled page, between HTML
    /// comments carrying the 1-based page number, so pageIndex 0 yields page 1.
    /// </summary>
    public virtual string BuildPageHtml(int pageIndex) {
        StringBuilder html = new StringBuilder();
        double height = ScaleY * PageHeight;
        double width = ScaleX * PageWidth;
        html.AppendLine(string.Format("<!-- page {0} begin -->", pageIndex + 1)).AppendFormat(CultureInfo.InvariantCulture, "<div class=\"page\" style=\"width:{0:F1}px;height:{1:F1}px;\">", width, height).AppendLine().AppendLine(BuildOverlayHtml()).AppendLine(BuildContentHtml()).AppendLine("</div>").AppendLine(string.Format("<!-- page {0} end -->", pageIndex + 1)).AppendLine("<p></p>");
        return html.ToString();
    }

    /// <summary>
    /// Extracts items once and caches them; the third ExtractContent argument is false only under
    /// KeepWholeAnnotations.
    /// </summary>
    private List<ContentItem> GetPageItems() {
        if (pageItems == null) {
            if (KeepWholeAnnotations) {
                pageItems = ExtractContent(IncludeAll, false, false);
            } else {
                pageItems = ExtractContent(IncludeAll, false, true);
            }
        }
        return pageItems;
    }

    /// <summary>
    /// Sorts the page's items into text, raster images and vector runs, clipping each against the
    /// region unless the full page is shown. It then writes styled text spans followed by image and
    /// vector divs. Raster images are exported only under ForceRegenerate and vectors only under
    /// PreserveOriginal.
    /// </summary>
    private string BuildContentHtml() {
        bool fullPage = IsFullPageRegion();
        GetPageItems();
        ContentItem previous, item;
        List<ContentItem> textItems = new List<ContentItem>();
        List<KeyValuePair<ContentItem, string>> images = new List<KeyValuePair<ContentItem, string>>();
        List<ContentItem> vectors = new List<ContentItem>();
        double left = ClipLeft;
        double right = ClipRight;
        double bottom = ClipBottom;
        double top = ClipTop;
        double textBottom = ClipBottom;
        double textTop = ClipTop;
        // With a negative OffsetY the vertical text limits change sign, to match text matrices
        // shifted by PageHeight further down.
        if (OffsetY < 0d) {
            textBottom = -ClipBottom;
            textTop = -ClipTop;
        }
        ContentItem pendingVector = null;
        Bitmap canvas = null;
        StringBuilder html;
        for (int index = 0; index < pageItems.Count; index++) {
            item = pageItems[index];
            if (item.IsImage) {
                if (item.ImageId != -1) {
                    if (ForceRegenerate) {
                        // Outside the full-page case, an image is skipped when its origin lies
                        // outside the clip rectangle.
                        if (!fullPage && (item.StartMatrix[2, 0] < left || item.StartMatrix[2, 0] > right || item.StartMatrix[2, 1] < bottom || item.StartMatrix[2, 1] > top)) continue;
                        if ((item.IsInlineImage && !renderedInlineImageIds.Contains(item.InlineImageId)) || (!item.IsInlineImage && !renderedImageIds.Contains(item.ImageId))) {
                            string url = ExportImage(item, ref canvas);
                            if (url != "") {
                                if (item.IsInlineImage) renderedInlineImageIds.Add(item.InlineImageId); else renderedImageIds.Add(item.ImageId);
                                images.Add(new KeyValuePair<ContentItem, string>(item, url));
                            }
                        }
                    }
                } else {
                    // Vector items are painted onto the shared canvas without being saved. The
                    // latest one becomes the run's representative and later receives the saved
                    // image's tag.
                    if (PreserveOriginal) {
                        object tag = null;
                        RenderVectorItem(item, true, ref tag, item.InlineImageId, ref canvas);
                        item.Tag = tag;
                        pendingVector = item;
                    }
                }
            } else {
                // A non-image item ends a vector run. For PNG output the canvas is cropped, saved
                // and freed, and the representative item joins vectors; for other formats the
                // canvas keeps accumulating until the end of the page.
                if (pendingVector != null && imageKind == PdfUtil.ImageType.Png2) {
                    pendingVector.Tag = null;
                    bool saved = RenderVectorItem(null, false, ref pendingVector.Tag, pendingVector.InlineImageId, ref canvas);
                    if (saved) {
                        vectors.Add(pendingVector);
                    }
                    pendingVector = null;
                }
                if (OffsetY < 0d) {
                    // Changes the item's matrices in place, moving the text into the positive
                    // coordinate range.
                    item.StartMatrix.Y = PageHeight + item.StartMatrix.Y;
                    item.EndMatrix.Y = PageHeight + item.EndMatrix.Y;
                }
                // Without region clipping, text whose origin falls outside the clip bounds is
                // dropped whole.
                if (!ClipToRegion && (item.StartMatrix[2, 0] < left || item.StartMatrix[2, 0] > right || item.StartMatrix[2, 1] < textBottom || item.StartMatrix[2, 1] > textTop)) continue;
                bool blank = true;
                string text = item.Text;
                // Runs that are empty or contain only spaces are skipped.
                for (int k = 0; k < text.Length; k++) {
                    if (text[k] != ' ') {
                        blank = false;
                        break;
                    }
                }
                if (blank) continue;
                if (KeepWholeAnnotations) {
                    textItems.Add(item);
                } else if (!fullPage && ClipToRegion) {
                    Matrix2 current = item.StartMatrix.Clone();
                    Matrix2 previousMatrix;
                    double x = item.StartMatrix[2, 0];
                    double y = item.StartMatrix[2, 1];
                    FormFieldWidgets.ComputeRotatedOffset(Rotation, item, ref x, ref y);
                    bool started = false;
                    StringBuilder visibleText = new StringBuilder();
                    for (int k = 0; k < item.Advances.Count; k++) {
                        bool inside = false;
                        if (current[2, 0] >= left && current[2, 0] <= right && y >= textBottom && current[2, 1] <= textTop) inside = true; else if (started) {
                            item.EndMatrix = current.Clone();
                            break;
                        }
                        previousMatrix = current.Clone();
                        current = current.Translate((double)item.Advances[k]);
                        if (inside && current[2, 0] >= left && current[2, 0] <= right && y >= textBottom && current[2, 1] <= textTop) {
                            if (!started) {
                                started = true;
                                item.StartMatrix = previousMatrix.Clone();
                            }
                            visibleText.Append(item.Characters[k]);
                        } else if (started) {
                            item.EndMatrix = previousMatrix.Clone();
                            break;
                        }
                    }
                    if (visibleText.Length > 0) {
                        item.Text = visibleText.ToString();
                        textItems.Add(item);
                    }
                } else {
                    textItems.Add(item);
                }
            }
        }
        // Flushes a run still open at the end of the page, whatever the image format.
        if (pendingVector != null) {
            pendingVector.Tag = null;
            bool saved = RenderVectorItem(null, false, ref pendingVector.Tag, pendingVector.InlineImageId, ref canvas);
            if (saved) {
                vectors.Add(pendingVector);
            }
        }
        // Dropping the cache makes the next content pass extract the items again.
        pageItems = null;
        previous = null;
        html = new StringBuilder();
        for (int k = 0; k < textItems.Count; k++) {
            item = textItems[k];
            // A new span opens only when the style differs from the previous item, so consecutive
            // runs in the same style share one wrapper.
            if (!item.HasSameStyle(previous, true)) {
                if (previous != null) html.AppendLine("</span>");
                html.Append("<span style=\"");
                html.Append(BuildColorStyle(item));
                html.Append(BuildFontSizeStyle(item));
                html.Append(GetFontFamilyCss(item.Font));
                html.Append(item.Font.GetWeightCss());
                html.Append(item.Font.GetStyleCss());
                html.AppendLine("\">");
            }
            BuildTextHtml(ref item, ref previous, ref html);
            previous = item;
        }
        if (previous != null) html.AppendLine("</span>");
        // Image and vector divs follow all the text; their stacking comes from the z-index
        // classes, not from document order.
        if (ForceRegenerate) {
            for (int k = 0; k < images.Count; k++) {
                item = images[k].Key;
                html.Append(BuildImageHtml(item, item.Tag, images[k].Value));
            }
        }
        if (PreserveOriginal) {
            for (int k = 0; k < vectors.Count; k++) {
                item = vectors[k];
                html.Append(BuildImageHtml(item, item.Tag));
            }
        }
        PdfUtil.DisposeBitmap(ref canvas);
        return html.ToString();
    }

    /// <summary>
    /// Builds the list that the index-based accessors read. It holds page images with an object id
    /// whose origin lies inside the clip region, then image parts from the appearance streams of
    /// the listed annotation subtypes.
    /// </summary>
    private List<ContentItem> GetClickableItems() {
        if (clickableItems != null) {
            return clickableItems;
        }
        bool fullPage = IsFullPageRegion();
        double left = ClipLeft;
        double right = ClipRight;
        double bottom = ClipBottom;
        double top = ClipTop;
        GetPageItems();
        clickableItems = new List<ContentItem>();
        for (int index = 0; index < pageItems.Count; index++) {
            ContentItem item = pageItems[index];
            if (item.IsImage && item.ImageId != -1) {
                if (!fullPage && (item.StartMatrix.X < left || item.StartMatrix.X > right || item.StartMatrix.Y < bottom || item.StartMatrix.Y > top)) continue;
                clickableItems.Add(item);
            }
        }
        if (AnnotationDicts == null) {
            return clickableItems;
        }
        foreach (PdfDictionary annotation in AnnotationDicts) {
            if (annotation.HasSubtype("/Text") || annotation.HasSubtype("/Line") || annotation.HasSubtype("/Square") || annotation.HasSubtype("/Circle") || annotation.HasSubtype("/Polygon") || annotation.HasSubtype("/PolyLine") || annotation.HasSubtype("/Underline") || annotation.HasSubtype("/Squiggly") || annotation.HasSubtype("/StrikeOut") || annotation.HasSubtype("/Ink") || annotation.HasSubtype("/FileAttachment")) {
                string rect = annotation["/Rect"];
                // A /Rect given as an indirect reference is resolved before parsing.
                if (PdfUtil.IsIndirectReference(rect)) rect = Document.ResolveReference(rect).Trim();
                rect = rect.Substring(1, rect.Length - 2).Trim();
                string[] parts = rect.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                double x = 0d;
                double y = 0d;
                // Takes the smaller value of each coordinate pair, so [300 400 100 200] gives x
                // 100 and y 200 before the offsets are subtracted.
                if (PdfUtil.ParseDouble(parts[0]) < PdfUtil.ParseDouble(parts[2])) {
                    x = PdfUtil.ParseDouble(parts[0]) - OffsetX;
                } else {
                    x = PdfUtil.ParseDouble(parts[2]) - OffsetX;
                }
                if (PdfUtil.ParseDouble(parts[1]) < PdfUtil.ParseDouble(parts[3])) {
                    y = PdfUtil.ParseDouble(parts[1]) - OffsetY;
                } else {
                    y = PdfUtil.ParseDouble(parts[3]) - OffsetY;
                }
                string[] corners;
                List<ContentItem> items;
                // On transformed pages, the point is rotated about the page origin before the y
                // axis is flipped.
                if (IsTransformed) {
                    Matrix2 position = new Matrix2();
                    position[2, 0] = x;
                    position[2, 1] = y;
                    position = position.Rotate(OriginX, OriginY, Rotation);
                    x = position[2, 0];
                    y = position[2, 1];
                }
                y = PageHeight - y;
                items = null;
                corners = new string[parts.Length];
                parts.CopyTo(corners, 0);
                if (annotation["/AP"] != null) {
                    items = RenderAppearance(annotation, y, x, null);
                }
                if (items != null && items.Count > 0) {
                    foreach (ContentItem part in items) {
                        // Only appearance parts that are images with an object id or a decoded
                        // bitmap are kept.
                        if (part.IsImage && (part.ImageId >= 0 || part.Bitmap != null)) {
                            // The clip test uses the first two raw /Rect numbers, not the offset
                            // and rotated position computed above.
                            PdfPoint lowerLeft = new PdfPoint(PdfUtil.ParseDouble(corners[0]), PdfUtil.ParseDouble(corners[1]));
                            if (!fullPage && (lowerLeft.X < left || lowerLeft.X > right || lowerLeft.Y < bottom || lowerLeft.Y > top)) {
                                continue;
                            }
                            clickableItems.Add(part);
                        }
                    }
                }
            }
        }
        return clickableItems;
    }

    /// <summary>
    /// Builds the clickable list on first use.
    /// </summary>
    public int GetClickableCount() {
        if (clickableItems == null) {
            GetClickableItems();
        }
        return clickableItems.Count;
    }

    /// <summary>
    /// Makes the next accessor rebuild the clickable list from scratch.
    /// </summary>
    public void ResetClickableAnnotations() {
        clickableItems = null;
    }

    /// <summary>
    /// With original set, the image is returned at its native size. Otherwise it is rescaled to the
    /// placement's aspect and turned for quarter-turn placements. The caller owns the returned
    /// bitmap.
    /// </summary>
    public Bitmap GetAnnotationBitmap(int index, bool original) {
        if (clickableItems == null) {
            GetClickableItems();
        }
        if (original) {
            return LoadAnnotationBitmap(clickableItems[index]);
        }
        return GetNormalizedBitmap(clickableItems[index]);
    }

    /// <summary>
    /// Reads clickableItems directly, so another accessor must have built the list first.
    /// </summary>
    public PdfObject GetAnnotationSource(int index) {
        return clickableItems[index].GetXObject(Document);
    }

    /// <summary>
    /// With useMatrix, the rectangle spans from the start matrix translation to the end matrix
    /// translation, and has zero size when there is no end matrix. Otherwise it is the axis-aligned
    /// bounds of the item's four corners.
    /// </summary>
    public RectangleF GetAnnotationBounds(int index, bool useMatrix) {
        if (clickableItems == null) {
            GetClickableItems();
        }
        ContentItem item = clickableItems[index];
        if (useMatrix) {
            return new RectangleF((float)item.StartMatrix.X, (float)item.StartMatrix.Y, item.EndMatrix != null ? (float)(item.EndMatrix.X - item.StartMatrix.X) : 0f, item.EndMatrix != null ? (float)(item.EndMatrix.Y - item.StartMatrix.Y) : 0f);
        }
        PdfPoint[] corners = GetCorners(item);
        PointF[] points = new PointF[]{corners[0].ToPointF(), corners[1].ToPointF(), corners[2].ToPointF(), corners[3].ToPointF()};
        // The first point starts the figure and the other three are line segments.
        byte[] types = new byte[]{0, 1, 1, 1};
        GraphicsPath path = new GraphicsPath(points, types);
        return path.GetBounds();
    }

    /// <summary>
    /// Rescales the bitmap so its aspect matches the placement extents while keeping the larger
    /// pixel size, then applies the item's quarter-turn rotation.
    /// </summary>
    private Bitmap GetNormalizedBitmap(ContentItem item) {
        Bitmap bitmap = LoadAnnotationBitmap(item);
        if (bitmap == null) return null;
        Matrix2 matrix = item.StartMatrix.Clone();
        double factor;
        // A 50x80 bitmap placed 100 wide by 40 high is not wider than its placement but is taller,
        // so the factor is 80 / 40 = 2 and the result is 200x80.
        if (bitmap.Width > matrix.Width) factor = bitmap.Width / matrix.Width; else if (bitmap.Height > matrix.Height) factor = bitmap.Height / matrix.Height; else factor = bitmap.Width / matrix.Width;
        int width = Math.Max(1, PdfUtil.RoundToInt(matrix.Width * factor));
        int height = Math.Max(1, PdfUtil.RoundToInt(matrix.Height * factor));
        Bitmap scaled = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(scaled)) {
            FormFieldWidgets.ApplyRenderHints(graphics, SmoothingHint, InterpolationHint, PixelOffsetHint);
            if (imageKind == PdfUtil.ImageType.Png2) graphics.Clear(Color.Transparent); else graphics.Clear(Color.White);
            graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height));
        }
        PdfUtil.DisposeBitmap(ref bitmap);
        bitmap = scaled;
        // Any rotation that is flagged but is neither 90 nor 270 is treated as 180.
        if (item.IsRotated) {
            if (item.IsRotated90) {
                bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
            } else if (item.IsRotated270) {
                bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
            } else {
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
        }
        return bitmap;
    }

    /// <summary>
    /// Writes one text item. Field placeholders go to the text-field and checkbox builders, Type3
    /// glyphs are rendered by parsing each glyph's procedure, symbolic fonts without /Encoding have
    /// their characters remapped, and ordinary text becomes positioned spans.
    /// </summary>
    private void BuildTextHtml(ref ContentItem item, ref ContentItem previous, ref StringBuilder html) {
        if (item.FieldKind == Alignment.TextField) {
            BuildTextFieldHtml(ref item, ref html);
            return;
        }
        if (item.FieldKind == Alignment.CheckBox) {
            BuildCheckBoxHtml(ref item, ref html);
            return;
        }
        if (item.Font.Type == PDFCore.Font.FontType.Type3) {
            Matrix2 current = item.StartMatrix.Clone();
            // A font matrix with a unit diagonal is folded into the running position before the
            // glyphs advance.
            if (Math.Abs(item.Font.FontMatrix[0, 0]) == 1d && Math.Abs(item.Font.FontMatrix[1, 1]) == 1d) current = item.Font.FontMatrix * current;
            // Stops at the shorter of the code list and the advance list.
            for (int k = 0; k < Math.Min(item.CharCodes.Count, item.Advances.Count); k++) {
                Matrix2 glyphOrigin = current.Clone();
                current = current.Translate((double)item.Advances[k]);
                // Codes without a named glyph procedure still advance the position but draw
                // nothing.
                if (item.Font.CharProcNames[Convert.ToInt32(item.CharCodes[k])] != null) {
                    int objectNumber = (int)item.Font.CharProcObjects[item.Font.CharProcNames[Convert.ToInt32(item.CharCodes[k])]];
                    List<ContentItem> glyphItems = null;
                    AppearanceBuilder builder = new AppearanceBuilder(DocumentName, false, Rotation, OriginX, OriginY, PageHeight, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, PageTop, false);
                    // A minimal resource dictionary whose /Contents points at the glyph procedure
                    // object lets the appearance parser treat the glyph as a content stream.
                    PdfDictionary resources = new PdfDictionary("<</Resources <<>>>>");
                    resources.Add("/Contents", "[" + objectNumber.ToString() + " 0 obj]");
                    Matrix2 glyphMatrix = item.StartMatrix.Clone();
                    Matrix2 fontMatrix = item.Font.FontMatrix.Clone();
                    fontMatrix[0, 0] *= item.TextState.FontSize * (item.TextState.HorizontalScaling / 100d);
                    fontMatrix[1, 1] *= item.TextState.FontSize;
                    // The font matrix, scaled by font size and horizontal scaling, is applied
                    // unless it reduces to a plain plus or minus 1 scale with no skew; in that
                    // case only the glyph origin is used.
                    if (!(Math.Abs(fontMatrix[0, 0]) == 1d && Math.Abs(fontMatrix[1, 1]) == 1d && fontMatrix[0, 1] == 0d) || !(fontMatrix[1, 0] == 0d)) {
                        glyphMatrix *= fontMatrix;
                        glyphMatrix[2, 0] = fontMatrix.X + glyphOrigin.X;
                        glyphMatrix[2, 1] = fontMatrix.Y + glyphOrigin.Y;
                    } else {
                        glyphMatrix[2, 0] = glyphOrigin.X;
                        glyphMatrix[2, 1] = glyphOrigin.Y;
                    }
                    builder.IsType3Glyph = true;
                    glyphItems = builder.ParseContent(ref resources, ref Document, false, glyphMatrix, item.GraphicsState.FillColor, item.GraphicsState.StrokeColor, false, null, null);
                    ContentItem previousGlyph = null;
                    Bitmap glyphCanvas = null;
                    foreach (ContentItem glyphItem in glyphItems) {
                        ContentItem currentGlyph = glyphItem;
                        // Glyph text recurses through this method. Vector parts are saved as their
                        // own images, and raster parts are exported from a clone of the glyph
                        // item.
                        if (!glyphItem.IsImage) BuildTextHtml(ref currentGlyph, ref previousGlyph, ref html); else if (glyphItem.IsVector) {
                            object tag = null;
                            bool saved = RenderVectorItem(glyphItem, false, ref tag, glyphItem.InlineImageId, ref glyphCanvas);
                            if (saved) {
                                glyphItem.Text = BuildImageHtml(glyphItem, tag);
                                html.Append(glyphItem.Text);
                            }
                            // Each vector glyph part gets its own canvas, which is freed after it
                            // is saved.
                            PdfUtil.DisposeBitmap(ref glyphCanvas);
                        } else {
                            ContentItem copy = glyphItem.Clone();
                            string url = ExportImage(copy, ref glyphCanvas);
                            if (url != "") {
                                copy.Text = BuildImageHtml(copy, copy.Tag, url);
                                html.Append(copy.Text);
                            }
                        }
                        previousGlyph = currentGlyph;
                    }
                }
            }
            return;
        }
        // Symbolic fonts without an /Encoding have each character passed through the font's
        // symbolic mapping before output.
        if (item.Font.IsSymbolic && item.Font.Dictionary["/Encoding"] == null) {
            StringBuilder mapped = new StringBuilder();
            string text = item.Text;
            for (int k = 0; k < text.Length; k++) {
                char ch = text[k];
                mapped.Append(item.Font.MapSymbolicChar(ch));
            }
            item.Text = mapped.ToString();
        }
        if (KeepWholeAnnotations) {
            Matrix2 current = item.StartMatrix.Clone();
            Matrix2 start;
            // A negative font size mirrors the run horizontally before the glyph positions are
            // stepped.
            if (item.TextState.FontSize < 0d) {
                Matrix2 flip = new Matrix2();
                flip[0, 0] = -1d;
                flip[1, 1] = 1d;
                current = flip * current;
            }
            for (int k = 0; k < item.Advances.Count; k++) {
                bool inside = current[2, 0] >= ClipLeft && current[2, 0] <= ClipRight && current[2, 1] >= ClipBottom && current[2, 1] <= ClipTop;
                start = current.Clone();
                current = current.Translate((double)item.Advances[k]);
                // Each non-space glyph whose start and end lie inside the clip bounds gets its own
                // span; when ClipToRegion is off, every non-space glyph does.
                if (!ClipToRegion || inside && current[2, 0] >= ClipLeft && current[2, 0] <= ClipRight && current[2, 1] >= ClipBottom && current[2, 1] <= ClipTop) {
                    if (item.Characters[k] == ' ') continue;
                    html.AppendFormat("<span class=\"text\" style=\"{0}{1}{2}\">", BuildTextTransformStyle(start, item, current), BuildPositionStyle(current, item, start), GetTextDecorationCss(item)).Append(PdfUtil.EscapeHtml(item.Characters[k].ToString())).AppendLine("</span>");
                }
            }
        } else {
            // One span covers the whole run, with its transform and position taken from the start
            // and end matrices.
            html.AppendFormat("<span class=\"text\" style=\"{0}{1}{2}\">", BuildTextTransformStyle(item.StartMatrix, item, item.EndMatrix), BuildPositionStyle(item.EndMatrix, item, item.StartMatrix), GetTextDecorationCss(item)).Append(PreserveSpaces ? PdfUtil.PreserveSpacing(PdfUtil.EscapeHtml(item.Text)) : PdfUtil.EscapeHtml(item.Text)).AppendLine("</span>");
        }
    }

    /// <summary>
    /// Places a checkbox input at the item's position, converted the same way as text fields; a
    /// FieldValue of 1 marks it checked.
    /// </summary>
    private void BuildCheckBoxHtml(ref ContentItem item, ref StringBuilder html) {
        if (!(IncludeCheckBoxes || ExtractCheckBoxes || RenderCheckBoxes)) {
            return;
        }
        double x = item.StartMatrix.X - OffsetX;
        double y = item.StartMatrix.Y - OffsetY;
        // Width comes from the horizontal extent and height from the absolute vertical extent,
        // both scaled to pixels.
        double width = (item.EndMatrix.X - item.StartMatrix.X) * ScaleX;
        double height = Math.Abs((item.EndMatrix.Y - item.StartMatrix.Y) * ScaleY);
        int angle;
        double shiftX, shiftY, left, top;
        if (IsTransformed) {
            Matrix2 position = new Matrix2();
            position[2, 0] = x;
            position[2, 1] = y;
            position = position.Rotate(OriginX, OriginY, Rotation);
            x = position[2, 0];
            y = position[2, 1];
        }
        y = PageHeight - y;
        angle = Rotation;
        // Rotations above 90 are expressed as negatives for the offset helpers, so 180 becomes
        // -180 and 270 becomes -90.
        if (angle > 90) angle -= 360;
        shiftX = ComputeRotatedOffsetX(angle, width, height);
        shiftY = ComputeRotatedOffsetY(angle, width, height);
        left = ScaleX * (x + RotatedOffsetX) + shiftX;
        top = ScaleY * (y + RotatedOffsetY) + shiftY + PageTop;
        html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"checkbox\" class=\"control\"style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\"", new object[]{BuildRotationStyle(Rotation, width, height), left - 2d, top, height, System.Security.SecurityElement.Escape(item.FieldName)});
        if (item.FieldValue == 1) {
            html.Append(" checked=\"true\"");
        }
        html.AppendLine("/>");
    }

    /// <summary>
    /// Places a text field at the item's position as a span, textarea or input, depending on
    /// UseSpanForText and the field flags, with the same font-size cap as widget fields.
    /// </summary>
    private void BuildTextFieldHtml(ref ContentItem item, ref StringBuilder html) {
        if (!(IncludeTextFields || ExtractTextFields || RenderTextFields)) {
            return;
        }
        double x = item.StartMatrix.X - OffsetX;
        double y = item.StartMatrix.Y - OffsetY;
        double width = (item.EndMatrix.X - item.StartMatrix.X) * ScaleX;
        double height = Math.Abs((item.EndMatrix.Y - item.StartMatrix.Y) * ScaleY);
        int angle;
        double shiftX, shiftY, left, top, fontSize;
        Matrix2 position;
        if (IsTransformed) {
            position = new Matrix2();
            position[2, 0] = x;
            position[2, 1] = y;
            position = position.Rotate(OriginX, OriginY, Rotation);
            x = position[2, 0];
            y = position[2, 1];
        }
        y = PageHeight - y;
        angle = Rotation;
        if (angle > 90) angle -= 360;
        shiftX = ComputeRotatedOffsetX(angle, width, height);
        shiftY = ComputeRotatedOffsetY(angle, width, height);
        // The position is rounded to one decimal before formatting.
        left = Math.Round(ScaleX * (x + RotatedOffsetX) + shiftX, 1);
        top = Math.Round(ScaleY * (y + RotatedOffsetY) + shiftY + PageTop, 1);
        fontSize = height - 5d;
        if (fontSize > 12d * FontScaleFactor) fontSize = 10d * FontScaleFactor;
        if (UseSpanForText) {
            html.AppendFormat(CultureInfo.InvariantCulture, "<span class=\"text\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">", new object[]{BuildRotationStyle(Rotation, width, height), fontSize, left, top, width, height}).Append(System.Security.SecurityElement.Escape(item.Text)).Append("</span>");
            return;
        }
        bool multiline = (item.FieldFlags & AnnotationFlags.Multiline) != 0;
        bool password = (item.FieldFlags & AnnotationFlags.Password) != 0;
        string inputType = multiline ? "" : password ? "password" : "text";
        if (multiline) {
            html.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">", new object[]{BuildRotationStyle(Rotation, width, height), fontSize, left, top, width, height, System.Security.SecurityElement.Escape(item.FieldName)}).Append(System.Security.SecurityElement.Escape(item.Text)).AppendLine("</textarea>");
        } else {
            html.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{8}\" />", new object[]{BuildRotationStyle(Rotation, width, height), fontSize, left, top, width, height, System.Security.SecurityElement.Escape(item.FieldName), inputType, System.Security.SecurityElement.Escape(item.Text)}).AppendLine();
        }
    }

    /// <summary>
    /// Returns CSS that rotates an element about its top-left corner and translates it so the
    /// rotated box stays in its original place. The rule is repeated in the standard and
    /// vendor-prefixed forms and as the legacy matrix filter. Rotations of 0 and 360 give an empty
    /// string.
    /// </summary>
    private string BuildRotationStyle(int rotation, double width, double height) {
        string style = "";
        int angle = rotation;
        double translateY, translateX, radians, rotationRadians;
        string translate;
        double m11, m12, m21, m22;
        CultureInfo culture;
        if (angle > 90) angle -= 360;
        if (angle == 0) return "";
        translateY = 0d;
        translateX = 0d;
        radians = angle * Math.PI / 180d;
        rotationRadians = rotation * Math.PI / 180d;
        // For 90 degrees with height 20, distance is 20, translateY is -20 and translateX is about
        // 0, giving translate(0px, -20px).
        if (angle > 0 && !(angle > 90)) {
            double distance = height * Math.Sin(radians);
            translateY = -1d * distance * Math.Sin(radians);
            translateX = distance * Math.Cos(radians);
        }
        // For 270 degrees, folded to -90, with width 100: distance is 100, translateX is -100 and
        // translateY is about 0, giving translate(-100px, 0px).
        if (angle < 0 && !(angle < -90)) {
            double distance = -1d * width * Math.Sin(radians);
            translateX = distance * Math.Sin(radians);
            translateY = distance * Math.Cos(radians);
        }
        if (angle < -90 && !(angle < -180)) {
            double adjusted = 180d + angle;
            double adjustedRadians = adjusted * Math.PI / 180d;
            double across = width * Math.Cos(adjustedRadians);
            double along = width * Math.Sin(adjustedRadians) + height * Math.Cos(adjustedRadians);
            translateY = -1d * across * Math.Sin(radians);
            translateX = across * Math.Cos(radians);
            translateY += along * Math.Cos(radians);
            translateX += along * Math.Sin(radians);
        }
        if (angle < -180 && !(angle < -270)) {
            double across = -1d * (width * Math.Cos(radians)) + height * Math.Sin(radians);
            double along = -1d * height * Math.Cos(radians);
            translateY = -1d * across * Math.Sin(radians);
            translateX = across * Math.Cos(radians);
            translateY += along * Math.Cos(radians);
            translateX += along * Math.Sin(radians);
        }
        translate = ((int)Math.Round(translateX, 0)).ToString() + "px, " + ((int)Math.Round(translateY, 0)).ToString() + "px";
        // The rotate uses the original rotation value, while the translate was computed from the
        // folded angle.
        style = "transform-origin:0px 0px;transform:rotate(" + rotation.ToString() + "deg) translate(" + translate + ");";
        style = style + "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + rotation.ToString() + "deg) translate(" + translate + ");";
        style = style + "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + rotation.ToString() + "deg) translate(" + translate + ");";
        style = style + "-o-transform-origin:0px 0px;-o-transform:rotate(" + rotation.ToString() + "deg) translate(" + translate + ");";
        m11 = Math.Round(Math.Cos(rotationRadians), 12);
        m12 = -1d * Math.Round(Math.Sin(rotationRadians), 12);
        m21 = Math.Round(Math.Sin(rotationRadians), 12);
        m22 = Math.Round(Math.Cos(rotationRadians), 12);
        culture = CultureInfo.InvariantCulture;
        style = style + "filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + m11.ToString(culture) + ", M12=" + m12.ToString(culture) + ", M21=" + m21.ToString(culture) + ", M22=" + m22.ToString(culture) + ", sizingMethod='auto expand');";
        return style;
    }

    /// <summary>
    /// Finds the rotation of a text run from the font matrix combined with the start matrix, and
    /// returns BuildRotationStyle for the run's on-screen length and scaled font size. Text in
    /// render mode 3 is also made fully transparent. Without a font or font matrix the result is
    /// empty.
    /// </summary>
    private string BuildTextTransformStyle(Matrix2 start, ContentItem item, Matrix2 end) {
        FontInfo font = item.Font;
        bool missing;
        if (font == null) {
            missing = true;
        } else {
            missing = item.Font.FontMatrix == null;
        }
        if (missing) {
            return string.Empty;
        }
        Matrix2 fontMatrix = item.Font.FontMatrix.Clone();
        double fontSize, dx, dy, length;
        int angle;
        string style;
        // Type3 fonts with between 1 and 160 units per em have their matrix diagonal scaled by
        // 100, and fonts above 160 units by 1000, so a diagonal of 0.001 becomes 1.
        if (item.Font.UnitsPerEm > 1d && item.Font.UnitsPerEm < 160d && item.Font.Type == PDFCore.Font.FontType.Type3) {
            fontMatrix[0, 0] *= 100d;
            fontMatrix[1, 1] *= 100d;
        } else if (item.Font.UnitsPerEm > 160d) {
            fontMatrix[0, 0] *= 1000d;
            fontMatrix[1, 1] *= 1000d;
        }
        fontMatrix[0, 0] *= item.TextState.FontSize * (item.TextState.HorizontalScaling / 100d);
        fontMatrix[1, 1] *= item.TextState.FontSize;
        fontMatrix *= start.Clone();
        fontSize = GetScaledFontSize(item);
        dx = (end[2, 0] - start[2, 0]) * ScaleX;
        dy = (end[2, 1] - start[2, 1]) * ScaleY;
        // A start at (100, 200) and an end at (130, 240) at scale 1 give dx 30, dy 40 and length
        // 50.
        length = Math.Sqrt(Math.Pow(dx, 2d) + Math.Pow(dy, 2d));
        angle = fontMatrix.RotationAngle;
        style = item.TextState.RenderMode != 3d ? string.Empty : "opacity:0;filter:alpha(opacity=0);";
        style += BuildRotationStyle(angle, length, fontSize);
        return style;
    }

    /// <summary>
    /// Detects script and data schemes after dropping spaces and control characters and
    /// lowercasing, so " Java Script:x" still matches. Null returns false.
    /// </summary>
    private static bool IsScriptUri(string uri) {
        if (uri == null) return false;
        StringBuilder compact = new StringBuilder(uri.Length);
        foreach (char ch in uri) {
            if (ch > ' ') compact.Append(ch);
        }
        string value = compact.ToString().ToLowerInvariant();
        return value.StartsWith("javascript:", StringComparison.Ordinal) || value.StartsWith("vbscript:", StringComparison.Ordinal) || value.StartsWith("data:", StringComparison.Ordinal);
    }

    private static string EscapeScriptString(string value) {
        if (value == null) return string.Empty;
        StringBuilder escaped = new StringBuilder(value.Length);
        foreach (char ch in value) {
            if (ch < ' ' || ch == '\\' || ch == '\'' || ch == '"' || ch == '<' || ch == '>' || ch == '&' || ch == '\u2028' || ch == '\u2029') escaped.Append("\\u").Append(((int)ch).ToString("x4", CultureInfo.InvariantCulture)); else escaped.Append(ch);
        }
        return escaped.ToString();
    }

    /// <summary>
    /// Builds the style block for the page classes with their z-index values. Braces are doubled
    /// for string.Format, and extraCss is appended as-is after the built-in rules, or nothing when
    /// it is null or empty.
    /// </summary>
    public static string BuildStyleSheet(string extraCss) {
        string template = "<style>\r\n.page {{ background-color:white; position:relative; z-index:{0}; }}\r\n.vector {{ position:absolute; z-index:{1}; }}\r\n.image {{ position:absolute; z-index:{2}; }}\r\n.text {{ position:absolute; z-index:{3}; opacity:inherit; white-space:nowrap; }}\r\n.annotation {{ position:absolute; z-index:{4}; }}\r\n.control {{ position:absolute; z-index:{5}; }}\r\n.annotation2 {{ position:absolute; z-index:{6}; }}\r\n.dummyimg {{ vertical-align: top; border: none; }}\r\n{7}\r\n</style>";
        return string.Format(template, new object[]{ZIndexPage, ZIndexVector, ZIndexImage, ZIndexText, ZIndexAnnotation, ZIndexControl, 7, !string.IsNullOrEmpty(extraCss) ? extraCss : string.Empty});
    }
}
