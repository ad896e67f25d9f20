internal partial class ChannelCursor : ViewBase {
	public ChannelCursor() {
		__n5af0acca57065538ce20fc86();
	}

	public Origin CurrentOrigin {
		get {
			return frames[frameIndex].dxy;
		}
	}

	public Vector2D CurrentStart {
		get {
			return frames[frameIndex].dxz;
		}
	}

	public Vector2D CurrentEnd {
		get {
			return frames[frameIndex].dya;
		}
	}

	public override ViewDescriptor Descriptor {
		get {
			return new ViewDescriptor(ViewRegistry.dwq);
		}
	}

	/// <summary>
	/// Sets every index and threshold to -1, so frameIndex must point at a valid frame before any
	/// Current property is read.
	/// </summary>
	public sealed override void __n5af0acca57065538ce20fc86() {
		pendingIndex = -1;
		lastIndex = -1;
		cursorIndex = -1;
		frameIndex = -1;
		threshold = -1d;
	}
}
