/// <summary>
/// Result with no data; RecordWrapper returns it for node kinds other than 0 or 1.
/// </summary>
internal class EmptyResult : ResultBase {
    public EmptyResult() {
    }
}
