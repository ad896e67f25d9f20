using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using RenderState = PDFCore.Rendering.PDFRenderingState;

namespace Bytescout.PDFExtractor
{
	/// <summary>  
	/// Text Remover
	/// </summary> 
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Remover : IBaseExtractor, IDisposable, IRemover
	{
		readonly private TextExtractor m_TextExtractor;

		ComHelpers IBaseExtractor.ComHelpers
		{
			get { return null; }
		}

		event BaseExtractor.ProgressEventHandler IBaseExtractor.ProgressChanged
		{
			add { }
			remove { }
		}


		/// <summary>
		/// Returns the registration name which is specified in the <see cref="Remover(string,string)">constructor</see> 
		/// </summary>
		public string RegistrationName
		{
			get
			{
				return m_TextExtractor.RegistrationName;
			}
			set
			{
				m_TextExtractor.RegistrationName = value;
			}
		}

		/// <summary>
		/// Returns the registration key which is specified in the <see cref="Remover(string,string)">constructor</see> 
		/// </summary>
		public string RegistrationKey
		{
			get
			{
				return m_TextExtractor.RegistrationKey;
			}
			set
			{
				m_TextExtractor.RegistrationKey = value;
			}
		}

		/// <summary>
		/// Occurs when processed document is encrypted. You need to specify a password through the <see cref="Password"/> property. 
		/// </summary>
		public event EventHandler PasswordRequired
		{
			add
			{
				m_TextExtractor.PasswordRequired += value;
			}
			remove
			{
				m_TextExtractor.PasswordRequired -= value;
			}
		}

		/// <summary>
		/// Gets or sets password for processed PDF document.
		/// </summary>
		public string Password
		{
			get
			{
				return m_TextExtractor.Password;
			}

			set
			{
				m_TextExtractor.Password = value;
			}
		}

		/// <summary>
		/// Raised when error(s) occur while parsing an input PDF document.
		/// NOTE: If this event is assigned then PDFExtractor(tm) SDK tries to fix parsing errors and produce results 
		/// which are as correct as possible. If this event is not assigned then PDFExtractor(tm) SDK raises errors when they occur.
		/// </summary>
		public event BaseExtractor.ParsingErrorEventHandler ParsingError
		{
			add
			{
				m_TextExtractor.ParsingError += value;
			}
			remove
			{
				m_TextExtractor.ParsingError -= value;
			}
		}
		
		/// <summary>
		/// Returns PDF Extractor SDK version
		/// </summary>
		public string Version
		{
			get
			{
				return m_TextExtractor.Version;
			}
		}

		public LicenseInfo LicenseInfo
		{
			get
			{
				return ((BaseExtractor) m_TextExtractor).licenseManager.GetLicenseInfo();
			}
		}

		PageDataCaching IBaseExtractor.PageDataCaching
		{
			get
			{
				return m_TextExtractor.PageDataCaching;
			}
			set
			{
				m_TextExtractor.PageDataCaching = value;
			}
		}

		/// <summary>
		/// Returns a PDF file content type
		/// </summary>
		/// <returns>PDF file content type</returns>
		public PDFContentType ContentType
		{
			get
			{
				return m_TextExtractor.ContentType;
			}
		}

		/// <summary>
		/// Returns or sets a value that permits or prohibits document security check.
		/// If the value is True, a document is checked for a user password and permissions, and if they are not set, an exception is thrown.
		/// </summary>
		public bool CheckPermissions
		{
			get
			{
				return m_TextExtractor.CheckPermissions;
			}
			set
			{
				m_TextExtractor.CheckPermissions = value;
			}
		}

		/// <summary>
		/// Specifies whether a document is open. When a document is open, it often takes up memory.
		/// </summary>
		public bool IsDocumentLoaded
		{
			get
			{
				return m_TextExtractor.IsDocumentLoaded;
			}
		}

		/// <summary>
		/// Constructor. Creates an instance of the Remover.
		/// Note: Addresses current licence. PDFExtractor(tm) SDK limits for a given licence are checked by this class.
		/// </summary>
		public Remover()
		{
			this.m_TextExtractor = new TextExtractor();
		}

		/// <summary>
		/// Constructor. Creates an instance of the Remover and registers the software on the go.
		///
		/// </summary>
		/// <param name="registrationName">Registration name</param>
		/// <param name="registrationKey">Registration key</param>
		public Remover(string registrationName, string registrationKey)
		{
			this.m_TextExtractor =
				new TextExtractor(registrationName, registrationKey)
				{
					PageDataCaching = PageDataCaching.None,
				};
		}

		/// <summary>
		/// Releases the resources used by the remover.
		/// </summary>
		public void Dispose()
		{
			this.m_TextExtractor.Dispose();
		}

		/// <summary>
		/// Must be called before processing of a new document.		
		/// </summary>
		public void Reset()
		{
			m_TextExtractor.Reset();
		}


		/// <summary>
		/// Loads a document from a file given by the fileName. 
		/// </summary> 
		/// <param name="fileName">document path</param>
		public void LoadDocumentFromFile(string fileName)
		{
			m_TextExtractor.LoadDocumentFromFile(fileName);
		}

		/// <summary>
		/// Loads a document from a stream.		
		/// </summary> 
		/// <param name="documentFileStream">Stream with a document</param>
		/// <exception cref="System.ArgumentException">The supplied stream is null, or has 0 length or not readable</exception>
		public void LoadDocumentFromStream(Stream documentFileStream)
		{
			m_TextExtractor.LoadDocumentFromStream(documentFileStream);
		}

		/// <summary>
		/// Loads a document from a variant. Variant must be one of the stream types that are supported by .NET
		/// </summary>
		/// <param name="variant">Document Variant</param>
		public void LoadDocumentFromVariant(object variant)
		{
			m_TextExtractor.LoadDocumentFromVariant(variant);
		}

		/// <summary>
		/// Returns a page count in a document.
		/// </summary>
		/// <returns>the number of pages in a document</returns>
		public int GetPageCount()
		{
			return m_TextExtractor.GetPageCount();
		}

        /// <summary>
        /// Returns a page rotation angle in a document.
        /// </summary>
        /// <param name="pageIndex">Index of a page in a document</param>
        /// <returns>A rotation angle. Can be 0, 90, 180 or 270</returns>
        /// <exception cref="System.ArgumentException">Invalid page index</exception>
        /// <exception cref="System.InvalidOperationException">Document wasn't loaded</exception> 
        public int GetPageRotationAngle(int pageIndex)
        {
            return m_TextExtractor.GetPageRotationAngle(pageIndex);
        }

		/// <summary>
		/// Returns a page size in a document.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <returns>A rectangle with a page size</returns>
		/// <exception cref="System.ArgumentException">Invalid page index</exception>
		/// <exception cref="System.InvalidOperationException">Document wasn't loaded</exception> 
		[ComVisible(false)]
		public RectangleF GetPageRectangle(int pageIndex)
		{
			return m_TextExtractor.GetPageRectangle(pageIndex);
		}

		/// <summary>
		/// Returns a page size in a document.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="ignoreCropBox">
		/// true - crop box will be taken into account;
		/// false - dimensions of the complete page as defined in the PDF will be returned
		/// </param>
		/// <returns>A rectangle with a page size</returns>
		/// <exception cref="System.ArgumentException">Invalid page index</exception>
		/// <exception cref="System.InvalidOperationException">Document wasn't loaded</exception> 
		[ComVisible(false)]
		public RectangleF GetPageRectangle(int pageIndex, bool ignoreCropBox)
		{
			return m_TextExtractor.GetPageRectangle(pageIndex, ignoreCropBox);
		}

		/// <summary>
		/// Returns an x-coordinate of a top left corner of the page
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <returns>a page rectangle lest x-coordinate</returns>
		public float GetPageRect_Left(int pageIndex)
		{
			return m_TextExtractor.GetPageRect_Left(pageIndex);
        }

		/// <summary>
		/// Returns a y-coordinate of a top left corner of the page
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <returns>a page rectangle top y-coordinate</returns>
		public float GetPageRect_Top(int pageIndex)
		{
			return m_TextExtractor.GetPageRect_Top(pageIndex);
		}

		/// <summary>
		/// Returns the width of the page
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <returns>a page width</returns>
		public float GetPageRect_Width(int pageIndex)
		{
			return m_TextExtractor.GetPageRect_Width(pageIndex);
		}

		/// <summary>
		/// Returns the height of the page
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <returns>a page height</returns>
		public float GetPageRect_Height(int pageIndex)
		{
			return m_TextExtractor.GetPageRect_Height(pageIndex);
		}

		/// <summary>
		/// Returns True if a document is encrypted
		/// </summary>
		/// <returns>A flag that tells if a document is encrypted</returns>
		public bool IsEncrypted()
		{
			return m_TextExtractor.IsEncrypted();
		}

		/// <summary>
		/// Returns a bounding rectangle for a text object that is located under the specified point.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="point">A point</param> 
		/// <returns>
		/// A rectangle with bounds of the found object that is located under the specified point on a page.
		/// An empty rectangle if no object has been found
		/// </returns>
		[ComVisible(false)]
		public RectangleF GetObjectRectangleFromPoint(int pageIndex, PointF point)
		{
			if(!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded."); 
		  
			return FindObjectRectangle(m_TextExtractor, pageIndex, point);
		}

		internal static RectangleF FindObjectRectangle(TextExtractor extractor, int pageIndex, PointF point)
		{
			extractor.RegexSearch = true;

			extractor.WordMatchingMode = WordMatchingMode.ExactMatch;

			extractor.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;
			extractor.ResetExtractionArea();
			extractor.SetExtractionArea(new RectangleF(point, new SizeF(1, 1)));

			if (extractor.Find(pageIndex, @"[\w\p{IsCyrillic}]+", false))
			{
				if (extractor.FoundText.Elements.Count > 0)
				{
					RectangleF result = default(RectangleF);
					foreach (CellPlacement placement in ((SearchResultElement) extractor.FoundText.Elements[0]).Placements)
					{
						RectangleF bounds = placement.CellValue.Bounds;
						result = result == RectangleF.Empty ? bounds : RectangleF.Union(result, bounds);
					}

					return new RectangleF(result.Left, result.Top, result.Width, result.Height);
                }
			}
			
			return RectangleF.Empty;
		}

		/// <summary>
		/// Removes text with specified sequence from PDF file.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="text">Text to remove</param>
		/// <param name="caseSensitive">True if the search is case sensitive</param>
		/// <param name="fileName">Output file path</param>		
		/// <returns>True if text is removed, False otherwise</returns>
		public bool RemoveText(int pageIndex, string text, bool caseSensitive, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
                    return this.RemoveText(pageIndex, text, caseSensitive, outputStream);
			}
			catch(System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes text with specified sequence from PDF file.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="strings">Collection of strings to remove</param>
		/// <param name="caseSensitive">True if the search is case sensitive</param>
		/// <param name="fileName">Output file path</param>		
		/// <returns>True if text is removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, IEnumerable<string> strings, bool caseSensitive, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
                    return this.RemoveText(pageIndex, strings, caseSensitive, outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes text with specified sequence from PDF file.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="text">Text to remove</param>
		/// <param name="caseSensitive">True if the search is case sensitive</param>
		/// <param name="outputStream">Output stream</param>		
		/// <returns>True if text is removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, string text, bool caseSensitive, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");

			TextExtractor extractor = this.m_TextExtractor;
			extractor.RegexSearch = false;
			extractor.WordMatchingMode = WordMatchingMode.ExactMatch;

			this.m_TextExtractor.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;
			this.m_TextExtractor.ResetExtractionArea();

            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
			bool result = this.m_TextExtractor.Find(pageIndex, text, caseSensitive);
			if (result)
				Remover.RedactMatchedText(rp, new ISearchResult[] { this.m_TextExtractor.FoundText });

			this.ApplyLicenseLimits(rp, 1L);

			rp.SaveToStream(outputStream);
			rp.Dispose();
			return result;
		}

		/// <summary>
		/// Removes text with specified sequence from PDF file.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="strings">Collection of strings to remove</param>
		/// <param name="caseSensitive">True if the search is case sensitive</param>		
		/// <param name="outputStream">Output stream</param>		
		/// <returns>True if text is removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, IEnumerable<string> strings, bool caseSensitive, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");

			TextExtractor extractor = this.m_TextExtractor;
			extractor.RegexSearch = false;
			extractor.WordMatchingMode = WordMatchingMode.ExactMatch;

			this.m_TextExtractor.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;
			this.m_TextExtractor.ResetExtractionArea();

			bool result = false;

			PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
			foreach (string text in strings)
			{
				if (this.m_TextExtractor.Find(pageIndex, text, caseSensitive))
				{
					Remover.RedactMatchedText(rp, new ISearchResult[] { this.m_TextExtractor.FoundText });
					result = true;
				}
			}

			this.ApplyLicenseLimits(rp, 1L);

			rp.SaveToStream(outputStream);
			rp.Dispose();
			return result;
		}

		/// <summary>
		/// Removes text from a rectangle and saves the result to the file
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="rectangle">Bounds for remove text</param>
		/// <param name="fileName">Output file path</param>		
		/// <returns>True if text was removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, RectangleF rectangle, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
	                return this.RemoveText(pageIndex, rectangle, outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes text from a rectangles and saves the result to the file
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="rectangles">Rectangles for remove text</param>
		/// <param name="fileName">Output file path</param>		
		/// <returns>True if text was removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, IEnumerable<RectangleF> rectangles, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
	                return this.RemoveText(pageIndex, rectangles, outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes text at the specified rectangle
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="x">X-coordinate of a top left corner of the rectangle</param>
		/// <param name="y">Y-coordinate of a top left corner of the rectangle</param>
		/// <param name="width">Rectangle width</param>
		/// <param name="height">Rectangle height</param>
		/// <param name="fileName">Output file path</param>		
		/// <returns>True if the text was removed, False otherwise</returns>
		public bool RemoveText(int pageIndex, float x, float y, float width, float height, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
	                return this.RemoveText(pageIndex, new RectangleF(x, y, width, height), outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes text from a rectangle and saves the result to the stream
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="rectangle">Rectangle bounds</param>
		/// <param name="outputStream">Output stream</param>		
		/// <returns>True if text was removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, RectangleF rectangle, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");

			TextExtractor extractor = this.m_TextExtractor;
			extractor.RegexSearch = true;
			extractor.WordMatchingMode = WordMatchingMode.ExactMatch;

			this.m_TextExtractor.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;
			this.m_TextExtractor.ResetExtractionArea();
			this.m_TextExtractor.SetExtractionArea(rectangle);

			bool result = false;
            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
			if (this.m_TextExtractor.Find(pageIndex, @"[\w\p{IsCyrillic}]+", false) &&
				this.m_TextExtractor.FoundText.Elements.Count > 0)
			{
				Remover.RedactMatchedText(rp, new ISearchResult[] { this.m_TextExtractor.FoundText });
				result = true;
			}

			this.ApplyLicenseLimits(rp, 1L);

			rp.SaveToStream(outputStream);
			rp.Dispose();
			return result;
		}

		/// <summary>
		/// Removes text from the rectangles and saves result to the stream.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document for which text will be removed</param>
		/// <param name="rectangles">Rectangles for the source PDF file to remove text</param>
		/// <param name="outputStream">Output stream</param>		
		/// <returns>True if text was removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, IEnumerable<RectangleF> rectangles, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");

			TextExtractor extractor = this.m_TextExtractor;
			extractor.RegexSearch = true;
			extractor.WordMatchingMode = WordMatchingMode.ExactMatch;

			this.m_TextExtractor.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;

			bool result = false;
			if (rectangles != null)
			{
				PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
				foreach (RectangleF rectangle in rectangles)
				{
					this.m_TextExtractor.ResetExtractionArea();
					this.m_TextExtractor.SetExtractionArea(rectangle);
					if (this.m_TextExtractor.Find(pageIndex, @"[\w\p{IsCyrillic}]+", false) &&
						this.m_TextExtractor.FoundText.Elements.Count > 0)
					{
						Remover.RedactMatchedText(rp, new ISearchResult[] { this.m_TextExtractor.FoundText });
						result = true;
					}
				}

				this.ApplyLicenseLimits(rp, 1L);

				rp.SaveToStream(outputStream);
				rp.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Removes text from a rectangle and saves result to the stream.
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="x">X-coordinate of a top left corner of the rectangle</param>
		/// <param name="y">Y-coordinate of a top left corner of the rectangle</param>
		/// <param name="width">Rectangle width</param>
		/// <param name="height">Rectangle height</param>
		/// <param name="outputStream">Output stream</param>		
		/// <returns>True if the text is removed, False otherwise</returns>
		public bool RemoveText(int pageIndex, float x, float y, float width, float height, Stream outputStream)
		{
			return this.RemoveText(pageIndex, new RectangleF(x, y, width, height), outputStream);
		}

		/// <summary>
		/// Removes text at the specified position
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="point">A point with coordinates</param>
		/// <param name="fileName">Output file path</param>		
		/// <returns>True if text has been removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, PointF point, string fileName)
		{
			try
			{
				using (var file = File.Open(fileName, FileMode.Create))
                    return this.RemoveText(pageIndex, point, file);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes text from a list of points and saves the result to a file
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="points">A list of points</param>
		/// <param name="fileName">Output file path</param>		
		/// <returns>True if text has been removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, IEnumerable<PointF> points, string fileName)
		{
			try
			{
				using (var file = File.Open(fileName, FileMode.Create))
                    return this.RemoveText(pageIndex, points, file);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes text at the specified position
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="x">X-coordinate of a point</param>
		/// <param name="y">Y-coordinate of a point</param>
		/// <param name="fileName">Output file path</param>		
		/// <returns>True if text has been removed, False otherwise</returns>
		public bool RemoveText(int pageIndex, float x, float y, string fileName)
		{
			return this.RemoveText(pageIndex, new PointF(x, y), fileName);
		}

		/// <summary>
		/// Removes text at the specified position
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="point">A point with coordinates</param>
		/// <param name="outputStream">Output stream</param>		
		/// <returns>True if text has been removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, PointF point, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");

			TextExtractor extractor = this.m_TextExtractor;
			extractor.RegexSearch = true;
			extractor.WordMatchingMode = WordMatchingMode.ExactMatch;

			this.m_TextExtractor.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;
			this.m_TextExtractor.ResetExtractionArea();
			this.m_TextExtractor.SetExtractionArea(new RectangleF(point, new SizeF(1, 1)));

			bool result = false;
            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
			if (this.m_TextExtractor.Find(pageIndex, @"[\w\p{IsCyrillic}@٠-٩]+", false) &&
				this.m_TextExtractor.FoundText.Elements.Count > 0)
			{
				Remover.RedactMatchedText(rp, new ISearchResult[] { this.m_TextExtractor.FoundText });
				result = true;
			}

			this.ApplyLicenseLimits(rp, 1L);

			rp.SaveToStream(outputStream);
			rp.Dispose();
			return result;
		}

		/// <summary>
		/// Removes text at the specified positions
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="points">Source points</param>
		/// <param name="outputStream">Output stream</param>		
		/// <returns>True if text has been removed, False otherwise</returns>
		[ComVisible(false)]
		public bool RemoveText(int pageIndex, IEnumerable<PointF> points, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");

			TextExtractor extractor = this.m_TextExtractor;
			extractor.RegexSearch = true;
			extractor.WordMatchingMode = WordMatchingMode.ExactMatch;

			this.m_TextExtractor.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;

			bool result = false;
			if (points != null)
			{
                PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
				foreach (PointF point in points)
				{
					this.m_TextExtractor.ResetExtractionArea();
					this.m_TextExtractor.SetExtractionArea(new RectangleF(point, new SizeF(1, 1)));
					if (this.m_TextExtractor.Find(pageIndex, @"[\w\p{IsCyrillic}@٠-٩]+", false) &&
						this.m_TextExtractor.FoundText.Elements.Count > 0)
					{
						Remover.RedactMatchedText(rp, new ISearchResult[] { this.m_TextExtractor.FoundText });
						result = true;
					}
				}

				this.ApplyLicenseLimits(rp, 1L);

				rp.SaveToStream(outputStream);
				rp.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Removes text at the specified position
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="x">X-coordinate of a point</param>
		/// <param name="y">Y-coordinate of a point</param>
		/// <param name="outputStream">Output stream</param>		
		/// <returns>True if text has been removed, False otherwise</returns>
		public bool RemoveText(int pageIndex, float x, float y, Stream outputStream)
		{
			return this.RemoveText(pageIndex, new PointF(x, y), outputStream);
		}

		/// <summary>
		/// Removes a selected text from PDF file.
		/// </summary>
		/// <param name="searchRes">
		/// Result of search. Can be obtained from 'Find' and 'FindAllPages' methods.
		/// </param>
		/// <param name="fileName">Output file path</param>
		[ComVisible(false)]
		public void RemoveText(ISearchResult searchRes, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
				    this.RemoveText(searchRes, outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes a selected text from PDF file.
		/// </summary>
		/// <param name="searchResults">
		/// Collection of search results. Can be obtained from 'Find' and 'FindAllPages' methods.
		/// </param>
		/// <param name="fileName">Output file path</param>
		[ComVisible(false)]
		public void RemoveText(IEnumerable<ISearchResult> searchResults, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
	                this.RemoveText(searchResults, outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes a selected text from PDF file.
		/// </summary>
		/// <param name="searchRes">
		/// Result of search. Can be obtained from 'Find' and 'FindAllPages' methods.
		/// </param>
		/// <param name="outputStream">Output stream</param>
		[ComVisible(false)]
		public void RemoveText(ISearchResult searchRes, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");
		    
            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
			foreach (ISearchResult searchResult in new ISearchResult[] { searchRes })
				if (searchRes != null &&
					searchRes.Elements.Count > 0)
					Remover.RedactMatchedText(rp, new[] { searchResult });

			this.ApplyLicenseLimits(rp, 1L);
			rp.SaveToStream(outputStream);
			rp.Dispose();
		}

		/// <summary>
		/// Removes a selected text from PDF file.
		/// </summary>
		/// <param name="searchResults">
		/// Collection of search results. Can be obtained from 'Find' and 'FindAllPages' methods.
		/// </param>
		/// <param name="outputStream">Output stream</param>
		[ComVisible(false)]
		public void RemoveText(IEnumerable<ISearchResult> searchResults, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");

            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
			if (searchResults != null)
				Remover.RedactMatchedText(rp, searchResults);

			this.ApplyLicenseLimits(rp, rp.m_pagesRemoveInfo.Count);

			rp.SaveToStream(outputStream);
			rp.Dispose();
		}

		private void ApplyLicenseLimits(PdfDocument doc, long pageCount)
		{
			((BaseExtractor) m_TextExtractor).licenseManager.SetMomentalConversionNeeds(pageCount);
			((BaseExtractor) m_TextExtractor).licenseManager.SetMomentalExtraNeeds(0L);
			if (!((BaseExtractor) m_TextExtractor).licenseManager.IsDemo)
				DocumentFinisher.Complete(doc);
		}

		internal static void RedactMatchedText(PdfDocument doc, IEnumerable<ISearchResult> source)
		{
			foreach (ISearchResult searchResult in source)
				foreach (SearchResultElement searchResultElement in searchResult.Elements)
				{
					string newText = searchResultElement.MatchedText;
					foreach (CellPlacement placement in searchResultElement.Placements)
					{
						JsonValue2 obj = doc.outPdf.getObject(placement.Row);
						if (obj is StreamObject)
						{
							(obj as StreamObject).Unpack();

							Stream contentStream = (obj as StreamObject).GetDataStream();
							contentStream.Seek(placement.Column, SeekOrigin.Begin);
							for (int k = placement.Column; k < placement.Span - 1; k++)
								contentStream.WriteByte(0);
						}
					}

					if (newText == null)
						continue;

					if (newText.Trim().Length == 0)
						continue;

					try
					{
						int pi = searchResultElement.MatchedPageIndex;
						float fsize = (float)searchResultElement.MatchedFontSize;

						RenderState state = new RenderState();
						BackgroundImage background = new BackgroundImage();
						FontDescriptor font = new FontDescriptor(searchResultElement.FontName, (float)searchResultElement.FontSize, searchResultElement.FontIsBold, searchResultElement.FontIsItalic, false, false);
						doc.m_pagesRemoveInfo[pi].Canvas.DrawString(newText, font, background, fsize, (float)searchResultElement.Top + 1f, state);
					}
					catch (Exception)
					{
					}
				}
		}

		/// <summary>
		/// Removes vectors from a specific location of a page of PDF file and saves the result to the file
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="rectangle">Vector rectangle</param>
		/// <param name="fileName">Output file path</param>
		[ComVisible(false)]
		public void RemoveVectors(int pageIndex, RectangleF rectangle, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
	                this.RemoveVectors(pageIndex, rectangle, outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes vectors from a specific location of a page of PDF file and saves the result to the file
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="x">X-coordinate of a top left corner of the rectangle</param>
		/// <param name="y">Y-coordinate of a top left corner of the rectangle</param>
		/// <param name="width">Rectangle width</param>
		/// <param name="height">Rectangle height</param>
		/// <param name="fileName">Output file path</param>
		public void RemoveVectors(int pageIndex, float x, float y, float width, float height, string fileName)
		{
			this.RemoveVectors(pageIndex, new RectangleF(x, y, width, height), fileName);
		}

		/// <summary>
		/// Removes vectors from a specific location of a page of PDF file and saves the result to the stream
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="rectangle">Vector rectangle</param>
		/// <param name="outputStream">Output stream</param>
		[ComVisible(false)]
		public void RemoveVectors(int pageIndex, RectangleF rectangle, Stream outputStream)
		{
			if (!this.IsDocumentLoaded)
				throw new PDFExtractorException(@"The document is not loaded.");

			this.m_TextExtractor.ExtractionAreaUsageMode = ExtractionAreaUsageMode.UseAllIntersectingObjects;
			this.m_TextExtractor.ResetExtractionArea();

			this.m_TextExtractor.SetExtractionArea(rectangle);
		    
            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
			PageGraphics page = this.m_TextExtractor.FindPage(pageIndex);

			Remover.BlankVectorObjects(rp, page);

			this.ApplyLicenseLimits(rp, 1L);

			rp.SaveToStream(outputStream);
			rp.Dispose();
		}

		/// <summary>
		/// Removes vectors from a specific location of a page of PDF file and saves the result to the stream
		/// </summary>
		/// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="x">X-coordinate of a top left corner of the rectangle</param>
		/// <param name="y">Y-coordinate of a top left corner of the rectangle</param>
		/// <param name="width">Rectangle width</param>
		/// <param name="height">Rectangle height</param>
		/// <param name="outputStream">Output stream</param>
		public void RemoveVectors(int pageIndex, float x, float y, float width, float height, Stream outputStream)
		{
			this.RemoveVectors(pageIndex, new RectangleF(x, y, width, height), outputStream);
		}

		internal static void BlankVectorObjects(PdfDocument doc, PageGraphics page)
		{
			foreach (GraphicsGroup group in page.Groups)
				foreach (CellPlacement placement in group.Items)
				{
					JsonValue2 obj = doc.outPdf.getObject(placement.Row);
					if (obj is StreamObject)
					{
						(obj as StreamObject).Unpack();

						Stream contentStream = (obj as StreamObject).GetDataStream();
						contentStream.Seek(placement.Column, SeekOrigin.Begin);
						for (int k = placement.Column; k < placement.Span - 1; k++)
							contentStream.WriteByte(0);
					}
				}
		}

		/// <summary>
		/// Removes images from a specific location of a page of PDF file and saves the result to the file
		/// </summary>
        /// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="point">Point inside image which will be removed</param>
		/// <param name="fileName">Output file path</param>
		[ComVisible(false)]
		public void RemoveImage(int pageIndex, PointF point, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
	                this.RemoveImage(pageIndex, point, outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes image from a specific location of a page of PDF file and saves the result to the stream
		/// </summary>
        /// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="point">Point inside image which will be removed</param>
		/// <param name="outputStream">Output stream</param>
		[ComVisible(false)]
		public void RemoveImage(int pageIndex, PointF point, Stream outputStream)
		{
            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);

			GraphLayout page = this.m_TextExtractor.pages[pageIndex];
			List<Grid> images = page.GetImages(true, true, false, null);
			PointF pagePoint = new PointF((float)(point.X + page.MinGap), (float)(page.PageHeight - point.Y + page.MaxGap));

			foreach (Grid image in images)
			{
				if (!image.IsExternal || image.References == null)
					continue;

				RectangleF rect = new RectangleF((float)image.Frame.X, (float)image.Frame.Y, (float)image.Frame.Width, (float)image.Frame.Height);

				if (rect.Contains(pagePoint))
				{
					foreach (CellPlacement imageRef in image.References)
						Remover.BlankContentSpan(rp, imageRef);
				}
			}

			this.ApplyLicenseLimits(rp, 1L);

			rp.SaveToStream(outputStream);
		    rp.Dispose();
		}

		/// <summary>
		/// Removes image from a specific location of a page of PDF file and saves the result to the file
		/// </summary>
        /// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="x">X-coordinate of a targeted point</param>
		/// <param name="y">Y-coordinate of a targeted point</param>
		/// <param name="fileName">Output file path</param>
		public void RemoveImage(int pageIndex, float x, float y, string fileName)
		{
			this.RemoveImage(pageIndex, new PointF(x, y), fileName);
		}

		/// <summary>
		/// Removes images from a specific location of a page of PDF file and saves the result to the file
		/// </summary>
        /// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="rectangle">Rectangle of location of image. It can be list of images</param>
		/// <param name="fileName">Output file path</param>
		[ComVisible(false)]
		public void RemoveImages(int pageIndex, RectangleF rectangle, string fileName)
		{
			try
			{
				using (var outputStream = File.Open(fileName, FileMode.Create))
	                this.RemoveImages(pageIndex, rectangle, outputStream);
			}
			catch (System.IO.IOException ex)
			{
				throw new PDFExtractorException(@"Cannot open the output file: ", ex);
			}
		}

		/// <summary>
		/// Removes image from a specific location of a page of PDF file and saves the result to the stream
		/// </summary>
        /// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="rectangle">Rectangle of location of image</param>
		/// <param name="outputStream">Output stream</param>
		[ComVisible(false)]
		public void RemoveImages(int pageIndex, RectangleF rectangle, Stream outputStream)
		{
            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);

			GraphLayout page = this.m_TextExtractor.pages[pageIndex];
			List<Grid> images = page.GetImages(true, true, false, null);
			RectangleF pageRectangle = new RectangleF((float)(rectangle.X + page.MinGap), (float)(page.PageHeight - rectangle.Y - rectangle.Height + page.MaxGap), rectangle.Width, rectangle.Height);

			foreach (Grid image in images)
			{
				if (!image.IsExternal || image.References == null)
					continue;

				RectangleF rect = new RectangleF((float)image.Frame.X, (float)image.Frame.Y, (float)image.Frame.Width, (float)image.Frame.Height);

				if (pageRectangle.Contains(rect))
				{
					foreach (CellPlacement imageRef in image.References)
						Remover.BlankContentSpan(rp, imageRef);
				}
			}

			this.ApplyLicenseLimits(rp, 1L);

			rp.SaveToStream(outputStream);
			rp.Dispose();
		}

		/// <summary>
		/// Removes image from a specific location of a page of PDF file and saves the result to the file
		/// </summary>
        /// <param name="pageIndex">Index of a page in a document</param>
		/// <param name="x">X-coordinate of a top left corner of the rectangle</param>
		/// <param name="y">Y-coordinate of a top left corner of the rectangle</param>
		/// <param name="width">Rectangle width</param>
		/// <param name="height">Rectangle height</param>
		/// <param name="fileName">Output file path</param>
		public void RemoveImages(int pageIndex, float x, float y, float width, float height, string fileName)
		{
			this.RemoveImages(pageIndex, new RectangleF(x, y, width, height), fileName);
		}

		internal void RemoveImagesNamed(string imageID, string outputFile)
		{
            PdfDocument rp = new PdfDocument(this.m_TextExtractor.master);
			foreach (Grid image in this.m_TextExtractor.pages[0].GetImages(true, true, false, null))
			{
				if (!image.IsExternal || image.Name != imageID)
					continue;

				if (image.References == null)
					continue;

				foreach (CellPlacement imageRef in image.References)
					Remover.BlankContentSpan(rp, imageRef);
			}

			this.ApplyLicenseLimits(rp, 1L);

			using (var file = File.Open(outputFile, FileMode.Create))
			{
				rp.SaveToStream(file); 
				rp.Dispose();
			}
		}

		internal static Grid FindImageAtPoint(List<Grid> images, PointF point)
		{
			foreach (Grid image in images)
			{
				if (!image.IsExternal || image.References == null)
					continue;

				RectangleF rect = new RectangleF((float)image.Frame.X, (float)image.Frame.Y, (float)image.Frame.Width, (float)image.Frame.Height);

				if (rect.Contains(point))
					return image;
			}
			return null;
		}

		internal static void BlankContentSpan(PdfDocument doc, CellPlacement imageRef)
		{
		    JsonValue2 obj = doc.outPdf.getObject(imageRef.Row);
		    if (obj is StreamObject)
		    {
		        (obj as StreamObject).Unpack();

		        MemoryStream ms = (obj as StreamObject).GetDataStream();
                Stream contentStream = ms;

                contentStream.Seek(imageRef.Column, SeekOrigin.Begin);
		        for (int k = imageRef.Column; k < imageRef.Span - 1; k++)
		            contentStream.WriteByte(0);
		    }
		}
	}
}
