/*
 * Captures a snapshot of a GraphicsState, the positions and sizes held by a cnn value, a transform
 * and an owning PdfFont for one drawn item. Most values are copied at construction, so later
 * changes to the state do not reach the item. The exceptions are the clip GraphicsPath objects and
 * the dash array, which stay shared.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class RenderItem
{
  public List<GraphicsPath> ClipPaths;
  public AffineMatrix Transform;
  public PdfFont Owner;
  public double PositionX;
  public double PositionY;
  public double Width;
  public double Height;
  public double Ascent;
  public double Descent;
  public double Baseline;
  public bool IsHidden;
  public double LineWidth;
  public double StrokeOpacity;
  public double FillOpacity;
  public Color StrokeColor;
  public Color FillColor;
  public string ColorSpace;
  public string ColorSpaceName;
  public int Mode;
  public bool OverprintFill;
  public bool OverprintStroke;
  public double Flatness;
  public int LineCap;
  public int LineJoin;
  public float[] DashArray;
  public double MiterLimit;
  public bool IsKnockout;
  public double Smoothness;
  public string SoftMaskName;
  public string PatternName;
  public bool IsText;

  /// <summary>
  /// Dereferences transform, textState and state, so all three must be non-null. The owner is only
  /// stored and may be null.
  /// </summary>
  public RenderItem(AffineMatrix transform, cnn textState, GraphicsState state, PdfFont owner)
  {
    this.IsText = textState.akna;
    this.ClipPaths = new List<GraphicsPath>();
    // A new list, but the paths themselves are shared with the state.
    this.ClipPaths.AddRange((IEnumerable<GraphicsPath>) state.ClipPaths.ToArray());
    this.LineCap = state.LineCap;
    this.LineJoin = state.LineJoin;
    // The array reference is shared, not copied as GraphicsState.Clone does, so later element
    // edits on the state show up here.
    this.DashArray = state.DashArray;
    this.MiterLimit = state.TextRise;
    if (state.PatternName != null)
      this.PatternName = new string(state.PatternName.ToCharArray());
    else
      this.PatternName = (string) null;
    this.Flatness = state.Flatness;
    this.SoftMaskName = state.SoftMaskName;
    this.Mode = state.Mode;
    this.OverprintStroke = state.OverprintStroke;
    this.OverprintFill = state.OverprintFill;
    this.StrokeOpacity = state.StrokeOpacity;
    this.FillOpacity = state.FillOpacity;
    this.IsKnockout = state.IsKnockout;
    this.Smoothness = state.Smoothness;
    this.LineWidth = (double) state.StrokeWidth;
    this.ColorSpace = state.ColorSpace;
    this.ColorSpaceName = state.ColorSpaceName;
    // Rebuilds each colour from its ARGB value, keeping the state's alpha, which its opacity
    // setters already set.
    this.FillColor = Color.FromArgb((int) state.FillColor.A, state.FillColor);
    this.StrokeColor = Color.FromArgb((int) state.StrokeColor.A, state.StrokeColor);
    this.Transform = transform.Clone();
    // The cnn fields are widened to double as they stand.
    this.PositionX = (double) textState.akni;
    this.PositionY = (double) textState.aknd;
    this.Width = (double) textState.akne;
    this.Height = (double) textState.aknf;
    this.Ascent = (double) textState.akng;
    this.Descent = (double) textState.aknh;
    this.IsHidden = textState.aknb;
    this.Owner = owner;
    this.Baseline = (double) textState.aknc;
  }
}
