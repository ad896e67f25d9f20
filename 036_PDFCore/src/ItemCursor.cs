internal partial class ItemCursor : ViewBase {
	public ItemCursor() {
		currentIndex = -1;
		__n5af0acca57065538ce20fc86();
	}

	public Vector2D CurrentItem {
		get {
			return items[currentIndex];
		}
	}

	public override ViewDescriptor Descriptor {
		get {
			return new ViewDescriptor(ViewRegistry.dwp);
		}
	}

	/// <summary>
	/// Leaves items empty and currentIndex at -1, so CurrentItem can only be read after items is
	/// filled and currentIndex is moved into range.
	/// </summary>
	public sealed override void __n5af0acca57065538ce20fc86() {
		currentIndex = -1;
		items = new Vector2D[0];
	}
}
