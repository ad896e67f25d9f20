using System.Drawing;
using System.Text;

using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Border of chart object
	/// </summary>
	public class Border
	{
		/// <summary>
		/// Color and ColorIndex are kept in step: setting either one recomputes the other through
		/// the palette.
		/// </summary>
		private ushort	m_colorindex = 0;
		private Color	m_color = Color.Gray;
		private BorderLineStyle m_borderlinestyle = BorderLineStyle.Solid;
		private BorderWeight m_borderweight = BorderWeight.Thin;

		/// <summary>
		/// Create new instance of Border and initialize it with required style
		/// </summary>
		/// <param name="style">Required border style</param>
		public Border(BorderLineStyle style)
		{
			m_borderlinestyle = style;
		}

		internal Border():this(BorderLineStyle.Solid){}
		#region Property Accessors

		/// <summary>
		/// Border color
		/// </summary>
		public Color Color
		{
			get {return m_color;}
			set
			{
				m_color = value;
				// An arbitrary colour maps to the nearest palette entry, so reading Color back
				// after setting ColorIndex may differ from the value set here.
				m_colorindex = XLSPallette.Index(value);
			}
		}

		/// <summary>
		/// Border color index
		/// </summary>
		public ushort ColorIndex
		{
			get {return m_colorindex;}
			set
			{
				ushort index = value;
				// Indexes above 0x39 (57) are rejected before either field changes, so a failed
				// set leaves the old colour intact.
				if(index > 0x39) // Color index 57
					throw new SpreadsheetChartException(string.Format(ChartErrorMessages.InvalidPropertyValue,value.ToString(),ResourceLookup.GetString(1341)));
				m_colorindex = value;
				m_color = XLSPallette.Colour(value);

			}
		}

		/// <summary>
		/// Style of border line
		/// </summary>
		public BorderLineStyle LineStyle
		{
			get{return m_borderlinestyle;}
			set
			{
				BorderLineStyle temp = value;
				// The value cast to short as -4119 and SlantDashDot are refused for chart borders;
				// every other style is stored as given.
				if((short)temp == -4119 || value == BorderLineStyle.SlantDashDot)
					throw new SpreadsheetChartException(string.Format(ChartErrorMessages.InvalidPropertyValue,value.ToString(),ResourceLookup.GetString(1359)));
				m_borderlinestyle = value;
			}
		}

		/// <summary>
		/// Border weight
		/// </summary>
		public BorderWeight Weight
		{
			get {return m_borderweight;}
			set
			{
				m_borderweight = value;
			}
		}
		#endregion Property Accessors
	}
}
