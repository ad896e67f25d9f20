using System;

namespace Bytescout.Spreadsheet.MSODrawing
{
	using System.Drawing;

	/// <summary>
	/// Solid is 0, so a default value gives a solid line.
	/// </summary>
	public enum LineDashStyle : byte
	{
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4,
		SquareDot = 5,
		/// <summary>
		/// DashStyleMixed sits between real styles, so values do not sort by pattern.
		/// </summary>
		DashStyleMixed = 6,
		DashLongDash = 7,
		DashLongDashDot = 8
	}

	/// <summary>
	/// Single is 0, the default for an unset value.
	/// </summary>
	public enum LineStyle : byte
	{
		Single = 0,
		Double = 1,
		ThickThin = 2,
		ThinThick = 3,
		Triple = 4
	}

	/// <summary>
	/// Represents a line format of a shape.
	/// </summary>
	public interface ILineFormat
	{
		/// <summary>
		/// Gets or sets the color for the specified shape.
		/// </summary>
		System.Drawing.Color ForeColor
		{
			get;
			set;
		}

		/// <summary>
		/// Style of dashes and gaps used to create the specified line.
		/// </summary>
		LineDashStyle DashStyle
		{
			get;
			set;
		}

		/// <summary>
		/// Line style.
		/// </summary>
		LineStyle Style
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the weight of the specified line in points.
		/// </summary>
		double Weight
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets always true.
		/// </summary>
		bool Visible
		{
			get;
			set;
		}
	}
}
