/// <summary>
/// A line-type chart series that keeps its X, Y, minimum, maximum and width values in fields and
/// mirrors each of them into the element node of its TableData. The constructor writes defaults
/// into the node. Each setter clones the incoming array, builds a fresh ElementList of FlagSet
/// entries and stores it with ajag under a resource-keyed name. Getters hand out copies, so editing
/// a returned array never touches the series or its node.
/// </summary>
internal class LineSeries : ChartSeriesBase
{
    private TableData data;
    private float[] xs;
    private float[] ys;
    private float[] minimums;
    private float[] maximums;
    private float width;

    // instance constructor
    public LineSeries()
    {
        data = new TableData();
        ElementNode node = data.aqde;
        ElementList list = new ElementList();
        xs = new float[] { 0f, 1f };
        ys = new float[0] { };
        minimums = new float[] { 0f };
        maximums = new float[] { 1f };
        width = 2f;
        // Records the series kind in the node as a number, the same value that Kind returns.
        node.ajag(ResourceKeys.GetString("", 63542), new FlagSet((double)AlignmentKind.Exponential));
        for (int i = 0; i < xs.Length; i++)
        {
            list.aizv(new FlagSet(xs[i]));
        }
        node.ajag(ResourceKeys.GetString("", 58108), list);
        list = new ElementList();
        for (int i = 0; i < ys.Length; i++)
        {
            list.aizv(new FlagSet(ys[i]));
        }
        // The Y entry is added only when aqcx is nonzero; with the default empty ys, no items were
        // added to this list.
        if (list.aqcx != 0) node.ajag(ResourceKeys.GetString("", 58526), list);
        list = new ElementList();
        for (int i = 0; i < minimums.Length; i++)
        {
            list.aizv(new FlagSet(minimums[i]));
        }
        node.ajag(ResourceKeys.GetString("", 58674), list);
        list = new ElementList();
        for (int i = 0; i < maximums.Length; i++)
        {
            list.aizv(new FlagSet(maximums[i]));
        }
        node.ajag(ResourceKeys.GetString("", 59620), list);
        node.ajag(ResourceKeys.GetString("", 60988), new FlagSet(width));
    }

    public override AlignmentKind Kind
    {
        get { return AlignmentKind.Exponential; }
    }

    public override float[] Xs
    {
        set
        {
            // A null value throws NullReferenceException at Clone before the field or node
            // changes; the stored copy keeps the series separate from the caller's array.
            xs = (float[])value.Clone();
            ElementList items = new ElementList();
            for (int i = 0; i < xs.Length; i++)
            {
                items.aizv(new FlagSet(xs[i]));
            }
            data.aqde.ajag(ResourceKeys.GetString("", 59404), items);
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
            data.aqde.ajag(ResourceKeys.GetString("", 61589), items);
        }
        get
        {
            // Returns a copy; change Y values through the setter so the node stays in step with
            // the field.
            return (float[])ys.Clone();
        }
    }

    public override TableData Data
    {
        get { return data; }
    }

    public float[] Minimums
    {
        set
        {
            // Same clone-and-rebuild pattern as Xs: a new list is built from scratch on every set
            // rather than edited element by element.
            minimums = (float[])value.Clone();
            ElementList items = new ElementList();
            for (int i = 0; i < minimums.Length; i++)
            {
                items.aizv(new FlagSet(minimums[i]));
            }
            data.aqde.ajag(ResourceKeys.GetString("", 62341), items);
        }
        get
        {
            return (float[])minimums.Clone();
        }
    }

    public float[] Maximums
    {
        set
        {
            maximums = (float[])value.Clone();
            ElementList items = new ElementList();

            for (int i = 0; i < maximums.Length; i++)
            {
                items.aizv(new FlagSet(maximums[i]));
            }
            data.aqde.ajag(ResourceKeys.GetString("", 63488), items);
        }
        get
        {
            return (float[])maximums.Clone();
        }
    }

    public float Width
    {
        set
        {
            // Width is stored as a single FlagSet rather than as a list.
            width = value;
            data.aqde.ajag(ResourceKeys.GetString("", 59722), new FlagSet(width));
        }
        get
        {
            return width;
        }
    }
}
