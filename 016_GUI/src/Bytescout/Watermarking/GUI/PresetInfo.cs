/*
 * Groups the data for one watermark preset in public fields with no logic: text, image, watermark,
 * options control and configuration.
 */
using System.Drawing;
using Bytescout.Watermarking;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	public class PresetInfo
	{
		public string Name;
		public string ClassName;
		public Image Image;
		public string Description;
		/// <summary>
		/// Typed as the base class, so any derived watermark type fits.
		/// </summary>
		public Bytescout.Watermarking.WatermarkBase WatermarkObject;
		public System.Windows.Forms.UserControl OptionsPane;
        public Bytescout.Watermarking.GUI.Config Cfg;
        public bool check;
	}
}
