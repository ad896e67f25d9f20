/// <summary>
/// Holds a PDF dictionary and exposes two typed entries, a name mapped to StringValue and a bounded
/// scale number. After each successful write it raises Changed with itself as sender.
/// </summary>
internal class DocumentState
{
	private readonly PdfDictionary store;

	internal event ActionChangedHandler Changed;

	public StringValue Label
	{
		get
		{
			return PdfEnumMapper.NameToVisibilityFlag(this.store[StringDecryptor.DecryptString("", 60827)] as PdfName);
		} 
		set
		{
			PdfDictionary dictionary = this.store;
			string key = StringDecryptor.DecryptString("", 58119);
			PdfName name = PdfEnumMapper.VisibilityFlagToName(value);
			dictionary.SetValue(key, name);
			// The loop runs at most once: it returns when no handler is attached and otherwise
			// breaks out to raise Changed.
			for (;;)
			{
				if (this.Changed != null)
				{
					break;
				}
				return;
			}
			this.Changed(this);
		}
	}

	public float Scale
	{
		get
		{
			PdfNumber number = this.store[StringDecryptor.DecryptString("", 59405)] as PdfNumber;
			if (number == null)
			{
				// A missing or non-numeric entry reads as 0, which is also the lowest value the
				// setter accepts.
				return 0f;
			}
			return (float)number.GetValue();
		} 
		set
		{
			float scale = value;
			float minimum = 0f;
			// Accepts 0 through 2 inclusive; for example 2.5 or -0.1 throws before anything is
			// stored and no event is raised.
			bool invalid = scale < minimum || value > 2f;
			if (invalid)
			{
				throw new InvalidValueException();
			}
			this.store.SetValue(StringDecryptor.DecryptString("", 62259), new PdfNumber(value));
			if (this.Changed == null)
			{
				return;
			}
			this.Changed(this);
		}
	}

	internal DocumentState()
	{
		this.store = new PdfDictionary();
	}

	internal DocumentState(PdfDictionary dictionary)
	{
		this.store = dictionary;
	}

	internal PdfDictionary GetStore()
	{
		return this.store;
	}
}
