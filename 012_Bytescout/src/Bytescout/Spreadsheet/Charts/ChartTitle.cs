using System;
using System.Drawing;
using System.Drawing.Text;

namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of ChartTitle.
	/// </summary>
	public class ChartTitle
	{
		private Chart m_chart;

		string text;
		
		SpreadsheetFont font = new SpreadsheetFont();
		
		private double left;
		
		private double top;
		
		private double m_width;
		private int
			m_orientation;
		
		internal ChartTitle(Chart chart)
		{
			this.m_chart = chart;
		}
		
		/// <summary>
		/// Gets the border.
		/// </summary>
		/// <value>The border.</value>
		public Border Border
		{
			get
			{
				return border;
			}
		}
		
		/// <summary>
		/// Gets the fill.
		/// </summary>
		/// <value>The fill.</value>
		public FillFormat Fill
		{
			get
			{
				return fillFormat;
			}
		}
		
		/// <summary>
		/// Gets the font.
		/// </summary>
		/// <value>The font.</value>
		public SpreadsheetFont Font
		{
			get
			{
				return font;
			}
		}

        /// <summary>
        /// Gets or sets the left.
        /// </summary>
        /// <value>The left.</value>
		public double Left
		{
			get
			{
				return left * m_chart.ChartArea.Width;
			}
			set
			{
				left = value / m_chart.ChartArea.Width;
				if (left + m_width > 1)
				{
					left = 1 - m_width;
				}
				autoPosition = false;
			}
		}
		
		/// <summary>
		/// Gets or sets the orientation.
		/// </summary>
		/// <value>The orientation.</value>
		public int Orientation
		{
			get
			{
				return m_orientation;
			}
			set
			{
				if (value >= -90 && value <= 90)
					m_orientation = value;
				else throw new SpreadsheetChartException(String.Format(ErrorMessages.cm_NegativeOutOfRange, value.ToString(), "-90..90"));
			}
		}
		
		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				if (autoPosition)
				{
					m_width = CellConversionHelper.MeasureTextWidthInPoints(text, font.Font) / m_chart.ChartArea.Width;
					left = (1 - m_width) / 2;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the top.
		/// </summary>
		/// <value>The top.</value>
		public double Top
		{
			get
			{
				return top * m_chart.ChartArea.Height;
			}
			set
			{
				top = value / m_chart.ChartArea.Height;
				autoPosition = false;
			}
		}
		
		internal double ScaledWidth
		{
			get
			{
				return m_width * m_chart.ChartArea.Width;
			}
		}

        /// <summary>
        /// Gets a value indicating whether [auto position].
        /// </summary>
        /// <value><c>true</c> if [auto position]; otherwise, <c>false</c>.</value>
		internal bool IsPositionManual
		{
			get
			{
				return autoPosition;
			}
		}
		private Border border = new Border();

		FillFormat fillFormat = new FillFormat();
		
		private bool autoPosition = true;

		private bool hasShadow;
		
		public bool Shadow
		{
			get
			{
				return hasShadow;
			}
			set
			{
				hasShadow = value;
			}
		}
	}
}
