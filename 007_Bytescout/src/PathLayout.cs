/*
 * Builds a new array from alternating x, y numbers. Each x is shifted by the crop box's left edge
 * and each y is measured down from its bottom. When hideToolbar is false, the old crop box's
 * offsets are also removed.
 */
using System.Drawing;

internal static class PathLayout
{
	internal static PdfArray LayoutPoints(PdfArray array, RectangleF oldCropBox, RectangleF cropbox, bool hideToolbar)
	{
		PdfArray result = new PdfArray();

		for (int x = 0; x < array.Count; x++)
		{
			PdfNumber temp = array[x] as PdfNumber;
			// Even indexes are x values and odd ones are y.
			bool first = (x % 2 == 0);
			// Entries that are not numbers become 0, so the output keeps the input's count and x,
			// y pairing.
			if (temp != null)
			{
				double val = temp.GetValue();
				if (first)
				{
					if (hideToolbar)
						result.Add(new PdfNumber(val + cropbox.Left));
					else
						result.Add(new PdfNumber(-oldCropBox.Left + val + cropbox.Left));
				}
				else
				{
					if (hideToolbar)
						result.Add(new PdfNumber(cropbox.Bottom - val));
					else
						result.Add(new PdfNumber(cropbox.Bottom - (oldCropBox.Bottom - val)));
				}
			}
			else
				result.Add(new PdfNumber(0d));
		}

		return result;
	}
}
