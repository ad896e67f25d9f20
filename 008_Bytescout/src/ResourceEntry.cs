internal partial class ResourceEntry : FactoryBase
{
    /// <summary>
    /// Both constructors pass their arguments unchanged to FactoryBase.
    /// </summary>
    public ResourceEntry(string ImageFileName, byte[] Image_Bytes, int pageIndex) : base(ImageFileName, Image_Bytes, pageIndex)
    {
    }

    public ResourceEntry(string ImageFileName, ResolverOptions classify_dir) : base(ImageFileName, classify_dir)
    {
    }

    internal override ResultHandle ResolveEntry(string key)
    {
        // A new Container is built on every call, so no Container instance is reused between
        // lookups.
        Container container = new Container();
        container.__n16e49b1d91c250d67b94d2b8(ConfigHelper.hoq(bflr), bfls, bflt);
        // The raw key and a value derived from it by Utilities.Hashing.kmr are both passed on.
        return container.__n9ac25e8c9f2269d6ed1fbc15(key, Utilities.Hashing.kmr(key));
    }
}
