/*
 * Defines two form node types, each a thin wrapper over a PDF dictionary. ReferenceNode stores its
 * Size as the "Q" name, which PdfEnumMapper converts. GroupNode has only the internal constructor,
 * so it comes only from dictionaries already in a document. Each CopyFor builds a new dictionary
 * for the target document, clones selected entries from the source, and adds this node's children
 * only when a marker key exists.
 */
using System;

class ReferenceNode : FormNode
{
	private readonly PdfDictionary dictionary;

	public override FieldType Type { get { return FieldType.Reference; } }

	public SizeValue Size
	{
		// The "Q" name read from the dictionary is turned back into a SizeValue by the mapper; the
		// setter stores the reverse mapping.
		get { return PdfEnumMapper.NameToPdfAnchor(dictionary["Q"] as PdfName); }
		set { dictionary.Set("Q", PdfEnumMapper.PdfAnchorToName(value)); }
	}

	public ReferenceNode(SizeValue size) : base(null)
	{
		dictionary = new PdfDictionary();
		dictionary.Set(StringDecryptor.DecryptString("", 58710), new PdfName(StringDecryptor.DecryptString("", 63406)));
		dictionary.Set(StringDecryptor.DecryptString("", 60438), new PdfName(StringDecryptor.DecryptString("", 59960)));
		// Going through the setter stores the size as the mapped name.
		Size = size;
	}

	internal ReferenceNode(PdfDictionary dictionary, PdfDocument2 document) : base(document) { this.dictionary = dictionary; }

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary w = new PdfDictionary();
		w.Set(StringDecryptor.DecryptString("", 63253), new PdfName(StringDecryptor.DecryptString("", 61992)));
		w.Set(StringDecryptor.DecryptString("", 61283), new PdfName(StringDecryptor.DecryptString("", 59357)));
		PdfObject c = dictionary[StringDecryptor.DecryptString("", 60865)];
		// Only this one entry is cloned into the copy, besides the two fixed names.
		if (c != null) w.Set(StringDecryptor.DecryptString("", 60865), c.Clone());
		ReferenceNode m = new ReferenceNode(w, document);
		if (dictionary[StringDecryptor.DecryptString("", 58494)] != null)
		{
			for (int iq = 0; iq < Children.asao; iq++)
				m.Children.Add(Children[iq]);
		}
		return m;
	}

	internal override PdfDictionary GetDictionary() { return dictionary; }
}

class GroupNode : FormNode
{
	private readonly PdfDictionary dictionary;

	public override FieldType Type { get { return FieldType.Group; } }

	internal GroupNode(PdfDictionary dictionary, PdfDocument2 document) : base(document) { this.dictionary = dictionary; }

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary w = new PdfDictionary();
		w.Set(StringDecryptor.DecryptString("", 63621), new PdfName(StringDecryptor.DecryptString("", 63285)));
		w.Set(StringDecryptor.DecryptString("", 62969), new PdfName(StringDecryptor.DecryptString("", 60336)));
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 60034),
			StringDecryptor.DecryptString("", 57671),
			StringDecryptor.DecryptString("", 62046),
			StringDecryptor.DecryptString("", 58177)
		};
		for (int k = 0; k < keys.Length; k++)
		{
			// Each of the four keys is copied only if present, and each one is cloned.
			PdfObject value = dictionary[keys[k]];
			if (value != null) w.Set(keys[k], value.Clone());
		}
		GroupNode m = new GroupNode(w, document);
		if (dictionary[StringDecryptor.DecryptString("", 58002)] != null)
		{
			for (int iq = 0; iq < Children.asao; iq++)
				m.Children.Add(Children[iq]);
		}
		return m;
	}

	internal override PdfDictionary GetDictionary() { return dictionary; }
}
