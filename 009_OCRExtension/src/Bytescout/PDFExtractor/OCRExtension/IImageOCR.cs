namespace Bytescout.PDFExtractor.OCRExtension
{
	using System;
	using System.Drawing;

	/// <summary>
	/// An OCR engine adapter: recognizes the words of an image and detects its orientation.
	/// </summary>
	public interface IImageOCR : IDisposable
	{
		string WhiteList { get; set; }

		string BlackList { get; set; }

		bool DisableAutoSegmentation { get; set; }

		void DetectOrientation(Image image, string langDataFolder, string language, out Orientation orientation, out float confidence);

		OCRData[] RecognizeText(Image image, string language);
	}

	/// <summary>
	/// Page orientation found by the engine (its values are the engine's own: up, turned right,
	/// upside down, turned left).
	/// </summary>
	public enum Orientation
	{
		None = 0,
		PageUp = 0,
		West = 1,
		South = 2,
		East = 3
	}
}
