/*
 * Holds search results. TextMapElementForSearch ties a span of the cached page text to a saved
 * snapshot and a range of its content, and SearchResult collects one SearchResultElement per
 * slice, in the order added. The overall bounds are recomputed from the elements on each read, the
 * text is rebuilt through PDFUtils, and equality compares geometry only, element by element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using PDFCore.Utils;
using PDFCore.Rendering;

namespace PDFCore.Converter
{
    class TextMapElementForSearch
    {
        /// <summary>
        /// -1 marks an unset value. FindNext uses the start offset to find which entries a match
        /// spans, the snapshot index to reach the saved copy, and contentBoundLeft as the position
        /// of this entry's first character in that snapshot's content.
        /// </summary>
        public int startOffsetInsideFullPageText = -1;
        public int sourceSnapshotIndex = -1;
        public int contentBoundLeft = -1;
        public int contentLength;
    }

    class SearchResult : IComparable<SearchResult>
    {
        public bool UnWrap = false;
        public bool AutoRemoveHyphens = true;
        /// <summary>
        /// This is the default punctuation passed to PDFUtils when the text is rebuilt; FindNext
        /// overwrites it with the converter's setting.
        /// </summary>
        internal string wordMatchingPunctuationMarks = ".\"'“”";
        public bool RTLTextAutoDetectionEnabled;

        public double Left
        {
            get
            {
                // With no elements, Left and Top stay double.MaxValue and Right and Bottom stay
                // double.MinValue, so Width and Height come out as negative infinity.
                double left = double.MaxValue;
                foreach(SearchResultElement elem in Elements)
                {
                    if (left > elem.Left)
                        left = elem.Left;
                }
                return left;
            }
        }

        public double Top
        {
            get
            {
                double top = double.MaxValue;
                foreach (SearchResultElement elem in Elements)
                {
                    if (top > elem.Top)
                        top = elem.Top;
                }
                return top;
            }
        }

        public double Right
        {
            get
            {
                double right = double.MinValue;
                foreach (SearchResultElement elem in Elements)
                {
                    if (right < elem.Right)
                        right = elem.Right;
                }
                return right;
            }
        }

        public double Bottom
        {
            get
            {
                double bottom = double.MinValue;
                foreach (SearchResultElement elem in Elements)
                {
                    if (bottom < elem.Bottom)
                        bottom = elem.Bottom;
                }
                return bottom;
            }
        }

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

        public CellDimensions BoundingRectangle
        {
            get
            {
                return new CellDimensions(this.Left, this.Top, this.Right, this.Bottom);
            }
        }

        /// <summary>
        /// Every property read walks all elements again, and Width and Height each read two bounds.
        /// </summary>
        public RectangleF BoundingRectangleF
        {
            get
            {
                return new RectangleF((float)this.Left, (float)this.Top, (float)this.Width, (float)this.Height);
            }
        }

        /// <summary>
        /// Text of the search result can be composed of several elements if user is searching within columns
        /// </summary>
        public string FoundText
        {
            // Each element's text is appended in order, first passed through
            // PDFUtils.ReverseArabicHebrewWordsIfAny when RTL detection is on. The unwrap flag is
            // true only when UnWrap is set and the element is marked as continuing the paragraph,
            // and the last flag tells whether spaces preceded the element.
            get
            {
                StringBuilder foundText = new System.Text.StringBuilder();

                foreach (SearchResultElement elem in Elements)
                {
                    string txt = elem.FoundText;
                    if (RTLTextAutoDetectionEnabled)
                        txt = PDFUtils.ReverseArabicHebrewWordsIfAny(txt);

                    PDFUtils.OutputTextAddElement(ref foundText, txt, UnWrap && elem.IsNextLineInParagraph, this.AutoRemoveHyphens, this.wordMatchingPunctuationMarks, elem.IsNewLine, elem.NumberOfSpacesFromPreviousSnapshot > 0);
                }

                return foundText.ToString();
            }
        }

        internal List<SearchResultElement> Elements = new List<SearchResultElement>();

        /// <summary>
        /// Copies every argument into a new element appended at the end; the order matters for
        /// FoundText and Equals.
        /// </summary>
        public void AddElement(string foundText, double left, double top, double right, double bottom,
            double angle, bool isNewLine, bool isNextLineInParagraph, int numberOfSpacesFromPreviousSnapshot, bool isFontBold, bool isFontItalic, string fontName, int fontSize, Color fontColor, ContentObjMap contentObjInfo, string remainingText, double remainingTextLeft, int pageNumber)
        {
            var elem = new SearchResultElement();
            elem.Left = left;
            elem.Top = top;
            elem.Right = right;
            elem.Bottom = bottom;
            elem.Angle = angle;
            elem.FoundText = foundText;
            elem.IsNewLine = isNewLine;
            elem.IsNextLineInParagraph = isNextLineInParagraph;
            elem.NumberOfSpacesFromPreviousSnapshot = numberOfSpacesFromPreviousSnapshot;
            elem.FontIsBold = isFontBold;
            elem.FontIsItalic = isFontItalic;
            elem.FontName = fontName;
            elem.FontSize = fontSize;
            elem.FontColor = fontColor;
            elem.ContentObjInfo = contentObjInfo;
            elem.RemainingText = remainingText;
            elem.RemainingTextLeft = remainingTextLeft;
            elem.PageNumber = pageNumber;
            
            this.Elements.Add(elem);
        }

        /// <summary>
        /// Two results are equal when they have the same number of elements and each pair matches
        /// by position; texts and fonts are not compared.
        /// </summary>
        public bool Equals(SearchResult r)
        {
            if (r == null)
                return false;

            if (this.Elements.Count != r.Elements.Count)
                return false;

            for(int i=0; i<this.Elements.Count; i++)
            {
                if (!this.Elements[i].Equals(r.Elements[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns only 0 or -1, so it reports equality and gives no ordering.
        /// </summary>
        public int CompareTo(SearchResult that)
        {
            if (this.Equals(that))
                return 0;
            else
                return -1;
        }
    }

    class SearchResultElement : IComparable<SearchResultElement>
    {
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;
        public double Angle;
        /// <summary>
        /// These defaults apply when fields are not set: a new line, no preceding spaces, and -1
        /// for size and page.
        /// </summary>
        public bool IsNewLine = true;
        public bool IsNextLineInParagraph = false;
        public int NumberOfSpacesFromPreviousSnapshot = 0;
        public string FoundText;
        public string FontName = "";
        public int FontSize = -1;
        public Color FontColor = Color.Black;
        public ContentObjMap ContentObjInfo = null;
        public bool FontIsBold = false;
        public bool FontIsItalic = false;
        public string RemainingText = "";
        public int PageNumber = -1;
        public double RemainingTextLeft = 0;

        public SearchResultElement()
        {
        }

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
        /// Compares the four edges and the angle as exact doubles. Text is ignored, so two elements
        /// at the same position with different text are equal.
        /// </summary>
        public bool Equals(SearchResultElement r)
        {
            if (r == null)
                return false;

            return Left == r.Left &&
                Top == r.Top &&
                Right == r.Right &&
                Bottom == r.Bottom &&
                Angle == r.Angle;
        }

        public int CompareTo(SearchResultElement that)
        {
            if (this.Equals(that))
                return 0;
            else
                return -1;
        }
    }
}
