using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// A PDF document: its catalog (pages, outlines, forms), document information and security
	/// settings. Loads from a file or stream and saves to a file or stream.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Document : IDisposable
	{
		private DocumentCatalog catalog;

		private PdfDictionary2 info;

		private Security security;

		private Compression compression = Compression.Flate;

		private Stream source;

		private readonly DocumentSettings settings = new DocumentSettings();

		/// <summary>
		/// Creates an empty document.
		/// </summary>
		public Document()
		{
			catalog = new DocumentCatalog();
			info = new PdfDictionary2();
			security = new Security();
		}

		/// <summary>
		/// Opens the document from a file.
		/// </summary>
		public Document(string fileName) : this(fileName, "")
		{
		}

		/// <summary>
		/// Opens an encrypted document from a file.
		/// </summary>
		public Document(string fileName, string password)
		{
			source = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			Open(source, password);
		}

		/// <summary>
		/// Opens the document from a stream.
		/// </summary>
		public Document(Stream stream) : this(stream, "")
		{
		}

		/// <summary>
		/// Opens an encrypted document from a stream.
		/// </summary>
		public Document(Stream stream, string password)
		{
			Open(stream, password);
		}

		/// <summary>
		/// Gets the pages of the document.
		/// </summary>
		public PageCollection Pages => catalog.Pages;

		/// <summary>
		/// Gets the outlines (bookmarks) of the document.
		/// </summary>
		public OutlinesCollection Outlines => catalog.Outlines;

		/// <summary>
		/// Gets the security settings used when the document is saved.
		/// </summary>
		public Security Security => security;

		/// <summary>
		/// Gets or sets the compression of the content streams.
		/// </summary>
		public Compression Compression
		{
			get { return compression; }
			set { compression = value; }
		}

		/// <summary>
		/// Gets or sets the page layout shown when the document is opened.
		/// </summary>
		public PageLayout PageLayout
		{
			get { return catalog.PageLayout; }
			set { catalog.PageLayout = value; }
		}

		/// <summary>
		/// Gets or sets the page mode shown when the document is opened.
		/// </summary>
		public PageMode PageMode
		{
			get { return catalog.PageMode; }
			set { catalog.PageMode = value; }
		}

		/// <summary>
		/// Gets the document information (title, author, dates...).
		/// </summary>
		public DocumentInformation DocumentInfo => new DocumentInformation(info);

		/// <summary>
		/// Gets the files attached to the document.
		/// </summary>
		public EmbeddedFilesCollection EmbeddedFiles => catalog.Names.EmbeddedFiles;

		/// <summary>
		/// Gets the processing settings of the document.
		/// </summary>
		public DocumentSettings Settings => settings;

		internal AcroFormManager Form => catalog.Destinations;

		internal DocumentCatalog Catalog => catalog;

		/// <summary>
		/// Saves the document to a file.
		/// </summary>
		public void Save(string fileName)
		{
			CreateWriter().Save(fileName);
		}

		/// <summary>
		/// Saves the document to a stream.
		/// </summary>
		public void Save(Stream stream)
		{
			CreateWriter().WriteDocument(stream);
		}

		public void Dispose()
		{
			if (source != null)
			{
				source.Dispose();
				source = null;
			}
		}

		private void Open(Stream stream, string password)
		{
			PdfDocumentParser parser = new PdfDocumentParser(stream);
			parser.Open(password ?? "");
			CrossRefBuilder builder = parser.GetContext();
			catalog = new DocumentCatalog(builder.GetRoot());
			info = builder.GetInfo() ?? new PdfDictionary2();
			security = new Security();
		}

		private PdfWriter CreateWriter()
		{
			CrossRefBuilder builder = new CrossRefBuilder();
			builder.Entries.Add(new ObjectEntry(0, 0, 65535));
			info.Bind(builder);
			catalog.GetCatalog().Bind(builder);
			builder.SetRoot(catalog.GetCatalog());
			builder.SetInfo(info);
			builder.ConfigureEncryption(security);
			return new PdfWriter(builder, compression);
		}
	}
}
