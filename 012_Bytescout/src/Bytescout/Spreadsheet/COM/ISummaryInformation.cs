/*
 * Lists read-write document summary properties: text fields such as title, subject, author and
 * keywords; counts of pages, words and characters; a codepage and a security value; and DateTime
 * values for creation, editing, printing and saving.
 */
using System;

namespace Bytescout.Spreadsheet.COM
{
  public interface ISummaryInformation
  {
    string ApplicationName
    {
      get; set;
    }

    string Author
    {
      get; set;
    }

    int CharCount
    {
      get; set;
    }

    short Codepage
    {
      get; set;
    }

    string Comments
    {
      get; set;
    }

    DateTime CreateDateTime
    {
      get; set;
    }

    DateTime EditTime
    {
      get; set;
    }

    string Keywords
    {
      get; set;
    }

    string LastAuthor
    {
      get; set;
    }

    DateTime LastPrinted
    {
      get; set;
    }

    DateTime LastSavedDateTime
    {
      get; set;
    }

    int PageCount
    {
      get; set;
    }

    /// <summary>
    /// RevisionNumber is typed as a string, not a number.
    /// </summary>
    string RevisionNumber
    {
      get; set;
    }

    int Security
    {
      get; set;
    }

    string Subject
    {
      get; set;
    }

    string Template
    {
      get; set;
    }

    string Title
    {
      get; set;
    }

    int WordCount
    {
      get; set;
    }
  }
}
