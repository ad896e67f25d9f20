/*
 * Builds one text layout per page of a PdfDocument3 and renders a page's text. CreateAll walks
 * document.Pages in order, builds each layout from the page's object number or its dictionary, and
 * sets ScaleAverage to 1. Both constructors record the page index in Identity and turn on
 * TrimLines with SkipLayout off.
 */
using System.Collections.Generic;
using System.Text;
internal class PageTextLayout : TextLayout
{
    public static PageTextLayout Create(int objectNumber, PdfDocument3 document)
    {
        return new PageTextLayout(objectNumber, document);
    }
    public static PageTextLayout[] CreateAll(PdfDocument3 document)
    {
        var layouts = new List<PageTextLayout>();
        for (int i = 0; i < document.Pages.Count; i++)
        {
            PageInfo page = document.Pages[i];
            PageTextLayout layout;
            // A page with object number -1 is built from its dictionary instead, if it has one.
            if (page.ObjectNumber == -1 && page.PageDictionary != null)
                layout = new PageTextLayout(page.PageDictionary, document);
            else
                layout = new PageTextLayout(page.ObjectNumber, document);
            layout.ScaleAverage = 1;
            layouts.Add(layout);
        }
        return layouts.ToArray();
    }
    protected PageTextLayout(int objectNumber, PdfDocument3 document) : base(objectNumber, document)
    {
        IsValid = false;
        for (int i = 0; i < document.Pages.Count; i++)
        {
            // The first page with a matching object number sets Identity; if none matches,
            // Identity is not assigned here.
            if (document.Pages[i].ObjectNumber == objectNumber)
            {
                Identity = i;
                break;
            }
        }
        TrimLines = true;
        SkipLayout = false;
    }
    PageTextLayout(PdfDictionary2 dictionary, PdfDocument3 document) : base(dictionary, document)
    {
        Identity = -1;
        for (int i = 0; i < document.Pages.Count; i++)
        {
            // Pages are matched by comparing dictionary hash codes, and the first match wins; with
            // no match, Identity stays -1.
            if (document.Pages[i].PageDictionary != null && document.Pages[i].PageDictionary.GetHashCode() == dictionary.GetHashCode())
            {
                Identity = i;
                break;
            }
        }
        TrimLines = true;
        SkipLayout = false;
    }
    public virtual string BuildDisplayText()
    {
        var builder = new StringBuilder();
        bool aligned = IsAligned();
        string text;
        if (aligned)
        {
            text = GetTextContent();
            builder.Append(text);
            // A non-empty aligned text gets a CRLF if it lacks a line break, so "abc" becomes
            // "abc\r\n" before the body follows.
            if (text.Length > 0 && !PdfValueParser.EndsWithLineBreak(text))
                builder.Append("\r\n");
        }
        if (FixedColumnCount)
            text = BuildTextHtml();
        else
            text = RenderLines(GetAnnotations(IsRotated, Wrapping, false));
        builder.Append(text);
        // The trailing CRLF is added only when the aligned text was also emitted.
        if (aligned && text.Length > 0 && !PdfValueParser.EndsWithLineBreak(text))
            builder.Append("\r\n");
        return builder.ToString();
    }
}
