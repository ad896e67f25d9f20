/*
 * Maps numeric format ids to format strings, keeping ids below 164 in a prefilled built-in table
 * and ids from 164 up in a separate custom table. Incoming entries and records go through
 * SetString, which picks the table by id. AddString reuses the id of an identical custom string or
 * hands out a new id from 164 upward. GetString searches both tables, except that id 14 always
 * resolves to the current culture's short date pattern. The index accessors and CustomCount walk
 * the custom entries in ascending id order.
 */
using System.Collections;
using System.Globalization;

// internal types

internal struct StringEntry 
{ 
	public ushort Id; 
	public string Text; 
	
	public StringEntry(ushort id, string text) 
	{ 
		Id = id; Text = text;
	}
}

internal class StringTable2 
{
    // Built-in formats starts with id=0
    // id format description
    //  0    General
    //  1    0
    //  2    0.00
    //  3    #,##0
    //  4    #,##0.00
    //  9    0%
    // 10    0.00%                
    // 11    0.00E+00
    // 12    # ?/?
    // 13    # ??/??
    // 14    MM-DD-YY (in Excel but really its the system culture format!)
    // 15    D-MMM-YY
    // 16    D-MMM
    // 17    MMM-YY
    // 18    h:mm AM/PM
    // 19    h:mm:ss AM/PM
    // 20    h:mm
    // 21    h:mm:ss
    // 22    M/D/YY h:mm
    // 37    #,##0 ;(#,##0)       
    // 38    #,##0 ;[Red](#,##0)       
    // 39    #,##0.00;(#,##0.00)"      
    // 40    #,##0.00;[Red](#,##0.00)"
    // 41    _(* #,##0_);_(* (#,##0);_(* "-"_);_(@_)   
    // 42    _($* #,##0_);_($* (#,##0);_($* "-"_);_(@_) 
    // 43    _(* #,##0.00_);_(* (#,##0.00);_(*0\"-\"??_);_(@_) 
    // 44    _($* #,##0.00_);_($* (#,##0.00);_($* "-"??_);_(@_)
    // 45    mm:ss
    // 46    [h]:mm:ss
    // 47    mmss.0 
    // 48    ##0.0E+0 
    // 49    @       

    private SortedList builtInFormats = new SortedList();
    /// <summary>
    /// Keys must be boxed ushort values, because lookups pass ushort ids and GetKey results are
    /// cast back to ushort; SortedList keeps them ascending, so the last index holds the largest
    /// id.
    /// </summary>
    private SortedList customFormats = new SortedList();

    public StringTable2() {
        // Ids 23 to 36 are not prefilled, so GetString returns null for them until SetString
        // stores a value; the value stored under 14 is never read back, because GetString answers
        // id 14 first.
        builtInFormats.Add((ushort)0, "");
        builtInFormats.Add((ushort)1, "0");
        builtInFormats.Add((ushort)2, "0.00");
        builtInFormats.Add((ushort)3, "#,##0");
        builtInFormats.Add((ushort)4, "#,##0.00");
        builtInFormats.Add((ushort)5, "");
        builtInFormats.Add((ushort)6, "");
        builtInFormats.Add((ushort)7, "");
        builtInFormats.Add((ushort)8, "");
        builtInFormats.Add((ushort)9, "0%");
        builtInFormats.Add((ushort)10, "0.00%");
        builtInFormats.Add((ushort)11, "0.00E+00");
        builtInFormats.Add((ushort)12, "# ?/?");
        builtInFormats.Add((ushort)13, "# ??/??");
        builtInFormats.Add((ushort)14, "");
        builtInFormats.Add((ushort)15, "d-MMM-yy");
        builtInFormats.Add((ushort)16, "d-MMM");
        builtInFormats.Add((ushort)17, "MMM-yy");
        builtInFormats.Add((ushort)18, "h:mm AM/PM");
        builtInFormats.Add((ushort)19, "h:mm:ss AM/PM");
        builtInFormats.Add((ushort)20, "h:mm");
        builtInFormats.Add((ushort)21, "h:mm:ss");
        builtInFormats.Add((ushort)22, "M/d/yy h:mm");
        builtInFormats.Add((ushort)37, "#,##0 ;(#,##0)");
        builtInFormats.Add((ushort)38, "#,##0 ;[Red](#,##0)");
        builtInFormats.Add((ushort)39, "#,##0.00;(#,##0.00)\"");
        builtInFormats.Add((ushort)40, "#,##0.00;[Red](#,##0.00)\"");
        builtInFormats.Add((ushort)41, "_(* #,##0_);_(* (#,##0);_(* \"-\"_);_(@_) ");
        builtInFormats.Add((ushort)42, "_($* #,##0_);_($* (#,##0);_($* \"-\"_);_(@_)");
        builtInFormats.Add((ushort)43, "_(* #,##0.00_);_(* (#,##0.00);_(*0\"-\"??_);_(@_)");
        builtInFormats.Add((ushort)44, "_($* #,##0.00_);_($* (#,##0.00);_($* \"-\"??_);_(@_)");
        builtInFormats.Add((ushort)45, "mm:ss");
        builtInFormats.Add((ushort)46, "[h]:mm:ss");
        builtInFormats.Add((ushort)47, "mmss.0");
        builtInFormats.Add((ushort)48, "##0.0E+0");
        builtInFormats.Add((ushort)49, "@");
    }

    internal SortedList CustomStrings {
        // The assigned list replaces the whole custom table, and its keys must be ushort for the
        // casts and lookups elsewhere in the class to work.
        set { customFormats = value; }
    }

    /// <summary>
    /// Ids below 164 add to or overwrite the built-in table, so they never appear in CustomCount or
    /// the index accessors.
    /// </summary>
    internal void SetString(ushort id, string text)
	{
		// This format is shared
		if ((id<164))
		{
			// Some workbooks like to redefine builtin format, and we had to 
			// Duplicating it
			builtInFormats[id]=text;
			return;
		}
		customFormats[id]= text;
	}
    
    internal void SetEntry(StringEntry entry) {
        SetString(entry.Id, entry.Text);
    }

    internal void SetLocalized(TextRecord record) {
        // The record's RecordType value is used as the format id.
        SetString(record.RecordType, record.Text);
    }

    public ushort AddString(string text)  {
        // An identical text that is already in the custom table returns its existing id instead of
        // being added a second time.
        int x=customFormats.IndexOfValue(text);
        if (x<0) {           
            ushort centry;
            if (customFormats.Keys.Count>0)
            {
                // Starts from the largest custom id, for example keys {164, 170} give 171, while
                // keys that are all below 164 restart at 164.
                centry=(ushort)customFormats.GetKey(customFormats.Keys.Count-1);
                if (centry<164)
                    centry=164;
                else
                    centry++;
                // Skips any id that is already taken, so Add never meets a duplicate key.
                while (customFormats.IndexOfKey(centry)>-1)
                    centry++;
            } else {
                centry=164;
            }
            customFormats.Add(centry, text);
			return(centry);
		}
        return (ushort)customFormats.GetKey(x);
    }

    public string GetString(ushort id) {
        // This is special case for built in date format 14
        if (id==14) return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
		if (builtInFormats.Contains(id)) 
			return (string)builtInFormats[id];
		// The SortedList indexer yields null for an id found in neither table, and that null is
		// returned as the result.
		return (string)customFormats[id];
    }

    internal ushort GetKeyAt(int index) {
        // Valid indexes run from 0 to CustomCount - 1 in ascending id order; GetValueAt uses the
        // same index for the matching text.
        return (ushort)customFormats.GetKey(index);
    }

    internal string GetValueAt(int index) {
        return (string)customFormats.GetByIndex(index);
    }

    internal bool HasKey(ushort id) {
        return customFormats.ContainsKey(id);
    }

    internal string GetCustomString(ushort id) {
        return (string)customFormats[id];
    }

    internal int CustomCount {
        get { return customFormats.Count; }
    }
}
