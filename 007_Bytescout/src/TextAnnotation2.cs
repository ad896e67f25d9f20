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
		PdfDictionary2 a = DictionaryCloner.zht(dictionary);
		IChainNode node = dictionary[StringLookup.agku("", 60640)];
		if (node != null)
		{
			a.Set(StringLookup.agku("", 60640), node.__n5faafe70f8c43d0d5bb5dee1());
		}
		TextAnnotation2 annotation = new TextAnnotation2(a, document);
		annotation.zho(linkedPage, false);
		annotation.zho(page, true);
		return annotation;
	}

	internal override void ClearState()
	{
	}

	internal override void __ncef64f69f5962cd606721406(IDocumentAccessor document)
	{
		pageTree = document;
	}

	internal void ShareDictionary(Annotation b)
	{
		dictionary.Set(StringLookup.agku("", 60409), b.dictionary);
	}
}
