/// <summary>
/// Keywords written for PDF boolean values.
/// </summary>
internal static class PDFConst
{
	internal const string true8 = "true";

	internal const string false8 = "false";
}
