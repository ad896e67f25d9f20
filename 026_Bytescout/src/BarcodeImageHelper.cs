using System.Drawing;
using Bytescout.BarCode;

/// <summary>
/// Image helpers used by the encoders and the web parts (forward to <see cref="ImageHelper"/> and <see cref="BarcodePlacement"/>).
/// </summary>
internal static class BarcodeImageHelper
{
	public static int GetFontScale(Font font)
	{
		return ImageHelper.GetFontUnitSize(font);
	}

	public static void SetCharacterTrimming(StringFormat format)
	{
		ImageHelper.SetCharacterTrimming(format);
	}

	public static void ComputeAlignmentOffset(Size size, int areaWidth, int areaHeight, out int left, out int top, BarcodeHorizontalAlignment horizontalAlignment, BarcodeVerticalAlignment verticalAlignment)
	{
		BarcodePlacement.ComputePosition(size, areaWidth, areaHeight, out left, out top, horizontalAlignment, verticalAlignment);
	}
}
