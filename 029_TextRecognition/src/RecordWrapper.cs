/// <summary>
/// Exposes values from the SessionState given at construction; the header, result, timestamp, tag
/// and time source are each read from it again on every call, with nothing cached.
/// </summary>
internal class RecordWrapper : BaseRecord {
    internal readonly SessionState Context;
    public RecordWrapper(SessionState state) {
        Context = state;
    }
    public HeaderInfo BuildHeader() {
        return new HeaderInfo(Context.HeaderData);
    }
    /// <summary>
    /// Kind 0 gives null, kind 1 wraps the converted node value, and any other kind gives an
    /// EmptyResult.
    /// </summary>
    public object ResolveResult() {
        ChainNode node = Context.ResultNode;
        if (node.Kind == 0) {
            return null;
        }
        if (node.Kind == 1) {
            return new ValueResult(ValueHelper.Convert(node.Value));
        }
        return new EmptyResult();
    }
    public System.DateTime Timestamp {
        get {
            return Context.CreatedTime.GetValue();
        }
    }
    public Token Tag {
        get {
            // A missing tag value gives null instead of a Token.
            if (Context.TagValue != null) {
                return new Token(Context.TagValue.GetValue());
            }
            return null;
        }
    }
    public TimeSource Source {
        get {
            return Context.SourceValue;
        }
    }
    protected override TimeSource GetSource() {
        return Source;
    }
}
