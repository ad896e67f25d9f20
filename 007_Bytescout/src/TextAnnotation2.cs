/*
 * Wraps an existing annotation dictionary as a text annotation. Copying it for another page clones
 * its dictionary, replaces one entry with that entry's own clone, and links the copy to the source
 * page before the target page.
 */
using System;
using Bytescout.PDF;

internal class TextAnnotation2 : Annotation
{
	public override AnnotationType Type => AnnotationType.Text;

	internal TextAnnotation2(PdfDictionary2 dictionary, IDocumentAccessor document)
         : base(dictionary, document)
	{
	}

	internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
	{
		PdfDictionary2 a = DictionaryCloner.Clone(dictionary);
		IChainNode node = dictionary[StringLookup.agku("", 60640)];
		if (node != null)
		{
			a.Set(StringLookup.agku("", 60640), node.Clone());
		}
		TextAnnotation2 annotation = new TextAnnotation2(a, document);
		annotation.SetPage(linkedPage, false);
		annotation.SetPage(page, true);
		return annotation;
	}

	internal override void RefreshAppearance()
	{
	}

	internal override void SetDocument(IDocumentAccessor document)
	{
		pageTree = document;
	}

	/// <summary>
	/// Puts the other annotation's dictionary object under a key in this annotation's dictionary.
	/// </summary>
	internal void ShareDictionary(Annotation b)
	{
		dictionary.Set(StringLookup.agku("", 60409), b.dictionary);
	}
}
