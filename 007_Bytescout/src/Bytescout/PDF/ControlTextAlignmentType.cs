namespace Bytescout.PDF
{
	/// <summary>
	/// The label's text alignment in the control
	/// </summary>
	public enum ControlTextAlignmentType
	{
		/// <summary>
		/// Nine positions numbered row by row from the top: Top is 1 and Center is 4.
		/// </summary>
		RightBottom = 8,
		Bottom = 7,
		LeftBottom = 6,
		Right = 5,
		Center = 4,
		Left = 3,
		RightTop = 2,
		Top = 1,
		LeftTop = 0
	}
}
