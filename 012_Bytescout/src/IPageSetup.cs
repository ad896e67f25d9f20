/*
 * Internal contract for printed-page settings: margins, centering, paper size and orientation,
 * page order, scaling by zoom or fit-to-pages, print quality, copy count, first page number and
 * how comments and errors print. Every member is a plain get/set property, so implementers own all
 * validation and storage.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal interface IPageSetup
{
	bool BlackAndWhite { get; set; }

	double BottomMargin { get; set; }

	bool CenterHorizontally { get; set; }

	bool CenterVertically { get; set; }

	ushort Copies { get; set; }

	bool Draft { get; set; }

	short FirstPageNumber { get; set; }

	ushort FitToPagesTall { get; set; }

	ushort FitToPagesWide { get; set; }

	double FooterMargin { get; set; }

	double HeaderMargin { get; set; }

	double LeftMargin { get; set; }

	PageOrder Order { get; set; }

	PageOrientation Orientation { get; set; }

	PaperSize PaperSize { get; set; }

	PrintLocation PrintComments { get; set; }

	PrintErrors PrintErrors { get; set; }

	bool PrintNotes { get; set; }

	ushort PrintQualityHorizontal { get; set; }

	ushort PrintQualityVertical { get; set; }

	double RightMargin { get; set; }

	double TopMargin { get; set; }

	bool UseFirstPageNumber { get; set; }

	ushort Zoom { get; set; }
}
