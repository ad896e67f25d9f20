/*
 * Wraps a list of Element items in a NodeArray, built from an Element array, from any enumerable
 * whose items are all Element, or from a one-entry NodeArray holding the inner list. FromObject
 * picks the path by runtime type, and the list converts back to an Element array or an
 * ArrayAdapter view.
 */
using System;
using System.Collections;

internal class ItemList : Sequence
{
	public static ItemList FromObject(object a)
	{
		// Null input returns null, and every non-null path returns or throws on the first pass.
		while (a != null)
		{
			if (a is ItemList)
			{
				return (ItemList)a;
			}
			if (a is NodeArray)
			{
				return new ItemList((NodeArray)a);
			}
			throw new ArgumentException("Cannot create instance of type " + a.GetType().Name, "source");
		}
		return null;
	}

	private ItemList(NodeArray a)
	{
		if (a == null)
		{
			throw new ArgumentNullException("source");
		}
		// A count of 0 or 2 throws; only the single entry is kept.
		if (a.Count != 1)
		{
			throw new ArgumentException("Incorrect size of input value: " + a.Count, "source");
		}
		this.pic = (NodeArray)a[0];
		foreach (object obj in this.pic)
		{
			// Each entry must be a Sequence, or the cast throws InvalidCastException.
			Element.FromObject((Sequence)obj);
		}
	}

	public ItemList(params Element[] a)
	{
		if (a == null)
		{
			throw new ArgumentNullException("value");
		}
		this.pic = new ArrayAdapter(a);
	}

	public ItemList(IEnumerable a)
	{
		if (a == null)
		{
			throw new ArgumentNullException("values");
		}
		if (!TypeCheck.AllOfType(a, typeof(Element)))
		{
			throw new ArgumentException("Incorrect element type found", "values");
		}
		this.pic = new ArrayAdapter(ArrayConverter.ToArray(a));
	}

	public Element[] ToElementArray()
	{
		Element[] array = new Element[this.pic.Count];
		// The output array keeps the stored order.
		for (int i = 0; i < this.pic.Count; i++)
		{
			array[i] = Element.FromObject(this.pic[i]);
		}
		return array;
	}

	public override View2 CreateView()
	{
		// The stored NodeArray must also be a Sequence for this cast to succeed.
		return new ArrayAdapter((Sequence)this.pic);
	}

	private readonly NodeArray pic;
}
