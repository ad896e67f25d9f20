using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The fields an action applies to (hide, reset or submit), kept in an array of the action's
	/// dictionary: each entry is a field dictionary or a field's full name.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class FieldCollection : IEnumerable<string>
	{
		private readonly PdfDictionary2 owner;

		private readonly string key;

		private PdfArray array;

		internal IDocumentAccessor Document;

		internal FieldCollection(IChainNode node, IDocumentAccessor document, PdfDictionary2 owner, string key)
		{
			this.owner = owner;
			this.key = key;
			Document = document;
			array = node as PdfArray;
			if (array == null)
			{
				array = new PdfArray();
				if (node != null)
					array.Add(node);
			}
		}

		public int Count => array.Count;

		/// <summary>
		/// Gets the full name of the field at the index.
		/// </summary>
		public string this[int index]
		{
			get
			{
				IChainNode item = array[index];
				if (item is PdfString text)
					return text.GetText();
				PdfDictionary2 dictionary = item as PdfDictionary2;
				PdfString name = dictionary == null ? null : dictionary["T"] as PdfString;
				return name == null ? "" : name.GetText();
			}
		}

		public void Add(Field field)
		{
			array.Add(field.BaseDictionary);
			Store();
		}

		public void Add(string fullName)
		{
			array.Add(new PdfString(fullName ?? ""));
			Store();
		}

		public void RemoveAt(int index)
		{
			array.RemoveAt(index);
			Store();
		}

		public void Clear()
		{
			array = new PdfArray();
			owner.Remove(key);
		}

		public IEnumerator<string> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void Store()
		{
			owner.Set(key, array);
		}
	}
}
