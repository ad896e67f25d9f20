/// <summary>
/// Decodes and encodes a page-setup record. Its data holds paper size, zoom, first page number,
/// fit-to-pages width and height, an options word, two print qualities, header and footer margins
/// as inch doubles, and a copy count, at offsets 0 through 32. ApplyTo copies these into a
/// PageSetup, turning options bits into flags, bits 10–11 into the print-errors mode (0x0800 gives
/// 2) and margins into points. SerializePageSetup writes the same layout behind a 4-byte header of
/// type 161 and length 34. It converts margins back to inches, takes the options word from
/// PrintFlags, and writes fixed defaults for a null setup.
/// </summary>
internal class PageSetupRecord : BiffRecord2
{
	internal PageSetupRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal PageSetupRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public void ApplyTo( Bytescout.Spreadsheet.BaseClasses.PageSetup pageSetup )
	{
		pageSetup.PaperSize = (Bytescout.Spreadsheet.Constants.PaperSize)this.PaperSize;
		pageSetup.Zoom = this.Zoom;
		pageSetup.FirstPageNumber = this.FirstPageNumber;
		pageSetup.FitToPagesWide = this.FitToPagesWide;
		pageSetup.FitToPagesTall = this.FitToPagesTall;
		pageSetup.Orientation = this.IsLandscape
			? Bytescout.Spreadsheet.Constants.PageOrientation.Portrait
			: Bytescout.Spreadsheet.Constants.PageOrientation.Landscape;
		pageSetup.PrintEnabled = this.ShowGridlines;
		pageSetup.BlackAndWhite = this.BlackAndWhite;
		pageSetup.Draft = this.Draft;
		pageSetup.PrintNotes = this.PrintNotes;
		pageSetup.UseFirstPageNumber = this.UseFirstPageNumber;
		pageSetup.PrintSheetEndFlag = this.PrintCommentsAtEnd;
		pageSetup.PrintErrors = (Bytescout.Spreadsheet.Constants.PrintErrors)this.PrintErrorsMode;
		pageSetup.PrintQualityHorizontal = this.HorizontalPrintQuality;
		pageSetup.PrintQualityVertical = this.VerticalPrintQuality;
		pageSetup.HeaderMargin = this.HeaderMargin;
		pageSetup.FooterMargin = this.FooterMargin;
		pageSetup.Copies = this.Copies;
	}

	public static byte[] SerializePageSetup( Bytescout.Spreadsheet.BaseClasses.PageSetup pageSetup )
	{
		byte[] n = new byte[38];

		System.BitConverter.GetBytes((ushort)161).CopyTo( n, 0 ); // rt
		System.BitConverter.GetBytes((ushort)34).CopyTo( n, 2 );  // cb

		if( pageSetup == null )
		{
			System.BitConverter.GetBytes( (ushort)0 ).CopyTo( n, 4 );
			System.BitConverter.GetBytes( (ushort)18 ).CopyTo( n, 6 );
			System.BitConverter.GetBytes( (short)1 ).CopyTo( n, 8 );
			System.BitConverter.GetBytes( (ushort)1 ).CopyTo( n, 10 );
			System.BitConverter.GetBytes( (ushort)1 ).CopyTo( n, 12 );
			System.BitConverter.GetBytes( (ushort)4 ).CopyTo( n, 14 );
			System.BitConverter.GetBytes( (ushort)0 ).CopyTo( n, 16 );
			System.BitConverter.GetBytes( (ushort)1376 ).CopyTo( n, 18 );
			System.BitConverter.GetBytes( 0.5 ).CopyTo( n, 20 );
			System.BitConverter.GetBytes( 0.5 ).CopyTo( n, 28 );
			System.BitConverter.GetBytes( (ushort)1 ).CopyTo( n, 36 );

			return n;
		}

		System.BitConverter.GetBytes( (ushort)pageSetup.PaperSize ).CopyTo( n, 4 );
		System.BitConverter.GetBytes( pageSetup.Zoom ).CopyTo( n, 6 );
		System.BitConverter.GetBytes( pageSetup.FirstPageNumber ).CopyTo( n, 8 );
		System.BitConverter.GetBytes( pageSetup.FitToPagesWide ).CopyTo( n, 10 );
		System.BitConverter.GetBytes( pageSetup.FitToPagesTall ).CopyTo( n, 12 );
		System.BitConverter.GetBytes( pageSetup.PrintFlags ).CopyTo( n, 14 );
		System.BitConverter.GetBytes( pageSetup.PrintQualityHorizontal ).CopyTo( n, 16 );
		System.BitConverter.GetBytes( pageSetup.PrintQualityVertical ).CopyTo( n, 18 );
		System.BitConverter.GetBytes( (double)CellConversionHelper.PointsToInches( pageSetup.HeaderMargin ) ).CopyTo( n, 20 );
		System.BitConverter.GetBytes( (double)CellConversionHelper.PointsToInches( pageSetup.FooterMargin ) ).CopyTo( n, 28 );
		System.BitConverter.GetBytes( pageSetup.Copies ).CopyTo( n, 36 );

		return n;
	}

	public ushort PaperSize
	{
		get
		{
			return this.ReadUInt16( 0 );
		}
	}


	public ushort Zoom
	{
		get
		{
			return this.ReadUInt16( 2 );
		}
	}


	public short FirstPageNumber
	{
		get
		{
			return this.ReadInt16( 4 );
		}
	}


	public ushort FitToPagesWide
	{
		get
		{
			return this.ReadUInt16( 6 );
		}
	}


	public ushort FitToPagesTall
	{
		get
		{
			return this.ReadUInt16( 8 );
		}
	}


	private ushort wOptions
	{
		get
		{
			return this.ReadUInt16( 10 );
		}
	}

	public bool UsesFitToPage { get { return ( this.wOptions & 0x0001) == 0x0001; } }


	public bool IsLandscape { get { return ( this.wOptions & 0x0002) == 0x0002; } }


	public bool ShowGridlines { get { return ( this.wOptions & 0x0004) == 0x0004; } }


	public bool BlackAndWhite
	{
		get
		{
			return ( this.wOptions & 0x0008) == 0x0008;
		}
	}


	public bool Draft
	{
		get
		{
			return ( this.wOptions & 0x0010) == 0x0010;
		}
	}


	public bool PrintNotes
	{
		get
		{
			return ( this.wOptions & 0x0020) == 0x0020;
		}
	}


	public bool PrintHeadings
	{
		get
		{
			return ( this.wOptions & 0x0040) == 0x0040;
		}
	}


	public bool UseFirstPageNumber
	{
		get
		{
			return ( this.wOptions & 0x0080) == 0x0080;
		}
	}


	public bool PrintCommentsAtEnd
	{
		get
		{
			return ( this.wOptions & 0x0200) == 0x0200;
		}
	}


	public byte PrintErrorsMode
	{
		get
		{
			return (byte)( ( this.wOptions & 0x0C00) >> 10 );
		}
	}

	
	public ushort HorizontalPrintQuality
	{
		get
		{
			return this.ReadUInt16( 12 );
		}
	}


	public ushort VerticalPrintQuality
	{
		get
		{
			return this.ReadUInt16( 14 );
		}
	}


	public double HeaderMarginRaw
	{
		get
		{
			return this.ReadDouble( 16 );
		}
	}


	public double HeaderMargin
	{
		get
		{
			return CellConversionHelper.InchesToPoints( this.HeaderMarginRaw );
		}
	}


	public double FooterMarginRaw
	{
		get
		{
			return this.ReadDouble( 24 );
		}
	}


	public double FooterMargin
	{
		get
		{
			return CellConversionHelper.InchesToPoints( this.FooterMarginRaw );
		}
	}


	public ushort Copies
	{
		get
		{
			return this.ReadUInt16( 32 );
		}
	}
}
