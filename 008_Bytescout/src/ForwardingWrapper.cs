/// <summary>
/// Adds no members; both constructors pass their arguments unchanged to matching ResolverOptions
/// constructors.
/// </summary>
internal class ForwardingWrapper : ResolverOptions
{
	internal ForwardingWrapper(NodeArray nodes) : base(nodes)
	{
	}

	internal ForwardingWrapper(CacheKey key, Sequence sequence) : base(key, sequence)
	{
	}
}
