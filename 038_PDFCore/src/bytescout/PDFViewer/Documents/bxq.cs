namespace Bytescout.PDFViewer
{
	/// <summary>
	/// Creates the document source, text searcher and attachment reader of a viewer control.
	/// </summary>
	internal interface IFeatureFactory
	{
		DocumentSource CreateDocument();

		ITextExtractor CreateTextExtractor(DocumentSource document);

		IBookmarkExtractor CreateAttachmentReader(DocumentSource document);
	}
}

namespace Bytescout.PDFViewer.Documents
{
	/// <summary>
	/// The feature factory the control loads by name.
	/// </summary>
	internal class bxq : IFeatureFactory
	{
		public DocumentSource CreateDocument()
		{
			return new DocumentSource();
		}

		public ITextExtractor CreateTextExtractor(DocumentSource document)
		{
			return new TextExtractor(document);
		}

		public IBookmarkExtractor CreateAttachmentReader(DocumentSource document)
		{
			return new BookmarkExtractor(document);
		}
	}
}
