using System;
namespace Bytescout.PDF
{

/// <summary>
/// A list of form field entries.
/// </summary>
public class FieldCollection
{
	private readonly PdfArray items;

	private readonly PdfDictionary2 parentDictionary;

	private string key;

	private IDocumentAccessor document;

	/// <summary>
	/// Gets or sets the owning document.
	/// </summary>
	internal IDocumentAccessor Document
	{
		get
		{
			return document;
		}
		set
		{
			document = value;
		}
	}

	/// <summary>
	/// Gets the number of entries in this list.
	/// </summary>
	internal int Count => items.Count;

	/// <summary>
	/// Constructs an instance.
	/// </summary>
	internal FieldCollection(IChainNode value, IDocumentAccessor document, PdfDictionary2 dictionary, string entryKey)
	{
		Document = document;
		parentDictionary = dictionary;
		key = entryKey;
		if (value == null)
		{
			items = new PdfArray();
			parentDictionary.Set(entryKey, items);
		}
		else if (value is PdfArray)
		{
			items = value as PdfArray;
		}
		else
		{
			items = new PdfArray();
			items.Add(value);
			parentDictionary.Set(entryKey, items);
		}
	}

	/// <summary>
	/// Adds the given field to this sequence.
	/// </summary>
	/// <param name="field">
	/// The specified field to add to this sequence.
	/// </param>
	public void Add(Field field)
	{
		if (field == null)
		{
			throw new ArgumentNullException();
		}
		items.Add(field.BaseDictionary);
	}

	/// <summary>
	/// Adds the specified field into this sequence.
	/// </summary>
	/// <param name="fieldName">The name of the form field to add.</param>
	public void Add(string fieldName)
	{
		if (string.IsNullOrEmpty(fieldName))
		{
			throw new ArgumentNullException();
		}
		items.Add(new PdfString(fieldName, false));
	}

	/// <summary>
	/// Removes the given field from this sequence.
	/// </summary>
	/// <param name="index">
	/// The specified index to remove from this sequence.
	/// </param>
	internal void RemoveAt(int index)
	{
		if (index < 0 || index >= Count)
		{
			return;
		}
		items.RemoveAt(index);
	}

	/// <summary>
	/// Clears all fields in this sequence.
	/// </summary>
	internal void Clear()
	{
		items.Clear();
	}
}
}
