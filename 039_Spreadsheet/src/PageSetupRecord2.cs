/*
 * Reads and writes a 38-byte page setup record with identifier 0xA1. ApplyToPageSetup decodes
 * fields and option bits through the RecordBase read helpers and copies them onto a PageSetup.
 * Serialize goes the other way: it writes a 4-byte header (identifier, then body length 34) and
 * then the fields. Each write offset is its read offset plus 4; for example, Copies is read at
 * 0x20 (32) and written at 36. Margins are stored as inches and converted to and from points on
 * each side.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class PageSetupRecord2 : RecordBase
{
	internal PageSetupRecord2(byte[] data)
		: this(data, 0) { }

	internal PageSetupRecord2(byte[] data, uint offset)
		: base(data, offset) { }

        /// <summary>
        /// Applies the setup record's settings to the page setup
        /// </summary>
        /// <param name="pageSetup">The page setup instance that receives the setup parameters</param>
        public void ApplyToPageSetup(PageSetup pageSetup)
	{
		// The stored code is cast straight to the enum, so any value in the record passes through.
		pageSetup.PaperSize = (Constants.PaperSize) this.PaperSizeCode;
		pageSetup.Zoom = this.ZoomValue;
		pageSetup.FirstPageNumber = this.FirstPageNumberValue;
		pageSetup.FitToPagesWide = this.FitToPagesWideValue;
		pageSetup.FitToPagesTall = this.FitToPagesTallValue;
		// Bit 0x02 set gives Portrait; clear gives Landscape.
		pageSetup.Orientation = this.IsPortrait ? Constants.PageOrientation.Portrait : Constants.PageOrientation.Landscape;
		pageSetup.Flag4 = this.IsFlag4Set;
		pageSetup.BlackAndWhite = this.IsBlackAndWhite;
		pageSetup.Draft = this.IsDraft;
		pageSetup.PrintNotes = this.IsPrintNotes;
		pageSetup.UseFirstPageNumber = this.IsUseFirstPageNumber;
		pageSetup.Flag512 = this.IsFlag512Set;
		// PrintErrors takes bits 10 and 11 of the options word; for example, options 0x0800 gives
		// (0x0800 & 0xC00) >> 10 = 2.
		pageSetup.PrintErrors = (Constants.PrintErrors) this.PrintErrorsValue;
		pageSetup.PrintQualityHorizontal = this.PrintQualityHorizontalValue;
		pageSetup.PrintQualityVertical = this.PrintQualityVerticalValue;
		pageSetup.HeaderMargin = this.HeaderMargin;
		pageSetup.FooterMargin = this.FooterMargin;
		pageSetup.Copies = this.CopiesValue;
	}

        /// <summary>
        /// Serializes the PageSetup instance to the setup record
        /// </summary>
        /// <param name="pageSetup">The PageSetup instance with properties required to build the record</param>
        /// <returns>Byte form for the setup record</returns>
	public static byte[] Serialize(PageSetup pageSetup)
	{
		// 38 bytes is the 4-byte header plus the 34-byte body, and the last field, Copies, fills
		// bytes 36 and 37.
		byte[] result = new byte[38];

		// BitConverter uses the host byte order, so these bytes are low byte first only on
		// little-endian machines.
		byte[] biffRecordIdentifierBytes = BitConverter.GetBytes((ushort)0xA1);
		byte[] biffBlockLengthBytes = BitConverter.GetBytes((ushort)(38-4));

		for (int i = 0; i < biffRecordIdentifierBytes.Length; i++)
			result[i] = biffRecordIdentifierBytes[i];

		for (int i = 0; i < biffBlockLengthBytes.Length; i++)
			result[i+2] = biffBlockLengthBytes[i];

		// A null page setup still yields a full record, filled from fixed default values.
		if (pageSetup != null)
		{
			BitConverter.GetBytes((ushort)pageSetup.PaperSize).CopyTo(result, 4);
			BitConverter.GetBytes(pageSetup.Zoom).CopyTo(result, 6);
			BitConverter.GetBytes(pageSetup.FirstPageNumber).CopyTo(result, 8);
			BitConverter.GetBytes(pageSetup.FitToPagesWide).CopyTo(result, 10);
			BitConverter.GetBytes(pageSetup.FitToPagesTall).CopyTo(result, 12);
			// The whole options word is written at once, so the bits decoded one by one on read go
			// back together.
			BitConverter.GetBytes(pageSetup.OptionFlags).CopyTo(result, 14);
			BitConverter.GetBytes(pageSetup.PrintQualityHorizontal).CopyTo(result, 16);
			BitConverter.GetBytes(pageSetup.PrintQualityVertical).CopyTo(result, 18);
			// Each double takes 8 bytes: the header margin uses bytes 20–27 and the footer margin
			// uses bytes 28–35.
			BitConverter.GetBytes((double)SpreadsheetUtils.PointsToInches(pageSetup.HeaderMargin)).CopyTo(result, 20);
			BitConverter.GetBytes((double)SpreadsheetUtils.PointsToInches(pageSetup.FooterMargin)).CopyTo(result, 28);
			BitConverter.GetBytes(pageSetup.Copies).CopyTo(result, 36);
		}
		else
		{
			BitConverter.GetBytes((ushort)0x0).CopyTo(result, 4);
			BitConverter.GetBytes((ushort)18).CopyTo(result, 6);
			BitConverter.GetBytes((short)1).CopyTo(result, 8);
			BitConverter.GetBytes((ushort)1).CopyTo(result, 10);
			BitConverter.GetBytes((ushort)1).CopyTo(result, 12);
			BitConverter.GetBytes((ushort)0x4).CopyTo(result, 14);
			BitConverter.GetBytes((ushort)0x0).CopyTo(result, 16);
			BitConverter.GetBytes((ushort)1376).CopyTo(result, 18);
			// The default margins are 0.5 inch, written straight as inches with no conversion from
			// points.
			BitConverter.GetBytes((double)0.5).CopyTo(result, 20);
			BitConverter.GetBytes((double)0.5).CopyTo(result, 28);
			BitConverter.GetBytes((ushort)1).CopyTo(result, 36);
		}

		return result;
	}

	public ushort PaperSizeCode => this.ReadUInt16(0);

	public ushort ZoomValue => this.ReadUInt16(2);

	public short FirstPageNumberValue => this.ReadInt16(4);

	public ushort FitToPagesWideValue => this.ReadUInt16(6);

	public ushort FitToPagesTallValue => this.ReadUInt16(8);

	/// <summary>
	/// This is the options word that all the flag properties below mask.
	/// </summary>
	private ushort Options => this.ReadUInt16(0x0A);

	public bool IsFlag1Set => (Options & 0x01) == 0x01;

	public bool IsPortrait => (Options & 0x02) == 0x02;

	public bool IsFlag4Set => (Options & 0x04) == 0x04;

	public bool IsBlackAndWhite => (Options & 0x08) == 0x08;

	public bool IsDraft => (Options & 0x10) == 0x10;

	public bool IsPrintNotes => (Options & 0x20) == 0x20;

	public bool IsFlag64Set => (Options & 0x40) == 0x40;

	public bool IsUseFirstPageNumber => (Options & 0x80) == 0x80;

	public bool IsFlag512Set => (Options & 0x200) == 0x200;

	/// <summary>
	/// The mask keeps two bits, so the result is always in the range 0 to 3.
	/// </summary>
	public byte PrintErrorsValue => (byte)((Options & 0xC00) >> 10);

	public ushort PrintQualityHorizontalValue => this.ReadUInt16(0x0C);

	public ushort PrintQualityVerticalValue => this.ReadUInt16(0x0E);

	public double HeaderMarginRaw => this.ReadDouble(0x10);

	/// <summary>
	/// The record holds inches; this converts to points, the unit PageSetup takes, and Serialize
	/// converts back.
	/// </summary>
	public double HeaderMargin => SpreadsheetUtils.InchesToPoints(HeaderMarginRaw);

	public double FooterMarginRaw => this.ReadDouble(0x18);

	public double FooterMargin => SpreadsheetUtils.InchesToPoints(FooterMarginRaw);

	public ushort CopiesValue => this.ReadUInt16(0x20);
}
