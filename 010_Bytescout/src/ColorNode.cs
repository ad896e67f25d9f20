/*
 * Wraps a PDF dictionary as a color-type form node. The public constructor builds a new dictionary
 * with fixed Subtype and CA names and a Rect taken from the bounds. The internal constructor wraps
 * a dictionary that already exists for a document. Color is kept as a name entry that
 * PdfEnumMapper converts in both directions. CopyFor builds a fresh Annot dictionary for another
 * document, passes one entry along, clones two more, and carries the children over only when a
 * marker key is present.
 */
using System;

class ColorNode : FormNode
{
	private readonly PdfDictionary dictionary;

	public override FieldType Type { get { return FieldType.Color; } }

	public ColorValue Color
	{
		get { return PdfEnumMapper.NameToSymbolKind(dictionary[StringDecryptor.DecryptString("", 58573)] as PdfName); }
		set { dictionary.Set(StringDecryptor.DecryptString("", 61490), PdfEnumMapper.SymbolKindToName(value)); }
	}

	public ColorNode(ColorSource bounds, ColorValue color) : base(null)
	{
		// Only bounds is checked; the exception carries the parameter name "Bounds", and a color
		// value is never rejected here.
		if (bounds == null) throw new System.ArgumentNullException("Bounds");
		dictionary = new PdfDictionary();
		dictionary.Set("Subtype", new PdfName("Square"));
		dictionary.Set("CA", new PdfName("C"));
		dictionary.Set("Rect", bounds.asoo);
		// This goes through the Color setter, so the color is stored as the mapped name, not as
		// the raw enum value.
		Color = color;
	}

	internal ColorNode(PdfDictionary dictionary, PdfDocument2 document) : base(document) { this.dictionary = dictionary; }

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary w = new PdfDictionary();
		w.Set("Type", new PdfName("Annot"));
		w.Set("Subtype", new PdfName("Square"));
		PdfDictionary reference = dictionary[StringDecryptor.DecryptString("", 62582)] as PdfDictionary;
		// This entry is passed without Clone, unlike the keys in the loop below, so the copy's
		// dictionary holds the same object.
		if (reference != null) w.Set(StringDecryptor.DecryptString("", 62582), reference);
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 63725),
			StringDecryptor.DecryptString("", 60580)
		};
		for (int k = 0; k < keys.Length; k++)
		{
			PdfObject value = dictionary[keys[k]];
			if (value != null) w.Set(keys[k], value.Clone());
		}
		ColorNode h = new ColorNode(w, document);
		// Children are added only when the marker key exists; the same child objects are added to
		// the copy's Children.
		if (dictionary[StringDecryptor.DecryptString("", 62546)] != null)
		{
			for (int iq = 0; iq < Children.asao; iq++)
				h.Children.Add(Children[iq]);
		}
		return h;
	}

	internal override PdfDictionary GetDictionary() { return dictionary; }
}
