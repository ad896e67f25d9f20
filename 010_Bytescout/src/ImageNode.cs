using System;

class ImageNode : FormNode
{
	private readonly PdfDictionary dictionary;
	private SoundFile image;

	public override FieldType Type { get { return FieldType.Image; } }

	public SoundFile Image
	{
		get
		{
			if (image == null)
			{
				LoadImage();
			}
			return image;
		}
	}

	public float Opacity
	{
		get
		{
			PdfNumber number = dictionary[StringDecryptor.DecryptString("", 59568)] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.amvh();
		}
		set
		{
			if (value < -1f || value > 1f) throw new RangeException();
			dictionary.amtv(StringDecryptor.DecryptString("", 57588), new PdfNumber(value));
		}
	}

	public bool Flipped
	{
		get
		{
			PdfBoolean flag = dictionary[StringDecryptor.DecryptString("", 60171)] as PdfBoolean;
			if (flag == null)
			{
				return false;
			}
			return flag.amtq();
		}
		set { dictionary.amtv(StringDecryptor.DecryptString("", 63519), new PdfBoolean(value)); }
	}

	public bool Bordered
	{
		get
		{
			PdfBoolean flag = dictionary[StringDecryptor.DecryptString("", 60705)] as PdfBoolean;
			if (flag == null)
			{
				return false;
			}
			return flag.amtq();
		}
		set { dictionary.amtv(StringDecryptor.DecryptString("", 59586), new PdfBoolean(value)); }
	}

	public bool Smooth
	{
		get
		{
			PdfBoolean flag = dictionary[StringDecryptor.DecryptString("", 60021)] as PdfBoolean;
			if (flag == null)
			{
				return false;
			}
			return flag.amtq();
		}
		set { dictionary.amtv(StringDecryptor.DecryptString("", 60922), new PdfBoolean(value)); }
	}

	public ImageNode(SoundFile image) : base(null)
	{
		if (image == null) throw new System.ArgumentNullException();
		dictionary = new PdfDictionary();
		dictionary.amtv(StringDecryptor.DecryptString("", 60403), new PdfName(StringDecryptor.DecryptString("", 61687)));
		dictionary.amtv(StringDecryptor.DecryptString("", 61920), new PdfName(StringDecryptor.DecryptString("", 63680)));
		dictionary.amtv(StringDecryptor.DecryptString("", 63680), image.GetStore());
		this.image = image;
	}

	internal ImageNode(PdfDictionary dictionary, PdfDocument2 document) : base(document) { this.dictionary = dictionary; }

	internal override FormNode CopyFor(PdfDocument2 document)
	{
		PdfDictionary w = new PdfDictionary();
		w.amtv(StringDecryptor.DecryptString("", 60540), new PdfName(StringDecryptor.DecryptString("", 58569)));
		w.amtv(StringDecryptor.DecryptString("", 57735), new PdfName(StringDecryptor.DecryptString("", 62488)));
		PdfObject content = dictionary[StringDecryptor.DecryptString("", 62488)];
		if (content != null) w.amtv(StringDecryptor.DecryptString("", 62488), content);
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 63168),
			StringDecryptor.DecryptString("", 59586),
			StringDecryptor.DecryptString("", 63083),
			StringDecryptor.DecryptString("", 57714)
		};
		for (int k = 0; k < keys.Length; k++)
		{
			PdfObject value = dictionary[keys[k]];
			if (value != null) w.amtv(keys[k], value.Clone());
		}
		ImageNode ul = new ImageNode(w, document);
		if (dictionary[StringDecryptor.DecryptString("", 61233)] != null)
		{
			for (int iq = 0; iq < Children.asao; iq++)
				ul.Children.Add(Children[iq]);
		}
		return ul;
	}

	internal override PdfDictionary GetDictionary() { return dictionary; }

	private void LoadImage()
	{
		PdfStream c = dictionary[StringDecryptor.DecryptString("", 59751)] as PdfStream;
		if (c == null) return;
		image = new SoundFile(c);
	}
}
