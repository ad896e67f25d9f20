/*
 * Gamma filter options holding one double that defaults to 0.4. GetParameters omits it when it is
 * at that value, and Clone copies it into a new instance.
 */
using System;
using System.Diagnostics;

internal class GammaOptions : FilterOptions
{
    public const double DefaultGamma = 0.4;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double gamma = 0.4;

    public double Gamma
    {
        get
        {
            return gamma;
        }
        set
        {
            gamma = value;
        }
    }

    public GammaOptions()
    {
    }

    public GammaOptions(double gamma)
    {
        Gamma = gamma;
    }

    public object[] GetParameters()
    {
        // double.Epsilon is the smallest positive double, so any difference from 0.4 counts. Gamma
        // 1.0 gives { 1.0 }, while exactly 0.4 gives an empty array.
        bool isCustom = Math.Abs(Gamma - 0.4) > double.Epsilon;
        if (isCustom)
        {
            return new object[1]
            {
                Gamma
            };
        }
        return new object[0];
    }

    public FilterOptions Clone()
    {
        return new GammaOptions(Gamma);
    }
}
