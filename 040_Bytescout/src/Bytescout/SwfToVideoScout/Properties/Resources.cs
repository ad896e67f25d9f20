using System.Drawing;

namespace Bytescout.SwfToVideoScout.Properties
{
	/// <summary>
	/// The program's images, embedded from the PNG files beside this class under their own names.
	/// </summary>
	internal static class Resources
	{
		private static Bitmap Load(string name)
		{
			return new Bitmap(typeof (Resources).Assembly.GetManifestResourceStream("Bytescout.SwfToVideoScout.Properties." + name + ".png"));
		}

		internal static Bitmap about { get { return Load("about"); } }
		internal static Bitmap add1 { get { return Load("add1"); } }
		internal static Bitmap add2 { get { return Load("add2"); } }
		internal static Bitmap add3 { get { return Load("add3"); } }
		/// <summary>Background of the conversion preview.</summary>
		internal static Bitmap bg { get { return Load("bg"); } }
		internal static Bitmap clear { get { return Load("clear"); } }
		internal static Bitmap fullscreen { get { return Load("fullscreen"); } }
		internal static Bitmap profile { get { return Load("profile"); } }
		internal static Bitmap remove { get { return Load("remove"); } }
		internal static Bitmap stop { get { return Load("stop"); } }
	}
}
