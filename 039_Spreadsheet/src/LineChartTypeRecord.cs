/*
 * Reads the stacking and marker bits of a two-byte body and builds the record with id 0x1018 from
 * a ChartType. The layout and values follow the area chart stacking record.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.Charts;

internal class LineChartTypeRecord : RecordBase
{
    internal LineChartTypeRecord(byte[] buffer) : this(buffer, 0)
    {
    }

    internal LineChartTypeRecord(byte[] buffer, uint streamPos) : base(buffer, streamPos)
    { }

    #region Properties
    public bool IsStacked
    {
        get { return (ReadUInt16(0) & 0x1) == 0x1; }
    }
    public bool IsPercentStacked
    {
        get { return (ReadUInt16(0) & 0x2) == 0x2; }
    }
    public bool HasMarkers
    {
        get { return (ReadUInt16(0) & 0x4) == 0x4; }
    }
    #endregion

    #region Static Methods
    public static byte[] BuildLineType(ChartType chartType)
    {
        // Stacked line types give 1 and 100% stacked types give 3, setting the bits that IsStacked
        // and IsPercentStacked test. Marker variants get the same value as their plain
        // counterparts, so bit 0x4, which HasMarkers tests, is never set here.
        ushort stackOrder;
        switch (chartType)
        {
            case ChartType.LineStacked:
            case ChartType.LineMarkersStacked:
                stackOrder = 1;
                break;
            case ChartType.LineStacked100:
            case ChartType.LineMarkersStacked100:
                stackOrder = 3;
                break;
            default:
                stackOrder = 0;
                break;
        }

        int dataLength = 2;
        byte[] recordBuffer = new byte[dataLength + 4];
        BitConverter.GetBytes((ushort)0x1018).CopyTo(recordBuffer, 0);
        BitConverter.GetBytes((ushort)dataLength).CopyTo(recordBuffer, 2);
        BitConverter.GetBytes(stackOrder).CopyTo(recordBuffer, 4);

        return recordBuffer;
    }
    #endregion
}
