internal class ChoiceField : FormNode
{
	private PdfDictionary dictionary;

	/// <summary>
	/// Gets the type of this object.
	/// </summary>
	public override FieldType Type
	{
		get
		{
			return FieldType.Choice;
		}
	}

	internal ChoiceField(PdfDictionary dictionary, PdfDocument2 document)
		: base(document)
	{
		this.dictionary = dictionary;
	}

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary copy = new PdfDictionary();
		copy.Set(StringDecryptor.DecryptString("ORR\\\nQTTQU", 58053), new PdfName(StringDecryptor.DecryptString("ORR`W", 59988)));
		copy.Set(StringDecryptor.DecryptString("OSTP", 62972), new PdfName(StringDecryptor.DecryptString("ORR`V", 59157)));
		PdfObject value = dictionary[StringDecryptor.DecryptString("ORR`U\tKU", 60500)];
		if (value != null)
		{
			copy.Set(StringDecryptor.DecryptString("ORR`U\tKU", 60500), value);
		}
		string[] array = new string[2]
		{
			StringDecryptor.DecryptString("ORR`UQ\nTQT", 57787),
			StringDecryptor.DecryptString("ORR`U KQQ", 62166)
		};
		foreach (string text in array)
		{
			PdfObject entry = dictionary[text];
			if (entry != null)
			{
				copy.Set(text, entry.Clone());
			}
		}
		ChoiceField field = new ChoiceField(copy, document);
		PdfObject children = dictionary[StringDecryptor.DecryptString("ORR`\tKU\n\nRQ", 62898)];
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
