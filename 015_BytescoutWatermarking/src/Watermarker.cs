/*
 * Runs a batch of input images through resizing, a list of watermarks and optional visual effects,
 * then encodes each result as GIF, TIFF, JPEG, PNG or BMP. Execute drives the loop: for each input
 * it resolves an output path and format, loads the image if needed, and hands it to the Process
 * method for that format. Each Process method calls PrepareFrame, then every watermark, then
 * ApplyEffects, and writes the encoded bytes to a temporary file or to OutputOptions.OutputStream.
 * Execute then copies the temporary file to its final name, applying the chosen file-exists
 * policy. Progress and error events let the caller abort, skip or pick a file-exists action as the
 * batch runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Bytescout.Watermarking.Properties;

namespace Bytescout.Watermarking
{
	/// <summary>
	/// Exposes the class to COM with an automatically generated dual class interface. Input images
	/// and watermarks build up in two lists until Execute runs. OutputOptions is read on every
	/// step, so changes to it between calls affect later runs.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Watermarker : IWatermarker
	{
		/// <summary>
		/// Inputs in the order they were added; Execute processes them in this order and uses the
		/// positions as imageIndex values.
		/// </summary>
		private readonly List<InputImageFile> _imageFiles = new List<InputImageFile>();
		/// <summary>
		/// Watermarks in the order they are applied to each frame, so later entries draw over
		/// earlier ones.
		/// </summary>
		private readonly List<WatermarkBase> _watermarks = new List<WatermarkBase>();
		/// <summary>
		/// Shared by every processing step; a null value set through the property would fail on
		/// first use.
		/// </summary>
		private OutputOptions _outputOptions = new OutputOptions();
		/// <summary>
		/// When true, GIF and TIFF processing reads only InputImageFile.Image and treats the file
		/// as one frame, ignoring any further frames.
		/// </summary>
		private bool _forceSingleFrame = false;
		/// <summary>
		/// Holds the encoded bytes of the most recently written result; each Process method
		/// overwrites it, so after a batch it holds the last file's output.
		/// </summary>
		private byte[] _imageBytes = null;
		/// <summary>
		/// Static, so one successful InitLibrary call affects every Watermarker in the process;
		/// while false, Execute adds and later removes an extra watermark around each run.
		/// </summary>
		internal static bool isLicensed = false;

		/// <summary>
		/// Raised with a percentage, a status text and the current file; a handler can set the ref
		/// abort flag to stop the batch at the next check.
		/// </summary>
		public event ProgressEventHandler Progress;

		/// <summary>
		/// Raised when processing one input throws; if no handler is attached the exception ends
		/// the whole batch instead.
		/// </summary>
		public event UserActionRequiredEventHandler UserActionRequired;

		/// <summary>
		/// Raised when the output file already exists and the current action is not one of the
		/// "All" values; the handler may change the action through its ref argument.
		/// </summary>
		public event FileExistsEventHandler FileExists;

		/// <summary>
		///  Gets an array of input images. 
		/// </summary>
		public InputImageFile[] InputImages
		{
			get
			{
				// Returns a new array on each call, but the InputImageFile objects in it are the
				// same ones held in the list.
				return _imageFiles.ToArray();
			}
		}

		/// <summary>
		///  Gets an array of watermarks for the current process. 
		/// </summary>
		public WatermarkBase[] Watermarks
		{
			get
			{
				// Returns a snapshot; the Process methods read this property per frame, so the
				// temporary watermark added by Execute is included.
				return _watermarks.ToArray();
			}
		}

		/// <summary>
		///  Gets or sets an OutputOptions object that stores the options for the result files. 
		/// </summary>
		public OutputOptions OutputOptions
		{
			get
			{
				return _outputOptions;
			}
			set
			{
				_outputOptions = value;
			}
		}

		/// <summary>
		/// Read by ProcessGif and ProcessTiff only; the other formats always handle a single image.
		/// </summary>
		public bool ForceSingleFrame
		{
			get
			{
				return _forceSingleFrame;
			}
			set
			{
				_forceSingleFrame = value;
			}
		}

		/// <summary>
		///  Creates a new instance of the Watermarker object. 
		/// </summary>
		public Watermarker()
		{
		}

		/// <summary>
		///  Creates a new instance of the Watermarker object. 
		/// </summary>
		/// <param name="userName">An user name for auto-licensing in the SDK.</param>
		/// <param name="key">An user license key for auto-licensing in the SDK.</param>
		public Watermarker(string userName, string key)
		{
			// Sets the shared licensed flag from the given credentials.
			InitLibrary(userName, key);
		}

		/// <summary>
		/// Overwrites the static flag on every call, so a failed validation after a successful one
		/// turns licensing off again for all instances.
		/// </summary>
		public void InitLibrary(string userName, string key)
		{
			isLicensed = SerialKey.Validate(userName, key);
		}

		/// <summary>
		///  Adds an input image that will be watermarked. 
		/// </summary>
		/// <param name="inputFilename">The input file path.</param>
		public void AddInputFile(string inputFilename)
		{
			// The output name defaults to the input's bare file name with no directory, so
			// GetOutputFilename later places it in the output directory or beside the input.
			_imageFiles.Add(new InputImageFile(inputFilename, Path.GetFileName(inputFilename)));
		}

		/// <summary>
		///  Adds an input image that will be watermarked. 
		/// </summary>
		/// <param name="inputFilename">The input file path.</param>
		/// <param name="outputFilename">An overridden file path for the result file.</param>
		public void AddInputFile(string inputFilename, string outputFilename)
		{
			// An output name containing a directory is used as the full path; a bare name is
			// combined with a directory chosen by GetOutputFilename.
			_imageFiles.Add(new InputImageFile(inputFilename, outputFilename));
		}

		/// <summary>
		///  Adds an input image that will be watermarked. 
		/// </summary>
		/// <param name="image">Input image.</param>
		public void AddInputFile(Image image)
		{
			// Passes a null output name, so the output path comes from GetOutputFilename's
			// fallbacks.
			_imageFiles.Add(new InputImageFile(image, (string)null));
		}

		/// <summary>
		///  Adds an input image that will be watermarked. 
		/// </summary>
		/// <param name="image">Input image.</param>
		/// <param name="outputFilename">An overridden file path for the result file.</param>
		public void AddInputFile(Image image, string outputFilename)
		{
			_imageFiles.Add(new InputImageFile(image, outputFilename));
		}

		/// <summary>
		/// Adds the object as given, with no copy, so later changes the caller makes to it are seen
		/// by Execute.
		/// </summary>
		public void AddInputFile(InputImageFile inputImageFile)
		{
			_imageFiles.Add(inputImageFile);
		}

		/// <summary>
		///  Adds a watermark to run over all input files. 
		/// </summary>
		/// <param name="watermark">The input watermark object.</param>
		/// <returns>An array index of the added watermark.</returns>
		public int AddWatermark(WatermarkBase watermark)
		{
			// The returned index is valid only until Clear runs.
			_watermarks.Add(watermark);
			return _watermarks.Count - 1;
		}

		/// <summary>
		/// Maps the five output formats to their extensions by comparing format GUIDs; an empty
		/// string is returned for anything else, but GetOutputFormat only ever yields one of the
		/// five.
		/// </summary>
		private static string GetFormatExtension(ImageFormat format)
		{
			if (format.Guid == ImageFormat.Bmp.Guid)
				return ".bmp";
			else if (format.Guid == ImageFormat.Gif.Guid)
				return ".gif";
			else if (format.Guid == ImageFormat.Jpeg.Guid)
				return ".jpg";
			else if (format.Guid == ImageFormat.Png.Guid)
				return ".png";
			else if (format.Guid == ImageFormat.Tiff.Guid)
				return ".tiff";
			else
				return "";
		}

		/// <summary>
		/// Linear search over the installed GDI+ encoders for an exact MIME type match; returns
		/// null when none matches.
		/// </summary>
		internal static ImageCodecInfo FindImageCodec(String mimeType)
		{
			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
			for (int j = 0; j < codecs.Length; ++j)
			{
				if (codecs[j].MimeType == mimeType)
					return codecs[j];
			}
			return null;
		}

		/// <summary>
		/// Tries numbered names starting at 1 until one does not exist, e.g. "out/a.jpg" becomes
		/// "out/a(1).jpg", or "out/a(2).jpg" if that one is already taken.
		/// </summary>
		private static string GetNonExistentNumberedFilename(string filename)
		{
			string directoryName = Path.GetDirectoryName(filename);
			string fileNameWoExt = Path.GetFileNameWithoutExtension(filename);
			string extension = Path.GetExtension(filename);

			string result;
			int count = 0;
			while(true)
			{
				count++;
				// The original name itself is never returned, only numbered variants.
				result = Path.Combine(directoryName, string.Format("{0}({1}){2}", fileNameWoExt, count, extension));
				if(!File.Exists(result))
					break;
			}

			return result;
		}

		/// <summary>
		/// Picks the encoder format from OutputOptions.ImageFormat, using the input's own format
		/// for KeepOriginal; any value outside the five handled formats becomes JPEG.
		/// </summary>
		private ImageFormat GetOutputFormat(InputImageFile inputFile)
		{
			ImageFormat format;
			switch (OutputOptions.ImageFormat)
			{
				case OutputFormats.KeepOriginal: format = inputFile.OriginalFormat; break;
				case OutputFormats.PNG: format = ImageFormat.Png; break;
				case OutputFormats.TIFF: format = ImageFormat.Tiff; break;
				case OutputFormats.BMP: format = ImageFormat.Bmp; break;
				case OutputFormats.GIF: format = ImageFormat.Gif; break;
				default: format = ImageFormat.Jpeg; break;
			}
			// Catches originals kept by KeepOriginal that Execute has no Process method for; e.g.
			// an icon source becomes JPEG output.
			if (format.Guid != ImageFormat.Jpeg.Guid &&
				format.Guid != ImageFormat.Png.Guid &&
				format.Guid != ImageFormat.Tiff.Guid &&
				format.Guid != ImageFormat.Bmp.Guid &&
				format.Guid != ImageFormat.Gif.Guid)
			{
				format = ImageFormat.Jpeg;
			}
			return format;
		}

		/// <summary>
		/// Builds the absolute output path, or returns an empty string when results go to
		/// OutputOptions.OutputStream, since no file is written then.
		/// </summary>
		private string GetOutputFilename(InputImageFile inputFile)
		{
			string outputFilename;

			// Execute tests OutputStream again before using the name, so the empty string never
			// reaches a file call.
			if (_outputOptions.OutputStream != null)
			{
				return "";
			}

			// find output file
			if (string.IsNullOrEmpty(inputFile.OutputFileName) || string.IsNullOrEmpty(Path.GetDirectoryName(inputFile.OutputFileName)))
			{
				// This branch handles a missing output name or a bare one with no directory part;
				// a name that has a directory is resolved below instead.
				string path;
				string filename = "";

				// With Destination set to Directory, the configured directory is made absolute;
				// otherwise the result goes beside the input file, or in the current directory
				// when the input has no file name.
				if (OutputOptions.Destination == Destinations.Directory)
					path = Path.GetFullPath(OutputOptions.OutputDirectory);
				else
					path = string.IsNullOrEmpty(inputFile.InputFileName) ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(inputFile.InputFileName);

				// Appends a separator so the plain concatenation below forms a valid path.
				if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
					path += Path.DirectorySeparatorChar;

				if (!string.IsNullOrEmpty(inputFile.OutputFileName))
					filename = inputFile.OutputFileName;
				else if (!string.IsNullOrEmpty(inputFile.InputFileName))
					filename = Path.GetFileName(inputFile.InputFileName);
				// Last fallback when neither an output nor an input name exists; the hash-based
				// name always ends in ".jpg", whatever the output format.
				if (string.IsNullOrEmpty(filename))
					filename = string.Format("image_{0}.jpg", inputFile.GetHashCode());
				outputFilename = path + filename;
			}
			else
			{
				// A relative output name containing a directory resolves against the current
				// working directory.
				outputFilename = Path.GetFullPath(inputFile.OutputFileName);
			}
			return outputFilename;
		}

		/// <summary>
		/// Maps the input's stored TIFF compression code 1 to 5 to a GDI+ compression value; any
		/// other code, including 0, gives LZW.
		/// </summary>
		private static long GetJpegQualityForTiff(InputImageFile inputFile)
		{
			switch(inputFile.tiffCompression)
			{
				case 1:
					return (long) EncoderValue.CompressionNone;
				case 2:
					return (long) EncoderValue.CompressionRle;
				case 3:
					return (long) EncoderValue.CompressionCCITT3;
				case 4:
					return (long) EncoderValue.CompressionCCITT4;
				case 5:
					return (long) EncoderValue.CompressionLZW;
				default:
					return (long) EncoderValue.CompressionLZW;
			}
		}

		/// <summary>
		/// Raises the ProgressEvent event.
		/// </summary>
		/// <param name="percent">The progress percent of the current process.</param>
		/// <param name="status">The step description of the current process.</param>
		/// <param name="processedFile">The path to the current prosessed file.</param>
		/// <param name="abort">By default, this flag isn't set. If you need to abort the watermarking process, set this to true.</param>
		protected void OnProgress(double percent, string status, string processedFile, ref bool abort)
		{
			// Does nothing when no handler is attached, leaving abort unchanged.
			if (Progress != null)
				Progress(percent, status, processedFile, ref abort);
		}

		/// <summary>
		/// Raises the UserActionRequired event.
		/// </summary>
		/// <param name="processedFile">The path to the current prosessed file.</param>
		/// <param name="e">The exception that occurred while processing the file.</param>
		/// <param name="abort">By default, this flag isn't set. If you need to abort the watermarking process, set this to true.</param>
		protected void OnUserActionRequired(string processedFile, Exception e, ref bool abort)
		{
			// Does nothing when no handler is attached; Execute checks for a handler before
			// calling, so this branch is not reached from there.
			if (UserActionRequired != null)
				UserActionRequired(processedFile, e, ref abort);
		}

		/// <summary>
		/// Replaces the bitmap by ref when conversion, resizing or resolution override is needed,
		/// disposing the old one; callers must use the returned reference afterwards. Size is
		/// computed first, then the frame is redrawn into a 32bpp premultiplied ARGB bitmap of that
		/// size.
		/// </summary>
		private void PrepareFrame(ref Bitmap bitmap)
		{
			int originalWidth = bitmap.Width;
			int originalHeight = bitmap.Height;
			float originalHResolution = bitmap.HorizontalResolution;
			float originalVResolution = bitmap.VerticalResolution;
			if (originalHResolution <= 0 || originalVResolution <= 0) originalHResolution = originalVResolution = 96; // libgdiplus reads 0 dpi from GIF, JPEG, BMP and TIFF files
			float ratio = 1.0f;
			int newWidth = originalWidth;
			int newHeight = originalHeight;
			Bitmap newBitmap;

			// convert CMYK and YCCK images to 32 bit, because GDI+ doesn't work properly with them
			if (bitmap.PixelFormat == (PixelFormat)8207 || (bitmap.Flags & (int)ImageFlags.ColorSpaceCmyk) == (int)ImageFlags.ColorSpaceCmyk ||
				(bitmap.Flags & (int)ImageFlags.ColorSpaceYcck) == (int)ImageFlags.ColorSpaceYcck)
			{
				// The clone replaces the passed bitmap and the original is disposed, so the
				// caller's old reference is no longer valid.
				newBitmap = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format32bppPArgb);
				bitmap.Dispose();
				bitmap = newBitmap;
			}

			// resize frame
			if (OutputOptions.Resize)
			{
				// Pixel sizing with WidthOnly or HeightOnly keeps the aspect ratio from one side;
				// WidthAndHeight fits inside both limits; any other FitWithin value stretches to
				// the exact size.
				if (OutputOptions.ResizeType == ResizeType.Pixels)
				{
					if(OutputOptions.ResizeWidthInPixels < 1)
					{
						throw new WatermarkingException("Resize width must be greater than zero.");
					}
					if(OutputOptions.ResizeHeightInPixels < 1)
					{
						throw new WatermarkingException("Resize height must be greater than zero.");
					}
					if(OutputOptions.ResizeFitWithin == FitWithin.WidthOnly)
					{
						newWidth = OutputOptions.ResizeWidthInPixels;
						// Example: a 1000x500 frame with width 400 gives ratio 0.4 and height 200;
						// the cast truncates any fraction.
						ratio = (float)OutputOptions.ResizeWidthInPixels / (float)bitmap.Width;
						newHeight = (int)((float)bitmap.Height * ratio);
					}
					else if(OutputOptions.ResizeFitWithin == FitWithin.HeightOnly)
					{
						newHeight = OutputOptions.ResizeHeightInPixels;
						ratio = (float)OutputOptions.ResizeHeightInPixels / (float)bitmap.Height;
						newWidth = (int)((float)bitmap.Width * ratio);
					}
					else if(OutputOptions.ResizeFitWithin == FitWithin.WidthAndHeight)
					{
						newWidth = OutputOptions.ResizeWidthInPixels;
						ratio = (float)OutputOptions.ResizeWidthInPixels / (float)bitmap.Width;
						newHeight = (int)((float)bitmap.Height * ratio);
						// Example with limits 400x300: a 500x1000 frame first gives 400x800, which
						// exceeds 300, so the ratio becomes 0.3 and the size 150x300.
						if(newHeight > OutputOptions.ResizeHeightInPixels) // fit within height confines
						{
							newHeight = OutputOptions.ResizeHeightInPixels;
							ratio = (float)OutputOptions.ResizeHeightInPixels / (float)bitmap.Height;
							newWidth = (int)((float)bitmap.Width * ratio);
						}
					}
					else // stretch to given seizes
					{
						newWidth = OutputOptions.ResizeWidthInPixels;
						newHeight = OutputOptions.ResizeHeightInPixels;
					}
					// don't enlarge small images
					if(OutputOptions.DontEnlargeSmallImages && newWidth > bitmap.Width && newHeight > bitmap.Height)
					{
						// Applies only when both computed sides exceed the source; a result larger
						// in one side only is kept.
						newWidth = bitmap.Width;
						newHeight = bitmap.Height;
					}
				}
				else
				// percents
				if(OutputOptions.ResizeType == ResizeType.Percentage)
				{
					// Only zero is rejected here; the percentage scales both sides and truncates,
					// e.g. 50% of 801x601 gives 400x300.
					if(OutputOptions.ResizePercentage == 0)
					{
						throw new WatermarkingException("Resize percent must be greater than zero.");
					}
					// Resolution has no effect on percentage resizing.
					newWidth = (int)((float)bitmap.Width * (float)OutputOptions.ResizePercentage / 100.0f);
					newHeight = (int)((float)bitmap.Height * (float)OutputOptions.ResizePercentage / 100.0f);
				}
				else
				// actual sizes
				if(OutputOptions.ResizeType == ResizeType.Actual)
				{
					if(OutputOptions.ResizeWidthInUnits < 1f)
					{
						throw new WatermarkingException("Resize width must be greater than zero.");
					}
					if(OutputOptions.ResizeHeightInUnits < 1f)
					{
						throw new WatermarkingException("Resize height must be greater than zero.");
					}
					// Physical sizes convert through the frame's DPI, e.g. 2 inches at 300 dpi
					// gives 600 pixels, and 5 cm at 96 dpi gives 5 / 2.54 * 96 = 188.98, rounded
					// to 189. An ActualSizeUnits value not listed leaves the size unchanged.
					if(OutputOptions.ResizeFitWithin == FitWithin.WidthOnly)
					{
						if(OutputOptions.ResizeActualUnits == ActualSizeUnits.Inch)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits * originalHResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits / 2.54f * originalHResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits / 25.4f * originalHResolution);
						}
						ratio = (float)newWidth / (float)bitmap.Width;
						newHeight = (int)((float)bitmap.Height * ratio);
					}
					else if(OutputOptions.ResizeFitWithin == FitWithin.HeightOnly)
					{
						if(OutputOptions.ResizeActualUnits == ActualSizeUnits.Inch)
						{
							newHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits * originalVResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
						{
							newHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits / 2.54f * originalVResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
						{
							newHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits / 25.4f * originalVResolution);
						}
						ratio = (float)newHeight / (float)bitmap.Height;
						newWidth = (int)((float)bitmap.Width * ratio);
					}
					else if(OutputOptions.ResizeFitWithin == FitWithin.WidthAndHeight)
					{
						if(OutputOptions.ResizeActualUnits == ActualSizeUnits.Inch)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits * originalHResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits / 2.54f * originalHResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits / 25.4f * originalHResolution);
						}
						ratio = (float)newWidth / (float)bitmap.Width;
						newHeight = (int)((float)bitmap.Height * ratio);
						// Starts at the height derived from the width so that, if the unit matches
						// none of the branches below, no height limit applies.
						int maxHeight = newHeight;
						if(OutputOptions.ResizeActualUnits == ActualSizeUnits.Inch)
						{
							maxHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits * originalVResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
						{
							maxHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits / 2.54f * originalVResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
						{
							maxHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits / 25.4f * originalVResolution);
						}
						if(newHeight > maxHeight) // fit within height confines
						{
							newHeight = maxHeight;
							ratio = (float)newHeight / (float)bitmap.Height;
							newWidth = (int)((float)bitmap.Width * ratio);
						}
					}
					else
					{
						// Stretch mode converts each side on its own axis resolution with no
						// aspect ratio kept.
						if(OutputOptions.ResizeActualUnits == ActualSizeUnits.Inch)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits * originalHResolution);
							newHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits * originalVResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.cm)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits / 2.54f * originalHResolution);
							newHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits / 2.54f * originalVResolution);
						}
						else if(OutputOptions.ResizeActualUnits == ActualSizeUnits.mm)
						{
							newWidth = (int)Math.Round(OutputOptions.ResizeWidthInUnits / 25.4f * originalHResolution);
							newHeight = (int)Math.Round(OutputOptions.ResizeHeightInUnits / 25.4f * originalVResolution);
						}
					}
				}
			}

			// Skips the redraw only when nothing changes size or DPI and the pixel format is one
			// GDI+ can draw on directly; indexed, grayscale, 1555 and undefined formats always go
			// through the 32bpp redraw so watermarks can be drawn.
			if ( !OutputOptions.Resize && !OutputOptions.OverrideResolution &&  bitmap.PixelFormat != PixelFormat.Format8bppIndexed &&
				bitmap.PixelFormat != PixelFormat.Format1bppIndexed && bitmap.PixelFormat != PixelFormat.Format4bppIndexed
				&& bitmap.PixelFormat != PixelFormat.Undefined && bitmap.PixelFormat != PixelFormat.DontCare
				&& bitmap.PixelFormat != PixelFormat.Format16bppArgb1555 && bitmap.PixelFormat != PixelFormat.Format16bppGrayScale)
			{
				return;
			}

			// find transparency color if image is indexed
			Color transparentColor = Color.Empty;
			// Only 8bpp palettes are searched; 1bpp and 4bpp images get no background fill.
			if(bitmap.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				foreach(Color c in bitmap.Palette.Entries)
				{
					if(c.A == 0) // transparency flag
					{
						// The first fully transparent palette entry, made opaque, fills the new
						// frame before drawing, so the pixels that were transparent end up in that
						// color rather than black.
						transparentColor = Color.FromArgb(255, c);
						break;
					}
				}
			}

			// prepare new resized frame
			if(OutputOptions.OverrideResolution)
			{
				// The override applies only to the new bitmap's metadata; pixel sizes above were
				// computed from the source DPI.
				originalHResolution = OutputOptions.HorizontalResolution;
				originalVResolution = OutputOptions.VerticalResolution;
			}
			// Created in premultiplied 32bpp ARGB, the format the watermark and effect code then
			// draws on.
			newBitmap = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppPArgb);
			using(Graphics g = Graphics.FromImage(newBitmap))
			{
				// SourceCopy writes source pixels, alpha included, over the background instead of
				// blending them.
				g.CompositingMode = CompositingMode.SourceCopy;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.SmoothingMode = SmoothingMode.HighQuality;
				ImageAttributes imageAttributes = new ImageAttributes();
				// TileFlipXY sets how pixels outside the source rectangle are sampled when
				// interpolation reaches past the edges.
				imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
				if(transparentColor != Color.Empty)
				{
					using (SolidBrush fillTransparentBrush = new SolidBrush(transparentColor))
					{
						g.FillRectangle(fillTransparentBrush, new Rectangle(0, 0, newWidth, newHeight));
					}
				}
				// Scales the whole source rectangle into the computed size in one call.
				g.DrawImage(bitmap, new Rectangle(0, 0, newWidth, newHeight), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imageAttributes);
			}
			// Keeps the source DPI, or the overridden one, so the physical size metadata follows
			// the new bitmap.
			newBitmap.SetResolution(originalHResolution, originalVResolution);

			// The source is disposed here even when it was the InputImageFile's Image; callers
			// then replace Image with the returned bitmap.
			bitmap.Dispose();

			// return new frame
			bitmap = newBitmap;
		}

		/// <summary>
		/// Applies the effect flags in a fixed order: texture overlays on the bitmap itself, then
		/// grayscale or sepia, each redrawn into a new bitmap that replaces the old one by ref,
		/// then blur in place.
		/// </summary>
		private void ApplyEffects(ref Bitmap bitmap)
		{
			// When UseEffects is off the bitmap comes back untouched, whatever flags Effects
			// holds.
			if (!OutputOptions.UseEffects)
				return;

			float originalHResolution = bitmap.HorizontalResolution;
			float originalVResolution = bitmap.VerticalResolution;
			if (originalHResolution <= 0 || originalVResolution <= 0) originalHResolution = originalVResolution = 96; // libgdiplus reads 0 dpi from GIF, JPEG, BMP and TIFF files

			// texture overlays
			if ((OutputOptions.Effects & Effects.TextureWeaveLight) == Effects.TextureWeaveLight &&
				(OutputOptions.Effects & Effects.TextureWeaveHard) != Effects.TextureWeaveHard)
			{
				// For each texture family the Hard flag wins over Light, so at most one of the
				// pair is drawn. The brush tiles the image over the full frame on top of the
				// existing pixels.
				TextureBrush textureWeaveBrush = new TextureBrush(Resources.TextureWeaveLight);
				using(Graphics g = Graphics.FromImage(bitmap))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.FillRectangle(textureWeaveBrush, 0, 0, bitmap.Width, bitmap.Height);
				}
			}
			if ((OutputOptions.Effects & Effects.TextureWeaveHard) == Effects.TextureWeaveHard)
			{
				TextureBrush textureWeaveBrush = new TextureBrush(Resources.TextureWeaveHard);
				using(Graphics g = Graphics.FromImage(bitmap))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.FillRectangle(textureWeaveBrush, 0, 0, bitmap.Width, bitmap.Height);
				}
			}
			if ((OutputOptions.Effects & Effects.TextureFiberLight) == Effects.TextureFiberLight &&
				(OutputOptions.Effects & Effects.TextureFiberHard) != Effects.TextureFiberHard)
			{
				TextureBrush textureFiberBrush = new TextureBrush(Resources.TextureFiberLight);
				using(Graphics g = Graphics.FromImage(bitmap))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.FillRectangle(textureFiberBrush, 0, 0, bitmap.Width, bitmap.Height);
				}
			}
			if ((OutputOptions.Effects & Effects.TextureFiberHard) == Effects.TextureFiberHard)
			{
				TextureBrush textureFiberBrush = new TextureBrush(Resources.TextureFiberHard);
				using(Graphics g = Graphics.FromImage(bitmap))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.FillRectangle(textureFiberBrush, 0, 0, bitmap.Width, bitmap.Height);
				}
			}
			if ((OutputOptions.Effects & Effects.TextureOilLight) == Effects.TextureOilLight &&
				(OutputOptions.Effects & Effects.TextureOilHard) != Effects.TextureOilHard)
			{
				TextureBrush textureOilBrush = new TextureBrush(Resources.TextureOilLight);
				using(Graphics g = Graphics.FromImage(bitmap))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.FillRectangle(textureOilBrush, 0, 0, bitmap.Width, bitmap.Height);
				}
			}
			if ((OutputOptions.Effects & Effects.TextureOilHard) == Effects.TextureOilHard)
			{
				TextureBrush textureOilBrush = new TextureBrush(Resources.TextureOilHard);
				using(Graphics g = Graphics.FromImage(bitmap))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.FillRectangle(textureOilBrush, 0, 0, bitmap.Width, bitmap.Height);
				}
			}

			// Grayscale is skipped when Sepia is also set, since sepia already computes each
			// channel from all three inputs.
			if ((OutputOptions.Effects & Effects.Grayscale) == Effects.Grayscale &&
				(OutputOptions.Effects & Effects.Sepia) != Effects.Sepia)
			{
				// convert to grayscale
				ImageAttributes imageAttributes = new ImageAttributes();
				// GDI+ rows weight the input channels, so every output channel becomes 0.299 R +
				// 0.587 G + 0.114 B; pure red (255, 0, 0) gives 76 in each channel. Alpha passes
				// through unchanged and the last row adds no offset.
				float[][] matrixItems = new float[][] {
					new float[5] { 0.299f, 0.299f, 0.299f, 0, 0 },
					new float[5] { 0.587f, 0.587f, 0.587f, 0, 0 },
					new float[5] { 0.114f, 0.114f, 0.114f, 0, 0 },
					new float[5] { 0, 0, 0, 1, 0 },
					new float[5] { 0, 0, 0, 0, 0 },
				};

				ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
				imageAttributes.SetColorMatrix(colorMatrix);
				Bitmap outputImage = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
				
				outputImage.SetResolution(originalHResolution, originalVResolution);
				using (Graphics graph = Graphics.FromImage(outputImage))
					graph.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imageAttributes);
				bitmap.Dispose();
				bitmap = outputImage;
			}
			if ((OutputOptions.Effects & Effects.Sepia) == Effects.Sepia)
			{
				ImageAttributes imageAttributes = new ImageAttributes();
				// Each output channel is a different weighted sum of R, G and B, clamped to 255;
				// white (255, 255, 255) gives R 255, G 255 and B about 239.
				float[][] matrixItems = new float[][] {
					new float[5] { 0.393f, 0.349f, 0.272f, 0, 0 },
					new float[5] { 0.769f, 0.686f, 0.534f, 0, 0 },
					new float[5] { 0.189f, 0.168f, 0.131f, 0, 0 },
					new float[5] { 0, 0, 0, 1, 0 },
					new float[5] { 0, 0, 0, 0, 0 },
				};
				
				ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
				imageAttributes.SetColorMatrix(colorMatrix);
				Bitmap outputImage = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
				outputImage.SetResolution(originalHResolution, originalVResolution);
				using (Graphics graph = Graphics.FromImage(outputImage))
					graph.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imageAttributes);
				bitmap.Dispose();
				bitmap = outputImage;
			}
			// blur
			if (((OutputOptions.Effects & Effects.BlurLight) == Effects.BlurLight) && ((OutputOptions.Effects & Effects.BlurHard) != Effects.BlurHard))
			{
				// Light and hard blur call the same filter with 4 and 1 respectively; hard takes
				// precedence when both flags are set.
				BitmapFilters.ApplySharpen(bitmap, 4);
			}
			if ((OutputOptions.Effects & Effects.BlurHard) == Effects.BlurHard)
			{
				BitmapFilters.ApplySharpen(bitmap, 1);
			}
		}

		/// <summary>
		/// Encodes a GIF in memory, then writes it to the temporary file or to OutputStream.
		/// Several frames go through the animation encoder with the source loop count, transparency
		/// and delays, while a single frame is quantized and saved through the InputImageFile's
		/// Image.
		/// </summary>
		private void ProcessGif(InputImageFile inputImageFile, string outputFilename, double persentForOneFile, ref bool abort)
		{
			string inputFileName = inputImageFile.InputFileName;
			Stream ms = new MemoryStream();
			GifAnimationEncoder gifEncoder = null;

			// apply watermarks
			int frameCount;
			// ForceSingleFrame makes frameCount 1, so the animation encoder is never created in
			// that case.
			if (ForceSingleFrame)
				frameCount = 1;
			else
				frameCount = inputImageFile.GetFrameCount();

			if (!ForceSingleFrame && frameCount > 1)
			{
				gifEncoder = new GifAnimationEncoder();
				gifEncoder.Start(ms);
				// Loop count and transparency have to be set before the first frame is added.
				gifEncoder.SetRepeat(inputImageFile.loopCount);
				if (inputImageFile.transparentColor != Color.Empty)
					gifEncoder.SetTransparent(inputImageFile.transparentColor);
			}

			for (int j = 0; j < frameCount; j++)
			{
				// Each frame is prepared, watermarked and given effects independently, so every
				// frame gets the same watermark set.
				Bitmap bitmap = (Bitmap)(ForceSingleFrame ? inputImageFile.Image : inputImageFile.GetFrame(j));
				PrepareFrame(ref bitmap);

				OnProgress(persentForOneFile, "Processing frame...", inputFileName, ref abort);
				// Abort returns before anything is written, leaving the temporary file empty;
				// Execute sees the flag and stops.
				if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }

				foreach(WatermarkBase watermark in Watermarks)
					watermark.ApplyWatermark(ref bitmap, inputImageFile);

				ApplyEffects(ref bitmap);

				OnProgress(persentForOneFile, "Saving...", inputFileName, ref abort);
				if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }
				if (frameCount > 1)
				{
					// Delays are taken from the source by frame index and multiplied by 10 before
					// SetDelay, so a stored 5 is passed as 50; a frame with no stored delay keeps
					// the previous setting.
					if (inputImageFile.frameDelays != null && inputImageFile.frameDelays.Length > j)
						gifEncoder.SetDelay(inputImageFile.frameDelays[j] * 10);
					gifEncoder.AddFrame(bitmap);
				}
				else
				{
					// The single-frame path reduces the frame to a palette here, keeping the
					// source transparent color; the animation path passes frames to the encoder
					// unquantized.
					BitmapFilters.Quantize(ref bitmap, inputImageFile.transparentColor);
				}

				if (frameCount == 1)
				{
					if (j == 0)
					{
						// Swaps in the processed bitmap, disposing the loaded image, so the Save
						// below writes the watermarked frame.
						if (inputImageFile.Image != bitmap)
						{
							inputImageFile.Image.Dispose();
							inputImageFile.Image = bitmap;
						}
					}
					// Sits inside the loop, but with frameCount 1 it runs once.
					inputImageFile.Image.Save(ms, ImageFormat.Gif);
				}
			}
			// Finish completes the animated stream; without it the memory stream would hold an
			// incomplete GIF.
			if (frameCount > 1)
				gifEncoder.Finish();
			ms.Flush();
			ms.Position = 0;
			// Copies the encoded bytes for GetImageBytes; the length cast to int limits this to
			// under 2 GB.
			_imageBytes = new BinaryReader(ms).ReadBytes((int)ms.Length);
			ms.Dispose();

			// A caller stream takes the place of the temporary file; disposing the BinaryWriter
			// below closes whichever stream it wraps.
			Stream output = OutputOptions.OutputStream;
			if (output == null)
				output = new FileStream(outputFilename, FileMode.Create);
			using (BinaryWriter writer = new BinaryWriter(output))
				writer.Write(_imageBytes);
		}

		/// <summary>
		/// Encodes a TIFF in memory, then writes it to the temporary file or to OutputStream. The
		/// first processed frame becomes the multi-frame container and receives EXIF data; later
		/// frames are appended page by page and the stream is flushed at the end.
		/// </summary>
		private void ProcessTiff(InputImageFile inputImageFile, string outputFilename, double persentForOneFile, ref bool abort)
		{
			string inputFileName = inputImageFile.InputFileName;
			Stream ms = new MemoryStream();

			// apply watermarks
			int frameCount;
			if (ForceSingleFrame)
				frameCount = 1;
			else
				frameCount = inputImageFile.GetFrameCount();

			System.Drawing.Imaging.Encoder encoderSaveFlag = System.Drawing.Imaging.Encoder.SaveFlag;
			System.Drawing.Imaging.Encoder encoderCompression = System.Drawing.Imaging.Encoder.Compression;
			// All frames share one codec and one compression value derived from the source's TIFF
			// compression code.
			ImageCodecInfo imageEncoder = FindImageCodec("image/tiff");
			EncoderParameters encodeParams = null;
			Image resultImage = null;
			long couprssionValue = GetJpegQualityForTiff(inputImageFile);
			for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
			{
				Bitmap bitmap = (Bitmap)(ForceSingleFrame ? inputImageFile.Image : inputImageFile.GetFrame(frameIndex));
				PrepareFrame(ref bitmap);

				OnProgress(persentForOneFile, "Processing frame...", inputFileName, ref abort);
				if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }
				foreach(WatermarkBase watermark in Watermarks)
					watermark.ApplyWatermark(ref bitmap, inputImageFile);

				ApplyEffects(ref bitmap);

				OnProgress(persentForOneFile, "Saving...", inputFileName, ref abort);
				if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }

				// Based on the source pixel format; bilevel sources are dithered back after being
				// redrawn at 32bpp.
				if (inputImageFile.pixelFormat == PixelFormat.Format1bppIndexed)
					BitmapFilters.OrderedDither(ref bitmap);

				// Only the first frame carries the source property items and overridden EXIF tags.
				if (frameIndex == 0)
				{
					resultImage = bitmap;

					// copy EXIF
					if (inputImageFile.propertyItems != null && !this.OutputOptions.RemoveExif)
					{
						try
						{
							// Property items are copied one by one; the filtered catch ends the
							// copy on the first item that cannot be set and keeps the frame.
							foreach (PropertyItem pi in inputImageFile.propertyItems)
								resultImage.SetPropertyItem(pi);
						}
						catch (Exception e) when (e is ArgumentException || e is NotSupportedException) // Mono cannot write property items
						{
						}
					}

					// Applies user-set tags after the copied ones so they replace any source
					// values with the same id.
					SetExifProps(resultImage, inputImageFile);
				}

				if (frameCount > 1)
				{
					// Each multi-frame save passes the save flag in slot 0 and compression in slot
					// 1.
					encodeParams = new EncoderParameters(2);
					encodeParams.Param[1] = new EncoderParameter(encoderCompression, couprssionValue);
					if (frameIndex == 0) // save an image as multistream TIFF
					{
						encodeParams.Param[0] = new EncoderParameter(encoderSaveFlag, (long) EncoderValue.MultiFrame);
						resultImage.Save(ms, imageEncoder, encodeParams);
					}
					else
					{
						encodeParams.Param[0] = new EncoderParameter(encoderSaveFlag, (long) EncoderValue.FrameDimensionPage);
						// SaveAdd appends the frame as a new page of the image saved with
						// MultiFrame; it depends on the first frame having been saved to ms.
						resultImage.SaveAdd(bitmap, encodeParams);
					}
				}
				else
				{
					encodeParams = new EncoderParameters(1);
					encodeParams.Param[0] = new EncoderParameter(encoderCompression, couprssionValue);
					bitmap.Save(ms, imageEncoder, encodeParams);
				}
			}
			// The Flush call closes the multi-frame stream; skipping it leaves the TIFF
			// incomplete.
			if (frameCount > 1)
			{
				encodeParams = new EncoderParameters(1);
				encodeParams.Param[0] = new EncoderParameter(encoderSaveFlag, (long) EncoderValue.Flush);
				resultImage.SaveAdd(encodeParams);
			}

			// Keeps the InputImageFile's Image pointing at the first processed frame, disposing
			// the original when it differs.
			if (inputImageFile.Image != resultImage)
			{
				inputImageFile.Image.Dispose();
				inputImageFile.Image = resultImage;
			}

			ms.Flush();
			ms.Position = 0;
			_imageBytes = new BinaryReader(ms).ReadBytes((int)ms.Length);
			ms.Dispose();

			Stream output = OutputOptions.OutputStream;
			if (output == null)
				output = new FileStream(outputFilename, FileMode.Create);
			using (BinaryWriter writer = new BinaryWriter(output))
				writer.Write(_imageBytes);
		}

		/// <summary>
		/// Encodes a single JPEG: prepares and watermarks the image, makes it the InputImageFile's
		/// Image, then either strips EXIF or copies it with updated size tags, applies overridden
		/// tags and saves at OutputOptions.Quality.
		/// </summary>
		private void ProcessJpeg(InputImageFile inputImageFile, string outputFilename, double persentForOneFile, ref bool abort)
		{
			string inputFileName = inputImageFile.InputFileName;
			Stream ms = new MemoryStream();

			// Multi-frame handling does not apply to JPEG; only the loaded Image is used.
			Bitmap bitmap = (Bitmap)inputImageFile.Image;
			PrepareFrame(ref bitmap);

			OnProgress(persentForOneFile, "Processing frame...", inputFileName, ref abort);
			if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }

			foreach(WatermarkBase watermark in Watermarks)
				watermark.ApplyWatermark(ref bitmap, inputImageFile);
 
			ApplyEffects(ref bitmap);

			// The processed bitmap replaces the loaded one so the EXIF and save steps below act on
			// it.
			if (inputImageFile.Image != bitmap)
			{
				inputImageFile.Image.Dispose();
				inputImageFile.Image = bitmap;
			}

			OnProgress(persentForOneFile, "Saving...", inputFileName, ref abort);
			if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }

			// RemoveExif may replace the InputImageFile's Image with a redrawn copy, so Image is
			// read again after this step.
			if (this.OutputOptions.RemoveExif) // remove all PropertyItems
			{
				this.RemoveExif(inputImageFile);
			}
			else if (inputImageFile.propertyItems != null)
			{
				try
				{
					foreach (PropertyItem pi in inputImageFile.propertyItems)
					{
						if (pi.Id == 0xA002) // Width
						{
							// Tags commented as width and height are updated when the size
							// changed; type 4 values are written as 4 bytes, all others as 2
							// bytes.
							ushort currentWidth = Macros.ReadUInt16(pi.Value);
							ushort newWidth = (ushort)inputImageFile.Image.Width;
							if (newWidth != currentWidth)
								pi.Value = pi.Type == 4 ? BitConverter.GetBytes((uint)inputImageFile.Image.Width) : BitConverter.GetBytes(newWidth);
						}
						else if (pi.Id == 0xA003) // Height
						{
							ushort currentHeight = Macros.ReadUInt16(pi.Value);
							ushort newHeight = (ushort)inputImageFile.Image.Height;
							if (newHeight != currentHeight)
								pi.Value = pi.Type == 4 ? BitConverter.GetBytes((uint)inputImageFile.Image.Height) : BitConverter.GetBytes(newHeight);
						}
						// Every item, changed or not, is written back onto the image.
						inputImageFile.Image.SetPropertyItem(pi);
					}
				}
				catch (Exception e) when (e is ArgumentException || e is NotSupportedException) // Mono cannot write property items
				{
				}
			}
			// Runs after removal as well, so overridden tags are still written even when
			// RemoveExif is set.
			SetExifProps(inputImageFile.Image, inputImageFile);

			// save
			ImageCodecInfo encoder = FindImageCodec("image/jpeg");
			EncoderParameters encoderParameters = new EncoderParameters(1);
			// The Quality property is passed straight to the JPEG encoder as a long.
			encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)this.OutputOptions.Quality);
			inputImageFile.Image.Save(ms, encoder, encoderParameters);

			ms.Flush();
			ms.Position = 0;
			_imageBytes = new BinaryReader(ms).ReadBytes((int)ms.Length);
			ms.Dispose();

			Stream output = OutputOptions.OutputStream;
			if (output == null)
				output = new FileStream(outputFilename, FileMode.Create);
			using (BinaryWriter writer = new BinaryWriter(output))
				writer.Write(_imageBytes);
		}

		/// <summary>
		/// Each enabled override runs Macros.PreprocessText on the option's text with the source
		/// file, then writes it as an ASCII property. Every tag has its own empty catch, so one
		/// failure skips only that tag.
		/// </summary>
		private void SetExifProps(Image bitmap, InputImageFile source)
		{
			if (this.OutputOptions.OverrideExifTitle)
			{
				try
				{
					string text = Macros.PreprocessText(this.OutputOptions.ExifTitle, source);
					bitmap.SetPropertyItem(CreatePropertyItem(0x320, text));
				}
				catch { }
			}
			if (this.OutputOptions.OverrideExifDescription)
			{
				try
				{
					string text = Macros.PreprocessText(this.OutputOptions.ExifDescription, source);
					bitmap.SetPropertyItem(CreatePropertyItem(0x10E, text));
				}
				catch { }
			}
			if (this.OutputOptions.OverrideExifAuthor)
			{
				try
				{
					string text = Macros.PreprocessText(this.OutputOptions.ExifAuthor, source);
					bitmap.SetPropertyItem(CreatePropertyItem(0x13B, text));
				}
				catch { }
			}
			if (this.OutputOptions.OverrideExifCopyright)
			{
				try
				{
					string text = Macros.PreprocessText(this.OutputOptions.ExifCopyright, source);
					bitmap.SetPropertyItem(CreatePropertyItem(0x8298, text));
				}
				catch { }
			}
			if (this.OutputOptions.OverrideExifComments)
			{
				try
				{
					string text = Macros.PreprocessText(this.OutputOptions.ExifComments, source);
					bitmap.SetPropertyItem(CreatePropertyItem(0x9286, text));
				}
				catch { }
			}
		}

		/// <summary>
		/// Builds an ASCII property item: the text bytes plus a trailing zero byte, with Len
		/// counting that byte, so "Hi" gives 3 bytes.
		/// </summary>
		private static PropertyItem CreatePropertyItem(int id, string value)
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] sourceBytes = encoding.GetBytes(value);
			// The extra array slot stays zero and ends the string.
			byte[] textBytes = new byte[sourceBytes.Length + 1];
			Buffer.BlockCopy(sourceBytes, 0, textBytes, 0, sourceBytes.Length);


			// PropertyItem has no public constructor, so its parameterless constructor is found
			// and invoked through reflection.
			ConstructorInfo c = typeof(PropertyItem).GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[0], null);
			PropertyItem p = (PropertyItem)c.Invoke(null);
			p.Id = id;
			p.Len = textBytes.Length;
			// Type 2 is the TIFF/EXIF ASCII type.
			p.Type = 2;
			p.Value = textBytes;
			return p;
		}

		/// <summary>
		/// Strips all property items by redrawing the pixels into a fresh bitmap of the same size,
		/// pixel format and DPI, then swapping it into the InputImageFile and disposing the old
		/// image.
		/// </summary>
		private void RemoveExif(InputImageFile inputImageFile)
		{
			Image oldImage = inputImageFile.Image;
			// Images with no property items are left as they are.
			if (oldImage.PropertyItems.Length > 0) // delete EXIF if there is one.
			{
				// Bitmap cannot draw through a Graphics on indexed pixel formats, but JPEG
				// processing has already redrawn such images to 32bpp in PrepareFrame.
				Bitmap newImage = new Bitmap(oldImage.Width, oldImage.Height, oldImage.PixelFormat);
				newImage.SetResolution(oldImage.HorizontalResolution, oldImage.VerticalResolution);
				using (Graphics g = Graphics.FromImage(newImage))
					g.DrawImage(oldImage, new Rectangle(0, 0, oldImage.Width, oldImage.Height), 0, 0, oldImage.Width, oldImage.Height, GraphicsUnit.Pixel);
				oldImage.Dispose();
				inputImageFile.Image = newImage;
			}
		}

		/// <summary>
		/// Encodes a single PNG: prepare, watermark, apply effects, make the result the
		/// InputImageFile's Image, copy property items unless RemoveExif is set, then save.
		/// User-set EXIF overrides are not applied for PNG.
		/// </summary>
		private void ProcessPng(InputImageFile inputImageFile, string outputFilename, double persentForOneFile, ref bool abort)
		{
			string inputFileName = inputImageFile.InputFileName;
			Stream ms = new MemoryStream();

			Bitmap bitmap = (Bitmap)inputImageFile.Image;
			PrepareFrame(ref bitmap);

			OnProgress(persentForOneFile, "Processing frame...", inputFileName, ref abort);
			if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }

			foreach(WatermarkBase watermark in Watermarks)
				watermark.ApplyWatermark(ref bitmap, inputImageFile);

			ApplyEffects(ref bitmap);

			if (inputImageFile.Image != bitmap)
			{
				inputImageFile.Image.Dispose();
				inputImageFile.Image = bitmap;
			}

			OnProgress(persentForOneFile, "Saving...", inputFileName, ref abort);
			if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }

			// With RemoveExif set, source items are simply not copied; the processed bitmap
			// already has none of its own after a PrepareFrame redraw.
			if (inputImageFile.propertyItems != null && !this.OutputOptions.RemoveExif)
			{
				try
				{
					foreach (PropertyItem pi in inputImageFile.propertyItems)
						inputImageFile.Image.SetPropertyItem(pi);
				}
				catch (Exception e) when (e is ArgumentException || e is NotSupportedException) // Mono cannot write property items
				{
				}
			}

			// PNG is saved with the default encoder settings; Quality is ignored.
			inputImageFile.Image.Save(ms, ImageFormat.Png);
			ms.Flush();
			ms.Position = 0;
			_imageBytes = new BinaryReader(ms).ReadBytes((int)ms.Length);
			ms.Dispose();

			Stream output = OutputOptions.OutputStream;
			if (output == null)
				output = new FileStream(outputFilename, FileMode.Create);
			using (BinaryWriter writer = new BinaryWriter(output))
				writer.Write(_imageBytes);
		}

		/// <summary>
		/// Encodes a single BMP with the same prepare, watermark and effects steps; no property
		/// items or EXIF overrides are written.
		/// </summary>
		private void ProcessBmp(InputImageFile inputImageFile, string outputFilename, double persentForOneFile, ref bool abort)
		{
			string inputFileName = inputImageFile.InputFileName;
			Stream ms = new MemoryStream();

			Bitmap bitmap = (Bitmap)inputImageFile.Image;
			PrepareFrame(ref bitmap);

			OnProgress(persentForOneFile, "Processing frame...", inputFileName, ref abort);
			if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }

			foreach(WatermarkBase watermark in Watermarks)
				watermark.ApplyWatermark(ref bitmap, inputImageFile);
 
			ApplyEffects(ref bitmap);

			if (inputImageFile.Image != bitmap)
			{
				inputImageFile.Image.Dispose();
				inputImageFile.Image = bitmap;
			}

			OnProgress(persentForOneFile, "Saving...", inputFileName, ref abort);
			if (abort) { OnProgress(persentForOneFile, "Aborting...", inputFileName, ref abort); return; }

			// save
			inputImageFile.Image.Save(ms, ImageFormat.Bmp);
			ms.Flush();
			ms.Position = 0;
			_imageBytes = new BinaryReader(ms).ReadBytes((int)ms.Length);
			ms.Dispose();

			Stream output = OutputOptions.OutputStream;
			if (output == null)
				output = new FileStream(outputFilename, FileMode.Create);
			using (BinaryWriter writer = new BinaryWriter(output))
				writer.Write(_imageBytes);
		}

		/// <summary>
		///  Runs all watermarks on all input files. 
		/// </summary>
		public void Execute()
		{
			// -1 is the value meaning every input.
			this.Execute(-1);
		}

		/// <summary>
		///  Runs all watermarks on a specified input file. 
		/// </summary>
		/// <param name="imageIndex">An index of the input image file in the InputImages array.</param>
		public void Execute(int imageIndex)
		{
			// Validates the index, adds a temporary watermark while the shared licensed flag is
			// false, then for each selected input resolves name and format, loads, processes to a
			// temporary file and moves the result into place. The temporary watermark is removed
			// in the outer finally on every exit path.
			double percent = 0.0;
			string inputFileName = "";
			bool abort = false;

			DateTime now = DateTime.Now;
			// Built once per call from the current time as year, month, day, hour and minute, so
			// every backup made during one run lands in the same folder next to its original.
			string backupDirPart = Path.DirectorySeparatorChar + string.Format("~Backup_{0:0000}{1:00}{2:00}_{3:00}{4:00}", now.Year, now.Month, now.Day, now.Hour, now.Minute);
			// A local copy, so an "All" choice from the FileExists handler lasts only for the rest
			// of this call.
			FileExistsAction fileExistsAction = OutputOptions.FileExistsAction;

			// Index checks come before the try, so a bad index throws before any watermark is
			// added.
			if (imageIndex < -1)
				throw new WatermarkingException("Image index must not be less than -1.");
			if (imageIndex >= _imageFiles.Count)
				throw new WatermarkingException("Image index must not be greater than count of opened files.");

			try
			{
				try
				{
					// Appended last so it draws over every other watermark; the finally below
					// removes the last list entry to undo it.
					if (!isLicensed)
					{
						var trialWatermark = new Presets.SimpleText
							{
								Text = String.Format("TRIAL\nRemove Trial limitations —\n{0}#{1}", "http://www.", "vendor.example"),
								Alignment = TextAlignment.Center,
								Font = new WatermarkFont("Arial", FontStyle.Bold, FontSizeType.Percents, 2),
								Angle = -45,
								Placement = WatermarkPlacement.MiddleCenter,
								TextColor = Color.Red,
								Transparency = 50
							};
						AddWatermark(trialWatermark);
					}

					OnProgress(percent, "Executing...", "", ref abort);

					// With -1 the range covers every input; otherwise exactly one index.
					int i_start = imageIndex == -1 ? 0 : imageIndex;
					int i_end = imageIndex == -1 ? _imageFiles.Count : imageIndex + 1;
					for (int i = i_start; i < i_end; i++)
					{
						// Progress is this file's position out of all inputs, even when only one
						// is selected; e.g. index 1 of 4 reports 50.
						percent = (double)(i + 1) / this._imageFiles.Count * 100;
						inputFileName = this._imageFiles[i].InputFileName;
						try
						{
							// Resolved before loading, so naming depends only on names and
							// options, never on image content.
							string outputFilename = GetOutputFilename(this._imageFiles[i]);

							// Images already loaded, for example ones added as Image objects, skip
							// Load.
							if (!_imageFiles[i].IsLoaded)
							{
								OnProgress(percent, "Loading...", inputFileName, ref abort);
								if (abort) { OnProgress(percent, "Aborting...", inputFileName, ref abort); return; }
								_imageFiles[i].Load();
							}

							// Chosen after loading because KeepOriginal needs the loaded image's
							// format.
							ImageFormat outputFormat = GetOutputFormat(this._imageFiles[i]);

							// GetTempFileName creates an empty file; the Process method overwrites
							// it unless output goes to a stream.
							string tempFilename = Path.GetTempFileName();
							if (outputFormat.Guid == ImageFormat.Gif.Guid)
								ProcessGif(_imageFiles[i], tempFilename, percent, ref abort);
							else if (outputFormat.Guid == ImageFormat.Tiff.Guid)
								ProcessTiff(_imageFiles[i], tempFilename, percent, ref abort);
							else if (outputFormat.Guid == ImageFormat.Jpeg.Guid)
								ProcessJpeg(_imageFiles[i], tempFilename, percent, ref abort);
							else if (outputFormat.Guid == ImageFormat.Png.Guid)
								ProcessPng(_imageFiles[i], tempFilename, percent, ref abort);
							else if (outputFormat.Guid == ImageFormat.Bmp.Guid)
								ProcessBmp(_imageFiles[i], tempFilename, percent, ref abort);
							// Abort set inside a Process method ends the call here; the inner
							// finally is bypassed, and the temporary file is left on disk.
							if (abort) return;

							// copy result to output filename
							try
							{
								// With OutputStream set, the result is already written and the
								// naming and copy steps are skipped.
								if (_outputOptions.OutputStream == null)
								{
									// Replaces the extension with the one for the format actually
									// encoded, e.g. "a.png" saved as JPEG becomes "a.jpg".
									if (OutputOptions.FixOutputFileExtensionIfNeeded)
									{
										outputFilename = Path.Combine(Path.GetDirectoryName(outputFilename), Path.GetFileNameWithoutExtension(outputFilename) + GetFormatExtension(outputFormat));
									}

									// replace uppercase and lowercase extensions
									if (!string.IsNullOrEmpty(_imageFiles[i].extension) && string.Compare(Path.GetExtension(outputFilename), _imageFiles[i].extension, true) == 0 &&
										string.Compare(Path.GetExtension(outputFilename), _imageFiles[i].extension) != 0)
									{
										// When the extensions differ only in case, the input's
										// casing is kept, e.g. an input ".JPG" turns the output
										// "a.jpg" into "a.JPG".
										outputFilename = outputFilename.Substring(0, outputFilename.Length - _imageFiles[i].extension.Length) + _imageFiles[i].extension;
									}

									bool skipFlag = false;
									if (File.Exists(outputFilename))
									{
										// The "All" actions are reused without asking; any other
										// value asks the handler again for this file, and with no
										// handler the current action is used as is.
										switch (fileExistsAction)
										{
											case FileExistsAction.OverwriteAll:
											case FileExistsAction.RenameAll:
											case FileExistsAction.BackupAll:
											case FileExistsAction.SkipAll:
												break; // stay the same for the remaining files

											// The handler can return an "All" value, which then
											// applies to every later existing file in this call.
											default:
												if (FileExists != null)
													FileExists(outputFilename, ref fileExistsAction); 
												break;
										}

										// Rename keeps the existing file and writes to the first
										// free numbered name.
										if (fileExistsAction == FileExistsAction.Rename || fileExistsAction == FileExistsAction.RenameAll)
										{
											outputFilename = GetNonExistentNumberedFilename(outputFilename);
										}
										else if (fileExistsAction == FileExistsAction.Backup || fileExistsAction == FileExistsAction.BackupAll)
										{
											// Backup copies the existing file into the timestamped
											// folder, overwriting an earlier backup of the same
											// name from this run, then lets the normal overwrite
											// below proceed.
											string path = Path.GetDirectoryName(outputFilename);
											string filename = Path.GetFileName(outputFilename);
											if (!Directory.Exists(path + backupDirPart))
												Directory.CreateDirectory(path + backupDirPart);
											File.Copy(outputFilename, Path.Combine(path + backupDirPart, filename), true);
										}
										else if (fileExistsAction == FileExistsAction.Skip || fileExistsAction == FileExistsAction.SkipAll)
										{
											skipFlag = true;
										}
										else if (fileExistsAction == FileExistsAction.Abort)
										{
											// Thrown with a fixed message that the catch below
											// matches to tell a user abort apart from real errors.
											throw new Exception("Process aborted by user.");
										}
									}
									if (!skipFlag)
									{
										try
										{
											// Deletion errors are ignored; the copy below uses
											// overwrite anyway.
											File.Delete(outputFilename);
										}
										catch { }

										string path = Path.GetDirectoryName(outputFilename);
										if (!Directory.Exists(path))
											Directory.CreateDirectory(path);
										// Creating the directory first lets configured output
										// directories that do not exist yet work.
										File.Copy(tempFilename, outputFilename, true);
									}
								}

							}
							catch (System.Exception ex)
							{
								// Matched by message text, so any other exception carrying the
								// same message is treated as an abort.
								if (ex.Message == "Process aborted by user.")
								{
									OnProgress(percent, "Aborting...", inputFileName, ref abort);
									return;
								}
								else
								{
									throw;
								}
							}
							finally
							{
								try
								{
									// Runs on success, skip, abort and error alike, so the
									// temporary file is removed in each of these cases.
									File.Delete(tempFilename);
								}
								catch { }
							}
							// Runs only after a successful copy or skip; Clear's effect is defined
							// in InputImageFile.
							this._imageFiles[i].Clear();
						}
						catch (System.Exception ex)
						{
							// With a handler, a failing file can be skipped and the batch
							// continues; without one the error stops the batch.
							if (this.UserActionRequired != null)
							{
								this.OnUserActionRequired(inputFileName, ex, ref abort);
								if (abort)
								{
									OnProgress(percent, "Aborting...", inputFileName, ref abort);
									return;
								}
								else
								{
									OnProgress(percent, "Skipping...", inputFileName, ref abort);
								}
							}
							else
							{
								// Caught by the outer catch and wrapped in a
								// WatermarkingException.
								throw ex;
							}
						}
						// Fires only when the last input in the whole list was processed, so a
						// single-index run on another index never reports completion.
						if (i == this._imageFiles.Count - 1)
						{
							OnProgress(100.0, "Processing complete!", "", ref abort);
						}
					}
				}
				catch (System.Exception ex)
				{
					// Every error leaving the loop, including WatermarkingException from
					// PrepareFrame, is wrapped again with a generic prefix and the original as
					// inner exception.
					throw new WatermarkingException("An error occured. Details: " + ex.Message, ex);
				}
			}
			finally
			{
				// Undoes the temporary watermark on every exit path; it assumes nothing was added
				// to the list during the run.
				if (!isLicensed)
					_watermarks.RemoveAt(_watermarks.Count - 1);
			}
		}

		/// <summary>
		///  Removes all input images. 
		/// </summary>
		public void Clear()
		{
			// Removes watermarks as well as inputs, so a new batch has to add both again.
			_imageFiles.Clear();
			_watermarks.Clear();

			// Forces a full collection and waits for finalizers so images that are no longer
			// referenced release their GDI+ resources before returning.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		public byte[] GetImageBytes()
		{
			// Returns the array held internally, not a copy; it is null before any output has been
			// encoded.
			return _imageBytes;
		}

		[ComVisible(false)]
		public void DrawOnImageObject(Image image)
		{
		}

		[ComVisible(false)]
		public void DrawOnGraphics(Graphics graphics)
		{
		}

		public void DrawOnHDC(IntPtr hDC)
		{
		}

	}
}
