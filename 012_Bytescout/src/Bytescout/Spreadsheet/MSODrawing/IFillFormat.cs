namespace Bytescout.Spreadsheet.MSODrawing
{
	using System.Drawing;

	/// <summary>
	/// Preset gradient colors
	/// </summary>
	public enum PresetGradientType : byte
	{
		/// <summary>
		/// Mixed is 14, in the middle of the list, and not an actual preset.
		/// </summary>
		Brass = 1,
		Chrome = 2,
		Daybreak = 3,
		EarlySunset = 4,
		Fog = 5,
		GoldII = 6,
		LateSunset = 7,
		Moss = 8,
		Ocean = 9,
		Peacock = 10,
		RainbowII = 11,
		Silver = 12,
		Wheat = 13,
		Mixed = 14,
		CalmWater = 15,
		ChromeII = 16,
		Desert = 17,
		Fire = 18,
		Gold = 19,
		Horizon = 20,
		Mahogany = 21,
		Nightfall = 22,
		Parchment = 23,
		Rainbow = 24,
		Sapphire = 25
	}

	/// <summary>
	/// Read-only on IFillFormat, and set only through the gradient methods.
	/// </summary>
	public enum GradientColorType : byte
	{
		/// <summary>
		/// Values start at 1, so 0 matches no member.
		/// </summary>
		ColorMixed = 1,

		OneColor = 2,

		PresetColors = 3,

		TwoColors = 4
	}

	public enum GradientStyle : byte
	{
		/// <summary>
		/// Mixed is 7, a member mixed in among real directions.
		/// </summary>
		DiagonalDown = 1,
		DiagonalUp = 2,
		FromCenter = 3,
		FromCorner = 4,
		FromTitle = 5,
		Horizontal = 6,
		Mixed = 7,
		Vertical = 8
	}

	/// <summary>
	/// IAuoShape FillFormat object.
	/// </summary>
	public interface IFillFormat
	{
		/// <summary>
		/// Back color of shape.
		/// </summary>
		System.Drawing.Color BackColor
		{
			get;
			set;
		}

		/// <summary>
		/// Fore color of shape.
		/// </summary>
		System.Drawing.Color ForeColor
		{
			get;
			set;
		}

		/// <summary>
		/// Shading type of gradient.
		/// </summary>
		GradientColorType GradientColorType
		{
			get;
		}

		/// <summary>
		/// Angle of gradient shading.
		/// </summary>
		double GradientDegree
		{
			// Read-only, supplied through the Degree argument of OneColorGradient.
			get;
		}

		/// <summary>
		/// Shading style of gradient fill.
		/// </summary>
		GradientStyle GradientStyle
		{
			get;
		}

		/// <summary>
		/// Shading variant of gradient fill.
		/// </summary>
		int GradientVariant
		{
			get;
		}

		/// <summary>
		/// Degree of transparency.
		/// </summary>
		double Transparency
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets true if shape is visible.
		/// </summary>
		bool Visible
		{
			get;
			set;
		}

		/// <summary>
		/// Sets one color fill to a shape with color specified by ForeColor property
		/// </summary>
		/// <param name="GradientStyle">Gradient style.</param>
		/// <param name="Variant">Gradient variant.</param>
		/// <param name="Degree">Gradient degree.</param>
		void OneColorGradient(GradientStyle GradientStyle, int Variant, double Degree);

		/// <summary>
		/// Sets two color gradient fill to a shape with colors specified by BackColor and ForeColor properties
		/// </summary>
		/// <param name="GradientStyle">Gradient style.</param>
		/// <param name="Variant">Gradient variant.</param>
		void TwoColorGradient(GradientStyle GradientStyle, int Variant);

		/// <summary>
		/// Sets a solid type fill.
		/// </summary>
		void Solid();
	}
}
