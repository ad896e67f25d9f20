using System;
using System.Collections;
using Bytescout.Spreadsheet;

internal class FormatRegistry
{
	public FormatRegistry(Workbook workbook)
	{
		this.workbook = workbook;
	}

	public ExtendedFormat this[int index]
	{
		get
		{
			return (ExtendedFormat)this.formats[index];
		}
	}

	public int Count
	{
		get
		{
			return this.formats.Count;
		}
	}

	public ExtendedFormat Add(ExtendedFormat format)
	{
		// The hashtable lookup finds an equal format that is already registered, and that stored
		// instance is returned instead of a second copy, so callers should keep the returned
		// object.
		bool flag = this.formatIndex.ContainsKey(format);
		if (!flag)
		{
			this.formatIndex.Add(format, this.formats.Count);
			this.formats.Add(format);
			this.addedSinceCompact++;
			// Compaction runs on the 201st new format since the counter last restarted.
			bool flag2 = this.addedSinceCompact > 200;
			if (flag2)
			{
				this.Compact();
				this.addedSinceCompact = 0;
				// The format just added has no references yet, so Compact may drop it. If it was
				// dropped, it is appended again at the new end.
				if (!this.formatIndex.ContainsKey(format))
				{
					this.formatIndex.Add(format, this.formats.Count);
					this.formats.Add(format);
				}
			}
		}
		else
		{
			return (ExtendedFormat)this.formats[(int)this.formatIndex[format]];
		}
		return format;
	}

	public ExtendedFormat Add(CellEntry format)
	{
		// Wraps the entry with the workbook's colors, then removes duplicates through the other
		// overload.
		ExtendedFormat format2 = new ExtendedFormat(format, this.workbook.Colors);
		return this.Add(format2);
	}

	public void Clear()
	{
		// addedSinceCompact is left unchanged here.
		this.formats.Clear();
		this.formatIndex.Clear();
	}

	private void Compact()
	{
		// agtg is zeroed here, then raised once for each column, row and cell format in every
		// worksheet.
		for (int i = 0; i < this.formats.Count; i++)
		{
			ExtendedFormat extendedFormat = (ExtendedFormat)this.formats[i];
			extendedFormat.agtg = 0;
		}
		for (int c = 0; c < this.workbook.Worksheets.Count; c++)
		{
			var worksheet = this.workbook.Worksheets[c];
			for (int d = 0; d < worksheet.Columns.agsp.auxa; d++)
			{
				worksheet.Columns[d].ExtFormat.agtg++;
			}
			for (int f = 0; f < worksheet.Rows.agyc.auxc; f++)
			{
				var row = worksheet.Rows[f];
				row.agxh.agtg++;
				for (int g = 0; g < row.cells.auuz; g++)
				{
					row.cells[g].extFormat.agtg++;
				}
			}
		}
		// Walking backward keeps RemoveAt from shifting entries not yet checked. The loop stops
		// before index 0, so the first format stays even when its agtg is zero.
		for (int i = this.formats.Count - 1; i > 0; i--)
		{
			bool flag = ((ExtendedFormat)this.formats[i]).agtg == 0;
			if (flag)
			{
				this.formats.RemoveAt(i);
			}
		}
		// Removals shift positions, so the map is rebuilt from the new order.
		this.formatIndex.Clear();
		for (int j = 0; j < this.formats.Count; j++)
		{
			this.formatIndex.Add((ExtendedFormat)this.formats[j], j);
		}
	}

	private int addedSinceCompact;

	private Workbook workbook;

	private ArrayList formats = new ArrayList();

	private Hashtable formatIndex = new Hashtable();
}
