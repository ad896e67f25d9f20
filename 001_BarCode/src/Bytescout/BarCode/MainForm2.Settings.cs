/*
 * Holds process-wide configuration as static read-only fields of MainForm2: one general settings
 * object plus three lookup tables keyed by symbology type, each created empty when the type
 * initializes.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Bytescout.BarCode
{
	public sealed partial class MainForm2 : Form
	{
		public static readonly GeneralConfig Config = new GeneralConfig();

		public static readonly Dictionary<SymbologyType, SymbologyConfig> SymConfigs
			= new Dictionary<SymbologyType, SymbologyConfig>();

		public static readonly Dictionary<SymbologyType, MainProperties> MainProps
			= new Dictionary<SymbologyType, MainProperties>();

		public static readonly Dictionary<SymbologyType, SymbologyOptions> ExtraProps
			= new Dictionary<SymbologyType, SymbologyOptions>();
	}
}
