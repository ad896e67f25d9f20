/*
 * Reads 3D chart view settings at fixed offsets. BuildView3DRecord makes a fourteen-byte record,
 * type code 4154, from the Chart's rotation, elevation, perspective, height and depth, plus a
 * fixed 150 and a computed bit word.
 */
using System;
using Bytescout.Spreadsheet.Charts;

internal class View3DRecord : BiffRecord2
{
	internal View3DRecord(byte[] data) : this(data, 0)
	{
	}

	internal View3DRecord(byte[] data, uint pos) : base(data, pos)
	{
	}

	public short Rotation 
	{
		get 
		{
			return this.ReadInt16(0);
		}
	}

	public short Elevation
	{
		get 
		{
			return this.ReadInt16(2);
		}
	}

	public short Perspective 
	{
		get 
		{
			return this.ReadInt16(4);
		}
	}

	public short HeightPercent 
	{
		get 
		{
			return this.ReadInt16(6);
		}
	}

	/// <summary>
	/// Flags reads the same offset 6 as HeightPercent, interpreted as unsigned.
	/// </summary>
	public ushort Flags
	{
		get 
		{
			return this.ReadUInt16(6);
		}
	}

	public short DepthPercent 
	{
		get 
		{
			return this.ReadInt16(8);
		}
	}

	public ushort GapWidth
	{
		get 
		{
			return this.ReadUInt16(10);
		}
	}

	public ushort Options
	{
		get 
		{
			return this.ReadUInt16(12);
		}
	}

	public static byte[] BuildView3DRecord(
		Chart chart, ChartType chartType
		)
	{
		// The bit word starts at 20, which sets bits 2 and 4. Column3DConeGradient or Surface3D
		// adds 2, and axes that are not right-angle add 1, so a Surface3D chart without
		// right-angle axes gets 23.
		ushort bits = 20;

		if ( chartType == ChartType.Column3DConeGradient || chartType == ChartType.Surface3D )
			bits |= 0x0002;

		if ( !chart.RightAngleAxes )
			bits |= 0x0001;

		int recordContentSize = 14;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4154).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);
		BitConverter.GetBytes((short)chart.Rotation).CopyTo(bytes, 4);
		BitConverter.GetBytes((short)chart.Elevation).CopyTo(bytes, 6);
		BitConverter.GetBytes((short)chart.Perspective).CopyTo(bytes, 8);
		BitConverter.GetBytes((short)chart.HeightPercent).CopyTo(bytes, 10);
		BitConverter.GetBytes((short)chart.DepthPercent).CopyTo(bytes, 12);
		// 150 lands at content offset 10, the word GapWidth reads. The bit word lands at offset
		// 12, the word Options reads.
		BitConverter.GetBytes((ushort)150).CopyTo(bytes, 14);
		BitConverter.GetBytes(bits).CopyTo(bytes, 16);

		return bytes;
	}
}
