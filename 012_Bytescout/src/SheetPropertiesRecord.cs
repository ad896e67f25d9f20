/*
 * Decodes a sheet window record's signed ranges, option bits and four 16-bit values, and copies
 * them into a WindowOptions2 in one pass.
 */
using System;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.Constants;

internal class SheetPropertiesRecord : BiffRecord2
{
	#region Constructor
	internal SheetPropertiesRecord(byte[] data, uint offset) : base(data, offset)
	{}


	internal SheetPropertiesRecord(byte[] data) : this(data, 0)
	{}
	#endregion


	/// <summary>
	/// Payload offsets 10 to 16 fill FirstSheet, ActiveTab, SelectedTabCount and TabRatio. Offsets
	/// 4 and 6 become WindowWidth and WindowHeight, and offsets 0 and 2 become WindowLeft and
	/// WindowTop.
	/// </summary>
	public WindowOptions2 ToSheetProperties()
	{
		WindowOptions2	result = new WindowOptions2();

		result.FirstSheet = ZoomLevel;
		result.ActiveTab = PageWidth;
		result.SelectedTabCount = PageHeight;
		result.TabRatio = Margin;
		// In the default unchecked context the casts from short sign-extend, so -1 becomes
		// 4294967295.
		result.WindowWidth = (uint)RowEnd;
		result.WindowHeight = (uint)ColumnEnd;
		result.WindowLeft = RowStart;
		result.WindowTop = ColumnStart;

		// Hidden is tested first, so a value with both 0x0001 and 0x0004 set becomes hidden. With
		// neither bit set, Visibility keeps the value WindowOptions2 gave it.
		if((Options & SheetOptions.Hidden) == SheetOptions.Hidden)
			result.Visibility = VisibilityTypes.hidden;
		else if((Options & SheetOptions.VeryHidden) == SheetOptions.VeryHidden)
			result.Visibility = VisibilityTypes.veryHidden;


		result.Minimized = (Options & SheetOptions.Selected) == SheetOptions.Selected;
		result.ShowHorizontalScroll = (Options & SheetOptions.Outlined) == SheetOptions.Outlined;
		result.ShowVerticalScroll = (Options & SheetOptions.VerticalScroll) == SheetOptions.VerticalScroll;
		result.ShowSheetTabs = (Options & SheetOptions.Bordered) == SheetOptions.Bordered;
		// Hidden is true when bit 0x0040 is clear.
		result.Hidden = !((Options & SheetOptions.Collapsed) == SheetOptions.Collapsed);

		return	result;
	}



	public short RowStart
	{
		get
		{
			return	ReadInt16(0);
		}
	}

	public short ColumnStart
	{
		get
		{
			return	ReadInt16(2);
		}
	}

	public short RowEnd
	{
		get
		{
			return	ReadInt16(4);
		}
	}

	public short ColumnEnd
	{
		get
		{
			return	ReadInt16(6);
		}
	}

	public SheetOptions Options
	{
		get
		{
			return	(SheetOptions)ReadUInt16(8);
		}
	}

	public ushort ZoomLevel
	{
		set
		{
			WriteUInt16(value, 10);
		}

		get
		{
			return	ReadUInt16(10);
		}
	}

	public ushort PageWidth
	{
		get
		{
			return	ReadUInt16(12);
		}
	}

	public ushort PageHeight
	{
		get
		{
			return	ReadUInt16(14);
		}
	}

	public ushort Margin
	{
		get
		{
			return	ReadUInt16(16);
		}
	}


	/// <summary>
	/// The second group of names are aliases with the same values as the first, so testing
	/// Minimized tests bit 0x0002 exactly as Selected does.
	/// </summary>
	[Flags]
	public enum SheetOptions : ushort
	{
		Hidden = 0x0001,
		Selected = 0x0002,
		VeryHidden = 0x0004,
		Outlined = 0x0008,
		VerticalScroll = 0x0010,
		Bordered = 0x0020,
		Collapsed = 0x0040,
		Minimized = Selected,
		HorizontalScrollBar = Outlined,
		VerticalScrollBar = VerticalScroll,
		TabBar = Bordered,
		DateGrouping = Collapsed,
	}
}
