/*
 * Wraps one outline entry around a PdfDictionary store, and its properties read and write that
 * store directly, so each change lands in the dictionary at once. Children are wrapped on first
 * use into an OutlineCollection built over the same store and document. Destination and action are
 * each kept both as a wrapper field and as a store entry, and setting one clears the other. The
 * internal constructor rebuilds those wrappers from an existing store. Clone copies a few entries
 * into a fresh store and re-adds the children, and the collection clones each of them again, so
 * the whole subtree is copied.
 */
using System;
using System.Linq;

internal class Outline
{
	private readonly PdfDictionary store;
	/// <summary>
	/// Set only by the internal constructor, so it is null for outlines made with the public
	/// constructors. It is passed on to the children collection, to copied actions and to loaded
	/// destinations.
	/// </summary>
	private readonly PdfDocument2 document;
	private OutlineCollection children;
	private Appearance destination;
	private FormNode action;

	public string Title
	{
		get
		{
			// A missing or non-string entry reads as an empty string, so the getter never returns
			// null.
			PdfString title = store[StringDecryptor.DecryptString("", 62476)] as PdfString;
			if (title == null)
			{
				return "";
			}
			return title.DecodeText();
		}
		set
		{
			if (value == null)
			{
				value = "";
			}
			store.Set(StringDecryptor.DecryptString("", 57981), new PdfString(value, false));
		}
	}

	public bool IsOpen
	{
		get
		{
			PdfNumber count = store[StringDecryptor.DecryptString("", 59368)] as PdfNumber;
			// An absent or negative number reads as closed, and zero or above reads as open.
			if (count == null || count.GetValue() < 0.0)
			{
				return false;
			}
			return true;
		}
		set
		{
			// Opening stores the current child count (3 children store 3), and reading Children
			// here may create the collection. Closing stores -1, which the getter reads back as
			// closed.
			if (value)
			{
				store.Set(StringDecryptor.DecryptString("", 57959), new PdfNumber(this.Children.Count));
			}
			else
			{
				store.Set(StringDecryptor.DecryptString("", 57959), new PdfNumber(-1.0));
			}
		}
	}

	public OutlineCollection Children
	{
		get
		{
			if (children == null)
			{
				children = new OutlineCollection(store, document);
			}
			return children;
		}
	}

	public RgbColor Color
	{
		get
		{
			PdfArray array = store[StringDecryptor.DecryptString("", 60387)] as PdfArray;
			// Without an array, the color reads as black.
			if (array == null)
			{
				return new RgbColor(0, 0, 0);
			}
			PdfNumber red = array[0] as PdfNumber;
			PdfNumber green = array[1] as PdfNumber;
			PdfNumber blue = array[2] as PdfNumber;
			byte num2 = 0;
			byte num3 = 0;
			byte num4 = 0;
			if (red != null)
			{
				// Each stored component is multiplied by 255 and truncated by the byte cast, so
				// 0.5 gives 127.5 and then 127.
				num2 = (byte)(red.GetValue() * 255.0);
			}
			if (green != null)
			{
				num3 = (byte)(green.GetValue() * 255.0);
			}
			if (blue != null)
			{
				num4 = (byte)(blue.GetValue() * 255.0);
			}
			return new RgbColor(num2, num3, num4);
		}
		set
		{
			// Null removes the entry, after which the getter reports black.
			if (value == null)
			{
				store.Remove(StringDecryptor.DecryptString("", 61649));
				return;
			}
			PdfArray array = new PdfArray();
			// Components are stored as fractions of 255, so Red 255 becomes 1.0 and 128 becomes
			// about 0.502.
			array.Add(new PdfNumber((float)value.Red * 1f / 255f));
			array.Add(new PdfNumber((float)value.Green * 1f / 255f));
			array.Add(new PdfNumber((float)value.Blue * 1f / 255f));
			store.Set(StringDecryptor.DecryptString("", 61649), array);
		}
	}

	public bool IsBold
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

	public bool IsItalic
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

	public Appearance Destination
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

	public FormNode Action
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

	internal uint Flags
	{
		get
		{
			// Absent flags read as 0, and a stored number is truncated to uint.
			PdfNumber flags = store[StringDecryptor.DecryptString("", 59669)] as PdfNumber;
			if (flags == null)
			{
				return 0u;
			}
			return (uint)flags.GetValue();
		}
		set
		{
			store.Set(StringDecryptor.DecryptString("", 63213), new PdfNumber(value));
		}
	}

	/// <summary>
	/// Raw links to the parent and sibling dictionaries; OutlineCollection rewrites them whenever
	/// it inserts or removes items.
	/// </summary>
	internal PdfDictionary Parent
	{
		get
		{
			return store[StringDecryptor.DecryptString("", 63517)] as PdfDictionary;
		}
		set
		{
			store.Set(StringDecryptor.DecryptString("", 58776), value);
		}
	}

	internal PdfDictionary Previous
	{
		get
		{
			return store[StringDecryptor.DecryptString("", 62821)] as PdfDictionary;
		}
		set
		{
			store.Set(StringDecryptor.DecryptString("", 59532), value);
		}
	}

	internal PdfDictionary Next
	{
		get
		{
			return store[StringDecryptor.DecryptString("", 57455)] as PdfDictionary;
		}
		set
		{
			store.Set(StringDecryptor.DecryptString("", 59633), value);
		}
	}

	internal PdfDictionary Details
	{
		get
		{
			return store[StringDecryptor.DecryptString("", 58808)] as PdfDictionary;
		}
		set
		{
			store.Set(StringDecryptor.DecryptString("", 59524), value);
		}
	}

	internal PdfDictionary Extras
	{
		get
		{
			return store[StringDecryptor.DecryptString("", 63304)] as PdfDictionary;
		}
		set
		{
			store.Set(StringDecryptor.DecryptString("", 61237), value);
		}
	}

	public Outline(string title)
	{
		if (title == null)
		{
			title = "";
		}
		store = new PdfDictionary();
		store.Set(StringDecryptor.DecryptString("", 58379), new PdfString(title, false));
	}

	public Outline(string title, Appearance destination)
	{
		// A null destination is rejected here, while the Destination setter treats null as a
		// request to clear it.
		if (destination == null)
		{
			throw new ArgumentNullException(StringDecryptor.DecryptString("", 59282));
		}
		if (title == null)
		{
			title = "";
		}
		store = new PdfDictionary();
		store.Set(StringDecryptor.DecryptString("", 60008), new PdfString(title, false));
		this.Destination = destination;
	}

	public Outline(string title, FormNode action)
	{
		if (action == null)
		{
			throw new ArgumentNullException(StringDecryptor.DecryptString("", 62592));
		}
		if (title == null)
		{
			title = "";
		}
		store = new PdfDictionary();
		store.Set(StringDecryptor.DecryptString("", 62666), new PdfString(title, false));
		this.Action = action;
	}

	internal Outline(PdfDictionary store, PdfDocument2 document)
	{
		this.document = document;
		this.store = store;
		// The destination and action wrappers are rebuilt from whatever entries the existing store
		// already holds.
		LoadDestination();
		LoadAction();
	}

	public override string ToString()
	{
		return this.Title;
	}

	internal PdfDictionary GetStore()
	{
		return this.store;
	}

	internal Outline Clone(PdfDocument2 document)
	{
		// The clone wraps a fresh store holding only what CloneStore copies. It then gets its
		// destination and action through the setters, so the action goes through CopyFor for the
		// target document.
		Outline outline = new Outline(Outline.CloneStore(this.GetStore()), document);
		outline.Destination = this.Destination;
		outline.Action = this.Action;
		// Add clones each child again, so the children's subtrees are copied recursively rather
		// than shared.
		for (int num = 0; num < this.Children.Count; num++)
		{
			outline.Children.Add(this.Children[num]);
		}
		return outline;
	}

	/// <summary>
	/// Copies five entries, each only when it holds the expected type (name, number, string, array,
	/// number), using that object's Clone. No entry is copied as a dictionary.
	/// </summary>
	internal static PdfDictionary CloneStore(PdfDictionary source)
	{
		PdfDictionary result = new PdfDictionary();
		PdfName name = source[StringDecryptor.DecryptString("", 61919)] as PdfName;
		if (name != null)
		{
			result.Set(StringDecryptor.DecryptString("", 61919), name.Clone());
		}
		PdfNumber number = source[StringDecryptor.DecryptString("", 62169)] as PdfNumber;
		if (number != null)
		{
			result.Set(StringDecryptor.DecryptString("", 62169), number.Clone());
		}
		PdfString text = source[StringDecryptor.DecryptString("", 61314)] as PdfString;
		if (text != null)
		{
			result.Set(StringDecryptor.DecryptString("", 61314), text.Clone());
		}
		PdfArray array = source[StringDecryptor.DecryptString("", 62959)] as PdfArray;
		if (array != null)
		{
			result.Set(StringDecryptor.DecryptString("", 62959), array.Clone());
		}
		PdfNumber number2 = source[StringDecryptor.DecryptString("", 62025)] as PdfNumber;
		if (number2 != null)
		{
			result.Set(StringDecryptor.DecryptString("", 62025), number2.Clone());
		}
		return result;
	}

	private bool GetFlag(byte bit)
	{
		// Bit n is tested by shifting right n-1 places and checking the low bit. IsBold uses bit 1
		// and IsItalic bit 2; for flags 6 (binary 110), bit 2 shifts to 3, which is odd, so it is
		// true.
		return (this.Flags >> bit - 1) % 2u != 0u;
	}

	private void SetFlag(byte bit, bool value)
	{
		if (value)
		{
			this.Flags |= 1u << bit - 1;
		}
		else
		{
			// Clearing ANDs with every bit except the target one, so bit 2 uses 0xFFFFFFFD.
			this.Flags &= uint.MaxValue ^ 1u << bit - 1;
		}
	}

	private void SetDestination(Appearance value)
	{
		if (value == null)
		{
			this.destination = null;
			this.GetStore().Remove(StringDecryptor.DecryptString("", 60450));
			return;
		}
		this.destination = value;
		// Clearing the action first keeps the two exclusive. SetAction's null path returns before
		// it touches Destination, so the two setters cannot recurse.
		this.Action = null;
		// The store gets the destination's operands, while the field keeps the wrapper itself.
		this.GetStore().Set(StringDecryptor.DecryptString("", 60450), value.GetOperands());
	}

	private void SetAction(FormNode value)
	{
		if (value == null)
		{
			this.action = null;
			this.GetStore().Remove(StringDecryptor.DecryptString("", 59061));
			return;
		}
		// The field and the store both hold what CopyFor returns for this outline's document, not
		// the argument itself.
		this.action = value.CopyFor(this.document);
		// Mirrors SetDestination, so only one of the two stays present.
		this.Destination = null;
		this.store.Set(StringDecryptor.DecryptString("", 59061), this.action.GetDictionary());
	}

	private void LoadDestination()
	{
		PdfObject value = this.store[StringDecryptor.DecryptString("", 62760)];
		if (value == null)
		{
			return;
		}
		// Any non-null entry is wrapped, whatever its type.
		this.destination = new Appearance(value, this.document);
	}

	private void LoadAction()
	{
		PdfDictionary dictionary = this.store[StringDecryptor.DecryptString("", 59100)] as PdfDictionary;
		if (dictionary == null)
		{
			return;
		}
		try
		{
			// If creating the action throws InvalidMatrixException, its entry is removed from the
			// store and Action stays null. Other exceptions propagate.
			this.action = FormNode.Create(dictionary, this.document);
		}
		catch (InvalidMatrixException)
		{
			this.GetStore().Remove(StringDecryptor.DecryptString("", 59100));
		}
	}
}
