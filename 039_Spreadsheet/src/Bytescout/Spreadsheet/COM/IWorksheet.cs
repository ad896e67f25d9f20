/*
 * Declares the contract for a single sheet. It covers naming, activation, visibility and
 * protection, and used-range bounds. It gives access to cells, ranges, rows and columns, view and
 * page settings, pictures and hyperlinks. It also handles searching, recalculation, and exporting
 * that one sheet to TXT, CSV, HTML, XML, PDF or byte arrays. Export overloads mirror each other
 * for a Stream and a file name, and TXT and CSV also accept a ConversionOptions object in place of
 * separate arguments.
 */
using System;
using System.Drawing;
using System.IO;

using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Implementation.Biff;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.COM.Extensions;
using System.Text;
using InteropExtensions;

namespace Bytescout.Spreadsheet.COM
{
	public interface IWorksheet
	{
		string Name { get; set; }
		bool Active { get; set; }
		/// <summary>
		/// Protected has no setter, so on this interface the state changes only through Protect and
		/// UnProtect. The second Protect form passes EnhancedSheetProtection flags, the same type
		/// that ProtectionOptions exposes.
		/// </summary>
		bool Protected { get; }
		void Protect(string Password);
		void Protect(string Password, EnhancedSheetProtection Options);
		void UnProtect(string Password);
		EnhancedSheetProtection ProtectionOptions { get; }
		uint DefaultColumnWidth
		{
			get;
			set;
		}
		bool IsEmpty { get; }
		/// <summary>
		/// Two sets of bounds are exposed, UsedRange and NotEmpty. Each gives a row and column
		/// minimum and maximum as separate int members.
		/// </summary>
		int UsedRangeRowMin { get; }
		int UsedRangeRowMax { get; }
		int UsedRangeColumnMin { get; }
		int UsedRangeColumnMax { get; }
		int NotEmptyRowMin { get; }
		int NotEmptyRowMax { get; }
		int NotEmptyColumnMin { get; }
		int NotEmptyColumnMax { get; }

		Rows Rows { get; }
		Columns Columns { get; }
		/// <summary>
		/// A cell is reached either by row and column numbers or by an A1-style reference string.
		/// Each can go through the indexer or through the Cell method with the same arguments.
		/// </summary>
		Cell this[int row, int col] { get; }
		Cell this[String A1Ref] { get; }
		Cell Cell(int row, int col);
		Cell Cell(String A1Ref);

		/// <summary>
		/// Range takes either the row and column of two corners or one A1-style string.
		/// </summary>
		Range Range(int row1, int col1, int row2, int col2);
		Range Range(string A1Ref);

		ViewOptions ViewOptions { get; }
		HyperLinks Hyperlinks { get; }

		/// <summary>
		/// forceQuotation is available only on the longest TXT and CSV forms, declared after the
		/// ConversionOptions overloads.
		/// </summary>
		void SaveAsTXT(Stream stream);
		void SaveAsTXT(Stream stream, String Delimiter);
		void SaveAsTXT(Stream stream, String Delimiter, String QuoteSymbol);
		void SaveAsTXT(Stream stream, String Delimiter, String QuoteSymbol, Encoding encoding);
		void SaveAsTXT(Stream stream, ConversionOptions options);
		void SaveAsTXT(string FileName);
		void SaveAsTXT(string FileName, String Delimiter);
		void SaveAsTXT(string FileName, String Delimiter, String QuoteSymbol);
		void SaveAsTXT(string FileName, String Delimiter, String QuoteSymbol, Encoding encoding);
		void SaveAsTXT(string FileName, ConversionOptions options);
		void SaveAsTXT(Stream stream, String Delimiter, String QuoteSymbol, Encoding encoding, bool forceQuotation);
		void SaveAsTXT(string FileName, String Delimiter, String QuoteSymbol, Encoding encoding, bool forceQuotation);
		void SaveAsCSV(Stream stream);
		void SaveAsCSV(Stream stream, String Delimiter);
		void SaveAsCSV(Stream stream, String Delimiter, String Quote);
		void SaveAsCSV(Stream stream, String Delimiter, String Quote, Encoding encoding);
		void SaveAsCSV(Stream stream, ConversionOptions options);
		void SaveAsCSV(string FileName);
		void SaveAsCSV(string FileName, String Delimiter);
		void SaveAsCSV(string FileName, String Delimiter, String Quote);
		void SaveAsCSV(string FileName, String Delimiter, String Quote, Encoding encoding);
		void SaveAsCSV(string FileName, ConversionOptions options);
		void SaveAsCSV(Stream stream, String Delimiter, String Quote, Encoding encoding, bool forceQuotation);
		void SaveAsCSV(string FileName, String Delimiter, String Quote, Encoding encoding, bool forceQuotation);
		/// <summary>
		/// HTML export also accepts a StreamWriter. XML export has no delimiter or quote options,
		/// only an optional Encoding.
		/// </summary>
		void SaveAsHTML(string FileName);
		void SaveAsHTML(Stream stream);
		void SaveAsHTML(StreamWriter streamWriter);
		void SaveAsXML(string FileName);
		void SaveAsXML(string FileName, Encoding encoding);
		void SaveAsXML(Stream stream);
		void SaveAsXML(Stream stream, Encoding encoding);
		/// <summary>
		/// Byte-array forms exist only for CSV, TXT, XML and HTML. PDF output goes to a file name
		/// or a Stream.
		/// </summary>
		byte[] GetAsBytesArrayCSV();
		byte[] GetAsBytesArrayTXT();
		byte[] GetAsBytesArrayXML();
		byte[] GetAsBytesArrayHTML();

		/// <summary>
		/// Find with arguments sets case sensitivity, regular-expression matching and search
		/// direction. The parameterless Find and FindNext take nothing, so they work from state
		/// held by the implementation.
		/// </summary>
		Cell Find(string searchString, bool caseSensitive, bool useRegularExpressions, bool searchBackwards);
		Cell Find();
		Cell FindNext();
		Image BackgroundPicture
		{
			get;
			set;
		}
		SHEETVISIBILITY Visible
		{
			get;
			set;
		}
		PageSetup PageSetup { get; set; }
		void Calculate();
		Generic.Pictures Pictures { get; }

		void SaveAsPDF(string fileName);
		void SaveAsPDF(string fileName, bool autoSize);
		void SaveAsPDF(Stream stream);
		void SaveAsPDF(Stream stream, bool autoSize);
		void SaveAsPDF(string fileName, bool autoSize, string password);
		void SaveAsPDF(Stream stream, bool autoSize, string password);
	}
}
