namespace ByteScout.TextRecognition
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Runtime.InteropServices;

	using Bytescout.PDFExtractor;
	using Bytescout.PDFRenderer;

	/// <summary>
	/// Represents the password request of a protected document.
	/// </summary>
	public delegate void PasswordEventHandler(object sender, out string password);

	/// <summary>
	/// The exception that is thrown by the text recognizer.
	/// </summary>
	public class TextRecognizerException : Exception
	{
		public TextRecognizerException()
		{
		}

		public TextRecognizerException(string message) : base(message)
		{
		}

		public TextRecognizerException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Rotation and flip applied to a recognition area (the values of <see cref="RotateFlipType"/>).
	/// </summary>
	public enum AreaRotation
	{
		NoRotation = RotateFlipType.RotateNoneFlipNone,
		RotateNoneFlipNone = RotateFlipType.RotateNoneFlipNone,
		Rotate180FlipXY = RotateFlipType.Rotate180FlipXY,
		Rotate90FlipNone = RotateFlipType.Rotate90FlipNone,
		Rotate270FlipXY = RotateFlipType.Rotate270FlipXY,
		Rotate180FlipNone = RotateFlipType.Rotate180FlipNone,
		RotateNoneFlipXY = RotateFlipType.RotateNoneFlipXY,
		Rotate270FlipNone = RotateFlipType.Rotate270FlipNone,
		Rotate90FlipXY = RotateFlipType.Rotate90FlipXY,
		RotateNoneFlipX = RotateFlipType.RotateNoneFlipX,
		Rotate180FlipY = RotateFlipType.Rotate180FlipY,
		Rotate90FlipX = RotateFlipType.Rotate90FlipX,
		Rotate270FlipY = RotateFlipType.Rotate270FlipY,
		Rotate180FlipX = RotateFlipType.Rotate180FlipX,
		RotateNoneFlipY = RotateFlipType.RotateNoneFlipY,
		Rotate270FlipX = RotateFlipType.Rotate270FlipX,
		Rotate90FlipY = RotateFlipType.Rotate90FlipY
	}

	/// <summary>
	/// The kind of content expected in a recognition area.
	/// </summary>
	public enum OCRProposedContentType
	{
		Auto,
		SingleBlock,
		SingleLine,
		SingleWord,
		SingleCharacter
	}

	/// <summary>
	/// The list of corrections applied to the recognized text.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class CorrectionList : OCRCorrectionList
	{
		[ComVisible(false)]
		public new IEnumerator<OCRCorrection> GetEnumerator()
		{
			return GetGenericList().GetEnumerator();
		}
	}

	/// <summary>
	/// Options of PDF page rendering before recognition.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PDFRenderingOptions
	{
		public GraphicsTransformationQuality TextSmoothingMode { get; set; } = GraphicsTransformationQuality.HighQuality;

		public GraphicsTransformationQuality ImageInterpolationMode { get; set; } = GraphicsTransformationQuality.HighQuality;

		public GraphicsTransformationQuality VectorSmoothingMode { get; set; } = GraphicsTransformationQuality.HighQuality;

		public bool RenderTextObjects { get; set; } = true;

		public bool RenderImageObjects { get; set; } = true;

		public bool RenderVectorObjects { get; set; } = true;
	}

	public partial class TextRecognizer
	{
		/// <summary>
		/// Gets the number of pages in the loaded document.
		/// </summary>
		public int PageCount => GetPageCount();

		/// <summary>
		/// Language codes of the OCR language data files.
		/// </summary>
		public static class LanguageCode
		{
			public const string ENGLISH = "eng";
		}
	}
}
