using System.Drawing;
using System.Text;

using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Interior of chart object
	/// </summary>
	public class Interior
	{
		/// <summary>
		/// Fill colour and pattern colour each keep a Color and a palette index that every setter
		/// updates together.
		/// </summary>
		private	Color	m_color = Color.White;
		private ushort	m_colorindex = 0;
		private	Color	m_patterncolor = Color.White;
		private ushort	m_patterncolorindex = 0;
		private PatternStyle m_patternstyle = PatternStyle.None;

		/// <summary>
		/// Interior color
		/// </summary>
		public Color Color
		{
			get {return m_color;}
			set
			{
				m_color = value;
				m_colorindex = XLSPallette.Index(value);
			}
		}

		/// <summary>
		/// Interior color index
		/// </summary>
		public ushort ColorIndex
		{
			get {return m_colorindex;}
			set
			{
				ushort index = value;
				// Indexes above 0x39 (57) throw before anything is stored, so both fields keep
				// their earlier values.
				if(index > 0x39) // Color index 57
					throw new SpreadsheetChartException(string.Format(ChartErrorMessages.InvalidPropertyValue,value.ToString(),ResourceLookup.GetString(1436)));
				m_colorindex = value;
				m_color = XLSPallette.Colour(value);

			}
		}

		/// <summary>
		/// Pattern color
		/// </summary>
		public Color PatternColor
		{
			get {return m_patterncolor;}
			set
			{
				m_patterncolor = value;
				// The closest palette index replaces the exact colour's index, so a round trip
				// through PatternColorIndex can return a different Color.
				m_patterncolorindex = XLSPallette.Index(value);
			}
		}

		/// <summary>
		/// Pattern color index
		/// </summary>
		public ushort PatternColorIndex
		{
			get {return m_patterncolorindex;}
			set
			{
				ushort index = value;
				// The same 0..57 range applies to the pattern colour as to the fill colour.
				if(index > 0x39) // Color index 57
					throw new SpreadsheetChartException(string.Format(ChartErrorMessages.InvalidPropertyValue,value.ToString(),ResourceLookup.GetString(1456)));
				m_patterncolorindex = value;
				m_patterncolor = XLSPallette.Colour(value);

			}
		}

		/// <summary>
		/// Pattern style of interior
		/// </summary>
		public PatternStyle Pattern
		{
			get{return m_patternstyle;}
			set{m_patternstyle = value;}
		}
	}
}
