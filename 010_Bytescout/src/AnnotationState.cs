/*
 * Wraps a PDF dictionary and exposes typed views of its entries: a number mapped to ShapeType, two
 * color arrays and three text strings. Each getter reads through PdfEnumMapper or PdfString
 * decoding, and each setter writes back into the same dictionary. Setters given null, or an empty
 * string for text, remove the entry instead of storing an empty value. The static
 * ExtractProperties builds a separate dictionary holding copies of a fixed set of entries taken
 * from another dictionary.
 */
using System;
internal class AnnotationState
{
	/// <summary>
	/// Every property reads and writes this dictionary directly, so when the instance is built from
	/// an existing dictionary, changes land in the caller's object.
	/// </summary>
	private readonly PdfDictionary store;
	public ShapeType Border
	{
		get
		{
			return PdfEnumMapper.NumberToPageRotation(this.store[StringDecryptor.DecryptString("", 61525)] as PdfNumber);
		} 
		set
		{
			this.store.SetValue(StringDecryptor.DecryptString("", 57592), PdfEnumMapper.PageRotationToNumber(value));
		}
	}

	public Brush2 Destination
	{
		get
		{
			PdfArray array = this.store[StringDecryptor.DecryptString("", 58028)] as PdfArray;
			// An empty array counts as absent, so this yields null both when the entry is missing
			// and when it holds zero elements.
			if (array == null || array.Count == 0)
			{
				return null;
			}
			return PdfEnumMapper.ArrayToPdfColor(array);
		} 
		set
		{
			if (value == null)
			{
				this.store.RemoveItem(StringDecryptor.DecryptString("", 60801));
				return;
			}
			this.store.SetValue(StringDecryptor.DecryptString("", 60801), PdfEnumMapper.PdfColorToArray(value));
		}
	}

	public Brush2 Action
	{
		get
		{
			PdfArray array = this.store[StringDecryptor.DecryptString("", 59797)] as PdfArray;
			if (array == null || array.Count == 0)
			{
				return null;
			}
			return PdfEnumMapper.ArrayToPdfColor(array);
		} 
		set
		{
			if (value == null)
			{
				this.store.RemoveItem(StringDecryptor.DecryptString("", 57995));
				return;
			}
			this.store.SetValue(StringDecryptor.DecryptString("", 57995), PdfEnumMapper.PdfColorToArray(value));
		}
	}

	public string Uri
	{
		get
		{
			PdfString text = this.store[StringDecryptor.DecryptString("", 61159)] as PdfString;
			if (text == null)
			{
				// A missing or non-string entry reads as "", and the setter removes the entry for
				// "" or null, so an empty value and an absent one cannot be told apart.
				return "";
			}
			return text.DecodeText();
		} 
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				this.store.RemoveItem(StringDecryptor.DecryptString("", 60220));
				return;
			}
			this.store.SetValue(StringDecryptor.DecryptString("", 60220), new PdfString(value, false));
		}
	}

	public string Target
	{
		get
		{
			PdfString text = this.store[StringDecryptor.DecryptString("", 63353)] as PdfString;
			if (text == null)
			{
				return "";
			}
			return text.DecodeText();
		} 
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				this.store.RemoveItem(StringDecryptor.DecryptString("", 60580));
				return;
			}
			this.store.SetValue(StringDecryptor.DecryptString("", 60580), new PdfString(value, false));
		}
	}

	public string Contents
	{
		get
		{
			PdfString text = this.store[StringDecryptor.DecryptString("", 61809)] as PdfString;
			if (text == null)
			{
				return "";
			}
			return text.DecodeText();
		} 
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				this.store.RemoveItem(StringDecryptor.DecryptString("", 60937));
				return;
			}
			this.store.SetValue(StringDecryptor.DecryptString("", 60937), new PdfString(value, false));
		}
	}

	internal AnnotationState()
	{
		this.store = new PdfDictionary();
	}

	internal AnnotationState(PdfDictionary dictionary)
	{
		this.store = dictionary;
	}

	internal PdfDictionary GetStore()
	{
		return this.store;
	}

	/// <summary>
	/// Copies a fixed list of entries from source into a new dictionary using each object's Clone,
	/// then copies three stream-valued entries through AppearanceBuilder.CopyStream. Keys absent
	/// from source are skipped, and so is a stream key whose value is not a PdfStream.
	/// </summary>
	internal static PdfDictionary ExtractProperties(PdfDictionary source)
	{
		PdfDictionary result = new PdfDictionary();
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 62746),
			StringDecryptor.DecryptString("", 57610),
			StringDecryptor.DecryptString("", 57446),
			StringDecryptor.DecryptString("", 58619),
			StringDecryptor.DecryptString("", 59075),
			StringDecryptor.DecryptString("", 57411),
			StringDecryptor.DecryptString("", 62104),
			StringDecryptor.DecryptString("", 58295)
		};
		int i = 0;
		while (i < keys.Length)
		{
			PdfObject value = source[keys[i]];
			if (value != null)
			{
				result.SetValue(keys[i], value.Clone());
			}
			i++;
		}
		string[] streamKeys = new string[]
		{
			StringDecryptor.DecryptString("", 60305),
			StringDecryptor.DecryptString("", 58171),
			StringDecryptor.DecryptString("", 60176)
		};
		int j = 0;
		while (j < streamKeys.Length)
		{
			PdfStream stream = source[streamKeys[j]] as PdfStream;
			if (stream != null)
			{
				result.SetValue(streamKeys[j], AppearanceBuilder.CopyStream(stream));
			}
			j++;
		}
		return result;
	}
}
