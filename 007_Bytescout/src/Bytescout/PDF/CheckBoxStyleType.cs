namespace Bytescout.PDF
{
	/// <summary>
	/// The button's border style
	/// </summary>
	public enum CheckBoxStyleType
	{
		/// <summary>
		/// Circle
		/// </summary>
		CircleBox = 1,
		/// <summary>
		/// Rectangle
		/// </summary>
		RectangleBox = 0
	}
}
