/*
 * Defines two more form node types over PDF dictionaries. ShapeNode exposes a numeric flag as a
 * boolean and a lazily built FieldList over one of its entries. It also overrides SetOwner so that
 * a list already built follows the node to a new document. EmptyNode can only be built from an
 * existing dictionary. Both have a CopyFor that clones two entries into a fresh dictionary and
 * carries the children over when a marker key is present.
 */
using System;

class ShapeNode : FormNode
{
	private readonly PdfDictionary dictionary;
	private FieldList children;

	public override FieldType Type { get { return FieldType.Shape; } }

	public bool IsHidden
	{
		get
		{
			PdfNumber number = dictionary[StringDecryptor.DecryptString("", 60451)] as PdfNumber;
			// A missing entry, a non-number entry or 0 reads as false; any other number, such as
			// 2, reads as true.
			if (number == null || number.GetValue() == 0d)
			{
				return false;
			}
			return true;
		}
		set
		{
			// The flag is always written as exactly 1 or 0.
			if (value)
			{
				dictionary.Set(StringDecryptor.DecryptString("", 62640), new PdfNumber(1d));
				return;
			}
			dictionary.Set(StringDecryptor.DecryptString("", 62640), new PdfNumber(0d));
		}
	}

	public FieldList Children2
	{
		get
		{
			if (children == null)
			{
				// The list is built once, from the entry's current value, the node's Owner at that
				// moment, this dictionary and the key name. It is then cached, so later changes to
				// Owner reach it only through SetOwner.
				children = new FieldList(dictionary[StringDecryptor.DecryptString("", 57602)], Owner, dictionary, StringDecryptor.DecryptString("", 57602));
			}
			return children;
		}
	}

	public ShapeNode() : base(null)
	{
		dictionary = new PdfDictionary();
		dictionary.Set(StringDecryptor.DecryptString("", 60922), new PdfName(StringDecryptor.DecryptString("", 60174)));
		dictionary.Set(StringDecryptor.DecryptString("", 59159), new PdfName(StringDecryptor.DecryptString("", 62692)));
	}

	internal ShapeNode(PdfDictionary dictionary, PdfDocument2 document) : base(document) { this.dictionary = dictionary; }

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary w = new PdfDictionary();
		w.Set(StringDecryptor.DecryptString("", 57976), new PdfName(StringDecryptor.DecryptString("", 60480)));
		w.Set(StringDecryptor.DecryptString("", 62567), new PdfName(StringDecryptor.DecryptString("", 61787)));
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 63230),
			StringDecryptor.DecryptString("", 58675)
		};
		for (int k = 0; k < keys.Length; k++)
		{
			PdfObject value = dictionary[keys[k]];
			// Only entries present in the source are copied, and each one is cloned.
			if (value != null) w.Set(keys[k], value.Clone());
		}
		ShapeNode j = new ShapeNode(w, document);
		// The copy is filled through the base Children, not Children2, and only when the marker
		// key exists.
		if (dictionary[StringDecryptor.DecryptString("", 59778)] != null)
		{
			for (int y1 = 0; y1 < Children.asao; y1++)
				j.Children.Add(Children[y1]);
		}
		return j;
	}

	internal override void SetOwner(PdfDocument2 owner)
	{
		// The base update runs first. The list is updated only if Children2 has already built it;
		// otherwise it picks up Owner when it is first built.
		base.SetOwner(owner);
		if (children != null)
		{
			children.Parent = owner;
		}
	}

	internal override PdfDictionary GetDictionary() { return dictionary; }
}

class EmptyNode : FormNode
{
	private readonly PdfDictionary dictionary;

	public override FieldType Type { get { return FieldType.Empty; } }

	internal EmptyNode(PdfDictionary dictionary, PdfDocument2 document) : base(document) { this.dictionary = dictionary; }

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary w = new PdfDictionary();
		w.Set(StringDecryptor.DecryptString("", 63137), new PdfName(StringDecryptor.DecryptString("", 57763)));
		w.Set(StringDecryptor.DecryptString("", 57918), new PdfName(StringDecryptor.DecryptString("", 57537)));
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 62528),
			StringDecryptor.DecryptString("", 60904)
		};
		for (int k = 0; k < keys.Length; k++)
		{
			PdfObject value = dictionary[keys[k]];
			// Each of the two keys is copied only if present, and each one is cloned.
			if (value != null) w.Set(keys[k], value.Clone());
		}
		EmptyNode j = new EmptyNode(w, document);
		// Children are carried over only when the marker key is present, and the same child
		// objects are added.
		if (dictionary[StringDecryptor.DecryptString("", 59351)] != null)
		{
			for (int y1 = 0; y1 < Children.asao; y1++)
				j.Children.Add(Children[y1]);
		}
		return j;
	}

	internal override PdfDictionary GetDictionary() { return dictionary; }
}
