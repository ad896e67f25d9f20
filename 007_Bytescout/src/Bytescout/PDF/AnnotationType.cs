namespace Bytescout.PDF
{
	/// <summary>
	/// The annotation type (written by each annotation's Type property).
	/// </summary>
	public enum AnnotationType
	{
		Text = 0,
		Link = 1,
		FreeText = 2,
		Line = 3,
		Square = 4,
		Circle = 5,
		Polygon = 6,
		PolyLine = 7,
		Highlight = 8,
		Underline = 9,
		Squiggly = 10,
		StrikeOut = 11,
		Stamp = 12,
		Caret = 13,
		Ink = 14,
		Popup = 15,
		FileAttachment = 16,
		Sound = 17,
		Movie = 18,
		Widget = 19,
		Screen = 20,
		PrinterMark = 21,
		TrapNet = 22,
		Watermark = 23,
		U3D = 24,
		EditBox = 25,
		CheckBox = 26,
		RadioButton = 27,
		PushButton = 28,
		ComboBox = 29,
		ListBox = 30,
		Signature = 31,
	}
}
