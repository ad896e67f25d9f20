using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Bytescout.PDF
{
	///
	/// <summary>
	/// Represents activation parameters for movie
	/// </summary>
	///
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class MovieActivation
	{
		private readonly PdfDictionary2 dictionary;

		///
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///<summary>
		/// Specifies a relative speed at which to play the movie
		/// 1.0f: for normal playback speed
		/// 0.5f: for half playback speed
		/// -1.0f: for reverse playback speed at normal speed
		/// etc...
		/// </summary>
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///
		public float Speed
		{
			get
			{
				PdfNumber number = dictionary[StringLookup.agku("", 60683)] as PdfNumber;
				if (number == null)
				{
					return 1f;
				}
				return (float)number.GetValue();
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 59160), new PdfNumber(value));
			}
		}

		///
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///<summary>
		/// Specifies the volume at which the movie is played. By default 1.0f
		/// 0.0f: Silent
		/// 1.0f: Full volume
		/// </summary>
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///
		public float Volume
		{
			get
			{
				PdfNumber number = dictionary[StringLookup.agku("", 62597)] as PdfNumber;
				if (number == null)
				{
					return 1f;
				}
				return (float)number.GetValue();
			}
			set
			{
				if (value < -1f || value > 1f)
				{
					throw new PDFVolumeException();
				}
				dictionary.Set(StringLookup.agku("", 60947), new PdfNumber(value));
			}
		}

		///
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///<summary>
		/// A flag specifying whether to display a movie controller bar while the movie is playing.
		/// The controller bar, if present, shall be displayed at the bottom of the movie’s rectangle, with a background of unspecified color.
		/// </summary>
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///
		public bool ShowControls
		{
			get
			{
				PdfBoolean flag = dictionary[StringLookup.agku("", 61468)] as PdfBoolean;
				if (flag == null)
				{
					return false;
				}
				return flag.GetValue();
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 62091), new PdfBoolean(value));
			}
		}

		///
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///<summary>
		/// Specifies how to play the movie
		/// </summary>
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///
		public MoviePlayMode PlayMode
		{
			get
			{
				return PdfEnumMapper.PdfNameToMoviePlayMode(dictionary[StringLookup.agku("", 59062)] as PdfName2);
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 62924), PdfEnumMapper.MoviePlayModeToPdfName(value));
			}
		}

		///
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///<summary>
		/// Specifies whether playback of the movie is synchronized with the display of the annotation.
		/// </summary>
		///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///
		public bool Synchronous
		{
			get
			{
				PdfBoolean flag = dictionary[StringLookup.agku("", 59686)] as PdfBoolean;
				if (flag == null)
				{
					return false;
				}
				return flag.GetValue();
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 59501), new PdfBoolean(value));
			}
		}

		internal float ScaleX
		{
			get
			{
				return GetPairValue(StringLookup.agku("", 61070), 0);
			}
			set
			{
				SetPairValue(StringLookup.agku("", 58831), 0, value);
			}
		}

		internal float ScaleY
		{
			get
			{
				return GetPairValue(StringLookup.agku("", 60321), 1);
			}
			set
			{
				SetPairValue(StringLookup.agku("", 59414), 1, value);
			}
		}

		internal float StretchX
		{
			get
			{
				return GetPairValue(StringLookup.agku("", 60096), 0);
			}
			set
			{
				SetPairValue(StringLookup.agku("", 59996), 0, value);
			}
		}

		internal float StretchY
		{
			get
			{
				return GetPairValue(StringLookup.agku("", 57834), 1);
			}
			set
			{
				SetPairValue(StringLookup.agku("", 58192), 1, value);
			}
		}

		internal IChainNode PrimaryObject
		{
			get
			{
				return dictionary[StringLookup.agku("", 63055)];
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 58554), value);
			}
		}

		internal IChainNode SecondaryObject
		{
			get
			{
				return dictionary[StringLookup.agku("", 57762)];
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 59112), value);
			}
		}

		internal MovieActivation()
		{
			dictionary = new PdfDictionary2();
		}

		internal MovieActivation(PdfDictionary2 dictionary)
		{
			this.dictionary = dictionary;
		}

		internal PdfDictionary2 GetDictionary()
		{
			return dictionary;
		}

		private float GetPairValue(string key, int index)
		{
			PdfArray array = dictionary[key] as PdfArray;
			if (array == null)
			{
				return 1f;
			}
			if (array.Count != 2)
			{
				array = new PdfArray();
				dictionary.Set(key, array);
				array.Add(new PdfNumber(1d));
				array.Add(new PdfNumber(1d));
				return 1f;
			}
			PdfNumber number = array[index] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}

		private void SetPairValue(string key, int index, float value)
		{
			PdfArray array = dictionary[key] as PdfArray;
			if (array == null)
			{
				array = new PdfArray();
				dictionary.Set(key, array);
				if (index == 0)
				{
					array.Add(new PdfNumber(value));
					array.Add(new PdfNumber(1d));
				}
				else
				{
					array.Add(new PdfNumber(1d));
					array.Add(new PdfNumber(value));
				}
				return;
			}
			array.RemoveAt(index);
			if (index == 0)
			{
				array.Insert(0, new PdfNumber(value));
			}
			else
			{
				array.Add(new PdfNumber(value));
			}
		}
	}
}
