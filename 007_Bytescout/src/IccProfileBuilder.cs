/// <summary>
/// Builds a two-element PDF array: a name, then a stream holding the whole ICC profile, whose
/// dictionary gets a component count and an alternate name picked from the profile's color space
/// signature. Each constructor, whether it takes a stream, a byte array or a file path, follows the
/// same steps. Name and ComponentCount read elements 0 and 1, so they rely on that order of Add
/// calls.
/// </summary>
internal class IccProfileBuilder :
	PdfArray,
	IRanked
{
	public IccProfileBuilder(System.IO.Stream stream)
	{
		this.Add(new PdfName2(StringLookup.GetString("", 62958)));
		PdfStream profile = new PdfStream();
		// In the ICC header, bytes 16 to 19 hold the four-character color space signature; it
		// selects 4, 1 or 3 components, and an unmatched signature leaves the dictionary without
		// these entries.
		stream.Position = 16L;
		byte[] buffer = new byte[4];
		stream.Read(buffer, 0, buffer.Length);
		string colorSpace = ByteStringConverter.BytesToString(buffer);
		if (colorSpace == StringLookup.GetString("", 61885))
		{
			SetComponents(profile.Dictionary, 4, StringLookup.GetString("", 58298));
		}
		else if (colorSpace == StringLookup.GetString("", 63350))
		{
			SetComponents(profile.Dictionary, 1, StringLookup.GetString("", 60710));
		}
		else if (colorSpace == StringLookup.GetString("", 58753))
		{
			SetComponents(profile.Dictionary, 3, StringLookup.GetString("", 59551));
		}
		// Rewinds to offset 0 so the header is copied too; the stream must be seekable, since both
		// Position and Length are used.
		stream.Position = 0L;
		buffer = new byte[stream.Length];
		stream.Read(buffer, 0, buffer.Length);
		profile.GetStream().Write(buffer, 0, buffer.Length);
		this.Add(profile);
	}

	public IccProfileBuilder(byte[] data)
	{
		this.Add(new PdfName2(StringLookup.GetString("", 57472)));
		PdfStream profile = new PdfStream();
		byte[] buffer = new byte[4];
		// Copies header bytes 16 to 19 by hand, so data must hold at least 20 bytes or indexing
		// throws.
		for (int index = 16; index < 20; index++)
		{
			buffer[index - 16] = data[index];
		}

		string colorSpace = ByteStringConverter.BytesToString(buffer);
		if (colorSpace == StringLookup.GetString("", 62541))
		{
			SetComponents(profile.Dictionary, 4, StringLookup.GetString("", 62129));
		}
		else if (colorSpace == StringLookup.GetString("", 62316))
		{
			SetComponents(profile.Dictionary, 1, StringLookup.GetString("", 63295));
		}
		else if (colorSpace == StringLookup.GetString("", 57546))
		{
			SetComponents(profile.Dictionary, 3, StringLookup.GetString("", 58445));
		}
		// Here the whole caller array is written as the profile body, header included.
		profile.GetStream().Write(data, 0, data.Length);
		this.Add(profile);
	}

	public IccProfileBuilder(string fileName)
	{
		// The file is opened with the default read-write access and is closed by the using block
		// once the profile is copied.
		using (System.IO.FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.Open))
		{
			this.Add(new PdfName2(StringLookup.GetString("", 62624)));
			PdfStream profile = new PdfStream();
			file.Position = 16L;
			byte[] buffer = new byte[4];
			file.Read(buffer, 0, buffer.Length);
			string colorSpace = ByteStringConverter.BytesToString(buffer);
			if (colorSpace == StringLookup.GetString("", 61070))
			{
				SetComponents(profile.Dictionary, 4, StringLookup.GetString("", 59766));
			}
			else if (colorSpace == StringLookup.GetString("", 58520))
			{
				SetComponents(profile.Dictionary, 1, StringLookup.GetString("", 58871));
			}
			else if (colorSpace == StringLookup.GetString("", 61879))
			{
				SetComponents(profile.Dictionary, 3, StringLookup.GetString("", 59030));
			}
			file.Position = 0L;
			buffer = new byte[file.Length];
			file.Read(buffer, 0, buffer.Length);
			profile.GetStream().Write(buffer, 0, buffer.Length);
			this.Add(profile);
		}
	}

	public string Name
	{
		get
		{
			return (this[0] as PdfName2).GetValue();
		}
	}

	public int ComponentCount
	{
		get
		{
			// The PdfNumber value is cast to int, so a count such as 4 comes back as 4.
			return (int)((this[1] as PdfStream).Dictionary[StringLookup.GetString("", 63682)] as PdfNumber).GetValue();
		}
	}

	private void SetComponents(PdfDictionary2 dictionary, int count, string alternate)
	{
		dictionary.Set(StringLookup.GetString("", 58673), new PdfNumber(count));
		dictionary.Set(StringLookup.GetString("", 63339), new PdfName2(alternate));
	}
}
