/*
 * Renders pages of the loaded PDF document into GDI+ bitmaps and writes them as single images or
 * as multipage TIFF files. Every public entry point leads to RenderPage. RenderPage checks the
 * licence state, the document and the page index, then sizes a 24 bpp canvas from a target
 * resolution or pixel size and lets the PDF converter draw on it. After drawing it rotates the
 * page, adds a watermark when unregistered, reduces bit depth and sets the DPI. Single-image saves
 * pass the bitmap to SaveImage for encoding; multipage TIFFs go through SaveTiffPages, which
 * either writes JPEG-compressed strips through LibTiff or chains GDI+ frame saves. Font smoothing
 * is set on a static wrapper, so its value is shared by every render in the process.
 */
namespace Bytescout.PDFRenderer
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing.Printing;
    using System.Drawing.Text;
    using System.IO;
    using System.Reflection.Emit;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using BitMiracle.LibTiff.Classic;
    using PDFCore.Converter;
    using PDFCore.Utils;

    /// <summary>
    /// Exposes the class to COM with an automatically generated dual interface. Overloads marked
    /// ComVisible(false), which take a Stream or return an Image, stay hidden from COM clients, so
    /// those clients use the file-name overloads.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class RasterRenderer : BaseRenderer, IRasterRenderer
    {
        public RasterRenderer()
        {
        }

        /// <summary>
        /// Passes the registration name and key to the base class, whose Registration state
        /// RenderPage later checks to refuse rendering or add a watermark.
        /// </summary>
        public RasterRenderer(string registrationName, string registrationKey) : base(registrationName, registrationKey)
        {
        }

        [ComVisible(false)]
        public System.Drawing.Image GetImage(int pageIndex, float renderingResolution)
        {
            // A null options argument makes RenderPage fall back to the renderer's default
            // options.
            return this.GetImage(pageIndex, renderingResolution, null);
        }

        [ComVisible(false)]
        public System.Drawing.Image GetImage(int pageIndex, float renderingResolution, RenderingOptions renderingOptions)
        {
            // Width and height of -1 select the resolution branch in RenderPage, so the pixel size
            // follows from the page size and renderingResolution.
            return this.RenderPage(pageIndex, renderingResolution, -1, -1, renderingOptions);
        }

        [ComVisible(false)]
        public System.Drawing.Image GetImage(int pageIndex, int width, int height)
        {
            return this.GetImage(pageIndex, width, height, null);
        }

        [ComVisible(false)]
        public System.Drawing.Image GetImage(int pageIndex, int width, int height, RenderingOptions renderingOptions)
        {
            // The 96 dpi matters only when both width and height are zero or negative, and
            // RenderPage then sizes the page at 96 dpi. With a positive width or height, the
            // resolution is derived from the requested pixels instead.
            return this.RenderPage(pageIndex, 96f, width, height, renderingOptions);
        }

        /// <summary>
        /// Produces one page as a new Bitmap that the caller must dispose. The steps run in a fixed
        /// order: draw at 24 bpp, invert for night mode, copy and rotate, add the watermark, then
        /// convert bit depth. Rotation and watermark therefore act on full-colour pixels, and the
        /// final conversion includes them.
        /// </summary>
        private System.Drawing.Image RenderPage(int pageIndex, float renderingResolution, int width, int height, RenderingOptions renderingOptions)
        {
            // A registered renderer whose licence is not valid refuses to render; an unregistered
            // renderer continues and gets a watermark further down.
            if (this.Registration.IsRegistered && !this.Registration.IsLicenseValid)
            {
                throw new PDFRendererException(StringDecryptor.DecryptString("", 63196));
            }
            if (this.document == null)
            {
                throw new PDFRendererException(StringDecryptor.DecryptString("\x1729\x2773\x2361\xc54a\acba\xe437\ufab3\xc2ef\xc1d7\xc929\xb036\x32c3\x44ad\xb435\xbc8a\x53cf\x4dbd\x1f56\x8916\x7919\x618e\x4925\xc3ca\x4fbf\x718b\x2786\x3090\x8b2b\ue3da\xce0b\x49b6\x2f4f\x40fc\xcb97\x9b5d\xf107\x0c8d\x5349\x1de8", 59966));
            }
            if (!BitmapFilters.IsValidIndex(this.document.Pages, pageIndex))
            {
                throw new IndexOutOfRangeException(StringDecryptor.DecryptString("\x1729\x2774\x2365\xc549\xac90\xe466\ufad2\xc2a4\xc1d5\xc93f\xb02d\x32c8\x44b0\xb429\xbcdf\x53ce\x4da3\x1f6b\x891a\x6104\x4912\xc3dd\x4feb\x71dd\x2794\x3099\x8b2c\ue3dc\xce48\x49ed\x2f4e\x40fb\xcb94\x9b50\xf103\x0c81\x5341\x1dbc\x4f33\xd437", 58284));
            }
            // Null options fall back to the renderer's default options object, which goes through
            // PrepareRenderingOptions before any option is read.
            if (renderingOptions == null)
            {
                renderingOptions = this._defaultRenderingOptions;
            }
            this.PrepareRenderingOptions(renderingOptions);
            try
            {
                // Creates a converter for the single page by its id; the using block disposes it
                // on every exit, including the throw for a protected document.
                using (PDFImageConverter renderer = PDFImageConverter.getImagePage(this.document.Pages[pageIndex].Id, this.document, PDFUtils.ImageType.png))
                {
                    // Routes converter progress to OnProgress, through which progress listeners
                    // can cancel the render.
                    renderer.ProgressReport = new PDFConverterBase.ProgressReportCallback(this.OnProgress);
                    renderer.FilterByExtractionAreaOnParsing = true;
                    // The extraction area from the base class is applied before the size
                    // calculation below reads renderer.Width and renderer.Height.
                    this.ApplyExtractionArea(renderer, base.ExtractionAreaInternal);
                    int pixelWidth = 0;
                    int pixelHeight = 0;
                    // Page width over height, used only to derive the missing dimension when just
                    // one of width or height is positive.
                    double aspectRatio = (renderer.Width / renderer.Height);
                    float resolution = 0f;
                    // A positive width wins. The height is taken as given or derived from the
                    // aspect ratio, and the resolution comes from the width alone, so a width and
                    // height of another ratio stretch the page. With renderer.Width counted at 72
                    // per inch, as the conversions here treat it, a 612-unit page asked for at
                    // 1224 pixels gets 1224 / 612 * 72 = 144 dpi.
                    if (width > 0)
                    {
                        pixelWidth = width;
                        pixelHeight = (height > 0) ? height : BitmapFilters.RoundToInt(width / aspectRatio);
                        resolution = (float) (((width / renderer.Width) * 72.0) * 1.0);
                    }
                    else if (height > 0)
                    {
                        // Reached only when width is not positive, so the width always comes from
                        // height times the aspect ratio, and the resolution comes from the height.
                        pixelWidth = (width > 0) ? width : BitmapFilters.RoundToInt(height * aspectRatio);
                        pixelHeight = height;
                        resolution = (float) (((pixelHeight / renderer.Height) * 72.0) * 1.0);
                    }
                    else
                    {
                        // With neither size given, pixels are page units / 72 * dpi: a 612 by 792
                        // page at 150 dpi becomes 1275 by 1650 pixels.
                        pixelWidth = BitmapFilters.RoundToInt((renderer.Width / 72.0) * renderingResolution);
                        pixelHeight = BitmapFilters.RoundToInt((renderer.Height / 72.0) * renderingResolution);
                        resolution = renderingResolution;
                    }
                    // The page is always drawn on an opaque 24 bpp canvas cleared to white; other
                    // bit depths are produced only afterwards by conversion.
                    Bitmap image = new Bitmap(pixelWidth, pixelHeight, PixelFormat.Format24bppRgb);
                    Graphics graphics = Graphics.FromImage(image);
                    try
                    {
                        graphics.Clear(Color.White);
                        renderer.EnableTextLayer = renderingOptions.RenderTextObjects;
                        renderer.EnableImagesLayer = renderingOptions.RenderImageObjects;
                        renderer.EnableVectorImagesLayer = renderingOptions.RenderVectorObjects;
                        renderer.notCurve = !renderingOptions.RenderCurveVectorObjects;
                        renderer.OutputPageWidth = pixelWidth;
                        // The option enums are cast straight to the converter's quality enum, so
                        // both must keep the same underlying values.
                        renderer.VectorSmoothingMode = ((PDFCore.Converter.GraphicsTransformationQuality) renderingOptions.VectorSmoothingMode);
                        renderer.ImageInterpolationMode = ((PDFCore.Converter.GraphicsTransformationQuality) renderingOptions.ImageInterpolationMode);
                        renderer.TextSmoothingMode = ((PDFCore.Converter.GraphicsTransformationQuality) renderingOptions.TextSmoothingMode);
                        // FTWrapper.FontSmoothingMode is static, so the value set here holds for
                        // every later render in the process until set again. High-speed text
                        // selects monochrome glyphs; otherwise the hinting option decides. A
                        // hinting value other than the two listed leaves the previous setting in
                        // place.
                        if (renderingOptions.TextSmoothingMode == GraphicsTransformationQuality.HighSpeed)
                        {
                            PDFCore.Font.FTWrapper.FontSmoothingMode = PDFCore.Font.FontSmoothingMode.Mono;
                        }
                        else
                        {
                            switch (renderingOptions.FontHintingMode)
                            {
                                case FontHintingMode.Default:
                                    PDFCore.Font.FTWrapper.FontSmoothingMode = PDFCore.Font.FontSmoothingMode.Default;
                                    break;

                                case FontHintingMode.Stronger:
                                    PDFCore.Font.FTWrapper.FontSmoothingMode = PDFCore.Font.FontSmoothingMode.Stronger;
                                    break;
                            }
                        }
                        // A protected document is not parsed at all; the page shows only a gray
                        // notice at pixel 30, 30. PasswordRejected picks one of two notices. When
                        // the password was not rejected and the document lists no user passwords,
                        // rendering throws instead.
                        if (this.document.IsPasswordProtected)
                        {
                            string message = null;
                            if (this.document.PasswordRejected)
                            {
                                message = StringDecryptor.DecryptString("\x1708\x2752\x2351\xc558\acc5\xe468\ufacb\xc2af\xc1c4\xc903\xb027\x32f1\x442f\xb41a\xbce3\x532f\x4db1\x1f78\x892f\x6109\x490f\xc399\x4fbb\x71de\x279e\x30a7\x8b3e\uf32e\xce44\x49ea\x2f0a\x407f\xcb80\x9b4a\xf021\x0cd0", 63469);
                            }
                            else
                            {
                                if (this.document.UserPasswords.Count <= 0)
                                {
                                    throw new PDFRendererException("An unknown error has occurred");
                                }
                                message = StringDecryptor.DecryptString("\x1706\x2754\x2335\xc54a\acde\xe410\ufadf\xc2e7\xc1cb\xc96b\xb039\x3280\x4436\xb40a\xbcf0", 63631);
                            }
                            // The font size is resolution / 9 pixels, which is 8 points at any
                            // resolution: 16 pixels at 144 dpi, 8 pixels at 72 dpi.
                            using (System.Drawing.Font messageFont = new System.Drawing.Font(StringDecryptor.DecryptString("\x170e\x274c\x235b\xc540\acec\xe437\ufabc\xc2ab", 57588), 0.11111111f * resolution, FontStyle.Regular, GraphicsUnit.Pixel))
                            {
                                using (Brush brush = new SolidBrush(Color.Gray))
                                {
                                    graphics.DrawString(message, messageFont, brush, 30f, 30f);
                                }
                            }
                        }
                        else
                        {
                            // Graphics and bitmap go by reference, so the converter may replace
                            // either. The code after this line uses whichever it leaves, and the
                            // finally block disposes that Graphics.
                            renderer.Parse(ref graphics, ref image);
                            if (renderingOptions.NightMode)
                            {
                                // Inversion runs on the 24 bpp bitmap before any bit-depth
                                // conversion, so 1-bit and palette output is made from the
                                // inverted pixels.
                                InvertColors(image);
                            }
                        }
                    }
                    finally
                    {
                        // Disposed before the bitmap is copied and rotated and later gets a new
                        // Graphics for the watermark.
                        graphics.Dispose();
                    }
                    // Mono's libgdiplus corrupts its heap when it turns by 90 or 270 degrees a 24 bpp bitmap that a Graphics has drawn on; a copy turns safely
                    Bitmap drawnImage = image;
                    image = drawnImage.Clone(new Rectangle(0, 0, drawnImage.Width, drawnImage.Height), drawnImage.PixelFormat);
                    drawnImage.Dispose();
                    // Rotation comes before the watermark, so the watermark is centred on the
                    // final output size, with width and height swapped for quarter turns.
                    image.RotateFlip(renderingOptions.RotateFlipType);
                    ImageBitsPerPixel imageBitsPerPixel = renderingOptions.ImageBitsPerPixel;
                    // CCITT Group 3 and 4 are bilevel TIFF compressions, so choosing either forces
                    // 1-bit output whatever ImageBitsPerPixel says.
                    if ((renderingOptions.TIFFCompression == TIFFCompression.CCITT3) || (renderingOptions.TIFFCompression == TIFFCompression.CCITT4))
                    {
                        imageBitsPerPixel = ImageBitsPerPixel.BPP1;
                    }
                    if (!this.Registration.IsRegistered)
                    {
                        // The watermark uses the same resolution-scaled size as the password
                        // notice. It is rotated 45 degrees counter-clockwise about the page
                        // centre, with the text centred on that point.
                        string watermark = this.Registration.GetWatermarkText();
                        StringFormat format = new StringFormat();
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;
                        using (Graphics watermarkGraphics = Graphics.FromImage(image))
                        {
                            using (Font font = new Font(StringDecryptor.DecryptString("\x170e\x274c\x235b\xc540\acec\xe437\ufabc\xc2ab", 57588), 0.11111111f * resolution, FontStyle.Bold, GraphicsUnit.Pixel))
                            {
                                watermarkGraphics.SmoothingMode = SmoothingMode.HighQuality;
                                watermarkGraphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                                // One-bit output gets solid black and any other depth gets red at
                                // alpha 0x80, about half opacity. Brushes.Black is a shared system
                                // brush, so only the brush created here is disposed below.
                                Brush watermarkBrush = (imageBitsPerPixel == ImageBitsPerPixel.BPP1) ? Brushes.Black : new SolidBrush(Color.FromArgb(0x80, Color.Red));
                                PointF center = new PointF(((float) image.Width) / 2f, ((float) image.Height) / 2f);
                                watermarkGraphics.TranslateTransform(center.X, center.Y);
                                watermarkGraphics.RotateTransform(-45f);
                                watermarkGraphics.DrawString(watermark, font, watermarkBrush, 0f, 0f, format);
                                watermarkGraphics.ResetTransform();
                                if (watermarkBrush != Brushes.Black)
                                {
                                    watermarkBrush.Dispose();
                                }
                            }
                        }
                    }
                    // A depth not listed here keeps the 24 bpp bitmap as it is.
                    switch (imageBitsPerPixel)
                    {
                        case ImageBitsPerPixel.BPP1:
                            // Otsu works on a grayscale copy. It picks the histogram threshold
                            // that best separates dark from light pixels, applies it, then clones
                            // the result into 1bpp indexed and disposes both 24 bpp bitmaps. An
                            // algorithm value other than the two handled leaves the image at 24
                            // bpp.
                            if (renderingOptions.OneBitConversionAlgorithm == OneBitConversionAlgorithm.OtsuThreshold)
                            {
                                Bitmap bitmap = (Bitmap) image.Clone();
                                BitmapFilters.ThresholdFilters.ConvertToGrayscale(bitmap);
                                int threshold = BitmapFilters.ThresholdFilters.ComputeOtsuThreshold(bitmap);
                                BitmapFilters.ThresholdFilters.ApplyThreshold(bitmap, threshold);
                                Bitmap buf = bitmap.Clone(new Rectangle(0, 0, image.Width, image.Height), PixelFormat.Format1bppIndexed);
                                bitmap.Dispose();
                                image.Dispose();
                                image = buf;
                            }
                            else if (renderingOptions.OneBitConversionAlgorithm == OneBitConversionAlgorithm.BayerOrderedDithering)
                            {
                                // Passed by reference so the dither can hand back a different
                                // bitmap in place of the current one.
                                BitmapFilters.ApplyOrderedDither(ref image);
                            }
                            break;

                        case ImageBitsPerPixel.BPP8:
                        {
                            // GDI+ does the palette reduction in the clone; the old bitmap is
                            // disposed, so only the converted one is returned.
                            Bitmap indexedBitmap = image.Clone(new Rectangle(0, 0, image.Width, image.Height), PixelFormat.Format8bppIndexed);
                            image.Dispose();
                            image = indexedBitmap;
                            break;
                        }
                        case ImageBitsPerPixel.BPP32:
                        {
                            Bitmap argbBitmap = image.Clone(new Rectangle(0, 0, image.Width, image.Height), PixelFormat.Format32bppArgb);
                            image.Dispose();
                            image = argbBitmap;
                            break;
                        }
                    }
                    // The stored DPI is metadata only and does not change the pixel count; a
                    // positive override replaces the computed resolution.
                    if (renderingOptions.ResolutionOverride > 0f)
                    {
                        image.SetResolution(renderingOptions.ResolutionOverride, renderingOptions.ResolutionOverride);
                    }
                    else
                    {
                        image.SetResolution(resolution, resolution);
                    }
                    // Usage is counted only once a page is fully produced; any earlier failure
                    // throws before this point.
                    this.Registration.IncrementUsage(1L);
                    this.Registration.FlushUsage(0L);
                    return image;
                }
            }
            catch (CancellationException)
            {
                // Cancellation raised during conversion surfaces as the renderer's own
                // cancellation exception.
                throw new PDFRendererCancellationException();
            }
            catch (PDFRendererException)
            {
                // Renderer exceptions thrown above, such as the protected-document error, pass
                // through unchanged instead of being wrapped.
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure is wrapped, with its message appended and the original kept as
                // the inner exception.
                throw new PDFRendererException(StringDecryptor.DecryptString("\x1706\x2768\x2332\xc55a\acd1\xe471\ufabe\xc2ad\xc1ca\xc90d\xb039\x3282\x4428\xb409\xbcf9\x52f2\x4db3\x1f67\x8918\x61de\x490f\xc390\x4fa8\x71de\x2786\x30ac\x8b2b\ue3d8\xce56\x49fd\x2f06\x4042\xcb91\x9b0d\xf028\x0cf2\x5443\x1deb\x4f04\xd439\x60b6\xa\xff2e\x4790\x3dbc\x4828", 62485)
                    + exception.Message, exception);
            }
        }

        public void Save(string destFileName, RasterImageFormat outputFormat, int pageIndex, float renderingResolution)
        {
            this.Save(destFileName, outputFormat, pageIndex, renderingResolution, null);
        }

        public void Save(string destFileName, RasterImageFormat outputFormat, int pageIndex, float renderingResolution, RenderingOptions renderingOptions)
        {
            // FileMode.Create overwrites an existing file; the stream overload writes into it and
            // the using block closes it afterwards.
            using (FileStream stream = new FileStream(destFileName, FileMode.Create, FileAccess.Write))
            {
                this.Save(stream, outputFormat, pageIndex, renderingResolution, renderingOptions);
            }
        }

        public void Save(string destFileName, RasterImageFormat outputFormat, int pageIndex, int width, int height)
        {
            this.Save(destFileName, outputFormat, pageIndex, width, height, null);
        }

        public void Save(string destFileName, RasterImageFormat outputFormat, int pageIndex, int width, int height, RenderingOptions renderingOptions)
        {
            using (FileStream stream = new FileStream(destFileName, FileMode.Create, FileAccess.Write))
            {
                this.Save(stream, outputFormat, pageIndex, width, height, renderingOptions);
            }
        }

        [ComVisible(false)]
        public void Save(Stream destStream, RasterImageFormat outputFormat, int pageIndex, float renderingResolution)
        {
            this.Save(destStream, outputFormat, pageIndex, renderingResolution, null);
        }

        [ComVisible(false)]
        public void Save(Stream destStream, RasterImageFormat outputFormat, int pageIndex, float renderingResolution, RenderingOptions renderingOptions)
        {
            // The image is disposed once it is encoded; the destination stream stays open and
            // belongs to the caller.
            using (System.Drawing.Image image = this.GetImage(pageIndex, renderingResolution, renderingOptions))
            {
                this.SaveImage(image, destStream, outputFormat, renderingOptions);
            }
        }

        [ComVisible(false)]
        public void Save(Stream destStream, RasterImageFormat outputFormat, int pageIndex, int width, int height)
        {
            this.Save(destStream, outputFormat, pageIndex, width, height, null);
        }

        [ComVisible(false)]
        public void Save(Stream destStream, RasterImageFormat outputFormat, int pageIndex, int width, int height, RenderingOptions renderingOptions)
        {
            using (System.Drawing.Image image = this.GetImage(pageIndex, width, height, renderingOptions))
            {
                this.SaveImage(image, destStream, outputFormat, renderingOptions);
            }
        }

        /// <summary>
        /// Null options are replaced here too, because the public Save overloads pass null through;
        /// only JPEGQuality is read.
        /// </summary>
        private void SaveImage(System.Drawing.Image image, Stream destStream, RasterImageFormat outputFormat, RenderingOptions renderingOptions)
        {
            if (renderingOptions == null)
            {
                renderingOptions = this._defaultRenderingOptions;
            }
            try
            {
                if (outputFormat == RasterImageFormat.JPEG)
                {
                    // Scans the installed encoders for a matching MIME type, and the last match
                    // wins. A codec object is needed because the quality parameter can only be
                    // passed to the codec overload of Save.
                    ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
                    ImageCodecInfo encoder = null;
                    for (int index = 0; index < imageEncoders.Length; index++)
                    {
                        if (imageEncoders[index].MimeType == StringDecryptor.DecryptString("\x1720\x274b\x2337\xc64b\acce\xe400\ufabd\xc2a7\xc1e9\xc964\xb021\x32b7", 59793))
                        {
                            encoder = imageEncoders[index];
                        }
                    }
                    EncoderParameters encoderParams = new EncoderParameters(1);
                    encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, renderingOptions.JPEGQuality);
                    image.Save(destStream, encoder, encoderParams);
                }
                else
                {
                    image.Save(destStream, this.GetImageFormat(outputFormat));
                }
                // Flushes so the bytes reach the stream before returning, since the stream itself
                // is not closed here.
                destStream.Flush();
            }
            catch (Exception exception)
            {
                // Any encoding or stream error is wrapped, with the original as the inner
                // exception.
                throw new PDFRendererException(StringDecryptor.DecryptString("\x1720\x2752\x2351\xc558\acc8\xe47e\ufacd\xc2c9\xc1d4\xc904\xb02a\x3281\x443c\xb45f\xbce9\x5303\x4dbd\x1f66\x891c\x618e\x4910\xc3ca\x4fbf", 57634), exception);
            }
        }

        /// <summary>
        /// Maps the public format enum to GDI+ formats; an unmapped value falls back to PNG.
        /// </summary>
        private System.Drawing.Imaging.ImageFormat GetImageFormat(RasterImageFormat rasterImageFormat)
        {
            switch (rasterImageFormat)
            {
                case RasterImageFormat.BMP:
                    return System.Drawing.Imaging.ImageFormat.Bmp;

                case RasterImageFormat.GIF:
                    return System.Drawing.Imaging.ImageFormat.Gif;

                case RasterImageFormat.JPEG:
                    return System.Drawing.Imaging.ImageFormat.Jpeg;

                case RasterImageFormat.PNG:
                    return System.Drawing.Imaging.ImageFormat.Png;

                case RasterImageFormat.TIFF:
                    return System.Drawing.Imaging.ImageFormat.Tiff;
            }
            return System.Drawing.Imaging.ImageFormat.Png;
        }

        public void SaveMultipageTiff(string destFileName, int startPageIndex, int endPageIndex, float renderingResolution)
        {
            // Overloads without options pass a fresh RenderingOptions object rather than null, so
            // they use that object's own defaults, not the renderer's default options.
            this.SaveMultipageTiff(destFileName, startPageIndex, endPageIndex, renderingResolution, new RenderingOptions());
        }

        public void SaveMultipageTiff(string destFileName, int startPageIndex, int endPageIndex, float renderingResolution, RenderingOptions renderingOptions)
        {
            // Opened for read and write and truncated if it exists; the stream overload fills it,
            // and the file closes when that call returns.
            using (FileStream stream = new FileStream(destFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                this.SaveMultipageTiff(stream, startPageIndex, endPageIndex, renderingResolution, renderingOptions);
            }
        }

        public void SaveMultipageTiff(string destFileName, int startPageIndex, int endPageIndex, int width, int height)
        {
            this.SaveMultipageTiff(destFileName, startPageIndex, endPageIndex, width, height, new RenderingOptions());
        }

        public void SaveMultipageTiff(string destFileName, int startPageIndex, int endPageIndex, int width, int height, RenderingOptions renderingOptions)
        {
            using (FileStream stream = new FileStream(destFileName, FileMode.Create, FileAccess.ReadWrite))
            {
                this.SaveMultipageTiff(stream, startPageIndex, endPageIndex, width, height, renderingOptions);
            }
        }

        [ComVisible(false)]
        public void SaveMultipageTiff(Stream destStream, int startPageIndex, int endPageIndex, float renderingResolution)
        {
            this.SaveMultipageTiff(destStream, startPageIndex, endPageIndex, renderingResolution, new RenderingOptions());
        }

        [ComVisible(false)]
        public void SaveMultipageTiff(Stream destStream, int startPageIndex, int endPageIndex, float renderingResolution, RenderingOptions renderingOptions)
        {
            this.SaveTiffPages(destStream, startPageIndex, endPageIndex, renderingResolution, -1, -1, renderingOptions);
        }

        [ComVisible(false)]
        public void SaveMultipageTiff(Stream destStream, int startPageIndex, int endPageIndex, int width, int height)
        {
            this.SaveMultipageTiff(destStream, startPageIndex, endPageIndex, width, height, new RenderingOptions());
        }

        [ComVisible(false)]
        public void SaveMultipageTiff(Stream destStream, int startPageIndex, int endPageIndex, int width, int height, RenderingOptions renderingOptions)
        {
            // As with GetImage by size, the 96 dpi sizes the page only when neither width nor
            // height is positive. On the JPEG path it also becomes the TIFF resolution tag unless
            // an override is set.
            this.SaveTiffPages(destStream, startPageIndex, endPageIndex, 96f, width, height, renderingOptions);
        }

        /// <summary>
        /// Renders each page from start to end inclusive through RenderPage and writes all of them
        /// to destStream as one multipage TIFF. JPEG compression goes through LibTiff and any other
        /// compression through the GDI+ TIFF encoder.
        /// </summary>
        private void SaveTiffPages(Stream destStream, int startPageIndex, int endPageIndex, float renderingResolution, int width, int height, RenderingOptions renderingOptions)
        {
            if (this.document == null)
            {
                throw new PDFRendererException(StringDecryptor.DecryptString("\x1796\x2777\x2361\xc54a\acba\xe437\ufabda\xc2ee\xc1d5\xc918\xb036\x32c3\x44ad\xb435\xbc8a\x53cf\x4dbd\x1f57\x8966\x692a\x4943\xc397\x4fbb\x71c5\x279d\x30c2\x8b2b\ue3d8\xce54\x49f1\x2f19\x4077\xcb33\x9b46", 58352));
            }
            if (!BitmapFilters.IsValidIndex(this.document.Pages, startPageIndex))
            {
                throw new IndexOutOfRangeException(StringDecryptor.DecryptString("\x1797\x2739\x236c\xc54f\ac83\xe46d\ufacf\xc2e3\xc1c2\xc878\xb02b\x325b\x44f5\xb410\xbf97\x534c\x4dfb\x1f21\x890e\x61fc\x490e\xc391\x4ff4\x7118\x2793\x307b\x8b3b\ufabb", 59300));
            }
            // -1 selects the last page, so for a 10-page document endPageIndex becomes 9.
            if (endPageIndex == -1)
            {
                endPageIndex = this.GetPageCount() - 1;
            }
            if (!BitmapFilters.IsValidIndex(this.document.Pages, endPageIndex))
            {
                throw new IndexOutOfRangeException(StringDecryptor.DecryptString("\x1797\x2739\x235b\xc572\acc5\xe471\ufaa3\xc2e4\xc1c0\xc920\xb02d\x32c3\x44ee\xb42a\xbc9a\x53ca\x4db4\x1f21\x890e\x611d\x4916\xc37b\x4ffa\x71d3\x27dd\x30f9\x8b25\uf325\xce4f\x49e8\x2f56\x4073\xcb99\x9b46\xf024\x0c92\x5448\x1dab\x4f08\xd43b", 63636));
            }
            // A reversed range is rejected, while equal start and end write a single page.
            if (startPageIndex > endPageIndex)
            {
                throw new ArgumentException(StringDecryptor.DecryptString("\x173d\x275e\x2332\xc54b\ac97\xe434\ufab0\xc2e1\xc1c4\xc933\xb02c\x32c1\x44b4\xb430\xbc8b\x53ca\x4db4\x1f45\x8938\x6114\x4949\xc397\x4fbb\x71c5\x06ab\x2793\x30ce\x8b21\ufbe5\xce6c\x4994\x2f56\x4040\xcb93\x9b53\xf027", 61657));
            }
            if (renderingOptions == null)
            {
                renderingOptions = this._defaultRenderingOptions;
            }
            // Options are prepared once here and again inside each RenderPage call.
            this.PrepareRenderingOptions(renderingOptions);
            if (renderingOptions.TIFFCompression == TIFFCompression.JPEG)
            {
                // Page count for the PAGENUMBER tag: pages 2 to 4 give 3.
                int pageTotal = endPageIndex - startPageIndex + 1;
                // LibTiff writes to the caller's stream through a TiffStream adapter, and the
                // using block closes the Tiff object after the last page.
                using (Tiff tiff = Tiff.ClientOpen(StringDecryptor.DecryptString("\x1714\x275b\x2340\xc541", 60696), StringDecryptor.DecryptString("\x1716", 57393), destStream, new TiffStream()))
                {
                    int pageNumber = 0;
                    for (int i = startPageIndex; i <= endPageIndex; i++)
                    {
                        // Each page bitmap is disposed after its directory is written, so only one
                        // rendered page is held at a time.
                        using (Bitmap pageBitmap = (Bitmap) this.RenderPage(i, renderingResolution, width, height, renderingOptions))
                        {
                            // Pixels are read back as 24 bpp whatever format RenderPage produced,
                            // because the JPEG strip needs three 8-bit samples per pixel.
                            byte[] buffer = GetBitmapBytes(pageBitmap, PixelFormat.Format24bppRgb);
                            tiff.SetField(TiffTag.IMAGEWIDTH, new object[] { pageBitmap.Width });
                            tiff.SetField(TiffTag.IMAGELENGTH, new object[] { pageBitmap.Height });
                            tiff.SetField(TiffTag.ROWSPERSTRIP, new object[] { pageBitmap.Height });
                            tiff.SetField(TiffTag.SAMPLESPERPIXEL, new object[] { 3 });
                            tiff.SetField(TiffTag.BITSPERSAMPLE, new object[] { 8 });
                            // The resolution tag uses the renderingResolution argument, not the
                            // value RenderPage derived from width or height, unless an override is
                            // set.
                            tiff.SetField(TiffTag.XRESOLUTION, new object[] { (renderingOptions.ResolutionOverride <= 0f) ? renderingResolution : renderingOptions.ResolutionOverride });
                            tiff.SetField(TiffTag.YRESOLUTION, new object[] { (renderingOptions.ResolutionOverride <= 0f) ? renderingResolution : renderingOptions.ResolutionOverride });
                            // Stored as YCbCr, while JPEGCOLORMODE RGB lets LibTiff take RGB rows
                            // and convert them during encoding; JPEGTABLESMODE NONE makes each
                            // strip carry its own tables.
                            tiff.SetField(TiffTag.PHOTOMETRIC, new object[] { Photometric.YCBCR });
                            tiff.SetField(TiffTag.PLANARCONFIG, new object[] { PlanarConfig.CONTIG });
                            tiff.SetField(TiffTag.COMPRESSION, new object[] { Compression.JPEG });
                            tiff.SetField(TiffTag.JPEGCOLORMODE, new object[] { JpegColorMode.RGB });
                            tiff.SetField(TiffTag.JPEGTABLESMODE, new object[] { JpegTablesMode.NONE });
                            tiff.SetField(TiffTag.JPEGQUALITY, new object[] { renderingOptions.JPEGQuality });
                            tiff.SetField(TiffTag.SUBFILETYPE, new object[] { FileType.PAGE });
                            // Page numbers count from 0 within the written range and are paired
                            // with the total.
                            tiff.SetField(TiffTag.PAGENUMBER, new object[] { pageNumber, pageTotal });
                            // GDI+ keeps 24 bpp pixels in blue, green, red order, so the bytes are
                            // swapped to RGB. The padded rows are then packed so that the first
                            // height * width * 3 bytes are the image, and the strip covers only
                            // that prefix.
                            SwapRedAndBlue(buffer, pageBitmap.Width, pageBitmap.Height);
                            RemoveRowPadding(buffer, pageBitmap.Width, pageBitmap.Height);
                            tiff.WriteEncodedStrip(0, buffer, pageBitmap.Height * pageBitmap.Width * 3);
                            // WriteDirectory ends this page's directory and starts the next, so
                            // all the tags above must be set again for each page.
                            tiff.WriteDirectory();
                        }
                        pageNumber++;
                    }
                    tiff.Flush();
                    destStream.Flush();
                }
            }
            else
            {
                EncoderParameters encoderParams = null;
                System.Drawing.Imaging.Encoder saveFlag = System.Drawing.Imaging.Encoder.SaveFlag;
                System.Drawing.Imaging.Encoder compressionEncoder = System.Drawing.Imaging.Encoder.Compression;
                // Looks up the GDI+ TIFF encoder by its MIME type string.
                ImageCodecInfo tiffCodec = BitmapFilters.FindImageEncoder(StringDecryptor.DecryptString("\x1720\x2767\x2335\xc649\acda\xe466\ufae6", 62465));
                long compressionValue = this.GetTiffCompression(renderingOptions.TIFFCompression);
                System.Drawing.Image image = null;
                for (int j = startPageIndex; j <= endPageIndex; j++)
                {
                    Bitmap bitmap = (Bitmap) this.RenderPage(j, renderingResolution, width, height, renderingOptions);
                    if (renderingOptions.ResolutionOverride > 0f)
                    {
                        bitmap.SetResolution(renderingOptions.ResolutionOverride, renderingOptions.ResolutionOverride);
                    }
                    try
                    {
                        encoderParams = new EncoderParameters(2);
                        encoderParams.Param[1] = new EncoderParameter(compressionEncoder, compressionValue);
                        // GDI+ multipage saving works in three stages. The first bitmap is saved
                        // with SaveFlag MultiFrame (18) and kept as the frame owner, later pages
                        // are appended with FrameDimensionPage (23), and Flush (20) after the loop
                        // ends the file. Every frame carries the chosen compression.
                        if (j == startPageIndex)
                        {
                            image = bitmap;
                            encoderParams.Param[0] = new EncoderParameter(saveFlag, 0x12L);
                            image.Save(destStream, tiffCodec, encoderParams);
                        }
                        else
                        {
                            encoderParams.Param[0] = new EncoderParameter(saveFlag, 0x17L);
                            image.SaveAdd(bitmap, encoderParams);
                        }
                    }
                    finally
                    {
                        // The first bitmap is not disposed here, because later SaveAdd calls and
                        // the final flush still go through it; it is disposed after the loop.
                        if ((j != startPageIndex) && (bitmap != null))
                        {
                            bitmap.Dispose();
                        }
                    }
                }
                // The Flush flag ends the multipage file; image is still the first page's bitmap.
                encoderParams = new EncoderParameters(1);
                encoderParams.Param[0] = new EncoderParameter(saveFlag, 20L);
                image.SaveAdd(encoderParams);
                destStream.Flush();
                image.Dispose();
            }
        }

        /// <summary>
        /// Night mode: inverts the colours of the rendered page (white paper becomes black, black text white).
        /// </summary>
        private static void InvertColors(Bitmap image)
        {
            // Locked as 24 bpp, the format RenderPage draws in. Every byte, row padding included,
            // is inverted: 255 becomes 0 and 30 becomes 225.
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte[] pixels = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = (byte) (255 - pixels[i]);
            }
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            image.UnlockBits(data);
        }

        /// <summary>
        /// Locking with a format other than the bitmap's own makes GDI+ return converted pixels.
        /// The array is Stride * Height bytes, padding included, and if locking fails the exception
        /// is swallowed and null is returned.
        /// </summary>
        private static byte[] GetBitmapBytes(Bitmap image, PixelFormat pixelFormat)
        {
            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
            try
            {
                BitmapData bitmapdata = image.LockBits(rect, ImageLockMode.ReadWrite, pixelFormat);
                byte[] destination = new byte[bitmapdata.Stride * bitmapdata.Height];
                System.Runtime.InteropServices.Marshal.Copy(bitmapdata.Scan0, destination, 0, destination.Length);
                image.UnlockBits(bitmapdata);
                return destination;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Stride is recovered as length / height, which holds because the buffer is exactly Stride
        /// * Height bytes. Only the first width * 3 bytes of each row are touched: bytes 0 and 2 of
        /// every pixel are swapped and the padding is left alone.
        /// </summary>
        private static void SwapRedAndBlue(byte[] data, int width, int height)
        {
            int stride = data.Length / height;
            for (int i = 0; i < height; i++)
            {
                int rowStart = stride * i;
                int rowEnd = rowStart + (width * 3);
                for (int j = rowStart; j < rowEnd; j += 3)
                {
                    byte swap = data[j + 2];
                    data[j + 2] = data[j];
                    data[j] = swap;
                }
            }
        }

        /// <summary>
        /// Packs rows in place by moving each row back over the padding of the rows before it; row
        /// 0 is already in place, so copying starts at row 1. For a width of 101, rows are 303
        /// bytes in a 304-byte stride, so row 1 moves from offset 304 to 303. Targets never run
        /// ahead of sources, so copying forward never overwrites a row before it has been moved.
        /// </summary>
        private static void RemoveRowPadding(byte[] data, int width, int height)
        {
            int stride = data.Length / height;
            int rowLength = width * 3;
            int source = stride;
            int target = rowLength;
            for (int i = 1; i < height; i++)
            {
                Buffer.BlockCopy(data, source, data, target, rowLength);
                source += stride;
                target += rowLength;
            }
        }

        /// <summary>
        /// Returns GDI+ EncoderValue compression numbers, with LZW as the fallback for any value
        /// not listed. In this class it is called only on the non-JPEG path, since SaveTiffPages
        /// handles JPEG through LibTiff.
        /// </summary>
        private long GetTiffCompression(TIFFCompression compression)
        {
            switch (compression)
            {
                case TIFFCompression.None:
                    return 6L;

                case TIFFCompression.LZW:
                    return 2L;

                case TIFFCompression.CCITT3:
                    return 3L;

                case TIFFCompression.CCITT4:
                    return 4L;

                case TIFFCompression.RLE:
                    return 5L;
            }
            return 2L;
        }

        /// <summary>
        /// Reports converter progress as document processing. A listener that sets cancel passes
        /// the flag back to the converter by reference.
        /// </summary>
        private void OnProgress(double progress, ref bool cancel)
        {
            this.FireProgressChanged(OngoingOperation.DocumentProcessing, progress, ref cancel);
        }
    }
}
