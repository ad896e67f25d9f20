/*
 * Holds an ordered list of SheetRecord references and turns a name into SheetLinkIndexes: the
 * position of a matching reference in the list plus a column pair. ResolveReference compares a
 * freshly built SheetRecord with the stored ones by Kind and, for each kind, by Text or name. When
 * the current item yields no match, it appends the new record.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;

internal class ReferenceList2
{
	ArrayList	items = new ArrayList();

	#region Constructor
	public ReferenceList2()
	{
		
	}
	#endregion


	[System.Runtime.CompilerServices.IndexerName("Reference")]
	public SheetRecord	this[int index]
	{
		get
		{
			return	(SheetRecord)items[index];
		}
	}


	public int	Count
	{
		get
		{
			return	items.Count;
		}
	}

	public void		Add(SheetRecord record)
	{
		items.Add(record);
	}


	/// <summary>
	/// The candidate record is built from the arguments as passed; the fallback to the worksheet's
	/// parent workbook only affects the later worksheet lookups. With an empty list the loop never
	/// runs, nothing is appended, and the result is returned as constructed.
	/// </summary>
	internal SheetLinkIndexes ResolveReference(char[] name, Workbook workbook, Worksheet worksheet)
	{
		SheetRecord	reference = new SheetRecord(name, workbook, worksheet);

		if(workbook == null && worksheet != null)
			workbook = worksheet.parentWorkbook;

		SheetLinkIndexes	result = new SheetLinkIndexes();

		for(int index = 0; index < items.Count; index++)
		{
			if(this[index].Kind == reference.Kind)
			{
				switch(reference.Kind)
				{
					case OptionFlags.AddIn:
					{
						if(this[index].Text == reference.Text)
						{
							result.SheetIndex = index;

							// Each matching name overwrites the columns, so the last match among
							// the names wins.
							for(int nameIndex = 0; nameIndex < this[index].NameCount; nameIndex++)
							{
								if(this[index].GetName(nameIndex) == reference.GetName(0))
								{
									result.FirstColumn = (short)nameIndex;
									result.LastColumn = (short)nameIndex;
								}
							}

							// When no name matched, the name is added to the stored record, and
							// both columns take NameCount as read after AddName.
							if(result.FirstColumn < 0)
							{
								this[index].AddName(reference.GetName(0));
								result.FirstColumn = (short)this[index].NameCount;
								result.LastColumn = (short)this[index].NameCount;
							}
						}
						break;
					}

					case OptionFlags.Internal:
					{
						result.SheetIndex = index;

						// Text up to and including ']' is dropped before the worksheet lookup, so
						// "[Book1]Sheet2" becomes "Sheet2". An unknown sheet leaves the columns as
						// they were.
						string	sheetName = new string(name);

						int	position = sheetName.IndexOf(']');
						if(position > -1)
							sheetName = sheetName.Substring(position + 1);

						position = workbook.Worksheets.IndexOf(sheetName);
						if(position > -1)
						{
							result.FirstColumn = (short)position;
							result.LastColumn = (short)position;
						}
						break;
					}

					// Self references match on Kind alone and get -2 for both columns.
					case OptionFlags.SelfReference:
					{
						result.SheetIndex = index;
						result.FirstColumn = -2;
						result.LastColumn = -2;
						break;
					}

					case OptionFlags.External:
					{
						if(this[index].Text == reference.Text)
						{
							result.SheetIndex = index;
							result.FirstColumn = -2;
							result.LastColumn = -2;
						}
						break;
					}

					default:
					{
						throw new Exception(StringDecoder.Decode(XorHelper.XorString("", 61180), 57743));
					}
				}

				// Returns as soon as SheetIndex is set after a kind match.
				if(result.SheetIndex > -1)
					return	result;
			}


			if(result.SheetIndex == -1)
			{
				items.Add(reference);
				result.SheetIndex = items.Count - 1;

				// referenced item has not been parsed yet -> create a dummy at the end of the array
				switch(reference.Kind)
				{
					case OptionFlags.AddIn:
					{
						result.FirstColumn = 0;
						result.LastColumn = 0;
						break;
					}

					case OptionFlags.Internal:
					{
						string	sheetName = new string(name);

						int	position = sheetName.IndexOf(']');
						if(position > -1)
							sheetName = sheetName.Substring(position + 1);

						position = workbook.Worksheets.IndexOf(sheetName);

						if(position < 0)
							break;

						result.FirstColumn = (short)position;
						result.LastColumn = (short)position;
						break;
					}

					case OptionFlags.SelfReference:
					case OptionFlags.External:
					{
						result.FirstColumn = -2;
						result.LastColumn = -2;
						break;
					}

					default:
					{
						throw new Exception(StringDecoder.Decode(XorHelper.XorString("", 61180), 57743));
					}
				}
			}
		}

		return	result;
	}
}
