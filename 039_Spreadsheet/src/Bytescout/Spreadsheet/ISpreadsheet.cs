/*
 * Declares loading and saving a whole spreadsheet from files or streams in XLS, XLSX, XML, CSV and
 * TXT forms. It also gives access to the loaded Workbook and its worksheets.
 */
using System;
using System.IO;

namespace Bytescout.Spreadsheet
{
	public interface ISpreadsheet
	{
		/// <summary>
		/// Load a file by name (XLS, XML format).
		/// </summary>
		/// <param name="FileName">FileName</param>
		void LoadFromFile(String FileName);
		
		/// <summary>
		/// The numbered overloads differ only in which of Delimiter, Cache and Encoding they
		/// accept.
		/// </summary>
		void LoadFromFile2(String FileName, String Delimiter); // CSV only
		
		void LoadFromFile3(String FileName, CacheType Cache); // XLS only
		
		void LoadFromFile4(String FileName, CacheType Cache, String Delimiter); // XLS, CSV
		
		void LoadFromFile5(String FileName, String Delimiter, System.Text.Encoding Encoding); // CSV, TXT

		void LoadFromStream(Stream AStream);

		void LoadFromStream2(Stream AStream, CacheType Cache);

		/// <summary>
		/// Stream overloads 3 to 5 take the format as a SpreadsheetFormatType, while LoadFromStream
		/// and LoadFromStream2 take none.
		/// </summary>
		void LoadFromStream3(Stream AStream, Constants.SpreadsheetFormatType SType);

		void LoadFromStream4(Stream AStream, Constants.SpreadsheetFormatType SType, CacheType Cache);

		void LoadFromStream5(Stream AStream, Constants.SpreadsheetFormatType SType, String Delimiter, System.Text.Encoding Encoding); 

		void SaveAsXML(String FileName);
		
		void SaveAsXLS(String FileName);

        void SaveAsXLSX(String FileName);

		void SaveAs(String FileName); // CSV only

		/// <summary>
		/// SaveAs2 and SaveToStream2 pick the output format from SpreadsheetFormatType; the other
		/// save methods fix the format by their name or comment.
		/// </summary>
		void SaveAs2(String FileName, Constants.SpreadsheetFormatType SType);

		void SaveToStreamXLS(Stream AStream);

        void SaveToStreamXLSX(Stream stream);

        void SaveToStreamXML(Stream AStream);

		void SaveToStreamCSV(Stream AStream);

		void SaveToStreamTXT(Stream AStream);
		
		void SaveToStream(Stream AStream); // CSV only

		void SaveToStream2(Stream AStream, Constants.SpreadsheetFormatType SType);

		Workbook Workbook{ get;set;}

		/// <summary>
		/// A method taking an index, not an indexer, so it is called as Worksheet(0).
		/// </summary>
		Worksheet Worksheet(int Index);
	}
}
