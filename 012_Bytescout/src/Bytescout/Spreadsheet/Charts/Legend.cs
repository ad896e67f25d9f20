namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of Legend.
	/// </summary>
	public class Legend
	{
		public Legend()
		{
		}
		
		Layout layout = new Layout();
		
		/// <summary>
		/// Gets the layout.
		/// </summary>
		/// <value>The layout.</value>
		public Layout Layout
		{
			get
			{
				return layout;
			}
		}
		
		LegendPosition position = LegendPosition.Right;
		
		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public LegendPosition Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}
		
		private bool hasGapContent;
		
		/// <summary>
		/// Gets or sets a value indicating whether [may be overlapped].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [may be overlapped]; otherwise, <c>false</c>.
		/// </value>
		public bool MayBeOverlapped
		{
			get
			{
				return hasGapContent;
			}
			set
			{
				hasGapContent = value;
			}
		}
	}
}
