/*
 * A positioned piece of text with its box, baseline and display flags. Equality and ordering
 * depend on geometry alone: IsEquivalentTo checks the five coordinates, and CompareTo builds on
 * it. Group and Order start at -1, and Tint starts as black.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal class TextSegment : IComparable<TextSegment>
{
    public double Bottom = 0.0;

    public double Baseline = 0.0;

    public bool IsVisible = true;

    public bool IsBold = false;

    public int Indent = 0;

    public bool IsHighlighted = false;

    public bool IsLinked = false;

    public string Prefix = "";

    public int Group = -1;

    public Color Tint = Color.Black;

    public string Suffix = "";

    public double Offset = 0.0;

    public int Order = -1;

    public double Left;

    public double Top;

    public double Right;

    public string Value;

    public List<RunCharacter> Annotations;

    public double Width
    {
        get
        {
            return Right - Left;
        }
    }

    public double Height
    {
        get
        {
            return Bottom - Top;
        }
    }

    /// <summary>
    /// Uses exact == on five doubles, so any rounding difference makes segments unequal and a NaN
    /// coordinate never matches. Value, flags and annotations are ignored.
    /// </summary>
    public bool IsEquivalentTo(TextSegment other)
    {
        bool isNull = other == null;
        if (isNull)
        {
            return false;
        }
        return Left == other.Left
            && Top == other.Top
            && Right == other.Right
            && Bottom == other.Bottom
            && Baseline == other.Baseline;
    }

    /// <summary>
    /// 0 for equivalent segments, otherwise ordered by Left, Top, Right, Bottom, then Baseline. Null sorts first.
    /// </summary>
    public int CompareTo(TextSegment that)
    {
        bool flag = IsEquivalentTo(that);
        if (flag)
        {
            return 0;
        }
        if (that == null)
        {
            return 1;
        }
        // double.CompareTo treats NaN as equal to NaN. Segments holding NaN in the same fields
        // therefore pass every step and return 0, even though IsEquivalentTo was false.
        int result = Left.CompareTo(that.Left);
        if (result == 0) result = Top.CompareTo(that.Top);
        if (result == 0) result = Right.CompareTo(that.Right);
        if (result == 0) result = Bottom.CompareTo(that.Bottom);
        if (result == 0) result = Baseline.CompareTo(that.Baseline);
        return result;
    }
}
