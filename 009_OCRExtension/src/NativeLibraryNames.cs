/// <summary>
/// Holds the base names of the Leptonica and Tesseract native libraries as constants.
/// </summary>
internal static class NativeLibraryNames
{
	public const string LeptonicaLibrary = "liblept174";
	public const string TesseractLibrary = "libtesseract305";
}
