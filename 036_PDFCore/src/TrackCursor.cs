internal partial class TrackCursor : ViewBase {
	public TrackCursor() {
		currentIndex = -1;
		__n5af0acca57065538ce20fc86();
	}

	public Tick CurrentTick {
		get {
			return ticks[currentIndex];
		}
	}

	public override ViewDescriptor Descriptor {
		get {
			return new ViewDescriptor(ViewCatalog.dgo);
		}
	}

	/// <summary>
	/// Leaves ticks empty and currentIndex at -1, so CurrentTick can only be read after ticks is
	/// filled and currentIndex is moved into range.
	/// </summary>
	public sealed override void __n5af0acca57065538ce20fc86() {
		currentIndex = -1;
		ticks = new Tick[0];
	}
}
