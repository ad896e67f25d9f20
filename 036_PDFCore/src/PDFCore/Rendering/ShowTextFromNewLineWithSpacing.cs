/*
 * Holds one text operand and reports a fixed operator kind through the IPDFContentOperator
 * interface.
 */
using System;

namespace PDFCore.Rendering
{
    internal struct ShowTextFromNewLineWithSpacing : IPDFContentOperator
    {
        public string Str { get; set; }

        public ContentOperators Type
        {
            get
            {
                return ContentOperators.ShowTextFromNewLineWithSpacing;
            }
        }
    }
}
