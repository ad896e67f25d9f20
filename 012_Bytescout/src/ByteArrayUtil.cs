/// <summary>
/// Helpers of the A1 reference parser.
/// </summary>
internal static class ByteArrayUtil
{
	/// <summary>States of the A1 range reference parser (CellRangeAddress).</summary>
	internal enum ReferenceParseState
	{
		Start,
		BeforeAbsoluteColumn,
		InColumnName,
		BeforeAbsoluteRow,
		BeforeColumnNumber,
		InRowNumber
	}
}
