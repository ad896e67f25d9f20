/*
 * Wraps a thread action's dictionary and copies it for another document: CloneFor builds a fresh
 * dictionary with two fixed name entries, carries over three optional entries from the source, and
 * hands the document to the new action.
 */
namespace Bytescout.PDF
{
public class ThreadAction : Action
{
	private PdfDictionary2 dictionary;

	/// <summary>
	/// Gets the type of this object.
	/// </summary>
	public override ActionType Type
	{
		get
		{
			return ActionType.Thread;
		}
	}

	internal ThreadAction(PdfDictionary2 dictionary, IDocumentAccessor document)
		: base(document)
	{
		this.dictionary = dictionary;
	}

	internal override Action CloneFor(IDocumentAccessor document)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(StringLookup.Get("ORR\\\nQTTQU", 58053), new PdfName2(StringLookup.Get("ORR`W", 59988)));
		copy.Set(StringLookup.Get("OSTP", 62972), new PdfName2(StringLookup.Get("ORR`V", 59157)));
		// This entry goes to the copy without Clone, unlike the two entries copied below.
		IChainNode value = dictionary[StringLookup.Get("ORR`U\tKU", 60500)];
		if (value != null)
		{
			copy.Set(StringLookup.Get("ORR`U\tKU", 60500), value);
		}
		string[] array = new string[2]
		{
			StringLookup.Get("ORR`UQ\nTQT", 57787),
			StringLookup.Get("ORR`U KQQ", 62166)
		};
		foreach (string text in array)
		{
			IChainNode entry = dictionary[text];
			if (entry != null)
			{
				copy.Set(text, entry.Clone());
			}
		}
		ThreadAction field = new ThreadAction(copy, document);
		IChainNode children = dictionary[StringLookup.Get("ORR`\tKU\n\nRQ", 62898)];
		// Next items are added to the clone only when this entry is present, and they are added
		// without Clone.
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
