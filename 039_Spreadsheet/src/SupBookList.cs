/*
 * Keeps an ordered list of SupBookRecord entries and finds, or appends, the one a reference text
 * points to. ResolveReference builds a candidate record from the text, scans the existing entries
 * of the same kind and stops at the first match; if nothing matches, it appends the candidate. It
 * returns the entry's position in ValueIndex. ValueOffset and ValueLength both receive a sheet
 * position, or -2 for add-in and link entries.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;

internal class SupBookList
{
    private ArrayList items = new ArrayList();

    public SupBookRecord this[int index]
    {
        get
        {
            return (SupBookRecord)this.items[index];
        }
    }

    public int Count
    {
        get
        {
            return this.items.Count;
        }
    }

    public void Add(SupBookRecord item)
    {
        this.items.Add(item);
    }

    /// <summary>
    /// A Workbook is required for Internal references: when b is null it is taken from the
    /// worksheet, and the sheet lookup dereferences it.
    /// </summary>
    internal FormatDefaults ResolveReference(char[] a, Workbook b, Worksheet c)
    {
        SupBookRecord n = new SupBookRecord(a, b, c);

        if (b == null && c != null)
            b = c.Workbook;

        FormatDefaults z = new FormatDefaults();

        for (int i = 0; i < this.items.Count; i++)
        {
            // Only entries of the candidate's kind are compared. A ValueIndex above -1 ends the
            // scan, so the first matching entry wins.
            if (this[i].Kind == n.Kind)
            {
                switch (n.Kind)
                {
                    case NameKind.External:
                        if (this[i].DisplayName == n.DisplayName)
                        {
                            z.ValueIndex = i;

                            // The scan does not stop early, so with duplicate sheet names the last
                            // matching position is kept. A name that is not found is added to the
                            // entry.
                            for (int j = 0; j < this[i].SheetCount; j++)
                            {
                                if (this[i].GetName(j) == n.GetName(0))
                                {
                                    z.ValueOffset = (short)j;
                                    z.ValueLength = (short)j;
                                }
                            }

                            if (z.ValueOffset < 0)
                            {
                                this[i].AddName(n.GetName(0));
                                z.ValueOffset = (short)this[i].SheetCount;
                                z.ValueLength = (short)this[i].SheetCount;
                            }
                        }
                        break;
                    case NameKind.Internal:
                        // Any Internal entry matches. The sheet part is the text after the first
                        // ']', and when the workbook has no such sheet the offsets keep their
                        // initial values.
                        z.ValueIndex = i;
                        string sheetName = new string(a);
                        int n1 = sheetName.IndexOf(']');
                        if (n1 > -1)
                            sheetName = sheetName.Substring(n1 + 1);
                        n1 = b.Worksheets.IndexOf(sheetName);
                        if (n1 > -1)
                        {
                            z.ValueOffset = (short)n1;
                            z.ValueLength = (short)n1;
                        }
                        break;
                    case NameKind.AddIn:
                        // An add-in reference matches the first add-in entry and uses -2 in place
                        // of a sheet position.
                        z.ValueIndex = i;
                        z.ValueOffset = -2;
                        z.ValueLength = -2;
                        break;
                    case NameKind.Link:
                        if (this[i].DisplayName == n.DisplayName)
                        {
                            z.ValueIndex = i;
                            z.ValueOffset = -2;
                            z.ValueLength = -2;
                        }
                        break;
                    default:
                        throw new Exception("Slrf39:787.");
                }

                if (z.ValueIndex > -1)
                    break;
            }
        }

        // No entry matched, so the candidate is appended and its new position is returned; a new
        // external entry points at its first sheet.
        if (z.ValueIndex == -1)
        {
            this.items.Add(n);
            z.ValueIndex = this.items.Count - 1;

            switch (n.Kind)
            {
                case NameKind.External:
                    z.ValueOffset = 0;
                    z.ValueLength = 0;
                    break;
                case NameKind.Internal:

                    string sheetName = new string(a);
                    int n1 = sheetName.IndexOf(']');
                    if (n1 > -1)
                        sheetName = sheetName.Substring(n1 + 1);
                    n1 = b.Worksheets.IndexOf(sheetName);
                    if (n1 > -1)
                    {
                        z.ValueOffset = (short)n1;
                        z.ValueLength = (short)n1;
                    }
                    break;
                case NameKind.AddIn:
                    z.ValueOffset = -2;
                    z.ValueLength = -2;
                    break;
                case NameKind.Link:
                    z.ValueOffset = -2;
                    z.ValueLength = -2;
                    break;
                default:
                    throw new Exception("Slrf39:830.");
            }
        }

        return z;
    }
}
