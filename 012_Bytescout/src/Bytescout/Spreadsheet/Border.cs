using System;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Summary description for Border.
	/// </summary>
	public class Border
	{
		
		#region Private properties

		private System.Drawing.Color d_color = System.Drawing.SystemColors.WindowText;
		private short o_colorIndex = -4105;
		private Bytescout.Spreadsheet.Constants.BorderLineStyle d_lineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous;
		private Bytescout.Spreadsheet.Constants.BorderWeight d_weight = Bytescout.Spreadsheet.Constants.BorderWeight.Hairline;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="style">border style</param>
		public Border(Bytescout.Spreadsheet.Constants.BorderLineStyle style)
		{
			d_lineStyle = style;
		}

		/// <summary>
		/// Constructor -- internal
		/// </summary>
		internal Border() { }

		/// <summary>
		/// Constructor -- internal
		/// </summary>
		internal Border(Bytescout.Spreadsheet.Constants.BorderLineStyle dLineStyle, Bytescout.Spreadsheet.Constants.BorderWeight dWeight, System.Drawing.Color dColor)
		{
			d_lineStyle = dLineStyle;
			d_weight = dWeight;
			this.Color = dColor;
		}

		/// <summary>
		/// Gets and sets the border color
		/// </summary>
		public System.Drawing.Color Color
		{
			get
			{
				return d_color;
			}
			set
			{
				d_color = value;
				o_colorIndex = XLSPallette.Index(value);
			}
		}

		/// <summary>
		/// Gets and sets the border color for Biff 3,4,5 
		/// </summary>
		public short ColorIndex
		{
			get
			{
				return o_colorIndex;
			}
			set
			{
				switch(value)
				{
					case -4105:
						o_colorIndex = value;
						d_color = System.Drawing.SystemColors.WindowText;
						break;
					
					case 58:
						o_colorIndex = 57;
						d_color = Bytescout.Spreadsheet.Constants.XLSPallette.Colour(57);
						break;

					default:
				
						if (value > 60) 
							throw new Bytescout.Spreadsheet.SpreadsheetChartException(String.Format(ErrorMessages.InvalidPropertyValue, value.ToString(), StringDecoder.Decode(XorHelper.XorString("", 58063), 60994)));
						else
							o_colorIndex = value;

						//
						// Fetches the closest palette Color...
						//
						this.d_color = Bytescout.Spreadsheet.Constants.XLSPallette.ColorFromShortIndex(value);
			
						break;
				}
			

			}
		}

		/// <summary>
		/// Gets and sets the border line style.
		/// </summary>
		public Bytescout.Spreadsheet.Constants.BorderLineStyle LineStyle
		{
			get
			{
				return d_lineStyle;
			}
			set
			{
				switch(value)
				{
					case BorderLineStyle.Double :
					case BorderLineStyle.SlantDashDot :
						throw new Bytescout.Spreadsheet.SpreadsheetChartException(String.Format(ErrorMessages.InvalidPropertyValue, value.ToString(), StringDecoder.Decode(XorHelper.XorString("", 58171), 62091)));
					default:
						d_lineStyle = value;
						break;
				}
			}
		}

		/// <summary>
		/// Gets and sets the border weight
		/// </summary>
		public Bytescout.Spreadsheet.Constants.BorderWeight Weight
		{
			get
			{
				return d_weight;
			}
			set
			{
				d_weight = value;
			}
		}

		#region comparer functions

		/// <summary>
		/// Equals hashcode functions
		/// </summary>
		public override int GetHashCode()
		{
			return d_color.GetHashCode()
				^
				d_lineStyle.GetHashCode()
				^
				d_weight.GetHashCode()
				;
		}

		/// <summary>
		/// Equals to operator.
		/// </summary>
		public static bool operator ==(Border left, Border right)
		{
			if (object.ReferenceEquals(left, null))
			{
				return object.ReferenceEquals(right, null);
			}
			if (object.ReferenceEquals(right, null))
			{
				return false;
			}
			if (object.ReferenceEquals(left, right))
			{
				return true;
			}

			return (
				left.d_color == right.d_color
				&&
				left.d_lineStyle == right.d_lineStyle
				&&
				left.d_weight == right.d_weight
				);
		}

		/// <summary>
		/// Not equals to operator
		/// </summary>
		public static bool operator !=(Border left, Border right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Equals fuctions
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			
			Border border = obj as Border;
			if (border != null)
			{
				return (this == border);
			}
			return false;
		}
		#endregion
	}
}
