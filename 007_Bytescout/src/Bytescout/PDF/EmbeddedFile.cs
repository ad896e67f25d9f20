/*
 * EmbeddedFile wraps one file-specification dictionary. It is built either from an existing
 * document entry or, through EmbeddedFile2, from a path or stream, and it can copy that entry's
 * contents stream out to a file or stream. EmbeddedFilesCollection keeps these objects in a
 * SortedList keyed by FileName under ordinal ordering. After every Add it rewrites a flat PdfArray
 * of alternating name and dictionary entries, so the array stored in the document dictionary
 * always follows the list's order. Load does the reverse and rebuilds the list from the pairs in
 * an existing array.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[DebuggerDisplay("FileName = {FileName}")]
	public class EmbeddedFile
	{
		/// <summary>
		/// Every constructor assigns this; FileSpec wraps it on demand.
		/// </summary>
		private readonly PdfDictionary2 _dictionary;

		/// <summary>
		/// Only the internal constructor assigns this; the public constructors leave it null.
		/// </summary>
		private readonly PdfArray _namesArray;

		private PdfDictionary _fileSpec;

		public string FileName
		{
			get
			{
				PdfDictionary fileSpec = FileSpec;
				if (fileSpec == null)
				{
					return "";
				}
				return fileSpec.Text;
			}
		}

		internal PdfDictionary FileSpec
		{
			// Builds the PdfDictionary wrapper on first access and caches it, so FileName,
			// WriteContents and the collection all share one instance.
			get
			{
				if (_fileSpec == null)
				{
					_fileSpec = new PdfDictionary(_dictionary);
				}
				return _fileSpec;
			}
		}

		internal EmbeddedFile(PdfDictionary2 dictionary, PdfArray namesArray)
		{
			_namesArray = namesArray;
			_dictionary = dictionary;
		}

		public EmbeddedFile(string fileName)
		{
			_dictionary = new EmbeddedFile2(fileName).GetDictionary();
		}

		public EmbeddedFile(Stream stream, string fileName)
		{
			_dictionary = new EmbeddedFile2(stream, fileName).GetDictionary();
		}

		public void SaveEmbeddedFile(string fileName)
		{
			// FileMode.Create creates the file or truncates an existing one, and the using block
			// disposes the stream even if writing fails.
			using (FileStream stream = new FileStream(fileName, FileMode.Create))
			{
				WriteContents(stream);
			}
		}

		public void SaveEmbeddedFile(Stream stream)
		{
			// The caller keeps ownership of the stream; it is written to but not closed or rewound
			// here.
			WriteContents(stream);
		}

		private void WriteContents(Stream output)
		{
			try
			{
				// The single-element array makes the loop body run exactly once, for this object's
				// FileSpec.
				PdfDictionary[] array = new PdfDictionary[1] { FileSpec };
				foreach (PdfDictionary fileSpec in array)
				{
					// The cast throws if the entry is not a PdfStream, and the catch below turns
					// that into a PDFException.
					PdfStream stream = (PdfStream)fileSpec.Dictionary[StringLookup.agku("Ⓓ⑤ⓡ④⑨Ⓞ⑧Ⓙ⑬⓮⑧⓼⓿③", 59990)];
					PdfStream contents = stream;
					contents.ApplyFilters();
					MemoryStream memoryStream = contents.GetStream();
					memoryStream.Position = 0L;
					// MemoryStream.WriteTo copies the whole buffer to the output.
					memoryStream.WriteTo(output);
				}
			}
			catch (Exception ex)
			{
				// Every failure, whether a cast or an I/O error, surfaces as a PDFException that
				// carries only the original message.
				throw new PDFException(ex.Message);
			}
		}
	}
}
namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[DebuggerDisplay("Count = {Count}")]
	public class EmbeddedFilesCollection : IEnumerable<EmbeddedFile>, IEnumerable
	{
		private readonly PdfDictionary2 _dictionary;

		private readonly CatalogNames _names;

		private PdfArray _namesArray = new PdfArray();

		/// <summary>
		/// Ordinal comparison orders names by UTF-16 code unit, so "B" comes before "a", and this
		/// order decides the layout of the names array.
		/// </summary>
		private readonly SortedList<string, EmbeddedFile> _files = new SortedList<string, EmbeddedFile>(StringComparer.Ordinal);

		public int Count => _files.Count;

		/// <summary>
		/// Throws KeyNotFoundException for a name that is not in the collection.
		/// </summary>
		public EmbeddedFile this[string fileName] => _files[fileName];

		internal EmbeddedFilesCollection(CatalogNames names)
		{
			_names = names;
			_dictionary = new PdfDictionary2();
			// The dictionary holds the same array instance that Add later refills, so added files
			// show up in the dictionary without setting it again.
			_dictionary.Set(StringLookup.agku("Ⓝⓐⓜⓔ", 62899), _namesArray);
		}

		internal EmbeddedFilesCollection(PdfDictionary2 dictionary, CatalogNames names)
		{
			_names = names;
			_dictionary = dictionary;
			Load();
		}

		public void Add(EmbeddedFile embeddedFile)
		{
			if (embeddedFile == null)
			{
				throw new ArgumentNullException(StringLookup.agku("Ⓖⓘⓛⓔ", 58284));
			}
			string fileName = embeddedFile.FileName;
			// Duplicates are rejected by exact ordinal name, and an empty FileName counts as an
			// ordinary name.
			if (_files.ContainsKey(fileName))
			{
				throw new PDFException(StringLookup.agku("𕦍\ud8a5\udd1c\udaa1\udc1a\ud8a1\udc8f\udaf5\udcad", 59548));
			}
			_files.Add(fileName, embeddedFile);
			// Rebuilds the whole array from the sorted list; adding "b" and then "a" yields ["a",
			// specA, "b", specB].
			_namesArray.Clear();
			foreach (KeyValuePair<string, EmbeddedFile> item in _files)
			{
				_namesArray.Add(new PdfString(item.Key, true));
				_namesArray.Add(item.Value.FileSpec.GetDictionary());
			}
		}

		public void Clear()
		{
			// The dictionary keeps referencing the same array, which is now empty.
			_namesArray.Clear();
			_files.Clear();
		}

		internal PdfDictionary2 GetDictionary()
		{
			return _dictionary;
		}

		private void Load()
		{
			PdfArray namesArray = _dictionary[StringLookup.agku("Ⓝⓐⓜⓔⓢ", 58914)] as PdfArray;
			if (namesArray != null)
			{
				// Adopting the existing array lets later Add and Clear calls edit the document's
				// own entry.
				_namesArray = namesArray;
			}
			else
			{
				_dictionary.Set(StringLookup.agku("Ⓝⓐⓜⓔⓢ", 58914), _namesArray);
			}
			for (int i = 0; i < _namesArray.Count; i++)
			{
				// Odd indices hold values, and each one's key is the element just before it. A
				// trailing key with no value is ignored, and a repeated key makes SortedList.Add
				// throw.
				if (i % 2 == 1)
				{
					_files.Add(_namesArray[i - 1].ToString(), new EmbeddedFile(_namesArray[i] as PdfDictionary2, _namesArray));
				}
			}
		}

		[ComVisible(false)]
		public IEnumerator<EmbeddedFile> GetEnumerator()
		{
			// Yields files in ordinal name order, not in the document's original order.
			return _files.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
