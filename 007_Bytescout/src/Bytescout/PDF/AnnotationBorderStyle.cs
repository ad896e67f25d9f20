/*
 * Exposes a border-style dictionary's width, style name and dash pattern, reading and writing its
 * entries on demand and raising the internal Changed event after each set. Missing entries fall
 * back to a width of 1 and a dash pattern of [3]. CloneKeys builds a separate copy of the relevant
 * entries.
 */
using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class AnnotationBorderStyle
	{
		private readonly PdfDictionary2 _dictionary;

		public float Width
		{
			get
			{
				PdfNumber number = this._dictionary[StringLookup.agku("\0\0\0\0", 57662)] as PdfNumber;
				if (number == null)
				{
					return 1f;
				}
				return (float)number.GetValue();
			}
			set
			{
				// Zero is accepted; only a negative width throws, and the stored value stays
				// unchanged.
				if (value < 0f)
				{
					throw new ArgumentOutOfRangeException();
				}
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 58677), new PdfNumber(value));
				if (this.Changed != null)
				{
					this.Changed(this);
				}
			}
		}

		public BorderStyle Style
		{
			get
			{
				return PdfEnumMapper.PdfNameToBorderStyle(this._dictionary[StringLookup.agku("\0\0\0\0", 57721)] as PdfName2);
			}
			set
			{
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 59106), PdfEnumMapper.BorderStyleToPdfName(value));
				if (value == BorderStyle.Dashed)
				{
					// Switching to Dashed with no stored dash array writes a default [3] pattern
					// through the DashPattern setter, which raises Changed itself, so Changed
					// fires twice in that case; an existing dash array is kept.
					if (this._dictionary[StringLookup.agku("\0\0\0\0", 61318)] == null)
					{
						this.DashPattern = new DashPattern(new float[]
						{
							3f
						});
					}
				}
				if (this.Changed != null)
				{
					this.Changed(this);
				}
			}
		}

		public DashPattern DashPattern
		{
			get
			{
				PdfArray array = this._dictionary[StringLookup.agku("\0\0\0\0", 63284)] as PdfArray;
				if (array == null)
				{
					return new DashPattern(new float[]
					{
						3f
					});
				}
				// Elements are converted one by one; if any element is not a PdfNumber, as in [4,
				// name], the whole result falls back to [3] instead of a partial pattern.
				float[] pattern = new float[array.Count];
				for (int i = 0; i < array.Count; i++)
				{
					PdfNumber number = array[i] as PdfNumber;
					if (number == null)
					{
						return new DashPattern(new float[]
						{
							3f
						});
					}
					pattern[i] = (float)number.GetValue();
				}
				return new DashPattern(pattern);
			}
			set
			{
				if (value == null)
				{
					throw new NullReferenceException();
				}
				// A fresh PdfArray of PdfNumber values replaces any stored one, so the dictionary
				// holds numbers rather than a link to the pattern's float array.
				PdfArray array = new PdfArray();
				float[] pattern = value.GetPattern();
				for (int i = 0; i < pattern.Length; i++)
				{
					array.Add(new PdfNumber(pattern[i]));
				}
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 63271), array);
				if (this.Changed != null)
				{
					this.Changed(this);
				}
			}
		}

		internal event CompletionCallback Changed;

		internal AnnotationBorderStyle()
		{
			this._dictionary = new PdfDictionary2();
		}

		internal AnnotationBorderStyle(PdfDictionary2 dictionary)
		{
			this._dictionary = dictionary;
		}

		internal PdfDictionary2 GetStore()
		{
			return this._dictionary;
		}

		internal static PdfDictionary2 CloneKeys(PdfDictionary2 b)
		{
			PdfDictionary2 result = new PdfDictionary2();
			string[] keys = new string[]
			{
				StringLookup.agku("\0\0\0\0", 62793),
				StringLookup.agku("\0\0\0\0", 63004),
				StringLookup.agku("\0\0\0\0", 61861)
			};
			for (int i = 0; i < keys.Length; i++)
			{
				IChainNode node = b[keys[i]];
				if (node != null)
				{
					result.Set(keys[i], node.Clone());
				}
			}
			// The array entry is rebuilt as a new PdfArray with each element passed through Clone,
			// rather than being set to the same array object.
			PdfArray array = b[StringLookup.agku("\0\0\0\0", 59901)] as PdfArray;
			if (array != null)
			{
				PdfArray copy = new PdfArray();
				for (int j = 0; j < array.Count; j++)
				{
					copy.Add(array[j].Clone());
				}
				result.Set(StringLookup.agku("\0\0\0\0", 59901), copy);
			}
			return result;
		}
	}
}
