/*
 * Renders document pages to GDI+ bitmaps and writes them out as single images or as multi-page
 * TIFF streams. Every render goes through RenderPageImage. It checks the document and the page,
 * sizes a 24-bit bitmap from either a dpi or a target pixel size, and draws the page through a
 * PageWriter. It then rotates the bitmap, reduces its color depth and stamps its resolution.
 * SaveImage renders one page and hands it to WriteImage, which encodes and then disposes it.
 * SaveImageArea goes through SavePages, which renders a page range into a TIFF built either with
 * TiffFile (JPEG compression) or with GDI+ multi-frame saving.
 */
using ByteScout.InvoiceParser;
using ByteScout.InvoiceParser.Templates;
using LibTiff.Classic;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The document, Options, pageBounds and the fallback options axnt come from DocumentBase. A null
/// RenderOptions3 argument is replaced by axnt, so the defaults live in the base class.
/// </summary>
internal class ImageExporter : DocumentBase, IPageImageExporter, IDocumentBase, IDisposable
{
    public ImageExporter()
    {
    }

    public ImageExporter(string path, string password) : base(path, password)
    {
    }

    [ComVisible(false)]
    public Image RenderPage(int pageIndex, float dpi)
    {
        // The single-argument form passes null options, so RenderPageImage later substitutes
        // this.axnt.
        return this.RenderPage(pageIndex, dpi, null);
    }

    [ComVisible(false)]
    public Image RenderPage(int pageIndex, float dpi, RenderOptions3 options)
    {
        // Passing -1 for both width and height makes RenderPageImage size the bitmap from dpi
        // alone.
        return this.RenderPageImage(pageIndex, dpi, -1, -1, options);
    }

    [ComVisible(false)]
    public Image RenderPageRegion(int pageIndex, int width, int height)
    {
        return this.RenderPageRegion(pageIndex, width, height, null);
    }

    [ComVisible(false)]
    public Image RenderPageRegion(int pageIndex, int width, int height, RenderOptions3 options)
    {
        // The fixed 96 dpi only matters when both width and height are zero or negative, because
        // then the dpi branch sizes the image; otherwise the pixel size wins.
        return this.RenderPageImage(pageIndex, 96f, width, height, options);
    }

    private Image RenderPageImage(int pageIndex, float dpi, int width, int height, RenderOptions3 options)
    {
        // Rendering is refused with an AppException unless Options.bgyb is set, before the
        // document or page is looked at.
        bool allowed = this.Options.bgyb;
        if (!allowed)
        {
            throw new AppException(EmbeddedStringDecoder.DecodeString("獎屬楗汛獮汩畣畮", 61780));
        }
        PdfDocument pdfDocument = this.document;
        if (pdfDocument == null)
        {
            throw new AppException(EmbeddedStringDecoder.DecodeString("", 61600));
        }
        // ExportHelpers.axtj validates pageIndex against the page collection bebz; a rejected
        // index raises IndexOutOfRangeException rather than AppException.
        if (!ExportHelpers.axtj(this.document.bebz, pageIndex))
        {
            throw new IndexOutOfRangeException(EmbeddedStringDecoder.DecodeString("𲥧屩楗汩畣畮汛०楬𡳈㤲㌶㔷㈰ⴹㄱ㌰㜱㈠", 61170));
        }
        if (options == null)
        {
            options = this.axnt;
        }
        // Export options are applied to the instance before the writer is created, so they are in
        // effect for the drawing below.
        this.ApplyExportOptions(options);
        Image result;
        try
        {
            // The writer is built for the page's bedm entry and disposed when the using block
            // ends; the returned bitmap is independent of it and is owned by the caller.
            using (PageWriter writer = PageWriter.ahjd(this.document.bebz[pageIndex].bedm, this.document, ImageKinds.ImageType.png))
            {
                // Routes the writer's progress callbacks to ReportProgress, so OnProgress can see
                // them and set cancel.
                writer.agmc = new HtmlPageConverter.LineVisitor(this.ReportProgress);
                writer.ClipToRegion = true;
                this.ApplyClipBounds(writer, this.pageBounds);
                int imageWidth;
                int imageHeight;
                // The ratio of the writer's bent to benu drives the derived dimension, e.g. 612 /
                // 792 gives about 0.773.
                double aspectRatio = (double)(writer.bent / writer.benu);
                float resolution = 0f;
                if (width > 0)
                {
                    // With a positive width, a missing height is derived from the ratio: width 800
                    // at ratio 0.773 yields axtl(1035.0). The resolution is pixels per 72 units of
                    // bent, so 800 / 612 * 72 is about 94.1.
                    imageWidth = width;
                    imageHeight = ((height > 0) ? height : ExportHelpers.axtl((double)width / aspectRatio));
                    resolution = (float)((double)imageWidth / writer.bent * 72.0);
                }
                else if (height > 0)
                {
                    // This branch is reached only when width is not positive, so the width always
                    // comes from height times the ratio. The resolution is then taken from the
                    // height.
                    imageWidth = ((width > 0) ? width : ExportHelpers.axtl((double)height * aspectRatio));
                    imageHeight = height;
                    resolution = (float)((double)imageHeight / writer.benu * 72.0);
                }
                else
                {
                    // Sizing from dpi treats bent and benu as 1/72-inch units: 612 at 150 dpi
                    // gives axtl(1275.0) pixels wide.
                    imageWidth = ExportHelpers.axtl(writer.bent / 72.0 * (double)dpi);
                    imageHeight = ExportHelpers.axtl(writer.benu / 72.0 * (double)dpi);
                    resolution = dpi;
                }
                // Drawing always happens on a 24bpp RGB surface; any other bit depth is produced
                // afterwards by cloning.
                Bitmap bitmap = new Bitmap(imageWidth, imageHeight, PixelFormat.Format24bppRgb);
                Graphics graphics = Graphics.FromImage(bitmap);
                TextAlignment bitDepth;
                try
                {
                    // The background is black when bgzb is set and white otherwise; the same flag
                    // is passed to the writer as agrr.
                    graphics.Clear(options.bgzb ? Color.Black : Color.White);
                    writer.agov = options.bgyp;
                    writer.agot = options.bgyr;
                    writer.agou = options.bgyq;
                    writer.agnw = !options.bgys;
                    writer.beni = imageWidth;
                    writer.beng = (Alignment)options.bgyn;
                    writer.benh = (Alignment)options.bgyo;
                    writer.benf = (Alignment)options.bgym;
                    writer.agrr = options.bgzb;
                    // ImageSettings.agfd is a static setting, so the value chosen here is shared
                    // with any other rendering that reads it. When bgyz matches neither case, the
                    // value it already held is kept.
                    if (options.bgym == PageOrientation.Grayscale)
                    {
                        ImageSettings.agfd = PageLayout.ForceGrayscale;
                    }
                    else
                    {
                        switch (options.bgyz)
                        {
                            case ReadingOrder.Monochrome:
                                ImageSettings.agfd = PageLayout.Monochrome;
                                break;
                            case ReadingOrder.Grayscale:
                                ImageSettings.agfd = PageLayout.Grayscale;
                                break;
                        }
                    }
                    // When document.becf is set, the page content is not drawn at all; only a gray
                    // text is written at (30, 30). Which text is chosen depends on bece and on
                    // becb holding at least one entry; an empty becb throws instead.
                    if (this.document.becf)
                    {
                        string text;
                        if (this.document.bece)
                        {
                            text = EmbeddedStringDecoder.DecodeString("牟牡牲牥獮良牯ㅦ屰", 58337);
                        }
                        else
                        {
                            if (this.document.becb.Count <= 0)
                            {
                                throw new AppException(EmbeddedStringDecoder.DecodeString("牟牡牲牥ㅦ慌楬猨浵汰楰瑡漠獦楤桸數瀸杲屳", 59786));
                            }
                            text = EmbeddedStringDecoder.DecodeString("牟牡牲牥书晩楬渨潮愱畂敲数敭瀠牡敧渠牨畡", 59252);
                        }
                        // The font size scales with resolution, at 1/9 of it in points: 96 dpi
                        // gives about 10.7 pt and 300 dpi about 33.3 pt.
                        using (Font font = new Font(EmbeddedStringDecoder.DecodeString("潄㌮潮㄰栱", 61177), 0.111111112f * resolution, FontStyle.Regular, GraphicsUnit.Point))
                        {
                            using (Brush brush = new SolidBrush(Color.Gray))
                            {
                                graphics.DrawString(text, font, brush, 30f, 30f);
                            }
                        }
                    }
                    else
                    {
                        // graphics and bitmap are passed by reference, so the writer may replace
                        // either one. The finally block disposes whichever Graphics the variable
                        // then holds.
                        writer.ahjm(ref graphics, ref bitmap);
                    }
                }
                finally
                {
                    graphics.Dispose();
                }
                // Rotation or flipping is applied before the bit-depth conversion, so the
                // converted clone already has the final orientation.
                bitmap.RotateFlip((RotateFlipType)options.bgyw);
                bitDepth = options.bgyx;
                // CCITT group 3 and 4 compression encode bilevel images, so these choices force 1
                // bit per pixel regardless of bgyx.
                if (options.bgyv == RotationAngle.Ccitt3 || options.bgyv == RotationAngle.Ccitt4)
                {
                    bitDepth = TextAlignment.One_BitPerPixel;
                }
                switch (bitDepth)
                {
                    case TextAlignment.One_BitPerPixel:
                        if (options.bgyy == LineBreakMode.Threshold)
                        {
                            // The threshold path works on a clone. axtw prepares it, axtu computes
                            // a threshold from it and axtx applies that threshold. The result is
                            // cloned to 1bpp indexed, and both intermediate bitmaps are disposed.
                            Bitmap working = (Bitmap)bitmap.Clone();
                            ExportHelpers.eek.axtw(working);
                            int threshold = ExportHelpers.eek.axtu(working);
                            ExportHelpers.eek.axtx(working, threshold);
                            Bitmap dst = working.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format1bppIndexed);
                            working.Dispose();
                            bitmap.Dispose();
                            bitmap = dst;
                        }
                        else if (options.bgyy == LineBreakMode.FloydSteinberg)
                        {
                            // Dithering may replace the bitmap instance, which is why it is passed
                            // by reference.
                            ExportHelpers.axto(ref bitmap);
                        }
                        break;
                    case TextAlignment.Eight_BitsPerPixel:
                        {
                            // Each conversion clones the whole bitmap into the new pixel format
                            // and disposes the 24bpp source, so only one bitmap stays alive.
                            Bitmap dst2 = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format8bppIndexed);
                            bitmap.Dispose();
                            bitmap = dst2;
                            break;
                        }
                    case TextAlignment.ThirtyTwo_BitsPerPixel:
                        {
                            Bitmap dst3 = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format32bppArgb);
                            bitmap.Dispose();
                            bitmap = dst3;
                            break;
                        }
                }
                // A NaN in bgza means no override; the stamped resolution is then the one computed
                // during sizing, not necessarily the dpi argument.
                if (!float.IsNaN(options.bgza))
                {
                    bitmap.SetResolution(options.bgza, options.bgza);
                }
                else
                {
                    bitmap.SetResolution(resolution, resolution);
                }
                result = bitmap;
            }
        }
        catch (PdfParseException)
        {
            throw new DefaultAppException();
        }
        catch (AppException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new AppException(EmbeddedStringDecoder.DecodeString("牟牡牲牥癯杮楧⁥牥摮湡爠略獬味", 57505) + ex.Message, ex);
        }
        return result;
    }

    public void SaveImage(string fileName, ImageFormat2 format, int pageIndex, float dpi)
    {
        this.SaveImage(fileName, format, pageIndex, dpi, null);
    }

    public void SaveImage(string fileName, ImageFormat2 format, int pageIndex, float dpi, RenderOptions3 options)
    {
        // FileMode.Create overwrites an existing file. The stream is closed after the save even
        // when encoding throws.
        using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
        {
            this.SaveImage(fileStream, format, pageIndex, dpi, options);
        }
    }

    public void SaveImage(string fileName, ImageFormat2 format, int pageIndex, int width, int height)
    {
        this.SaveImage(fileName, format, pageIndex, width, height, null);
    }

    public void SaveImage(string fileName, ImageFormat2 format, int pageIndex, int width, int height, RenderOptions3 options)
    {
        using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
        {
            this.SaveImage(fileStream, format, pageIndex, width, height, options);
        }
    }

    [ComVisible(false)]
    public void SaveImage(Stream stream, ImageFormat2 format, int pageIndex, float dpi)
    {
        this.SaveImage(stream, format, pageIndex, dpi, null);
    }

    [ComVisible(false)]
    public void SaveImage(Stream stream, ImageFormat2 format, int pageIndex, float dpi, RenderOptions3 options)
    {
        // Ownership of the rendered image passes to WriteImage, which disposes it.
        Image source = this.RenderPage(pageIndex, dpi, options);
        this.WriteImage(source, stream, format, options);
    }

    [ComVisible(false)]
    public void SaveImage(Stream stream, ImageFormat2 format, int pageIndex, int width, int height)
    {
        this.SaveImage(stream, format, pageIndex, width, height, null);
    }

    [ComVisible(false)]
    public void SaveImage(Stream stream, ImageFormat2 format, int pageIndex, int width, int height, RenderOptions3 options)
    {
        Image source = this.RenderPageRegion(pageIndex, width, height, options);
        this.WriteImage(source, stream, format, options);
    }

    /// <summary>
    /// Encodes the image to the stream and always disposes it, whether the save succeeds or fails.
    /// Callers must not use the image afterwards.
    /// </summary>
    private void WriteImage(Image image, Stream stream, ImageFormat2 format, RenderOptions3 options)
    {
        if (options == null)
        {
            options = this.axnt;
        }
        try
        {
            if (format == ImageFormat2.Jpeg)
            {
                ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo encoder = null;
                // The loop does not stop at the first hit, so the last encoder whose MimeType
                // matches the embedded string is used.
                for (int i = 0; i < imageEncoders.Length; i++)
                {
                    if (imageEncoders[i].MimeType == EmbeddedStringDecoder.DecodeString("㜹", 58437))
                    {
                        encoder = imageEncoders[i];
                    }
                }
                EncoderParameters encoderParameters = new EncoderParameters(1);
                // JPEG quality comes from options.bgyu, passed as a long as the Quality encoder
                // parameter expects.
                encoderParameters.Param[0] = new EncoderParameter(global::System.Drawing.Imaging.Encoder.Quality, (long)options.bgyu);
                image.Save(stream, encoder, encoderParameters);
            }
            else
            {
                // Non-JPEG formats use the default encoder for the mapped ImageFormat, with no
                // quality setting.
                image.Save(stream, this.ToImageFormat(format));
            }
            stream.Flush();
        }
        catch (Exception ex)
        {
            throw new AppException(EmbeddedStringDecoder.DecodeString("そ穹癯杮楧渠敥渠汥敡攠獲爠略獬味", 62161), ex);
        }
        finally
        {
            image.Dispose();
        }
    }

    /// <summary>
    /// Maps the public format enum to GDI+ formats; unrecognised values fall back to PNG.
    /// </summary>
    private ImageFormat ToImageFormat(ImageFormat2 format)
    {
        switch (format)
        {
            case ImageFormat2.Bmp:
                return ImageFormat.Bmp;
            case ImageFormat2.Gif:
                return ImageFormat.Gif;
            case ImageFormat2.Jpeg:
                return ImageFormat.Jpeg;
            case ImageFormat2.Png:
                return ImageFormat.Png;
            case ImageFormat2.Tiff:
                return ImageFormat.Tiff;
            default:
                return ImageFormat.Png;
        }
    }

    public void SaveImageArea(string fileName, int firstPage, int lastPage, float dpi)
    {
        // These overloads pass a fresh RenderOptions3 rather than null, so their defaults come
        // from a new instance and not from this.axnt.
        this.SaveImageArea(fileName, firstPage, lastPage, dpi, new RenderOptions3());
    }

    public void SaveImageArea(string fileName, int firstPage, int lastPage, float dpi, RenderOptions3 options)
    {
        // The target file is created or truncated and opened for both reading and writing for the
        // multi-page save.
        using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
        {
            this.SaveImageArea(fileStream, firstPage, lastPage, dpi, options);
        }
    }

    public void SaveImageArea(string fileName, int firstPage, int lastPage, int width, int height)
    {
        this.SaveImageArea(fileName, firstPage, lastPage, width, height, new RenderOptions3());
    }

    public void SaveImageArea(string fileName, int firstPage, int lastPage, int width, int height, RenderOptions3 options)
    {
        using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
        {
            this.SaveImageArea(fileStream, firstPage, lastPage, width, height, options);
        }
    }

    [ComVisible(false)]
    public void SaveImageArea(Stream stream, int firstPage, int lastPage, float dpi)
    {
        this.SaveImageArea(stream, firstPage, lastPage, dpi, new RenderOptions3());
    }

    [ComVisible(false)]
    public void SaveImageArea(Stream stream, int firstPage, int lastPage, float dpi, RenderOptions3 options)
    {
        this.SavePages(stream, firstPage, lastPage, dpi, -1, -1, options);
    }

    [ComVisible(false)]
    public void SaveImageArea(Stream stream, int firstPage, int lastPage, int width, int height)
    {
        this.SaveImageArea(stream, firstPage, lastPage, width, height, new RenderOptions3());
    }

    [ComVisible(false)]
    public void SaveImageArea(Stream stream, int firstPage, int lastPage, int width, int height, RenderOptions3 options)
    {
        // Region saving uses 96 dpi only when width and height are both non-positive, as in
        // RenderPageImage.
        this.SavePages(stream, firstPage, lastPage, 96f, width, height, options);
    }

    private void SavePages(Stream stream, int firstPage, int lastPage, float dpi, int width, int height, RenderOptions3 options)
    {
        PdfDocument pdfDocument = this.document;
        if (pdfDocument == null)
        {
            throw new AppException(EmbeddedStringDecoder.DecodeString("さﴽ絚纂粩㘠䠠㜱崠捌嬅娩扉㈸捌嘷㜷㜹", 61541));
        }
        // The first page is validated before lastPage is resolved. Both checks use the same axtj
        // test against bebz.
        if (!ExportHelpers.axtj(this.document.bebz, firstPage))
        {
            throw new IndexOutOfRangeException(EmbeddedStringDecoder.DecodeString("す絚纂粩㘠䠠㜱崠捌嬅娩扉㈸捌嘷㜷㜹", 62166));
        }
        int requestedLast = lastPage;
        int allPages = -1;
        // A lastPage of -1 means "through the last page", e.g. a 10-page document resolves to 9.
        if (requestedLast == allPages)
        {
            lastPage = checked(this.GetPageCount() - 1);
        }
        if (!ExportHelpers.axtj(this.document.bebz, lastPage))
        {
            throw new IndexOutOfRangeException(EmbeddedStringDecoder.DecodeString("", 62100));
        }
        // Once both ends are valid, an inverted range such as 5..3 is rejected with
        // ArgumentException.
        if (firstPage > lastPage)
        {
            throw new ArgumentException(EmbeddedStringDecoder.DecodeString("獯楳湬瀠敧 啢链慭⁸敢獬敬⠢⤩礠畯⁴癥畮⁴潯楬楴", 58266));
        }
        if (options == null)
        {
            options = this.axnt;
        }
        this.ApplyExportOptions(options);
        // The Jpeg choice writes the TIFF directly through TiffFile. Every other compression kind
        // goes through the GDI+ TIFF encoder in the else branch.
        if (options.bgyv == RotationAngle.Jpeg)
        {
            // The page total stored in each PAGENUMBER tag; pages 2..4 give 3.
            int pageCount = checked(lastPage - firstPage + 1);
            using (TiffFile tiff = TiffFile.akuk(EmbeddedStringDecoder.DecodeString("伟椠噦捩敮浠汥爠牥摥爥乭景瑦㩷㔭㤹洱敯", 62890), EmbeddedStringDecoder.DecodeString("摷ㅶ扥畬뼶ⵟ㕗彈摅", 60415), stream, new StreamProxy()))
            {
                int pageNumber = 0;
                int page = firstPage;
                while (page <= lastPage)
                {
                    using (Bitmap bitmap = (Bitmap)this.RenderPageImage(page, dpi, width, height, options))
                    {
                        // LockBits with Format24bppRgb yields rows in blue-green-red order, padded
                        // to a multiple of four bytes. The two helpers below reorder and pack
                        // them.
                        byte[] data = GetPixelData(bitmap, PixelFormat.Format24bppRgb);
                        tiff.akwu(TiffTag.IMAGEWIDTH, new object[]
                        {
                            bitmap.Width
                        });
                        tiff.akwu(TiffTag.IMAGELENGTH, new object[]
                        {
                            bitmap.Height
                        });
                        tiff.akwu(TiffTag.ROWSPERSTRIP, new object[]
                        {
                            bitmap.Height
                        });
                        tiff.akwu(TiffTag.SAMPLESPERPIXEL, new object[]
                        {
                            3
                        });
                        tiff.akwu(TiffTag.BITSPERSAMPLE, new object[]
                        {
                            8
                        });
                        // The resolution tags use bgza when set and otherwise the dpi argument. In
                        // width/height mode that argument is 96, not the resolution computed
                        // during sizing.
                        tiff.akwu(TiffTag.XRESOLUTION, new object[]
                        {
                            !float.IsNaN(options.bgza) ? options.bgza : dpi
                        });
                        tiff.akwu(TiffTag.YRESOLUTION, new object[]
                        {
                            !float.IsNaN(options.bgza) ? options.bgza : dpi
                        });
                        // The stored data is YCbCr with JPEG compression. Setting JPEGCOLORMODE to
                        // RGB lets the TIFF library accept RGB samples and convert them itself.
                        tiff.akwu(TiffTag.PHOTOMETRIC, new object[]
                        {
                            PhotometricInterpretation.YCBCR
                        });
                        tiff.akwu(TiffTag.PLANARCONFIG, new object[]
                        {
                            PlanarConfiguration.CONTIG
                        });
                        tiff.akwu(TiffTag.COMPRESSION, new object[]
                        {
                            CompressionType.JPEG
                        });
                        tiff.akwu(TiffTag.JPEGCOLORMODE, new object[]
                        {
                            JpegColorMode.RGB
                        });
                        tiff.akwu(TiffTag.JPEGTABLESMODE, new object[]
                        {
                            JpegTablesMode.NONE
                        });
                        tiff.akwu(TiffTag.JPEGQUALITY, new object[]
                        {
                            options.bgyu
                        });
                        tiff.akwu(TiffTag.SUBFILETYPE, new object[]
                        {
                            SubfileType.PAGE
                        });
                        // The page number is zero-based within the written range, paired with the
                        // range length.
                        tiff.akwu(TiffTag.PAGENUMBER, new object[]
                        {
                            pageNumber,
                            pageCount
                        });
                        SwapRedAndBlue(data, bitmap.Width, bitmap.Height);
                        RemoveRowPadding(data, bitmap.Width, bitmap.Height);
                        // The whole page is written as strip 0, matching ROWSPERSTRIP equal to the
                        // height. Its length is the packed width * height * 3 bytes, so the row
                        // padding must already be removed.
                        tiff.akyg(0, data, bitmap.Height * bitmap.Width * 3);
                        // akwv runs after each page's strip and akux once after all pages. The
                        // stream is flushed only after that.
                        tiff.akwv();
                    }
                    pageNumber++;
                    page++;
                }
                tiff.akux();
                stream.Flush();
            }
        }
        else
        {
            EncoderParameters encoderParameters = null;
            global::System.Drawing.Imaging.Encoder saveFlag = global::System.Drawing.Imaging.Encoder.SaveFlag;
            global::System.Drawing.Imaging.Encoder compression = global::System.Drawing.Imaging.Encoder.Compression;
            // The compression value is computed once and reused for every frame.
            ImageCodecInfo encoderInfo = ExportHelpers.axtm(EmbeddedStringDecoder.DecodeString("椧䄱", 61332));
            long compressionValue = this.GetTiffCompression(options.bgyv);
            Image image = null;
            for (int j = firstPage; j <= lastPage; j++)
            {
                Bitmap pageBitmap = (Bitmap)this.RenderPageImage(j, dpi, width, height, options);
                if (!float.IsNaN(options.bgza))
                {
                    pageBitmap.SetResolution(options.bgza, options.bgza);
                }
                try
                {
                    encoderParameters = new EncoderParameters(2);
                    encoderParameters.Param[1] = new EncoderParameter(compression, compressionValue);
                    // The first page's bitmap becomes the multi-frame container and stays alive
                    // until the final flush. Later pages are appended to it and disposed right
                    // after, in the finally block.
                    if (j == firstPage)
                    {
                        image = pageBitmap;
                        // SaveFlag 18 is the GDI+ MultiFrame value and starts a multi-frame file.
                        // Value 23 (FrameDimensionPage) appends a page, and value 20 (Flush) below
                        // closes the file.
                        encoderParameters.Param[0] = new EncoderParameter(saveFlag, 18L);
                        image.Save(stream, encoderInfo, encoderParameters);
                    }
                    else
                    {
                        encoderParameters.Param[0] = new EncoderParameter(saveFlag, 23L);
                        image.SaveAdd(pageBitmap, encoderParameters);
                    }
                }
                finally
                {
                    if (j != firstPage && pageBitmap != null)
                    {
                        pageBitmap.Dispose();
                    }
                }
            }
            // image is not null here, because the range check guarantees at least one iteration,
            // which assigns it.
            encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = new EncoderParameter(saveFlag, 20L);
            image.SaveAdd(encoderParameters);
            stream.Flush();
            image.Dispose();
        }
    }

    /// <summary>
    /// Locking with a given format converts the pixels into that layout. The copy includes row
    /// padding, since its length is stride * height, and any exception yields null instead of
    /// propagating.
    /// </summary>
    private static byte[] GetPixelData(Bitmap bitmap, PixelFormat format)
    {
        Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        byte[] array;
        try
        {
            BitmapData bitmapData = bitmap.LockBits(rect, global::System.Drawing.Imaging.ImageLockMode.ReadWrite, format);
            array = new byte[checked(bitmapData.Stride * bitmapData.Height)];
            Marshal.Copy(bitmapData.Scan0, array, 0, array.Length);
            bitmap.UnlockBits(bitmapData);
        }
        catch
        {
            return null;
        }
        return array;
    }

    /// <summary>
    /// Stride is recovered as data.Length / height. Within each row only the first width * 3 bytes
    /// are touched, swapping bytes 0 and 2 of every pixel and leaving the padding alone.
    /// </summary>
    private static void SwapRedAndBlue(byte[] data, int width, int height)
    {
        int stride = checked(data.Length / height);
        int row = 0;
        while (row < height)
        {
            int rowStart = checked(stride * row);
            int rowEnd = checked(rowStart + width * 3);
            int index = rowStart;
            while (index < rowEnd)
            {
                byte swapped = data[index + 2];
                data[index + 2] = data[index];
                data[index] = swapped;
                index += 3;
            }
            row++;
        }
    }

    /// <summary>
    /// Packs padded rows together in place, front to back. For width 101 the row length is 303 and
    /// the stride 304, so row 1 moves from offset 304 to 303, and so on. Row 0 is already in place,
    /// which is why the loop starts at 1.
    /// </summary>
    private static void RemoveRowPadding(byte[] data, int width, int height)
    {
        int stride = checked(data.Length / height);
        int rowLength = checked(width * 3);
        int source = stride;
        int target = rowLength;
        int row = 1;
        while (row < height)
        {
            Buffer.BlockCopy(data, source, data, target, rowLength);
            source += stride;
            target += rowLength;
            row++;
        }
    }

    /// <summary>
    /// The values are GDI+ TIFF compression codes: 2 for LZW, 3 for CCITT3, 4 for CCITT4, 5 for RLE
    /// and 6 for none. Unlisted kinds fall back to LZW.
    /// </summary>
    private long GetTiffCompression(RotationAngle compressionKind)
    {
        switch (compressionKind)
        {
            case RotationAngle.None:
                return 6L;
            case RotationAngle.Lzw:
                return 2L;
            case RotationAngle.Ccitt3:
                return 3L;
            case RotationAngle.Ccitt4:
                return 4L;
            case RotationAngle.Rle:
                return 5L;
            default:
                return 2L;
        }
    }

    /// <summary>
    /// Adapts the writer's LineVisitor callback to OnProgress with the Rendering stage. The cancel
    /// flag is passed through by reference, so handlers can stop the render.
    /// </summary>
    private void ReportProgress(double progress, ref bool cancel)
    {
        this.OnProgress(ProgressStage.Rendering, progress, ref cancel);
    }
}
