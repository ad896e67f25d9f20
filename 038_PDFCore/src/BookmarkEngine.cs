using System;
using System.Collections.Generic;
using System.IO;
using PDFCore;
using PDFCore.Utils;

/// <summary>
/// Lists the files attached to a document for the viewer's attachments dialog.
/// </summary>
internal interface IBookmarkExtractor : IDisposable
{
	List<RecentDocument> GetAttachments();

	void Reset();
}

/// <summary>
/// One attached file: its description, file name, modification date and number in the
/// document.
/// </summary>
internal class BookmarkItem
{
	public string Title;

	public string FilePath;

	public DateTime OpenedOn;

	public int PageNumber;

	internal int StreamId;
}

/// <summary>
/// Reads the file specifications of a document (its attached files) through PDFCore and saves
/// their contents.
/// </summary>
internal class BookmarkEngine : IDisposable
{
	private PDFDocument document;
	private readonly List<BookmarkItem> items = new List<BookmarkItem>();
	private string password = string.Empty;

	public bool UsePageCache { get; set; }

	public string Password
	{
		get => password;
		set => password = value ?? string.Empty;
	}

	public bool IsDocumentLoaded => document != null;

	public int BookmarkCount => items.Count;

	public void LoadDocumentFromFile(string fileName)
	{
		using (FileStream stream = File.OpenRead(fileName))
			LoadDocumentFromStream(stream);
	}

	public void LoadDocumentFromStream(Stream stream)
	{
		Reset();
		if (stream.CanSeek)
			stream.Position = 0;
		MemoryStream copy = new MemoryStream();
		stream.CopyTo(copy);
		copy.Position = 0;
		document = new PDFDocument(copy, password);

		HashSet<int> seen = new HashSet<int>();
		foreach (PDFXref xref in document.xrefs)
		{
			foreach (int id in xref.ObjNumbers)
			{
				if (!seen.Add(id))
					continue;
				PDFDictionary spec = document.getDictionaryFromID(id);
				if (spec == null || !spec.IsFileSpec || spec["/EF"] == null)
					continue;
				PDFDictionary files = document.getDictionaryFromString(spec["/EF"]);
				string name = spec["/UF"] ?? spec["/F"];
				string dataRef = files["/UF"] ?? files["/F"];
				if (dataRef == null)
					continue;
				BookmarkItem item = new BookmarkItem();
				item.FilePath = name != null ? document.StringReader(name) : string.Empty;
				item.Title = spec["/Desc"] != null ? document.StringReader(spec["/Desc"]) : string.Empty;
				item.PageNumber = items.Count + 1;
				item.StreamId = int.Parse(dataRef.Trim().Split(' ')[0]);
				items.Add(item);
			}
		}
	}

	public BookmarkItem GetBookmark(int index)
	{
		return items[index];
	}

	/// <summary>
	/// Saves the contents of the attached file with the given number (from 1) to a file.
	/// </summary>
	public void AddBookmark(int pageNo, string outputFilePath)
	{
		BookmarkItem item = items[pageNo - 1];
		File.WriteAllBytes(outputFilePath, PDFObjectDecoder.ByteDecoder(document.getObjectFromID(item.StreamId), document));
	}

	public void Reset()
	{
		items.Clear();
		document?.Dispose();
		document = null;
	}

	public void Dispose()
	{
		Reset();
	}
}
