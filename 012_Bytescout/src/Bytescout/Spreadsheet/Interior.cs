namespace Bytescout.Spreadsheet
{
	using System.Drawing;
	using Constants;

	/// <summary>
	/// Represents the interior of an object. 
	/// </summary>
	public class Interior
	{
		#region VARIABLES
		private short _colorindex = 0;
		private short _patterncolorindex = 0;

		private Color _color = Color.White;
		private Color _patterncolor = Color.White;
		private PatternStyle _pattern = PatternStyle.None;
		#endregion
		public Interior()
		{
		}
		#region PROPERTIES
		/// <summary>
		/// Gets or sets a Color value representing the color of the interior. 
		/// </summary>
		public Color Color
		{
			get
			{
				return this._color;
			}
			set
			{
				this._color = value;
				// correct color index variable
				this._colorindex = XLSPallette.Index(value);
			}
		}

		/// <summary>
		/// Gets or sets the index value for the interior color.
		/// </summary>
		/// <exception cref="SpreadsheetChartException">ColorIndex should not be greater than 57</exception>
		public short ColorIndex
		{
			get
			{
				return this._colorindex;
			}
			set
			{
				if (value > 57)
				{
					// exception
					throw (new SpreadsheetChartException(string.Format(ErrorMessages.InvalidPropertyValue, value.ToString(), "ColorIndex")));
				}

				this._colorindex = value;
				this._color = XLSPallette.ColorFromShortIndex(value);
			}
		}

		/// <summary>
		/// Gets or sets a Color value that represents the color of the pattern. 
		/// </summary>
		public Color PatternColor
		{
			get
			{
				return this._patterncolor;
			}
			set
			{
				this._patterncolor = value;
				// correct color index variable
				this._patterncolorindex = XLSPallette.Index(value);
			}
		}

		/// <summary>
		/// Gets or sets the index value for the pattern color. 
		/// </summary>
		/// <exception cref="SpreadsheetChartException">PatternColorIndex should not be greater than 57</exception>
		public short PatternColorIndex
		{
			get
			{
				return this._patterncolorindex;
			}
			set
			{
				if (value > 57)
				{
					// exception
					throw (new SpreadsheetChartException(string.Format(ErrorMessages.InvalidPropertyValue, value.ToString(), "PatternColorIndex")));
				}

				this._patterncolorindex = value;
				this._patterncolor = XLSPallette.ColorFromShortIndex(value);
			}
		}

		/// <summary>
		/// Gets or sets the type of pattern who's attributes are being returned. 
		/// </summary>
		public PatternStyle Pattern
		{
			get
			{
				return this._pattern;
			}
			set
			{
				this._pattern = value;
			}
		}
		#endregion
	}
}
