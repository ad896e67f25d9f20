namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of ValueAxis.
	/// </summary>
	public class ValueAxis : ChartAxis
	{
		internal ValueAxis(Spreadsheet ss)
            : base(ss)
		{
			Position = AxisPosition.Left;
			ShowMajorGridLines = true;
		}
		
		private bool crossBeetweenCategories = true;
		
		/// <summary>
		/// Gets or sets a value indicating whether [crosses between categories].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [crosses between categories]; otherwise, <c>false</c>.
		/// </value>
		public bool CrossesBetweenCategories
		{
			get
			{
				return crossBeetweenCategories;
			}
			set
			{
				crossBeetweenCategories = value;
			}
		}
		
		private double majorUnit;
		
		/// <summary>
		/// Gets or sets the major unit.
		/// </summary>
		/// <value>The major unit.</value>
		public double MajorUnit
		{
			get
			{
				return majorUnit;
			}
			set
			{
				majorUnit = value;
			}
		}

		private double minorUnit;

        /// <summary>
        /// Gets or sets the minor unit.
        /// </summary>
        /// <value>The minor unit.</value>
        public double MinorUnit
		{
			get
			{
				return minorUnit;
			}
			set
			{
				minorUnit = value;
			}
		}
	}
}
