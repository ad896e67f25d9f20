using System;
using System.Diagnostics;
using PDFCore.Converter;

internal class FilterEntry
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ImageProcessingFilterType type;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FilterOptions parameter;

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

    public FilterOptions Params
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
    /// filter. Use Clone on the parameter to get an independent one.
    /// </summary>
    public FilterEntry(ImageProcessingFilterType type, FilterOptions parameter)
    {
        Type = type;
        Params = parameter;
    }
}
