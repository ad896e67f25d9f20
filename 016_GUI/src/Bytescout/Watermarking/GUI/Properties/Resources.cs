using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Bytescout.Watermarking.GUI.Properties
{
	/// <summary>
	/// The program's images (Resources.resx).
	/// </summary>
	internal class Resources
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new ResourceManager("Bytescout.Watermarking.GUI.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static Bitmap ApplyIcon
		{
			get { return (Bitmap)ResourceManager.GetObject("ApplyIcon", resourceCulture); }
		}

		internal static Bitmap ColorPicker
		{
			get { return (Bitmap)ResourceManager.GetObject("ColorPicker", resourceCulture); }
		}

		internal static Bitmap TransparentBackground
		{
			get { return (Bitmap)ResourceManager.GetObject("TransparentBackground", resourceCulture); }
		}

		internal static Bitmap CheckMark
		{
			get { return (Bitmap)ResourceManager.GetObject("CheckMark", resourceCulture); }
		}

		internal static Bitmap dcf
		{
			get { return (Bitmap)ResourceManager.GetObject("dcf", resourceCulture); }
		}

		internal static Bitmap dch
		{
			get { return (Bitmap)ResourceManager.GetObject("dch", resourceCulture); }
		}

		internal static Bitmap SaveIcon
		{
			get { return (Bitmap)ResourceManager.GetObject("SaveIcon", resourceCulture); }
		}

		internal static Bitmap img_16x16_help
		{
			get { return (Bitmap)ResourceManager.GetObject("img_16x16_help", resourceCulture); }
		}

		internal static Bitmap preview
		{
			get { return (Bitmap)ResourceManager.GetObject("preview", resourceCulture); }
		}

		internal static Bitmap wizard
		{
			get { return (Bitmap)ResourceManager.GetObject("wizard", resourceCulture); }
		}
	}
}
