/*
 * Wraps a PdfDictionary2 and exposes rotation, border and background colors and three caption
 * strings as typed properties. Each get and set converts through PdfEnumMapper or PdfString, and
 * nothing is cached in fields. Assigning null to a color, or null or an empty string to a caption,
 * removes the entry instead of storing an empty value. GetStore hands out the live dictionary, so
 * edits made through it and through the properties reach the same entries. CloneKeys builds a
 * separate dictionary from a source one.
 */
using System;

internal class AnnotationMetadata
{
	/// <summary>
	/// Backing store that every property reads and writes directly; the dictionary constructor
	/// keeps the caller's reference rather than making its own.
	/// </summary>
	private readonly PdfDictionary2 _dictionary;

	public Bytescout.PDF.RotationAngle Rotation
	{
		get
		{
			return PdfEnumMapper.PdfNumberToRotationAngle(this._dictionary[StringLookup.agku("\0\0\0\0", 62398)] as PdfNumber);
		}
		set
		{
			this._dictionary.Set(StringLookup.agku("\0\0\0\0", 58748), PdfEnumMapper.RotationAngleToPdfNumber(value));
		}
	}

	public Bytescout.PDF.DeviceColor BorderColor
	{
		get
		{
			// A missing entry, an entry of another type or an empty array all read as null, so the
			// mapper is only reached with at least one component.
			PdfArray array = this._dictionary[StringLookup.agku("\0\0\0\0", 62017)] as PdfArray;
			if (array == null || array.Count == 0)
			{
				return null;
			}
			return PdfEnumMapper.PdfArrayToDeviceColor(array);
		}
		set
		{
			if (value == null)
			{
				this._dictionary.Remove(StringLookup.agku("\0\0\0\0", 62991));
			}
			else
			{
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 62991), PdfEnumMapper.DeviceColorToPdfArray(value));
			}
		}
	}

	public Bytescout.PDF.DeviceColor BackgroundColor
	{
		get
		{
			PdfArray array = this._dictionary[StringLookup.agku("\0\0\0\0", 62664)] as PdfArray;
			if (array == null || array.Count == 0)
			{
				return null;
			}
			return PdfEnumMapper.PdfArrayToDeviceColor(array);
		}
		set
		{
			if (value == null)
			{
				this._dictionary.Remove(StringLookup.agku("\0\0\0\0", 60378));
			}
			else
			{
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 60378), PdfEnumMapper.DeviceColorToPdfArray(value));
			}
		}
	}

	public string NormalCaption
	{
		get
		{
			// An absent entry, or one that is not a PdfString, reads as an empty string and never
			// null, so a caption cleared by the setter reads back as empty.
			PdfString text = this._dictionary[StringLookup.agku("\0\0\0\0", 57898)] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			return string.Empty;
		}
		set
		{
			if (String.IsNullOrEmpty(value))
			{
				this._dictionary.Remove(StringLookup.agku("\0\0\0\0", 59671));
			}
			else
			{
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 59671), new PdfString(value, false));
			}
		}
	}

	public string RolloverCaption
	{
		get
		{
			PdfString text = this._dictionary[StringLookup.agku("\0\0\0\0", 62647)] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			return string.Empty;
		}
		set
		{
			if (String.IsNullOrEmpty(value))
			{
				this._dictionary.Remove(StringLookup.agku("\0\0\0\0", 60630));
			}
			else
			{
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 60630), new PdfString(value, false));
			}
		}
	}

	public string AlternateCaption
	{
		get
		{
			PdfString text = this._dictionary[StringLookup.agku("\0\0\0\0", 60428)] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			return string.Empty;
		}
		set
		{
			if (String.IsNullOrEmpty(value))
			{
				this._dictionary.Remove(StringLookup.agku("\0\0\0\0", 57396));
			}
			else
			{
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 57396), new PdfString(value, false));
			}
		}
	}

	internal AnnotationMetadata()
	{
		this._dictionary = new PdfDictionary2();
	}

	internal AnnotationMetadata(PdfDictionary2 dictionary)
	{
		this._dictionary = dictionary;
	}

	internal PdfDictionary2 GetStore()
	{
		return this._dictionary;
	}

	/// <summary>
	/// Copies a fixed set of entries from b into a new dictionary: eight keys cloned with
	/// IChainNode.Clone, then three entries copied through GraphicsTemplate.CloneForExport. Keys
	/// missing from b are skipped, and entries outside these lists are not carried over.
	/// </summary>
	internal static PdfDictionary2 CloneKeys(PdfDictionary2 b)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] keys = new string[]
		{
			StringLookup.agku("\0\0\0\0", 59642),
			StringLookup.agku("\0\0\0\0", 58451),
			StringLookup.agku("\0\0\0\0", 61048),
			StringLookup.agku("\0\0\0\0", 59496),
			StringLookup.agku("\0\0\0\0", 59171),
			StringLookup.agku("\0\0\0\0", 63374),
			StringLookup.agku("\0\0\0\0", 60431),
			StringLookup.agku("\0\0\0\0", 58236)
		};
		for (int i = 0; i < keys.Length; i++)
		{
			IChainNode node = b[keys[i]];
			if (node != null)
			{
				result.Set(keys[i], node.Clone());
			}
		}
		string[] streamKeys = new string[]
		{
			StringLookup.agku("\0\0\0\0", 61266),
			StringLookup.agku("\0\0\0\0", 62088),
			StringLookup.agku("\0\0\0\0", 62999)
		};
		for (int j = 0; j < streamKeys.Length; j++)
		{
			// Only PdfStream values are copied here; a value of any other type under these keys is
			// left out of the result.
			PdfStream stream = b[streamKeys[j]] as PdfStream;
			if (stream != null)
			{
				result.Set(streamKeys[j], Bytescout.PDF.GraphicsTemplate.CloneForExport(stream));
			}
		}
		return result;
	}
}
