namespace ByteScout.TextRecognition
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	using Bytescout.PDFExtractor.OCRExtension;

	/// <summary>
	/// Page orientation found by the OCR engine (the engine's own values: up, turned right, upside down, turned left).
	/// </summary>
	internal enum PageRotation
	{
		Up = Orientation.PageUp,
		Left = Orientation.West,
		Down = Orientation.South,
		Right = Orientation.East
	}

	/// <summary>
	/// OCR engine over the OCR adapter <see cref="ImageOCR_T4"/>.
	/// </summary>
	internal abstract class TesseractEngine : IDisposable
	{
		protected readonly ImageOCR_T4 ocr;

		protected TesseractEngine(string languageDataFolder, bool maximizeCPUUtilization)
		{
			ocr = new ImageOCR_T4(languageDataFolder, maximizeCPUUtilization);
		}

		public string WhiteList
		{
			get => ocr.WhiteList;
			set => ocr.WhiteList = value;
		}

		public string BlackList
		{
			get => ocr.BlackList;
			set => ocr.BlackList = value;
		}

		public void DetectOrientation(Image image, string languageDataFolder, string language, out PageRotation rotation, out float confidence)
		{
			ocr.DetectOrientation(image, languageDataFolder, language, out Orientation orientation, out confidence);
			rotation = (PageRotation)orientation;
		}

		protected OCRData[] Process(Image image, string language, Tesseract4.PageSegMode pageSegMode, Tesseract4.PageIteratorLevel level)
		{
			return ocr.RecognizeText(image, language, pageSegMode, level);
		}

		public void Dispose()
		{
			ocr.Dispose();
		}
	}

	/// <summary>
	/// The OCR engine for version 4 language data.
	/// </summary>
	internal class Tesseract4Engine : TesseractEngine
	{
		public Tesseract4Engine(string languageDataFolder, bool maximizeCPUUtilization) : base(languageDataFolder, maximizeCPUUtilization)
		{
		}

		public OCRData[] ProcessBitmap(Bitmap bitmap, string language, Tesseract4.PageSegMode pageSegMode, Tesseract4.PageIteratorLevel level)
		{
			return Process(bitmap, language, pageSegMode, level);
		}
	}

	/// <summary>
	/// The OCR engine for version 3 language data, run by the same adapter.
	/// </summary>
	internal class Tesseract3Engine : TesseractEngine
	{
		public Tesseract3Engine(string languageDataFolder) : base(languageDataFolder, false)
		{
		}

		public OCRData[] ProcessBitmap(Bitmap bitmap, string language, Tesseract.PageSegMode pageSegMode, Tesseract.PageIteratorLevel level)
		{
			return Process(bitmap, language, (Tesseract4.PageSegMode)pageSegMode, (Tesseract4.PageIteratorLevel)level);
		}
	}
}
