/*
 * Holds the settings of an interpolation image filter, a strength and a resampling mode, and pairs
 * a filter object with its processing filter type so the two travel together.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


internal class InterpolationFilter : ImageFilter
{
	private int strength;

	public int Strength
	{
		get
		{
			return strength;
		}
		set
		{
			strength = value;
		}
	}

	public InterpolationMode Interpolation
	{
		get
		{
			return interpolationMode;
		}
		set
		{
			interpolationMode = value;
		}
	}

	/// <summary>
	/// The constructor never sets this, so a filter built from a strength alone resamples with
	/// HighQualityBicubic.
	/// </summary>
	private InterpolationMode interpolationMode = InterpolationMode.HighQualityBicubic;

	public InterpolationFilter(int _strength)
	{
		Strength = _strength;
	}

	/// <summary>
	/// Only the strength is returned; the interpolation mode is not part of the arguments.
	/// </summary>
	public object[] GetArguments()
	{
		return new object[]
		{
			Strength
		};
	}

	/// <summary>
	/// The mode is copied explicitly because the constructor alone would reset it to the default.
	/// </summary>
	public ImageFilter Clone()
	{
		return new InterpolationFilter(Strength)
		{
			Interpolation = Interpolation
		};
	}
}

internal class FilterDescriptor
{
	private PDFCore.Converter.ImageProcessingFilterType FilterType;
	private ImageFilter FilterObj;

	public PDFCore.Converter.ImageProcessingFilterType Type
	{
		get
		{
			return FilterType;
		}
		set
		{
			FilterType = value;
		}
	}
	public ImageFilter Filter
	{
		get
		{
			return FilterObj;
		}
		set
		{
			FilterObj = value;
		}
	}
	public FilterDescriptor(PDFCore.Converter.ImageProcessingFilterType type, ImageFilter filter)
	{
		Type = type;
		Filter = filter;
	}
}
