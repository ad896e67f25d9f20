/*
 * Keeps the charts of one workbook or one worksheet in an ArrayList and creates new ones on
 * request. Every public AddChart overload builds a Chart bound to the collection's Spreadsheet and
 * passes it to the private AddChart. That method sets the owners, the default placement and the
 * name, then appends the chart. The overloads overwrite the chart area only afterwards. The
 * constructor that was used decides placement: a worksheet collection anchors charts to cells, and
 * a workbook collection lays them out free-floating.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.MSODrawing;

namespace Bytescout.Spreadsheet.Charts
{
	public class ChartCollection : ICollection, IEnumerable
	{
		private ArrayList m_charts = new ArrayList();
		private Spreadsheet m_ss;
		
		private Workbook m_wbook;
		
		/// <summary>
		/// Null when the collection was built from a workbook; the private AddChart uses that to
		/// choose free-floating placement.
		/// </summary>
		private Worksheet m_sheet;
		
		public IEnumerator GetEnumerator()
		{
			return m_charts.GetEnumerator();
		}
		
		public Chart this[int index]
		{
			get
			{
				if (index < 0 || index >= m_charts.Count)
				{
					throw new IndexOutOfRangeException();
				}
				return m_charts[index] as Chart;
			}
		}
		
		public int Count
		{
			get
			{
				return m_charts.Count;
			}
		}
		
		public bool IsSynchronized
		{
			get
			{
				return m_charts.IsSynchronized;
			}
		}
		
		public object SyncRoot
		{
			get
			{
				return m_charts.SyncRoot;
			}
		}
		
		public void CopyTo(Array array, int arrayIndex)
		{
			m_charts.CopyTo(array, arrayIndex);
		}

        internal ChartCollection(Workbook wbook)
		{
			m_wbook = wbook;
			m_ss = m_wbook.spreadsheet;
		}
		
		internal ChartCollection(Worksheet sheet)
		{
			m_sheet = sheet;
			m_wbook = m_sheet.parentWorkbook;
			m_ss = m_sheet.parentWorkbook.spreadsheet;
		}
		
		private const int defaultWidth = 800;
		
		private const int defaultHeight = 600;
		
		private const int defaultTopRow = 12;
		
		private const int defaultLeftColumn = 5;
		
		private const int defaultBottomRow = 36;
		
		private const int defaultRightColumn = 15;
		
		/// <summary>
		/// Only the top and left anchors are replaced, so on a worksheet the chart keeps the
		/// default bottom row 36 and right column 15.
		/// </summary>
		public Chart AddChart(int topRow, int leftColumn, ChartType chartType)
		{
			Chart chart = new Chart(m_ss, chartType);
			AddChart(chart);
			chart.ChartArea.TopRow = topRow;
			chart.ChartArea.LeftColumn = leftColumn;
			
			return chart;
		}
		
		public Chart AddChart(ChartType chartType)
		{
			Chart chart = new Chart(m_ss, chartType);
			AddChart(chart);
			return chart;
		}
		
		public Chart AddChartAndFitInto(int topRow, int leftColumn, int bottomRow, int rightColumn, ChartType chartType)
		{
			Chart chart = AddChart(chartType);
			chart.ChartArea.TopRow = topRow;
			chart.ChartArea.LeftColumn = leftColumn;
			chart.ChartArea.BottomRow = bottomRow;
			chart.ChartArea.RightColumn = rightColumn;
			
			return chart;
		}
		
		private void AddChart(Chart chart)
		{
			chart.OwnerWorkbook = m_wbook;
			chart.OwnerWorksheet = m_sheet;
			
			if (m_sheet != null)
			{
				chart.ChartArea.TopRow = defaultTopRow;
				chart.ChartArea.LeftColumn = defaultLeftColumn;
				chart.ChartArea.BottomRow = defaultBottomRow;
				chart.ChartArea.RightColumn = defaultRightColumn;
				
				chart.PlacementType = Placement.MoveAndSize;
				
			}
			else
			{
				chart.ChartArea.Top = 0;
				chart.ChartArea.Left = 0;
				chart.ChartArea.Width = defaultWidth;
				chart.ChartArea.Height = defaultHeight;
				chart.PlacementType = Placement.FreeFloating;
			
			}
			// Numbered from the count before adding, so a collection already holding two charts
			// names the new one "Chart 3".
			chart.Name = String.Format("Chart {0}", m_charts.Count + 1);
			
			m_charts.Add(chart);
		}
	}
}
