/// <summary>
/// Wraps a component array under a handle as a components element. GetComponents returns the stored
/// array, not a copy.
/// </summary>
internal class ComponentList : Element
{
	private ComponentInfo[] components;

	public ComponentList(uint handle, ComponentInfo[] components) : base(handle)
	{
		this.components = components;
	}

	public override SlotKind Type
	{
		get
		{
			return SlotKind.Components;
		}
	}

	public ComponentInfo[] GetComponents()
	{
		return components;
	}
}
