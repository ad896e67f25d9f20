/// <summary>
/// Base for items with a handle; Type defaults to None unless overridden.
/// </summary>
internal class Element
{
	public Element(uint handle)
	{
		Handle = handle;
	}

	public uint Handle { get; set; }

	public virtual SlotKind Type
	{
		get
		{
			return SlotKind.None;
		}
	}
}
