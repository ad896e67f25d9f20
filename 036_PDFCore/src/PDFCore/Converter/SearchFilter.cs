/*
 * Search filters share the abstract Filter base, whose Type property distinguishes text filters
 * from style filters. TextFilter carries a search string with case and regex flags, plus a Regex
 * field that neither constructor sets. StyleFilter carries a font size, color and name together
 * with a FilterAction, and these default to -1, Color.Empty and an empty string.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;

namespace PDFCore.Converter
{
    abstract class Filter
    {
        public abstract FilterType Type { get; }

        protected Filter()
        {
        }
    }

    class TextFilter : Filter
    {
        /// <summary>
        /// Neither constructor assigns this field, so it starts as null.
        /// </summary>
        internal Regex Regex;

        public string SearchString;

        public bool CaseSensitive;
        public bool UserRegex;

        public override FilterType Type
        {
            get { return FilterType.Text; }
        }

        public TextFilter()
        {
        }

        public TextFilter(string searchString, bool caseSensitive, bool useRegex)
        {
            SearchString = searchString;
            CaseSensitive = caseSensitive;
            UserRegex = useRegex;
        }
    }

    class StyleFilter : Filter
    {
        public int FontSize = -1;

        public Color FontColor = Color.Empty;

        public string FontName = string.Empty;

        public FilterAction Action;

        public override FilterType Type
        {
            get { return FilterType.Style; }
        }

        public StyleFilter()
        {
        }

        public StyleFilter(int fontSize, Color fontColor, string fontName, FilterAction action)
        {
            FontSize = fontSize;
            FontColor = fontColor;
            FontName = fontName;
            Action = action;
        }
    }
}
