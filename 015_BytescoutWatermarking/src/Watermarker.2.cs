/*
 * Watermarks a queue of input images. Each image is loaded, reduced to a drawable bitmap and
 * optionally resized, drawn over by every registered watermark, given optional effects, and
 * encoded into a memory stream in its output format. The encoded bytes are kept for GetImageBytes
 * and written either to OutputOptions.OutputStream or to a temporary file that Execute then copies
 * to a destination path. Execute runs the loop and hands each image to one of five per-format
 * routines (GIF, TIFF, JPEG, PNG, BMP), which share PreprocessImage and ApplyEffects. Callers add
 * inputs and watermarks before calling Execute, and the Progress, UserActionRequired and
 * FileExists events let the host abort, handle a failed file or decide what happens to an existing
 * output file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace Bytescout.Watermarking
{
    /// <summary>
    ///     Main application class of the SDK
    /// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Watermarker : IWatermarker
	{

        /// <summary>
        /// Occurs before saving file. Allows to control and stop processing.
        /// </summary>
        public event ProgressEventHandler Progress;
        /// <summary>
        /// The abort flag is passed by reference, so a handler stops processing by setting it to
        /// true. When no handler is attached, abort keeps whatever value the caller passed in.
        /// </summary>
        protected void OnProgress(double percent, string status, string processedFile, ref bool abort)
        {
            if (Progress != null)
                Progress(percent, status, processedFile, ref abort);
        }

        /// <summary>
        /// Occurs when error happens during processing.
        /// </summary>
        public event UserActionRequiredEventHandler UserActionRequired;
        /// <summary>
        /// A handler sets abort to end the whole batch. Execute calls this only when a handler is
        /// attached. Without one, the exception is rethrown and the batch ends.
        /// </summary>
        protected void OnUserActionRequired(string processedFile, Exception e, ref bool abort)
        {
            if (UserActionRequired != null)
                UserActionRequired(processedFile, e, ref abort);
        }

        /// <summary>
        /// Occurs when output file already exists
        /// </summary>
        public event FileExistsEventHandler FileExists;

        //engine
        readonly List<InputImageFile> _inputImages = new List<InputImageFile>();
        /// <summary>
        /// Watermarks are applied in list order. Execute appends one extra watermark for the length
        /// of a run and removes the last list entry afterwards, so adding a watermark from an event
        /// handler during Execute would shift which entry gets removed.
        /// </summary>
        readonly List<WatermarkBase> _watermarks = new List<WatermarkBase>();
        /// <summary>
        /// Holds the encoded output of the most recent Process* call and is overwritten for every
        /// image. It is null until the first image is processed, and it is left unchanged when a
        /// run is aborted before the save step.
        /// </summary>
        byte[] _lastProcessedImageBytes = null;
        
        /// <summary>
        /// The property setter can replace the whole options object. Every step reads OutputOptions
        /// at the moment it runs, so changing the object between images affects the images that
        /// follow.
        /// </summary>
        OutputOptions _outputOptions = new OutputOptions();

        /// <summary>
        /// When true, the GIF and TIFF routines use inputImage.Image alone and do not read frames
        /// through GetFrameCount/GetFrame.
        /// </summary>
        private bool _forceSingleFrame = false;

        internal static bool CompatibilityMode = false;


        /// <summary>
        ///     List of input files for processing
        /// </summary>
        public InputImageFile[] InputImages
        {
            // Returns a new array on each call, so changing the array does not change the queue.
            // Use AddInputFile or Clear for that.
            get { return _inputImages.ToArray(); }
        }

        /// <summary>
        ///     List of watermarks to apply
        /// </summary>
        public WatermarkBase[] Watermarks
        {
            // Returns a snapshot, so the per-format routines iterate a copy that also contains any
            // watermark Execute appended for the run.
            get { return _watermarks.ToArray(); }
        }

        /// <summary>
        ///     Output options
        /// </summary>
        public OutputOptions OutputOptions
        {
            get { return _outputOptions; }
            set { _outputOptions = value; }
        }

        /// <summary>
        /// If set, then only one first frame will be processed in multiframed gif, and output will consist from one frame only
        /// </summary>
        public bool ForceSingleFrame
        {
            get { return _forceSingleFrame; }
            set { _forceSingleFrame = value; }
        }
        
        public Watermarker()
        {

        }

        public Watermarker(string userName, string key)
        {
            InitLibrary(userName, key);
        }

        public void InitLibrary(string userName, string key)
        {
        }
        
        public void AddInputFile(string inputFilename)
        {
            // The output name is only the input's file name, with no directory, so
            // GetDestinationPath puts it in the directory chosen by OutputOptions.Destination.
            _inputImages.Add(new InputImageFile(inputFilename, Path.GetFileName(inputFilename)));
        }

        public void AddInputFile(string inputFilename, string outputFilename)
        {
            _inputImages.Add(new InputImageFile(inputFilename, outputFilename));
        }

        public void AddInputFile(Image image)
        {
            // With a null output name, GetDestinationPath falls back to the input file name. If
            // that is empty too, it uses a hexadecimal hash of the InputImageFile.
            _inputImages.Add(new InputImageFile(image, null));
        }

        public void AddInputFile(Image image, string outputFilename)
        {
            _inputImages.Add(new InputImageFile(image, outputFilename));
        }

        public void AddInputFile(InputImageFile inputImageFile)
        {
            _inputImages.Add(inputImageFile);
        }

        public int AddWatermark(WatermarkBase watermark)
        {
            // The returned value is the watermark's position in the list. Reset and Clear empty
            // the list, so indices handed out earlier no longer apply after those calls.
            _watermarks.Add(watermark);

            return _watermarks.Count - 1;
        }

        private static string ImageFormatToExtension(ImageFormat format)
        {
            // Returns the extension without a dot for the five supported formats and an empty
            // string for anything else. Execute passes only formats returned by GetOutputFormat,
            // which always picks one of these five.
            if (format.Guid == ImageFormat.Bmp.Guid) return "bmp";
            else if (format.Guid == ImageFormat.Gif.Guid) return "gif";
            else if (format.Guid == ImageFormat.Jpeg.Guid) return "jpg";
            else if (format.Guid == ImageFormat.Png.Guid) return "png";
            else if (format.Guid == ImageFormat.Tiff.Guid) return "tif";

            return "";
        }

        internal static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            // Scans the installed GDI+ encoders and returns the first one whose MIME type matches
            // exactly. Returns null when none matches.
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        private static string IncrementFileName(string path)
        {
            string directory = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);

            string result;
            int counter = 0;
            do
            {
                counter++;
                // The counter starts at 1 and goes up until no file with that name exists. For
                // example, C:\out\a.jpg becomes C:\out\a(1).jpg, or a(2).jpg if a(1).jpg is
                // already there. A backslash is always used as the separator.
                result = string.Format("{0}\\{1}({2}){3}", directory, name, counter, ext);
            }
            while (File.Exists(result));

            return result;
        }

        private ImageFormat GetOutputFormat(InputImageFile inputImage)
        {
            ImageFormat fmt;

            // Any OutputFormats value not listed here, including JPEG itself, falls to the default
            // branch and selects JPEG.
            switch (OutputOptions.ImageFormat)
            {
                case OutputFormats.KeepOriginal:
                    fmt = inputImage.OriginalFormat;
                    break;
                case OutputFormats.GIF:
                    fmt = ImageFormat.Gif;
                    break;
                case OutputFormats.PNG:
                    fmt = ImageFormat.Png;
                    break;
                case OutputFormats.TIFF:
                    fmt = ImageFormat.Tiff;
                    break;
                case OutputFormats.BMP:
                    fmt = ImageFormat.Bmp;
                    break;
                default:
                    fmt = ImageFormat.Jpeg;
                    break;
            }

            // KeepOriginal can return a format that no Process* routine handles. Anything outside
            // the five supported formats becomes JPEG, so the dispatch in Execute always matches
            // one of its branches.
            if (fmt.Guid != ImageFormat.Jpeg.Guid && fmt.Guid != ImageFormat.Png.Guid && fmt.Guid != ImageFormat.Tiff.Guid && fmt.Guid != ImageFormat.Bmp.Guid && fmt.Guid != ImageFormat.Gif.Guid)
            {
                fmt = ImageFormat.Jpeg;
            }

            return fmt;
        }

        private string GetDestinationPath(InputImageFile inputImage)
        {
            string destinationDirectory;
            string filename = "";

            // When the caller supplies a stream, no destination path is needed. The empty string
            // is returned, and Execute skips the file copy because OutputStream is not null.
            if (OutputOptions.OutputStream != null)
            {
                return "";
            }

            string path;
            // An output name that carries its own directory is used as given, resolved against the
            // current directory. In that case OutputOptions.Destination is not consulted.
            if (!String.IsNullOrEmpty(inputImage.OutputFileName) && !String.IsNullOrEmpty(System.IO.Path.GetDirectoryName(inputImage.OutputFileName)))
            {
                path = Path.GetFullPath(inputImage.OutputFileName);
            }
            else
            {

                if (OutputOptions.Destination == OutputOptions.Destinations.OutputDirectory)
                {
                    destinationDirectory = Path.GetFullPath(OutputOptions.OutputDirectory);
                }
                else
                {
                    // An input without a file name, such as an image added from memory, goes to
                    // the current directory. Otherwise the output goes next to the input file.
                    destinationDirectory = String.IsNullOrEmpty(inputImage.InputFileName) ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(Path.GetFullPath(inputImage.InputFileName));
                }
                // The trailing backslash lets the file name be appended by plain concatenation
                // below.
                if (!destinationDirectory.EndsWith("\\"))
                {
                    destinationDirectory += "\\";
                }

                // An output name that has no directory part is placed in the directory chosen
                // above.
                if (!string.IsNullOrEmpty(inputImage.OutputFileName))
                    filename = inputImage.OutputFileName;
                else if (!string.IsNullOrEmpty(inputImage.InputFileName))
                    filename = System.IO.Path.GetFileName(inputImage.InputFileName);

                if (string.IsNullOrEmpty(filename))
                    filename = string.Format("{0:x8}", inputImage.GetHashCode());
                path = destinationDirectory + filename;
            }

            return path;
        }

        private static long GetTiffCompression(InputImageFile inputImage)
        {
            // Maps the input's recorded TIFF compression code to the value passed with the
            // Compression encoder parameter: 1→6, 2→5, 3→3, 4→4, 5→2. Any other code also maps to
            // 2.
            switch (inputImage.TIFFOriginalCompression)
            {
                case 1: return 6;
                case 2: return 5;
                case 3: return 3;
                case 4: return 4;
                case 5: return 2;

                default:
                    return 2;
            }
        }

        /// <summary>
        /// After calling this method all in-memory (unsaved) changes of the image will be lost. Image will be reloaded from the disk.
        /// </summary>
        /// <param name="imageIndex"></param>
        public void ReloadImage(int imageIndex)
        {
            // An index outside 0..Count-1 throws. An image that is already loaded is reloaded from
            // its source; otherwise it is loaded for the first time.
            if (imageIndex < 0 || imageIndex >= _inputImages.Count) throw new WatermarkingException("Invalid image index.");

            if (_inputImages[imageIndex].IsLoaded)
                _inputImages[imageIndex].Reload();
            else
                _inputImages[imageIndex].Load();
        }

        public void Reset(int imageIndex)
        {
            if (imageIndex < 0 || imageIndex >= _inputImages.Count) throw new WatermarkingException("Invalid image index.");

            // The image is reloaded first, but the watermark list cleared next is shared by all
            // images, not only this one.
            ReloadImage(imageIndex);
            _watermarks.Clear();
        }
        
        /// <summary>
        /// Replaces the caller's bitmap through ref and disposes the one it replaces. For that
        /// reason every caller compares its variable with inputImage.Image afterwards. The target
        /// size starts as the current size and changes only when OutputOptions.Resize is set.
        /// </summary>
        private void PreprocessImage(ref Bitmap image)
        {
                //pixel format
                int width = image.Width;
                int height = image.Height;
                // The original resolution converts physical sizes (in, cm, mm) into pixels in the
                // Actual resize mode.
                float hres = image.HorizontalResolution;
                float vres = image.VerticalResolution;
                float resizeRatio = 1.0F;

                // CMYK or YCCK images, and the listed pixel format value, are cloned into 32bpp
                // premultiplied ARGB before any drawing takes place.
                if (image.PixelFormat == (PixelFormat)0x200F ||
                    (image.Flags & (int)ImageFlags.ColorSpaceCmyk) == (int)ImageFlags.ColorSpaceCmyk ||
                    (image.Flags & (int)ImageFlags.ColorSpaceYcck) == (int)ImageFlags.ColorSpaceYcck)
                {
                    //bad pixel format, convert to 32 bit
                    Bitmap newImage = image.Clone(new Rectangle(0, 0, image.Width, image.Height), PixelFormat.Format32bppPArgb);
                    // Because image is passed by ref, the caller's variable now points at the
                    // clone, while the disposed bitmap may still be referenced by
                    // inputImage.Image.
                    image.Dispose();
                    image = newImage;
                }

                //resize
                if (OutputOptions.Resize)
                {
                    // In Pixels mode, both the width and the height must be at least 1, even when
                    // FitWithin uses only one of them.
                    if (OutputOptions.ResizeType == ResizeType.Pixels)
                    {
                        //checking for correct input
                        if (OutputOptions.ResizeWidthInPixels < 1)
                        {
                            throw new WatermarkingException("Invalid width is specified.");
                        }

                        if (OutputOptions.ResizeHeightInPixels < 1)
                        {
                            throw new WatermarkingException("Invalid height is specified.");
                        }

                        if (OutputOptions.ResizeFitWithin == FitWithin.WidthOnly)
                        {
                            width = OutputOptions.ResizeWidthInPixels;
                            // Width-only fit keeps the aspect ratio. For example, a 1000x500 image
                            // with a target width of 200 gives a ratio of 0.2 and a height of 100.
                            // The height is truncated, not rounded.
                            resizeRatio = (float)OutputOptions.ResizeWidthInPixels / (float)image.Width;
                            height = (int)(image.Height * resizeRatio);
                        }
                        else if (OutputOptions.ResizeFitWithin == FitWithin.HeightOnly)
                        {
                            height = OutputOptions.ResizeHeightInPixels;
                            resizeRatio = (float)OutputOptions.ResizeHeightInPixels / (float)image.Height;
                            width = (int)(image.Width * resizeRatio);
                        }
                        else if (OutputOptions.ResizeFitWithin == FitWithin.WidthAndHeight)
                        {
                            //calculate resizing raito based on width range
                            //if angle desired image height is less than the desired height, then saled it angle out
                            width = OutputOptions.ResizeWidthInPixels;
                            // Fits to the width first, then shrinks further if the height is too
                            // large. For example, 1000x800 into 200x100 first gives 200x160; since
                            // 160 > 100 the ratio becomes 0.125, giving 125x100.
                            resizeRatio = (float)OutputOptions.ResizeWidthInPixels / (float)image.Width;
                            height = (int)(image.Height * resizeRatio);

                            //check height fit
                            if (height > OutputOptions.ResizeHeightInPixels)
                            {
                                //recalculate proportions
                                height = OutputOptions.ResizeHeightInPixels;
                                resizeRatio = (float)OutputOptions.ResizeHeightInPixels / (float)image.Height;
                                width = (int)(image.Width * resizeRatio);
                            }
                        }
                        else
                        {
                            //ignore everything and just strech!
                            width = OutputOptions.ResizeWidthInPixels;
                            // Any other FitWithin value stretches the image to the exact box and
                            // ignores the aspect ratio.
                            height = OutputOptions.ResizeHeightInPixels;
                        }

                        if (OutputOptions.DontEnlargeSmallImages)
                        {
                            // The original size is kept only when both dimensions would grow. If
                            // one dimension grows and the other shrinks, the computed size stands.
                            if (width > image.Width && height > image.Height)
                            {
                                width = image.Width;
                                height = image.Height;
                            }
                        }
                    }
                    else if (OutputOptions.ResizeType == ResizeType.Percentage)
                    {
                        // Only zero is rejected here. Other values scale both sides with
                        // truncation; for example, 150% of 400x300 gives 600x450, and 33% of
                        // 100x100 gives 33x33.
                        if (OutputOptions.ResizePercentage == 0)
                        {
                            throw new WatermarkingException("Invalid resizing percent is specified.");
                        }
                        
                        width = (int)((float)image.Width * (float)OutputOptions.ResizePercentage / (float)100.0);
                        height = (int)((float)image.Height * (float)OutputOptions.ResizePercentage / (float)100.0);

                    }
                    else if (OutputOptions.ResizeType == ResizeType.Actual)
                    {
                        //convert sizes into inches
                        //checking for correct input
                        if (OutputOptions.ResizeWidthInUnits < 1)
                        {
                            throw new WatermarkingException("Invalid width is specified.");
                        }

                        if (OutputOptions.ResizeHeightInUnits < 1)
                        {
                            throw new WatermarkingException("Invalid height is specified.");
                        }

                        if (OutputOptions.ResizeFitWithin == FitWithin.WidthOnly)
                        {

                            // Inches are multiplied by the DPI, while centimetres are first
                            // divided by 2.54 and millimetres by 25.4. For example, 5 cm at 96 DPI
                            // gives 5/2.54*96 ≈ 188.98, which rounds to 189 px. If the unit
                            // matches none of the three, the width stays at the original width.
                            if (OutputOptions.ResizeActualUnits == ActualSizeUnits.@in)
                                width = (int)Math.Round(OutputOptions.ResizeWidthInUnits * hres);
                            else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
                                width = (int)Math.Round((OutputOptions.ResizeWidthInUnits / 2.54F) * hres);
                            else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
                                width = (int)Math.Round((OutputOptions.ResizeWidthInUnits / 25.4F) * hres);

                            // The ratio is taken from the pixel width just computed, so the height
                            // keeps the source proportions.
                            resizeRatio = (float)width / (float)image.Width;
                            height = (int)(image.Height * resizeRatio);
                        }
                        else if (OutputOptions.ResizeFitWithin == FitWithin.HeightOnly)
                        {
                            if (OutputOptions.ResizeActualUnits == ActualSizeUnits.@in)
                                height = (int)Math.Round(OutputOptions.ResizeHeightInUnits * vres);
                            else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
                                height = (int)Math.Round((OutputOptions.ResizeHeightInUnits / 2.54F) * vres);
                            else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
                                height = (int)Math.Round((OutputOptions.ResizeHeightInUnits / 25.4F) * vres);

                            resizeRatio = (float)height / (float)image.Height;
                            width = (int)(image.Width * resizeRatio);
                        }
                        else if (OutputOptions.ResizeFitWithin == FitWithin.WidthAndHeight)
                        {
                            if (OutputOptions.ResizeActualUnits == ActualSizeUnits.@in)
                                width = (int)Math.Round(OutputOptions.ResizeWidthInUnits * hres);
                            else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
                                width = (int)Math.Round((OutputOptions.ResizeWidthInUnits / 2.54F) * hres);
                            else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
                                width = (int)Math.Round((OutputOptions.ResizeWidthInUnits / 25.4F) * hres);

                            // The height limit in the next check uses the same unit conversion
                            // written inline. If the proportional height exceeds it, the height is
                            // pinned to the limit and the width is scaled down to match.
                            resizeRatio = (float)width / (float)image.Width;
                            height = (int)(image.Height * resizeRatio);

                            //check height fit
                            if (height > (int)Math.Round((OutputOptions.ResizeActualUnits == ActualSizeUnits.cm ? OutputOptions.ResizeHeightInUnits / 2.54F : OutputOptions.ResizeActualUnits == ActualSizeUnits.mm ? OutputOptions.ResizeHeightInUnits / 25.4F : OutputOptions.ResizeHeightInUnits) * vres))
                            {
                                if (OutputOptions.ResizeActualUnits == ActualSizeUnits.@in)
                                    height = (int)Math.Round(OutputOptions.ResizeHeightInUnits * vres);
                                else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
                                    height = (int)Math.Round((OutputOptions.ResizeHeightInUnits / 2.54F) * vres);
                                else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
                                    height = (int)Math.Round((OutputOptions.ResizeHeightInUnits / 25.4F) * vres);

                                resizeRatio = (float)height / (float)image.Height;
                                width = (int)(image.Width * resizeRatio);
                            }
                        }
                        else
                        {
                            //ignore everything and just strech!
                            if (OutputOptions.ResizeActualUnits == ActualSizeUnits.@in)
                            {
                                width = (int)Math.Round(OutputOptions.ResizeWidthInUnits * hres);
                                height = (int)Math.Round(OutputOptions.ResizeHeightInUnits * vres);
                            }
                            else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
                            {
                                width = (int)Math.Round((OutputOptions.ResizeWidthInUnits / 2.54F) * hres);
                                height = (int)Math.Round((OutputOptions.ResizeHeightInUnits / 2.54F) * vres);
                            }
                            else if (OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
                            {
                                width = (int)Math.Round((OutputOptions.ResizeWidthInUnits / 25.4F) * hres);
                                height = (int)Math.Round((OutputOptions.ResizeHeightInUnits / 25.4F) * vres);
                            }
                        }

                    }

                }

                // The image is redrawn onto a new 32bpp bitmap when it is resized, when its
                // resolution is overridden, or when it is in one of the listed indexed, 16-bit or
                // undefined formats. Without a resize, width and height still hold the original
                // size.
                if (OutputOptions.Resize ||
                    OutputOptions.OverrideResolution ||
                    image.PixelFormat == PixelFormat.Format8bppIndexed ||
                    image.PixelFormat == PixelFormat.Format1bppIndexed ||
                    image.PixelFormat == PixelFormat.Format4bppIndexed ||
                    image.PixelFormat == PixelFormat.Undefined ||
                    image.PixelFormat == PixelFormat.DontCare ||
                    image.PixelFormat == PixelFormat.Format16bppArgb1555 ||
                    image.PixelFormat == PixelFormat.Format16bppGrayScale
                    )
                {

                    //find index of transparent color in the palette
                    Color indexed_transparentColor = Color.Empty;
                    if (image.PixelFormat == PixelFormat.Format8bppIndexed)
                    {
                        // Takes the first fully transparent palette entry with its alpha forced to
                        // 255. The new bitmap is filled with that opaque colour before drawing, so
                        // formerly transparent areas show that colour.
                        foreach (Color c in image.Palette.Entries)
                        {
                            if (c.A == 0)
                            {
                                indexed_transparentColor = Color.FromArgb(255, c);
                                break;
                            }
                        }
                    }

                    if (OutputOptions.OverrideResolution)
                    {
                        // The override changes only the resolution tag of the new bitmap. Pixel
                        // sizes for the Actual mode were already computed from the original
                        // resolution above.
                        hres = OutputOptions.HorizontalResolution;
                        vres = OutputOptions.VerticalResolution;
                    }

                    Bitmap newImage = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
                    newImage.SetResolution(hres, vres);


                    using (Graphics gr = Graphics.FromImage(newImage))
                    {
                        gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                        if (indexed_transparentColor != Color.Empty)
                        using (SolidBrush b = new SolidBrush(indexed_transparentColor))
                            gr.FillRectangle(b, new Rectangle(0, 0, width, height));
                        
                        // Scales the whole source onto the whole target rectangle, using the
                        // bicubic mode set above.
                        gr.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                    }
                    image.Dispose();
                    image = newImage;
                }
        }

        private void ApplyEffects(ref Bitmap image)
        {
            
                // Order matters: textures are drawn first, then the colour matrix, then blur.
                // Because of this order, textures are also greyed or tinted by Grayscale or Sepia.
                if (OutputOptions.UseEffects)
                {
                    //image resolution
                    float hres = image.HorizontalResolution;
                    float vres = image.VerticalResolution;

                    // ========
                    // Textures
                    // ========
                    //light
                    if ((OutputOptions.Effects & Effects.TextureWeaveLight) == Effects.TextureWeaveLight &&
                        (OutputOptions.Effects & Effects.TextureWeaveHard) != Effects.TextureWeaveHard)
                    {
                        // Each light texture is skipped when its hard variant is also set, so the
                        // hard variant wins. The brush tiles the resource over the whole image in
                        // place.
                        TextureBrush texture = new TextureBrush(Properties.Resources.weave_light);
                        using (Graphics gr = Graphics.FromImage(image))
                        {
                            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            gr.FillRectangle(texture, 0, 0, image.Width, image.Height);
                        }
                    }
                    // The hard weave texture is drawn whenever its flag is set, whether or not the
                    // light flag is also set.
                    if ((OutputOptions.Effects & Effects.TextureWeaveHard) == Effects.TextureWeaveHard)
                    {
                        TextureBrush texture = new TextureBrush(Properties.Resources.weave);
                        using (Graphics gr = Graphics.FromImage(image))
                        {
                            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            gr.FillRectangle(texture, 0, 0, image.Width, image.Height);
                        }
                    }

                    if ((OutputOptions.Effects & Effects.TextureFiberLight) == Effects.TextureFiberLight &&
                        (OutputOptions.Effects & Effects.TextureFiberHard) != Effects.TextureFiberHard)
                    {

                        TextureBrush texture = new TextureBrush(Properties.Resources.fiber_light);
                        using (Graphics gr = Graphics.FromImage(image))
                        {
                            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            gr.FillRectangle(texture, 0, 0, image.Width, image.Height);
                        }
                    }
                    if ((OutputOptions.Effects & Effects.TextureFiberHard) == Effects.TextureFiberHard)
                    {
                        TextureBrush texture = new TextureBrush(Properties.Resources.fiber);
                        using (Graphics gr = Graphics.FromImage(image))
                        {
                            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            gr.FillRectangle(texture, 0, 0, image.Width, image.Height);
                        }
                    }

                    if ((OutputOptions.Effects & Effects.TextureOilLight) == Effects.TextureOilLight &&
                        (OutputOptions.Effects & Effects.TextureOilHard) != Effects.TextureOilHard)
                    {

                        TextureBrush texture = new TextureBrush(Properties.Resources.oilslick_light);
                        using (Graphics gr = Graphics.FromImage(image))
                        {
                            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            gr.FillRectangle(texture, 0, 0, image.Width, image.Height);
                        }
                    }
                    if ((OutputOptions.Effects & Effects.TextureOilHard) == Effects.TextureOilHard)
                    {
                        TextureBrush texture = new TextureBrush(Properties.Resources.oilslick);
                        using (Graphics gr = Graphics.FromImage(image))
                        {
                            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            gr.FillRectangle(texture, 0, 0, image.Width, image.Height);
                        }
                    }
                    // ========


                    //grayscale
                    if ((OutputOptions.Effects & Effects.Grayscale) == Effects.Grayscale &&
                        (OutputOptions.Effects & Effects.Sepia) != Effects.Sepia)
                    {
                        // Grayscale is skipped when Sepia is also set, so Sepia takes precedence.
                        ImageAttributes attr = new ImageAttributes();

                        // Rows are the input R, G, B and A channels, and every output colour
                        // channel gets the same luma weights. For example, pure red (255,0,0)
                        // becomes about (76,76,76), since 255*0.299 ≈ 76.2. Alpha passes through
                        // unchanged.
                        float[][] matrix =
						{
							new float[] {0.299F, 0.299F, 0.299F, 0, 0},
							new float[] {0.587F, 0.587F, 0.587F, 0, 0},
							new float[] {0.114F, 0.114F, 0.114F, 0, 0},
							new float[] {0, 0, 0, 1, 0},
							new float[] {0, 0, 0, 0, 0}
						};
                        ColorMatrix clrMatrix = new ColorMatrix(matrix);
                        attr.SetColorMatrix(clrMatrix);

                        // The filtered drawing goes into a new 32bpp bitmap with the same
                        // resolution, and the old bitmap is disposed through the ref parameter.
                        Bitmap newImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppPArgb);
                        newImage.SetResolution(hres, vres);

                        using (Graphics gr = Graphics.FromImage(newImage))
                        {
                            gr.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attr);
                        }
                        image.Dispose();
                        image = newImage;
                    }
                    //sepia
                    if ((OutputOptions.Effects & Effects.Sepia) == Effects.Sepia)
                    {
                        ImageAttributes attr = new ImageAttributes();

                        // Each output channel mixes R, G and B with the weights in its column, and
                        // the results are clipped at 255. For example, white (255,255,255) gives R
                        // and G above 255, so both are clipped to 255, while B = 255*0.937 ≈ 239.
                        float[][] matrix =
						{
							new float[] {0.393F, 0.349F, 0.272F, 0, 0},
							new float[] {0.769F, 0.686F, 0.534F, 0, 0},
							new float[] {0.189F, 0.168F, 0.131F, 0, 0},
							new float[] {0, 0, 0, 1, 0},
							new float[] {0, 0, 0, 0, 0}
						};
                        ColorMatrix clrMatrix = new ColorMatrix(matrix);
                        attr.SetColorMatrix(clrMatrix);

                        // Like grayscale, sepia renders into a fresh 32bpp bitmap and disposes the
                        // source.
                        Bitmap newImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppPArgb);
                        newImage.SetResolution(hres, vres);

                        using (Graphics gr = Graphics.FromImage(newImage))
                            gr.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attr);

                        image.Dispose();
                        image = newImage;
                    }

                    //blur
                    if ((OutputOptions.Effects & Effects.BlurLight) == Effects.BlurLight &&
                        (OutputOptions.Effects & Effects.BlurHard) != Effects.BlurHard)
                    {
						// http://www.codeproject.com/KB/GDI-plus/CsTranspBlur.aspx
						ImageUtils.GaussianBlur(image, 4);
                    }
                    // The hard blur runs whenever its flag is set, and the light blur only when
                    // the hard flag is absent. GaussianBlur is called with 4 for light and 1 for
                    // hard, and it does not replace the image reference.
                    if ((OutputOptions.Effects & Effects.BlurHard) == Effects.BlurHard)
                    {
						ImageUtils.GaussianBlur(image, 1);
                    }
                }
        }

        /// <summary>
        /// An input with more than one frame is re-encoded frame by frame through
        /// AnimatedGifEncoder into memStream. A single frame, or any input when ForceSingleFrame is
        /// set, is reduced to 8 bits and saved through GDI+.
        /// </summary>
        private void ProcessGIF(InputImageFile inputImage, string tempFileName,
            double percent, ref bool stop)
        {

            string inputFileName = inputImage.InputFileName;

            MemoryStream memStream = new MemoryStream();
            Gif.Components.AnimatedGifEncoder encoder = null;

            // With ForceSingleFrame, frameCount is 1 and the only frame is inputImage.Image. The
            // encoder is then never created.
            int frameCount = ForceSingleFrame ? 1 : inputImage.GetFrameCount();

            if (!ForceSingleFrame && frameCount > 1)
            {
                encoder = new Gif.Components.AnimatedGifEncoder();
                // The encoder writes into memStream, and the loop count and transparent colour are
                // copied from the input.
                encoder.Start(memStream);

                encoder.SetRepeat(inputImage.GIFLoopCount);

                if (inputImage.GIFTransparentColor != Color.Empty)
                    encoder.SetTransparent(inputImage.GIFTransparentColor);
            }

            for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
            {
                //loading image
                //processing
                Bitmap image = (Bitmap)(ForceSingleFrame ? inputImage.Image : inputImage.GetFrame(frameIndex));
                // Each frame gets its own preprocessing, so resize and format conversion apply to
                // every frame.
                PreprocessImage(ref image);

                // Progress is raised between preprocessing and watermarking. If it aborts, the
                // method returns without writing anything, and Execute sees stop and breaks before
                // copying any file.
                OnProgress(percent, "Applying watermarks...", inputFileName, ref stop);
                if (stop)
                {
                    OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                    return;
                }
                foreach (WatermarkBase watermark in Watermarks)
                {
                    watermark.ApplyWatermark(ref image, inputImage);
                }

                // Effects run after the watermarks, so the watermarks are also textured, tinted or
                // blurred.
                ApplyEffects(ref image);

                //saving
                OnProgress(percent, "Saving...", inputFileName, ref stop);
                if (stop)
                {
                    OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                    return;
                }

                // Gif animation frame save...
                if (frameCount > 1)
                {
                    // Uses the stored delay multiplied by 10; for example, a stored 5 becomes 50.
                    // Frames past the end of the delay array skip SetDelay.
                    if (inputImage.GIFDelays != null && inputImage.GIFDelays.Length > frameIndex)
                        encoder.SetDelay(inputImage.GIFDelays[frameIndex] * 10);
                    encoder.AddFrame(image);
                }
                // Image save...
                else
                {
                    // The frame is converted to 8 bits using the input's GIF transparent colour
                    // before it is saved.
                    ImageUtils.ConvertTo8Bit(ref image, inputImage.GIFTransparentColor);
                }

                if (frameCount == 1)
                {
                    if (frameIndex == 0)
                    {
                        // The processed bitmap becomes inputImage.Image, and the previous bitmap
                        // is disposed. The save below and the later processing both work on the
                        // processed image.
                        if (inputImage.Image != image)
                        {
                            inputImage.Image.Dispose();
                            inputImage.Image = image;
                        }
                    }

                    // This runs only when frameCount is 1, so the only loop pass saves the single
                    // frame.
                    inputImage.Image.Save(memStream, ImageFormat.Gif);
                }
            }

            // Finish completes the animated stream in memStream before it is read back.
            if (frameCount > 1)
                encoder.Finish();

            memStream.Flush();
            memStream.Position = 0;

            // The whole buffer is copied into the byte array. Disposing the reader also closes
            // memStream.
            using (BinaryReader reader = new BinaryReader(memStream))
                _lastProcessedImageBytes = reader.ReadBytes((int)memStream.Length);

            memStream.Dispose();

            // When OutputStream is set, the bytes go there, and disposing the BinaryWriter also
            // closes that stream. Otherwise the temporary file is created or overwritten.
            using (BinaryWriter writer = new BinaryWriter(OutputOptions.OutputStream ?? new FileStream(tempFileName, System.IO.FileMode.Create)))
            {
                writer.Write(_lastProcessedImageBytes);
            }
        }

       

        /// <summary>
        /// Pages are written with GDI+ multi-frame saving. The first page is saved with the
        /// MultiFrame flag, later pages are added with SaveAdd using FrameDimensionPage, and a
        /// final Flush closes the stream.
        /// </summary>
        private void ProcessTIFF(InputImageFile inputImage, string tempFileName,
            double percent, ref bool stop)
        {

            string inputFileName = inputImage.InputFileName;

            MemoryStream memStream = new MemoryStream();
            // ForceSingleFrame keeps only inputImage.Image and takes the single-page path below.
            int frameCount = ForceSingleFrame ? 1 : inputImage.GetFrameCount();
            var ep = default(EncoderParameters);

            // Parameter is an AND of all flags.
            System.Drawing.Imaging.Encoder enc_Save = System.Drawing.Imaging.Encoder.SaveFlag;
            System.Drawing.Imaging.Encoder enc_Compression = System.Drawing.Imaging.Encoder.Compression;

            ImageCodecInfo info = GetEncoderInfo("image/tiff");
            Image img = null;

            // The same compression value is used for every page and for the single-page save.
            long compression = GetTiffCompression(inputImage);

            for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
            {
                Bitmap image = (Bitmap)(ForceSingleFrame ? inputImage.Image : inputImage.GetFrame(frameIndex));

                // Every page is preprocessed, watermarked and given effects on its own.
                PreprocessImage(ref image);

                OnProgress(percent, "Applying watermarks...", inputFileName, ref stop);
                if (stop)
                {
                    OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                    return;
                }
                foreach (WatermarkBase watermark in Watermarks)
                {
                    watermark.ApplyWatermark(ref image, inputImage);
                }

                ApplyEffects(ref image);

                //saving
                OnProgress(percent, "Saving...", inputFileName, ref stop);
                if (stop)
                {
                    OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                    return;
                }

                //saving
                //check if source was 1bpp
                if (inputImage.OriginalPixelFormat == PixelFormat.Format1bppIndexed)
                {
                    // If the source was 1bpp, each page is dithered back to 1 bit before saving.
                    ImageUtils.ConvertTo1BitBayerOrderedDithering(ref image);
                }

                if (frameIndex == 0)
                {
                    // img keeps the first page. Metadata and EXIF overrides are set only on it,
                    // and later pages are appended through img.SaveAdd.
                    img = image;
                    // Metadata is copied in order. The first ArgumentException stops copying the
                    // remaining items but does not stop the save.
                    if (inputImage.Metadata != null && !OutputOptions.RemoveExif)
                    {
                        try
                        {
                            foreach (System.Drawing.Imaging.PropertyItem pi in inputImage.Metadata)
                                img.SetPropertyItem(pi);
                        }
                        catch (ArgumentException)
                        {
                            //corrupted
                        }
                    }

                    OverrideExifTags(img, inputImage);
                }

                if (frameCount > 1)
                {
                    //==========
                    // SAVE MULTIPAGE TIFF
                    //==========

                    // Create a collection that contains two parameters
                    ep = new EncoderParameters(2);
                    // Param[1] carries the compression for all pages. Param[0] switches from
                    // MultiFrame for the first page to FrameDimensionPage for the rest.
                    ep.Param[1] = new EncoderParameter(enc_Compression, compression);

                    if (frameIndex == 0)
                    {
                        ep.Param[0] = new EncoderParameter(enc_Save, (long)EncoderValue.MultiFrame);
                        // The first save opens the multi-frame stream on memStream, and the
                        // following SaveAdd calls append to that stream.
                        img.Save(memStream, info, ep);       // Save first page
                    }
                    else
                    {
                        // Later pages are appended to the stream opened by the first page's save.
                        ep.Param[0] = new EncoderParameter(enc_Save, (long)EncoderValue.FrameDimensionPage);
                        img.SaveAdd(image, ep);    // Save a subsequent page
                    }
                }
                else
                {
                    // A single page is saved with the compression parameter alone, with no save
                    // flag.
                    ep = new EncoderParameters(1);
                    ep.Param[0] = new EncoderParameter(enc_Compression, compression);
                    image.Save(memStream, info, ep);
                }
            }
            // The Flush flag closes the multi-frame stream that the first Save opened, so the
            // pages are complete before memStream is read.
            if (frameCount > 1)
            {
                ep = new EncoderParameters(1);
                ep.Param[0] = new EncoderParameter(enc_Save, (long)EncoderValue.Flush);
                img.SaveAdd(ep);   // Close source multiframe TIFF file
            }

            // The first page becomes inputImage.Image, and the bitmap it replaces is disposed.
            if (inputImage.Image != img)
            {
                inputImage.Image.Dispose();
                inputImage.Image = img;
            }

            memStream.Flush();
            memStream.Position = 0;

            using (BinaryReader reader = new BinaryReader(memStream))
                _lastProcessedImageBytes = reader.ReadBytes((int)memStream.Length);

            memStream.Dispose();

            // As in the GIF routine, disposing the writer also closes a caller-supplied
            // OutputStream.
            using (BinaryWriter writer = new BinaryWriter(OutputOptions.OutputStream ?? new FileStream(tempFileName, System.IO.FileMode.Create)))
            {
                writer.Write(_lastProcessedImageBytes);
            }
        }

        /// <summary>
        /// Processes one image. Metadata is copied with the two dimension tags corrected to the
        /// final size, then EXIF overrides are applied and the image is encoded at the configured
        /// quality.
        /// </summary>
        private void ProcessJPEG(InputImageFile inputImage, string tempFileName,
            double percent, ref bool stop)
        {

            string inputFileName = inputImage.InputFileName;

            MemoryStream memStream = new MemoryStream();

            //loading image
            Bitmap image = (Bitmap)inputImage.Image;

            // PreprocessImage may replace the bitmap, and the comparison further down adopts the
            // replacement.
            PreprocessImage(ref image);

            //processing
            OnProgress(percent, "Applying watermarks...", inputFileName, ref stop);
            if (stop)
            {
                OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                return;
            }
            foreach (WatermarkBase watermark in Watermarks)
            {
                watermark.ApplyWatermark(ref image, inputImage);
            }

            ApplyEffects(ref image);

            // The processed bitmap becomes inputImage.Image, and the previous one is disposed, so
            // all metadata work below acts on the processed bitmap.
            if (inputImage.Image != image)
            {
                inputImage.Image.Dispose();
                inputImage.Image = image;
            }

            //saving
            OnProgress(percent, "Saving...", inputFileName, ref stop);
            if (stop)
            {
                OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                return;
            }
            
            // With RemoveExif set, the original metadata is dropped. OverrideExifTags below still
            // runs afterwards and can add its own tags.
            if (OutputOptions.RemoveExif)
            {
                //to remove exif from jpeg, you need to save it again
                RemoveExif(inputImage);
            }
            else
            {
                if (inputImage.Metadata != null)
                {
                    try
                    {
                        foreach (System.Drawing.Imaging.PropertyItem pi in inputImage.Metadata)
                        {
                            // Tag 40962 is compared with the current image width and rewritten
                            // when a resize changed it. For example, a stored 4000 becomes 800
                            // after shrinking the image to 800 pixels wide.
                            if (pi.Id == 40962)
                            {
                                // The stored value is read as an unsigned 16-bit number, and the
                                // current width is cast to UInt16 for the comparison.
                                UInt16 imageWidth = Macros.ConvertToInt16U(pi.Value);
                                UInt16 actualWidth = (UInt16)inputImage.Image.Width;
                                if (actualWidth != imageWidth)
                                {
                                    // The value is rewritten at the tag's own size: four bytes for
                                    // a LONG tag, two otherwise.
                                    byte[] lowHighBits = pi.Type == 4 ? BitConverter.GetBytes((UInt32)inputImage.Image.Width) : BitConverter.GetBytes(actualWidth);
                                    pi.Value = lowHighBits;
                                }
                            }
                            else if (pi.Id == 40963)
                            {
                                UInt16 imageHeight = Macros.ConvertToInt16U(pi.Value);
                                UInt16 actualHeight = (UInt16)inputImage.Image.Height;
                                if (actualHeight != imageHeight)
                                {
                                    // The height tag follows the same rule as the width: four
                                    // bytes for a LONG tag, two bytes otherwise.
                                    byte[] lowHighBits = pi.Type == 4 ? BitConverter.GetBytes((UInt32)inputImage.Image.Height) : BitConverter.GetBytes(actualHeight);
                                    pi.Value = lowHighBits;
                                }
                            }
                            // Every item, changed or not, is written back to the processed image.
                            // An ArgumentException ends the loop, and the remaining items are not
                            // set.
                            inputImage.Image.SetPropertyItem(pi);
                        }
                    }
                    catch (ArgumentException)
                    {
                        //corrupted
                    }
                }
            }

            // Overrides run after the copied metadata, so they replace any tag with the same id.
            OverrideExifTags(inputImage.Image, inputImage);

            ImageCodecInfo jpegCodecInfo = GetEncoderInfo("image/jpeg");
            EncoderParameters iparams = new EncoderParameters(1);
            // Quality is passed as a long straight from the options, with no range check here.
            iparams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)OutputOptions.Quality);
            inputImage.Image.Save(memStream, jpegCodecInfo, iparams);

            memStream.Flush();
            memStream.Position = 0;

            using (BinaryReader reader = new BinaryReader(memStream))
                _lastProcessedImageBytes = reader.ReadBytes((int)memStream.Length);

            memStream.Dispose();


            using (BinaryWriter writer = new BinaryWriter(OutputOptions.OutputStream ?? new FileStream(tempFileName, System.IO.FileMode.Create)))
            {
                writer.Write(_lastProcessedImageBytes);
            }

        }

        /// <summary>
        /// Each enabled field is expanded by Macros.PreprocessText for the current input and
        /// written as an ASCII item. A failure on one tag is swallowed, so the remaining tags are
        /// still written.
        /// </summary>
        private void OverrideExifTags(Image image, InputImageFile iif)
        {
            if (OutputOptions.OverrideExifTitle)
            {
                try
                {
                    string title = Macros.PreprocessText(OutputOptions.ExifTitle, iif);
                    image.SetPropertyItem(GetAcsiiStringPropertyItem(0x320/*XPTitle*/, title));
                }
                catch
                {
                    //bad formatted exifs can raise excepion, so just override it
                }
            }

            if (OutputOptions.OverrideExifDescription)
            {
                try
                {
                    string description = Macros.PreprocessText(OutputOptions.ExifDescription, iif);
                    image.SetPropertyItem(GetAcsiiStringPropertyItem(0x10e/*description*/, description));
                }
                catch
                {
                    //bad formatted exifs can raise excepion, so just override it
                }
            }

            if (OutputOptions.OverrideExifAuthor)
            {
                try
                {
                    string author = Macros.PreprocessText(OutputOptions.ExifAuthor, iif);
                    image.SetPropertyItem(GetAcsiiStringPropertyItem(0x13b/*author*/, author));
                }
                catch
                {
                    //bad formatted exifs can raise excepion, so just override it
                }
            }

            if (OutputOptions.OverrideExifCopyright)
            {
                try
                {
                    string cp = Macros.PreprocessText(OutputOptions.ExifCopyright, iif);
                    image.SetPropertyItem(GetAcsiiStringPropertyItem(0x8298/*copyright*/, cp));
                }
                catch
                {
                    //bad formatted exifs can raise excepion, so just override it
                }
            }

            if (OutputOptions.OverrideExifComments)
            {
                try
                {
                    string cmnt = Macros.PreprocessText(OutputOptions.ExifComments, iif);
                    image.SetPropertyItem(GetAcsiiStringPropertyItem(0x9286/*user comments*/, cmnt));
                }
                catch
                {
                    //bad formatted exifs can raise excepion, so just override it
                }
            }
        }

        /// <summary>
        /// Builds a PropertyItem from a string. PropertyItem has no public constructor, so its
        /// parameterless constructor is found by reflection and invoked.
        /// </summary>
        private static System.Drawing.Imaging.PropertyItem GetAcsiiStringPropertyItem(int id, String value)
        {
            ASCIIEncoding Encode = new ASCIIEncoding();
            byte[] byteArr = Encode.GetBytes(value);
            // The array is one byte longer than the text, leaving a terminating zero; for example,
            // "Hello" becomes 6 bytes. ASCIIEncoding turns non-ASCII characters into '?'.
            byte[] byteArrData = new byte[byteArr.Length + 1];
            Buffer.BlockCopy(byteArr, 0, byteArrData, 0, byteArr.Length);

            ConstructorInfo ci = typeof(PropertyItem).GetConstructor(
                                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                                    null, new Type[] { }, null);

            PropertyItem pi = (PropertyItem)ci.Invoke(null);
            pi.Id = id;
            pi.Len = byteArrData.Length;
            pi.Type = 2; //ASCII
            pi.Value = byteArrData;

            return pi;
        }

        private void RemoveExif(InputImageFile inputImage)
        {
            Image img = inputImage.Image;

            // Only images that have property items are redrawn. The copy keeps the size, pixel
            // format and resolution but carries no metadata.
            if (img.PropertyItems.Length > 0)
            {
                Bitmap newImg = new Bitmap(img.Width, img.Height, img.PixelFormat);
                newImg.SetResolution(img.HorizontalResolution, img.VerticalResolution);

                using (Graphics gr = Graphics.FromImage(newImg))
                {
                    gr.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
                }

                // The old bitmap is disposed, and the metadata-free copy becomes inputImage.Image
                // for the save.
                img.Dispose();
                inputImage.Image = newImg;
            }	

        }

        /// <summary>
        /// Follows the JPEG flow, but metadata is copied unchanged, the dimension tags are not
        /// corrected, no EXIF overrides are applied and there is no quality setting.
        /// </summary>
        private void ProcessPNG(InputImageFile inputImage, string tempFileName,
            double percent, ref bool stop)
        {

            string inputFileName = inputImage.InputFileName;

            MemoryStream memStream = new MemoryStream();

            //loading image
            Bitmap image = (Bitmap)inputImage.Image;

            PreprocessImage(ref image);

            //processing
            OnProgress(percent, "Applying watermarks...", inputFileName, ref stop);
            if (stop)
            {
                OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                return;
            }
            foreach (WatermarkBase watermark in Watermarks)
            {
                watermark.ApplyWatermark(ref image, inputImage);
            }

            ApplyEffects(ref image);

            if (inputImage.Image != image)
            {
                inputImage.Image.Dispose();
                inputImage.Image = image;
            }

            //saving
            OnProgress(percent, "Saving...", inputFileName, ref stop);
            if (stop)
            {
                OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                return;
            }
            // Copying stops at the first ArgumentException, and the image is still saved.
            if (inputImage.Metadata != null && !OutputOptions.RemoveExif)
            {
                try
                {
                    foreach (System.Drawing.Imaging.PropertyItem pi in inputImage.Metadata)
                        inputImage.Image.SetPropertyItem(pi);
                }
                catch (ArgumentException)
                {
                    //corrupted
                }
            }
            
            inputImage.Image.Save(memStream, ImageFormat.Png);

            memStream.Flush();
            memStream.Position = 0;

            using (BinaryReader reader = new BinaryReader(memStream))
                _lastProcessedImageBytes = reader.ReadBytes((int)memStream.Length);

            memStream.Dispose();

            using (BinaryWriter writer = new BinaryWriter(OutputOptions.OutputStream ?? new FileStream(tempFileName, System.IO.FileMode.Create)))
            {
                writer.Write(_lastProcessedImageBytes);
            }
        }

        /// <summary>
        /// Follows the same flow as the PNG routine, with no metadata handling at all.
        /// </summary>
        private void ProcessBMP(InputImageFile inputImage, string tempFileName,
            double percent, ref bool stop)
        {

            string inputFileName = inputImage.InputFileName;

            MemoryStream memStream = new MemoryStream();

            //loading image
            Bitmap image = (Bitmap)inputImage.Image;

            PreprocessImage(ref image);

            //processing
            OnProgress(percent, "Applying watermarks...", inputFileName, ref stop);
            if (stop)
            {
                OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                return;
            }
            foreach (WatermarkBase watermark in Watermarks)
            {
                watermark.ApplyWatermark(ref image, inputImage);
            }

            ApplyEffects(ref image);

            if (inputImage.Image != image)
            {
                inputImage.Image.Dispose();
                inputImage.Image = image;
            }

            //saving
            OnProgress(percent, "Saving...", inputFileName, ref stop);
            if (stop)
            {
                OnProgress(percent, "Interrupted by user...", inputFileName, ref stop);
                return;
            }

            // The image is saved with the default BMP encoder.
            inputImage.Image.Save(memStream, ImageFormat.Bmp);

            memStream.Flush();
            memStream.Position = 0;

            using (BinaryReader reader = new BinaryReader(memStream))
                _lastProcessedImageBytes = reader.ReadBytes((int)memStream.Length);

            memStream.Dispose();

            using (BinaryWriter writer = new BinaryWriter(OutputOptions.OutputStream ?? new FileStream(tempFileName, System.IO.FileMode.Create)))
            {
                writer.Write(_lastProcessedImageBytes);
            }
        }

        /// <summary>
        ///     Process all input files with specified watermarks
        /// </summary>
        public void Execute()
        {
            // Passing -1 means every queued image.
            Execute(-1);
        }

        /// <summary>
        ///     Process specified input image with specified watermarks
        /// </summary>
        /// <param name="imageIndex">Index of input image</param>
        public void Execute(int imageIndex)
        {
            // percent, the file name and stop are shared by every Progress call in the run. A
            // handler setting stop in any event ends the loop.
            double percent = 0;
            string lastProcessedFile = "";
            bool stop = false;

			DateTime now = DateTime.Now;
            string backupDir = "\\Backup by {0} {1:d4}-{2:d2}-{3:d2} {4:d2}-{5:d2}";
			// The backup folder name is built once per run from the local time, down to the
			// minute. All backups made in one run go to the same "\Backup by <name> yyyy-MM-dd
			// HH-mm" subfolder of each destination directory.
			string backupDirectory = String.Format(backupDir, "Bytescout Watermarking SDK", now.Year, now.Month, now.Day, now.Hour, now.Minute);

			//clone option
            FileExistsAction fileExistsAction = OutputOptions.FileExistsAction;

			//check arguments
			if (imageIndex < -1 || imageIndex >= _inputImages.Count)
				throw new WatermarkingException("Invalid image index.");

            // The index must be -1 or a valid position, or the run throws before any watermark is
            // added. fileExistsAction is a local copy, so an "All" answer from the FileExists
            // handler lasts for the rest of this run without changing OutputOptions.
            try
            {
				//add trial watermark
				//trial message here
				Bytescout.Watermarking.Presets.SimpleText trialMessage = new Bytescout.Watermarking.Presets.SimpleText();
				// The demo text watermark is appended for this run only, so it is drawn after the
				// caller's watermarks. The finally block removes the last list entry to take it
				// out again, even when processing throws or returns early.
				trialMessage.Text = String.Format("DEMO VERSION OF {0} {1}\nTO REMOVE THIS MESSAGE PURCHASE THE FULL VERSION",
					"Bytescout Watermarking SDK",
					"2.20");
				trialMessage.Alignment = TextAlignment.Center;
				trialMessage.Font = new WatermarkFont("Tahoma", FontStyle.Bold, FontSizeType.Percents, 2);
				((TextWatermark)trialMessage).Angle = -45;
				trialMessage.Placement = WatermarkPlacement.MiddleCenter;
				trialMessage.TextColor = Color.Red;
				trialMessage.Transparency = 50;

				AddWatermark(trialMessage);

                OnProgress(percent, "Starting...", "", ref stop);

                // With -1 the loop covers 0..Count-1; otherwise it covers only the given index.
                // Percent is computed from the position in the full list. For example, with 4
                // queued images, index 2 reports 75, even in a single-index run.
                for (int imageIndex2 = (imageIndex == -1 ? 0 : imageIndex), imageIndex2_End = (imageIndex == -1 ? _inputImages.Count : imageIndex + 1); imageIndex2 < imageIndex2_End; imageIndex2++)
                {
                    //calculate percents
                    percent = (double)(imageIndex2 + 1) / _inputImages.Count * 100;

                    //display processing image
                    lastProcessedFile = _inputImages[imageIndex2].InputFileName;
                    try
                    {

                        //generate output path
                        string path = GetDestinationPath(_inputImages[imageIndex2]);

                        //check if the output path is the same as the input file
                        bool sameExtensionAndDirectory = false;
                        // When the output path equals the input path, ignoring case, the image is
                        // loaded with LoadFromCopy instead of Load. An empty path, used for stream
                        // output, never counts as the same.
                        if (0 == String.Compare(_inputImages[imageIndex2].InputFileName, path, true/*ignore case*/) && !String.IsNullOrEmpty(path))
                        {
                            sameExtensionAndDirectory = true;
                        }
                        
                        //loading image
                        if (!_inputImages[imageIndex2].IsLoaded)
                        {
                            // Images that are already loaded skip this Progress call and the load.
                            OnProgress(percent, "Loading image...", lastProcessedFile, ref stop);
                            if (stop)
                            {
                                OnProgress(percent, "Interrupted by user...", lastProcessedFile, ref stop);
                                break;
                            }

                            if (!sameExtensionAndDirectory)
                            {
                                //only one load
                                _inputImages[imageIndex2].Load();
                            }
                            else
                            {
                                //need to load with clone
                                _inputImages[imageIndex2].LoadFromCopy();
                            }
                        }

                        ImageFormat fmt = GetOutputFormat(_inputImages[imageIndex2]);

                        // GetTempFileName creates an empty temporary file. The routine writes into
                        // it unless OutputStream is set, and the finally block below deletes it.
                        string tempFile = Path.GetTempFileName();

                        if (fmt.Guid == ImageFormat.Gif.Guid)
                        {
                            ProcessGIF(_inputImages[imageIndex2], tempFile,
                                percent, ref stop);
                        }
                        else if (fmt.Guid == ImageFormat.Tiff.Guid)
                        {
                            ProcessTIFF(_inputImages[imageIndex2], tempFile,
                                percent, ref stop);
                        }
                        else if (fmt.Guid == ImageFormat.Jpeg.Guid)
                        {
                            ProcessJPEG(_inputImages[imageIndex2], tempFile,
                                percent, ref stop);
                        }
                        else if (fmt.Guid == ImageFormat.Png.Guid)
                        {
                            ProcessPNG(_inputImages[imageIndex2], tempFile,
                                percent, ref stop);
                        }
                        else if (fmt.Guid == ImageFormat.Bmp.Guid)
                        {
                            ProcessBMP(_inputImages[imageIndex2], tempFile,
                                percent, ref stop);
                        }

                        // An abort during processing leaves the loop before anything is copied to
                        // the destination.
                        if (stop)
                            break;

                        try
                        {
                            if (OutputOptions.OutputStream == null)
                            {
                                // Replaces the extension with the one for the actual output
                                // format. For example, C:\out\photo.bmp saved as PNG becomes
                                // C:\out\photo.png.
                                if (OutputOptions.FixOutputFileExtensionIfNeeded)
                                {
                                    //destination file
                                    //picture can be also converted into another image format
                                    //need to check and replace extension if needed
                                    path = Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path) + "." + ImageFormatToExtension(fmt);
                                }

                                //check if original file extension is needed
                                //this can be if jpeg saved as jpeg and need to keep original jpg/jpeg/jpe/jfif extension
                                if (!String.IsNullOrEmpty(_inputImages[imageIndex2].OriginalExtension) &&
                                        0 == String.Compare(Path.GetExtension(path), _inputImages[imageIndex2].OriginalExtension, true/*ignore case*/) &&
                                        0 != String.Compare(Path.GetExtension(path), _inputImages[imageIndex2].OriginalExtension, false/*don;t ignore case*/))
                                {
                                    // Restores the original extension's letter case. For example,
                                    // an input named PHOTO.JPG whose path now ends in .jpg gets
                                    // .JPG back. Nothing changes when the extensions differ beyond
                                    // case.
                                    path = path.Substring(0, path.Length - _inputImages[imageIndex2].OriginalExtension.Length) + _inputImages[imageIndex2].OriginalExtension;
                                }
                                //saving

                                bool skipped = false;

                                if (File.Exists(path))
                                {
                                    // An "All" value already chosen applies without asking. Any
                                    // other value goes to the FileExists handler, which can change
                                    // fileExistsAction by ref. Without a handler, the value is
                                    // left as it was.
                                    switch (fileExistsAction)
                                    {
                                        case FileExistsAction.OverwriteAll:
                                            break;
                                        case FileExistsAction.RenameAll:
                                            break;
                                        case FileExistsAction.BackupAll:
                                            break;
                                        case FileExistsAction.SkipAll:
                                            break;
                                        default:
                                            if (FileExists != null)
                                                FileExists(path, ref fileExistsAction);
                                            break;
                                    }

                                    if (fileExistsAction == FileExistsAction.Rename ||
                                        fileExistsAction == FileExistsAction.RenameAll)
                                    {
                                        // Rename picks the first free name, such as photo(1).png,
                                        // so the existing file is left alone.
                                        path = IncrementFileName(path);
                                    }
                                    else if (fileExistsAction == FileExistsAction.Backup ||
                                        fileExistsAction == FileExistsAction.BackupAll)
                                    {
										// Backup copies the existing file into the run's backup
										// subfolder, replacing any earlier backup of the same
										// name. The original file is then overwritten below.
										string backupSrc = Path.GetDirectoryName(path);
                                        string backupFile = Path.GetFileName(path);
                                        //backup
                                        if (!Directory.Exists(backupSrc + backupDirectory))
                                        {
                                            Directory.CreateDirectory(backupSrc + backupDirectory);
                                        }
                                        File.Copy(path, backupSrc + backupDirectory + "\\" + backupFile, true);

                                    }
                                    else if (fileExistsAction == FileExistsAction.Skip ||
                                        fileExistsAction == FileExistsAction.SkipAll)
                                    {
                                        // Skipping leaves the existing file untouched, and the
                                        // temporary file is still deleted in finally.
                                        skipped = true;
                                    }
                                    else if (fileExistsAction == FileExistsAction.Abort)
                                    {
                                        // Abort is signalled by an exception carrying this exact
                                        // message. The catch below recognises it by message,
                                        // raises Progress and returns, and the finally blocks
                                        // still run.
                                        throw new Exception("Abort!");
                                    }
                                }
                                if (!skipped)
                                {
                                    try
                                    {
                                        // Delete errors are ignored here; File.Copy with overwrite
                                        // set still replaces the file.
                                        File.Delete(path);
                                    }
                                    catch
                                    {
                                    }

                                    // The destination directory is created on demand, including
                                    // when a directory was given in the output name.
                                    string destinationDirInside = Path.GetDirectoryName(path);
                                    if (!Directory.Exists(destinationDirInside))
                                        Directory.CreateDirectory(destinationDirInside);

                                    File.Copy(tempFile, path, true);
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            // Any other exception is rethrown to the per-image catch below.
                            if (e.Message == "Abort!")
                            {
                                OnProgress(percent, "Interrupted by user...", lastProcessedFile, ref stop);
                                return;
                            }
                            else
                                throw;
                        }
                        finally
                        {
                            try
                            {
                                File.Delete(tempFile);
                            }
                            catch
                            {
                            }
                        }

                        // Clear is called for the input only when no exception reached this point
                        // for it.
                        _inputImages[imageIndex2].Clear();
                    }
                    catch (Exception e)
                    {
                        //call failed event
                        if (UserActionRequired != null)
                        {
                            // With a handler attached, a failure is reported and the loop goes on
                            // to the next image unless the handler sets stop. Without a handler,
                            // the exception is rethrown and wrapped by the outer catch, which ends
                            // the batch.
                            OnUserActionRequired(lastProcessedFile, e, ref stop);
                            if (stop)
                            {
                                OnProgress(percent, "Interrupted by user...", lastProcessedFile, ref stop);
                                break;
                            }

                            OnProgress(percent, "Failure...", lastProcessedFile, ref stop);
                        }
                        else
                        {
                            throw e;
                        }
                    }

                    
                    //GC per 10files
                    if ((imageIndex2 % 10) == 0)
                    {
                        // Forces a full collection and waits for finalizers at indices 0, 10, 20
                        // and so on.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }

                    if (imageIndex2 == _inputImages.Count - 1)
                    {
                        // "Done!" is reported only when the last index of the list is processed,
                        // so a single-index run on any other image reports no completion.
                        OnProgress(100, "Done!", "", ref stop);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes is wrapped with its message prefixed and the original
                // kept as the inner exception. The finally block still removes the appended
                // watermark.
                throw new WatermarkingException("Processing error:\n\n" + ex.Message, ex);
            }
            finally
            {
				//remove trial watermark
				_watermarks.RemoveAt(_watermarks.Count - 1);

                // Forces a full collection and waits for finalizers at the end of every run,
                // whether it finished, aborted or threw.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

        }

		/// <summary>
		/// Removes all defined inputs, watermark and output destinations.
		/// </summary>
		public void Clear()
		{
			// Empties both queues. OutputOptions is not reset, and neither are the last processed
			// bytes.
			_inputImages.Clear();
			_watermarks.Clear();

            //kill image
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public byte[] GetImageBytes()
        {
            // Returns the stored array itself, not a copy, or null if no image has been processed
            // yet.
            return _lastProcessedImageBytes;
        }
    }
}
