namespace Bytescout.PDF
{
	/// <summary>
	/// The destination type
	/// </summary>
	public enum DestinationType
	{
		/// <summary>
		/// FitBoundsByHeight
		/// </summary>
		FitBoundsByHeight = 7,
		/// <summary>
		/// FitBoundsByWidth
		/// </summary>
		FitBoundsByWidth = 6,
		/// <summary>
		/// FitBounds
		/// </summary>
		FitBounds = 5,
		/// <summary>
		/// FitRectangle
		/// </summary>
		FitRectangle = 4,
		/// <summary>
		/// FitHeight
		/// </summary>
		FitHeight = 3,
		/// <summary>
		/// FitWidth
		/// </summary>
		FitWidth = 2,
		/// <summary>
		/// FitPage
		/// </summary>
		FitPage = 1,
		/// <summary>
		/// Zoom
		/// </summary>
		Zoom = 0
	}
}
