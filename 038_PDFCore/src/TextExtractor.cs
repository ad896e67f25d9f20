/*
 * Wraps a PDF text engine for loading a document, searching it and extracting text from
 * rectangular areas of a page. One long-lived engine serves loading, Find, FindNext,
 * GetFoundRectangle and IsLoaded. Find must run before FindNext and GetFoundRectangle, which read
 * its search state. GetText works separately: each call builds its own engine from the
 * DocumentSource passed in, loads the document and disposes that engine on return.
 */
using System;
using System.Text;
using TextEngine = Bytescout.PDFExtractor.TextExtractor;

internal class TextExtractor : ITextExtractor, System.IDisposable
{
  private readonly DocumentSource source;
  private readonly TextEngine engine;

  public TextExtractor(DocumentSource settings)
  {
    this.source = settings;
    this.engine = new TextEngine();
    this.engine.PageDataCaching = Bytescout.PDFExtractor.PageDataCaching.None;
    this.engine.Password = settings.Password;
  }

  public void Dispose()
  {
    this.engine.Dispose();
  }

  public void LoadFile(string str)
  {
    // The password is copied again before each load, so the source's current value is used rather
    // than the one seen at construction.
    this.engine.Password = this.source.Password;
    this.engine.LoadDocumentFromFile(str);
  }

  public void LoadStream(System.IO.Stream stream)
  {
    this.engine.Password = this.source.Password;
    this.engine.LoadDocumentFromStream(stream);
  }

  public bool Find(int pageIndex, string text, bool bHighlightAll)
  {
    return this.engine.Find(pageIndex, text, bHighlightAll);
  }

  public bool FindNext()
  {
    return this.engine.FindNext();
  }

  public System.Drawing.RectangleF GetFoundRectangle()
  {
    return this.engine.FoundText.Bounds;
  }

  public string GetText(DocumentSource settings, int pageIndex, System.Drawing.RectangleF[] i_boundRects, bool bOnlySearchablePdf)
  {
    using (TextEngine csHtmlProducer = new TextEngine())
    {
      csHtmlProducer.Password = settings.Password;
      // The bOnlySearchablePdf flag is passed on as the preserve-formatting setting.
      csHtmlProducer.PreserveFormattingOnTextExtraction = bOnlySearchablePdf;
      csHtmlProducer.ExtractionAreaUsageMode = Bytescout.PDFExtractor.ExtractionAreaUsageMode.UseAllIntersectingObjects;
      // FilePath takes precedence over Stream.
      if (settings.FilePath != null)
      {
        csHtmlProducer.LoadDocumentFromFile(settings.FilePath);
      }
      else
      {
        if (settings.Stream != null)
        {
          csHtmlProducer.LoadDocumentFromStream(settings.Stream);
        }
      }
      System.Text.StringBuilder sbLines = new System.Text.StringBuilder();
      // Each rectangle produces its own block of text followed by a newline. The area is set, the
      // page text is read including any object that intersects the area, and the area is then
      // reset so the next rectangle starts fresh. Two rectangles give two blocks, and an empty
      // array returns an empty string.
      foreach (System.Drawing.RectangleF boundsRect in i_boundRects)
      {
        csHtmlProducer.SetExtractionArea(boundsRect);
        sbLines.AppendLine(csHtmlProducer.GetTextFromPage(pageIndex));
        csHtmlProducer.ResetExtractionArea();
      }
      return sbLines.ToString();
    }
  }

  public bool IsLoaded()
  {
    return this.engine.IsDocumentLoaded;
  }

  public void Reset()
  {
    this.engine.Reset();
  }
}
