internal partial class SegmentCollection : ViewBase {
	public SegmentCollection() {
		__n5af0acca57065538ce20fc86();
	}

	public Segment CurrentSegment {
		get {
			return segments[segmentIndex];
		}
		// Replaces the whole array with a single element, which drops any earlier segments.
		set {
			segmentIndex = 0;
			segments = new Segment[1];
			segments[0] = value;
		}
	}

	public override ViewDescriptor Descriptor {
		get {
			return new ViewDescriptor(ViewTemplates.cya);
		}
	}

	/// <summary>
	/// After reset the array is empty while segmentIndex is 0, so a segment must be assigned before
	/// CurrentSegment is read.
	/// </summary>
	public sealed override void __n5af0acca57065538ce20fc86() {
		segments = new Segment[0];
		segmentIndex = 0;
	}
}
