/*
 * Defines two form node types that wrap PDF dictionaries. TextNode2 keeps its text under "V",
 * which it reads back from either a string object or a stream. PathNode builds a file reference
 * through FileReferenceFactory when it is created in code, and loads one lazily as a FieldSource
 * when it wraps an existing dictionary. Both follow the same CopyFor pattern: a new dictionary
 * with Type Annot and a subtype, selected entries cloned, and children carried over when a marker
 * key is present.
 */
using System;
using System.Text;

class TextNode2 : FormNode
{
	private readonly PdfDictionary dictionary;

	public override FieldType Type { get { return FieldType.Text; } }

	/// <summary>
	/// 	<para>Gets or sets the text to be displayed.</para>
	/// </summary>
	public string Text
	{
		get
		{
			PdfObject c = dictionary["V"];
			if (c is PdfString)
			{
				return ((PdfString)c).DecodeText();
			}
			if (c is PdfStream)
			{
				((PdfStream)c).amuu();
				System.IO.Stream s = ((PdfStream)c).amuv();
				s.Position = 0;
				byte[] xx = new byte[s.Length];
				s.Read(xx, 0, xx.Length);
				// The bytes 254 and 255 (FE FF) are the UTF-16 big-endian byte order mark, which
				// is skipped. For example, FE FF 00 41 decodes to "A".
				if (xx.Length >= 2 && xx[0] == 254 && xx[1] == 255)
				{
					return Encoding.BigEndianUnicode.GetString(xx, 2, xx.Length - 2);
				}
				return ByteDecoder.ajjz(xx);
			}
			// A missing "V", or one that is neither a string nor a stream, reads as an empty
			// string.
			return "";
		}
		set
		{
			if (value == null)
			{
				// A null value is stored as an empty string, so after any set the getter finds a
				// string.
				value = "";
			}
			dictionary.Set("V", new PdfString(value, false));
		}
	}

	public TextNode2(string text) : base(null)
	{
		dictionary = new PdfDictionary();
		dictionary.Set("Subtype", new PdfName("Tx"));
		dictionary.Set("FT", new PdfName("Ch"));
		// Going through the setter turns a null text into "".
		Text = text;
	}

	internal TextNode2(PdfDictionary dictionary, PdfDocument2 document) : base(document) { this.dictionary = dictionary; }

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary w = new PdfDictionary();
		w.Set("Type", new PdfName("Annot"));
		w.Set("Subtype", new PdfName("Widget"));
		{
			PdfObject reshook0 = dictionary["V"];
			// Only "V" is cloned into the copy.
			if (reshook0 != null) w.Set("V", reshook0.Clone());
		}
		TextNode2 r = new TextNode2(w, document);
		{
			PdfObject reshook1 = dictionary["FT"];
			// Children are carried over only when the source has an "FT" entry.
			if (reshook1 != null)
			{
				for (int i = 0; i < Children.asao; i++)
					r.Children.Add(Children[i]);
			}
		}
		return r;
	}

	internal override PdfDictionary GetDictionary() { return dictionary; }
}

class PathNode : FormNode
{
	private readonly PdfDictionary dictionary;
	private FieldSource source;

	public override FieldType Type { get { return FieldType.Path; } }

	public string FilePath
	{
		get
		{
			// The source is loaded lazily. If the dictionary lacks the entry, FilePath returns ""
			// and tries the load again next time.
			if (source == null)
			{
				LoadSource();
			}
			if (source == null)
			{
				return "";
			}
			return source.atnp;
		}
	}

	public bool Enabled
	{
		get
		{
			// A missing or non-boolean entry reads as false.
			PdfBoolean flag = dictionary[StringDecryptor.DecryptString("", 61065)] as PdfBoolean;
			if (flag == null)
			{
				return false;
			}
			return flag.amtq();
		}
		set
		{
			dictionary.Set(StringDecryptor.DecryptString("", 62751), new PdfBoolean(value));
		}
	}

	public PathNode(string path) : base(null)
	{
		// A null path is treated as "".
		if (path == null) path = "";
		dictionary = new PdfDictionary();
		dictionary.Set(StringDecryptor.DecryptString("", 63514), new PdfName(StringDecryptor.DecryptString("", 62098)));
		dictionary.Set(StringDecryptor.DecryptString("", 59526), new PdfName(StringDecryptor.DecryptString("", 61511)));
		// The source is built here and its ajlk() result is written into the dictionary, so
		// FilePath never has to call LoadSource for a node made this way.
		source = new FileReferenceFactory(path);
		dictionary.Set(StringDecryptor.DecryptString("", 57347), source.ajlk());
	}

	internal PathNode(PdfDictionary dictionary, PdfDocument2 document) : base(document) { this.dictionary = dictionary; }

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary w = new PdfDictionary();
		w.Set(StringDecryptor.DecryptString("", 62483), new PdfName(StringDecryptor.DecryptString("", 62950)));
		w.Set(StringDecryptor.DecryptString("", 61344), new PdfName(StringDecryptor.DecryptString("", 59659)));
		PdfDictionary reference = dictionary[StringDecryptor.DecryptString("", 60428)] as PdfDictionary;
		// This dictionary is passed by reference without Clone; the four keys below are cloned.
		if (reference != null) w.Set(StringDecryptor.DecryptString("", 60428), reference);
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 63155),
			StringDecryptor.DecryptString("", 60377),
			StringDecryptor.DecryptString("", 63675),
			StringDecryptor.DecryptString("", 63457)
		};
		for (int k = 0; k < keys.Length; k++)
		{
			PdfObject value = dictionary[keys[k]];
			if (value != null) w.Set(keys[k], value.Clone());
		}
		PathNode r = new PathNode(w, document);
		// Children are carried over only when the marker key is present.
		if (dictionary[StringDecryptor.DecryptString("", 63061)] != null)
		{
			for (int i = 0; i < Children.asao; i++)
				r.Children.Add(Children[i]);
		}
		return r;
	}

	internal override PdfDictionary GetDictionary() { return dictionary; }

	private void LoadSource()
	{
		PdfDictionary c = dictionary[StringDecryptor.DecryptString("", 58675)] as PdfDictionary;
		// A missing entry, or one that is not a dictionary, leaves source null.
		if (c == null) return;
		source = new FieldSource(c);
	}
}
