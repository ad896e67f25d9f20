using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// Implements IRasterRenderer
    /// </summary>
    internal class RasterRenderer : BaseRenderer, IRasterRenderer
    {
        #region Private member fields

        private float				_resolution				= 300;
        private bool				_useEmbeddedFonts		= true;
        private bool				_textLayerEnabled		= true;
        private bool				_vectorLayerEnabled		= true;
        private bool				_imageLayerEnabled		= true;
		/// <summary>
		/// Used both for single JPEG files and for JPEG-compressed TIFF pages; GDI+ and LibTiff
		/// read it on a 0 to 100 scale.
		/// </summary>
		private int					_jpegQuality			= 80;

        #endregion

        #region Public property Resolution

        /// <summary>
        /// Output dots per inch. It sets the pixel size (page points / 72 * Resolution), the notice
        /// font size and the resolution stored in saved images and TIFF tags. The value is not
        /// range-checked here.
        /// </summary>
        public float Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        #endregion

        #region Public property UseEmbeddedFonts

        /// <summary>
        /// Gets or sets value indicating whether or not to use fonts defined in PDF file if these fonts cannot be used due to security limitations
        /// </summary>
        /// <remarks>
        /// Default is true;
        /// Allowing this setting may cause "wrong license" error. To avoid this exception set this property to false.
        /// </remarks>
        public bool UseEmbeddedFonts
        {
            get { return _useEmbeddedFonts; }
            set { _useEmbeddedFonts = value; }
        }

        #endregion        

        #region Public property TextLayerEnabled

        /// <summary>
        /// Gets or sets value indicating whether or not to render text
        /// </summary>
        public bool TextLayerEnabled
        {
            get { return _textLayerEnabled; }
            set { _textLayerEnabled = value; }
        }

        #endregion

        #region Public property VectorLayerEnabled

        /// <summary>
        /// Gets or sets value indicating whether or not to render vector images
        /// </summary>
        public bool VectorLayerEnabled
        {
            get { return _vectorLayerEnabled; }
            set { _vectorLayerEnabled = value; }
        }

        #endregion

        #region Public property ImagesLayerEnabled

        /// <summary>
        /// Gets or sets value indicating whether or not to render images
        /// </summary>
        public bool ImageLayerEnabled
        {
            get { return _imageLayerEnabled; }
            set { _imageLayerEnabled = value; }
        }

        #endregion

		#region Public property SupportJBIG2Decoding

		/// <summary>
		/// Kept for compatibility: it always reads true and ignores writes.
		/// </summary>
		[Obsolete]
		public bool SupportJBIGDecoding
		{
			get { return true; }
			set {}
		}

		#endregion

		#region Public property JPEGQuality

		/// <summary>
		/// Gets or sets value specifies JPEG quality
		/// </summary>
		public int JPEGQuality
		{
			get { return _jpegQuality; }
			set { _jpegQuality = value; }
		}

		#endregion

		#region Constructors

		public RasterRenderer()
		{

		}

        public RasterRenderer(string registrationName, string registrationKey)
            :base(registrationName, registrationKey)
        {            

        }

		#endregion
		
        #region Public method Reset()

        /// <summary>
        /// Resets current renderer to default settings
        /// </summary>        
        public override void Reset()
        {
            base.Reset();
        }

        #endregion

        #region Internal method CheckRegInfo()

        /// <summary>
        /// The base check runs first. RegInfo.RasterRendering is read only after
        /// RegInfo.CheckRegInfo succeeds, since a successful check is what overwrites it.
        /// </summary>
        internal override void CheckRegInfo()
        {
            // validate registration information            
            base.CheckRegInfo();

            if (!RegInfo.CheckRegInfo(this.RegistrationName, this.RegistrationKey))
                throw new PDFRendererException("ATTENTION: This dll is designed to work with PDF Viewer utility only. If you are trying the SDK, please use dll files from /net2.00/, /net3.50/, /net4.00/ folders. Dll files from /PDFViewer/ are not re-usable.");

            if (!RegInfo.RasterRendering)
                throw new PDFRendererException("Your license key does not support this functionality, please contact us at support@vendor.example for more information");             
        }

        #endregion

        #region Public method RenderPageToImage(int pageIndex, RotateFlipType rotateFlipType)

        /// <summary>
        /// Renders specified page to System.Drawing.Image using specified System.Drawing.RotateFlipType
        /// </summary>
        /// <param name="pageIndex">Zero-based index of the page</param>
        /// <param name="rotateFlipType">Value indicating whether or not and how to rotate the image.</param>
        /// <returns>Image of the page</returns>
        public Image RenderPageToImage(int pageIndex, RotateFlipType rotateFlipType)
        {
            Bitmap image;
            Graphics canvas;

            // validate status
            if (Document == null)
                throw new PDFRendererException("PDF document is not loaded.");			
			
			// validate page index
			if (!Bytescout.Utils.Helpers.CheckBounds(Document.Pages, pageIndex))
				throw new IndexOutOfRangeException("Invalid page index.");

            // render
            try
            {
				// The converter is disposed when the method returns or throws; the bitmap it fills
				// is not, and ownership passes to the caller.
				using (PDFCore.Converter.PDFImageConverter converter = PDFCore.Converter.PDFImageConverter.getImagePage(this.Document.Pages[pageIndex].Id, Document, PDFCore.Utils.PDFUtils.ImageType.png))
				{
                #region set conversion settings
                converter.FilterByExtractionAreaOnParsing = true;                                
				ApplyExtractionArea(converter, ExtractionArea);
                #endregion

                // PDF sizes are in points, 72 per inch. Example: a 612 x 792 pt page at 300 dpi
                // gives 2550 x 3300 pixels.
                int width = Bytescout.Utils.Helpers.FloatRound(converter.Width / ((double)72) * this.Resolution);
				int height = Bytescout.Utils.Helpers.FloatRound(converter.Height / ((double)72) * this.Resolution);
				
				// 24bppRgb: no alpha channel needed, less memory usage
				image = new Bitmap(width, height, PixelFormat.Format24bppRgb);
				
                canvas = Graphics.FromImage(image);
    
                try
                {
					// Clears to white so any area the converter does not paint shows as white
					// paper.
					canvas.Clear(Color.White);                   
					                   
					// The converter flag is the inverse: UseEmbeddedFonts = true means
					// UseOnlySystemFonts = false.
					converter.UseOnlySystemFonts = !_useEmbeddedFonts;
                    converter.EnableTextLayer = _textLayerEnabled;
					converter.EnableImagesLayer = _imageLayerEnabled;
                    converter.EnableVectorImagesLayer = _vectorLayerEnabled;					                 
                    // The converter scales the page to this pixel width, matching the bitmap
                    // created above.
                    converter.OutputPageWidth = width;

                    // These casts pass the numeric value across, so the renderer's smoothing enums
                    // and GraphicsTransformationQuality must keep matching values.
                    converter.TextSmoothingMode = (PDFCore.Converter.GraphicsTransformationQuality)TextSmoothingMode;
                    converter.VectorSmoothingMode = (PDFCore.Converter.GraphicsTransformationQuality)VectorSmoothingMode;
                    converter.ImageInterpolationMode = (PDFCore.Converter.GraphicsTransformationQuality)ImageInterpolationMode;
                    
					// Portfolio and XFA documents get a gray text notice instead of page content;
					// any other document flagged this way throws instead of rendering.
					if (this.Document.IsNeedsRendering)
					{
					    System.Text.StringBuilder sb = new System.Text.StringBuilder();
						if (this.Document.IsPortfolio)
							sb.Append			("This PDF file is the \"portfolio\" document and contains attachments.\r\nDevelopers: You can extract attachments with AttachmentExtractor of PDF Extractor SDK.\r\nEnd-users: See the Attachments panel in PDF Viewer desktop utility to extract attachments.");
						else if (this.Document.XFAFormContentParts.Count > 0)
							sb.Append			("This PDF document is XFA Form.\r\nDevelopers: You can extract XML data from this form with XFAFormExtractor of PDF Extractor SDK.\r\nEnd-users: See the Attachments panel in PDF Viewer desktop utility to extract attachments.");
						else
							throw new PDFRendererException("Unexpected content type.");
						
						// Font size tracks Resolution: at 300 dpi it is 300 / 9 = 33.3 pt.
						using (Font font = new Font("Arial", (float)1/9 * this.Resolution, FontStyle.Regular, GraphicsUnit.Point))
						using (Brush brush = new SolidBrush(Color.Gray))
						{
							canvas.DrawString(sb.ToString(),
								              font, 
								              brush,
								              30,
								              30);
						}
					}
					else
						converter.Parse(ref canvas, ref image);

					// Parse takes the bitmap by ref and may hand back one in another pixel format;
					// it is redrawn into 24bpp so every caller, including the TIFF code's
					// LockBits, gets Format24bppRgb.
					if (image.PixelFormat != PixelFormat.Format24bppRgb)
					{
					    Bitmap newImage = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
					    using (Graphics g = Graphics.FromImage(newImage))
							g.DrawImage(image, 0, 0, image.Width, image.Height);

					    // The old bitmap is released before the reference is replaced, so it does
					    // not wait for finalization.
					    PDFCore.Utils.PDFUtils.DisposeBitmap(ref image);
					    image = newImage;
					}

					// Stores the DPI in the bitmap so saved files carry it.
					image.SetResolution(this.Resolution, this.Resolution);
                }
                finally
                {
                    // Disposed whether or not parsing succeeds.
                    canvas.Dispose();
                }

				// rotate as configured
				image.RotateFlip((System.Drawing.RotateFlipType)rotateFlipType);
                
                return image;
				}
            }
            catch (Exception exc)
            {			
                // Renderer exceptions, including the notice case above, pass through unchanged;
                // anything else is wrapped with the page failure message and kept as
                // InnerException.
                if (exc is PDFRendererException)
                    throw;
                else
                    throw new PDFRendererException("Could not render page:\n" + exc.Message, exc);
            }
        }

        #endregion

        #region Public method RenderPageToImage(int pageIndex)

        /// <summary>
        /// Renders specified page to System.Drawing.Image using default parameters
        /// </summary>
        /// <param name="pageIndex">Zero-based index of the page</param>
        /// <returns>Image of the page</returns>
        public Image RenderPageToImage(int pageIndex)
        {
            // Rotate180FlipXY has the same value as RotateNoneFlipNone, so the default leaves the
            // image unturned.
            return RenderPageToImage(pageIndex, RotateFlipType.Rotate180FlipXY);
        }

        #endregion

        #region Public method RenderPageToFile(int pageIndex, RotateFlipType rotateFlipType, RasterOutputFormat outputFormat, string fileName)

        /// <summary>
        /// Renders specified page to image file using specified parameters
        /// </summary>
        /// <param name="pageIndex">Zero-based index of the page</param>
        /// <param name="rotateFlipType">Value indicating whether or not and how to rotate the image.</param>
        /// <param name="outputFormat">Output format</param>
        /// <param name="fileName">Name of image file to create</param>
        public void RenderPageToFile(int pageIndex, RotateFlipType rotateFlipType, RasterOutputFormat outputFormat, string fileName)
        {
            // FileMode.Create truncates an existing file before rendering starts, so a render
            // failure leaves an empty or partial file.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                RenderPageToStream(pageIndex, rotateFlipType, outputFormat, fs);
        }

        #endregion

        #region Public method RenderPageToFile(int pageIndex, RasterOutputFormat outputFormat, string fileName)

        /// <summary>
        /// Renders specified page to image file using default settings
        /// </summary>
        /// <param name="pageIndex">Zero-based index of the page</param>
        /// <param name="outputFormat">Output format</param>
        /// <param name="fileName">Name of image file to create</param>
        public void RenderPageToFile(int pageIndex, RasterOutputFormat outputFormat, string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                RenderPageToStream(pageIndex, RotateFlipType.Rotate180FlipXY, outputFormat, fs);
        }

        #endregion

        #region Public method RenderPageToStream(int pageIndex, RotateFlipType rotateFlipType, RasterOutputFormat outputFormat, Stream stream)

        /// <summary>
        /// Renders specified page into specified output stream
        /// </summary>
        /// <param name="pageIndex">Zero-based index of the page</param>
        /// <param name="rotateFlipType">Value indicating whether or not and how to rotate the image.</param>
        /// <param name="outputFormat">Output format</param>
        /// <param name="stream">Output stream</param>
        public void RenderPageToStream(int pageIndex, RotateFlipType rotateFlipType, RasterOutputFormat outputFormat, Stream stream)
        {
            Image image = RenderPageToImage(pageIndex, rotateFlipType);
            try
            {
                try
                {
                    // Save & encode
					if (outputFormat == RasterOutputFormat.JPEG)
					{
						// JPEG is saved with the configured quality
						ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
						// The last matching encoder wins; GDI+ normally exposes one JPEG encoder.
						ImageCodecInfo encoder = null;
						for (int j = 0; j < encoders.Length; ++j)
							if (encoders[j].MimeType == "image/jpeg")
								encoder = encoders[j];

						EncoderParameters encoderParameters = new EncoderParameters(1);
						// The quality must be passed as long; the cast picks the Int64 overload.
						encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)this.JPEGQuality);

						image.Save(stream, encoder, encoderParameters);
					}
					else
						image.Save(stream, ConvertFormat(outputFormat));

					// Flushed but not closed; the stream stays owned by the caller.
					stream.Flush();
                }
                catch (Exception exc)
                {                    
                    throw new PDFRendererException("Could not save image to stream.", exc);
                }
            }
            finally
            {
                // Disposed whether or not saving succeeds; callers get only the encoded bytes.
                image.Dispose();
            }
        }

        #endregion

        #region Public method RenderPageToStream(int pageIndex, RasterOutputFormat outputFormat, Stream stream)

        /// <summary>
        /// Renders specified page into specified output stream using default settings
        /// </summary>
        /// <param name="pageIndex">Zero-based index of the page</param>
        /// <param name="outputFormat">Output format</param>
        /// <param name="stream">Output stream</param>
        public void RenderPageToStream(int pageIndex, RasterOutputFormat outputFormat, Stream stream)
        {
            RenderPageToStream(pageIndex, RotateFlipType.Rotate180FlipXY, outputFormat, stream);
        }

        #endregion

        /// <summary>
        /// Unknown formats fall back to PNG here, while FormatToString gives them an empty
        /// extension.
        /// </summary>
        private ImageFormat ConvertFormat(RasterOutputFormat outputFormat)
        {
            switch (outputFormat)
            {
                case RasterOutputFormat.BMP:
                    return ImageFormat.Bmp;
                case RasterOutputFormat.GIF:
                    return ImageFormat.Gif;
                case RasterOutputFormat.JPEG:
                    return ImageFormat.Jpeg;
                case RasterOutputFormat.PNG:
                    return ImageFormat.Png;
                case RasterOutputFormat.TIFF:
                    return ImageFormat.Tiff;
                default:
                    return ImageFormat.Png;                    
            }
        }

        /// <summary>
        /// File extensions for RenderDocumentToFolder: TIFF uses "tif", JPEG uses "jpeg".
        /// </summary>
        private string FormatToString(RasterOutputFormat outputFormat)
        {
            switch (outputFormat)
            {
                case RasterOutputFormat.BMP:
                    return "bmp";
                case RasterOutputFormat.GIF:
                    return "gif";
                case RasterOutputFormat.JPEG:
                    return "jpeg";
                case RasterOutputFormat.PNG:
                    return "png";
                case RasterOutputFormat.TIFF:
                    return "tif";
                default:
                    return "";
            }
        }

        #region Public method RenderDocumentToFolder(RasterOutputFormat outputFormat, string outputFolder)

        /// <summary>
        /// Renders all pages of current PDF file to output images stored in specified folder
        /// </summary>
        /// <param name="outputFormat">Output format</param>
        /// <param name="outputFolder">Absolute or relative path to existing folder</param>
        /// <returns>Array of created file names</returns>
        /// <remarks>Each output image will have it's zero-based page index as part of its file name.<br></br>
        /// For example: page00.png, page01.png, etc...</remarks>
        public string[] RenderDocumentToFolder(RasterOutputFormat outputFormat, string outputFolder)
        {
            // The folder is not created; a missing folder fails before any page is rendered.
            if (!Directory.Exists(outputFolder))
                throw new PDFRendererException("Specified output folder does not exist.");

            ArrayList filesList = new ArrayList();
            for (int i = 0; i < GetPageCount(); i++)
            {
                // assemble image file path as: page00.png
                string imageFileName = String.Format("page{0:00}.{1}", i, FormatToString(outputFormat));
                string imageFilePath = Path.Combine(outputFolder, imageFileName);
                
                // render specified page to image file
                RenderPageToFile(i, outputFormat, imageFilePath);
                
                // add created file to output files list
                filesList.Add(imageFilePath);
            }

            // Paths are returned in page order and built with Path.Combine, so they are relative
            // when outputFolder is.
            return (string[])filesList.ToArray(typeof(string));
        }

        #endregion

        #region Public method RenderPageRangeToMultipageTIFFFile(int startPageIndex, int endPageIndex, TIFFCompression tiffCompression, string fileName)

        /// <summary>
        /// Renders the specified range of pages to multipage TIFF image using specified compression and output file name
        /// </summary>
        /// <param name="startPageIndex">Zero-based start page index</param>
        /// <param name="endPageIndex">Zero-based end page index (could be -1 to set the index of last page)</param>
        /// <param name="tiffCompression">Specified TIFF image compression</param>
        /// <param name="fileName">Absolute or relative path to output TIFF file</param>
        public void RenderPageRangeToMultipageTIFFFile(int startPageIndex, int endPageIndex, TIFFCompression tiffCompression, string fileName)
        {
            // Opened ReadWrite, unlike the single-page file methods; the whole range is written to
            // this one stream.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                RenderPageRangeToMultipageTIFFStream(startPageIndex, endPageIndex, tiffCompression, fs);
        }

        #endregion

        #region Public method RenderPageRangeToMultipageTIFFStream(int startPageIndex, int endPageIndex, TIFFCompression tiffCompression, Stream stream)

		// helpers for JPEG-compressed multipage TIFF via LibTiff
		private static byte[] GetImageRasterBytes(Bitmap bmp, PixelFormat format)
		{
			// Copies the pixels in the requested format, including the row padding GDI+ adds to
			// make each stride a multiple of 4 bytes. Example: 2550 px x 3 = 7650 bytes per row,
			// stride 7652. Returns null if locking or copying fails.
			Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
			byte[] rgbValues;
			try
			{
				BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, format);
				rgbValues = new byte[bmpData.Stride * bmpData.Height];
				Marshal.Copy(bmpData.Scan0, rgbValues, 0, rgbValues.Length);
				bmp.UnlockBits(bmpData);
			}
			catch
			{
				return null;
			}

			return rgbValues;
		}
		
		private static void ConvertSamples(byte[] data, int width, int height)
		{
			// Stride is recovered from the buffer length, which works because the buffer is
			// exactly Stride * height bytes.
			var Stride = data.Length / height;
			for (int y = 0; y < height; y++)
			{
				// Swaps bytes 0 and 2 of every pixel in place (GDI+ stores 24bpp as B, G, R;
				// LibTiff expects R, G, B); padding bytes past width * 3 are left alone.
				for (int src = Stride * y, end = src + width * 3, dst = Stride * y; src < end; src += 3, dst += 3)
				{
					byte R = data[src + 2];
					data[dst + 2] = data[src];
					data[dst] = (byte)R;
				}
			}
		}
		
		private static void RemovePadding(byte[] raster, int width, int height)
		{
			// Same stride recovery as ConvertSamples; this must run after it, since ConvertSamples
			// expects padded rows.
			int Stride = raster.Length / height;
			int padding = width * 3;
			// Packs rows to width * 3 bytes. Row 0 is already in place, so copying starts at row
			// 1; BlockCopy handles the overlapping ranges. Bytes after width * height * 3 are left
			// stale and are not written. Example: row 1 moves from offset 7652 to 7650.
			for (int line = 1, src = Stride, dst = padding; line < height; line++)
			{
				Buffer.BlockCopy(raster, src, raster, dst, padding);
				src += Stride;
				dst += padding;
			}
		}
		
		private long GetTiffCompression(TIFFCompression tiffCompression)
		{
			// Maps to the GDI+ encoder values; JPEG and any other unlisted value fall back to LZW,
			// although JPEG never reaches here.
			switch (tiffCompression)
			{
				case TIFFCompression.None:
					return (long)EncoderValue.CompressionNone;
				case TIFFCompression.LZW:
					return (long)EncoderValue.CompressionLZW;
				case TIFFCompression.CCITT3:
					return (long)EncoderValue.CompressionCCITT3;
				case TIFFCompression.CCITT4:
					return (long)EncoderValue.CompressionCCITT4;
				case TIFFCompression.RLE:
					return (long)EncoderValue.CompressionRle;
			}
			return (long)EncoderValue.CompressionLZW;
		}
		
        /// <summary>
        /// Renders the specified range of pages to multipage TIFF image using specified compression and output stream
        /// </summary>
        /// <param name="startPageIndex">Zero-based start page index</param>
        /// <param name="endPageIndex">Zero-based end page index (could be -1 to set the index of last page)</param>
        /// <param name="tiffCompression">Specified TIFF image compression</param>
        /// <param name="stream">Output stream</param>
        public void RenderPageRangeToMultipageTIFFStream(int startPageIndex, int endPageIndex, TIFFCompression tiffCompression, Stream stream)
        {
            if (Document == null)
                throw new PDFRendererException("PDF document is not loaded.");

            // check page bounds
			if (!Bytescout.Utils.Helpers.CheckBounds(Document.Pages, startPageIndex))
				throw new IndexOutOfRangeException("Invalid start page index.");
            
            // corrects end page index
            if (endPageIndex == -1)
                endPageIndex = this.GetPageCount() - 1;

            // check page bounds
			if (!Bytescout.Utils.Helpers.CheckBounds(Document.Pages, endPageIndex))
				throw new IndexOutOfRangeException("Invalid end page index.");
            
            // make sure indices are in order
            if (startPageIndex > endPageIndex)
                throw new ArgumentException("startPageIndex must be greater then endPageIndex.");

            // create multipage TIFF image
			
			if (tiffCompression == TIFFCompression.JPEG)
			{
				// Inclusive count: pages 2 to 4 give 3.
				int pageCount = endPageIndex - startPageIndex + 1;
				
				// "in-memory" is only the name LibTiff reports; data goes to the given stream
				// through TiffStream, in write mode.
				using (var tiff = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("in-memory", "w", stream, new BitMiracle.LibTiff.Classic.TiffStream()))
				{
					// Zero-based position within the output file, written to PAGENUMBER; p is the
					// document page.
					int pageIndex = 0;
					for (int p = startPageIndex; p <= endPageIndex; p++)
					{
						// Default rendering returns Format24bppRgb, so the LockBits below copies
						// without conversion.
						using (Bitmap bitmap = (Bitmap) this.RenderPageToImage(p))
						{
							byte[] raster = GetImageRasterBytes(bitmap, PixelFormat.Format24bppRgb);
							
							// Tags are set again for every page because each WriteDirectory starts
							// a new, empty directory.
							tiff.SetField(BitMiracle.LibTiff.Classic.TiffTag.IMAGEWIDTH, bitmap.Width);
							tiff.SetField(BitMiracle.LibTiff.Classic.TiffTag.IMAGELENGTH, bitmap.Height);
							// One strip holds the whole page, so strip 0 is the only strip
							// written.
							tiff.SetField(BitMiracle.LibTiff.Classic.TiffTag.ROWSPERSTRIP, bitmap.Height);
							tiff.SetField(BitMiracle.LibTiff.Classic.TiffTag.SAMPLESPERPIXEL, 3);
							tiff.SetField(BitMiracle.LibTiff.Classic.TiffTag.BITSPERSAMPLE, 8);
							tiff.SetField(BitMiracle.LibTiff.Classic.TiffTag.XRESOLUTION, this.Resolution);
							tiff.SetField(BitMiracle.LibTiff.Classic.TiffTag.YRESOLUTION, this.Resolution);
							// With JPEGCOLORMODE RGB, LibTiff accepts RGB input and converts it to
							// the YCbCr stored in the file.
							tiff.SetField	(BitMiracle.LibTiff.Classic.TiffTag.PHOTOMETRIC, BitMiracle.LibTiff.Classic.Photometric.YCBCR);
							tiff.SetField	(BitMiracle.LibTiff.Classic.TiffTag.PLANARCONFIG, BitMiracle.LibTiff.Classic.PlanarConfig.CONTIG);
							tiff.SetField	(BitMiracle.LibTiff.Classic.TiffTag.COMPRESSION, BitMiracle.LibTiff.Classic.Compression.JPEG);
							tiff.SetField	(BitMiracle.LibTiff.Classic.TiffTag.JPEGCOLORMODE, BitMiracle.LibTiff.Classic.JpegColorMode.RGB);
							// Each strip carries its own JPEG tables instead of a shared
							// JPEGTABLES tag.
							tiff.SetField	(BitMiracle.LibTiff.Classic.TiffTag.JPEGTABLESMODE, BitMiracle.LibTiff.Classic.JpegTablesMode.NONE);
							tiff.SetField	(BitMiracle.LibTiff.Classic.TiffTag.JPEGQUALITY, this.JPEGQuality);
							tiff.SetField			(BitMiracle.LibTiff.Classic.TiffTag.SUBFILETYPE, BitMiracle.LibTiff.Classic.FileType.PAGE);
							// Page number and total, e.g. 0 of 3, 1 of 3, 2 of 3.
							tiff.SetField			(BitMiracle.LibTiff.Classic.TiffTag.PAGENUMBER, pageIndex, pageCount);
							
							// Order matters: the swap uses padded row offsets, so it must run
							// before padding is removed.
							ConvertSamples(raster, bitmap.Width, bitmap.Height); // BGR => RGB
							RemovePadding(raster, bitmap.Width, bitmap.Height); // padding => without padding
							
							// The byte count is the packed size: 2550 x 3300 x 3 = 25,245,000
							// bytes; the stale tail is excluded.
							tiff.WriteEncodedStrip(0, raster, bitmap.Height*bitmap.Width*3);
							// Ends this page's directory; the next SetField calls describe the
							// next page.
							tiff.WriteDirectory();
						}
						pageIndex++;
					}
					tiff.Flush();
					
					stream.Flush();
				}
				
				// The GDI+ path below is skipped for JPEG compression.
				return;
			}
			
			EncoderParameters encoderParameters = null;
            Encoder saveFlagEncoder			= Encoder.SaveFlag;
            Encoder compressionEncoder		= Encoder.Compression;
            // The GDI+ path builds the file in three steps: the first page saved with MultiFrame,
            // each later page added with FrameDimensionPage, then a final Flush.
            ImageCodecInfo encoder			= Bytescout.Utils.Helpers.GetEncoderInfo("image/tiff");
            long tiffCompressionCode		= GetTiffCompression(tiffCompression);
            Image masterImage				= null;
            
            for (int pageIndex = startPageIndex; pageIndex <= endPageIndex; pageIndex++)
            {
                // render the page and add it as a frame
                Bitmap slaveImage = (Bitmap)this.RenderPageToImage(pageIndex);
                try
                {
                    // GDI+ CCITT compression needs 1 bit per pixel, so those pages are dithered
                    // first; the call may replace the bitmap by ref.
                    if (tiffCompression == TIFFCompression.CCITT3 || tiffCompression == TIFFCompression.CCITT4)
                        Bytescout.Utils.Helpers.ConvertTo1BitBayerOrderedDithering(ref slaveImage);
                    
                    // Compression is set on every frame, so each page is encoded with the same
                    // scheme.
                    encoderParameters = new EncoderParameters(2);
                    encoderParameters.Param[1] = new EncoderParameter(compressionEncoder, tiffCompressionCode);
                    if (pageIndex == startPageIndex)
                    {
                        // The first page becomes the master and must stay alive until the final
                        // Flush, so it is not disposed in the finally below.
                        masterImage = slaveImage;
                        encoderParameters.Param[0] = new EncoderParameter(saveFlagEncoder, (long)EncoderValue.MultiFrame);
                        masterImage.Save(stream, encoder, encoderParameters);
                    }
                    else
                    {
                        encoderParameters.Param[0] = new EncoderParameter(saveFlagEncoder, (long)EncoderValue.FrameDimensionPage);
                        masterImage.SaveAdd(slaveImage, encoderParameters);
                    }
                }
                finally
                {
                    // Later pages are disposed once added; the master is kept.
                    if (pageIndex != startPageIndex && slaveImage != null)
                        slaveImage.Dispose();
                }
            }
            
            // finish the multipage file
            encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = new EncoderParameter(saveFlagEncoder, (long)EncoderValue.Flush);
            // Closes the multiframe file; without it the TIFF is left unfinished.
            masterImage.SaveAdd(encoderParameters);
            
            stream.Flush();
            
            // The master is released only after the Flush has completed the file.
            masterImage.Dispose();
        }

        #endregion
    }
}
