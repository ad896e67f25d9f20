using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bytescout.Spreadsheet.Charts;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// Chart record 0x103F holding option flags.
/// </summary>
class ChartTypeRecord2 : RecordBase
{
    internal ChartTypeRecord2(byte[] data) : this(data, 0)
    {
    }

    internal ChartTypeRecord2(byte[] data, uint offset) : base(data, offset)
    {
    }

    /// <summary>
    /// True if the first option bit is set.
    /// </summary>
    public bool HasDataLabels
    {
        get { return (Options & 0x01) == 0x01; }
    }

    /// <summary>
    /// True if the second option bit is set.
    /// </summary>
    public bool HasShadow
    {
        get { return (Options & 0x02) == 0x02; }
    }

    /// <summary>
    /// Value of the option flags.
    /// </summary>
    public ushort Options
    {
        get { return ReadUInt16(0); }
    }

    /// <summary>
    /// Factory method to create record from initial data.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static byte[] BuildChartType(ChartType type)
    {
        const ushort id = 0x103F;
        const ushort recordSize = 2;
        ushort value = 0;

        switch (type)
        {
            case ChartType.SurfaceTopView:
            case ChartType.Surface:
                value = 1;
                break;

            default:
                value = 0;
                break;
        }


        byte[] record = new byte[recordSize + 4];
        BitConverter.GetBytes(id).CopyTo(record, 0);
        BitConverter.GetBytes(recordSize).CopyTo(record, 2);
        BitConverter.GetBytes(value).CopyTo(record, 4);

        return record;
    }
}
