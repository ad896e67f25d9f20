/*
 * Bundles the current stroke, clip, shading, blend mode and border into one state object that can
 * be copied as a whole.
 */
using System;
using System.Runtime.CompilerServices;


class GraphicsState2 : ICloneable
{

	private StrokeBase stroke;

	private ClipData clip;

	private ShadingMode shading;

	private BlendMode blend;

	private BorderStyle border;

	public ClipData Clip
	{
		get
		{
			return clip;
		}
		set
		{
			clip = value;
		}
	}

	public StrokeBase Stroke
	{
		get
		{
			return stroke;
		}
		set
		{
			stroke = value;
		}
	}

	public BorderStyle Border
	{
		get
		{
			return border;
		}
		set
		{
			border = value;
		}
	}

	public ShadingMode Shading
	{
		get
		{
			return shading;
		}
		set
		{
			shading = value;
		}
	}

	public BlendMode Blend
	{
		get
		{
			return blend;
		}
		set
		{
			blend = value;
		}
	}

	public GraphicsState2()
	{
		// The default stroke is a BrushStroke with its default black brush and width 1.
		stroke = new BrushStroke();
		clip = new DefaultClip();
		shading = ShadingMode.None;
		blend = BlendMode.Normal;
		border = new BorderStyle();
	}

	public object Clone()
	{
		// MemberwiseClone copies shading and blend as they are; stroke, clip and border are then
		// replaced by their own Clone or Copy results instead of shared references.
		GraphicsState2 state = MemberwiseClone() as GraphicsState2;
		state.stroke = stroke.Clone() as StrokeBase;
		state.clip = clip.Copy() as ClipData;
		state.border = border.Clone() as BorderStyle;
		return state;
	}
}
