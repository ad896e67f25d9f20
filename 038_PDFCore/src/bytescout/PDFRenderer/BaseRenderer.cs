/*
 * Loads a PDF into a PDFDocument and answers page-geometry, permission and content-type queries
 * about it. A load first checks registration and then parses the stream. If the document is
 * encrypted, iTextSharp reopens it with Password, raising PasswordRequired once so a handler can
 * supply another. It copies every page into a temporary file, and the renderer reloads from that
 * file while keeping the original filename. Reset runs from Dispose and from each load; it
 * releases the document and the stream this object opened and tries to delete the temporary files.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;

using System.Text;
using PDFCore;
using PDFCore.Utils;
using System.Reflection;
using PDFCore.Structure.CrossReference;
using PDFCore.BaseTypes;
using PDFCore.Converter;
using Bytescout.Utils;
using itextsharp = iTextSharp;

namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Abstract base renderer class.
	/// </summary>
	internal abstract class BaseRenderer : IBaseRenderer, IDisposable
	{
		/// <summary>
		/// Fired when a password is required to open the PDF document.
		/// </summary>
		public event EventHandler PasswordRequired;


		private string _registrationName;

		/// <summary>
		/// Registration name.
		/// </summary>
		public string RegistrationName
		{
			get { return _registrationName; }
			set { _registrationName = value; }
		}

		private string _registrationKey;
		
		/// <summary>
		/// Registration key.
		/// </summary>
		public string RegistrationKey
		{
			get { return _registrationKey; }
			set { _registrationKey = value; }
		}

		/// <summary>
		/// Password used to decrypt document with the standard security handler.
		/// </summary>
		public string Password
		{
			get { return this._password; }
			// Null is stored as an empty string, so ASCII-encoding the password during loading
			// always has a string to encode.
			set { this._password = value == null ? String.Empty : value; }
		}

		private string _password = String.Empty;

		/// <summary>
		/// The current version number of PDF Viewer.
		/// </summary>
		public string Version
		{
			get
			{
				AssemblyName an = System.Reflection.Assembly.GetExecutingAssembly().GetName();
				return an.Version.ToString();
			}
		}

		/// <summary>
		/// The smoothing mode for text.
		/// </summary>
		public GraphicsTransformationQuality TextSmoothingMode
		{
			get { return this._textSmoothingMode; }
			set { this._textSmoothingMode = value; }
		}
		
		/// <summary>
		/// The smoothing mode for vector shapes.
		/// </summary>
		public GraphicsTransformationQuality VectorSmoothingMode
		{
			get { return this._vectorSmoothingMode; }
			set { this._vectorSmoothingMode = value; }
		}

		/// <summary>
		/// The interpolation mode for images.
		/// </summary>
		public GraphicsTransformationQuality ImageInterpolationMode
		{
			get { return this._imageInterpolationMode; }
			set { this._imageInterpolationMode = value; }
		}

		/// <summary>
		/// Set by LoadDocumentFromStream and cleared by Reset; most query members throw
		/// PDFRendererException while it is null.
		/// </summary>
		internal PDFDocument Document = null;

		/// <summary>
		/// Only the FileStream opened by LoadDocumentFromFile is kept here; LoadDocumentFromStream
		/// compares against it to tell its own stream from a caller's, and Reset disposes it.
		/// </summary>
		private Stream _documentStream;

		/// <summary>
		/// RectangleF.Empty means no area; ApplyExtractionArea then clears any area set on the
		/// page.
		/// </summary>
		internal RectangleF ExtractionArea = RectangleF.Empty;

		/// <summary>
		/// Paths of decrypted temporary copies, which Reset tries to delete.
		/// </summary>
		private ArrayList _tempFiles = new ArrayList();

		private GraphicsTransformationQuality _textSmoothingMode = GraphicsTransformationQuality.HighQuality;
		private GraphicsTransformationQuality _vectorSmoothingMode = GraphicsTransformationQuality.HighQuality;
		private GraphicsTransformationQuality _imageInterpolationMode = GraphicsTransformationQuality.HighQuality;

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected BaseRenderer() : base() {}

		/// <summary>
		/// Creates instance of BaseRenderer.
		/// </summary>
		/// <param name="registrationName">Name used to register product.</param>
		/// <param name="registrationKey">Key used to register product.</param>
		protected BaseRenderer(string registrationName, string registrationKey)
			: this()
		{
			this._registrationName = registrationName;
			this._registrationKey = registrationKey;
		}

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
			// Dispose only delegates to Reset, so the object can still load another document
			// afterwards.
			this.Reset();
		}

		/// <summary>
		/// Resets renderer object
		/// </summary>
		public virtual void Reset()
		{
			if (this.Document != null)
			{
				this.Document.Dispose();
				this.Document = null;
			}
			if (_documentStream != null)
			{
				_documentStream.Dispose();
				_documentStream = null;
			}
			// Each deletion error is swallowed so one locked or missing file does not stop the
			// remaining deletions.
			foreach (string s in this._tempFiles)
			{
				try
				{
					File.Delete(s);
				}
				catch {}
			}
		}

		internal virtual void CheckRegInfo()
		{
			if (!RegInfo.CheckRegInfo(this.RegistrationName, this.RegistrationKey))
			{
				throw new PDFRendererException("ATTENTION: This dll is designed to work with PDF Viewer utility only. If you are trying the SDK, please use dll files from /net2.00/, /net3.50/, /net4.00/ folders. Dll files from /PDFViewer/ are not re-usable.");
			}
		}

		/// <summary>
		/// Loads PDF document.
		/// </summary>
		/// <param name="fileName">PDF document file name.</param>
		public void LoadDocumentFromFile(string fileName)
		{
			// Resetting first lets the new FileStream be recorded in _documentStream before
			// LoadDocumentFromStream runs, which then skips its own Reset and does not dispose
			// that stream.
			Reset();
			try
			{
				FileStream fs = File.OpenRead(fileName);
				this._documentStream = fs;
				this.LoadDocumentFromStream(fs);
				this.Document.filenameFullPath = fileName; // required for correct path with
															//links to external documents
			}
			catch (PDFRendererException)
			{
				// Renderer exceptions, including registration failures, pass through as they are;
				// anything else is wrapped with the underlying message.
				throw;
			}
			catch (Exception ex)
			{
				throw new PDFRendererException("Failed to load document:\r\n" + ex.Message, ex);
			}
		}

		/// <summary>
		/// Loads PDF document.
		/// </summary>
		/// <param name="documentFileStream">PDF document Stream. Must be accessible for reading and seeking. Lock sharing is supported.</param>
		public void LoadDocumentFromStream(Stream documentFileStream)
		{
			// Registration is checked before the stream is parsed, so a failed check throws before
			// any document is created.
			CheckRegInfo();
			// A caller's stream triggers a Reset that releases the previous document; the
			// renderer's own stream must skip it, or Reset would dispose the stream about to be
			// read.
			if (documentFileStream != _documentStream) Reset(); 
			try
			{

				this.Document = new PDFDocument(documentFileStream);

				if (this.Document.Encrypted)
				{
					// The PDFDocument constructor has already read from the stream, so it is
					// rewound for iTextSharp to read from the start.
					documentFileStream.Position = 0L;
					byte[] userpassword = System.Text.Encoding.ASCII.GetBytes(this.Password);
					itextsharp.text.pdf.PdfReader r;
					try
					{
						r = new iTextSharp.text.pdf.PdfReader(documentFileStream, userpassword);
					}
					catch (Exception)
					{
						// The handler is expected to set Password, which is re-read on the next
						// lines; with no handler the retry uses the same password.
						if (PasswordRequired != null)
						{
							PasswordRequired(this, EventArgs.Empty);
						}
						userpassword = System.Text.Encoding.ASCII.GetBytes(this.Password);
						documentFileStream.Position = 0L;
						try
						{
							r = new iTextSharp.text.pdf.PdfReader(documentFileStream, userpassword);
						}
						catch (Exception)
						{
							// This plain Exception is not a DocumentParseException, so it leaves
							// this method unwrapped; when the load came through
							// LoadDocumentFromFile it is wrapped there as a PDFRendererException.
							throw new Exception("Invalid password. This document requires to set password into .Password property. You may also handle the PasswordRequired event to catch the password request and show user input dialog there and return entered password in this event.");
						}
					}
					
#region itext

					// iTextSharp numbers pages from 1, so page 1 gives the initial page size and
					// the loop below runs from 1 through NumberOfPages.
					itextsharp.text.Document doc = new itextsharp.text.Document(r.GetPageSizeWithRotation(1));
					


					string tfile = Path.GetTempFileName();
					Stream tfs = new FileStream(tfile, FileMode.Create);

					itextsharp.text.pdf.PdfCopy copy = new iTextSharp.text.pdf.PdfCopy(doc, tfs);

					doc.Open();
					iTextSharp.text.pdf.PdfImportedPage page;

					for(int i=1; i<=r.NumberOfPages; i++){
						page = copy.GetImportedPage(r, i);
						copy.AddPage(page);
					}
					
					doc.Close();

					copy.Close();

					// Captured before Reset disposes the document, so the reloaded copy keeps the
					// original filename rather than the temporary path.
					string filename = this.Document.filename;
					this.Reset();
					this.LoadDocumentFromFile(tfile);
					this.Document.ChangeFilename(filename);
					// Added only after the reload, because LoadDocumentFromFile calls Reset, which
					// would otherwise delete this file before it could be opened.
					this._tempFiles.Add(tfile);
#endregion
					
				}
			}
			catch (DocumentParseException ex)
			{
				throw new PDFRendererException("PDF document parsing error.", ex);
			}
		}

		/// <summary>
		/// Gets the document's page count.
		/// </summary>
		/// <returns>Page count.</returns>
		public int GetPageCount()
		{
			if (this.Document == null)
			{
				throw new PDFRendererException("Document is not loaded.");
			}

			return this.Document.Pages.Count;
		}

		[System.Runtime.InteropServices.ComVisible(false)]
		public RectangleF GetPageRectangle(int pageIndex)
		{
			if (this.Document == null)
			{
				throw new PDFRendererException("Document is not loaded.");
			}

			if (!Helpers.CheckBounds(this.Document.Pages, pageIndex))
				throw new IndexOutOfRangeException("Invalid page index.");

			// The bounds come from the page's image converter; for example, boundingx0 = 0,
			// boundingx1 = 612, boundingy0 = 0 and boundingy1 = 792 give a rectangle at (0, 0)
			// sized 612 by 792.
			PDFImageConverter p = PDFImageConverter.getImagePage(
				this.Document.Pages[pageIndex].Id, this.Document, PDFUtils.ImageType.png);
			return new RectangleF(
				(float)p.boundingx0, (float)p.boundingy0,
				(float)(p.boundingx1 - p.boundingx0), (float)(p.boundingy1 - p.boundingy0)
				);
		}

		/// <summary>
		/// This accessor and the three after it repeat the null and index checks, fetch the
		/// converter again, and each return one component of the GetPageRectangle result.
		/// </summary>
		public float GetPageRect_Left(int pageIndex)
		{
			if (this.Document == null)
			{
				throw new PDFRendererException("Document is not loaded.");
			}

			if (!Helpers.CheckBounds(this.Document.Pages, pageIndex))
				throw new IndexOutOfRangeException("Invalid page index.");

			return (float)PDFImageConverter.getImagePage(
				this.Document.Pages[pageIndex].Id, this.Document, PDFUtils.ImageType.png).boundingx0;
		}

		public float GetPageRect_Top(int pageIndex)
		{
			if (this.Document == null)
			{
				throw new PDFRendererException("Document is not loaded.");
			}

			if (!Helpers.CheckBounds(this.Document.Pages, pageIndex))
				throw new IndexOutOfRangeException("Invalid page index.");

			return (float)PDFImageConverter.getImagePage(
				this.Document.Pages[pageIndex].Id, this.Document, PDFUtils.ImageType.png).boundingy0;
		}

		public float GetPageRect_Width(int pageIndex)
		{
			if (this.Document == null)
			{
				throw new PDFRendererException("Document is not loaded.");
			}

			if (!Helpers.CheckBounds(this.Document.Pages, pageIndex))
				throw new IndexOutOfRangeException("Invalid page index.");

			PDFImageConverter p = PDFImageConverter.getImagePage(
				this.Document.Pages[pageIndex].Id, this.Document, PDFUtils.ImageType.png);
			return (float)(p.boundingx1 - p.boundingx0);
		}

		public float GetPageRect_Height(int pageIndex)
		{
			if (this.Document == null)
			{
				throw new PDFRendererException("Document is not loaded.");
			}

			if (!Helpers.CheckBounds(this.Document.Pages, pageIndex))
				throw new IndexOutOfRangeException("Invalid page index.");

			PDFImageConverter p = PDFImageConverter.getImagePage(
				this.Document.Pages[pageIndex].Id, this.Document, PDFUtils.ImageType.png);
			return (float)(p.boundingy1 - p.boundingy0);
		}

		/// <summary>
		/// Sets the specified rectangle as a new extraction area.
		/// </summary>
		/// <param name="rectangle">Rectangle that defines text extraction area.</param>
		[System.Runtime.InteropServices.ComVisible(false)]
		public void SetExtractionArea(RectangleF rectangle)
		{
			this.ExtractionArea = rectangle;
		}

		/// <summary>
		/// Sets the specified rectangle as a new extraction area.
		/// </summary>
		public void SetExtractionArea(float left, float top, float width, float height)
		{
			this.SetExtractionArea(new RectangleF(left, top, width, height));
		}

		/// <summary>
		/// Resets text extraction area settings to empty.
		/// </summary>
		public void ResetExtractionArea()
		{
			this.ExtractionArea = RectangleF.Empty;
		}

		public PDFContentType ContentType
		{
			get
			{
				// Portfolio is tested first, so a portfolio that also has XFA parts is reported as
				// Portfolio.
				if (this.Document.IsPortfolio)
					return PDFContentType.Portfolio;
				if (this.Document.XFAFormContentParts.Count > 0)
					return PDFContentType.XFAForm;
				return PDFContentType.Document;
			}
		}

		public int EmbeddedFileCount
		{
			get { return this.Document.EmbeddedFiles.Count; }
		}

		
		/// <summary>
		/// Gets permission to print document's content.
		/// </summary>
		/// <returns><c>true</c> if the document's access permissions allow printing; otherwise, <c>false</c>.</returns>
		public bool PrintingAllowed
		{
			get
			{
				if (this.Document == null)
				{
					throw new PDFRendererException("Document is not loaded.");
				}

				return this.Document.PermissionPrinting;
			}
		}


		internal void ApplyExtractionArea(PDFCore.Converter.PDFConverterBase page, RectangleF area)
		{
			// Rectangle.Empty converts to a zero RectangleF, so any area differing in one of its
			// four values is applied with cropping on, even one of zero width such as (10, 10, 0,
			// 0).
			if (area != Rectangle.Empty)
			{
				page.PageSetExtractionArea(area.Left, area.Top, area.Width, area.Height);
				page.CropExtractionRectangle = true;
			}
			else
			{
				// Clearing both the area and the crop flag keeps a page from retaining an area set
				// by an earlier call.
				page.PageResetExtractionArea();
				page.CropExtractionRectangle = false;
			}
		}
	}
}
