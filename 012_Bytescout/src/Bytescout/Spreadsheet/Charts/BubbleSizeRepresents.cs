namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Whether a bubble's size value scales its area or its width.
	/// </summary>
	public enum BubbleSizeRepresents
	{
		Area = 0,
		Width = 1,
	}
}
