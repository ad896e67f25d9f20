/*
 * Describes one OCR text correction: a search string, its replacement, whether the search is a
 * regular expression, and the regex options, all fixed at construction. Two corrections are equal
 * when all four values match. GetHashCode combines the same four values, so equal corrections hash
 * alike in lists and hashed collections. The class is exposed to COM with a dual interface, while
 * the RegexOptions property is hidden from COM.
 */
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Bytescout.PDFExtractor
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class OCRCorrection
    {
        private readonly string searchString;
        private readonly string replacementString;
        private readonly bool isRegex;
        private readonly RegexOptions regexOptions;

        public string SearchString { get { return searchString; } }

        public string ReplacementString { get { return replacementString; } }

        public bool IsRegex { get { return isRegex; } }

        [ComVisible(false)]
        public RegexOptions RegexOptions { get { return regexOptions; } }

        public OCRCorrection(string searchString, string replacementString, bool isRegex, RegexOptions regexOptions)
        {
            this.searchString = searchString;
            this.replacementString = replacementString;
            this.isRegex = isRegex;
            this.regexOptions = regexOptions;
        }

        /// <summary>
        /// string.Equals accepts nulls, so two corrections with null search strings still compare
        /// equal if the other fields match.
        /// </summary>
        protected bool Equals(OCRCorrection other)
        {
            return string.Equals(SearchString, other.SearchString)
                && IsRegex == other.IsRegex
                && string.Equals(ReplacementString, other.ReplacementString)
                && RegexOptions == other.RegexOptions;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime types must match, so a derived correction never equals a base
            // instance, even with the same values.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((OCRCorrection)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing. Each field
            // is folded in as hash * 397 XOR next field's hash, and a null string adds 0.
            unchecked
            {
                int hashCode = SearchString != null ? SearchString.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ IsRegex.GetHashCode();
                hashCode = (hashCode * 397) ^ (ReplacementString != null ? ReplacementString.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ RegexOptions.GetHashCode();
                return hashCode;
            }
        }
    }
}
