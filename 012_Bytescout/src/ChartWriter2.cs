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
	private ImageStore ChartPictureList;

	public ChartWriter2(Workbook wb)
	{
		Workbook = wb;
		ChartPictureList = new ImageStore();

		CreatePictureIdList();
	}

	private void CreatePictureIdList()
	{
		for (int sheetIndex = 0; sheetIndex < Workbook.Worksheets.Count; sheetIndex++)
		{
			Worksheet sh = Workbook.Worksheets[sheetIndex];
			for (int i = 0; i < sh.Pictures.Count; i++)
			{
				PictureShape pictureShape = sh.Pictures[i];
				int index = ChartPictureList.dlr(sh.Pictures[i].Picture);
				pictureShape.shapeIndex = index;
			}
		}
	}

	internal byte[] BuildDrawingContainer()
	{
		ByteWriter ds = new ByteWriter();
		ds.dar(ExportIdsPart());
		if (ChartPictureList.iiu > 0)
		{
			ds.dar(ExportPictureStore());
		}
		ds.dar(DefaultEscherRecordPart());
		ds.dar(SplitMenuColorsPart());
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x0000, 0xF000, (uint)ds.ifu);
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}
	#endregion

	#region ConstructPictureStack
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
			ver_inst = (ushort)((version & 0x0F) | (instance << 4));
			System.BitConverter.GetBytes(ver_inst).CopyTo(Bytes, 0);

			System.BitConverter.GetBytes(type).CopyTo(Bytes, 2);

			System.BitConverter.GetBytes(length).CopyTo(Bytes, 4);
		}
	}

	private byte[] ExportPictureStore()
	{
		ByteWriter ds = new ByteWriter();
		for (int i = 0; i < ChartPictureList.iiu; i++)
		{
			ds.dar(ExportPictureStackPart(ChartPictureList[i]));
		}
		RecordHeader HeadObj = new RecordHeader(0x0F, (ushort)ChartPictureList.iiu, 0xF001, (uint)ds.ifu);
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	private byte[] ExportPictureStackPart(Image image)
	{
		ByteWriter ds = new ByteWriter();

		BlipType extension = CodeWithImageExtension(image);
		using (MemoryStream imgStream = new MemoryStream())
		{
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

			ds.daq((byte)extension);
			ds.daq((byte)extension);

			MD4 md4 = new MD4();
			byte[] hash = md4.GetByteHashFromBytes(imgStream.ToArray());
			ds.dar(hash);

			ds.dar(BitConverter.GetBytes((ushort)0x00FF));
			ds.dar(BitConverter.GetBytes((uint)(imgStream.Length + 25)));
			ds.dar(BitConverter.GetBytes(1u));
			ds.dar(BitConverter.GetBytes(0u));
			ds.dar(BitConverter.GetBytes(0u));

			switch (extension)
			{
				case BlipType.Png :
					ds.dar(ConvertToBlibStackPNG(imgStream.ToArray(), hash));
					break;
				case BlipType.Gif :
					ds.dar(ConvertToBlibStackJPEG(imgStream.ToArray(), hash));
					break;
				default :
					throw new SpreadsheetException();
			}
		}

		RecordHeader BipHeader = new RecordHeader(0x02, (byte)extension, 0xF007, (uint)ds.ifu);

		ds.dav(0, BipHeader.Bytes);
		return ds.daw();
	}

	private byte[] ConvertToBlibStackJPEG(byte[] mdData, byte[] hash)
	{
		ByteWriter ds = new ByteWriter();
		ds.dar(hash);
		ds.daq(0xFF);
		ds.dar(mdData);

		RecordHeader bHeader = new RecordHeader(0x00, 0x46A, 0xF01D, (uint)ds.ifu);
		ds.dav(0, bHeader.Bytes);
		return ds.daw();
	}

	private byte[] ConvertToBlibStackPNG(byte[] mdData, byte[] hash)
	{
		ByteWriter ds = new ByteWriter();
		ds.dar(hash);
		ds.daq(0xFF);
		ds.dar(mdData);

		RecordHeader bHeader = new RecordHeader(0x00, 0x6E0, 0xF01E, (uint)ds.ifu);
		ds.dav(0, bHeader.Bytes);
		return ds.daw();
	}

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
				Ids_p.dar(BitConverter.GetBytes(iDrgId));
				ids = 1;
				if (sh.Pictures != null)
				{
					ids = ids + (uint)sh.Pictures.Count;
				}

				if (sh.Charts != null)
				{
					ids = ids + (uint)sh.Charts.Count;
				}
				Ids_p.dar(BitConverter.GetBytes(ids));
				shapes = shapes + ids;
			}
		}

		ds.dar(BitConverter.GetBytes(iDrgId * 1024u + ids));
		ds.dar(BitConverter.GetBytes(iDrgId + 1u));

		ds.dar(BitConverter.GetBytes(shapes));

		ds.dar(BitConverter.GetBytes(iDrgId));
		ds.das(Ids_p);

		RecordHeader HeadObj = new RecordHeader(0x00, 0x00, 0xF006, (uint)ds.ifu);

		ds.dav(0, HeadObj.Bytes);

		return ds.daw();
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
	private byte[] AddAnyEscherRecordInPicturesStack(PropertyList erc)
	{
		ByteWriter ds = new ByteWriter();
		for (int i = 0; i < erc.ihn; i++)
		{
			ds.dar(erc[i].ToBytes());
		}
		for (int i = 0; i < erc.ihn; i++)
		{
			if (erc[i].IsChained)
			{
				ds.dar(erc[i].GetTrailer());
			}
		}
		RecordHeader HeadObj = new RecordHeader(0x03, (ushort)erc.ihn, 0xF00B, (uint)ds.ifu);

		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	#endregion

	#region ExportShapeMethods

	internal byte[] BuildDrawingRecord(int sheetIndex, int shapeCount, int groupSize)
	{
		ByteWriter ds = new ByteWriter();
		ds.dar(ExportDrawingPart(sheetIndex, shapeCount));
		ds.dar(ExportGroupHeaderPart(groupSize));
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF002, (uint)(ds.ifu + groupSize));
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	private byte[] ExportDrawingPart(int sheetIndex, int shapeCount)
	{
		ByteWriter ds = new ByteWriter();
		ds.dar(BitConverter.GetBytes((uint)(shapeCount + 1)));
		ds.dar(BitConverter.GetBytes((uint)(0x400 * (sheetIndex + 1) + shapeCount)));
		RecordHeader HeadObj = new RecordHeader(0x00, 0x01, 0xF008, 8u);
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	private byte[] ExportGroupHeaderPart(int size)
	{
		ByteWriter ds = new ByteWriter();
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF003, (uint)size);
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	internal byte[] BuildChartDrawing(int sheetIndex, int shid)
	{
		ByteWriter ds = new ByteWriter();
		ds.dar(DefaultClientTextBoxPart());
		ds.dar(ExportShapePart(sheetIndex, -1, 0));
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF004, (uint)ds.ifu);
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	internal byte[] BuildChartObject(Chart ch, int sheetIndex, int shid)
	{
		ByteWriter ds = new ByteWriter();
		PropertyList eReccoll = new PropertyList();

		eReccoll.dhh(new ShapeLockRecord(ch));
		eReccoll.dhh(new TextBoxDefaultRecord());
		eReccoll.dhh(new FillColorRecord());
		eReccoll.dhh(new FillBackColorRecord());
		eReccoll.dhh(new TextFlagsRecord(ColorIndex.Solid));
		eReccoll.dhh(new ForeColorIndexRecord(SystemColors.WindowText));
		eReccoll.dhh(new FillFlagsRecord());
		eReccoll.dhh(new PictureFlagsRecord());

		ds.dar(ExportShapePart(sheetIndex, shid, 0xC9));
		ds.dar(AddAnyEscherRecordInPicturesStack(eReccoll));
		ds.dar(PlaceForChartShapePart(ch));
		ds.dar(DefaultClientDataPart());
		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF004, (uint)ds.ifu);

		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	internal byte[] BuildPictureObject(PictureShape pictureShape, int sheetIndex, int shid)
	{
		ByteWriter ds = new ByteWriter();

		if (pictureShape == null)
		{
			ds.dar(DefaultClientTextBoxPart());
			ds.dar(ExportShapePart(sheetIndex, -1, 0));
		}
		else
		{
			PropertyList eReccoll = new PropertyList();

			if (pictureShape.Rotation != 0.0)
			{
				eReccoll.dhh(new Degree(pictureShape.Rotation));
			}
			if (pictureShape.Height != pictureShape.Picture.Height || pictureShape.Width != pictureShape.Picture.Width || pictureShape.Rotation != 0.0)
			{
				eReccoll.dhh(new ShapeLockRecord(pictureShape));
			}
			if (pictureShape.CropFromTop != 0.0)
			{
				eReccoll.dhh(new ViewportTop(pictureShape.CropFromTop));
			}
			if (pictureShape.CropFromBottom != 0.0)
			{
				eReccoll.dhh(new Viewpoint_HC(pictureShape.CropFromBottom));
			}
			if (pictureShape.CropFromLeft != 0.0)
			{
				eReccoll.dhh(new RatioPropertyRecord(pictureShape.CropFromLeft));
			}
			if (pictureShape.CropFromRight != 0.0)
			{
				eReccoll.dhh(new OffsetPropertyRecord(pictureShape.CropFromRight));
			}

			eReccoll.dhh(new ShapeIdRecord((uint)(pictureShape.shapeIndex + 1)));
			eReccoll.dhh(new NameStringRecord(pictureShape.Name));

			if (pictureShape.Contrast != 0.5)
			{
				eReccoll.dhh(new ScalePropertyRecord(pictureShape.Contrast));
			}
			if (pictureShape.Brightness != 0.5)
			{
				eReccoll.dhh(new CenteredOffsetRecord(pictureShape.Brightness));
			}
			if (pictureShape.ColorType != PictureColorType.Automatic)
			{
				eReccoll.dhh(new PictureColorRecord(pictureShape));
			}

			if (pictureShape.Fill.Visible)
			{
				if (pictureShape.Fill.hzk != ColorIndex.Solid)
				{
					eReccoll.dhh(new FillTypeRecord(pictureShape.Fill.hzk));
				}
				eReccoll.dhh(new FillColorRecord(pictureShape.Fill));
				if (pictureShape.Fill.Transparency != 0.0)
				{
					eReccoll.dhh(new FillOpacityRecord(pictureShape.Fill));
				}
				if (pictureShape.Fill.hzk == ColorIndex.ShadeCenter || pictureShape.Fill.hzk == ColorIndex.ShadeShape || pictureShape.Fill.hzk == ColorIndex.ShadeScale)
				{
					eReccoll.dhh(new FillBackColorRecord(pictureShape.Fill));
					if (pictureShape.Fill.hzl != 0.0)
					{
						eReccoll.dhh(new FillAngleRecord(pictureShape.Fill));
					}
					eReccoll.dhh(new FillToLeftRecord(pictureShape.Fill));
				}
				if (pictureShape.Fill.GradientColorType == GradientColorType.OneColor)
				{
					if (pictureShape.Fill.hzk == ColorIndex.ShadeCenter || pictureShape.Fill.hzk == ColorIndex.ShadeScale)
					{
						switch (pictureShape.Fill.GradientVariant)
						{
							case 2:
								eReccoll.dhh(new FillToTopRecord(pictureShape.Fill));
								eReccoll.dhh(new FillToBottomRecord(pictureShape.Fill));
								break;
							case 3:
								eReccoll.dhh(new FillToRightRecord(pictureShape.Fill));
								eReccoll.dhh(new FillRectRecord(pictureShape.Fill));
								break;
							case 4:
								eReccoll.dhh(new FillToTopRecord(pictureShape.Fill));
								eReccoll.dhh(new FillToRightRecord(pictureShape.Fill));
								eReccoll.dhh(new FillToBottomRecord(pictureShape.Fill));
								eReccoll.dhh(new FillRectRecord(pictureShape.Fill));
								break;
						}
					}
				}
				if (pictureShape.Fill.GradientColorType == GradientColorType.OneColor)
				{
					eReccoll.dhh(new GradientColorTypeRecord(pictureShape.Fill));
				}
				eReccoll.dhh(new TextFlagsRecord(pictureShape.Fill.hzk));
			}

			if (pictureShape.Line.Visible)
			{
				eReccoll.dhh(new TextFlagsRecord());
				eReccoll.dhh(new ForeColorIndexRecord(pictureShape.Line.ForeColor));
				if (pictureShape.Line.Weight != 0.75)
				{
					eReccoll.dhh(new LineWidthRecord(pictureShape.Line));
				}
				if (pictureShape.Line.Style != 0)
				{
					eReccoll.dhh(new LineStyleRecord(pictureShape.Line));
				}
				if (pictureShape.Line.DashStyle != 0)
				{
					eReccoll.dhh(new LineDashRecord(pictureShape.Line));
				}
			}

			if (pictureShape.Fill.Visible)
			{
				eReccoll.dhh(new FillFlagsRecord(pictureShape.Fill));
			}
			else if (pictureShape.Line.Visible)
			{
				eReccoll.dhh(new FillFlagsRecord());
			}

			if (pictureShape.Height != pictureShape.Picture.Height || pictureShape.Width != pictureShape.Picture.Width || pictureShape.Rotation != 0.0)
			{
				eReccoll.dhh(new PictureLockRecord(pictureShape));
			}

			ds.dar(ExportShapePart(sheetIndex, shid, 0x4B));
			ds.dar(AddAnyEscherRecordInPicturesStack(eReccoll));
			ds.dar(PlaceForPictureShapePart(pictureShape));
			ds.dar(DefaultClientDataPart());
		}

		RecordHeader HeadObj = new RecordHeader(0x0F, 0x00, 0xF004, (uint)ds.ifu);

		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}
	#endregion

	#region ClientsPartsGen

	private byte[] DefaultClientTextBoxPart()
	{
		ByteWriter ds = new ByteWriter();
		ds.dar(BitConverter.GetBytes(0));
		ds.dar(BitConverter.GetBytes(0));
		ds.dar(BitConverter.GetBytes(0));
		ds.dar(BitConverter.GetBytes(0));
		RecordHeader HeadObj = new RecordHeader(0x01, 0x0000, 0xF009, (uint)ds.ifu);
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	private byte[] ExportShapePart(int sheetIndex, int shid, ushort shapeType)
	{
		ByteWriter ds = new ByteWriter();

		ds.dar(BitConverter.GetBytes((uint)(0x400 * (sheetIndex + 1) + shid + 1)));
		if (shid > -1)
		{
			ds.dar(BitConverter.GetBytes((ushort)0x0A00));
		}
		else
		{
			ds.dar(BitConverter.GetBytes((ushort)0x0005));
		}
		ds.dar(BitConverter.GetBytes((ushort)0x0000));

		RecordHeader HeadObj = new RecordHeader(0x02, shapeType, 0xF00A, (uint)ds.ifu);
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	private byte[] DefaultClientDataPart()
	{
		ByteWriter ds = new ByteWriter();
		RecordHeader HeadObj = new RecordHeader(0x00, 0x0000, 0xF011, 0u);
		ds.dav(0, HeadObj.Bytes);
		return ds.daw();
	}

	private byte[] PlaceForChartShapePart(Chart ch)
	{
		ByteWriter ds = new ByteWriter();

		ds.dar(BitConverter.GetBytes((ushort)0x0000));
		ds.dar(BitConverter.GetBytes((ushort)ch.ChartArea.hwu));
		ds.dar(BitConverter.GetBytes((ushort)ch.ChartArea.hwz));
		ds.dar(BitConverter.GetBytes((ushort)ch.ChartArea.hwt));
		ds.dar(BitConverter.GetBytes((ushort)ch.ChartArea.hwx));
		ds.dar(BitConverter.GetBytes((ushort)ch.ChartArea.hww));
		ds.dar(BitConverter.GetBytes((ushort)ch.ChartArea.hxa));
		ds.dar(BitConverter.GetBytes((ushort)ch.ChartArea.hwv));
		ds.dar(BitConverter.GetBytes((ushort)ch.ChartArea.hwy));

		RecordHeader HeadObj = new RecordHeader(0x00, 0x00, 0xF010, (uint)ds.ifu);

		ds.dav(0, HeadObj.Bytes);

		return ds.daw();
	}

	private byte[] PlaceForPictureShapePart(PictureShape pictureShape)
	{
		ByteWriter ds = new ByteWriter();

		ds.dar(BitConverter.GetBytes((ushort)(byte)pictureShape.PlacementType));
		ds.dar(BitConverter.GetBytes((ushort)pictureShape.LeftColumn));			//COL
		ds.dar(BitConverter.GetBytes(pictureShape.LeftOffsetUnits));			//dx
		ds.dar(BitConverter.GetBytes((ushort)pictureShape.TopRow));				//ROW
		ds.dar(BitConverter.GetBytes(pictureShape.TopOffsetUnits));				//dy
		ds.dar(BitConverter.GetBytes((ushort)pictureShape.RightColumn));
		ds.dar(BitConverter.GetBytes(pictureShape.RightOffsetUnits));
		ds.dar(BitConverter.GetBytes((ushort)pictureShape.BottomRow));
		ds.dar(BitConverter.GetBytes(pictureShape.BottomOffsetUnits));

		RecordHeader HeadObj = new RecordHeader(0x00, 0x00, 0xF010, (uint)ds.ifu);

		ds.dav(0, HeadObj.Bytes);

		return ds.daw();
	}

	#endregion

}
