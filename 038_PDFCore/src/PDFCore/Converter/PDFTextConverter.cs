/*
 * Extracts plain text from PDF pages: factory methods make one converter per page, and Parse
 * returns the page's text, preceded by its annotation text when the whole page is extracted.
 */
using PDFCore.Utils;
using System;
using System.Collections.Generic;
using System.Text;

namespace PDFCore.Converter
{
    internal class PDFTextConverter : PDFConverterBase
    {
        public static PDFTextConverter getTextPage(int pid, PDFDocument doc)
        {
            return new PDFTextConverter(pid, doc);
        }

        /// <summary>
        /// Makes one converter per entry of doc.Pages, in order, keyed by page Id and with
        /// ScaleFactor 1.0.
        /// </summary>
        public static PDFTextConverter[] getTextPages(PDFDocument doc)
        {
            List<PDFTextConverter> result = new List<PDFTextConverter>();
            for (int i = 0; i < doc.Pages.Count; i++)
            {
                PDFPage page;
                page = doc.Pages[i];

                PDFTextConverter oPage = new PDFTextConverter(page.Id, doc);
                result.Add(oPage);

                oPage.ScaleFactor = 1.0;
            }

            return result.ToArray();
        }

        public Boolean SortTextObjectsByCoordinates = true;

        /// <summary>
        /// Sets text-extraction defaults: no hyperlink detection, trimmed spaces and no rendering.
        /// </summary>
        protected PDFTextConverter(int objectID, PDFDocument doc) : base(objectID, doc)
        {
            DetectHyperlinks = false;
            TrimSpaces = true;
            this.IsRendering = false;
        }

        public virtual String Parse()
        {
            StringBuilder sb = new StringBuilder();

            Boolean extractingWholePage = IsExtractingWholePage();
            String text = null;
            if (extractingWholePage)
            {
                text = ParseAnnotations();
                sb.Append(text);
                // For example, annotation text "Note" becomes "Note\r\n", so the page text starts
                // on a new line; an empty annotation text adds nothing.
                if ((text.Length > 0) && (!PDFUtils.EndsWithCRLF(text)))
                {
                    sb.Append("\r\n");
                }
            }

            if (PreserveFormattingOnTextExtraction)
            {
                text = parseTextWithFormatting();
            }
            else
            {
                // SortTextObjectsByCoordinates chooses whether objects are ordered by their
                // coordinates before the text is built.
                text = parseText(NormalizedPageObjects(ExtractTcSpace, SortTextObjectsByCoordinates, false));
            }
            sb.Append(text);

            // Only whole-page extraction gets a closing CRLF; otherwise the text is returned as
            // is.
            if (extractingWholePage && (text.Length > 0) && (!PDFUtils.EndsWithCRLF(text)))
            {
                sb.Append("\r\n");
            }

            return sb.ToString();
        }
    }
}
