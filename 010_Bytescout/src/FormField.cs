using System;

internal class FormField : FormNode
{
	private readonly PdfDictionary dictionary;

	private FieldList options;

	private FieldSource source;

	/// <summary>
	/// Gets the type of this object.
	/// </summary>
	public override FieldType Type
	{
		get
		{
			return FieldType.Form;
		}
	}

	/// <summary>
	/// Gets the list of fields held by this object.
	/// </summary>
	public FieldList Options
	{
		get
		{
			if (options == null)
			{
				options = new FieldList(dictionary[StringDecryptor.DecryptString("TK\n\nK\n\nLKLQV\nKK\nKU", 63675)], base.Owner, dictionary, StringDecryptor.DecryptString("TK\nK\n\nLKLQV\nKK\nKU", 63675));
			}
			return options;
		}
	}

	/// <summary>
	/// Gets the target address of this object.
	/// </summary>
	public string Url
	{
		get
		{
			if (source == null)
			{
				PdfDictionary sourceDictionary = dictionary[StringDecryptor.DecryptString("KQ\n\nQKQWTU\nKVTUUQWTUUQ\nUQWTUUPTKT\n\nKT\nPKUQQ[Q", 59480)] as PdfDictionary;
				if (sourceDictionary == null)
				{
					return "";
				}
				source = new FieldSource(sourceDictionary);
			}
			return source.Url;
		}
	}

	/// <summary>
	/// Gets or sets flag bit 1.
	/// </summary>
	public bool ReadOnly
	{
		get
		{
			return GetFlag(1);
		}
		set
		{
			SetFlag(1, value);
		}
	}

	/// <summary>
	/// Gets or sets flag bit 2.
	/// </summary>
	public bool Required
	{
		get
		{
			return GetFlag(2);
		}
		set
		{
			SetFlag(2, value);
		}
	}

	/// <summary>
	/// Gets or sets flag bit 5.
	/// </summary>
	public bool NoToggleToOff
	{
		get
		{
			return GetFlag(5);
		}
		set
		{
			SetFlag(5, value);
		}
	}

	/// <summary>
	/// Gets or sets flag bit 7.
	/// </summary>
	public bool DoNotSpellCheck
	{
		get
		{
			return GetFlag(7);
		}
		set
		{
			SetFlag(7, value);
		}
	}

	/// <summary>
	/// Gets or sets flag bit 8.
	/// </summary>
	public bool DoNotScroll
	{
		get
		{
			return GetFlag(8);
		}
		set
		{
			SetFlag(8, value);
		}
	}

	/// <summary>
	/// Gets or sets flag bit 10.
	/// </summary>
	public bool Comb
	{
		get
		{
			return GetFlag(10);
		}
		set
		{
			SetFlag(10, value);
		}
	}

	/// <summary>
	/// Gets or sets flag bit 11.
	/// </summary>
	public bool RichText
	{
		get
		{
			return GetFlag(11);
		}
		set
		{
			SetFlag(11, value);
		}
	}

	/// <summary>
	/// Gets or sets the orientation, stored in flag bit 4.
	/// </summary>
	public Alignment2 Orientation
	{
		get
		{
			if (GetFlag(4))
			{
				return Alignment2.Horizontal;
			}
			return Alignment2.Vertical;
		}
		set
		{
			if (value == Alignment2.Horizontal)
			{
				SetFlag(4, true);
			}
			else
			{
				SetFlag(4, false);
			}
		}
	}

	/// <summary>
	/// Gets or sets the button style, stored in flag bits 3, 6 and 9.
	/// </summary>
	public ButtonType ButtonStyle
	{
		get
		{
			if (GetFlag(9))
			{
				return ButtonType.Pdf;
			}
			if (GetFlag(6))
			{
				return ButtonType.Xfdf;
			}
			if (GetFlag(3))
			{
				return ButtonType.Html;
			}
			return ButtonType.Fdf;
		}
		set
		{
			switch (value)
			{
			case ButtonType.Fdf:
				SetFlag(3, false);
				SetFlag(6, false);
				SetFlag(9, false);
				break;
			case ButtonType.Html:
				SetFlag(3, true);
				SetFlag(6, false);
				SetFlag(9, false);
				break;
			case ButtonType.Pdf:
				SetFlag(3, false);
				SetFlag(6, false);
				SetFlag(9, true);
				break;
			case ButtonType.Xfdf:
				SetFlag(3, false);
				SetFlag(6, true);
				SetFlag(9, false);
				break;
			}
		}
	}

	/// <summary>
	/// Gets or sets the flags as an unsigned integer.
	/// </summary>
	internal uint FieldFlags
	{
		get
		{
			return (uint)((dictionary[StringDecryptor.DecryptString("KP\n\nTUPQKKK\tQK\nKQUO\n", 58373)] as PdfNumber)?.ToDouble() ?? 0.0);
		}
		set
		{
			dictionary.Set(StringDecryptor.DecryptString("KQ\n\nORTPQPKTPQP[U\\QR\tKQUO\n", 59772), new PdfNumber(value));
		}
	}

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="url">
	/// The target URI.
	/// </param>
	public FormField(Uri url)
		: base((PdfDocument2)null)
	{
		if (url == null)
		{
			throw new ArgumentNullException();
		}
		dictionary = new PdfDictionary();
		dictionary.Set(StringDecryptor.DecryptString("KQ\n\nQKQ\nR", 61856), new PdfName(StringDecryptor.DecryptString("KP\n\nVQURP", 60003)));
		dictionary.Set(StringDecryptor.DecryptString("KQ\n\nQ\n\nKQ\nK\tKU", 60491), new PdfName(StringDecryptor.DecryptString("KP\n\nUSRVQ", 60967)));
		source = new UriSource(url);
		dictionary.Set(StringDecryptor.DecryptString("KQ\n\nQ\n\nKQ\nK\tKU", 59272), source.ToPdfObject());
	}

	internal FormField(PdfDictionary dictionary, PdfDocument2 document)
		: base(document)
	{
		this.dictionary = dictionary;
	}

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary copy = new PdfDictionary();
		copy.Set(StringDecryptor.DecryptString("KQUO\n\\KKKKT", 60927), new PdfName(StringDecryptor.DecryptString("KP\n\nVT ", 60730)));
		copy.Set(StringDecryptor.DecryptString("KQUO", 59024), new PdfName(StringDecryptor.DecryptString("KP\n\nPT\\", 62770)));
		PdfObject value = dictionary[StringDecryptor.DecryptString("KP\n\nUQTQVTPTPPQ", 60358)];
		if (value != null)
		{
			copy.Set(StringDecryptor.DecryptString("KP\n\nUQTQVTPTPPQ", 60358), value);
		}
		string[] array = new string[2]
		{
			StringDecryptor.DecryptString("KP\n\nRKTUVQ", 58707),
			StringDecryptor.DecryptString("KP\n\nURTQVQ", 59397)
		};
		foreach (string text in array)
		{
			PdfObject entry = dictionary[text];
			if (entry != null)
			{
				copy.Set(text, entry.Clone());
			}
		}
		FormField field = new FormField(copy, document);
		PdfObject children = dictionary[StringDecryptor.DecryptString("KP\n\nTUREOU", 61210)];
		if (children != null)
		{
			for (int j = 0; j < Children.Count; j++)
			{
				field.Children.Add(Children[j]);
			}
		}
		return field;
	}

	internal override void SetOwner(PdfDocument2 document)
	{
		base.SetOwner(document);
		if (options != null)
		{
			options.Parent = document;
		}
	}

	internal override PdfDictionary GetDictionary()
	{
		return dictionary;
	}

	private bool GetFlag(byte bit)
	{
		return (FieldFlags >> (int)(bit - 1)) % 2u != 0;
	}

	private void SetFlag(byte bit, bool value)
	{
		if (value)
		{
			FieldFlags |= (uint)(1 << bit - 1);
		}
		else
		{
			FieldFlags &= (uint)(-1 ^ (1 << bit - 1));
		}
	}
}
