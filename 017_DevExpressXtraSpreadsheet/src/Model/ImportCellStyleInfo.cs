/*
 * Carries six cell style attributes as plain get/set properties over private fields, with no
 * validation, derived values or shared state; each property simply stores and returns what it is
 * given.
 */
using DevExpress.XtraSpreadsheet.Model.History;
using DevExpress.Office;
using DevExpress.Office.History;
using DevExpress.Utils;
using DevExpress.Office.Model;
using DevExpress.Office.Utils;
using DevExpress.Compatibility.System.Drawing;
using DevExpress.Office.Import;
using DevExpress.Office.XtraExport;
namespace DevExpress.XtraSpreadsheet.Model {
	#region ImportCellStyleInfo
	/// <summary>
	/// A new instance starts with Name null, every int at zero and both flags false, so callers
	/// must set each value they rely on.
	/// </summary>
	public class ImportCellStyleInfo {
		string name;
		bool isHidden;
		int builtInId;
		int outlineLevel;
		int styleFormatId;
		bool customBuiltIn;
		public string Name {
			get { return name; }
			set { name = value; }
		}
		public bool IsHidden {
			get { return isHidden; }
			set { isHidden = value; }
		}
		public int BuiltInId {
			get { return builtInId; }
			set { builtInId = value; }
		}
		public int OutlineLevel {
			get { return outlineLevel; }
			set { outlineLevel = value; }
		}
		public int StyleFormatId {
			get { return styleFormatId; }
			set { styleFormatId = value; }
		}
		public bool CustomBuiltIn {
			get { return customBuiltIn; }
			set { customBuiltIn = value; }
		}
	}
	#endregion
}
