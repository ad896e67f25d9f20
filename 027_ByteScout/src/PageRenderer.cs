/*
 * Runs OCR on one page and returns each recognized word as a PageElement in point coordinates.
 * RecognizeWords finds the language data folder and chooses an engine version from the first byte
 * of a traineddata file. It then calls RenderPage, which either crops the page's own image or
 * draws the page with a PageWriter at the requested DPI, and then runs the request's filter list
 * in order. After optional orientation detection and rotation, each word's pixel box is mapped to
 * points. The request is changed along the way: DataPath is filled in and trimmed, and Rotation
 * records any detected turn.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Reflection;
using System;
using System.Collections;

using System.Drawing;

internal static class PageRenderer
{
	internal static List<PageElement> RecognizeWords(OcrRequest request, out float averageConfidence)
	{
		// With no data path given, this falls back to an "ocrdata" folder beside the executing
		// assembly, or to a relative ".\\ocrdata" when the assembly location is empty. A missing
		// folder throws before any rendering.
		if(String.IsNullOrEmpty(request.DataPath)) {
			String tessdata = Assembly.GetExecutingAssembly().Location;
			String dir = (String.IsNullOrEmpty(tessdata))?".\\ocrdata":Path.Combine(Path.GetDirectoryName(tessdata), "ocrdata");
			if(Directory.Exists(dir)) {
						request.DataPath = dir;
			} else {
				throw new ContentExtractionException("Couldn't find OCR language data folder \"" + dir + "\"");
			}
		}
		// Trailing separators are trimmed so the EndsWith("tessdata") test and the later path
		// concatenations see a bare folder name; "C:\\x\\tessdata\\" becomes "C:\\x\\tessdata".
		request.DataPath = request.DataPath.TrimEnd('\\', '/');
		
		// determine OCR engine version
		int OCR_engine_version = 3;
		try {
					String path = Directory.GetFiles(request.DataPath, "*.traineddata")[0];
					using(FileStream fs = File.OpenRead(path)) {
						bool isOCREngineVersion4Dialect = (fs.ReadByte() == 24);
						if(isOCREngineVersion4Dialect) { OCR_engine_version = 4; }
			
					}
					}
		catch { } // might fail, whatever
				
		// Version 3 requires the folder name to end in "tessdata". Version 4 requires
		// osd.traineddata only when orientation detection is on.
		if(OCR_engine_version == 3) {
					if (!request.DataPath.EndsWith("tessdata"))
					{
						throw new ContentExtractionException("Invalid OCR language data folder. The folder with the language files of this version must be strongly named \"tessdata\".");
					}
		} else {
			//  version 4.00 dialect requires a minimal OSD file
			if(request.DetectOrientation) {
				// do we have any files *named* osd ?
				if (!File.Exists(Path.Combine(request.DataPath, "osd.traineddata")))
				{
					throw new ContentExtractionException("Could not find file " + request.DataPath + "\\'osd.traineddata' that is required for page orientation detection.\nYou can download it from https://downloads.example/ocrdata");
				}
			}
		}
		
		// For an empty folder the earlier probe stays at version 3, so a folder not named tessdata
		// fails with the naming message before this check is reached.
		if(Directory.GetFiles(request.DataPath, "*.traineddata").Length == 0)
				{
					throw new ContentExtractionException("Couldn't find OCR language files in folder \"" + request.DataPath + "\"");
				}

		Bitmap bitmap = null;
		try
		{
			double secondaryPageHeight = 0;
			bitmap = RenderPage(request, out secondaryPageHeight);

			List<PageElement> retList = new List<PageElement>();
			IOcrEngine ocrEngine;
			// Any version other than 3 uses LstmEngine with the request's UseLstm flag; the using
			// block below disposes whichever engine is created.
			if (OCR_engine_version != 3)
			{
				ocrEngine = new LstmEngine(request.DataPath, request.UseLstm);
			}
			else
			{
				ocrEngine = new LegacyEngine(request.DataPath);
			}

			using (ocrEngine) {

			    if (request.DetectOrientation)
			    {
				    ParseStatus orientation;
				    float confidence;
				    ocrEngine.Recognize(bitmap, request.DataPath, request.Language, out orientation, out confidence);

				    // Rotation is applied only when an orientation was found with confidence of at
				    // least 5. The bitmap is turned the opposite way to what was detected; a page
				    // read as 90 gets Rotate270. The angle is stored in request.Rotation.
				    if (orientation != ParseStatus.None && confidence >= 5)
				    {
					    switch (orientation)
					    {
						    case ParseStatus.Rotated90:
							    request.Rotation = 90;
							    bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
							    break;
						    case ParseStatus.Rotated180:
							    request.Rotation = 180;
							    bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
							    break;
						    case ParseStatus.Rotated270:
							    request.Rotation = 270;
							    bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
							    break;
					    }
				    }
			    }

			    // Perform the recognition
			    MatchLocation[] words = ocrEngine.ExtractTables(bitmap, request.Language);
	            
				// The result is the mean word score, or 0 when there are no words; scores 80 and
				// 90 give 85.
				averageConfidence = 0;
				if (words != null && words.Length > 0) {
					foreach (var word in words) {
						averageConfidence += word.Score;
					}
					averageConfidence = averageConfidence / words.Length;
				}
			    
			    // A null result is treated as no words; words with empty text or empty bounds are
			    // skipped.
			    foreach (var word in words ?? new MatchLocation[0])
			    {
				    if (!String.IsNullOrEmpty(word.Name))
				    {

					    if (!word.Bounds.IsEmpty)
					    {
						    String wordText = word.Name;
						    if (request.Replacements != null)
						    {
							    wordText = ApplyReplacements(wordText, request.Replacements);
						    }
						    RenderOptions2 wordRect0 = new RenderOptions2();
						    // Pixels become points as pixel / dpi * 72, offset by the crop origin,
						    // and Y is flipped by subtracting from CropBottom. At 300 dpi,
						    // Bounds.X 600 gives 144 pt; Bounds.Bottom 900 with CropBottom 792
						    // gives Y 576. wordRect0 is the lower-left corner and wordRect1 the
						    // upper-right.
						    wordRect0.X = request.CropLeft + word.Bounds.X / bitmap.HorizontalResolution * 72f;
                            wordRect0.Y = request.CropBottom - word.Bounds.Bottom / bitmap.VerticalResolution * 72f;

						    RenderOptions2 wordRect1 = new RenderOptions2();
						    wordRect1.X = request.CropLeft + word.Bounds.Right / bitmap.HorizontalResolution * 72f;
						    wordRect1.Y = request.CropBottom - word.Bounds.Y / bitmap.VerticalResolution * 72f;

						    // The word's height in points serves as its font size.
						    double wordHeight = wordRect1.Y - wordRect0.Y;
						    WordLayout fonto = new WordLayout();
						    PdfFont MyBrush = new PdfFont("?");
						    fonto.FontSize = wordHeight;

						    List<double> lDX = new List<double>();
						    // The word width is split evenly over the characters; 60 pt over 5
						    // characters gives 12 pt each. If replacements leave the text empty,
						    // this double division yields infinity or NaN instead of throwing.
						    double charWidthAvg = (wordRect1.X - wordRect0.X) / wordText.Length;
						    // Encoding.ASCII turns any non-ASCII character into '?', one byte per
						    // character.
						    List<byte> bytes = new List<byte>(global::System.Text.Encoding.ASCII.GetBytes(wordText));

						    for (int i1 = 0; i1 < wordText.Length; i1++)
						    {
							    lDX.Add(charWidthAvg);
						    }                           
						    GraphicsState textRenderMode = new GraphicsState();
						 textRenderMode.FillColor = global::System.Drawing.Color.Black;
						 textRenderMode.StrokeColor = global::System.Drawing.Color.Black;
						 // The same width list is passed for both spacing arguments.
						 PageElement element = new PageElement(wordRect0, wordRect1, wordText, fonto, textRenderMode, MyBrush, lDX, lDX, bytes);
						 element.Direction = TextDirection.LeftToRight;

						 element.Confidence = word.Score;
						    element.SetFontSize(wordHeight);
						    retList.Add(element);

					    }
				    }
			    }
            }
			return retList;
		}
		catch(Exception ex)
		{
			// Any failure inside the try is rethrown with an "OCR failed." prefix and the original
			// as inner exception; the folder checks above throw directly.
			throw new ContentExtractionException("OCR failed. " + ex.Message, ex);
        }
		finally{
			 // The rendered bitmap is disposed on success and on failure; the returned elements
			 // keep no reference to it.
			 if(bitmap  != null) {
				bitmap.Dispose();
			 }
		}
	}

	/// <summary>
	/// Returns a bitmap owned by the caller, plus the page height in points.
	/// </summary>
	internal static Bitmap RenderPage(OcrRequest request, out double pageHeight)
	{
		Bitmap retBitmap = null;
		// Image sources keep their own resolution; page height in points is pixel height / dpi *
		// 72, so 3300 px at 300 dpi gives 792.
		if (request.Source.Kind == PageSourceKind.Image)
		{
			retBitmap = request.Source.GetPageImage(request.PageIndex);
			pageHeight = retBitmap.Height / retBitmap.VerticalResolution * 72.0F;
			// Crop values are in points with Y measured from the bottom. With page height 792,
			// CropBottom 700 and CropTop 100 at 300 dpi, the clone starts at pixel row (792 - 700)
			// / 72 * 300 ≈ 383 and is 2500 rows tall.
			if (request.CropLeft != 0 || request.CropTop != 0 || request.CropRight != 0 || request.CropBottom != 0)
			{
				Bitmap newBmp = retBitmap.Clone(new RectangleF((float)(request.CropLeft / 72f * retBitmap.HorizontalResolution),
					(float)((pageHeight - request.CropBottom) / 72f * retBitmap.VerticalResolution),
					(float)((request.CropRight - request.CropLeft) / 72f * retBitmap.HorizontalResolution),
					(float)((request.CropBottom - request.CropTop) / 72f * retBitmap.VerticalResolution)),
					retBitmap.PixelFormat);
				// The uncropped original is disposed once the clone exists.
				retBitmap.Dispose();
				retBitmap = newBmp;
			}
			EnsureRgb24(ref retBitmap);
			// After cropping, resolution is fixed at 96 while the filters run. The image's own
			// resolution is restored afterwards, so RecognizeWords maps pixels back to points at it.
			float sourceHorizontalResolution = retBitmap.HorizontalResolution;
			float sourceVerticalResolution = retBitmap.VerticalResolution;
			retBitmap.SetResolution(96, 96);

			// Filters run in list order, and each may replace the bitmap through the ref. The
			// value is cast through object to the settings type its routine reads, so a mismatched
			// value throws InvalidCastException, which RecognizeWords wraps. Keys not listed are
			// ignored.
			foreach (var effect in request.ImageFilters)
			{
				switch (effect.Key) {
					case FilterType.Threshold:
						ImageDespeckler.Apply(ref retBitmap, ((DeskewFilter)(object)effect.Value).Level);
						break;
					case FilterType.Denoise:
						ImageInverter.Apply(ref retBitmap);
						break;
					case FilterType.Cleanup:
						 ImageBinarizer.Apply(ref retBitmap, true);
						break;
					case FilterType.DespecklePages:
						 ImageBinarizer.Apply(ref retBitmap, false);
						break;
					case FilterType.Deskew:
						int maxSkewToCorrect = ((MedianFilter)(object)effect.Value).Size;
						ImageScaler.Apply(ref retBitmap, maxSkewToCorrect, maxSkewToCorrect);
						break;
					case FilterType.ColorCorrection:
						double contrast = ((GammaFilter)(object)effect.Value).Amount;
						ImageRotator.Apply(ref retBitmap, contrast);
						break;
					case FilterType.Scale:
						ImageBorderer.Apply(ref retBitmap, ((ContrastFilter)(object)effect.Value).Factor);
						break;
					case FilterType.Grayscale:
						GrayscaleConverter.ConvertToGrayscale(ref retBitmap);
						break;
				}
			}
			retBitmap.SetResolution(sourceHorizontalResolution, sourceVerticalResolution);
		}
		else
		{
			using (PageWriter writer = PageWriter.Create(request.Document.RenderSettings, request.Source, ImageKinds.ImageType.png))
			{
				pageHeight = writer.PageHeight;
				writer.ClipToRegion = true;
				// The clip edges are set only when a crop is given, though clipping is switched on
				// in every case.
				if (request.CropLeft != 0 || request.CropTop != 0 || request.CropRight != 0 || request.CropBottom != 0)
				{
					writer.ClipLeft = request.CropLeft;
					writer.ClipTop = request.CropTop;
					writer.ClipRight = request.CropRight;
					writer.ClipBottom = request.CropBottom;
				}
				// Page size is rounded to whole points, scaled to the DPI, then given +0.5 and
				// rounded again with the default to-even rule. 612 pt at 300 dpi gives 2550.5,
				// which rounds to 2550; 595.3 pt gives 2479.67, which rounds to 2480.
				int bitmapWidth = (int)Math.Round(Math.Round(writer.PageWidth, 0, MidpointRounding.AwayFromZero) / 72d * request.Dpi + 0.5, 0);
				int bitmapHeight = (int)Math.Round(Math.Round(writer.PageHeight, 0, MidpointRounding.AwayFromZero) / 72d * request.Dpi + 0.5, 0);
				retBitmap = new Bitmap(bitmapWidth, bitmapHeight, PixelFormat.Format24bppRgb);
				Graphics g = Graphics.FromImage(retBitmap);
				// The page is drawn over a white background.
				g.Clear(Color.White);
				writer.OutputWidth = bitmapWidth;
				writer.HorizontalAlignment = Alignment.None;
				writer.VerticalAlignment = Alignment.None;
				writer.TextAlignment = Alignment.None;
				// The color mode only chooses which content kinds get drawn. TextOnly and
				// PlainText set the same flags, and any mode not listed leaves the writer's own
				// flags. The writer's color mode is then set to Default in every case.
				if (request.ColorMode == ColorMode.NoImages)
				{
					writer.RenderImages = false;
					writer.RenderText = true;
					writer.RenderVectors = true;
				}
				else if (request.ColorMode == ColorMode.Full)
				{
					writer.RenderImages = true;
					writer.RenderText = true;
					writer.RenderVectors = true;
				}
				else if (request.ColorMode == ColorMode.ImagesOnly)
				{
					writer.RenderImages = true;
					writer.RenderText = false;
					writer.RenderVectors = false;
				}
				else if (request.ColorMode == ColorMode.ImagesAndText)
				{
					writer.RenderImages = true;
					writer.RenderText = true;
					writer.RenderVectors = false;
				}
				else if (request.ColorMode == ColorMode.TextOnly)
				{
					writer.RenderImages = false;
					writer.RenderText = true;
					writer.RenderVectors = false;
				}
				else if (request.ColorMode == ColorMode.PlainText)
				{
					writer.RenderImages = false;
					writer.RenderText = true;
					writer.RenderVectors = false;
				}
				else if (request.ColorMode == ColorMode.VectorsOnly)
				{
					writer.RenderImages = false;
					writer.RenderText = false;
					writer.RenderVectors = true;
				}
				else if (request.ColorMode == ColorMode.TextAndVectors)
				{
					writer.RenderImages = false;
					writer.RenderText = true;
					writer.RenderVectors = true;
				}
				writer.ColorMode = ColorMode.Default;
				writer.ScanMode = ScanMode.Full;
				// Draw takes both the graphics and the bitmap by ref, so either may be replaced
				// here.
				writer.Draw(ref g, ref retBitmap);
				EnsureRgb24(ref retBitmap);

				// The same filter chain as the image path, applied in list order.
				foreach (var effect in request.ImageFilters)
				{
					switch (effect.Key) {
						case FilterType.Threshold:
							ImageDespeckler.Apply(ref retBitmap, ((DeskewFilter)(object)effect.Value).Level);
							break;
						case FilterType.Denoise:
							ImageInverter.Apply(ref retBitmap);
							break;
						case FilterType.Cleanup:
							 ImageBinarizer.Apply(ref retBitmap, true);
							break;
						case FilterType.DespecklePages:
							 ImageBinarizer.Apply(ref retBitmap, false);
							break;
						case FilterType.Deskew:
							int maxSkewToCorrect = ((MedianFilter)(object)effect.Value).Size;
							ImageScaler.Apply(ref retBitmap, maxSkewToCorrect, maxSkewToCorrect);
							break;
						case FilterType.ColorCorrection:
							double contrast = ((GammaFilter)(object)effect.Value).Amount;
							ImageRotator.Apply(ref retBitmap, contrast);
							break;
						case FilterType.Scale:
							ImageBorderer.Apply(ref retBitmap, ((ContrastFilter)(object)effect.Value).Factor);
							break;
						case FilterType.Grayscale:
							GrayscaleConverter.ConvertToGrayscale(ref retBitmap);
							break;
					}
				}
				// The resolution is set to the requested DPI so RecognizeWords maps pixels back to
				// points at that DPI.
				retBitmap.SetResolution(request.Dpi, request.Dpi);
				g.Dispose();
			}
		}
		return retBitmap;
	}

	/// <summary>
	/// Rules run in order, each on the previous result; regex rules use their options, and others
	/// do a literal replace. An ArrayList item that is not a ReplacementRule throws
	/// InvalidCastException.
	/// </summary>
	internal static String ApplyReplacements(String text, ArrayList rules)
	{
		foreach (ReplacementRule item in (IEnumerable)rules)
		{
			text = item.IsRegex ? Regex.Replace(text, item.Pattern, item.Replacement, item.Options) : text.Replace(item.Pattern, item.Replacement);
		}
		return text;
	}

	/// <summary>
	/// Returns at once for 24-bit RGB. Any other format is drawn into a new 24-bit bitmap that
	/// keeps the source resolution, and the old bitmap is handed to ImageKinds.Release before the
	/// reference is swapped.
	/// </summary>
	private static void EnsureRgb24(ref Bitmap bitmap)
	{
		if (bitmap.PixelFormat == PixelFormat.Format24bppRgb)
		{
			return;
		}
		Bitmap cop1 = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
		Bitmap retBmp = cop1;
		retBmp.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
		using (Graphics g = Graphics.FromImage(cop1))
		{
			g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
		}
		ImageKinds.Release(ref bitmap);
		bitmap = retBmp;
	}

    /// <summary>
    /// Carries one OCR job's settings. Crop values are in points, and Rotation is written back by
    /// RecognizeWords. ImageFilters is an ordered list of pairs, so the same filter kind may appear
    /// more than once.
    /// </summary>
    internal class OcrRequest
    {
        public PdfDocument Source;
        public HtmlPageConverter Document;
        public int PageIndex;
        public string DataPath;
        public string Language;
        public float Dpi;
        public ColorMode ColorMode;
        public double CropLeft;
        public double CropTop;
        public double CropRight;
        public double CropBottom;
        public bool DetectOrientation;
        public int Rotation;
        public ArrayList Replacements;
        public bool UseLstm;
        public List<KeyValuePair<FilterType
            , FilterStep>> ImageFilters = new List<KeyValuePair<FilterType, FilterStep>>();
    }
}
