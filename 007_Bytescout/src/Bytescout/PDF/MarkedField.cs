using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// A signature field ("Sig"), kept as it is read: it has no appearance of its own to build.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class MarkedField : Field
	{
		public override AnnotationType Type => AnnotationType.Signature;

		internal MarkedField(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document)
		{
		}

		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (linkedPage == null)
			{
				SetDocument(document);
				SetPage(page, true);
				return this;
			}
			PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
			Field.CopyFieldEntries(dictionary, copy);
			MarkedField field = new MarkedField(copy, document);
			field.SetPage(linkedPage, false);
			field.SetPage(page, true);
			Field.CopyFieldActions(this, field);
			return field;
		}

		internal override void SetDocument(IDocumentAccessor document)
		{
			pageTree = document;
		}

		internal override void RefreshAppearance()
		{
		}
	}
}
