internal class SignatureField : FormNode
{
	private readonly PdfDictionary dictionary;

	/// <summary>
	/// Gets the type of this object.
	/// </summary>
	public override FieldType Type
	{
		get
		{
			return FieldType.Signature;
		}
	}

	internal SignatureField(PdfDictionary dictionary, PdfDocument2 document)
		: base(document)
	{
		this.dictionary = dictionary;
	}

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary copy = new PdfDictionary();
		copy.Set(StringDecryptor.DecryptString("ORRR", 59292), new PdfName(StringDecryptor.DecryptString("KRQPP", 61370)));
		copy.Set(StringDecryptor.DecryptString("OUT ", 61935), new PdfName(StringDecryptor.DecryptString("KRQPQ", 57514)));
		PdfDictionary value = dictionary[StringDecryptor.DecryptString("KRQPQ", 57514)] as PdfDictionary;
		if (value != null)
		{
			copy.Set(StringDecryptor.DecryptString("KRQPQ", 57514), PdfSubsetCloner.CloneSubset(value));
		}
		SignatureField field = new SignatureField(copy, document);
		PdfObject children = dictionary[StringDecryptor.DecryptString("KRQPK", 63079)];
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
