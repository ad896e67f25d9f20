/*
 * A sampled-type chart series whose TableData pairs an element node with an in-memory stream.
 * WriteDictionary writes every field into the node in one pass, so each constructor must set all
 * fields before calling it. The property setters then clone incoming arrays and overwrite single
 * entries. Getters return copies, while Stream hands out the live MemoryStream, so writes through
 * it change the bytes held by data.
 */
using System.IO;

/// <summary>
/// PDF stream wrapper
/// </summary>
internal class StreamSeries : ChartSeriesBase
{
    private readonly TableData data;
    /// <summary>
    /// Shared with data from construction onward; the parameterless constructor appends its sample
    /// byte to it.
    /// </summary>
    private readonly MemoryStream stream;
    private float[] xs;
    private float[] ys;
    /// <summary>
    /// ranges is sized to two entries per element of counts.
    /// </summary>
    private int[] counts;
    private int scale;
    private int repeat;
    private float[] ranges;
    private float[] weights;

    public override AlignmentKind Kind
    {
        get { return AlignmentKind.Sampled; }
    }

    public override float[] Xs
    {
        set
        {
            // A null value throws NullReferenceException at Clone before the field or node
            // changes.
            xs = (float[])value.Clone();
            ElementList items = new ElementList();
            for (int i = 0; i < xs.Length; i++)
            {
                items.aizv(new FlagSet(xs[i]));
            }
            data.aqde.ajag(ResourceKeys.GetString("", 63067), items);
        }
        get
        {
            return (float[])xs.Clone();
        }
    }

    public override float[] Ys
    {
        set
        {
            ys = (float[])value.Clone();
            ElementList items = new ElementList();
            for (int i = 0; i < ys.Length; i++)
            {
                items.aizv(new FlagSet(ys[i]));
            }
            data.aqde.ajag(ResourceKeys.GetString("", 59100), items);
        }
        get
        {
            return (float[])ys.Clone();
        }
    }

    public override TableData Data
    {
        get { return data; }
    }

    public int Scale
    {
        set
        {
            // Scalar values are stored as one FlagSet rather than as a list.
            scale = value;
            data.aqde.ajag(ResourceKeys.GetString("", 63258), new FlagSet(scale));
        }
        get
        {
            return scale;
        }
    }

    public int[] Counts
    {
        set
        {
            // Setting Counts does not rebuild ranges; that derivation happens only in the
            // constructors.
            counts = (int[])value.Clone();
            ElementList items = new ElementList();
            for (int i = 0; i < counts.Length; i++)
            {
                items.aizv(new FlagSet(counts[i]));
            }
            data.aqde.ajag(ResourceKeys.GetString("", 58965), items);
        }
        get
        {
            return (int[])counts.Clone();
        }
    }

    public int Repeat
    {
        set
        {
            repeat = value;
            data.aqde.ajag(ResourceKeys.GetString("", 61811), new FlagSet(repeat));
        }
        get
        {
            return repeat;
        }
    }

    public float[] Ranges
    {
        set
        {
            ranges = (float[])value.Clone();
            ElementList items = new ElementList();
            for (int i = 0; i < ranges.Length; i++)
            {
                items.aizv(new FlagSet(ranges[i]));
            }
            data.aqde.ajag(ResourceKeys.GetString("", 59707), items);
        }
        get
        {
            return (float[])ranges.Clone();
        }
    }

    public float[] Weights
    {
        set
        {
            weights = (float[])value.Clone();
            ElementList items = new ElementList();
            for (int i = 0; i < weights.Length; i++)
            {
                items.aizv(new FlagSet(weights[i]));
            }
            data.aqde.ajag(ResourceKeys.GetString("", 63133), items);
        }
        get
        {
            return (float[])weights.Clone();
        }
    }

    /// <summary>
    /// Returns the same MemoryStream that was given to data, not a copy.
    /// </summary>
    public MemoryStream Stream
    {
        get { return stream; }
    }

    public StreamSeries()
    {
        // instance constructor
        stream = new MemoryStream();
        data = new TableData(new ElementNode(), stream);
        xs = new float[] { 0f, 1f };
        ys = new float[] { 0f, 1f };
        counts = new int[] { 2 };
        scale = 1;
        repeat = 1;
        // Each count c contributes the pair [0, c - 1], so counts {2} makes ranges {0, 1}.
        ranges = new float[counts.Length * 2];
        ranges[0] = 0f;
        ranges[1] = counts[0] - 1;
        weights = new float[] { 0f, 1f };
        // Must run after every field is set, because it reads all of them.
        WriteDictionary();
        byte sample;
        // The single sample byte is 1 << 6 = 64, appended after seeking to the end of the stream.
        sample = 1;
        sample <<= 6;
        stream.Position = stream.Length;
        stream.WriteByte(sample);
    }

    public StreamSeries(float[] xValues, float[] yValues, int[] sampleCounts, int sampleScale)
    {
        // instance constructor
        stream = new MemoryStream();
        data = new TableData(new ElementNode(), stream);
        ElementNode node = data.aqde;
        ElementList list = new ElementList();

        // Null arguments throw NullReferenceException here; repeat is never assigned in this
        // constructor, so it is written as 0, the int default.
        xs = (float[])xValues.Clone();
        ys = (float[])yValues.Clone();
        counts = (int[])sampleCounts.Clone();
        scale = sampleScale;
        ranges = new float[counts.Length * 2];
        // For example, counts {4, 3} gives ranges {0, 3, 0, 2}, and a count of 0 yields the pair
        // [0, -1].
        for (int i = 0; i < counts.Length; i++)
        {
            ranges[2 * i] = 0f;
            ranges[2 * i + 1] = counts[i] - 1;
        }
        // Weights start as a separate copy of the Y values, so later changes through Ys do not
        // touch them.
        weights = (float[])yValues.Clone();
        WriteDictionary();
    }

    private void WriteDictionary()
    {
        // add all the data to the dictionary
        ElementNode node = data.aqde;
        ElementList list = new ElementList();

        // The kind is stored as its numeric value, matching what Kind returns.
        node.ajag(ResourceKeys.GetString("", 63017), new FlagSet((double)AlignmentKind.Sampled));

        // Each array becomes an ElementList of FlagSet items in the same order as the field.
        for (var iLoop = 0; iLoop < xs.Length; iLoop++)
        {
            list.aizv(new FlagSet(xs[iLoop]));
        }

        node.ajag(ResourceKeys.GetString("", 57689), list);
        list = new ElementList();

        for (int i = 0; i < ys.Length; i++)
        {
            list.aizv(new FlagSet(ys[i]));
        }

        node.ajag(ResourceKeys.GetString("", 60682), list);
        list = new ElementList();

        for (int i = 0; i < counts.Length; i++)
        {
            list.aizv(new FlagSet(counts[i]));
        }

        node.ajag(ResourceKeys.GetString("", 62926), list);
        node.ajag(ResourceKeys.GetString("", 63734), new FlagSet(scale));
        node.ajag(ResourceKeys.GetString("", 58903), new FlagSet(repeat));
        list = new ElementList();

        for (int i = 0; i < ranges.Length; i++)
        {
            list.aizv(new FlagSet(ranges[i]));
        }

        node.ajag(ResourceKeys.GetString("", 59728), list);
        list = new ElementList();

        for (int i = 0; i < weights.Length; i++)
        {
            list.aizv(new FlagSet(weights[i]));
        }

        node.ajag(ResourceKeys.GetString("", 60860), list);
    }
}
