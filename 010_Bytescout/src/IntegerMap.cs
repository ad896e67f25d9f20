internal partial class IntegerMap
{
    /// <summary>
    /// One static dictionary, shared by every IntegerMap instance.
    /// </summary>
    public static System.Collections.Generic.Dictionary<int, int> Mappings;

    /// <summary>
    /// Sets nothing; creating instances leaves Mappings unchanged.
    /// </summary>
    public IntegerMap() {
    }
}
