/*
 * A search hit built from text segments that AddSegment appends one at a time. Its bounds are
 * recomputed on every read as the minimum and maximum over all segments. Text rebuilds the string
 * on each call by passing each segment's value, first run through PdfUtil.gcp when Sanitized is
 * set, to PdfUtil.gcf together with the Underline, Visible and Punctuation settings. Two results
 * match when their segments have the same geometry in the same order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal class SearchResult : IComparable<SearchResult>
{
    public bool Underline = false;

    public bool Visible = true;

    public bool Sanitized = false;

    internal string Punctuation = ".\"'“”";

    internal List<TextSegment> Segments = new List<TextSegment>();

    /// <summary>
    /// Smallest segment Left. With no segments it stays double.MaxValue while Right stays
    /// double.MinValue, so the bounds mean something only once a segment exists.
    /// </summary>
    public double Left
    {
        get
        {
            double min = double.MaxValue;
            foreach (TextSegment segment in Segments)
            {
                bool isSmaller = min > segment.Left;
                if (isSmaller)
                {
                    min = segment.Left;
                }
            }
            return min;
        }
    }

    public double Top
    {
        get
        {
            double min = double.MaxValue;
            foreach (TextSegment segment in Segments)
            {
                bool isSmaller = min > segment.Top;
                if (isSmaller)
                {
                    min = segment.Top;
                }
            }
            return min;
        }
    }

    public double Right
    {
        get
        {
            double max = double.MinValue;
            foreach (TextSegment segment in Segments)
            {
                bool isLarger = max < segment.Right;
                if (isLarger)
                {
                    max = segment.Right;
                }
            }
            return max;
        }
    }

    public double Bottom
    {
        get
        {
            double max = double.MinValue;
            foreach (TextSegment segment in Segments)
            {
                bool isLarger = max < segment.Bottom;
                if (isLarger)
                {
                    max = segment.Bottom;
                }
            }
            return max;
        }
    }

    /// <summary>
    /// With no segments this is double.MinValue minus double.MaxValue, which overflows to negative
    /// infinity. Height behaves the same way.
    /// </summary>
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

    public LayoutBox Box
    {
        get
        {
            return new LayoutBox(Left, Top, Right, Bottom);
        }
    }

    /// <summary>
    /// Each of the four reads rescans Segments, and the doubles are narrowed to float, so very
    /// large coordinates lose precision.
    /// </summary>
    public RectangleF DrawRect
    {
        get
        {
            return new RectangleF((float)Left, (float)Top, (float)Width, (float)Height);
        }
    }

    public string Text
    {
        get
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (TextSegment segment in Segments)
            {
                string value = segment.Value;
                bool flag = Sanitized;
                if (flag)
                {
                    value = PdfUtil.gcp(value);
                }
                // Underline takes effect only for bold segments, and the indent flag is true only
                // for a positive Indent. The builder variable is passed by ref, so whatever gcf
                // leaves in it is what later segments and ToString use.
                PdfUtil.gcf(ref stringBuilder, value, Underline && segment.IsBold, Visible, Punctuation, segment.IsVisible, (segment.Indent > 0));
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Appends a new segment holding the arguments as given. The annotations list is stored as the
    /// same reference. Call order decides segment order, which matters because SameContentAs
    /// compares segments position by position.
    /// </summary>
    public void AddSegment(string text, double left, double top, double right, double bottom, double baseline, bool isVisible, bool isBold, int indent, bool isHighlighted, bool isLinked, string prefix, int group, Color tint, List<RunCharacter> annotations, string suffix, double offset, int order)
    {
        TextSegment segment = new TextSegment();
        segment.Left = left;
        segment.Top = top;
        segment.Right = right;
        segment.Bottom = bottom;
        segment.Baseline = baseline;
        segment.Value = text;
        segment.IsVisible = isVisible;
        segment.IsBold = isBold;
        segment.Indent = indent;
        segment.IsHighlighted = isHighlighted;
        segment.IsLinked = isLinked;
        segment.Prefix = prefix;
        segment.Group = group;
        segment.Tint = tint;
        segment.Annotations = annotations;
        segment.Suffix = suffix;
        segment.Offset = offset;
        segment.Order = order;
        Segments.Add(segment);
    }

    /// <summary>
    /// Relies on TextSegment.IsEquivalentTo, which compares only Left, Top, Right, Bottom and
    /// Baseline. Two results with identical boxes but different text therefore match, while the
    /// same segments in a different order do not.
    /// </summary>
    public bool SameContentAs(SearchResult other)
    {
        bool isNull = other == null;
        if (isNull)
        {
            return false;
        }
        bool sameCount = Segments.Count == other.Segments.Count;
        if (!sameCount)
        {
            return false;
        }
        for (int i = 0; i < Segments.Count; i++)
        {
            if (!Segments[i].IsEquivalentTo(other.Segments[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Yields 0 only when SameContentAs holds and -1 in every other case, null included. It gives
    /// no ordering beyond that.
    /// </summary>
    public int CompareTo(SearchResult that)
    {
        bool flag = SameContentAs(that);
        if (flag)
        {
            return 0;
        }

        return -1;
    }
}
