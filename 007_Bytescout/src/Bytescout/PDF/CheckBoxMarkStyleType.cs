namespace Bytescout.PDF
{
	/// <summary>
	/// The check mark style
	/// </summary>
	public enum CheckBoxMarkStyleType
	{
		/// <summary>
		/// Rhombus
		/// </summary>
		Rhombus = 0x75,
		/// <summary>
		/// RectangleMark
		/// </summary>
		RectangleMark = 0x6E,
		/// <summary>
		/// Circle
		/// </summary>
		Circle = 0x6C,
		/// <summary>
		/// Snow
		/// </summary>
		Snow = 100,
		/// <summary>
		/// Flower
		/// </summary>
		Flower = 0x5F,
		/// <summary>
		/// Star
		/// </summary>
		Star = 0x48,
		/// <summary>
		/// Diamond
		/// </summary>
		Diamond = 70,
		/// <summary>
		/// Plus
		/// </summary>
		Plus = 0x3A,
		/// <summary>
		/// X
		/// </summary>
		X = 0x36,
		/// <summary>
		/// Cross
		/// </summary>
		Cross = 0x35,
		/// <summary>
		/// Nike
		/// </summary>
		Nike = 0x34,
		/// <summary>
		/// Vmark
		/// </summary>
		Vmark = 0x33,
		/// <summary>
		/// Pen
		/// </summary>
		Pen = 50,
		/// <summary>
		/// Finger
		/// </summary>
		Finger = 0x2b,
		/// <summary>
		/// Check
		/// </summary>
		Check = 0x38,
	}
}
