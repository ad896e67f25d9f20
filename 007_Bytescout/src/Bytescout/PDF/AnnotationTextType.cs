namespace Bytescout.PDF
{
	/// <summary>
	/// The type of the text annotation icon
	/// </summary>
	public enum AnnotationTextType
	{
		/// <summary>paragraph char</summary>
		Paragraph = 6,
		/// <summary>new paragraph char</summary>
		NewParagraph = 5,
		/// <summary>insert char</summary>
		Insert = 3,
		/// <summary>help image</summary>
		Help = 2,
		/// <summary>comment image</summary>
		Comment = 1,
		/// <summary>note image</summary>
		Note = 0,
		/// <summary>key image</summary>
		Key = 4
	}
}
