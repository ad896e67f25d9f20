namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Data Labels on a data series of a chart
	/// </summary>
	public class DataLabels
	{

		public DataLabels()
		{
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [show legend key].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [show legend key]; otherwise, <c>false</c>.
		/// </value>
		public bool ShowLegendKey
		{
			get
			{
				return showLegendKey;
			}
			set
			{
				showLegendKey = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [show value].
		/// </summary>
		/// <value><c>true</c> if [show value]; otherwise, <c>false</c>.</value>
		public bool ShowValue
		{
			get
			{
				return showValue;
			}
			set
			{
				showValue = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [show category name].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [show category name]; otherwise, <c>false</c>.
		/// </value>
		public bool ShowCategoryName
		{
			get
			{
				return showCategoryName;
			}
			set
			{
				showCategoryName = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [show series name].
		/// </summary>
		/// <value><c>true</c> if [show series name]; otherwise, <c>false</c>.</value>
		public bool ShowSeriesName
		{
			get
			{
				return showSeriesName;
			}
			set
			{
				showSeriesName = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [show percent].
		/// </summary>
		/// <value><c>true</c> if [show percent]; otherwise, <c>false</c>.</value>
		public bool ShowPercent
		{
			get
			{
				return showPercent;
			}
			set
			{
				showPercent = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [show bubble size].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [show bubble size]; otherwise, <c>false</c>.
		/// </value>
		public bool ShowBubbleSize
		{
			get
			{
				return showBubbleSize;
			}
			set
			{
				showBubbleSize = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [show leader lines].
		/// </summary>
		/// <value><c>true</c> if [show leader lines]; otherwise, <c>false</c>.</value>
		public bool ShowLeaderLines
		{
			get
			{
				return showLeaderLines;
			}
			set
			{
				showLeaderLines = value;
			}
		}
		
		private bool showLegendKey;
		
		private bool showValue;
		
		private bool showCategoryName;
		
		private bool showSeriesName;
		
		private bool showPercent;
		
		private bool showBubbleSize;
		
		private bool showLeaderLines;
	}
}
