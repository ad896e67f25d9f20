using System;
using System.Collections.Generic;

internal class BookmarkExtractor : IBookmarkExtractor, System.IDisposable
{
  private readonly DocumentSource settings;
  private readonly BookmarkEngine cs;

  public BookmarkExtractor(DocumentSource settings)
  {
    this.settings = settings;
    this.cs = new BookmarkEngine();
    this.cs.Password = this.settings.Password;
    this.cs.UsePageCache = false;
  }

  public void Dispose()
  {
    this.cs.Dispose();
  }

  public System.Collections.Generic.List<RecentDocument> GetAttachments()
  {
    System.Collections.Generic.List<RecentDocument> info = null;
    try
    {
      if (!this.cs.IsDocumentLoaded)
      {
        this.cs.Password = this.settings.Password;
        if (this.settings.FilePath != null)
        {
          this.cs.LoadDocumentFromFile(this.settings.FilePath);
        }
        else
        {
          if (this.settings.Stream != null)
            this.cs.LoadDocumentFromStream(this.settings.Stream);
          else
            return null;
        }
      }
      if (this.cs.BookmarkCount > 0)
      {
        info = new List<RecentDocument>();
        for (int i = 0; i < this.cs.BookmarkCount; i++)
        {
          BookmarkItem bm = this.cs.GetBookmark(i);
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
    this.cs.AddBookmark(pageNo, outputFilePath);
  }

  public void Reset()
  {
    this.cs.Reset();
  }
}
