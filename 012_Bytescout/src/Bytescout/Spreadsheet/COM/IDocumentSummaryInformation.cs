using Bytescout.MSCompoundFile;
using System;
namespace Bytescout.Spreadsheet.COM
{

    //
    // Summary:
    //     Contains document summary properties of a workbook.
    public interface IDocumentSummaryInformation
    {
        //
        // Summary:
        //     Gets or sets the number of bytes that were in the document at the time the properties
        //     were generated.
        //
        // Returns:
        //     Number of bytes that were in the document at the time the properties were generated.
        int Bytecount { get; set; }
        //
        // Summary:
        //     Gets or sets the category to which the document belongs.
        //
        // Returns:
        //     Category to which the document belongs.
        string Category { get; set; }
        //
        // Summary:
        //     Gets or sets the number of characters, including spaces, in the document.
        int Cchwithspaces { get; set; }
        //
        // Summary:
        //     Gets or sets the code page of the document.
        //
        // Returns:
        //     Code page of the document.
        short Codepage { get; set; }
        //
        // Summary:
        //     Gets or sets the company with which the document is associated.
        //
        // Returns:
        //     Company with which the document is associated.
        string Company { get; set; }
        //
        // Summary:
        //     Gets or sets the status of the document.
        string Contentstatus { get; set; }
        //
        // Summary:
        //     Gets or sets the content type of the document.
        string Contenttype { get; set; }
        //
        // Summary:
        //     Gets or sets the names of the document parts.
        string[] Docparts { get; set; }
        //
        // Summary:
        //     Gets or sets the version of the document.
        string Docversion { get; set; }
        //
        // Summary:
        //     Gets or sets the heading pairs of the document.
        VtHeadingPair[] Headingpair { get; set; }
        //
        // Summary:
        //     Gets or sets the number of hidden slides in the presentation.
        //
        // Returns:
        //     Number of hidden slides in the presentation.
        int Hiddencount { get; set; }
        //
        // Summary:
        //     Gets or sets whether the hyperlinks in the document have been changed.
        bool Hyperlinkschanged { get; set; }
        //
        // Summary:
        //     Gets or sets the language of the document.
        string Language { get; set; }
        //
        // Summary:
        //     Gets or sets the number of lines in the document at the time the properties
        //     were generated.
        //
        // Returns:
        //     The number of lines in the document at the time the properties were generated.
        int Linecount { get; set; }
        //
        // Summary:
        //     Gets or sets the links-dirty flag of the document.
        bool Linksdirty { get; set; }
        //
        // Summary:
        //     Gets or sets the manager associated with the document.
        string Manager { get; set; }
        //
        // Summary:
        //     Gets or sets the number of multimedia clips in the document.
        int Mmclipcount { get; set; }
        //
        // Summary:
        //     Gets or sets the number of notes in the presentation.
        int Notecount { get; set; }
        //
        // Summary:
        //     Gets or sets the number of paragraphs in the document.
        int Paracount { get; set; }
        //
        // Summary:
        //     Gets or sets the presentation format of the document.
        string Presformat { get; set; }
        //
        // Summary:
        //     Gets or sets the scale flag of the document.
        bool Scale { get; set; }
        //
        // Summary:
        //     Gets or sets whether the document is shared among authors.
        bool Shareddoc { get; set; }
        //
        // Summary:
        //     Gets or sets the number of slides in the presentation.
        int Slidecount { get; set; }
        //
        // Summary:
        //     Gets or sets the version of the document.
        int Version { get; set; }

    }
}
