namespace Bytescout.PDF
{
	/// <summary>
	/// The icon of a text annotation.
	/// </summary>
	public enum TextAnnotationIcon
	{
		Comment = 0,
		Key = 1,
		Note = 2,
		Help = 3,
		NewParagraph = 4,
		Paragraph = 5,
		Insert = 6,
		Cross = 7,
		Circle = 8,
		Check = 9,
		RightArrow = 10,
		RightPointer = 11,
		Star = 12,
		UpArrow = 13,
		UpLeftArrow = 14,
	}
}
