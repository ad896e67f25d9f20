namespace Bytescout.PDF
{
	/// <summary>
	/// The type of the PDF document information property
	/// </summary>
	public enum DocumentInfoPropertyType
	{
		/// <summary>Modification date</summary>
		ModificationDate = 7,
		/// <summary>Key words</summary>
		KeyWords = 6,
		/// <summary>Title</summary>
		Title = 4,
		/// <summary>Producer</summary>
		Producer = 3,
		/// <summary>Creation date</summary>
		CreationDate = 2,
		/// <summary>Author</summary>
		Author = 1,
		/// <summary>Creator</summary>
		Creator = 0,
		/// <summary>Subject</summary>
		Subject = 5
	}
}
