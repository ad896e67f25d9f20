/*
 * Holds the mutable drawing state the renderer reads: clipping paths, colour spaces, stroking
 * (SCN) and non-stroking (scn) colours with their alpha, line style and mode flags. newCopy
 * returns a separate instance with its own list and dash array, though both states share the same
 * GraphicsPath objects.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PDFCore.Rendering
{
	class PDFGraphicsState
	{

		public List<GraphicsPath> clippingpaths = new List<GraphicsPath>();

		public string colorspace = "/DeviceRGB";

		private string m_ncolorspace = "/DeviceRGB";

		public string ncolorspace
		{
			get { return m_ncolorspace; }
			set { m_ncolorspace = value; }
		}

		/// <summary>
		/// Setting ca replaces this colour's alpha.
		/// </summary>
		public Color scn = Color.Black;

		/// <summary>
		/// Setting CA replaces this colour's alpha.
		/// </summary>
		public Color SCN = Color.Black;

		public double miterlimit = -1;

		public float linewidth = 1f;

		public string TR = string.Empty;

		public string softmask;

		double pCA = 1;
		public double CA
		{
			get
			{
				return pCA;
			}
			set
			{
				pCA = value;
				// The opacity is truncated to 0..255: 0.5 gives 127; a result above 255 is divided
				// by 255.
				int alpha = (int)(pCA * 255);
				if (alpha > 255)
					alpha = alpha / 255;
				SCN = Color.FromArgb(alpha, SCN);
			}
		}

		double pca = 1;
		public double ca
		{
			get
			{
				return pca;
			}
			set
			{
				pca = value;
				int alpha = (int)(pca * 255);
				if (alpha > 255)
					alpha = alpha / 255;
				scn = Color.FromArgb(alpha, scn);
			}
		}

		public string name = string.Empty;
		public double i;
		public int OPM;
		public bool OP;
		public bool op;

		public float[] linedash;
		public int linecap, linejoin;

		public bool SA;
		public double SM;

		private PDFBlendModes blendMode;

		public PDFBlendModes BlendMode
		{
			get
			{
				return blendMode;
			}

			set
			{
				blendMode = value;
			}
		}

		public PDFGraphicsState newCopy()
		{

			PDFGraphicsState gs = new PDFGraphicsState();

			// Setting ca and CA also changes the alpha of the new colours, but scn and SCN are
			// overwritten further down, so they end up with the source's alpha.
			gs.ca = this.ca * 1;
			gs.CA = this.CA * 1;

			gs.clippingpaths = new List<GraphicsPath>();
			// A new list, so adding clips to the copy leaves the source's list unchanged.
			gs.clippingpaths.AddRange(this.clippingpaths.ToArray());

			gs.colorspace = new string(this.colorspace.ToCharArray());

			if (this.softmask != null)
				gs.softmask = new string(this.softmask.ToCharArray());
			else
				gs.softmask = null;

			gs.i = this.i * 1;
			gs.linecap = this.linecap;

			if (this.linedash != null)
			{
				gs.linedash = new float[this.linedash.Length];
				for (int z = 0; z < this.linedash.Length; z++)
				{
					gs.linedash[z] = this.linedash[z];
				}
			}

			gs.linejoin = this.linejoin;
			gs.linewidth = this.linewidth * 1;

			gs.miterlimit = this.miterlimit * 1;
			gs.SM = this.SM * 1;
			gs.name = new string(this.name.ToCharArray());
			gs.ncolorspace = new string(this.ncolorspace.ToCharArray());
			gs.OP = this.OP;
			gs.op = this.op;
			gs.OPM = this.OPM;

			// Copies each colour with its current alpha.
			gs.scn = Color.FromArgb(this.scn.A, this.scn);
			gs.SCN = Color.FromArgb(this.SCN.A, this.SCN);

			gs.blendMode = blendMode;

			return gs;
		}
	}

}
