using System;
using System.Drawing;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of Outline.
	/// </summary>
	public class Outline
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="Outline"/> class.
		/// </summary>
		/// <param name="lineWidth">Width of the line.</param>
		/// <param name="lineColor">Color of the line.</param>
		internal Outline(Double lineWidth, Color lineColor)
		{
			width = lineWidth;
			color = lineColor;
		}
		
		#region public methods & properties

        double width = 1.0;

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public Double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

        Color color = Color.Black;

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
			}
		}
		
		private ChartLineStyle lineStyle = ChartLineStyle.Solid;
		
		/// <summary>
		/// Gets or sets the line style.
		/// </summary>
		/// <value>The line style.</value>
		public ChartLineStyle LineStyle
		{
			get
			{
				return lineStyle;
			}
			set
			{
				lineStyle = value;
			}
		}
		#endregion


	}
}
