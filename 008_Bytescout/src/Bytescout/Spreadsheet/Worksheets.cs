using System;
using System.Collections;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.COM;

namespace Bytescout.Spreadsheet
{
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class Worksheets : IEnumerable, IWorksheets
	{
		private Workbook workbook;
		ArrayList ltTables = new ArrayList();

		public Worksheets(Workbook Workbook)
		{
			workbook= Workbook;
		}

		public IEnumerator GetEnumerator()
		{
			return ltTables.GetEnumerator();
		}

		public Worksheet this[int index]
		{
			get
			{
				if ((index>-1) && (index<ltTables.Count))
					return (Worksheet)ltTables[index];
				else
					throw new IndexOutOfRangeException(string.Format(Resources.GetString("Worksheets_Get_IndexOutOfRange"), index));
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
			for (int i=0; i<ltTables.Count; i++)
			{
				if (((Worksheet)ltTables[i]).Name.ToUpper()==Name.ToUpper())
				{
					return (Worksheet)ltTables[i];
				}
			}
			return null;
		}
		
		public ushort IndexOf(string Name)
		{
			string newName = Name;
			if (Name[0] == '\'')
			{
				if (Name[Name.Length-1] == '\'')
				{
					newName = Name.Substring(1, Name.Length - 2);
				}
			}
			for (ushort i =0;i<ltTables.Count;i++)
			{
				if (((Worksheet)ltTables[i]).Name.ToUpper()==newName.ToUpper()) 
				{
					return i;
				}
			}	
			throw new SpreadsheetException(string.Format(Resources.GetString("Worksheets_Get_NameNotFound"), Name));
		}

		private bool SheetExists(string nm)
		{
			//Search for a Worksheet with the same name like nm
			for (int i=0;i<ltTables.Count;i++)
			{
				if (((Worksheet)ltTables[i]).Name.ToUpper()==nm.ToUpper())
				{
					return true;
				}
			}	
			return false; //not found new name
		}
		private string GenerateSheetName(string ws)
		{	
			//Make sure a new Worksheet has a unique name
			if (ws=="")  //no name specified, make a name
			{
				ws=GetNewWSName(Resources.GetString("Worksheets_Set_Ws"),1); //generate a new name
			}
			if (ws.Length>31) //too long, 31 is max
				throw(new Exception(Resources.GetString("Worksheets_Set_AddWs_InvalidName")));

			//Ok,name specified,is it Unique?
			if (!SheetExists(ws))   //Made it here ,so name is Unique or was generated as unique
				return ws;
			else  //name not empty, is not Unique,
				throw (new Exception(Resources.GetString("Worksheets_Set_AddWs_InvalidName1") + ws + Resources.GetString("Worksheets_Set_AddWs_InvalidName2")));

		}
		private string GetNewWSName(string ws,int wsc)
		{	//make a new unique name from current prefix and count
			string nws;
			if (wsc!=0)
			{
				nws=ws+wsc.ToString();     // make new name with current count
			}
			else
			{
				nws=ws;
				wsc=1;
			}
			while (SheetExists(nws)) //make sure its unique
			{
				wsc=wsc+1;
				if (ws==Resources.GetString("Worksheets_Set_Ws"))
				{
					nws=ws+wsc.ToString();     // make new name with current count
				}
				else
				{
					nws=ws+Resources.GetString("Worksheets_Set_AddWs_InvalidName3")+wsc.ToString()+Resources.GetString("Worksheets_Set_AddWs_InvalidName4");
				}
			}
			return nws;  //return new, guaranteed unique name
		}

		/// <summary>
		/// Add a new Worksheet to the file with a generated name
		/// The next default name + n value is used
		/// </summary>
		/// <returns>A reference to the Worksheet object. NB: To set the active tab use workbook.worksheets[x].Active=true;</returns>
		public Worksheet Add()
		{
			return Add("");
		}

		/// <summary>
		/// Add a new Worksheet to the file with the specified name
		/// If the name is empty, the next default name + n value is used
		/// The new name must be unique.
		/// </summary>
		/// <param name="Name">The name of the Worksheet to add</param>
		/// <returns>A reference to the Worksheet object. NB: To set the active tab use workbook.worksheets[x].Active=true;</returns>
		public Worksheet Add(string Name)
		{
			Worksheet ws = new Worksheet(GenerateSheetName(Name), workbook);
			Worksheet newWorksheet = ws;
			AddWorksheet(newWorksheet);
            if (ws.Visible == SHEETVISIBILITY.VISIBLE)
            {
                bool isAnyVisibleWorksheet = false;
                for (ushort i = 0; i < ltTables.Count; i++)
                {
                    if (this[i].Active)
                    {
                        isAnyVisibleWorksheet = true;
                        break;
                    }
                }
                if (!isAnyVisibleWorksheet)
                {
                    ws.Active = true;
                }
            }

			return ws;
		}

		/// <summary>
		/// Give the worksheet a unique name and add it to the collection
		/// </summary>
		/// <param name="ws">The Worksheet object to rename</param>
        internal void RenameWorksheet(Worksheet ws)
		{
			if (ws.Name=="") //Not named yet
			{
				ws.Name=Resources.GetString("Worksheets_Set_Ws");
			}
			ws.Name=GetNewWSName(ws.Name,0);

			AddWorksheet(ws);
		}

		private void AddWorksheet(Worksheet ws)
		{
			ltTables.Add(ws);
			if (workbook.ExternalSheets != null)
			{
				for (ushort i = 0; i < workbook.ExternalSheets.Count; ++i)
				{
					ExternalReference refSheet = workbook.ExternalReferences[workbook.ExternalSheets.GetXTI(i)];
					if (refSheet.Type == ExternalReferenceType.InternalDocument)
					{
						refSheet.SheetCount = (ushort)ltTables.Count;
					}
				}
			}
		}

		/// <summary>
		/// Add a new sheet at a specific position
		/// </summary>
		/// <param name="Index">Insert before worksheet number n</param>
		/// <param name="Name">Name of the new worksheet, must be unique</param>
		/// <returns>Reference to new worksheet</returns>
		public Worksheet Insert(int Index, string Name)
		{
			Worksheet ws = new Worksheet(GenerateSheetName(Name), workbook);
			return InsertWorksheet(Index, ws);
		}

		private Worksheet InsertWorksheet(int Index, Worksheet ws)
		{
			ltTables.Insert(Index,ws);

			if (workbook.ExternalSheets != null)
			{
				for (ushort i = 0; i < workbook.ExternalSheets.Count; ++i)
				{
					ExternalReference refSheet = workbook.ExternalReferences[workbook.ExternalSheets.GetXTI(i)];
					if (refSheet.Type == ExternalReferenceType.InternalDocument)
					{
						if (workbook.ExternalSheets.GetFirstSheetIndex(i) != 0xFFFF && workbook.ExternalSheets.GetFirstSheetIndex(i) >= Index)
							workbook.ExternalSheets.SetFirstSheetIndex(i, (ushort)(workbook.ExternalSheets.GetFirstSheetIndex(i) + 1));
						if (workbook.ExternalSheets.GetLastSheetIndex(i) != 0xFFFF && workbook.ExternalSheets.GetLastSheetIndex(i) >= Index)
							workbook.ExternalSheets.SetLastSheetIndex(i, (ushort)(workbook.ExternalSheets.GetLastSheetIndex(i) + 1));
						refSheet.SheetCount = (ushort)ltTables.Count;
					}
				}	// end for loop on  external sheets
			}

			return ws;
		}

		/// <summary>
		/// Move a Worksheet from SourceIndex to DestIndex, adjust any External Sheets references to account for the move 
		/// </summary>
		/// <param name="SourceIndex">The current index of the sheet to move</param>
		/// <param name="DestIndex">The new desired index of the sheet to move</param>
		public void Move(int SourceIndex, int DestIndex)
		{
			object w;

			w = ltTables[SourceIndex];
			ltTables.RemoveAt(SourceIndex);
			ltTables.Insert(DestIndex, w);

			((Worksheet)ltTables[workbook.ActivePaneSheet]).Active = true;

			if (workbook.ExternalSheets != null)
			{
				if (SourceIndex > DestIndex)
				{
					for(ushort i = 0; i < workbook.ExternalSheets.Count; ++i)
					{
						ExternalReference refSheet = workbook.ExternalReferences[workbook.ExternalSheets.GetXTI(i)];
						if (refSheet.Type == ExternalReferenceType.InternalDocument)
						{
							if (workbook.ExternalSheets.GetFirstSheetIndex(i) == SourceIndex) //moved sheet itself
							{
								workbook.ExternalSheets.SetFirstSheetIndex(i, (ushort) (workbook.ExternalSheets.GetFirstSheetIndex(i) + DestIndex - SourceIndex));
							}
							else
								if ((workbook.ExternalSheets.GetFirstSheetIndex(i) != 0xFFFF) && (workbook.ExternalSheets.GetFirstSheetIndex(i) >= DestIndex) && (workbook.ExternalSheets.GetFirstSheetIndex(i) < SourceIndex)) //sheet number is affected
							{
								workbook.ExternalSheets.SetFirstSheetIndex(i, (ushort) (workbook.ExternalSheets.GetFirstSheetIndex(i) + 1));
							}
							if (workbook.ExternalSheets.GetLastSheetIndex(i) == SourceIndex) //moved sheet itself
							{
                                workbook.ExternalSheets.SetLastSheetIndex(i, (ushort)(workbook.ExternalSheets.GetLastSheetIndex(i) + DestIndex - SourceIndex));
							}
							else
								if ((workbook.ExternalSheets.GetLastSheetIndex(i) != 0xFFFF) && (workbook.ExternalSheets.GetLastSheetIndex(i) >= DestIndex) && (workbook.ExternalSheets.GetLastSheetIndex(i) < SourceIndex)) //sheet number is affected
							{
								workbook.ExternalSheets.SetLastSheetIndex(i, (ushort) (workbook.ExternalSheets.GetLastSheetIndex(i) + 1));
							}
                        }
					}	// end for loop on  external sheets

				} // end if source > dest
				else
				{
					for (ushort i = 0; i < workbook.ExternalSheets.Count; ++i)
					{
						ExternalReference refSheet = workbook.ExternalReferences[workbook.ExternalSheets.GetXTI(i)];
						if (refSheet.Type == ExternalReferenceType.InternalDocument)
						{
							if (workbook.ExternalSheets.GetFirstSheetIndex(i) == SourceIndex) //moved sheet itself
							{
								workbook.ExternalSheets.SetFirstSheetIndex(i, (ushort)(workbook.ExternalSheets.GetFirstSheetIndex(i) + DestIndex - SourceIndex));
							}
							else if ((workbook.ExternalSheets.GetFirstSheetIndex(i) != 0xFFFF) && (workbook.ExternalSheets.GetFirstSheetIndex(i) <= DestIndex) && (workbook.ExternalSheets.GetFirstSheetIndex(i) > SourceIndex))
							{
								workbook.ExternalSheets.SetFirstSheetIndex(i, (ushort)(workbook.ExternalSheets.GetFirstSheetIndex(i) - 1));
							}

							if (workbook.ExternalSheets.GetLastSheetIndex(i) == SourceIndex) //moved sheet itself
							{
								workbook.ExternalSheets.SetLastSheetIndex(i, (ushort) (workbook.ExternalSheets.GetLastSheetIndex(i) + DestIndex - SourceIndex));
							}
							else if ((workbook.ExternalSheets.GetLastSheetIndex(i) != 0xFFFF) && (workbook.ExternalSheets.GetLastSheetIndex(i) <= DestIndex) && (workbook.ExternalSheets.GetLastSheetIndex(i) > SourceIndex))
							{
								workbook.ExternalSheets.SetLastSheetIndex(i, (ushort)(workbook.ExternalSheets.GetLastSheetIndex(i) - 1));
							}
						}
					}	// end for loop on  external sheets
				} // end if source > dest
			} // end if this.ExternalSheets != null
		}

		/// <summary>
		/// Copy Worksheet SourceIndex forming a new worksheet NewSheetName from SourceIndex & store at DestIndex
		/// </summary>
		/// <param name="SourceIndex">The index of the source worksheet</param>
		/// <param name="DestIndex">The index to store the new worksheet</param>
		/// <param name="NewSheetName">The name of the new Worksheet, must be unique</param>

		public void Copy(int SourceIndex, int DestIndex, string NewSheetName)
		{
			Copy(SourceIndex, DestIndex, NewSheetName, false);
		}

		/// <summary>
		/// Copy Worksheet SourceIndex forming a new worksheet NewSheetName from SourceIndex & store at DestIndex
		/// </summary>
		/// <param name="SourceIndex">The index of the source worksheet</param>
		/// <param name="DestIndex">The index to store the new worksheet</param>
		/// <param name="NewSheetName">The name of the new Worksheet, must be unique</param>
		public void Copy(int SourceIndex, int DestIndex, string NewSheetName, bool OfficeArtCopy)
		{
			NewSheetName = GenerateSheetName(NewSheetName);
			//clone the source worksheet
			Worksheet WorksheetCopy = ((Worksheet)ltTables[SourceIndex]).CloneWithArrayValues();


			WorksheetCopy.Name = NewSheetName;
			//set OfficeArtCopy property
			WorksheetCopy.OfficeArtCopy = OfficeArtCopy;

			//insert the new worksheet at the dest. index
			InsertWorksheet(DestIndex, WorksheetCopy);
		}

		/// <summary>
		/// Delete the worksheet at the specified index
		/// </summary>
		/// <param name="Index">Index of worksheet to Delete</param>
		public void Delete(int Index)
		{
			ltTables.RemoveAt(Index);

			if (workbook.ExternalSheets != null)
			{
				for(ushort i=0;i<this.workbook.ExternalSheets.Count ; ++i)
				{
					ExternalReference refSheet = workbook.ExternalReferences[workbook.ExternalSheets.GetXTI(i)];
					if (refSheet.Type == ExternalReferenceType.InternalDocument)
					{
						if (workbook.ExternalSheets.GetFirstSheetIndex(i) == Index) //local ref to internal sheet deleted
							workbook.ExternalSheets.SetFirstSheetIndex(i, 0xFFFF); // no sheet this ref now
						else if (workbook.ExternalSheets.GetFirstSheetIndex(i) != 0xFFFF && workbook.ExternalSheets.GetFirstSheetIndex(i) > Index)
							workbook.ExternalSheets.SetFirstSheetIndex(i, (ushort)(workbook.ExternalSheets.GetFirstSheetIndex(i) - 1));

						if (workbook.ExternalSheets.GetLastSheetIndex(i) == Index) //local ref to internal sheet deleted
							workbook.ExternalSheets.SetLastSheetIndex(i, 0xFFFF); // no sheet this ref now
						else if (workbook.ExternalSheets.GetLastSheetIndex(i) != 0xFFFF && workbook.ExternalSheets.GetLastSheetIndex(i) > Index)
							workbook.ExternalSheets.SetLastSheetIndex(i, (ushort)(workbook.ExternalSheets.GetLastSheetIndex(i) - 1));

						refSheet.SheetCount = (ushort)ltTables.Count;
					}
				}
			}
		}

		/// <summary>
		/// Delete the worksheet with the specified Name
		/// </summary>
		/// <param name="Name">Name of worksheet to Delete</param>
		public void Delete(string Name)
		{
			for (int i = 0; i < ltTables.Count; i++)
			{
				if (Name == this[i].Name)
				{
					Delete(i);
					break;
				}
			}
		}

		/// <summary>
		/// Delete all worksheets and reset the external references
		/// </summary>
		public void DeleteAll()
		{
			ltTables.Clear();
			workbook.ExternalSheets = null;
			workbook.ExternalReferences = new ExternalReferenceCollection();
		}
		/// <summary>
		/// Return number of WS in file
		/// </summary>
		public int Count  //Return number of TABLES in file
		{
			get{return (ltTables.Count);}
		}
	}
}
