namespace Bytescout.PDFExtractor.OCRExtension
{
	using System.Drawing;

	/// <summary>
	/// Carries one OCR result: its text, confidence, bounding rectangle and color. Bounds and Color
	/// stay Empty until set, and RecognizeText fills every field except Color.
	/// </summary>
	public class OCRData
	{
		private string text;
		private float confidence;
		private Rectangle bounds = Rectangle.Empty;
		private Color color = Color.Empty;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public float Confidence
		{
			get { return confidence; }
			set { confidence = value; }
		}

		public Rectangle Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		public override string ToString()
		{
			// Prints the bounds as X, Y, Width and Height, then the color, the confidence and the
			// quoted text.
			return string.Format("bounds: {0}, {1}, {2}, {3}; color: {4}; confidence: {5}; text: \"{6}\"", Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height, Color, Confidence, Text);
		}
	}
}
