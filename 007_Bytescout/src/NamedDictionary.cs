/// <summary>
/// Wrapper dictionary that sets both its Title and its Text to the given name.
/// </summary>
internal class NamedDictionary : PdfDictionary
{
	public NamedDictionary(string name)
	{
		Title = name;
		Text = name;
	}
}
