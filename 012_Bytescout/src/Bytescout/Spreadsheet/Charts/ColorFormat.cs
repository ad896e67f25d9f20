using System;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of ColorFormat.
	/// </summary>
	public class ColorFormat
	{
		private Color color;


        /// <summary>
        /// Initializes a new instance of the <see cref="ColorFormat"/> class.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="colorIndex">Index of the color.</param>
		internal ColorFormat(Color color, int colorIndex)
		{
			this.color = color;
			this.colorIndex = colorIndex;
		}
		
		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		/// <value>The color.</value>
		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
				colorIndex = XLSPallette.Index(value);
			}
		}

        /// <summary>
        /// Gets or sets the RGB.
        /// </summary>
        /// <value>The RGB.</value>
		public int RGB
		{
			get
			{
				return color.ToArgb();
			}
			set
			{
				color = Color.FromArgb(value);
			}
		}
		
		
		/// <summary>
		/// Gets or sets the color of the scheme.
		/// </summary>
		/// <value>The color of the scheme.</value>
		public int SchemeColor
		{
			get
			{
				return colorIndex;
			}
			set
			{
				if (value == -4105)
				{
					colorIndex = value;
					this.color = SystemColors.WindowText;
					return;
				}
				if (value > 58)
					throw new SpreadsheetChartException(String.Format(ErrorMessages.cm_NegativeOutOfRange, value.ToString(),"0..58"));
				colorIndex = value;
				this.color = XLSPallette.ColorFromShortIndex((short)value);
			}
		}
		
		private int colorIndex;
		
	}
}
