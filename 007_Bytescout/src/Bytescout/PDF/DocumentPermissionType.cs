using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// PDF Document pemissions
	/// </summary>
	[Flags]
	[Serializable]
	public enum DocumentPermissionType
	{
		/// <summary>Enable(All permission)</summary>
		EnableAll = (1 << 8) - 1,
		/// <summary>Print high resolution</summary>
		PrintHiResolution = 1 << 7,
		/// <summary>Assemble document</summary>
		AssembleDocument = 1 << 6,
		/// <summary>Extract text and images</summary>
		ExtractTextAndImages = 1 << 5,
		/// <summary>Fill AcroForm</summary>
		FillAcroForm = 1 << 4,
		/// <summary>Modify annotation</summary>
		ModifyAnnotation = 1 << 3,
		/// <summary>Copy information</summary>
		CopyInformation = 1 << 2,
		/// <summary>Modify content</summary>
		ModifyContent = 1 << 1,
		/// <summary>Print</summary>
		Print = 1 << 0,
		/// <summary>Disable(All permissions)</summary>
		DisableAll = 0
	}
}
