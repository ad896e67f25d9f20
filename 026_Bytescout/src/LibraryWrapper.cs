/// <summary>
/// Holds one yl value, taken directly, as an ItemRef, or from an aom's lib() call, and returns it
/// unchanged from the override; IsLibraryBacked tells whether it is an ItemRef.
/// </summary>
internal class LibraryWrapper : yg, adr
{
	private yl inner;

	public LibraryWrapper(aom source)
	{
		this.inner = source.lib();
	}

	public LibraryWrapper(ItemRef itemRef)
	{
		this.inner = itemRef;
	}

	public LibraryWrapper(yl value)
	{
		this.inner = value;
	}

	public bool IsLibraryBacked
	{
		get
		{
			return this.inner is ItemRef;
		}
	}

	public yl Inner
	{
		get
		{
			return this.inner;
		}
	}

	public override yl __n5af0acca57065538ce20fc86()
	{
		return this.inner;
	}
}
