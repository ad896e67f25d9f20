/*
 * Extracts page text from a PDFDocument through one converter per page. The factories build
 * converters from page object ids. The constructor turns an id into PageNumber by finding the page
 * with that id; if none matches, PageNumber keeps whatever the base class set. Parse joins
 * annotation text, read only when the whole page is extracted, with either formatted text or
 * normalized plain text, adding CRLF separators between the parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using System.Drawing.Drawing2D;

// class for printerinfo
using System.Drawing.Printing;

// used for json
using System.Runtime.Serialization.Json;



using PDFCore.Utils;
using PDFCore.Rendering;


namespace PDFCore.Converter
{
  internal class PDFTextConverter : PDFConverterBase
  {
    #region Factory methods
    
    public static PDFTextConverter getTextPage(int pid, PDFDocument doc)
    {
        return new PDFTextConverter(pid, doc);
    }
    
    // Multiple pages
    public static PDFTextConverter[] getTextPages(PDFDocument doc)
    {
        List<PDFTextConverter> pgs = new List<PDFTextConverter>();

        for (int k = 0; k < doc.Pages.Count; k++)
        {
            PDFPage page = doc.Pages[k];
            PDFTextConverter tPg = new PDFTextConverter(page.Id, doc);
            pgs.Add(tPg);
            // Set after Add, which still takes effect because the list holds the same object;
            // getTextPage leaves ScaleFactor unchanged.
            tPg.ScaleFactor = 1.0;
        }

        return pgs.ToArray();
    }

    #endregion

    protected PDFTextConverter(int objectID, PDFDocument doc)
            : base(objectID, doc)
        {
            this.DetectHyperlinks = false; // disabled by default
            // Linear search: the index of the first page whose Id equals objectID becomes
            // PageNumber.
            for (int i = 0; i < doc.Pages.Count; i++) {
                if (doc.Pages[i].Id == objectID) {
                    this.PageNumber = i;
                    break;
                }
            }
            this.TrimSpaces = true;
            this.IsRendering = false;
        }

        public virtual string Parse()
        {
            StringBuilder sb = new StringBuilder();
            
            bool extractingWholePage = this.IsExtractingWholePage();

            string previous = null;

            if (extractingWholePage) {
                previous = ParseAnnotations();
                sb.Append(previous);

                // An empty annotation result adds nothing; for example "Note" becomes "Note\r\n"
                // before the page text, while "Note\r\n" is appended unchanged.
                if (previous.Length > 0 && PDFUtils.EndsWithCRLF(previous) == false)
                    sb.Append("\r\n");
            }

            if (this.PreserveFormattingOnTextExtraction) {

                previous = this.parseTextWithFormatting();

            } else {

                // Plain path: page objects are normalized with the Tc-space and coordinate-sort
                // settings, then turned into text.
                previous = this.parseText(NormalizedPageObjects(this.ExtractTcSpace, SortTextObjectsByCoordinates, false));
            }


            sb.Append(previous);
            
            // The trailing CRLF is added only for whole-page extraction of non-empty text, so
            // joined pages stay on separate lines.
            if (extractingWholePage && previous.Length > 0 && PDFUtils.EndsWithCRLF(previous) == false)
                sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
