/*
 * A mutable set of drawing parameters: colours, opacities, line style, dashes, clip paths and
 * named resources. The opacity setters write their alpha into FillColor or StrokeColor, so
 * assigning a colour afterwards replaces that alpha. Clone builds a copy with its own list, dash
 * array and strings, but the GraphicsPath objects in ClipPaths stay shared with the original.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class GraphicsState
{
  public string PatternName;
  public double Flatness;
  public int Mode;
  public bool OverprintFill;
  public bool OverprintStroke;
  public float[] DashArray;
  public int LineCap;
  public int LineJoin;
  public bool IsKnockout;
  public double Smoothness;
  private PDFCore.Rendering.PDFBlendModes blendMode;
  public List<GraphicsPath> ClipPaths = new List<GraphicsPath>();
  public string ColorSpaceName = "/DeviceRGB";
  private string colorSpace = "/DeviceRGB";
  public Color StrokeColor = Color.Black;
  public Color FillColor = Color.Black;
  public double TextRise = -1.0;
  public float StrokeWidth = 1f;
  public string SoftMaskName = string.Empty;
  private double fillOpacity = 1.0;
  private double strokeOpacity = 1.0;
  public string FontName = string.Empty;

  public string ColorSpace
  {
    get
    {
      return this.colorSpace;
    }
    set
    {
      this.colorSpace = value;
    }
  }

  public double FillOpacity
  {
    get
    {
      return this.fillOpacity;
    }
    set
    {
      this.fillOpacity = value;
      // Half-way cases round up, so 0.5 gives 128.
      int alpha = (int) Math.Round(this.fillOpacity * 255.0, MidpointRounding.AwayFromZero);
      // Opacities above 1 overshoot 255 and are divided back: 2.0 gives 510, then 2. A negative
      // opacity gives a negative alpha, which Color.FromArgb rejects with an exception.
      if (alpha > 255)
        alpha /= 255;
      this.FillColor = Color.FromArgb(alpha, this.FillColor);
    }
  }

  public double StrokeOpacity
  {
    get
    {
      return this.strokeOpacity;
    }
    set
    {
      this.strokeOpacity = value;
      int alpha = (int) Math.Round(this.strokeOpacity * 255.0, MidpointRounding.AwayFromZero);
      if (alpha > 255)
        alpha /= 255;
      this.StrokeColor = Color.FromArgb(alpha, this.StrokeColor);
    }
  }

  public PDFCore.Rendering.PDFBlendModes BlendMode
  {
    get
    {
      return this.blendMode;
    }
    set
    {
      this.blendMode = value;
    }
  }

  public GraphicsState Clone()
  {
    GraphicsState copy = new GraphicsState();
    copy.StrokeOpacity = this.StrokeOpacity;
    copy.FillOpacity = this.FillOpacity;
    copy.IsKnockout = this.IsKnockout;
    copy.ClipPaths = new List<GraphicsPath>();
    // A new list holding the same GraphicsPath instances, so adding clips to the copy does not
    // affect this state, but editing a shared path does.
    copy.ClipPaths.AddRange((IEnumerable<GraphicsPath>) this.ClipPaths.ToArray());
    // ColorSpaceName, FontName and ColorSpace are dereferenced, so each must be non-null here. A
    // null DashArray or PatternName is carried over as null.
    copy.ColorSpaceName = new string(this.ColorSpaceName.ToCharArray());
    if (this.PatternName != null)
      copy.PatternName = new string(this.PatternName.ToCharArray());
    else
      copy.PatternName = (string) null;
    copy.Flatness = this.Flatness;
    copy.LineCap = this.LineCap;
    if (this.DashArray != null)
    {
      copy.DashArray = new float[this.DashArray.Length];
      for (int index = 0; index < this.DashArray.Length; ++index)
        copy.DashArray[index] = this.DashArray[index];
    }
    copy.LineJoin = this.LineJoin;
    copy.StrokeWidth = this.StrokeWidth;
    copy.TextRise = this.TextRise;
    copy.FontName = new string(this.FontName.ToCharArray());
    copy.ColorSpace = new string(this.ColorSpace.ToCharArray());
    copy.OverprintFill = this.OverprintFill;
    copy.OverprintStroke = this.OverprintStroke;
    copy.Mode = this.Mode;
    copy.StrokeColor = Color.FromArgb((int) this.StrokeColor.A, this.StrokeColor);
    copy.FillColor = Color.FromArgb((int) this.FillColor.A, this.FillColor);
    copy.blendMode = this.blendMode;
    copy.SoftMaskName = this.SoftMaskName;
    copy.Smoothness = this.Smoothness;
    return copy;
  }
}
