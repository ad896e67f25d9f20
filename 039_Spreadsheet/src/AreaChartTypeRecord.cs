/*
 * Wraps a chart record whose two-byte body holds stacking flags. The properties test bits 0x1, 0x2
 * and 0x4 of the first ushort. BuildAreaType produces a complete record from a ChartType: a 4-byte
 * header with id 0x101A and the body length, followed by the body.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.Charts;

internal class AreaChartTypeRecord : RecordBase
{
    internal AreaChartTypeRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal AreaChartTypeRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public bool IsAreaStacked
    {
        get { return (ReadUInt16(0) & 0x1) == 0x1; }
    }
    public bool IsAreaPercent
    {
        get { return (ReadUInt16(0) & 0x2) == 0x2; }
    }
    public bool IsAreaThreeD
    {
        get { return (ReadUInt16(0) & 0x4) == 0x4; }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildAreaType(ChartType chartType)
    {
        // Stacked types get 1, which sets bit 0x1 only, and 100% stacked types get 3, which sets
        // bits 0x1 and 0x2, so IsAreaStacked and IsAreaPercent read them back. Bit 0x4 is never
        // set here, and every other type gets 0.
        ushort stackOrder;
        switch (chartType)
        {
            case ChartType.AreaStacked:
            case ChartType.AreaStacked3D:
                stackOrder = 1;
                break;
            case ChartType.AreaStacked100:
            case ChartType.AreaStacked1003D:
                stackOrder = 3;
                break;
            default:
                stackOrder = 0;
                break;
        }

        int dataLength = 2;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x101A).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        BitConverter.GetBytes(stackOrder).CopyTo(recordBuffer, 4);

        return recordBuffer;
    }
    #endregion
}
