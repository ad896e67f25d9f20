/*
 * Wraps a PdfDictionary2 and exposes typed properties over its entries. Each getter looks up a key
 * and casts the value, and each setter writes through Set. A missing or wrongly typed entry reads
 * as an empty string, LoadState.Unspecified or null. The parameterless constructor starts a new
 * dictionary with one name entry, while the other adopts an existing dictionary; GetDictionary
 * returns it so subclasses can add entries.
 */
using System;
using System.Text;

internal class PdfDictionary
{
	private readonly PdfDictionary2 dictionary;

	public string Title
	{
		get
		{
			// Title is decoded from raw bytes with the system default code page, the same encoding
			// the setter uses.
			PdfString str = dictionary[StringLookup.agku("", 61458)] as PdfString;
			if (str == null)
			{
				return "";
			}
			byte[] bytes = str.GetBytes();
			return Encoding.Default.GetString(bytes);
		}
		internal set
		{
			dictionary.Set(StringLookup.agku("", 62670), new PdfString(Encoding.Default.GetBytes(value), false));
		}
	}

	internal LoadState Flags
	{
		get
		{
			PdfName2 name = dictionary[StringLookup.agku("", 61379)] as PdfName2;
			if (name == null)
			{
				return LoadState.Unspecified;
			}
			// The stored name becomes a LoadState through PdfEnumMapper, and the setter maps it
			// back the same way.
			return PdfEnumMapper.StringToStreamKind(name.GetValue());
		}
		set
		{
			dictionary.Set(StringLookup.agku("", 59686), new PdfName2(PdfEnumMapper.StreamKindToString(value)));
		}
	}

	internal string Text
	{
		get
		{
			PdfString str = dictionary[StringLookup.agku("", 57739)] as PdfString;
			if (str == null)
			{
				return "";
			}
			return str.GetText();
		}
		set
		{
			// If TextHelper.ContainsWideChar reports true, the string itself goes to PdfString.
			// Otherwise its default-code-page bytes are stored.
			if (TextHelper.ContainsWideChar(value))
			{
				dictionary.Set(StringLookup.agku("", 59970), new PdfString(value, false));
				return;
			}
			dictionary.Set(StringLookup.agku("", 59970), new PdfString(Encoding.Default.GetBytes(value), false));
		}
	}

	internal PdfDictionary2 Dictionary
	{
		get
		{
			return dictionary[StringLookup.agku("", 61870)] as PdfDictionary2;
		}
		set
		{
			dictionary.Set(StringLookup.agku("", 62977), value);
		}
	}

	internal PdfString Stream
	{
		get
		{
			return dictionary[StringLookup.agku("", 59135)] as PdfString;
		}
		set
		{
			dictionary.Set(StringLookup.agku("", 58658), value);
		}
	}

	internal PdfDictionary()
	{
		dictionary = new PdfDictionary2();
		dictionary.Set(StringLookup.agku("", 62467), new PdfName2(StringLookup.agku("", 58832)));
	}

	internal PdfDictionary(PdfDictionary2 dictionary)
	{
		this.dictionary = dictionary;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}
}
