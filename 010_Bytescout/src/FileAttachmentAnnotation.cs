/*
 * Models a file attachment annotation whose embedded file is described by a FieldSource stored in
 * the annotation dictionary. The public constructors wrap either a path, or a stream with a name,
 * in a FileLoader and pass it to SetFileSpec. SetFileSpec caches it and writes its ajlk() result
 * into the dictionary. Annotations built from an existing dictionary create the FieldSource lazily
 * on first FileSpec access instead. LoadFile and LoadFromStream both copy the embedded stream's
 * data out through WriteEmbeddedFile. Size and icon setters drop an appearance entry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security;
using System.Security.Permissions;
using Bytescout.PDF;

internal class FileAttachmentAnnotation : AnnotationBase
{
	/// <summary>
	/// The cached FieldSource is set eagerly by SetFileSpec or lazily by FileSpec, and no shown
	/// code clears it afterwards.
	/// </summary>
	private FieldSource fileSpec;

	public override AnnotationType Type
	{
		get { return AnnotationType.FileAttachment; }
	}

	public float X
	{
		get { return this.left; }
		set { this.left = value; }
	}

	public float Y
	{
		get { return this.top; }
		set { this.top = value; }
	}

	public float Width
	{
		get { return this.width; }

		set
		{
			this.width = value;
			this.RemoveAppearance();
		}
	}

	public float Height
	{
		get { return this.height; }

		set
		{
			this.height = value;
			this.RemoveAppearance();
		}
	}

	public FileAttachmentIcon Icon
	{
		get { return PdfEnumMapper.NameToOptionMode(this.dictionary[StringDecryptor.DecryptString("", 62432)] as PdfName); }
		set
		{
			this.dictionary.Set(StringDecryptor.DecryptString("", 58437), PdfEnumMapper.OptionModeToName(value));
			this.RemoveAppearance();
		}
	}

	/// <summary>
	/// Returns an empty string, not null, when the dictionary has no file specification.
	/// </summary>
	public string FileName
	{
		get
		{
			var spec = this.FileSpec;
			return spec == null ? "" : spec.atnp;
		}
	}

	/// <summary>
	/// The FieldSource is built once from the dictionary entry and cached. When the entry is
	/// missing or is not a dictionary, null is returned and nothing is cached, so later calls look
	/// again.
	/// </summary>
	internal FieldSource FileSpec
	{
		get
		{
			if (this.fileSpec == null)
			{
				var dictionary = this.dictionary[StringDecryptor.DecryptString("", 59198)] as PdfDictionary;
				if (dictionary == null)
					return null;
				this.fileSpec = new FieldSource(dictionary);
			}

			return this.fileSpec;
		}
	}

	public FileAttachmentAnnotation(string fileName, float x, float y, float width, float height)
		: base(x, y, width, height, null)
	{
		this.SetFileSpec(new FileLoader(fileName));
		// New attachments get a blue stroke color, the same as caret annotations.
		this.StrokeColor = new RgbColor(0, 0, 255);
	}

	public FileAttachmentAnnotation(string fileName, RectangleF bounds)
		: this(fileName, bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	public FileAttachmentAnnotation(Stream stream, string fileName, float x, float y, float width, float height)
		: base(x, y, width, height, null)
	{
		this.SetFileSpec(new FileLoader(stream, fileName));
		this.StrokeColor = new RgbColor(0, 0, 255);
	}

	public FileAttachmentAnnotation(Stream stream, string fileName, RectangleF bounds)
		: this(stream, fileName, bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	internal FileAttachmentAnnotation(PdfDictionary dictionary, PdfDocument2 document)
		: base(dictionary, document)
	{
	}

	/// <summary>
	/// Writes the embedded file out to path. FileMode.Create overwrites an existing file, and the
	/// file is still created when WriteEmbeddedFile copies nothing.
	/// </summary>
	public void LoadFile(string path)
	{
		using (var output = new FileStream(path, FileMode.Create))
		{
			this.WriteEmbeddedFile(output);
		}
	}

	/// <summary>
	/// Writes into the caller's stream; the stream is neither rewound nor closed here.
	/// </summary>
	public void LoadFromStream(Stream output)
	{
		this.WriteEmbeddedFile(output);
	}

	internal override Annotation CloneWithPage(PdfDocument2 document, PdfPage page)
	{
		// An annotation that has no page yet is bound to the document and page and returned
		// itself, with no copy made.
		if (this.linkedPage == null)
		{
			this.SetParent(document);
			this.SetPage(page, true);
			return this;
		}

		// After the dictionary clone, the two keyed entries are cloned again onto the copy when
		// they are present.
		var dictionary = DictionaryCloner.Clone(this.dictionary);
		AnnotationCopier.CopyCommonEntries(this.dictionary, dictionary);
		var first = this.dictionary[StringDecryptor.DecryptString("", 58811)];
		if (first != null)
			dictionary.Set(StringDecryptor.DecryptString("", 58811), first.Clone());
		var second = this.dictionary[StringDecryptor.DecryptString("", 58692)];
		if (second != null)
			dictionary.Set(StringDecryptor.DecryptString("", 58692), second.Clone());
		var copy = new FileAttachmentAnnotation(dictionary, document);
		copy.SetPage(this.linkedPage, false);
		copy.SetPage(page, true);
		return copy;
	}

	internal override void SetParent(PdfDocument2 document)
	{
		this.asoq = document;
	}

	internal override void RemoveAppearance()
	{
		this.dictionary.Remove(StringDecryptor.DecryptString("", 63247));
	}

	/// <summary>
	/// Takes the stream entry of the file specification, calls amuu on it, rewinds the returned
	/// data and writes it to output. Any exception is swallowed, including a missing specification
	/// or an entry that is not a PdfStream. In that case the caller gets no error and output
	/// receives nothing.
	/// </summary>
	private void WriteEmbeddedFile(Stream output)
	{
		try
		{
			var spec = this.FileSpec;
			var stream = (PdfStream) spec.atns[StringDecryptor.DecryptString("", 61493)];
			stream.amuu();
			var data = stream.amuv();
			data.Position = 0;
			data.WriteTo(output);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Writes a fixed name entry, caches the spec, then stores the object returned by the spec's
	/// ajlk() in the dictionary. The cached instance and the dictionary entry therefore come from
	/// the same spec.
	/// </summary>
	private void SetFileSpec(FieldSource spec)
	{
		this.dictionary.Set(StringDecryptor.DecryptString("", 59304), new PdfName(StringDecryptor.DecryptString("", 57542)));
		this.fileSpec = spec;
		this.dictionary.Set(StringDecryptor.DecryptString("", 63648), this.fileSpec.ajlk());
	}
}
