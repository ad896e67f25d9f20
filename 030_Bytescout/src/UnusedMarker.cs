/// <summary>
/// Internal class with only a public parameterless constructor and no state.
/// </summary>
internal class UnusedMarker
{
    public UnusedMarker() { }
}
