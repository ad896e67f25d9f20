/*
 * Wraps a transition action's dictionary; CloneFor gives another document a new dictionary with
 * two fixed name entries and, when the source holds one dictionary entry, a copy of it made by
 * PdfSubsetCloner.
 */
namespace Bytescout.PDF
{
public class TransitionAction : Action
{
	private readonly PdfDictionary2 dictionary;

	/// <summary>
	/// Gets the type of this object.
	/// </summary>
	public override ActionType Type
	{
		get
		{
			return ActionType.Transition;
		}
	}

	internal TransitionAction(PdfDictionary2 dictionary, IDocumentAccessor document)
		: base(document)
	{
		this.dictionary = dictionary;
	}

	internal override Action CloneFor(IDocumentAccessor document)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(StringLookup.Get("ORRR", 59292), new PdfName2(StringLookup.Get("KRQPP", 61370)));
		copy.Set(StringLookup.Get("OUT ", 61935), new PdfName2(StringLookup.Get("KRQPQ", 57514)));
		// The as-cast yields null when the entry is absent or not a dictionary, and then the copy
		// gets no such entry.
		PdfDictionary2 value = dictionary[StringLookup.Get("KRQPQ", 57514)] as PdfDictionary2;
		if (value != null)
		{
			copy.Set(StringLookup.Get("KRQPQ", 57514), PdfSubsetCloner.CloneSubset(value));
		}
		TransitionAction field = new TransitionAction(copy, document);
		IChainNode children = dictionary[StringLookup.Get("KRQPK", 63079)];
		if (children != null)
		{
			for (int j = 0; j < Next.Count; j++)
			{
				field.Next.Add(Next[j]);
			}
		}
		return field;
	}

	internal override PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}
}
}
