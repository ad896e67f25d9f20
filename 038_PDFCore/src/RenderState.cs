/// <summary>
/// Mutable set of drawing settings whose defaults are visible, flatness 100, horizontal, vertical
/// and zoom scales of 1, and spacing -1. Clone returns a new instance with all thirteen value
/// fields copied.
/// </summary>
internal class RenderState
{
	public bool IsActive;

	public bool IsVisible = true;

	public double LineWidth;

	public double DashPhase;

	public double MiterLimit;

	public double FlatnessTolerance = 100.0;

	public double Scale;

	public double Offset;

	public double HorizontalScale = 1.0;

	public double VerticalScale = 1.0;

	public double Zoom = 1.0;

	public int RenderMode;

	public double Spacing = -1.0;

	public RenderState Clone()
	{
		return new RenderState
		{
			IsActive = IsActive,
			IsVisible = IsVisible,
			Zoom = Zoom,
			LineWidth = LineWidth,
			DashPhase = DashPhase,
			MiterLimit = MiterLimit,
			FlatnessTolerance = FlatnessTolerance,
			Scale = Scale,
			Offset = Offset,
			HorizontalScale = HorizontalScale,
			VerticalScale = VerticalScale,
			RenderMode = RenderMode,
			Spacing = Spacing
		};
	}
}
