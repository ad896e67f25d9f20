/*
 * Declares the document summary properties: title, authors, keywords, timestamps and counts.
 */
namespace Bytescout.Spreadsheet.COM
{
    using System;

    /// <summary>
    /// Every property is read-write. The counts and Security are int, Codepage is short, and the
    /// four time properties are System.DateTime.
    /// </summary>
    public interface ISummaryInformation
    {
        string ApplicationName { get; set; }

        string Author { get; set; }

        int CharCount { get; set; }

        short Codepage { get; set; }

        string Comments { get; set; }

        System.DateTime CreateDateTime { get; set; }

        System.DateTime EditTime { get; set; }

        string Keywords { get; set; }

        string LastAuthor { get; set; }

        System.DateTime LastPrinted { get; set; }

        System.DateTime LastSavedDateTime { get; set; }

        int PageCount { get; set; }

        string RevisionNumber { get; set; }

        int Security { get; set; }

        string Subject { get; set; }

        string Template { get; set; }

        string Title { get; set; }

        int WordCount { get; set; }
    }
}
