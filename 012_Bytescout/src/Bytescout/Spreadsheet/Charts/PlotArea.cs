/*
 * Holds the axes, layout, border and interior of a chart's plot area. Both constructors do the
 * same work: they set the default layout and assign axes by their position in the array. The
 * meaning of each axis therefore depends on how many are passed.
 */
namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Description of PlotArea.
	/// </summary>
	public class PlotArea
	{
		ChartAxis categoryAxis;

		ChartAxis valueAxis;
		
		ChartAxis seriesAxis;
		
		private ChartAxis valueAxisY;
		private ChartAxis valueAxisYSecond;
		
		internal PlotArea(Spreadsheet ss, params ChartAxis[] axes)
		{
			// Default layout values, identical in both constructors, so a change here belongs in
			// both.
			layout.Left = 0.0165;
			layout.Top = 0.025;
			layout.Width = 0.87525;
			layout.Height = 0.95;
			// At least two axes are required, and a shorter array throws IndexOutOfRangeException.
			// Three axes fill ThirdAxis; four fill FourthAxis and FifthAxis instead and leave
			// ThirdAxis null.
			this.categoryAxis = axes[0];
			this.valueAxis = axes[1];
			if (axes.Length == 3)
				this.seriesAxis = axes[2];
			if (axes.Length == 4)
			{
				this.valueAxisY = axes[2];
				this.valueAxisYSecond = axes[3];
			}
		}
		
		internal PlotArea(params ChartAxis[] axes)
		{
			layout.Left = 0.0165;
			layout.Top = 0.025;
			layout.Width = 0.87525;
			layout.Height = 0.95;
			this.categoryAxis = axes[0];
			this.valueAxis = axes[1];
			if (axes.Length == 3)
				this.seriesAxis = axes[2];
			if (axes.Length == 4)
			{
				this.valueAxisY = axes[2];
				this.valueAxisYSecond = axes[3];
			}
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

		internal ChartAxis FirstAxis
		{
			get
			{
				return categoryAxis;
			}
		}

		internal ChartAxis SecondAxis
		{
			get
			{
				return valueAxis;
			}
		}

		/// <summary>
		/// Null unless exactly four axes were passed to the constructor.
		/// </summary>
		internal ChartAxis FourthAxis
		{
			get
			{
				return valueAxisY;
			}
		}

		internal ChartAxis FifthAxis
		{
			get
			{
				return valueAxisYSecond;
			}
		}

        internal ChartAxis ThirdAxis
		{
			get
			{
				return seriesAxis;
			}
		}
		private Border border = new Border();
		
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
		
		private Interior interior = new Interior();
		
		/// <summary>
		/// Gets the interior.
		/// </summary>
		/// <value>The interior.</value>
		public Interior Interior
		{
			get
			{
				return interior;
			}
		}
	}
}
