using System.Drawing;

namespace Bytescout.BarCode.Internal
{
	/// <summary>
	/// Placement helper of the controls.
	/// </summary>
	internal static class Utils
	{
		public static void CalculateDrawPosition(Size size, int areaWidth, int areaHeight, out int left, out int top, BarcodeHorizontalAlignment horizontalAlignment, BarcodeVerticalAlignment verticalAlignment)
		{
			BarcodePlacement.ComputePosition(size, areaWidth, areaHeight, out left, out top, horizontalAlignment, verticalAlignment);
		}
	}
}
