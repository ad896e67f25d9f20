/*
 * Wraps a PDF dictionary with three border-like properties: a thickness number, a style name
 * mapped to BorderStyle2, and a dash array. Each successful write raises Modified. Choosing the
 * Dashed style fills in a default dash pattern when the checked entry is missing. CopyEntries
 * produces a separate dictionary with clones of three fixed entries and an element-by-element copy
 * of one array entry.
 */
using System;
internal class FormFieldState
{
	private readonly PdfDictionary store;

	internal event BorderChangedHandler Modified;

	public float Thickness
	{
		get
		{
			PdfNumber number = this.store[StringDecryptor.DecryptString("", 58893)] as PdfNumber;
			if (number == null)
			{
				// An absent or non-numeric entry reads as 1; zero is a valid stored width, since
				// the setter rejects only negatives.
				return 1f;
			}
			return (float)number.GetValue();
		} 
		set
		{
			bool negative = value < 0f;
			if (negative)
			{
				throw new System.ArgumentOutOfRangeException();
			}
			this.store.SetValue(StringDecryptor.DecryptString("", 62457), new PdfNumber(value));
			for (;;)
			{
				if (this.Modified != null)
				{
					break;
				}
				return;
			}
			this.Modified(this);
		}
	}

	public BorderStyle2 Caption
	{
		get
		{
			return PdfEnumMapper.NameToImageFormat(this.store[StringDecryptor.DecryptString("", 59623)] as PdfName);
		} 
		set
		{
			PdfDictionary dictionary = this.store;
			string key = StringDecryptor.DecryptString("", 59345);
			PdfName name = PdfEnumMapper.ImageFormatToName(value);
			dictionary.SetValue(key, name);
			BorderStyle2 style = value;
			if (style == BorderStyle2.Dashed)
			{
				bool missing = this.store[StringDecryptor.DecryptString("", 62132)] == null;
				if (missing)
				{
					// This goes through the Dashes setter, which raises Modified itself, so in
					// this case subscribers are notified twice.
					this.Dashes = new NonNegativeVector(new float[]
					{
						3f
					});
				}
			}
			if (this.Modified == null)
			{
				return;
			}
			this.Modified(this);
		}
	}

	public NonNegativeVector Dashes
	{
		get
		{
			PdfArray array = this.store[StringDecryptor.DecryptString("", 61378)] as PdfArray;
			NonNegativeVector result;
			// Falls back to a single dash of 3 when the entry is missing or any element is not a
			// number. For example, [2, 4] yields {2, 4}, while an array of 2 followed by a name
			// yields {3}.
			if (array != null)
			{
				float[] values = new float[array.Count];
				int index = 0;
				while (index < array.Count)
				{
					PdfNumber number = array[index] as PdfNumber;
					if (number != null)
					{
						values[index] = (float)number.GetValue();
					}
					else
					{
						result = new NonNegativeVector(new float[]
						{
							3f
						});
						return result;
					}
					index++;
				}
				result = new NonNegativeVector(values);
			}
			else
			{
				result = new NonNegativeVector(new float[]
				{
					3f
				});
			}
			return result;
		} 
		set
		{
			bool isNull = value == null;
			if (isNull)
			{
				throw new System.NullReferenceException();
			}
			// Each value becomes its own PdfNumber in a fresh array that replaces whatever the
			// entry held before.
			PdfArray array = new PdfArray();
			float[] values = value.GetValues();
			int index = 0;
			while (index < values.Length)
			{
				array.AddItem(new PdfNumber(values[index]));
				index++;
			}
			this.store.SetValue(StringDecryptor.DecryptString("", 58837), array);
			if (this.Modified == null)
			{
				return;
			}
			this.Modified(this);
		}
	}

	internal FormFieldState()
	{
		this.store = new PdfDictionary();
	}

	internal FormFieldState(PdfDictionary dictionary)
	{
		this.store = dictionary;
	}

	internal PdfDictionary GetStore()
	{
		return this.store;
	}

	internal static PdfDictionary CopyEntries(PdfDictionary source)
	{
		PdfDictionary result = new PdfDictionary();
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 57511),
			StringDecryptor.DecryptString("", 60185),
			StringDecryptor.DecryptString("", 62925)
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
		PdfArray array = source[StringDecryptor.DecryptString("", 57389)] as PdfArray;
		if (array != null)
		{
			// Rebuilds the array so the result owns a new PdfArray with each element cloned,
			// rather than sharing the source array.
			PdfArray copy = new PdfArray();
			for (int j = 0; j < array.Count; j++)
			{
				copy.AddItem(array[j].Clone());
			}
			result.SetValue(StringDecryptor.DecryptString("", 57389), copy);
		}
		return result;
	}
}
