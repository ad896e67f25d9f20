using System;

using Bytescout.Spreadsheet.Constants;
using System.Drawing;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Represents a border of a chart element
	/// </summary>
	public class Border
	{
		private System.Drawing.Color _color = System.Drawing.Color.Gray;
		/// <summary>
		/// Stays 0 until Color or ColorIndex is set, so it does not match the default Gray colour.
		/// </summary>
		private ushort _colorindex;
		private BorderLineStyle _lineStyle = BorderLineStyle.Continuous;
        private BorderWeight _weight = BorderWeight.Thin;

		/// <summary>
		/// Constructs the object
		/// </summary>
		/// <param name="style">Border line style</param>
        public Border(BorderLineStyle style)
		{
			_lineStyle = style;
		}

		/// <summary>
		/// Constructs the object
		/// </summary>
		internal Border()
			: this(BorderLineStyle.Continuous)
		{}

        /// <summary>
        /// Gets or sets display color of the border
        /// </summary>
        public System.Drawing.Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                // An arbitrary colour is kept exactly, while the index holds only the nearest
                // palette entry, so reading ColorIndex back and setting it again can change Color.
                _colorindex = Constants.XLSPallette.GetClosestPaletteIndex(value);
            }
        }

        /// <summary>
        /// Gets or sets index of the display color of the border
        /// </summary>
		public ushort ColorIndex
		{
			get { return _colorindex; }
			set
			{
				// Indexes above 57 are rejected before either field changes, so a failed set
				// leaves the old colour and index in place.
				if (value > 57)
					throw new SpreadsheetChartException(String.Format(Strings.Culture, "Invalid color index: {0}", value.ToString()));
				_colorindex = value;
				// The index is the source of truth here: the colour is replaced by the palette
				// entry, so any custom colour set earlier is lost.
				_color = Constants.XLSPallette.GetColor(value);
			}
		}

        /// <summary>
        /// Gets or sets line style of the border
        /// </summary>
        public BorderLineStyle LineStyle
		{
			get { return _lineStyle; }
			set
			{
				// Double and SlantDashDot are refused for chart borders, although the constructor
				// assigns its style argument without this check.
				if (value == BorderLineStyle.Double || value == BorderLineStyle.SlantDashDot)
					throw new SpreadsheetChartException(String.Format(Strings.Culture, "Invalid line style: {0}", value.ToString()));
				_lineStyle = value;
			}
		}

        /// <summary>
        /// Gets or sets the weight of the border
        /// </summary>
        public BorderWeight Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }
	}

	/// <summary>
	/// Represents the interior of a chart element
	/// </summary>
	public class Interior
	{
		private System.Drawing.Color _color = System.Drawing.Color.White;
		/// <summary>
		/// Stays 0 until a setter runs, so it does not match the default White colour.
		/// </summary>
		private ushort _colorindex;
		private System.Drawing.Color _patternColor = System.Drawing.Color.White;
		private ushort _patternColorIndex;
		private Constants.PatternStyle _pattern = PatternStyle.None;

		/// <summary>
		/// Constructs the object
		/// </summary>
		public Interior()
		{}

        /// <summary>
        /// Gets or set the interior display color
        /// </summary>
        public System.Drawing.Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                // Keeps the index in step with the colour so both views stay consistent.
                _colorindex = Constants.XLSPallette.GetClosestPaletteIndex(value);
            }
        }

        /// <summary>
        /// Gets or sets index of the interior display color
        /// </summary>
		public ushort ColorIndex
		{
			get { return _colorindex; }
			set
			{
				if (value > 57)
					throw new SpreadsheetChartException(String.Format(Strings.Culture, "Invalid color index: {0}", value.ToString()));
				_colorindex = value;
				_color = Constants.XLSPallette.GetColor(value);
			}
		}

		/// <summary>
        /// Gets or sets the pattern display color of the interior
		/// </summary>
		public System.Drawing.Color PatternColor
		{
			get { return _patternColor; }
			set
			{
				_patternColor = value;
				_patternColorIndex = Constants.XLSPallette.GetClosestPaletteIndex(value);
			}
		}

		/// <summary>
		/// Gets or sets index of the pattern display color of the interior
		/// </summary>
		public ushort PatternColorIndex
		{
			get { return _patternColorIndex; }
			set
			{
				// Same 0 to 57 range as ColorIndex; the pattern colour and its index are kept in
				// step the same way.
				if (value > 57)
					throw new SpreadsheetChartException(String.Format(Strings.Culture, "Invalid color index: {0}", value.ToString()));
				_patternColorIndex = value;
				_patternColor = Constants.XLSPallette.GetColor(value);
			}
		}

        /// <summary>
        /// Gets or sets the display pattern of the interior
        /// </summary>
        public PatternStyle Pattern
        {
            get { return _pattern; }
            set { _pattern = value; }
        }
	}
}
