using System.Runtime.InteropServices;



namespace Bytescout.PDF
{
	/// <summary>
	/// Represents the outline document element (bookmark).
	/// </summary>
	/// <remarks>
	/// <para>
	/// Each outline element, also referred to as a <em>bookmark</em>, displays a text string <span style="font-style:italic">(Title property)</span>
	/// and may have a collection of child outline elements (<see cref="Kids"/>), a destination or an action.
	/// </para>
	/// </remarks>
	/// <seealso cref="OutlinesCollection"/>
	/// <seealso cref="Destination"/>
	/// <seealso cref="Action"/>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public  class Outline
	{
		private readonly PdfDictionary2 dictionary;

		private readonly IDocumentAccessor context;

		private OutlinesCollection kids;

		private Destination destination;

		private Action action;

		/// <summary>
		/// Gets or sets the title of the outline item (bookmark).
		/// </summary>

		public string Title
		{
			get
			{
				PdfString title = this.dictionary[PdfKeyNames.Get("", 61474)] as PdfString;
				if (title == null)
				{
					return "";
				}
				return title.GetText();
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				dictionary.Set(PdfKeyNames.Get("", 62969), new PdfString(value, false));
			}
		}

		/// <summary>
		/// Gets or sets a flag to show/hide the children of the outline item.
		/// </summary>
		public bool HideChildren
		{
			get
			{
				PdfNumber count = this.dictionary[PdfKeyNames.Get("", 58544)] as PdfNumber;
				if ((count == null ? true : count.GetValue() >= 0.0))
				{
					return false;
				}
				return true;
			}
			set
			{
				if (value)
				{
					dictionary.Set(PdfKeyNames.Get("", 61391), new PdfNumber(-1.0));
					return;
				}
				dictionary.Set(PdfKeyNames.Get("", 61391), new PdfNumber(Kids.Count));
			}
		}

		/// <summary>
		/// Gets a collection of children of the outline item.
		/// </summary>
		/// <remarks>
		/// Accessing this property you will always get a valid <see cref="OutlinesCollection"/> collection
		/// object. Use methods of this collection object (such as <see cref="OutlinesCollection.Add"/>) to create an outline subtree.
		/// </remarks>
		public OutlinesCollection Kids
		{
			get
			{
				if (kids == null)
				{
					kids = new OutlinesCollection(dictionary, context);
				}
				return kids;
			}
		}

		/// <summary>
		/// Specifies color for bookmark caption
		/// </summary>
		/// <seealso cref="Outline.Bold"/>
		/// <seealso cref="Outline.Italic"/>

		public ColorRGB Color
		{
			get
			{
				PdfArray components = this.dictionary[PdfKeyNames.Get("", 63222)] as PdfArray;
				if (components == null)
				{
					return new ColorRGB(0, 0, 0);
				}
				PdfNumber red = components[0] as PdfNumber;
				PdfNumber green = components[1] as PdfNumber;
				PdfNumber blue = components[2] as PdfNumber;
				byte r = 0;
				byte g = 0;
				byte b = 0;
				if (red != null)
				{
					r = (byte)(red.GetValue() * 255.0);
				}
				if (green != null)
				{
					g = (byte)(green.GetValue() * 255.0);
				}
				if (blue != null)
				{
					b = (byte)(blue.GetValue() * 255.0);
				}
				return new ColorRGB(r, g, b);
			}
			set
			{
				if (value == null)
				{
					dictionary.Remove(PdfKeyNames.Get("", 62753));
					return;
				}
				PdfArray components = new PdfArray();
				components.Add(new PdfNumber(value.R * 1f / 255f));
				components.Add(new PdfNumber(value.G * 1f / 255f));
				components.Add(new PdfNumber(value.B * 1f / 255f));
				dictionary.Set(PdfKeyNames.Get("", 62753), components);
			}
		}

		/// <summary>
		/// Gets or sets a flag that specifies if the outline item caption formatted using italic.
		/// </summary>
		/// <remarks>
		/// The <b>Italic</b> flag is a bit from flags bits set (See the description of <see cref="Flags"/> property for details).
		/// </remarks>
		public bool Italic
		{
			get
			{
				return GetFlag(1);
			}
			set
			{
				SetFlag(1, value);
			}
		}

		/// <summary>
		/// Gets or sets a flag that specifies if the outline item caption formatted using bold.
		/// </summary>
		/// <remarks>
		/// The <b>Bold</b> flag is a bit from flags bits set (See the description of <see cref="Flags"/> property for details).
		/// </remarks>
		public bool Bold
		{
			get
			{
				return GetFlag(2);
			}
			set
			{
				SetFlag(2, value);
			}
		}

		/// <summary>
		/// Gets or sets outline item destination.
		/// </summary>
		/// <remarks>
		/// <para>Setting a destination clears the action of the outline item.</para>
		/// <para>The value of the destination property may be <b>null</b>.</para>
		/// </remarks>
		/// <seealso cref="Action"/>

		public Destination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				SetDestination(value);
			}
		}

		/// <summary>
		/// Gets or sets outline item action.
		/// </summary>
		/// <remarks>
		/// <para>Setting an action clears the destination of the outline item.</para>
		/// <para>The value of the action property may be <b>null</b>.</para>
		/// </remarks>
		/// <seealso cref="Destination"/>

		public Action Action
		{
			get
			{
				return action;
			}
			set
			{
				SetAction(value);
			}
		}

		/// <summary>
		/// Specifies character formatting for the bookmark as a bits set:
		/// bit 1 is italic, bit 2 is bold.
		/// </summary>
		/// <seealso cref="Outline.Bold"/>
		/// <seealso cref="Outline.Italic"/>

		internal uint Flags
		{
			get
			{
				PdfNumber flags = this.dictionary[PdfKeyNames.Get("", 59705)] as PdfNumber;
				if (flags == null)
				{
					return 0u;
				}
				return (uint)flags.GetValue();
			}
			set
			{
				dictionary.Set(PdfKeyNames.Get("", 62913), new PdfNumber(value));
			}
		}

		internal PdfDictionary2 Parent
		{
			get
			{
				return this.dictionary[PdfKeyNames.Get("", 58383)] as PdfDictionary2;
			}
			set
			{
				dictionary.Set(PdfKeyNames.Get("", 61817), value);
			}
		}

		internal PdfDictionary2 Prev
		{
			get
			{
				return this.dictionary[PdfKeyNames.Get("", 60004)] as PdfDictionary2;
			}
			set
			{
				dictionary.Set(PdfKeyNames.Get("", 59768), value);
			}
		}

		internal PdfDictionary2 Next
		{
			get
			{
				return this.dictionary[PdfKeyNames.Get("", 63125)] as PdfDictionary2;
			}
			set
			{
				dictionary.Set(PdfKeyNames.Get("", 63620), value);
			}
		}

		internal PdfDictionary2 First
		{
			get
			{
				return this.dictionary[PdfKeyNames.Get("", 61355)] as PdfDictionary2;
			}
			set
			{
				dictionary.Set(PdfKeyNames.Get("", 57865), value);
			}
		}

		internal PdfDictionary2 Last
		{
			get
			{
				return this.dictionary[PdfKeyNames.Get("", 58199)] as PdfDictionary2;
			}
			set
			{
				dictionary.Set(PdfKeyNames.Get("", 61310), value);
			}
		}

		/// <summary>
		/// Creates new outline item.
		/// </summary>
		/// <param name="title">Title of the outline item (bookmark).</param>

		public Outline(string title)
		{
			if (title == null)
			{
				title = "";
			}
			dictionary = new PdfDictionary2();
			dictionary.Set(PdfKeyNames.Get("", 61236), new PdfString(title, false));
		}

		/// <summary>
		/// Creates new outline item.
		/// </summary>
		/// <param name="title">Title of the outline item (bookmark).</param>
		/// <param name="dest">Outline item (bookmark) destination.</param>

		public Outline(string title, Destination dest)
		{
			if (dest == null)
			{
				throw new System.ArgumentNullException(PdfKeyNames.Get("", 59754));
			}
			if (title == null)
			{
				title = "";
			}
			dictionary = new PdfDictionary2();
			dictionary.Set(PdfKeyNames.Get("", 61183), new PdfString(title, false));
			Destination = dest;
		}

		/// <summary>
		/// Creates new outline item.
		/// </summary>
		/// <param name="title">Title of the outline item (bookmark).</param>
		/// <param name="action">Action to start on the outline item click.</param>

		public Outline(string title, Action action)
		{
			if (action == null)
			{
				throw new System.ArgumentNullException(PdfKeyNames.Get("", 60463));
			}
			if (title == null)
			{
				title = "";
			}
			dictionary = new PdfDictionary2();
			dictionary.Set(PdfKeyNames.Get("", 61089), new PdfString(title, false));
			Action = action;
		}

		internal Outline(PdfDictionary2 dictionary, IDocumentAccessor context)
		{
			this.dictionary = dictionary;
			this.context = context;
			LoadDestination();
			LoadAction();
		}

		/// <summary>
		/// Returns the title of the outline item.
		/// </summary>
		/// <returns>The title of the outline item.</returns>
		public override string ToString()
		{
			return Title;
		}

		internal PdfDictionary2 GetDictionary()
		{
			return dictionary;
		}

		internal Outline CloneWithContext(IDocumentAccessor context)
		{
			Outline copy = new Outline(CopyDictionary(GetDictionary()), context);
			copy.Destination = Destination;
			copy.Action = Action;
			for (int index = 0; index < Kids.Count; index++)
			{
				copy.Kids.Add(Kids[index]);
			}
			return copy;
		}

		internal static PdfDictionary2 CopyDictionary(PdfDictionary2 source)
		{
			PdfDictionary2 copy = new PdfDictionary2();
			PdfName2 name = source[PdfKeyNames.Get("", 60187)] as PdfName2;
			if (name != null)
			{
				copy.Set(PdfKeyNames.Get("", 60187), name.Clone());
			}
			PdfNumber number = (source[PdfKeyNames.Get("", 58240)] as PdfNumber);
			if (number != null)
			{
				copy.Set(PdfKeyNames.Get("", 58240), number.Clone());
			}
			PdfString text = (source[PdfKeyNames.Get("", 58555)] as PdfString);
			if (text != null)
			{
				copy.Set(PdfKeyNames.Get("", 58555), text.Clone());
			}
			PdfArray array = (source[PdfKeyNames.Get("", 58442)] as PdfArray);
			if (array != null)
			{
				copy.Set(PdfKeyNames.Get("", 58442), array.Clone());
			}
			PdfNumber otherNumber = (source[PdfKeyNames.Get("", 60138)] as PdfNumber);
			if (otherNumber != null)
			{
				copy.Set(PdfKeyNames.Get("", 60138), otherNumber.Clone());
			}
			return copy;
		}

		private bool GetFlag(byte bit)
		{
			return (Flags >> (bit - 1)) % 2u != 0u;
		}

		private void SetFlag(byte bit, bool value)
		{
			if (value)
			{
				Flags |= (1u << (bit - 1));
				return;
			}
			Flags &= uint.MaxValue ^ 1u << (bit - 1);
		}

		private void SetDestination(Destination value)
		{
			if (value == null)
			{
				destination = null;
				GetDictionary().Remove(PdfKeyNames.Get("", 59269));
				return;
			}
			destination = value;
			this.Action = null;
			GetDictionary().Set(PdfKeyNames.Get("", 59269), value.ToPdfObject());
		}

		private void SetAction(Action value)
		{
			if (value == null)
			{
				action = null;
				GetDictionary().Remove(PdfKeyNames.Get("", 58715));
				return;
			}
			action = value.CloneFor(context);
			this.Destination = null;
			dictionary.Set(PdfKeyNames.Get("", 58715), action.GetDictionary());
		}

		private void LoadDestination()
		{
			IChainNode destinationObject = this.dictionary[PdfKeyNames.Get("", 62425)];
			if (destinationObject == null)
			{
				return;
			}
			destination = new Destination(destinationObject, context);
		}

		private void LoadAction()
		{
			PdfDictionary2 actionDictionary = this.dictionary[PdfKeyNames.Get("", 62701)] as PdfDictionary2;
			if (actionDictionary == null)
			{
				return;
			}
			try
			{
				action = Bytescout.PDF.Action.Create(actionDictionary, context);
			}
			catch (PDFException)
			{
				GetDictionary().Remove(PdfKeyNames.Get("", 62701));
			}
		}
	}
}
