/*
 * Exposes a border-effect dictionary's effect name and intensity, and raises the internal Changed
 * event with the instance after each successful set so that an owner can react.
 */
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class AnnotationBorderEffect
	{
		private readonly PdfDictionary2 _dictionary;

		public BorderEffect Effect
		{
			get
			{
				return PdfEnumMapper.PdfNameToBorderEffect(this._dictionary[StringLookup.agku("\0\0\0\0", 60450)] as PdfName2);
			}
			set
			{
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 63717), PdfEnumMapper.BorderEffectToPdfName(value));
				if (this.Changed != null)
				{
					this.Changed(this);
				}
			}
		}

		public float Intensity
		{
			get
			{
				// A missing or non-numeric entry reads as 0.
				PdfNumber number = this._dictionary[StringLookup.agku("\0\0\0\0", 63513)] as PdfNumber;
				if (number == null)
				{
					return 0f;
				}
				return (float)number.GetValue();
			}
			set
			{
				// Intensity must lie between 0 and 2 inclusive; 2.5 or -0.1 throws before the
				// dictionary is touched, and Changed is not raised.
				if (value < 0f || value > 2f)
				{
					throw new PDFBorderEffectIntensityException();
				}
				this._dictionary.Set(StringLookup.agku("\0\0\0\0", 63356), new PdfNumber(value));
				if (this.Changed != null)
				{
					this.Changed(this);
				}
			}
		}

		internal event CancelCallback Changed;

		internal AnnotationBorderEffect()
		{
			this._dictionary = new PdfDictionary2();
		}

		internal AnnotationBorderEffect(PdfDictionary2 dictionary)
		{
			this._dictionary = dictionary;
		}

		internal PdfDictionary2 GetStore()
		{
			return this._dictionary;
		}
	}
}
