/// <summary>
/// Stand-in accessor for the library's hidden chart error messages. The texts themselves stay hidden: each
/// member returns a placeholder made from its name ("#Name").
/// </summary>
internal static class ChartErrorMessages
{
	internal static string InvalidPropertyValue { get { return "#InvalidPropertyValue"; } }
}
