/*
 * Maps a chart's 3D view settings to and from a 14-byte record body. The getters read seven fields
 * at offsets 0 to 12. BuildView3DBytes writes the same fields after a 4-byte header with id
 * 0x103A, taking them from the Chart plus a fixed gap depth and an option word.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.Charts;

internal class Chart3DViewRecord : RecordBase
{
    internal Chart3DViewRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal Chart3DViewRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public short Rotation
    {
        get { return ReadInt16(0); }
    }
    public short Elevation
    {
        get { return ReadInt16(2); }
    }
    public short Perspective
    {
        get { return ReadInt16(4); }
    }
    public short HeightPercent
    {
        get { return ReadInt16(6); }
    }
    public ushort HeightPercentUnsigned
    {
        get { return ReadUInt16(6); }
    }
    public short DepthPercent
    {
        get { return ReadInt16(8); }
    }
    public ushort GapDepth
    {
        get { return ReadUInt16(10); }
    }
    public ushort Options
    {
        get { return ReadUInt16(12); }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildView3DBytes(Chart chart, ChartType chartType)
    {
        // The option word starts at 20, which is bits 0x4 and 0x10. A clustered 3D column or bar
        // chart adds 0x2, and axes that are not right-angled add 0x1, so ColumnClustered3D without
        // right-angle axes gives 20 | 2 | 1 = 23.
        ushort options = 20;

        bool fCfltLeadwall = chartType == ChartType.ColumnClustered3D || chartType == ChartType.BarClustered3D;
        if (fCfltLeadwall == true) options |= 0x2;
        if (chart.RightAngleAxes == false) options |= 0x1;

        int dataLength = 14;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x103A).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        // Each chart value is cast to short, so only its low 16 bits are stored.
        BitConverter.GetBytes((short)chart.Rotation).CopyTo(recordBuffer, 4);
        BitConverter.GetBytes((short)chart.Elevation).CopyTo(recordBuffer, 6);
        BitConverter.GetBytes((short)chart.Perspective).CopyTo(recordBuffer, 8);
        BitConverter.GetBytes((short)chart.HeightPercent).CopyTo(recordBuffer, 10);
        BitConverter.GetBytes((short)chart.DepthPercent).CopyTo(recordBuffer, 12);
        // The gap depth is always 150, whatever the chart says.
        BitConverter.GetBytes((ushort)150).CopyTo(recordBuffer, 14);

        BitConverter.GetBytes(options).CopyTo(recordBuffer, 16);

        return recordBuffer;
    }
    #endregion
}
