/// <summary>
/// Wraps MetafileGeometryReader for a file name and exposes its Painter, possibly null.
/// </summary>
internal class MetafileLoader
{
    private readonly MetafileGeometryReader reader;
    internal Painter Geometry { get { return reader.Geometry; } }

    public MetafileLoader(string fileName)
    {
        reader = new MetafileGeometryReader(fileName);
    }
}
