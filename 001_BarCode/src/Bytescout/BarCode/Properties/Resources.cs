namespace Bytescout.BarCode.Properties
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Resources
	{
		internal Resources()
		{
		}

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ((object.ReferenceEquals(resourceMan, null)))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringDecoder.Decode("", 62079), typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}
		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image01
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 57757), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image02
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 61338), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image03
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 61065), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image04
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 58617), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image05
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 60942), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image06
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 62945), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image07
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 58642), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image08
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 62397), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image09
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 59592), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image10
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 58449), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image11
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 58906), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image12
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 58182), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image13
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 63418), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image14
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 57560), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image15
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 61257), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image16
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 58715), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image17
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 58082), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image18
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 63029), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image19
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 62830), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image20
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 62241), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image21
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 59763), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image22
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 59841), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static global::System.Drawing.Bitmap Image23
		{
			get
			{
				object obj = ResourceManager.GetObject(StringDecoder.Decode("", 59546), resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}

		/// <summary>
		///   Holds the cached ResourceManager instance used by this class.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;

		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;
	}
}
