using System;
using System.Diagnostics;
using PDFCore.Converter;

internal class ImageFilter
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ImageProcessingFilterType type;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FilterParameter parameter;

    public ImageProcessingFilterType Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    public FilterParameter Parameter
    {
        get
        {
            return parameter;
        }
        set
        {
            parameter = value;
        }
    }

    /// <summary>
    /// The parameter is stored as given, not copied, so later changes to it show through this
    /// filter. Use CreateCopy on the parameter to get an independent one.
    /// </summary>
    public ImageFilter(ImageProcessingFilterType type, FilterParameter parameter)
    {
        Type = type;
        Parameter = parameter;
    }
}
