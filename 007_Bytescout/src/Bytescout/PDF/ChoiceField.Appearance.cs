using System.Collections.Generic;

namespace Bytescout.PDF
{
	public abstract partial class ChoiceField
	{
		internal const string c_FieldTypeKey = "FT";

		internal const string c_szFT = "FT";

		internal const string c_ChoiceTypeName = "Ch";

		internal const string c_Opt = "Opt";

		internal const string c_Kids = "Kids";

		internal const string c_DA = "DA";

		internal const string c_DV = "DV";

		internal const string c_V = "V";

		internal const string c_szQ = "Q";

		internal const string c_szOP = "I";

		/// <summary>
		/// Rebuilds the appearance of the field (list or combo box).
		/// </summary>
		private void BuildAppearance()
		{
			RefreshAppearance();
		}

		/// <summary>
		/// Takes the text colour from the last fill colour operator of the default appearance string.
		/// </summary>
		private void ParseDAOperators(List<IStreamedObject> items)
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				if (items[i] is SetFillRgb rgb)
				{
					m_fontColor = new ColorRGB((byte)(rgb.Red * 255), (byte)(rgb.Green * 255), (byte)(rgb.Blue * 255));
					return;
				}
				if (items[i] is SetFillGray gray)
				{
					m_fontColor = new ColorGray((byte)(gray.Gray * 255));
					return;
				}
				if (items[i] is SetFillCmyk cmyk)
				{
					m_fontColor = new ColorCMYK((byte)(cmyk.Cyan * 255), (byte)(cmyk.Magenta * 255), (byte)(cmyk.Yellow * 255), (byte)(cmyk.Black * 255));
					return;
				}
			}
			m_fontColor = new ColorRGB(0, 0, 0);
		}
	}
}
