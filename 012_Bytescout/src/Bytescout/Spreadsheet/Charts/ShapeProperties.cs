using System.Drawing;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of ShapeProperties.
	/// </summary>
	public class ShapeProperties
	{
		public ShapeProperties()
		{
		}
		private Color fillColor;
		
		/// <summary>
		/// Gets or sets the color of the fill.
		/// </summary>
		/// <value>The color of the fill.</value>
		public Color FillColor
		{
			get
			{
				return fillColor;
			}
			set
			{
				fillColor = value;
			}
		}
		
		private Outline outline;
		
		/// <summary>
		/// Gets or sets the outline.
		/// </summary>
		/// <value>The outline.</value>
		public Outline Outline
		{
			get
			{
				return outline;
			}
			set
			{
				outline = value;
			}
		}
		
	}
}
