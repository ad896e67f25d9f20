namespace Bytescout.Spreadsheet.MSODrawing
{
	/// <summary>
	/// Image color type.
	/// </summary>
	public enum PictureColorType : byte
	{
		/// <summary>
		/// Values start at 1, so 0 matches no member.
		/// </summary>
		Automatic = 1,
		BlackAndWhite = 2,
		Grayscale = 3,
		Mixed = 4,
		Watermark = 5
	}
}
