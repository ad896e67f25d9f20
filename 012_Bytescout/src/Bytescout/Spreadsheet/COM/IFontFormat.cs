using System.Drawing;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.COM
{
	public interface IFontFormat
	{
		/// <summary>
		/// Gets or sets font that will be used to display cell text with.
		/// </summary>
		Font Font { get; set; }

		/// <summary>
		/// Sets the font of the cell with specified parameters.
		/// </summary>
		/// <param name="FontName">The name of the font to use.</param>
		/// <param name="IsBold">True if the font is bold, false otherwise.</param>
		/// <param name="IsItalic">True if the font is italic, false otherwise.</param>
		/// <param name="IsUnderline">True if the font is underlined, false otherwise.</param>
		/// <param name="Size">Size of the font in points.</param>
		/// <param name="R">Red color component of the font color. Value should be between 0 and 255.</param>
		/// <param name="G">Green color component of the font color. Value should be between 0 and 255.</param>
		/// <param name="B">Blue color component of the font color. Value should be between 0 and 255.</param>
		void SetFontProperties(string FontName, bool IsBold, bool IsItalic, bool IsUnderline, float Size, int R, int G, int B);

		/// <summary>
		/// Gets or sets the font color used to display cell's text.
		/// </summary>
		Color FontColor { get; set; }

		/// <summary>
		/// Sets font's colors through color components (Red, Green and Blue).
		/// </summary>
		/// <param name="r">Red component. Value should be between 0 and 255.</param>
		/// <param name="g">Green component. Value should be between 0 and 255.</param>
		/// <param name="b">Blue component. Value should be between 0 and 255.</param>
		void SetFontColorRGB(int r, int g, int b);

		/// <summary>
		/// Gets or sets the font color index.
		/// </summary>
		ushort FontColorIndex { get; set; }

		/// <summary>
		/// Gets or sets type of cell font escapement.
		/// </summary>
		FontEscapementType FontEscapement { get; set; }

		/// <summary>
		/// Gets or sets cell font underline style.
		/// </summary>
		FontUnderlineStyle FontUnderline { get; set; }
	}
}
