/// <summary>
/// Wraps a RecordSource and exposes its parts as a cursor, a resolved result, timestamps and a row
/// context. Each member reads the source again on every access instead of caching it.
/// </summary>
internal class TimedRecord : RecordBase {
    internal readonly RecordSource Record;
    public TimedRecord(RecordSource record) {
        Record = record;
    }
    public RecordCursor CreateCursor() {
        return new RecordCursor(Record.alwc);
    }
    public object ResolveNode() {
        ChainNode node = Record.alwd;
        // A kind of 0 yields null and 1 yields a TimedValueResult built from the node's sample;
        // any other kind falls through to an EmptyResult.
        if (node.alvd == 0) {
            return null;
        }
        if (node.alvd == 1) {
            return new TimedValueResult(Sample.rwg(node.alve));
        }
        return new EmptyResult();
    }
    public System.DateTime Timestamp {
        get {
            return Record.alwe.pjv();
        }
    }
    public OptionalTime OptionalTimestamp {
        get {
            // Null here means no optional time, so the property returns null rather than a
            // wrapper.
            if (Record.alwf != null) {
                return new OptionalTime(Record.alwf.pjv());
            }
            return null;
        }
    }
    public RowContext Context {
        get {
            return Record.alwg;
        }
    }
    /// <summary>
    /// The base class hook returns the same context as Context.
    /// </summary>
    protected override RowContext hib() {
        return Context;
    }
}
