namespace Bytescout.PDF
{
	/// <summary>
	/// The icon of a rubber stamp annotation.
	/// </summary>
	public enum RubberStampAnnotationIcon
	{
		Approved = 0,
		Experimental = 1,
		NotApproved = 2,
		AsIs = 3,
		Expired = 4,
		NotForPublicRelease = 5,
		Confidential = 6,
		Final = 7,
		Sold = 8,
		Departmental = 9,
		ForComment = 10,
		TopSecret = 11,
		Draft = 12,
		ForPublicRelease = 13,
	}
}
