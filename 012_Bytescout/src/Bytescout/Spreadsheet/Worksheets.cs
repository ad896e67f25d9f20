/*
 * Keeps a workbook's ordered list of worksheets and patches the workbook's reference-table sheet
 * offsets and defined-name sheet indexes so they follow sheets to their new positions. Sheet names
 * are compared case-insensitively through ToUpper and are capped at 31 characters. An empty name
 * is replaced by a unique "SheetN" name. Appends pass through insertInList, while positional
 * inserts and copies pass through the private Insert overload. DeleteAll drops the reference table
 * and starts an empty external-sheet list.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Bytescout.Spreadsheet 
{
	public class Worksheets : IEnumerable, Bytescout.Spreadsheet.COM.IWorksheets
	{
		private Workbook workbook;
		/// <summary>
		/// Holds Worksheet objects in tab order; every index used by the reference table and by
		/// defined names refers to positions in this list.
		/// </summary>
		private ArrayList sheets = new ArrayList();
		
		public Worksheets(Workbook Workbook)
		{
			workbook = Workbook;
		}

		public IEnumerator GetEnumerator()
		{
			return sheets.GetEnumerator();
		}

		public Worksheet this[int index]
		{
			get
			{
				// Uses the non-short-circuit | operator, but both sides are plain comparisons, so
				// the result is the same as ||.
				if (index<0 | index>=sheets.Count)
					throw new IndexOutOfRangeException(string.Format("Invalid index: {0}",index));

				else return(Worksheet)sheets[index];
			}
		}

		public Worksheet this[string Name]
		{
			get
			{
				return ByName(Name);
			}
		}

		public Worksheet ByName(string Name)
		{
			// Compares names by their uppercased forms and returns the first match, or null when
			// none matches.
			for (int i=0; i<sheets.Count; i++)
				if (((Worksheet)sheets[i]).Name.ToUpper()==Name.ToUpper())
					return(Worksheet)sheets[i];

			return null;
		}

		/// <summary>
		/// Accepts a quoted sheet name as written in a formula. For example, 'Bob''s' is unquoted
		/// to Bob's before the case-insensitive search. Unlike ByName, it throws when no sheet
		/// matches.
		/// </summary>
		public ushort IndexOf(string Name)
		{
			string SheetName = Name;
			if (Name[0]=='\'' && Name[Name.Length-1]=='\'') 
				SheetName = Name.Substring(1, Name.Length - 2);
			SheetName = SheetName.Replace("''", "'");

			for (ushort i=0; i<sheets.Count; i++)
				if (((Worksheet)sheets[i]).Name.ToUpper()==SheetName.ToUpper())
					return i;

			throw new SpreadsheetException(string.Format("Sheet {0} not found",Name));
		}

		private bool existsWorksheetByName(string Name)
		{
			for (int i=0; i<sheets.Count; i++)
				if (((Worksheet)sheets[i]).Name.ToUpper()==Name.ToUpper())
					return true;

			return false;
		}

		/// <summary>
		/// Checks that a name is usable and returns it. Duplicates are found case-insensitively, so
		/// "DATA" is rejected when "Data" already exists.
		/// </summary>
		private string correctWorksheetName(string Name)
		{
			if (Name=="")
				Name = getWorkSheetNamePrototype("Sheet",1);

			if (Name.Length>31) throw new Exception("Worksheet name has to be less or equal to 31 characters");
			if (existsWorksheetByName(Name))
				throw new Exception("Worksheet with name " + Name + " already exists in this collection");

			return Name;
		}

		/// <summary>
		/// Returns the first name not yet in use. A non-zero Index starts from PrototypeName+Index.
		/// For example, with Sheet1 and Sheet2 present, ("Sheet",1) gives Sheet3. Index 0 tries the
		/// bare name first; other prototypes take an underscored suffix, so "Data" with Data taken
		/// gives Data_2_.
		/// </summary>
		private string getWorkSheetNamePrototype(string PrototypeName, int Index)
		{
			string NamePrototype;
			if (Index!=0)
				NamePrototype = PrototypeName + Index.ToString();
			else
			{
				NamePrototype = PrototypeName;
				Index = 1;
			}

			while (existsWorksheetByName(NamePrototype))
			{
				Index++;
				if (PrototypeName=="Sheet") NamePrototype = PrototypeName + Index.ToString();
				else NamePrototype = PrototypeName + "_" + Index.ToString() + "_";
			}
			return NamePrototype;
		}

		public Worksheet Add()
		{
			return Add("");
		}
		public Worksheet Add(string Name)
		{
			Worksheet ws = new Worksheet(correctWorksheetName(Name),workbook);
			insertInList(ws);
			// A new visible sheet becomes active only when the window's active tab is 0 and no
			// sheet in the list, including the new one, is already active.
			if (ws.Visible==Constants.SHEETVISIBILITY.Visible && workbook.windowSettings.ActiveTab==0)
			{
				bool noActiveSheet = true;
				for (int i=0; i<sheets.Count; i++)
					if (this[i].Active) { noActiveSheet = false; break; }

				if (noActiveSheet) ws.Active = true;
			}
			return ws;
		}
		public Worksheet AddFromFile(string FileName)
		{
			return AddFromFile(FileName, ",", Encoding.Default);
		}
		public Worksheet AddFromFile(string FileName, string Delimiter, Encoding Encoding)
		{
			// The name is fixed before the file is read. A file that does not exist is not an
			// error: the empty sheet is still added.
			Worksheet ws = new Worksheet(correctWorksheetName(""), workbook);
			if (File.Exists(FileName))
			{
				if (Path.GetExtension(FileName).ToLower()==".txt" ||
					Path.GetExtension(FileName).ToLower()==".csv")
				{
					CsvWorkbookReader CSVReader = new CsvWorkbookReader(FileName, Encoding);
					try
					{
						CSVReader.Delimiter = Delimiter;
						CSVReader.FillWorksheet(ws);
					}
					finally
					{
						// Disposes the reader even when setting the delimiter or filling the sheet
						// throws, so the file is released before the exception propagates.
						CSVReader.Dispose();
					}
				}
				else throw new Exception("Only *.txt and *.csv files are supported");
			}
			insertInList(ws);
			return ws;
		}
		
		/// <summary>
		/// Gives a sheet a unique name derived from its current name, starting with no suffix, and
		/// then appends it.
		/// </summary>
		internal void AssignName(Worksheet sheet)
		{
			if (sheet.Name=="") sheet.Name = "Sheet";
			sheet.Name = getWorkSheetNamePrototype(sheet.Name,0);
			insertInList(sheet);
		}
		internal void insertInList(Worksheet sheet)
		{
			sheets.Add(sheet);
			// After the append, every entry whose record kind is INTERLV gets its NameCount set to
			// the new sheet count.
			if (this.workbook.referenceTable!=null)
			{
				for (ushort i=0; i<this.workbook.referenceTable.EntryCount ;i++) 
				{
					SheetRecord fct = this.workbook.externalSheets[this.workbook.referenceTable.GetFirstOffset(i)];
					if (fct.Kind == OptionFlags.INTERLV)
						fct.NameCount = (ushort)sheets.Count;
				}
			}
		}
		
		public Worksheet Insert(int Index, string Name)
		{
			Worksheet sheet = new Worksheet(correctWorksheetName(Name), workbook);
			return Insert(Index, sheet);
		}
		/// <summary>
		/// Inserting at index shifts every later sheet right by one. For that reason, second and
		/// third offsets at or above index are increased, and 65535 offsets are left untouched.
		/// </summary>
		private Worksheet Insert(int index, Worksheet Sheet)
		{
			sheets.Insert(index, Sheet);
			if (this.workbook.referenceTable!=null)
			{
				for (ushort i=0; i<this.workbook.referenceTable.EntryCount ;i++) 
				{
					SheetRecord fct = this.workbook.externalSheets[this.workbook.referenceTable.GetFirstOffset(i)];
					if (fct.Kind == OptionFlags.INTERLV )
					{
						if (this.workbook.referenceTable.GetSecondOffset(i)!=65535 && this.workbook.referenceTable.GetSecondOffset(i)>=index)
						{
							this.workbook.referenceTable.SetSecondOffset(i, (ushort)(this.workbook.referenceTable.GetSecondOffset(i)+1));
						}
						if (this.workbook.referenceTable.GetThirdOffset(i)!=65535 && this.workbook.referenceTable.GetThirdOffset(i)>=index)
						{
							this.workbook.referenceTable.SetThirdOffset(i, (ushort)(this.workbook.referenceTable.GetThirdOffset(i)+1));
						}
						fct.NameCount = (ushort)sheets.Count;
					}
				}
			}
			// Defined names that point at the insert position or beyond move up one, so that they
			// keep pointing at the same sheet.
			if (workbook.Names!=null)
				for (int i=workbook.Names.Count-1; i>-1; i--)
				{
					DefinedName name = workbook.Names[i];
					if (name.SheetIndex>=index)
						name.SheetIndex = name.SheetIndex + 1;
				}
			return Sheet;
		}

		public void Move (int SourceIndex, int DestIndex)
		{
			// Removing the sheet first and then inserting it means DestIndex is a position in the
			// list after the removal.
			Worksheet sheet = sheets[SourceIndex] as Worksheet;

			sheets.RemoveAt(SourceIndex);
			sheets.Insert(DestIndex, sheet);
			((Worksheet)sheets[workbook.WindowWidth]).Active = true;
			if (this.workbook.referenceTable==null) return;
			// Forward moves, such as Source 1 to Dest 3, set offset 1 to 3 and shift offsets 2 and
			// 3 down to 1 and 2. Backward moves shift the range from DestIndex up to SourceIndex-1
			// up by one. Neither branch changes NameCount or defined names.
			if (SourceIndex<=DestIndex)
			{
				for (ushort n=0; n<this.workbook.referenceTable.EntryCount ;n++) 
				{
					SheetRecord fct2 = this.workbook.externalSheets[this.workbook.referenceTable.GetFirstOffset(n)];
					if (fct2.Kind == OptionFlags.INTERLV )
					{
						if (workbook.referenceTable.GetSecondOffset(n)==SourceIndex)
							this.workbook.referenceTable.SetSecondOffset(n, (ushort)(this.workbook.referenceTable.GetSecondOffset(n)+DestIndex-SourceIndex));
						else if (workbook.referenceTable.GetSecondOffset(n)!=65535 && workbook.referenceTable.GetSecondOffset(n)<=DestIndex && workbook.referenceTable.GetSecondOffset(n)>SourceIndex)
							this.workbook.referenceTable.SetSecondOffset(n, (ushort)(this.workbook.referenceTable.GetSecondOffset(n)-1));
						if (workbook.referenceTable.GetThirdOffset(n)==SourceIndex)
							this.workbook.referenceTable.SetThirdOffset(n, (ushort)(this.workbook.referenceTable.GetThirdOffset(n)+DestIndex-SourceIndex));
						else if (workbook.referenceTable.GetThirdOffset(n)!=65535 && workbook.referenceTable.GetThirdOffset(n)<=DestIndex && workbook.referenceTable.GetThirdOffset(n)>SourceIndex)
							this.workbook.referenceTable.SetThirdOffset(n, (ushort)(this.workbook.referenceTable.GetThirdOffset(n)-1));
					}
				}
			}
			else
			{
				for (ushort i=0; i<this.workbook.referenceTable.EntryCount ;i++) 
				{
					SheetRecord fct = this.workbook.externalSheets[this.workbook.referenceTable.GetFirstOffset(i)];
					if (fct.Kind == OptionFlags.INTERLV )
					{
						if (workbook.referenceTable.GetSecondOffset(i)==SourceIndex)
							this.workbook.referenceTable.SetSecondOffset(i, (ushort)(this.workbook.referenceTable.GetSecondOffset(i)+DestIndex-SourceIndex));
						else if (workbook.referenceTable.GetSecondOffset(i)!=65535 && workbook.referenceTable.GetSecondOffset(i)>=DestIndex && workbook.referenceTable.GetSecondOffset(i)<SourceIndex)
							this.workbook.referenceTable.SetSecondOffset(i, (ushort)(this.workbook.referenceTable.GetSecondOffset(i)+1));
						if (workbook.referenceTable.GetThirdOffset(i)==SourceIndex)
							this.workbook.referenceTable.SetThirdOffset(i, (ushort)(this.workbook.referenceTable.GetThirdOffset(i)+DestIndex-SourceIndex));
						else if (workbook.referenceTable.GetThirdOffset(i)!=65535 && workbook.referenceTable.GetThirdOffset(i)>=DestIndex && workbook.referenceTable.GetThirdOffset(i)<SourceIndex)
							this.workbook.referenceTable.SetThirdOffset(i, (ushort)(this.workbook.referenceTable.GetThirdOffset(i)+1));
					}
				}
			}
		}

		public void Copy(int SourceIndex, int DestIndex, string NewSheetName)
		{
			Copy(SourceIndex, DestIndex, NewSheetName, false);
		}

		public void Copy(int SourceIndex, int DestIndex, string NewSheetName, bool OfficeArtCopy)
		{
			// The name is checked before cloning, so a duplicate or overlong name throws before
			// any copy is made. OfficeArtCopy is stored inverted on the clone.
			NewSheetName = correctWorksheetName(NewSheetName);
			Worksheet newsheet = ((Worksheet)sheets[SourceIndex]).CloneSheet();
			newsheet.Name = NewSheetName;
			newsheet._dontCopyOfficeArt = !OfficeArtCopy;
			Insert(DestIndex, newsheet);
		}

		public void Delete(int Index)
		{
			// After a removal, offsets equal to Index become 65535, and larger offsets drop by
			// one. For example, deleting sheet 2 turns offset 2 into 65535 and offset 4 into 3.
			sheets.RemoveAt(Index);
			if (this.workbook.referenceTable!=null)
			{
				for (ushort i=0; i<this.workbook.referenceTable.EntryCount ;i++) 
				{
					SheetRecord fct = this.workbook.externalSheets[this.workbook.referenceTable.GetFirstOffset(i)];
					if (fct.Kind == OptionFlags.INTERLV )
					{
						if (workbook.referenceTable.GetSecondOffset(i)==Index)
							this.workbook.referenceTable.SetSecondOffset(i, 65535);
						else if (workbook.referenceTable.GetSecondOffset(i)!=65535 && workbook.referenceTable.GetSecondOffset(i)>Index)
							this.workbook.referenceTable.SetSecondOffset(i, (ushort)(this.workbook.referenceTable.GetSecondOffset(i)-1));

						if (workbook.referenceTable.GetThirdOffset(i)==Index)
							this.workbook.referenceTable.SetThirdOffset(i, 65535);
						else if (workbook.referenceTable.GetThirdOffset(i)!=65535 && workbook.referenceTable.GetThirdOffset(i)>Index)
							this.workbook.referenceTable.SetThirdOffset(i, (ushort)(this.workbook.referenceTable.GetThirdOffset(i)-1));	
						fct.NameCount = (ushort)sheets.Count;
					}
				}
			}
			// Walks the names backwards so that RemoveAt does not skip the next entry. Names
			// scoped to the deleted sheet are removed, and later ones move down one.
			if (workbook.Names!=null)
				for (int i=workbook.Names.Count-1; i>-1; i--)
				{
					DefinedName name = workbook.Names[i];
					if (name.SheetIndex==Index)
						workbook.Names.RemoveAt(i);
					else
						if (name.SheetIndex>Index)
							name.SheetIndex = name.SheetIndex - 1;
				}
		}

		public void Delete(string Name)
		{
			// Unlike ByName, this match is case-sensitive, and only the first matching sheet is
			// deleted.
			for (int i=0; i<sheets.Count; i++)
				if (Name==this[i].Name) { Delete(i); break; }
		}
		public void DeleteAll()
		{
			sheets.Clear();
			this.workbook.referenceTable=null;
			workbook.externalSheets = new ReferenceList2();
		}

		public int Count
		{
			get
			{
				return sheets.Count;
			}
		}
		

		/// <summary>
		/// Returns one more than the largest sheetId in use. For example, ids 1, 4 and 2 give 5,
		/// and an empty collection gives 1.
		/// </summary>
		internal uint GetNextSheetId()
		{
			uint[] ids = new uint[sheets.Count];
			for (int i=0; i<ids.Length; i++)
				ids[i] = this[i].sheetId;
			uint maximum = 0;
			for (int i=0; i<ids.Length; i++)
				if (ids[i] > maximum) maximum=ids[i];
			return maximum + 1;
		}
	}

}
