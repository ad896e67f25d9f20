/*
 * Serializes a workbook's pictures and charts into nested binary drawing records. Each builder
 * fills a ByteWriter with its body, then inserts at position 0 an 8-byte RecordHeader giving the
 * body length. The constructor walks every worksheet once, registers each picture's image in
 * ChartPictureList and stores the returned index on the PictureShape, so the index is set before
 * any Build call reads it. BuildDrawingContainer emits the workbook-wide part: id counts, the
 * picture store and two fixed records. BuildDrawingRecord, BuildChartDrawing, BuildChartObject and
 * BuildPictureObject emit per-sheet records, and their shape ids are derived from 0x400 *
 * (sheetIndex + 1).
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.Charts;

internal class ChartWriter2
{
	#region csContainerCreator
	internal Workbook Workbook;
	/// <summary>
	/// Images in the order their entries are written to the picture store. A picture's index here,
	/// plus one, is what BuildPictureObject writes in its ShapeIdRecord.
	/// </summary>
	private ImageStore ChartPictureList;

	public ChartWriter2(Workbook wb)
	{
		Workbook = wb;
		ChartPictureList = new ImageStore();

		CreatePictureIdList();
	}

	/// <summary>
	/// Visits sheets in workbook order and pictures in collection order. The index returned by
	/// GetOrAdd is stored on the shape, where BuildPictureObject later reads it.
	/// </summary>
	private void CreatePictureIdList()
	{
		for (int sheetIndex = 0; sheetIndex < Workbook.Worksheets.Count; sheetIndex++)
		{
			Worksheet sh = Workbook.Worksheets[sheetIndex];
			for (int i = 0; i < sh.Pictures.Count; i++)
			{
				PictureShape pictureShape = sh.Pictures[i];
				int index = ChartPictureList.GetOrAdd(sh.Pictures[i].Picture);
				pictureShape.shapeIndex = index;
			}
		}
	}

	/// <summary>
	/// Concatenates the id part, the picture store and the two fixed records, then wraps them in a
	/// version-0x0F header whose length covers all of them. When no image was registered, the store
	/// record is left out entirely.
	/// </summary>
	internal byte[] BuildDrawingContainer()
	{
		ByteWriter ds = new ByteWriter();
		ds.AddRange(ExportIdsPart());
		if (ChartPictureList.Count > 0)
		{
			ds.AddRange(ExportPictureStore());
		}
		ds.AddRange(DefaultEscherRecordPart());
		ds.AddRange(SplitMenuColorsPart());
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x0000, 0xF000, (uint)ds.Length);
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}
	#endregion

	#region ConstructPictureStack
	/// <summary>
	/// The chosen value is written as a raw byte in each picture-store entry and as the instance of
	/// that entry's header.
	/// </summary>
	internal enum BlipType : byte
	{
		Unknown = 0,
		Emf = 1,
		Wmf = 2,
		Bmp = 3,
		Jpeg = 4,
		Gif = 5,
		Png = 6,
		Tiff = 7,
		Dib = 17,
		Raw = 18
	}

	private BlipType CodeWithImageExtension(Image image)
	{
		return BlipType.Tiff;
	}

	/// <summary>
	/// Eight bytes in BitConverter's host byte order: a ushort packing the version into the low 4
	/// bits and the instance into the upper 12 bits, then the ushort record type, then the uint
	/// body length.
	/// </summary>
	internal struct RecordHeader
	{
		public byte[] Bytes;

		public RecordHeader(byte version,
				ushort instance,
				ushort type,
				uint length)
		{
			Bytes = new byte[8];

			ushort ver_inst = 0x0000;
			// Example: version 0x02 and instance 0xC9 give 0x02 | 0xC90 = 0x0C92. Instance bits
			// above 0x0FFF are lost in the ushort cast.
			ver_inst = (ushort)((version & 0x0F) | (instance << 4));
			System.BitConverter.GetBytes(ver_inst).CopyTo(Bytes, 0);

			System.BitConverter.GetBytes(type).CopyTo(Bytes, 2);

			System.BitConverter.GetBytes(length).CopyTo(Bytes, 4);
		}
	}

	/// <summary>
	/// Writes one entry per registered image in ChartPictureList order. The header instance is the
	/// image count, so it keeps only that count's low 12 bits.
	/// </summary>
	private byte[] ExportPictureStore()
	{
		ByteWriter ds = new ByteWriter();
		for (int i = 0; i < ChartPictureList.Count; i++)
		{
			ds.AddRange(ExportPictureStackPart(ChartPictureList[i]));
		}
		RecordHeader HeadObj = new RecordHeader(0x0F, (ushort)ChartPictureList.Count, 0xF001, (uint)ds.Length);
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// Builds one picture-store entry: the type byte twice, the MD4 digest of the encoded image,
	/// fixed fields, a size field, then the nested image record that carries the same digest and
	/// bytes. The whole entry gets a version-2 header whose instance is the final type.
	/// </summary>
	private byte[] ExportPictureStackPart(Image image)
	{
		ByteWriter ds = new ByteWriter();

		BlipType extension = CodeWithImageExtension(image);
		using (MemoryStream imgStream = new MemoryStream())
		{
			// Emf requires a Bitmap and otherwise throws. Emf, Tiff and Dib are re-encoded as PNG,
			// with the type switched to Png so the switch below has a case for it. Every other
			// type is saved as BMP.
			if (extension == BlipType.Emf)
			{
				if (!(image is Bitmap))
				{
					throw new SpreadsheetException();
				}
				image.Save(imgStream, ImageFormat.Png);
				extension = BlipType.Png;
			}
			else if (extension == BlipType.Tiff || extension == BlipType.Dib)
			{
				image.Save(imgStream, ImageFormat.Png);
				extension = BlipType.Png;
			}
			else
			{
				image.Save(imgStream, ImageFormat.Bmp);
			}

			ds.Add((byte)extension);
			ds.Add((byte)extension);

			MD4 md4 = new MD4();
			// The digest is taken over the encoded stream bytes, not the Image object, and the
			// same digest is repeated inside the nested record.
			byte[] hash = md4.GetByteHashFromBytes(imgStream.ToArray());
			ds.AddRange(hash);

			ds.AddRange(BitConverter.GetBytes((ushort)0x00FF));
			// Length + 25 is the exact size of the nested record appended below: an 8-byte header,
			// a 16-byte MD4 digest, one 0xFF byte and the encoded image. For example, a 1000-byte
			// PNG gives 1025.
			ds.AddRange(BitConverter.GetBytes((uint)(imgStream.Length + 25)));
			ds.AddRange(BitConverter.GetBytes(1u));
			ds.AddRange(BitConverter.GetBytes(0u));
			ds.AddRange(BitConverter.GetBytes(0u));

			// Only Png and Gif have a writer here; any other type reaching this point throws
			// SpreadsheetException.
			switch (extension)
			{
				case BlipType.Png :
					ds.AddRange(ConvertToBlibStackPNG(imgStream.ToArray(), hash));
					break;
				case BlipType.Gif :
					ds.AddRange(ConvertToBlibStackJPEG(imgStream.ToArray(), hash));
					break;
				default :
					throw new SpreadsheetException();
			}
		}

		RecordHeader BipHeader = new RecordHeader(0x02, (byte)extension, 0xF007, (uint)ds.Length);

		ds.InsertRange(0, BipHeader.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// Body is the digest, one 0xFF byte, then the image bytes. This and the PNG variant below
	/// differ only in the header's instance and type.
	/// </summary>
	private byte[] ConvertToBlibStackJPEG(byte[] mdData, byte[] hash)
	{
		ByteWriter ds = new ByteWriter();
		ds.AddRange(hash);
		ds.Add(0xFF);
		ds.AddRange(mdData);

		RecordHeader bHeader = new RecordHeader(0x00, 0x46A, 0xF01D, (uint)ds.Length);
		ds.InsertRange(0, bHeader.Bytes);
		return ds.ToArray();
	}

	private byte[] ConvertToBlibStackPNG(byte[] mdData, byte[] hash)
	{
		ByteWriter ds = new ByteWriter();
		ds.AddRange(hash);
		ds.Add(0xFF);
		ds.AddRange(mdData);

		RecordHeader bHeader = new RecordHeader(0x00, 0x6E0, 0xF01E, (uint)ds.Length);
		ds.InsertRange(0, bHeader.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// Counts drawing sheets and their ids. Each sheet with at least one picture or chart gets the
	/// next 1-based number and 1 + pictures + charts ids. Example: sheets with (2 pictures, 1
	/// chart), nothing, and (1 chart) give pairs (1, 4) and (2, 2), iDrgId 2 and shapes 6.
	/// </summary>
	private byte[] ExportIdsPart()
	{
		ByteWriter ds = new ByteWriter();
		uint shapes = 0;
		ByteWriter Ids_p = new ByteWriter();
		uint iDrgId = 0;
		uint ids = 0;

		for (int s = 0; s < Workbook.Worksheets.Count; s++)
		{
			Worksheet sh = Workbook.Worksheets[s];
			if ((sh.Pictures != null && sh.Pictures.Count > 0) || (sh.Charts != null && sh.Charts.Count > 0))
			{
				iDrgId++;
				Ids_p.AddRange(BitConverter.GetBytes(iDrgId));
				ids = 1;
				if (sh.Pictures != null)
				{
					ids = ids + (uint)sh.Pictures.Count;
				}

				if (sh.Charts != null)
				{
					ids = ids + (uint)sh.Charts.Count;
				}
				Ids_p.AddRange(BitConverter.GetBytes(ids));
				shapes = shapes + ids;
			}
		}

		// ids still holds the value from the last drawing sheet, so the example above writes 2 *
		// 1024 + 2 = 2050, then 3, 6 and 2. With no drawing sheets the counters stay zero and the
		// fields are 0, 1, 0, 0 with no pairs.
		ds.AddRange(BitConverter.GetBytes(iDrgId * 1024u + ids));
		ds.AddRange(BitConverter.GetBytes(iDrgId + 1u));

		ds.AddRange(BitConverter.GetBytes(shapes));

		ds.AddRange(BitConverter.GetBytes(iDrgId));
		ds.AppendBuffer(Ids_p);

		RecordHeader HeadObj = new RecordHeader(0x00, 0x00, 0xF006, (uint)ds.Length);

		ds.InsertRange(0, HeadObj.Bytes);

		return ds.ToArray();
	}

	private byte[] DefaultEscherRecordPart()
	{
		byte[] data = new byte[] { 0x33, 0x00, 0x0B, 0xF0, 0x12, 0x00, 0x00, 0x00, 0xBF, 0x00, 0x08, 0x00, 0x08, 0x00, 0x81, 0x01, 0x41, 0x00, 0x00, 0x08, 0xC0, 0x01, 0x40, 0x00, 0x00, 0x08 };
		return data;
	}

	private byte[] SplitMenuColorsPart()
	{
		byte[] data = new byte[] { 0x40, 0x00, 0x1E, 0xF1, 0x10, 0x00, 0x00, 0x00, 0x0D, 0x00, 0x00, 0x08, 0x0C, 0x00, 0x00, 0x08, 0x17, 0x00, 0x00, 0x08, 0xF7, 0x00, 0x00, 0x10 };
		return data;
	}

	#endregion

	#region PictureCollectionCreator
	/// <summary>
	/// Writes every property's fixed 6-byte entry first, then the trailers of chained entries in
	/// the same order. A reader pairs trailers with entries by that order. The header is version 3,
	/// and its instance is the property count.
	/// </summary>
	private byte[] AddAnyEscherRecordInPicturesStack(PropertyList erc)
	{
		ByteWriter ds = new ByteWriter();
		for (int i = 0; i < erc.Count; i++)
		{
			ds.AddRange(erc[i].ToBytes());
		}
		for (int i = 0; i < erc.Count; i++)
		{
			if (erc[i].IsChained)
			{
				ds.AddRange(erc[i].GetTrailer());
			}
		}
		RecordHeader HeadObj = new RecordHeader(0x03, (ushort)erc.Count, 0xF00B, (uint)ds.Length);

		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	#endregion

	#region ExportShapeMethods

	/// <summary>
	/// The outer and group headers declare groupSize more bytes than this array holds. The shape
	/// records written right after it must total exactly groupSize for those lengths to match.
	/// </summary>
	internal byte[] BuildDrawingRecord(int sheetIndex, int shapeCount, int groupSize)
	{
		ByteWriter ds = new ByteWriter();
		ds.AddRange(ExportDrawingPart(sheetIndex, shapeCount));
		ds.AddRange(ExportGroupHeaderPart(groupSize));
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF002, (uint)(ds.Length + groupSize));
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// Example: sheetIndex 0 and shapeCount 3 give 4 and 1027. If shapes use shid 0 to shapeCount -
	/// 1, then 1027 equals the id ExportShapePart gives the last one. The fixed header length 8
	/// matches the two uints.
	/// </summary>
	private byte[] ExportDrawingPart(int sheetIndex, int shapeCount)
	{
		ByteWriter ds = new ByteWriter();
		ds.AddRange(BitConverter.GetBytes((uint)(shapeCount + 1)));
		ds.AddRange(BitConverter.GetBytes((uint)(0x400 * (sheetIndex + 1) + shapeCount)));
		RecordHeader HeadObj = new RecordHeader(0x00, 0x01, 0xF008, 8u);
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// Header-only record: it has no body, yet it declares size bytes that the caller appends
	/// afterwards.
	/// </summary>
	private byte[] ExportGroupHeaderPart(int size)
	{
		ByteWriter ds = new ByteWriter();
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF003, (uint)size);
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// A 16-zero-byte record, followed by a shape record with shid -1, so its id is 0x400 *
	/// (sheetIndex + 1) and its flags are 0x0005.
	/// </summary>
	internal byte[] BuildChartDrawing(int sheetIndex, int shid)
	{
		ByteWriter ds = new ByteWriter();
		ds.AddRange(DefaultClientTextBoxPart());
		ds.AddRange(ExportShapePart(sheetIndex, -1, 0));
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF004, (uint)ds.Length);
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// The property set is the same for every chart except ShapeLockRecord. The order is shape
	/// record, properties, anchor from ChartArea, then an empty client-data record.
	/// </summary>
	internal byte[] BuildChartObject(Chart ch, int sheetIndex, int shid)
	{
		ByteWriter ds = new ByteWriter();
		PropertyList eReccoll = new PropertyList();

		eReccoll.Add(new ShapeLockRecord(ch));
		eReccoll.Add(new TextBoxDefaultRecord());
		eReccoll.Add(new FillColorRecord());
		eReccoll.Add(new FillBackColorRecord());
		eReccoll.Add(new TextFlagsRecord(ColorIndex.Solid));
		eReccoll.Add(new ForeColorIndexRecord(SystemColors.WindowText));
		eReccoll.Add(new FillFlagsRecord());
		eReccoll.Add(new PictureFlagsRecord());

		ds.AddRange(ExportShapePart(sheetIndex, shid, 0xC9));
		ds.AddRange(AddAnyEscherRecordInPicturesStack(eReccoll));
		ds.AddRange(PlaceForChartShapePart(ch));
		ds.AddRange(DefaultClientDataPart());
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF004, (uint)ds.Length);

		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// A null shape yields the same bytes as BuildChartDrawing. Otherwise a property is added only
	/// when it differs from its default: rotation 0, contrast and brightness 0.5, automatic color,
	/// line weight 0.75, style and dash 0. An unchanged, unfilled, unlined picture gets only
	/// ShapeIdRecord and NameStringRecord.
	/// </summary>
	internal byte[] BuildPictureObject(PictureShape pictureShape, int sheetIndex, int shid)
	{
		ByteWriter ds = new ByteWriter();

		if (pictureShape == null)
		{
			ds.AddRange(DefaultClientTextBoxPart());
			ds.AddRange(ExportShapePart(sheetIndex, -1, 0));
		}
		else
		{
			PropertyList eReccoll = new PropertyList();

			if (pictureShape.Rotation != 0.0)
			{
				eReccoll.Add(new Degree(pictureShape.Rotation));
			}
			// A shape size differing from the image's own Width or Height, or any rotation, adds
			// this lock record. The same test adds PictureLockRecord near the end.
			if (pictureShape.Height != pictureShape.Picture.Height || pictureShape.Width != pictureShape.Picture.Width || pictureShape.Rotation != 0.0)
			{
				eReccoll.Add(new ShapeLockRecord(pictureShape));
			}
			if (pictureShape.CropFromTop != 0.0)
			{
				eReccoll.Add(new ViewportTop(pictureShape.CropFromTop));
			}
			if (pictureShape.CropFromBottom != 0.0)
			{
				eReccoll.Add(new Viewpoint_HC(pictureShape.CropFromBottom));
			}
			if (pictureShape.CropFromLeft != 0.0)
			{
				eReccoll.Add(new RatioPropertyRecord(pictureShape.CropFromLeft));
			}
			if (pictureShape.CropFromRight != 0.0)
			{
				eReccoll.Add(new OffsetPropertyRecord(pictureShape.CropFromRight));
			}

			// shapeIndex is the picture's ChartPictureList index, so the first registered image is
			// written as 1.
			eReccoll.Add(new ShapeIdRecord((uint)(pictureShape.shapeIndex + 1)));
			eReccoll.Add(new NameStringRecord(pictureShape.Name));

			if (pictureShape.Contrast != 0.5)
			{
				eReccoll.Add(new ScalePropertyRecord(pictureShape.Contrast));
			}
			if (pictureShape.Brightness != 0.5)
			{
				eReccoll.Add(new CenteredOffsetRecord(pictureShape.Brightness));
			}
			if (pictureShape.ColorType != PictureColorType.Automatic)
			{
				eReccoll.Add(new PictureColorRecord(pictureShape));
			}

			if (pictureShape.Fill.Visible)
			{
				if (pictureShape.Fill.FillKind != ColorIndex.Solid)
				{
					eReccoll.Add(new FillTypeRecord(pictureShape.Fill.FillKind));
				}
				eReccoll.Add(new FillColorRecord(pictureShape.Fill));
				if (pictureShape.Fill.Transparency != 0.0)
				{
					eReccoll.Add(new FillOpacityRecord(pictureShape.Fill));
				}
				// Back color, angle and FillToLeft are written only for the three shade kinds. The
				// angle is also skipped when it is 0.
				if (pictureShape.Fill.FillKind == ColorIndex.ShadeCenter || pictureShape.Fill.FillKind == ColorIndex.ShadeShape || pictureShape.Fill.FillKind == ColorIndex.ShadeScale)
				{
					eReccoll.Add(new FillBackColorRecord(pictureShape.Fill));
					if (pictureShape.Fill.GradientAngle != 0.0)
					{
						eReccoll.Add(new FillAngleRecord(pictureShape.Fill));
					}
					eReccoll.Add(new FillToLeftRecord(pictureShape.Fill));
				}
				// For one-color ShadeCenter or ShadeScale fills, variants 2, 3 and 4 add their
				// side records; any other variant adds none.
				if (pictureShape.Fill.GradientColorType == GradientColorType.OneColor)
				{
					if (pictureShape.Fill.FillKind == ColorIndex.ShadeCenter || pictureShape.Fill.FillKind == ColorIndex.ShadeScale)
					{
						switch (pictureShape.Fill.GradientVariant)
						{
							case 2:
								eReccoll.Add(new FillToTopRecord(pictureShape.Fill));
								eReccoll.Add(new FillToBottomRecord(pictureShape.Fill));
								break;
							case 3:
								eReccoll.Add(new FillToRightRecord(pictureShape.Fill));
								eReccoll.Add(new FillRectRecord(pictureShape.Fill));
								break;
							case 4:
								eReccoll.Add(new FillToTopRecord(pictureShape.Fill));
								eReccoll.Add(new FillToRightRecord(pictureShape.Fill));
								eReccoll.Add(new FillToBottomRecord(pictureShape.Fill));
								eReccoll.Add(new FillRectRecord(pictureShape.Fill));
								break;
						}
					}
				}
				if (pictureShape.Fill.GradientColorType == GradientColorType.OneColor)
				{
					eReccoll.Add(new GradientColorTypeRecord(pictureShape.Fill));
				}
				eReccoll.Add(new TextFlagsRecord(pictureShape.Fill.FillKind));
			}

			if (pictureShape.Line.Visible)
			{
				eReccoll.Add(new TextFlagsRecord());
				eReccoll.Add(new ForeColorIndexRecord(pictureShape.Line.ForeColor));
				if (pictureShape.Line.Weight != 0.75)
				{
					eReccoll.Add(new LineWidthRecord(pictureShape.Line));
				}
				if (pictureShape.Line.Style != 0)
				{
					eReccoll.Add(new LineStyleRecord(pictureShape.Line));
				}
				if (pictureShape.Line.DashStyle != 0)
				{
					eReccoll.Add(new LineDashRecord(pictureShape.Line));
				}
			}

			// With a visible fill, the flags record takes the fill. With only a visible line, a
			// default flags record is added. With neither, none is added.
			if (pictureShape.Fill.Visible)
			{
				eReccoll.Add(new FillFlagsRecord(pictureShape.Fill));
			}
			else if (pictureShape.Line.Visible)
			{
				eReccoll.Add(new FillFlagsRecord());
			}

			if (pictureShape.Height != pictureShape.Picture.Height || pictureShape.Width != pictureShape.Picture.Width || pictureShape.Rotation != 0.0)
			{
				eReccoll.Add(new PictureLockRecord(pictureShape));
			}

			ds.AddRange(ExportShapePart(sheetIndex, shid, 0x4B));
			ds.AddRange(AddAnyEscherRecordInPicturesStack(eReccoll));
			ds.AddRange(PlaceForPictureShapePart(pictureShape));
			ds.AddRange(DefaultClientDataPart());
		}

		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF004, (uint)ds.Length);

		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}
	#endregion

	#region ClientsPartsGen

	/// <summary>
	/// Four zero ints under a version-1 header, so the record is 24 bytes in total.
	/// </summary>
	private byte[] DefaultClientTextBoxPart()
	{
		ByteWriter ds = new ByteWriter();
		ds.AddRange(BitConverter.GetBytes(0));
		ds.AddRange(BitConverter.GetBytes(0));
		ds.AddRange(BitConverter.GetBytes(0));
		ds.AddRange(BitConverter.GetBytes(0));
		RecordHeader HeadObj = new RecordHeader(0x01, 0x0000, 0xF009, (uint)ds.Length);
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// The id is 0x400 * (sheetIndex + 1) + shid + 1. Example: sheetIndex 1 and shid 2 give 2051,
	/// while shid -1 gives 2048. shid -1 also selects the 0x0005 flags instead of 0x0A00.
	/// </summary>
	private byte[] ExportShapePart(int sheetIndex, int shid, ushort shapeType)
	{
		ByteWriter ds = new ByteWriter();

		ds.AddRange(BitConverter.GetBytes((uint)(0x400 * (sheetIndex + 1) + shid + 1)));
		if (shid > -1)
		{
			ds.AddRange(BitConverter.GetBytes((ushort)0x0A00));
		}
		else
		{
			ds.AddRange(BitConverter.GetBytes((ushort)0x0005));
		}
		ds.AddRange(BitConverter.GetBytes((ushort)0x0000));

		RecordHeader HeadObj = new RecordHeader(0x02, shapeType, 0xF00A, (uint)ds.Length);
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	private byte[] DefaultClientDataPart()
	{
		ByteWriter ds = new ByteWriter();
		// Header-only record with zero length and no body.
		RecordHeader HeadObj = new RecordHeader(0x00, 0x0000, 0xF011, 0u);
		ds.InsertRange(0, HeadObj.Bytes);
		return ds.ToArray();
	}

	/// <summary>
	/// A zero ushort followed by eight ushorts for columns, rows and offsets, 18 bytes in all. Each
	/// value is cast to ushort, so values above 65535 wrap.
	/// </summary>
	private byte[] PlaceForChartShapePart(Chart ch)
	{
		ByteWriter ds = new ByteWriter();

		ds.AddRange(BitConverter.GetBytes((ushort)0x0000));
		ds.AddRange(BitConverter.GetBytes((ushort)ch.ChartArea.LeftColumn));
		ds.AddRange(BitConverter.GetBytes((ushort)ch.ChartArea.LeftOffset));
		ds.AddRange(BitConverter.GetBytes((ushort)ch.ChartArea.TopRow));
		ds.AddRange(BitConverter.GetBytes((ushort)ch.ChartArea.TopOffset));
		ds.AddRange(BitConverter.GetBytes((ushort)ch.ChartArea.RightColumn));
		ds.AddRange(BitConverter.GetBytes((ushort)ch.ChartArea.RightOffset));
		ds.AddRange(BitConverter.GetBytes((ushort)ch.ChartArea.BottomRow));
		ds.AddRange(BitConverter.GetBytes((ushort)ch.ChartArea.BottomOffset));

		RecordHeader HeadObj = new RecordHeader(0x00, 0x00, 0xF010, (uint)ds.Length);

		ds.InsertRange(0, HeadObj.Bytes);

		return ds.ToArray();
	}

	/// <summary>
	/// The header length is taken from the bytes actually written, so it follows whatever width the
	/// offset-unit properties have.
	/// </summary>
	private byte[] PlaceForPictureShapePart(PictureShape pictureShape)
	{
		ByteWriter ds = new ByteWriter();

		ds.AddRange(BitConverter.GetBytes((ushort)(byte)pictureShape.PlacementType));
		ds.AddRange(BitConverter.GetBytes((ushort)pictureShape.LeftColumn));			//COL
		ds.AddRange(BitConverter.GetBytes(pictureShape.LeftOffsetUnits));			//dx
		ds.AddRange(BitConverter.GetBytes((ushort)pictureShape.TopRow));				//ROW
		ds.AddRange(BitConverter.GetBytes(pictureShape.TopOffsetUnits));				//dy
		ds.AddRange(BitConverter.GetBytes((ushort)pictureShape.RightColumn));
		ds.AddRange(BitConverter.GetBytes(pictureShape.RightOffsetUnits));
		ds.AddRange(BitConverter.GetBytes((ushort)pictureShape.BottomRow));
		ds.AddRange(BitConverter.GetBytes(pictureShape.BottomOffsetUnits));

		RecordHeader HeadObj = new RecordHeader(0x00, 0x00, 0xF010, (uint)ds.Length);

		ds.InsertRange(0, HeadObj.Bytes);

		return ds.ToArray();
	}

	#endregion

}
