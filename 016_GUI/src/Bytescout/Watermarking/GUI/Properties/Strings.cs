using System.Globalization;
using System.Resources;

namespace Bytescout.Watermarking.GUI.Properties
{
	/// <summary>
	/// The program's default texts (Strings.resx).
	/// </summary>
	internal class Strings
	{
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new ResourceManager("Bytescout.Watermarking.GUI.Properties.Strings", typeof(Strings).Assembly);
				return resourceMan;
			}
		}

		internal static string DefaultWatermark
		{
			get { return ResourceManager.GetString("DefaultWatermark", CultureInfo.CurrentUICulture); }
		}
	}
}
