using System.Collections.Generic;

namespace Bytescout.PDF
{
	public partial class FreeTextAnnotation
	{
		/// <summary>
		/// Takes the font colour from the last fill colour operator of the default appearance
		/// string; black when there is none.
		/// </summary>
		private void ParseColor(List<IStreamedObject> items)
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				if (items[i] is SetFillRgb rgb)
				{
					fontColor = new ColorRGB((byte)(rgb.Red * 255), (byte)(rgb.Green * 255), (byte)(rgb.Blue * 255));
					return;
				}
				if (items[i] is SetFillGray gray)
				{
					fontColor = new ColorGray((byte)(gray.Gray * 255));
					return;
				}
				if (items[i] is SetFillCmyk cmyk)
				{
					fontColor = new ColorCMYK((byte)(cmyk.Cyan * 255), (byte)(cmyk.Magenta * 255), (byte)(cmyk.Yellow * 255), (byte)(cmyk.Black * 255));
					return;
				}
			}
			fontColor = new ColorRGB(0, 0, 0);
		}
	}
}
