/*
 * Keeps a chart's series in order and fits each new series to the chart in Add. A Custom series
 * takes the chart's type, and stock chart types restyle the series by its position, which is how
 * many series are already held.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.Charts
{
	public class SeriesCollection : ICollection, IEnumerable
	{
		protected ArrayList m_series = new ArrayList();
		
		private Chart m_chart;
		
		internal SeriesCollection(Chart chart)
		{
			m_chart = chart;
		}
		
		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return m_series.Count;
			}
		}

        /// <summary>
        /// Gets or sets the <see cref="Series"/> with the specified index.
        /// </summary>
		public Series this[int index]
		{
			get
			{
				return ((Series)(m_series[index]));
			}
			set
			{
				// Replacing a series through the indexer skips the adjustments that Add makes.
				m_series[index] = value;
			}
		}

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
		public void Add(Series item)
		{
			// A series that already has a non-Custom type keeps it, but the stock adjustments
			// below still follow the chart's type.
			if (item.ChartType == ChartType.Custom)
				item.ChartType = m_chart.ChartType;
			
			switch (m_chart.ChartType)
			{
				case ChartType.StockHLC:
					// Only the third series (two already held) loses its line and shows Dot
					// markers.
					if (m_series.Count == 2)
					{
						item.SeriesBorder.LineStyle = BorderLineStyle.LineStyleNone;
						item.SeriesMarker.Style = MarkerStyle.Dot;
					}
					break;
				case ChartType.StockOHLC:
					int c = m_series.Count;
                    // The first three series lose both line and markers; the fourth and later
                    // series are left as they are.
                    if (c < 3)
                    {
						item.SeriesBorder.LineStyle = BorderLineStyle.LineStyleNone;
						item.SeriesMarker.Style = MarkerStyle.None;
					}
                    break;
				case ChartType.StockVHLC:
                case ChartType.StockVOHLC:
					// The first series becomes a clustered column. The fourth gets no line, Dot
					// markers only for StockVHLC, and group 2; every other later series gets no
					// line and group 2.
					switch (m_series.Count)
					{
						case 0: item.ChartType = ChartType.ColumnClustered;
							break;
						case 3:
							item.SeriesBorder.LineStyle = BorderLineStyle.LineStyleNone;
							if (m_chart.ChartType == ChartType.StockVHLC)
								item.SeriesMarker.Style = MarkerStyle.Dot;
							item.GroupIndex = 2;
							break;
						default:
							item.SeriesBorder.LineStyle = BorderLineStyle.LineStyleNone;
							item.GroupIndex = 2;
							break;
					}
                    break;
			}
			m_series.Add(item);
		}
		
		public IEnumerator GetEnumerator()
		{
			return m_series.GetEnumerator();
		}
		
		public bool IsSynchronized
		{
			get
			{
				return m_series.IsSynchronized;
			}
		}
		
		public object SyncRoot
		{
			get
			{
				return m_series.SyncRoot;
			}
		}
		
		public void CopyTo(Array array, int arrayIndex)
		{
			m_series.CopyTo(array, arrayIndex);
		}
	}
}
