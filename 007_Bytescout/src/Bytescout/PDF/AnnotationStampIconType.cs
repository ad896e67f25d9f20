namespace Bytescout.PDF
{
	/// <summary>
	/// The Stamp annotation icon type
	/// </summary>
	public enum AnnotationStampIconType
	{
		/// <summary>
		/// TopSecret
		/// </summary>
		TopSecret = 13,
		/// <summary>
		/// Sold
		/// </summary>
		Sold = 12,
		/// <summary>
		/// NotForPublicRelease
		/// </summary>
		NotForPublicRelease = 11,
		/// <summary>
		/// NotApproved
		/// </summary>
		NotApproved = 10,
		/// <summary>
		/// ForPublicRelease
		/// </summary>
		ForPublicRelease = 9,
		/// <summary>
		/// ForComment
		/// </summary>
		ForComment = 8,
		/// <summary>
		/// Expired
		/// </summary>
		Expired = 6,
		/// <summary>
		/// Experimental
		/// </summary>
		Experimental = 5,
		/// <summary>
		/// Draft
		/// </summary>
		Draft = 4,
		/// <summary>
		/// [Departmental]
		/// </summary>
		Departmental = 3,
		/// <summary>
		/// Confidential
		/// </summary>
		Confidential = 2,
		/// <summary>
		/// AsIs
		/// </summary>
		AsIs = 1,
		/// <summary>
		/// Approved
		/// </summary>
		Approved = 0,
		/// <summary>
		/// Final
		/// </summary>
		Final = 7
	}
}
