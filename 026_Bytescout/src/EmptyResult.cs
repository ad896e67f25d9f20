/// <summary>
/// Result with no data; ResolveNode returns it for node kinds other than 0 and 1.
/// </summary>
internal class EmptyResult : ResultBase {
    public EmptyResult() {
    }
}
