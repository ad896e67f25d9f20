using System;
namespace Bytescout.PDF
{

public class SubmitFormAction : Action
{
	private readonly PdfDictionary2 dictionary;

	private FieldCollection options;

	private PdfDictionary source;

	/// <summary>
	/// Gets the type of this object.
	/// </summary>
	public override ActionType Type
	{
		get
		{
			return ActionType.SubmitForm;
		}
	}

	/// <summary>
	/// Gets the list of fields held by this object.
	/// </summary>
	public FieldCollection Options
	{
		get
		{
			if (options == null)
			{
				options = new FieldCollection(dictionary[StringLookup.Get("TK\n\nK\n\nLKLQV\nKK\nKU", 63675)], base.Document, dictionary, StringLookup.Get("TK\nK\n\nLKLQV\nKK\nKU", 63675));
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
				PdfDictionary2 sourceDictionary = dictionary[StringLookup.Get("KQ\n\nQKQWTU\nKVTUUQWTUUQ\nUQWTUUPTKT\n\nKT\nPKUQQ[Q", 59480)] as PdfDictionary2;
				if (sourceDictionary == null)
				{
					return "";
				}
				source = new PdfDictionary(sourceDictionary);
			}
			return source.Title;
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
	/// Gets or sets the submit method, stored in flag bit 4.
	/// </summary>
	public SubmitMethod Orientation
	{
		get
		{
			if (GetFlag(4))
			{
				return SubmitMethod.Get;
			}
			return SubmitMethod.Post;
		}
		set
		{
			if (value == SubmitMethod.Get)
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
	/// Gets or sets the submit data format, stored in flag bits 3, 6 and 9.
	/// </summary>
	public SubmitDataFormat ButtonStyle
	{
		get
		{
			if (GetFlag(9))
			{
				return SubmitDataFormat.PDF;
			}
			if (GetFlag(6))
			{
				return SubmitDataFormat.XFDF;
			}
			if (GetFlag(3))
			{
				return SubmitDataFormat.HTML;
			}
			return SubmitDataFormat.FDF;
		}
		set
		{
			switch (value)
			{
			case SubmitDataFormat.FDF:
				SetFlag(3, false);
				SetFlag(6, false);
				SetFlag(9, false);
				break;
			case SubmitDataFormat.HTML:
				SetFlag(3, true);
				SetFlag(6, false);
				SetFlag(9, false);
				break;
			case SubmitDataFormat.PDF:
				SetFlag(3, false);
				SetFlag(6, false);
				SetFlag(9, true);
				break;
			case SubmitDataFormat.XFDF:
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
			return (uint)((dictionary[StringLookup.Get("KP\n\nTUPQKKK\tQK\nKQUO\n", 58373)] as PdfNumber)?.GetValue() ?? 0.0);
		}
		set
		{
			dictionary.Set(StringLookup.Get("KQ\n\nORTPQPKTPQP[U\\QR\tKQUO\n", 59772), new PdfNumber(value));
		}
	}

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="url">
	/// The target URI.
	/// </param>
	public SubmitFormAction(Uri url)
		: base(null)
	{
		if (url == null)
		{
			throw new ArgumentNullException();
		}
		dictionary = new PdfDictionary2();
		dictionary.Set(StringLookup.Get("KQ\n\nQKQ\nR", 61856), new PdfName2(StringLookup.Get("KP\n\nVQURP", 60003)));
		dictionary.Set(StringLookup.Get("KQ\n\nQ\n\nKQ\nK\tKU", 60491), new PdfName2(StringLookup.Get("KP\n\nUSRVQ", 60967)));
		source = new UriAction(url);
		dictionary.Set(StringLookup.Get("KQ\n\nQ\n\nKQ\nK\tKU", 59272), source.GetDictionary());
	}

	internal SubmitFormAction(PdfDictionary2 dictionary, IDocumentAccessor document)
		: base(document)
	{
		this.dictionary = dictionary;
	}

	internal override Action CloneFor(IDocumentAccessor document)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		copy.Set(StringLookup.Get("KQUO\n\\KKKKT", 60927), new PdfName2(StringLookup.Get("KP\n\nVT ", 60730)));
		copy.Set(StringLookup.Get("KQUO", 59024), new PdfName2(StringLookup.Get("KP\n\nPT\\", 62770)));
		IChainNode value = dictionary[StringLookup.Get("KP\n\nUQTQVTPTPPQ", 60358)];
		if (value != null)
		{
			copy.Set(StringLookup.Get("KP\n\nUQTQVTPTPPQ", 60358), value);
		}
		string[] array = new string[2]
		{
			StringLookup.Get("KP\n\nRKTUVQ", 58707),
			StringLookup.Get("KP\n\nURTQVQ", 59397)
		};
		foreach (string text in array)
		{
			IChainNode entry = dictionary[text];
			if (entry != null)
			{
				copy.Set(text, entry.Clone());
			}
		}
		SubmitFormAction field = new SubmitFormAction(copy, document);
		IChainNode children = dictionary[StringLookup.Get("KP\n\nTUREOU", 61210)];
		if (children != null)
		{
			for (int j = 0; j < Next.Count; j++)
			{
				field.Next.Add(Next[j]);
			}
		}
		return field;
	}

	internal override void PropagateDocument(IDocumentAccessor document)
	{
		base.PropagateDocument(document);
		if (options != null)
		{
			options.Document = document;
		}
	}

	internal override PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}

	private bool GetFlag(byte bit)
	{
		return (FieldFlags >> (bit - 1)) % 2u != 0;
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
}
