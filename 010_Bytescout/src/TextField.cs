using System;
using System.Text;

internal class TextField : FormNode
{
	private readonly PdfDictionary dictionary;

	/// <summary>
	/// Gets the type of this object.
	/// </summary>
	public override FieldType Type
	{
		get
		{
			return FieldType.Text;
		}
	}

	/// <summary>
	/// Gets or sets the text value of this object.
	/// </summary>
	public string Value
	{
		get
		{
			PdfString text = dictionary[StringDecryptor.DecryptString("KTSVU QUKKKW", 58314)] as PdfString;
			if (text != null)
			{
				return text.DecodeText();
			}
			return "";
		}
		set
		{
			if ((object)value == null)
			{
				value = "";
			}
			dictionary.Set(StringDecryptor.DecryptString("PRQPWTQTPQPPTU ", 61085), new PdfString(Encoding.ASCII.GetBytes(value), false));
		}
	}

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="nameUri">
	/// The URI value.
	/// </param>
	public TextField(Uri nameUri)
		: base((PdfDocument2)null)
	{
		if (nameUri == null)
		{
			throw new ArgumentNullException();
		}
		dictionary = new PdfDictionary();
		dictionary.Set(StringDecryptor.DecryptString("KRQPWT ", 61370), new PdfName(StringDecryptor.DecryptString("KRQPWQ", 62007)));
		dictionary.Set(StringDecryptor.DecryptString("KQX", 57874), new PdfName(StringDecryptor.DecryptString("KRQPWQ\\[", 61551)));
		dictionary.Set(StringDecryptor.DecryptString("KRQPWQ\\[", 61551), new PdfString(Encoding.ASCII.GetBytes(nameUri.AbsoluteUri), false));
	}

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	/// <param name="nameString">
	/// The string value.
	/// </param>
	public TextField(string nameString)
		: base((PdfDocument2)null)
	{
		if ((object)nameString == null)
		{
			throw new ArgumentNullException();
		}
		dictionary = new PdfDictionary();
		dictionary.Set(StringDecryptor.DecryptString("POQPY", 60597), new PdfName(StringDecryptor.DecryptString("KRQPWP", 59873)));
		dictionary.Set(StringDecryptor.DecryptString("KQX\tKQ\n", 62665), new PdfName(StringDecryptor.DecryptString("KRQPWR", 62815)));
		dictionary.Set(StringDecryptor.DecryptString("KRQPWR", 62815), new PdfString(Encoding.ASCII.GetBytes(nameString), false));
	}

	internal TextField(PdfDictionary dictionary, PdfDocument2 document)
		: base(document)
	{
		this.dictionary = dictionary;
	}

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary copy = new PdfDictionary();
		copy.Set(StringDecryptor.DecryptString("ORR\\S", 63313), new PdfName(StringDecryptor.DecryptString("KP\n\nTVR", 62746)));
		copy.Set(StringDecryptor.DecryptString("PUPV\n", 58128), new PdfName(StringDecryptor.DecryptString("KP\n\nUVP", 62132)));
		string[] array = new string[2]
		{
			StringDecryptor.DecryptString("KP\n\nUVP", 62132),
			StringDecryptor.DecryptString("ORR`Y", 61630)
		};
		foreach (string text in array)
		{
			PdfObject entry = dictionary[text];
			if (entry != null)
			{
				copy.Set(text, entry.Clone());
			}
		}
		TextField field = new TextField(copy, document);
		PdfObject children = dictionary[StringDecryptor.DecryptString("KRQPWU ", 62863)];
		if (children != null)
		{
			for (int j = 0; j < Children.Count; j++)
			{
				field.Children.Add(Children[j]);
			}
		}
		return field;
	}

	internal override PdfDictionary GetDictionary()
	{
		return dictionary;
	}
}
