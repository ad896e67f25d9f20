/// <summary>
/// Holds one Sample that pairs a timestamp with an integer that may be absent. It is built either
/// from an existing Sample or from a time and value.
/// </summary>
internal class TimedValueResult : ResultBase {
    internal readonly Sample Source;
    public TimedValueResult(Sample source) {
        Source = source;
    }
    public TimedValueResult(System.DateTime time, int value) {
        Source = new Sample(new TimeStamp(time), new IntegerHolder(value));
    }
    public System.DateTime Timestamp {
        get {
            return Source.alvv.pjv();
        }
    }
    public bool HasValue {
        get {
            return Source.alvw != null;
        }
    }
    public int Value {
        get {
            // Value throws rather than returning a default when absent, so callers should check
            // HasValue first.
            if (Source.alvw == null) {
                throw new System.InvalidOperationException(ResourceStrings.akef("", 57962));
            }
            return Source.alvw.alkj.IntValue;
        }
    }
}
