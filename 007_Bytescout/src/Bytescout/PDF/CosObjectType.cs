using System;

namespace Bytescout.PDF
{
	/// <summary>
	/// The type of the COS Object
	/// </summary>
	public enum CosObjectType
	{
		/// <summary>
		/// Every value is a single bit, so the values never overlap.
		/// </summary>
		PDFDataStreamType = 512,
		ArrayType = 256,
		DictionaryType = 128,
		NameType = 32,
		BooleanType = 16,
		RealType = 8,
		IntegerType = 4,
		NullType = 2,
		StringType = 64
	}
}
