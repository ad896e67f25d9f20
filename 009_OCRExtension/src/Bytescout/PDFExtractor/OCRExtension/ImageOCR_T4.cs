/*
 * Runs Tesseract OCR on System.Drawing images. The constructor extracts the Leptonica and
 * Tesseract native libraries from embedded resources into a temp folder once per process and
 * points the native loader there. After that, RecognizeText and DetectOrientation each build a
 * fresh engine, convert the image to a Pix, process it and read the results through a result
 * iterator. The whitelist, blacklist and segmentation settings belong to the instance and apply
 * only to RecognizeText.
 */
namespace Bytescout.PDFExtractor.OCRExtension
{
	using Tesseract4;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Threading;

	public class ImageOCR_T4
		: IImageOCR
	{
		/// <summary>
		/// Resource and output file names, extracted in this order, so Leptonica comes before
		/// Tesseract.
		/// </summary>
		private readonly string[] enginesData = new string[] { "LibLeptonica", "LibTesseract" };
		private readonly string langDataFolder;
		private readonly static object lockObj = new object();
		/// <summary>
		/// Counts constructor calls across the process; only the call that moves it to 1 extracts
		/// the libraries, and later instances reuse the files already written.
		/// </summary>
		private static int initialized;
		private string whiteList;
		private string blackList;
		/// <summary>
		/// When true, RecognizeText(image, language) uses sparse text segmentation instead of
		/// automatic page segmentation.
		/// </summary>
		private bool disableAutoSegmentation;

		public string WhiteList
		{
			get { return whiteList; }
			set { whiteList = value; }
		}

		public string BlackList
		{
			get { return blackList; }
			set { blackList = value; }
		}

		public bool DisableAutoSegmentation
		{
			get { return disableAutoSegmentation; }
			set { disableAutoSegmentation = value; }
		}

		public ImageOCR_T4(string langDataFolder, bool maximizeCPUUtilization)
		{
			this.langDataFolder = langDataFolder;
			// Pointer size selects the resource set; for example, a 64-bit process uses "x64".
			string platform = IntPtr.Size == 4 ? "x86" : "x64";

			// 1. Load sse2, target libs
			bool sseAvailable = false;
			try
			{
				// The presence of msvcp110.dll in the system folder decides whether the optimized
				// path is taken; any exception here leaves it false.
				sseAvailable = File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msvcp110.dll"));
			}
			catch
			{ }

			if (sseAvailable && maximizeCPUUtilization)
			{
				Logger.WriteLog("SSE2 detected, loading optimization libs");

				string oldFolder = Path.Combine(Path.GetTempPath(), "Bytescout.PDFExtractor-Tempdata");
				string folder = Path.Combine(oldFolder, platform);
				lock (lockObj)
				{
					// We need just once extract process
					if (Interlocked.Increment(ref initialized) == 1)
					{
						foreach (string engine in enginesData)
						{
							// On this path the Tesseract resource comes from the "-tess3" set, for
							// example "x64-tess3.LibTesseract", while Leptonica still comes from
							// "x64.LibLeptonica".
							LoadPlugin(folder, platform + (engine == "LibTesseract" ? "-tess3" : ""), engine);
						}
					}
				}

				// Set on every construction, to the parent of the platform folder the files were
				// written to.
				InteropDotNet.LibraryLoader.Instance.CustomSearchPath = oldFolder;
			}
			else
			{
				Logger.WriteLog(sseAvailable ? "Target loading LIB" : "SSE2 isn't supported, revert to the classic libs");
				string oldFolder = Path.Combine(Path.GetTempPath(), "Bytescout.PDFExtractor-Tempdata");
				string folder = Path.Combine(oldFolder, platform);

				lock (lockObj)
				{
					// We need just once extract process
					if (Interlocked.Increment(ref initialized) == 1)
					{
						foreach (string engine in enginesData)
						{
							LoadPlugin(folder, platform, engine);
						}
					}
				}

				InteropDotNet.LibraryLoader.Instance.CustomSearchPath = oldFolder;
			}
		}

		/// <summary>
		/// Copies the embedded resource named
		/// "&lt;assembly&gt;.&lt;platform&gt;.&lt;engineKind&gt;" to a file named engineKind in
		/// folder, creating the folder first if needed; any failure while writing the file is
		/// ignored.
		/// </summary>
		private static void LoadPlugin(string folder, string platform, string engineKind)
		{
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			string file = Path.Combine(folder, engineKind);

			string resource = Assembly.GetExecutingAssembly().GetName().Name + "." + platform + "." + engineKind;

			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
			{
				byte[] data = new byte[(int)stream.Length];
				stream.Read(data, 0, data.Length);

				try
				{
					using (FileStream outputStream = new FileStream(file, FileMode.Create))
					{
						outputStream.Write(data, 0, data.Length);
						outputStream.Flush();
					}
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Empty because each engine and Pix is created and disposed inside the call that uses it.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Uses the langDataFolder argument, not the one given to the constructor; confidence stays
		/// 100 unless a fallback below sets it to 20.
		/// </summary>
		public void DetectOrientation(Image image, string langDataFolder, string language, out Orientation orientation, out float confidence)
		{
			using (TesseractEngine engine = new TesseractEngine(langDataFolder, language, EngineMode.Default))
			{
				using (Pix currentPix = CreateCompatiblePix(image))
				{
					try
					{
						using (Page page = engine.Process(currentPix, PageSegMode.SparseTextOsd))
						{
							PageAnalyzeStatistics stat = page.AnalyzeLayout().GetSafeProperties();
							orientation = (Orientation)stat.Orientation;

							confidence = 100.0f;
							// Only a PageLeft result is double-checked, by sampling word boxes.
							if (stat.Orientation == Tesseract4.Orientation.PageLeft)
							{
								using (ResultIterator iter = page.GetIterator())
								{
									int total = 0, wide = 0;
									// Counts only words with at least three non-space characters
									// whose box is not the whole image; the loop ends after 21
									// counted words or at the last word.
									do
									{
										string text = iter.GetText(PageIteratorLevel.Word);
										if (text != null && text.Trim().Length >= 3)
										{
											Rect rect;
											if (!iter.TryGetBoundingBox(PageIteratorLevel.Word, out rect) || rect.X1 != 0 || rect.Y1 != 0 || rect.X2 != image.Width || rect.Y2 != image.Height)
											{
												total++;
												if (rect.Y2 > rect.X2) wide++;
											}
										}
									}
									while (total <= 20 && iter.Next(PageIteratorLevel.Word));

									// Integer percentage: for example, 1 wide word out of 21 gives
									// 1*100/21 = 4, which is below 10, so PageLeft is replaced by
									// PageUp with confidence 20. With no counted words, PageLeft
									// stands.
									if (total > 0 && wide * 100 / total < 10)
									{
										//LibTesseract don't carry about skewed images and say the text is left oriented when in fact it's a skewed (typically up) oriented text. It also don't report their skew angle.
										//This is just a temporary workaround to prevent the library to say something wrong in some situation, if there is enought readable text in an image and all the text lines aren't horizontal the orientation is say Up
										orientation = Orientation.PageUp;
										confidence = 20;
									}
								}
							}
						}
					}
					catch (TesseractException)
					{
						// Any TesseractException during processing yields PageUp with confidence
						// 20 instead of propagating.
						orientation = Orientation.PageUp;
						confidence = 20;
					}
				}
			}
		}

		public OCRData[] RecognizeText(Image image, string language)
		{
			// Word-level recognition, with the segmentation mode taken from
			// DisableAutoSegmentation.
			PageSegMode segType = DisableAutoSegmentation ? PageSegMode.SparseText : PageSegMode.Auto;
			return RecognizeText(image, language, segType, PageIteratorLevel.Word);
		}

		public OCRData[] RecognizeText(Image image, string language, PageSegMode segmentationMode, PageIteratorLevel iterationLevel)
		{
			List<OCRData> ocrDataList = new List<OCRData>();

			// A new engine is built per call, so a change to WhiteList or BlackList takes effect
			// on the next call.
			using (TesseractEngine engine = new TesseractEngine(langDataFolder, language, EngineMode.Default))
			{
				if (!string.IsNullOrEmpty(WhiteList))
				{
					bool setWhitelistResult = engine.SetVariable("tessedit_char_whitelist", WhiteList);
				}

				if (!string.IsNullOrEmpty(BlackList))
				{
					engine.SetVariable("tessedit_char_blacklist", BlackList);
				}

				using (var pix = CreateCompatiblePix(image))
				{
					using (var page = engine.Process(pix, segmentationMode))
					{
						using (ResultIterator iter = page.GetIterator())
						{
							do
							{
								string resultText = iter.GetText(iterationLevel);
								// Results that are empty or whitespace-only are dropped.
								if (resultText != null && resultText.Trim().Length > 0)
								{
									OCRData ocrData = new OCRData();
									ocrData.Confidence = iter.GetConfidence(iterationLevel);
									ocrData.Text = resultText;

									Rect rect;
									if (iter.TryGetBoundingBox(iterationLevel, out rect))
									{
										ocrData.Bounds = new Rectangle(rect.X1, rect.Y1, rect.X2, rect.Y2);
									}

									// A result whose box spans the full image, from 0,0 to
									// Width,Height, is dropped.
									if (rect.X1 != 0 || rect.Y1 != 0 || rect.X2 != image.Width || rect.Y2 != image.Height)
									{
										ocrDataList.Add(ocrData);
									}
								}

							} while (iter.Next(iterationLevel));
						}
					}

					// Returns an empty array when nothing passes the filters.
					return ocrDataList.ToArray();
				}
			}
		}

		/// <summary>
		/// Tries the direct Bitmap conversion; any exception, including the invalid cast for an
		/// image that is not a Bitmap, falls back to a PNG round trip. The caller disposes the
		/// returned Pix.
		/// </summary>
		static Pix CreateCompatiblePix(Image image)
		{
			try
			{
				return PixConverter.ToPix((Bitmap)image);
			}
			catch
			{
				return CreateCompatiblePix_Long(image);
			}
		}

		private static Pix CreateCompatiblePix_Long(Image image)
		{
			// Saves the image to a uniquely named PNG in the temp folder, loads it as a Pix and
			// then deletes the file.
			string fileName = Path.GetTempPath() + Guid.NewGuid().ToString() + ".png";

			image.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);

			Pix result = Pix.LoadFromFile(fileName);

			File.Delete(fileName);

			return result;
		}
	}
}
