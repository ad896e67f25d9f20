namespace Bytescout.PDF
{
	/// <summary>
	/// The paper format of a new page; PaperSizes gives its size in points.
	/// </summary>
	public enum PaperFormat
	{
		A4 = 0,
		A3 = 1,
		A5 = 2,
		B4 = 3,
		B5 = 4,
		Letter = 5,
		Legal = 6,
	}

	internal static class PaperSizes
	{
		internal static System.Drawing.RectangleF GetRect(PaperFormat format, PaperOrientation orientation)
		{
			float width, height;
			switch (format)
			{
				case PaperFormat.A3: width = 842; height = 1191; break;
				case PaperFormat.A5: width = 420; height = 595; break;
				case PaperFormat.B4: width = 709; height = 1001; break;
				case PaperFormat.B5: width = 499; height = 709; break;
				case PaperFormat.Letter: width = 612; height = 792; break;
				case PaperFormat.Legal: width = 612; height = 1008; break;
				default: width = 595; height = 842; break;
			}
			if (orientation == PaperOrientation.Landscape)
				return new System.Drawing.RectangleF(0, 0, height, width);
			return new System.Drawing.RectangleF(0, 0, width, height);
		}
	}
}
