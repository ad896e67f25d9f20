/*
 * Wraps a BookmarkEngine built from a DocumentSource and turns the document's bookmarks into a
 * list of RecentDocument entries. The document is loaded on the first GetAttachments call, not in
 * the constructor. Dispose releases the engine, and Reset is passed straight to it.
 */
using System;
using System.Collections.Generic;

internal class BookmarkExtractor : IBookmarkExtractor, System.IDisposable
{
  private readonly DocumentSource settings;
  private readonly BookmarkEngine engine;

  public BookmarkExtractor(DocumentSource settings)
  {
    this.settings = settings;
    this.engine = new BookmarkEngine();
    this.engine.Password = this.settings.Password;
    this.engine.UsePageCache = false;
  }

  public void Dispose()
  {
    this.engine.Dispose();
  }

  public System.Collections.Generic.List<RecentDocument> GetAttachments()
  {
    System.Collections.Generic.List<RecentDocument> info = null;
    try
    {
      if (!this.engine.IsDocumentLoaded)
      {
        // The password is copied again here, so a password set on the source after construction is
        // still used for the load.
        this.engine.Password = this.settings.Password;
        // FilePath takes precedence over Stream; with neither set, the method returns null without
        // loading.
        if (this.settings.FilePath != null)
        {
          this.engine.LoadDocumentFromFile(this.settings.FilePath);
        }
        else
        {
          if (this.settings.Stream != null)
            this.engine.LoadDocumentFromStream(this.settings.Stream);
          else
            return null;
        }
      }
      // With zero bookmarks, info stays null rather than an empty list; an exception caught below
      // returns whatever was built so far, either null or a partly filled list.
      if (this.engine.BookmarkCount > 0)
      {
        info = new List<RecentDocument>();
        for (int i = 0; i < this.engine.BookmarkCount; i++)
        {
          BookmarkItem bm = this.engine.GetBookmark(i);
          RecentDocument s = new RecentDocument();
          s.Title = bm.Title;
          s.FilePath = bm.FilePath;
          s.OpenedOn = bm.OpenedOn;
          s.PageNumber = bm.PageNumber;
          info.Add(s);
        }
      }
    }
    catch { }
    return info;
  }

  public void AddBookmark(int pageNo, string outputFilePath)
  {
    this.engine.AddBookmark(pageNo, outputFilePath);
  }

  public void Reset()
  {
    this.engine.Reset();
  }
}
