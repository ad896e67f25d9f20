/*
 * Declares the worksheet collection: lookup by index or name, adding, inserting, loading from a
 * file, moving, copying and deleting sheets, and the count.
 */
using System;
using System.Resources;
using System.Text;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using InteropExtensions;

namespace Bytescout.Spreadsheet.COM
{
	public interface IWorksheets
	{
		Worksheet this[int index] { get; }
		Worksheet this[string Name] { get; }
		Worksheet ByName(string Name);
		/// <summary>
		/// IndexOf returns a ushort, while the indexer, Insert, Move, Copy and Delete take an int.
		/// The result widens to int without a cast.
		/// </summary>
		ushort IndexOf(string Name);
		Worksheet Add(string Name);
		Worksheet Add();
		Worksheet AddFromFile(string FileName);
		Worksheet AddFromFile(string FileName, string Delimiter, Encoding Encoding);
		Worksheet Insert(int Index, string Name);
		void Move(int SourceIndex, int DestIndex);
		void Copy(int SourceIndex, int DestIndex, String NewSheetName);
		void Delete(int Index);
		void Delete(string Name);
		void DeleteAll();
		int Count { get; }
	}
}
