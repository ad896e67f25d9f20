using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PDFCore.Font;
namespace PDFCore.Rendering {
  ///<summary><para>QEntry for Queue</para></summary>
  internal class SavedGraphicsState {
    ///<summary><para>the clipping paths</para></summary>
    public List<GraphicsPath> clippingpaths;
    ///<summary><para>convenience field for BT/ET: only gather for clipping but do not paint</para></summary>
    public bool clearclippingtext;
    ///<summary><para>Current transformation Matrix</para></summary>
    public PDFMatrix CTM;
    ///<summary><para>Current font</para></summary>
    public PDFFont font;
    ///<summary><para>Font size</para></summary>
    public double Tfs;
    ///<summary><para>Character Spacing</para></summary>
    public double Tc;
    ///<summary><para>Word Spacing</para></summary>
    public double Tw;
    ///<summary><para>Horizontal Scaling</para></summary>
    public double Th;
    ///<summary><para>Leading</para></summary>
    public double Tl;
    ///<summary><para>Text Rise</para></summary>
    public double Ts;
    ///<summary><para>Text Rendering Mode</para></summary>
    public double Tr;
    ///<summary><para>text: normal or mirrored</para></summary>
    public bool Hm;
    ///<summary><para>line width</para></summary>
    public double w;
    ///<summary><para>fill opacity</para></summary>
    public double ca;
    ///<summary><para>stroke opacity</para></summary>
    public double CA;
    ///<summary><para>fill color scn</para></summary>
    public Color scn;
    ///<summary><para>stroke color SCN</para></summary>
    public Color SCN;
    ///<summary><para>fill colorspace cs</para></summary>
    public string cs;
    ///<summary><para>stroke colorspace CS</para></summary>
    public string CS;
    ///<summary><para>OPM: overprint mode</para></summary>
    public int OPM;
    ///<summary><para>stroke overprint OP</para></summary>
    public bool OP;
    ///<summary><para>fill overprint op</para></summary>
    public bool op;
    ///<summary><para>flatness</para></summary>
    public double i;
    ///<summary><para>line cap style</para></summary>
    public int linecap;
    ///<summary><para>line join style</para></summary>
    public int linejoin;
    ///<summary><para>Array for line dashing</para></summary>
    public float[] linedash;
    ///<summary><para>line miterlimit</para></summary>
    public double miterlimit;
    ///<summary><para>the auto stroke adjustment entry in the graphics state dictionary</para></summary>
    public bool SA;
    ///<summary><para>the smoothness tolerance in the graphics state dictionary</para></summary>
    public double SM;
    ///<summary><para>the transfer function</para></summary>
    public string TR;
    ///<summary><para>the soft mask</para></summary>

    public string softmask;
    /// <summary>
    /// Creates a new Queue Item
    /// </summary>
    public SavedGraphicsState(PDFMatrix c, PDFRenderingState tst, PDFGraphicsState gst, PDFFont f) {
      // Saved with the rest of the state, so restoring also brings back whether text is gathered
      // only for clipping.
      this.clearclippingtext = tst.clearclippingtext;
      // A fresh list, so clipping paths added to or removed from the graphics state after the
      // snapshot do not change this one.
      this.clippingpaths = new List<GraphicsPath>();
      // Copies the list, not the paths: the same GraphicsPath objects are still shared with the
      // graphics state, so changing a path in place affects both.
      clippingpaths.AddRange(gst.clippingpaths.ToArray());
      this.linecap = gst.linecap;
      this.linejoin = gst.linejoin;
      // Only the array reference is copied; writing into this array also changes the dash pattern
      // held by the graphics state.
      this.linedash = gst.linedash;
      this.miterlimit = gst.miterlimit * 1.0f;
      if (gst.softmask != null) {
        this.softmask = new string(gst.softmask.ToCharArray());
      } else
        this.softmask = null;

      this.i = gst.i;
      this.TR = gst.TR;
      this.OPM = gst.OPM;
      this.op = gst.op;
      this.OP = gst.OP;
      this.ca = gst.ca * 1;
      this.CA = gst.CA * 1;
      this.SA = gst.SA;
      this.SM = gst.SM * 1;



      this.w = gst.linewidth * 1f;

      this.cs = gst.ncolorspace;
      this.CS = gst.colorspace;
      // Rebuilds the colour from its own alpha and RGB, so the saved colour has the same ARGB
      // values as the graphics state colour.
      this.SCN = Color.FromArgb(gst.SCN.A, gst.SCN);
      this.scn = Color.FromArgb(gst.scn.A, gst.scn);


      // A copy of the matrix, so later cm or text operators that change the current matrix leave
      // the saved one as it was.
      this.CTM = c.newCopy();

      this.Tfs = tst.Tfs * 1;
      this.Tc = tst.Tc * 1;
      this.Tw = tst.Tw * 1;
      this.Th = tst.Th * 1;
      this.Tl = tst.Tl * 1;
      this.Ts = tst.Ts * 1;
      this.Hm = tst.horizontalmode;

      // The font object is shared, not copied; only the reference is saved and restored.
      this.font = f;
      this.Tr = tst.Tr * 1;
    }
  }
}
