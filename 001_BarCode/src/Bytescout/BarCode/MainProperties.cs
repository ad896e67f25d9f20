using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Bytescout.BarCode
{
	/// <summary>
	/// The common barcode settings of one symbology as the main form edits them.
	/// </summary>
	public class MainProperties
	{
		public string Value { get; set; }
		public string SupplementValue { get; set; }

		public bool ShowCaption { get; set; }
		public CaptionPosition CaptionPosition { get; set; }
		public CaptionAlignment CaptionAlignment { get; set; }
		public Font CaptionFont { get; set; }

		public string AdditionalCaption { get; set; }
		public CaptionPosition AdditionalCaptionPosition { get; set; }
		public CaptionAlignment AdditionalCaptionAlignment { get; set; }
		public Font AdditionalCaptionFont { get; set; }

		public bool AddChecksum { get; set; }
		public bool AddChecksumToCaption { get; set; }

		public Margins Margins { get; set; }
		public bool DrawQuietZones { get; set; }

		public int BarHeight { get; set; }
		public int NarrowBarWidth { get; set; }
		public int WideToNarrowRatio { get; set; }

		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }

		public TextRenderingHint RenderingHint { get; set; }
		public SmoothingMode SmoothingMode { get; set; }
		public bool RoundDots { get; set; }
	}
}
