/*
 * Exposes application-wide settings stored under the root key as typed properties: getters go
 * through Get with a default, setters write the Options cache, and Save persists them.
 */
#region Usings / Using-выражения

using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Bytescout.BarCode
{
	public class GeneralConfig : BaseConfig
	{
		#region Properties / Свойства

		public Rectangle WindowPlacement
		{
			get { return Get<Rectangle>("WindowPlacement", Rectangle.Empty); }
			set { Options["WindowPlacement"] = value; }
		}

		public bool IsMaximized
		{
			get { return Get<bool>("IsMaximized", false); }
			set { Options["IsMaximized"] = value; }
		}

		public string LastSaveFolder
		{
			get { return Get<string>("LastSaveFolder", ""); }
			set { Options["LastSaveFolder"] = value; }
		}

		public SymbologyType LastSymbology
		{
			get { return Get<SymbologyType>("LastSymbology", SymbologyType.QRCode); }
			set { Options["LastSymbology"] = value; }
		}

		public string LicenseName
		{
			// The key "LN" matches no property name, so Load skips it and Get reads it from the
			// registry on first access.
			get { return Get<string>("LN", ""); }
			set { Options["LN"] = value; }
		}

		public string LicenseKey
		{
			get { return Get<string>("LK", ""); }
			set { Options["LK"] = value; }
		}

		#endregion
	}
}
