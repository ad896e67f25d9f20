using System;
using System.Text;
using System.Resources;

using System.IO;
using PDFCore;
using PDFCore.Utils;
using SD = System.Drawing;
using PDFCore.Converter;
using Bytescout.Utils;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Used to extract text from PDF documents.
	/// </summary>
	public partial class TextExtractor : BaseTextExtractor, ITextExtractor
	{
		/// <summary>
		/// Use <b>RegexSearch</b> property to enable regular expression search.
		/// </summary>
		/// <see cref="Find">Find</see>
		private bool _regexSearch;

		private string _searchString;
		private SearchResult _lastFoundSearchResult;
		private int _searchPageIndex = -1;


		/// <summary>
		/// Found text.
		/// </summary>
		public ISearchResult FoundText
		{
			get { return this._lastFoundSearchResult; }
		}

		/// <summary>
		/// Specifies use of regular expression to search.
		/// </summary>
		/// <remarks>
		/// Use this parameter to set whether the <see cref="Find">Find/FindNext</see> should search as regular expression pattern.
		/// </remarks>
		/// <example>
		/// <code>
		/// [ VB.NET ]
		/// extractor.<b>RegexSearch</b> = True
		/// extractor.Find(extractor.Pages(0), "("+regexpVal.Text+")", True)
		/// do while extractor.FindNext()
		/// 	foundCount += 1
		/// loop
		/// 
		/// [ C# ]
		/// extractor.<b>RegexSearch</b> = true;
		/// extractor.Find(extractor.Pages[0], "("+regexpVal.Text+")", true);
		/// while (extractor.FindNext())
		/// 	foundCount++;
		/// </code>
		/// </example>
		public bool RegexSearch
		{
			get { return _regexSearch; }
			set { _regexSearch = value; }
		}

		private WordMatchingMode _wordMatchingMode = WordMatchingMode.SmartMatch;
		/// <summary>
		/// Defines word-matching mode.
		/// </summary>
		/// <see cref="Find"/>
		public WordMatchingMode WordMatchingMode
		{
			get { return this._wordMatchingMode; }
			set { this._wordMatchingMode = value; }
		}


		/// <summary>
		/// Text to put between pages when retrieving text of more than one page.
		/// </summary>
		/// <remarks>
		/// Set to empty string to disable page separating.
		/// </remarks>
		public string PageSeparator
		{
			get { return this._pageSeparator; }
			set { this._pageSeparator = value; }
		}

		private string _wordMatchingPunctuationMarks = ".\"'“”";

		/// <summary>
		/// Punctiation marks that are to be ignored when performing word-matching.
		/// This is a string containing characters that will be skipped when searching,
		/// [e.g. to match "hi" with "hi!" you must put "!" (and the other punctuation
		/// characters you wish to exclude) into the <b>WordMatchingPunctuationMarks</b>.
		/// </summary>
		public string WordMatchingPunctuationMarks
		{
			get { return this._wordMatchingPunctuationMarks; }
			set { this._wordMatchingPunctuationMarks = value; }
		}

		/// <summary>
		/// The default separator is a form feed (0x0C), placed between pages in multi-page output.
		/// </summary>
		private string _pageSeparator = "\x0c";
		
		/// <summary>
		/// Constructs an instance of <b>TextExtractor</b> class.
		/// </summary>
		public TextExtractor()
		{
			InitProperties();
		}

		/// <summary>
		/// Constructs an instance of <b>TextExtractor</b> class.
		/// </summary>
		/// <param name="registrationName">Your registration name or company name.</param>
		/// <param name="registrationKey">Any nondecimal key.</param>
		public TextExtractor(string registrationName, string registrationKey)
			: base(registrationName, registrationKey)
		{
			InitProperties();
		}

		private void InitProperties()
		{
			// These defaults are set after the base constructor runs, so they override whatever
			// the base class set for the same properties.
			TrimSpaces = false;
			DetectNewColumnBySpacesRatio = 1.2f;
		}

		/// <summary>
		/// Resets extractor.
		/// </summary>
		public override void Reset()
		{
			// Clearing the search state makes a later FindNext return false until Find is called
			// again.
			this._searchString = null;

			this._searchPageIndex = -1;

			if (this._lastFoundSearchResult != null)
			{
				this._lastFoundSearchResult.Dispose();
				this._lastFoundSearchResult = null;
			}
			base.Reset();
		}

		internal override void CheckRegInfo()
		{
			base.CheckRegInfo();
			if (!this.RegInfo.TextExtraction)
			{
				throw new PDFExtractorException("Your license key does not support this functionality, please contact us at support@selmero.com for more information");
			}
		}

		/// <summary>
		/// Gets text from whole document.
		/// </summary>
		/// <returns>
		/// 	String containing extracted text.
		/// </returns>
		public string GetText()
		{
			// An end page of -1 is clamped to the last page, so this reads every page.
			return GetText(0, -1);
		}

		/// <summary>
		/// Gets text from a specified page range.
		/// </summary>
		/// <param name="startPage">Start index.</param>
		/// <param name="endPage">End index. Pass -1 to use the page count.</param>
		/// <returns>
		/// <see cref="string"/> containing extracted text from specified page range.
		/// </returns>
		public string GetText(int startPage, int endPage)
		{
			if (this.Document == null)
				throw new PDFExtractorException("Document is not loaded.");

			// Out-of-range bounds are clamped instead of rejected. Only a start beyond the clamped
			// end throws. For example, with 5 pages, (-3, 99) becomes (0, 4), and (7, 99) throws.
			if (startPage < 0)
				startPage = 0;

			// On a document with no pages, endPage becomes -1. Then startPage 0 is greater than
			// endPage, and the range is reported as invalid.
			if (endPage < 0 || endPage > this.Pages.Length - 1)
				endPage = this.Pages.Length - 1;

			if (startPage > endPage)
				throw new PDFExtractorException("Invalid range specified.");
			
			StringBuilder sb = new StringBuilder();

			for (int i = startPage; i <= endPage; i++)
			{
				PDFTextConverter page = (PDFTextConverter)this.Pages[i];
				this.SetupExtractor(page);

				if (this.ApplyExtractionArea(page, ExtractionArea))
				{
					// For text output the area is applied without filtering during parsing. Find
					// and FindNext set this to true instead.
					page.FilterByExtractionAreaOnParsing = false;
					page.ResetGroupedObjects();
				}

				// Column mode needs unsorted objects so that reading order follows columns. It
				// also removes hyphenation and drops formatting.
				if (ExtractColumnByColumn)
				{
					page.SortTextObjectsByCoordinates = false;
					page.AutoRemoveHyphenation = true;
					page.PreserveFormattingOnTextExtraction = false;
				}
				else
				{
					page.SortTextObjectsByCoordinates = true;
				}

				sb.Append(page.Parse());

				// The separator also follows the last page of a multi-page range. A single page
				// gets none.
				if (startPage != endPage)
				{
					sb.AppendLine();
					sb.Append(this.PageSeparator);
				}

			}

			return sb.ToString();
		}

		/// <summary>
		/// Gets text from the specified page.
		/// </summary>
		/// <param name="pageIndex">Page index.</param>
		/// <returns>
		/// 	String containing extracted text.
		/// </returns>
		public string GetTextFromPage(int pageIndex)
		{
			return this.GetText(pageIndex, pageIndex);
		}

		/// <summary>
		/// Saves text of document to the specified file.
		/// </summary>
		/// <param name="fileName">File to write text.</param>
		public void SaveTextToFile(string fileName)
		{
			string s = this.GetText();
			try
			{

				using (StreamWriter sw = new StreamWriter(fileName))
				{
					sw.Write(s);
				}
			}
			catch (Exception ex)
			{
				throw new PDFExtractorException("Failed to save text to specified file.", ex);
			}
		}

		/// <summary>
		/// Saves text of document to the specified file.
		/// </summary>
		/// <param name="startPage">Start index.</param>
		/// <param name="endPage">End index.</param>
		/// <param name="fileName">File to write text.</param>
		public void SaveTextToFile(int startPage, int endPage, string fileName)
		{
			string s = this.GetText(startPage, endPage);
			try
			{

				using (StreamWriter sw = new StreamWriter(fileName))
				{
					sw.Write(s);
				}
			}
			catch (Exception ex)
			{
				throw new PDFExtractorException("Failed to save text to specified file.", ex);
			}
		}

		/// <summary>
		/// Saves text of document to the specified stream.
		/// </summary>
		/// <param name="stream">Output stream.</param>
		public void SaveTextToStream(Stream stream)
		{
			string s = this.GetText();
			try
			{

				// The writer is not disposed, so the caller's stream stays open. Flush pushes the
				// buffered text into it.
				StreamWriter sw = new StreamWriter(stream);
				sw.Write(s);
				sw.Flush();
			}
			catch (Exception ex)
			{
				throw new PDFExtractorException("Failed to save text to stream.", ex);
			}
		}

		/// <summary>
		/// Saves text from the specified page range to the specified stream.
		/// </summary>
		/// <param name="startPage">Start index.</param>
		/// <param name="endPage">End index.</param>
		/// <param name="stream">Output stream.</param>
		public void SaveTextToStream(int startPage, int endPage, Stream stream)
		{
			string s = this.GetText(startPage, endPage);
			try
			{

				StreamWriter sw = new StreamWriter(stream);
				sw.Write(s);
				sw.Flush();
			}
			catch (Exception ex)
			{
				throw new PDFExtractorException("Failed to save text to stream.", ex);
			}
		}

		/// <summary>
		/// Saves text of the specified page to the specified file.
		/// </summary>
		/// <param name="pageIndex">Page index.</param>
		/// <param name="fileName">File to write text.</param>
		public void SavePageTextToFile(int pageIndex, string fileName)
		{
			string s = this.GetTextFromPage(pageIndex);
			try
			{

				using (StreamWriter sw = new StreamWriter(fileName))
				{
					sw.Write(s);
				}
			}
			catch (Exception ex)
			{
				throw new PDFExtractorException("Failed to save text to specified file.", ex);
			}
		}

		/// <summary>
		/// Saves text of the specified page to the specified stream.
		/// </summary>
		/// <param name="pageIndex">Page index.</param>
		/// <param name="stream">Output stream.</param>
		public void SavePageTextToStream(int pageIndex, Stream stream)
		{
			string s = this.GetTextFromPage(pageIndex);
			try
			{

				// Like the other stream overloads, the writer is not disposed, so the caller's
				// stream stays open.
				StreamWriter sw = new StreamWriter(stream);
				sw.Write(s);
				sw.Flush();
			}
			catch (Exception ex)
			{
				throw new PDFExtractorException("Failed to save text to stream.", ex);
			}
		}

		/// <summary>
		/// Searches the specified text in the specified page.
		/// </summary>
		/// <param name="pageIndex">Page index.</param>
		/// <param name="text">Search string.</param>
		/// <param name="caseSensitive">Whether search should be case sensitive.</param>
		/// <returns>
		/// <c>true</c> if text found; otherwise <c>false</c>.
		/// </returns>
		/// <exception cref="PDFExtractorException">Document is not loaded.</exception>
		/// <exception cref="PDFExtractorException">Document contains no pages.</exception>
		/// <exception cref="IndexOutOfRangeException">Invalid page index.</exception>
		/// <example>
		/// <code>
		/// [ VB.NET ]
		/// extractor.Find(extractor.Pages(0), "(\S+" + vbCrLf + "\S+)@(\S+" + vbCrLf + "\S+)", True)
		/// extractor.RegexSearch = True
		/// extractor.Find(extractor.Pages(0), "([0-9]{3}) [0-9]{3}-[0-9]{4}", True)
		/// 
		/// [ C# ]
		/// extractor.Find(extractor.Pages[0], "(\\S+" + "\n" + "\\S+)@(\\S+" + "\n" + "\\S+)", true);
		/// extractor.RegexSearch = true;
		/// extractor.Find(extractor.Pages[0], "([0-9]{3}) [0-9]{3}-[0-9]{4}", true);
		/// </code>
		/// </example>
		public bool Find(int pageIndex, string text, bool caseSensitive)
		{
			// Any earlier result is discarded first. A failed or throwing Find therefore leaves
			// FoundText null.
			if (this._lastFoundSearchResult != null)
			{
				this._lastFoundSearchResult.Dispose();
				this._lastFoundSearchResult = null;
			}

			if (this.Document == null)
				throw new PDFExtractorException("Document is not loaded.");

			if (this.Document.Pages.Count == 0)
				throw new PDFExtractorException("Document contains no pages.");

			if (!Helpers.CheckBounds(this.Document.Pages, pageIndex))
				throw new IndexOutOfRangeException("Invalid page index.");

			// The text and page are stored so FindNext can continue on the same page without being
			// given them again.
			this._searchString = text;
			this._searchPageIndex = pageIndex;

			PDFConverterBase page = this.Pages[pageIndex];
			this.SetupExtractor(page);
			page.search_casesensitive = caseSensitive;
			page.search_wordMatchingMode = (PDFCore.Converter.WordMatchingMode)_wordMatchingMode;
			page.search_wordMatchingPunctuationMarks = _wordMatchingPunctuationMarks;

			page.IsRendering = false;
			if (this.ApplyExtractionArea(page, ExtractionArea))
			{
				page.FilterByExtractionAreaOnParsing = true;
				page.ResetGroupedObjects();
			}

			// FindNew restarts the search on the page. FindNext on the page continues from where
			// the last match ended.
			PDFCore.Converter.SearchResult f = (PDFCore.Converter.SearchResult) page.FindNew(this._searchString, false, RegexSearch);
			if (f != null)
			{
				if (this._lastFoundSearchResult != null)
				{
					this._lastFoundSearchResult.Dispose();
					this._lastFoundSearchResult = null;
				}

				this._lastFoundSearchResult = this.CopyCoreSearchResultToExtractor(f);

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Copies the core result into extractor-owned objects. Elements are numbered from 0 in
		/// enumeration order.
		/// </summary>
		private SearchResult CopyCoreSearchResultToExtractor(PDFCore.Converter.SearchResult foundResult)
		{
			SearchResult sr = new SearchResult(
				foundResult.FoundText, foundResult.Left, foundResult.Top,
				foundResult.Width, foundResult.Height) { PageIndex = this._searchPageIndex };
			int i = 0;
			foreach (PDFCore.Converter.SearchResultElement coreElem in foundResult.Elements)
			{
				SearchResultElement e = new SearchResultElement
				(
					i++, coreElem.Left, coreElem.Top,
					coreElem.Width, coreElem.Height,
					coreElem.Angle, coreElem.FoundText,
					coreElem.IsNewLine,
					coreElem.FontIsBold, coreElem.FontIsItalic,
					coreElem.FontName, coreElem.FontSize,
					coreElem.FontColor
				);
				e.SetSource(this.Document, this._searchPageIndex);
				sr.Elements.Add(e);
			}
			return sr;
		}

		/// <summary>
		/// Searches for the next occurence of the search string in the document.
		/// </summary>
		/// <remarks>
		/// This method works only once after calling the <see cref="Find">Find</see> method.
		/// FindNext starts search from the end of the previous match.
		/// So, to find all matches in document invoke sequantly
		/// <c>Find(page, str, true); while (FindNext()){}</c> [C#].
		/// </remarks>
		/// <returns>
		/// <c>true</c> if text found; otherwise <c>false</c>.
		/// </returns>
		public bool FindNext()
		{
			if (this._lastFoundSearchResult != null)
			{
				this._lastFoundSearchResult.Dispose();
				this._lastFoundSearchResult = null;
			}

			// Returns false without touching the page when no successful Find setup exists, or
			// after Reset.
			if (this.Document == null || this._searchPageIndex == -1 || String.IsNullOrEmpty(this._searchString))
				return false;

			PDFConverterBase page = this.Pages[this._searchPageIndex];
			this.SetupExtractor(page);
			if (this.ApplyExtractionArea(page, ExtractionArea))
			{
				page.FilterByExtractionAreaOnParsing = true;
				page.ResetGroupedObjects();
			}

			PDFCore.Converter.SearchResult f = (PDFCore.Converter.SearchResult)page.FindNext(false);
			if (f != null)
			{
				if (this._lastFoundSearchResult != null)
				{
					this._lastFoundSearchResult.Dispose();
					this._lastFoundSearchResult = null;
				}

				this._lastFoundSearchResult = this.CopyCoreSearchResultToExtractor(f);

				return true;
			}
			else
			{
				return false;
			}
		}

	}
}
