/*
 * Holds data-label display flags gathered while importing an XLS chart and copies them onto a
 * DataLabelBase, alongside a small pairing of an index with a cached variant value. Both setup
 * methods return at once unless Apply is set. They make their changes between BeginUpdate and
 * EndUpdate, and use ", " when Separator is null or empty.
 */
using System;
using DevExpress.XtraSpreadsheet.Model;

namespace DevExpress.XtraSpreadsheet.Import.Xls {
	#region XlsChartDataLabelExtContent
	public class XlsChartDataLabelExtContent {
		#region Fields
		/// <summary>
		/// Gate for both setup methods; when false, the label keeps its current settings.
		/// </summary>
		bool apply;
		bool showSeriesName;
		bool showCategoryName;
		bool showValue;
		bool showPercent;
		bool showBubbleSizes;
		string separator;
		#endregion
		#region Properties
		public bool Apply { get { return apply; } set { apply = value; } }
		public bool ShowSeriesName { get { return showSeriesName; } set { showSeriesName = value; } }
		public bool ShowCategoryName { get { return showCategoryName; } set { showCategoryName = value; } }
		public bool ShowValue { get { return showValue; } set { showValue = value; } }
		public bool ShowPercent { get { return showPercent; } set { showPercent = value; } }
		public bool ShowBubbleSizes { get { return showBubbleSizes; } set { showBubbleSizes = value; } }
		public string Separator { get { return separator; } set { separator = value; } }
		#endregion
		public void SetupDataLabelsFromExtContent(DataLabelBase dataLabel) {
			if (!Apply)
				return;
			dataLabel.BeginUpdate();
			try {
				dataLabel.ShowCategoryName = ShowCategoryName;
				dataLabel.ShowPercent = ShowPercent;
				dataLabel.ShowSeriesName = ShowSeriesName;
				dataLabel.ShowValue = ShowValue;
				dataLabel.ShowBubbleSize = ShowBubbleSizes;
				dataLabel.Separator = string.IsNullOrEmpty(Separator) ? ", " : Separator;
			} finally {
				// Running EndUpdate in finally keeps the update pair balanced even if a setter
				// throws.
				dataLabel.EndUpdate();
			}
		}
		/// <summary>
		/// Copies only the category-name flag and separator, leaving the label's value, percent,
		/// series and bubble flags untouched.
		/// </summary>
		public void SetupDataLabelsForAreaOrFilledRadar(DataLabelBase dataLabel) {
			if (!Apply) return;
			dataLabel.BeginUpdate();
			try {
				dataLabel.ShowCategoryName = ShowCategoryName;
				dataLabel.Separator = string.IsNullOrEmpty(Separator) ? ", " : Separator;
			} finally {
				dataLabel.EndUpdate();
			}
		}
	}
	#endregion
	#region XlsChartCachedValue
	public class XlsChartCachedValue {
		#region Fields
		int index;
		VariantValue value;
		#endregion
		/// <summary>
		/// Index and value are set here only, since both setters are private.
		/// </summary>
		public XlsChartCachedValue(int index, VariantValue value) {
			Index = index;
			Value = value;
		}
		#region Properties
		public int Index { get { return index; } private set { index = value; } }
		public VariantValue Value { get { return this.value; } private set { this.value = value; } }
		#endregion
	}
	#endregion
}
